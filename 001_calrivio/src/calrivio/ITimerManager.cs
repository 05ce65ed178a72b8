namespace calrivio
{
	/// <summary>
	/// 定时器回调的接收者
	/// </summary>
	public interface ITimerHandler
	{
		void OnTimer(TimerInfo info);
	}

	/// <summary>
	/// 定时器管理者的接口声明
	/// </summary>
	public interface ITimerManager
	{
		/// <summary>
		/// 添加定时器，未限定时器调用次数必须执行
		/// </summary>
		/// <param name="handler">接收消息处理者</param>
		/// <param name="timerId">定时器编号</param>
		/// <param name="interval">时间间隔（单位毫秒）</param>
		/// <param name="desc">定时器的信息</param>
		void AddTimer(ITimerHandler handler, int timerId, int interval, string desc);

		/// <summary>
		/// 添加定时器，限定定时器调用次数
		/// </summary>
		/// <param name="handler">接收消息处理者</param>
		/// <param name="timerId">定时器编号</param>
		/// <param name="interval">时间间隔（单位毫秒）</param>
		/// <param name="callCount">调用次数（-1 表示一直执行）</param>
		/// <param name="desc">定时器的信息</param>
		bool AddTimer(ITimerHandler handler, int timerId, int interval, int callCount, string desc);
		/// <summary>
		/// 移除定时器
		/// </summary>
		/// <param name="handler">接收消息处理者</param>
		/// <param name="timerId">定时器编号</param>
		void RemoveTimer(ITimerHandler handler, int timerId);
		/// <summary>
		/// 移除定时器
		/// </summary>
		/// <param name="handler">接收消息处理者</param>
		void RemoveTimer(ITimerHandler handler);
	}
}

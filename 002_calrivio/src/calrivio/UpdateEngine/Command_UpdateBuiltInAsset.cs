/*
 * Console command "updateBuiltIn" that passes its stored process handle to a new
 * UpdateBuiltInAsset and starts its update; call SetProcessHandle before Execute, or the update
 * receives null.
 */
using calrivio.Common;

namespace calrivio.UpdateEngine
{
	public class Command_UpdateBuiltInAsset : Command
	{
		private UpdateFlow_Execute m_hProcess = null;

		public Command_UpdateBuiltInAsset():base("updateBuiltIn", Api._GT("更新内置资源"))
		{
		}

		public override bool Execute()
		{
			UpdateBuiltInAsset upt = new UpdateBuiltInAsset();
			upt.SetProcessHandle(m_hProcess);
			upt.StartUpdateThread();
			return true;
		}

		public void SetProcessHandle(UpdateFlow_Execute Handle)
		{
			m_hProcess = Handle;
		}

		public object GetProcessHandle()
		{
			return m_hProcess;
		}

		public override ICommand Clone()
		{
			// The clone starts without a process handle, so SetProcessHandle must be called on it
			// again.
			return new Command_UpdateBuiltInAsset();
		}
	}
}

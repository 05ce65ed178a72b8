/*
 * Generic response envelope. BaseModel<T> holds a message, a typed Result and an int ErrorCode,
 * ResultModelBase<T> adds a Succeed flag, and ResultModel fixes T to object, with Result set to
 * null at construction.
 */
namespace WinSDK.Client
{
    public class BaseModel<T>
    {

        public string Message { get; set; }

        public T Result { get; set; }

        public int ErrorCode { get; set; }
    }

    public class ResultModelBase<T> : BaseModel<T>
    {
        public bool Succeed { get; set; }
    }


    public class ResultModel : BaseModel<object>
    {
        public ResultModel()
        {
            this.Result = null;
        }
    }
}

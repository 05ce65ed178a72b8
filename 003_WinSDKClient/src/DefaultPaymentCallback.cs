/*
 * A payment response callback that keeps the base class's loading behaviour and takes no action on
 * either success or failure.
 */
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class DefaultPaymentCallback : DefaultResponseCallback<OrderEntity>
    {
        public override void onSuccess(Response<OrderEntity> data)
        {
            if (data == null)
            {
                return;
            }
        }

        public override void onFailure(int errorcode, string message)
        {

        }
    }
}

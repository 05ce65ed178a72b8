/*
 * Adds no members to Result, so a payment outcome consists only of its int result code and
 * message.
 */
namespace WinSDK.Client
{
    public class PaymentResult : Result
    {
    }
}

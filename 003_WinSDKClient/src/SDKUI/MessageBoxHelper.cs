/*
 * Wraps user messages. The error, warning and info variants all route messageInfo through
 * ControlHelper.SetErrorPrompt without using tip. Only the question variant shows a standard
 * Yes/No message box and returns the choice.
 */
using System.Windows.Forms;
using WinSDK.Common.Def;

namespace WinSDK.Client.SDKUI
{
    public class MessageBoxHelper
    {

        public static void MessageBoxShowError(string messageInfo, string tip)
        {
            ControlHelper.SetErrorPrompt(null, messageInfo);
        }

        public static void MessageBoxShowWarning(string messageInfo, string tip)
        {
            ControlHelper.SetErrorPrompt(null, messageInfo);
        }

        public static void MessageBoxShowInfo(string messageInfo, string tip)
        {
            ControlHelper.SetErrorPrompt(null, messageInfo);
        }

        public static DialogResult MessageBoxShowQuestion(string messageInfo, string tip)
        {
            return System.Windows.Forms.MessageBox.Show(messageInfo, tip, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}

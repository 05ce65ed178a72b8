/*
 * A background thread keeps the most recently added BaseForm in the foreground. It polls every 100
 * ms and sleeps for 1 s while no forms are registered. Forms that report IsClosed are dropped, so
 * focus then falls back to the previous form in the list. AddForm appends forms from the caller's
 * thread, and the polling thread reads and removes them from the same list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;
using WinSDK.Client.SDKUI;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client {
    public class FormShowFrontHelper :IFormShowFrontHelper {
        System.Threading.Thread thread1;

        List<BaseForm> mForms = new List<BaseForm>();
        public FormShowFrontHelper() {
            // Loops forever, and IsBackground keeps it from holding the process open at exit.
            thread1 = new System.Threading.Thread(() => {

                while(true) {
                    if(mForms.Count==0) {
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    // The last form added wins. Earlier forms get focus back only after every
                    // later form has closed.
                    var form = mForms[(mForms.Count - 1)];
                    if(form.IsClosed) {
                        mForms.Remove(form);
                        System.Threading.Thread.Sleep(5);
                        continue;
                    }
                    // Reading Handle on a disposed form can throw. The catch drops the form if it
                    // has closed; otherwise the loop tries again on the next pass.
                    try {
                        var handle = form.Handle;
                        if (ControlHelper.GetForegroundWindow() != handle) {
                            ControlHelper.SetForegroundWindow(handle);
                        }
                        
                    }catch {//可能是form已销毁
                        if (form.IsClosed) {
                            mForms.Remove(form);
                            System.Threading.Thread.Sleep(5);
                            continue;
                        }
                    }
                    System.Threading.Thread.Sleep(100);
                }

            });
            thread1.IsBackground = true;
            thread1.Start();
        }

        /// <summary>
        /// Only BaseForm instances are tracked, because the loop needs IsClosed; other forms are
        /// ignored without any error.
        /// </summary>
        public void AddForm(Form form) {

            if(form is BaseForm)
                mForms.Add(form as BaseForm);
        }
    }
}

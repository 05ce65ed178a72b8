/*
 * Static helpers for the Windows Forms client: user32 window imports, type-name helpers, a prompt
 * routed to the debug log and a ViewManager tip, and hardware queries through WMI and a
 * performance counter. It also holds extension methods that lay child controls out in wrapping
 * rows. The MAC and CPU queries cache their first non-empty result in static fields shared by all
 * callers, while memory and disk are read afresh on each call. Every hardware query turns any
 * exception into "Unknown.".
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using WinSDK.Client.Def;
using System.Drawing;
using System.Management;
using WinSDK.Common.Def;
using System.Runtime.InteropServices;
namespace WinSDK.Client.SDKUI
{
    using HWND = IntPtr;
    using BOOL = Int32;
    public static class ControlHelper
    {
        [DllImport("user32.dll")]

        public static extern nint SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern nint FindWindow(string lpClassName, string lpWindowName);

        #region 当前焦点窗口
        [DllImport("user32.dll", SetLastError = true)]
        public static extern HWND GetForegroundWindow();
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetForegroundWindow(HWND HWND);
        #endregion
        #region 当前活跃窗口
        [DllImport("user32.dll")]
        public static extern HWND GetActiveWindow();

        [DllImport("user32.dll")]
        public static extern HWND SetActiveWindow(HWND hWnd);
        #endregion
        #region 显示或隐藏窗口
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(HWND hWnd, uint nCmdShow);
        #endregion
        #region 设置窗口总在最上
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowPos(HWND hWnd, int hWndInsertAfter, int x, int y, int Width, int Height, int flags);
        #endregion

        public static string GetTypeName<T>()
            where T : class
        {
            return typeof(T).Name;
        }

        public static string GetTypeFullName<T>()
            where T : System.Windows.Forms.Form
        {
            return typeof(T).FullName;
        }

        /// <summary>
        /// For a nested form, FullName joins the outer type with '+', while this joins only the
        /// namespace and the type's own name.
        /// </summary>
        public static string GetTypeString<T>()
            where T : System.Windows.Forms.Form
        {
            var type = typeof(T);
            return type.Namespace + "." + type.Name;
        }

        #region 界面通知 控件
        private static ErrorProvider errorProvider = new ErrorProvider();

        public static void SetErrorPrompt(System.Windows.Forms.Control control, string promptText)
        {
            TRACE.DebugLog(promptText);

            IOC.GetService<ViewManager>().ShowTip(promptText, WinSDKMessageBoxButtons.OK);
        }

        public static void ClearErrotPrompt()
        {
        }
        #endregion

        public static string GetActiveMac()
        {
            try
            {
                // An empty cache means no IP-enabled adapter has been found yet, so the WMI query
                // runs again on the next call.
                if (!String.IsNullOrEmpty(_Mac))
                {
                    return _Mac;
                }

                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // Takes the first adapter with IP enabled, so 00:1A:2B:3C:4D:5E is stored as
                    // 00-1A-2B-3C-4D-5E.
                    if (mo["IPEnabled"].ToString() == "True")
                    {
                        _Mac = mo["MacAddress"].ToString().Replace(":", "-");
                        break;
                    }
                }
                
                // If no adapter matched, this returns the still-empty cache, not "Unknown.".
                return _Mac;
            }
            catch (Exception)
            {
                return "Unknown.";
            }
        }

        public static string GetCPUName()
        {
            try
            {
                if (!String.IsNullOrEmpty(_CPU))
                {
                    return _CPU;
                }

                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                // Only the first processor instance is read and cached; with no instances,
                // "Unknown." is returned and nothing is cached.
                foreach (ManagementObject mo in moc)
                {
                    _CPU = mo["Name"].ToString();
                    return _CPU;
                }
                return "Unknown.";
            }
            catch
            {
                return "Unknown.";
            }
        }

        public static string GetTotalMemorySize()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Both WMI properties are in kilobytes and only the first operating-system
                    // instance is used; a value that fails to parse yields "Unknown.".
                    string totalMemorySize = mo["TotalVisibleMemorySize"].ToString();
                    string freeMemorySize = mo["FreePhysicalMemory"].ToString();

                    UInt64 totalSize = 0;
                    if (!UInt64.TryParse(totalMemorySize, out totalSize))
                    {
                        return "Unknown.";
                    }

                    UInt64 freeMemory = 0;
                    if (!UInt64.TryParse(freeMemorySize, out freeMemory))
                    {
                        return "Unknown.";
                    }

                    // Dividing kilobytes by 1024*1024 gives gigabytes rounded to one decimal, so
                    // free 4194304 and total 16777216 produce "4G/16G".
                    UInt64 B = (1024 * 1024);
                    string memory = Math.Round(((freeMemory / 1.0) / B), 1).ToString() + "G/" + Math.Round(((totalSize / 1.0) / B), 1).ToString() + "G";

                    return memory;
                }
                return "Unknown.";
            }
            catch
            {
                return "Unknown.";
            }
        }

        public static string GetFreeDiscSpace(string aDrive)
        {
            try
            {
                // The counter instance is the drive letter plus a colon, so "C" reads "C:", and
                // the reading gets an "MB" suffix.
                PerformanceCounter PC = new PerformanceCounter("LogicalDisk", "Free Megabytes", aDrive + ":");
                float fValue = PC.NextValue();

                return fValue.ToString() + "MB";
            }
            catch
            {
                return "Unknown.";
            }
        }

        /// <summary>
        /// Appends child, then re-flows every control after the first; the first keeps its location
        /// unless the container was empty, in which case child takes (startX, startY).
        /// </summary>
        public static void AddControlWithLocation(this Control mainControl, Control child, int startX, int startY, int offset)
        {
            if (mainControl == null)
            {
                throw new ArgumentNullException("mainControl", "Argument is Null");
            }

            if (mainControl.Controls.Count == 0)
            {
                child.Location = new Point(startX, startY);
            }

            mainControl.Controls.Add(child);
            Control previousControl = mainControl.Controls[0];
            foreach (Control cc in mainControl.Controls)
            {
                if (previousControl == cc)
                {
                    continue;
                }

                // Wraps when the previous control's X plus twice its width plus offset passes the
                // container width. With width 300, startX 10, controls 100 wide and offset 5,
                // 10+200+5=215 fits, so the second goes to X 115. Then 115+200+5=320 > 300, so the
                // third moves to startX on the next row.
                if (previousControl.Location.X + previousControl.Width * 2 + offset > mainControl.Width)
                {
                    // The next row's Y comes from the previous control's bottom plus offset, not
                    // from the tallest control in the row.
                    cc.Location = new Point(startX, previousControl.Location.Y + previousControl.Height + offset);
                }
                else
                {
                    cc.Location = new Point(previousControl.Location.X + previousControl.Width + offset, previousControl.Location.Y);
                }
                previousControl = cc;
            }
        }

        /// <summary>
        /// Uses the same wrapping rule as AddControlWithLocation but always moves the first control
        /// to (startX, startY); an empty container is left unchanged.
        /// </summary>
        public static void UpdateControlWithLocation(this Control mainControl, int startX, int startY, int offset)
        {
            if (mainControl == null)
            {
                throw new ArgumentNullException("mainControl", "Argument is Null");
            }

            if (mainControl.Controls.Count == 0)
            {
                return;
            }

            Control previousControl = mainControl.Controls[0];
            previousControl.Location = new Point(startX, startY);
            foreach (Control cc in mainControl.Controls)
            {
                if (previousControl == cc)
                {
                    continue;
                }

                if (previousControl.Location.X + previousControl.Width * 2 + offset > mainControl.Width)
                {
                    cc.Location = new Point(startX, previousControl.Location.Y + previousControl.Height + offset);
                }
                else
                {
                    cc.Location = new Point(previousControl.Location.X + previousControl.Width + offset, previousControl.Location.Y);
                }
                previousControl = cc;
            }
        }

        /// <summary>
        /// Centres child horizontally and keeps its Y: parent 400 and child 100 give X 150, and a
        /// child wider than parentWidth gets a negative X.
        /// </summary>
        public static void SetContorlMiddleLocation(int parentWidth, Control child)
        {
            int X = (int)(0.5 * (parentWidth - child.Width));
            int Y = child.Location.Y;
            child.Location = new Point(X, Y);
        }

        #region trick代码

        /// <summary>
        /// Caches for GetActiveMac and GetCPUName, where an empty string means nothing has been
        /// found yet.
        /// </summary>
        static string _Mac = String.Empty;

        static string _CPU = string.Empty;
        #endregion
    }
}

/*
 * Runs the tray side of the program. At startup it applies the saved language, opens the history
 * database, registers each saved CBP_ setting as a hotkey, and starts a hidden window that
 * receives clipboard-change messages. Each message makes SaveClipboard record the clipboard as an
 * image, file list or text, along with the time and the foreground program's path, through
 * PublicFunction.AddHistory. The tray icon opens the history on left click and offers settings and
 * exit in its menu.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Clipbrd_Plus
{
    public partial class App : Application
    {
        private const int WM_CLIPBOARDUPDATE = 0x031D;
        private HwndSource clipboardSource;
        private Forms.NotifyIcon notifyIcon;

        //启动
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //语言
            PublicFunction.LanguageShow(Convert.ToInt32(ConfigurationManager.AppSettings["Language"]));
            //建立历史记录数据库
            PublicFunction.Open(PublicFunction.SqLiteConnection);
            //注册已保存的快捷键
            foreach (string tag in ConfigurationManager.AppSettings.AllKeys.Where(k => k.StartsWith("CBP_")))
            {
                // The stored value is passed whole, in the text|code form that MainWindow saves,
                // and the setting's key serves as the tag.
                PublicFunction.RegHotKey(ConfigurationManager.AppSettings[tag], tag);
            }
            //监听剪贴板（仅接收消息的窗口）
            clipboardSource = new HwndSource(new HwndSourceParameters("Clipbrd_Plus") { ParentWindow = new IntPtr(-3) });
            clipboardSource.AddHook(ClipboardHook);
            AddClipboardFormatListener(clipboardSource.Handle);
            //托盘
            Forms.ContextMenuStrip menu = new Forms.ContextMenuStrip();
            // Items start blank and get their text from the current resources on each Opening, so
            // they follow a language switch. Opening relies on settings being item 0 and exit
            // being item 1.
            menu.Items.Add("", null, (s, a) => PublicFunction.ShowSetting());
            menu.Items.Add("", null, (s, a) => Shutdown());
            menu.Opening += (s, a) =>
            {
                menu.Items[0].Text = (string)FindResource("TraySetting");
                menu.Items[1].Text = (string)FindResource("TrayExit");
            };
            notifyIcon = new Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Text = "Clipboard Plus",
                ContextMenuStrip = menu,
                Visible = true
            };
            notifyIcon.MouseClick += (s, a) =>
            {
                if (a.Button == Forms.MouseButtons.Left)
                {
                    PublicFunction.ShowHistory(PublicFunction.GetScreenWidth(), PublicFunction.GetScreenHeight());
                }
            };
        }

        //退出
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            notifyIcon.Dispose();
        }

        //剪贴板变化
        private IntPtr ClipboardHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_CLIPBOARDUPDATE)
            {
                SaveClipboard();
            }
            return IntPtr.Zero;
        }

        //记录剪贴板到历史记录
        private static void SaveClipboard()
        {
            string type, content;
            // The order of checks sets the priority: a clipboard holding both an image and text is
            // recorded as an image, and a file list wins over text.
            if (Clipboard.ContainsImage())
            {
                type = "IMG";
                content = PublicFunction.ImgPath + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
                PublicFunction.SaveImageToJpeg(Clipboard.GetImage(), 100, content);
            }
            else if (Clipboard.ContainsFileDropList())
            {
                type = "FILE";
                // Paths are joined with |, so copying two files gives one entry such as
                // C:\a.txt|C:\b.txt.
                content = string.Join("|", Clipboard.GetFileDropList().Cast<string>());
            }
            else if (Clipboard.ContainsText())
            {
                type = "TEXT";
                content = Clipboard.GetText();
            }
            else
            {
                return;
            }
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            PublicFunction.AddHistory(type, content, time, ForegroundProgram());
        }

        //复制来源程序的路径，Windows 拒绝时为空
        private static string ForegroundProgram()
        {
            try
            {
                GetWindowThreadProcessId(GetForegroundWindow(), out int processId);
                // MainModule throws for processes this one cannot open, and GetProcessById throws
                // if the process has already exited. Both cases land in the catch.
                return Process.GetProcessById(processId).MainModule.FileName;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [DllImport("user32.dll")]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);
    }
}

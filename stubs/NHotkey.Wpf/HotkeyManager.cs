// 代用品：代替 NuGet 包 NHotkey.Wpf（此处无法获取），只含 Clipbrd_Plus 调用的成员。
// 用 Windows 的 RegisterHotKey 注册全局热键，收到 WM_HOTKEY 时以热键名称调用处理程序。
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace NHotkey
{
    public class HotkeyEventArgs : EventArgs
    {
        public HotkeyEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace NHotkey.Wpf
{
    public class HotkeyManager
    {
        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_NOREPEAT = 0x4000;

        public static HotkeyManager Current { get; } = new HotkeyManager();

        //热键编号 -> 名称与处理程序
        private readonly Dictionary<int, KeyValuePair<string, EventHandler<NHotkey.HotkeyEventArgs>>> hotkeys =
            new Dictionary<int, KeyValuePair<string, EventHandler<NHotkey.HotkeyEventArgs>>>();
        private readonly HwndSource source;
        private int nextId;

        private HotkeyManager()
        {
            //仅接收消息的窗口
            source = new HwndSource(new HwndSourceParameters("NHotkey") { ParentWindow = new IntPtr(-3) });
            source.AddHook(WndProc);
        }

        //注册热键，替换同名的旧热键；Windows 拒绝时抛出异常
        public void AddOrReplace(string name, Key key, ModifierKeys modifiers, EventHandler<NHotkey.HotkeyEventArgs> handler)
        {
            foreach (var item in hotkeys)
            {
                if (item.Value.Key == name)
                {
                    UnregisterHotKey(source.Handle, item.Key);
                    hotkeys.Remove(item.Key);
                    break;
                }
            }
            int id = ++nextId;
            if (!RegisterHotKey(source.Handle, id, (uint)modifiers | MOD_NOREPEAT, (uint)KeyInterop.VirtualKeyFromKey(key)))
            {
                // This stub always throws Win32Exception, while NHotkey throws its
                // HotkeyAlreadyRegisteredException when the combination is already taken.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            hotkeys[id] = new KeyValuePair<string, EventHandler<NHotkey.HotkeyEventArgs>>(name, handler);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && hotkeys.TryGetValue(wParam.ToInt32(), out var hotkey))
            {
                hotkey.Value(this, new NHotkey.HotkeyEventArgs(hotkey.Key));
                // This stub always sets handled, while NHotkey copies the Handled value that the
                // handler sets on HotkeyEventArgs, a property this stub lacks.
                handled = true;
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}

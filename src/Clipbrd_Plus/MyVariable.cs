namespace Clipbrd_Plus.MyVariable
{
    //全局变量
    class Variable
    {
        //小历史记录窗口已打开
        public static bool TempLoadedHistory = false;
        //设置页已打开
        public static bool SettingLoaded = false;
        //历史记录窗口已打开
        public static bool HistoryLoaded = false;
        //快捷键代码：修饰键标志 + Key 的数值
        public static string HotKeyCode = null;
    }
}

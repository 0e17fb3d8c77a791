/*
 * Static helpers behind a clipboard history tool: reading the screen size, swapping the language
 * dictionary, saving app settings, handling global hotkeys, showing windows and storing history in
 * SQLite. A hotkey flows through three steps: ShowHotKey turns a key press into a label and a code
 * made of the modifier flag digit plus the key number; RegHotKey reads that code back from the
 * text after a '|' and registers it; ResponseHotkey then acts on it by the hotkey's name. The
 * window methods share the load flags in MyVariable.Variable to choose between reusing an open
 * window and creating a new one. All database calls share one static connection, which Open opens
 * on first use and which then stays open.
 */
using NHotkey;
using NHotkey.Wpf;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Clipbrd_Plus
{
    /// <summary>
    /// Has only static members, so all callers share its one SQLite connection.
    /// </summary>
    class PublicFunction
    {
        //获取屏幕宽度
        public static int GetScreenWidth()
        {
            // Uses the WinForms Screen API from WPF; the working area is the primary screen minus
            // the taskbar.
            return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size.Width;
        }

        //获取屏幕高度
        public static int GetScreenHeight()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size.Height;
        }

        //查找窗口-关闭窗口
        public static void FindCloseWindow(string name)
        {
            // Windows are closed only after ShowHistory has set this flag, so a history window
            // opened by ShowHistoryCenter is left alone.
            if (MyVariable.Variable.TempLoadedHistory)
            {
                foreach (Window item in Application.Current.Windows)
                {
                    // Every open window whose title matches is closed, not just the first.
                    if (item.Title == name)
                    {
                        item.Close();
                    }
                }
            }
        }

        //显示语言
        public static void SetLanguage(string languageTag)
        {
            List<ResourceDictionary> resourcesNew = new List<ResourceDictionary>();
            foreach (var dic in System.Windows.Application.Current.Resources.MergedDictionaries)
            {
                resourcesNew.Add(dic);
            }
            var fileString = string.Format("Language\\{0}.xaml", languageTag);
            var uri = new Uri(fileString, UriKind.Relative);
            // The dictionary is loaded from Language\<tag>.xaml relative to the application, e.g.
            // Language\en-US.xaml.
            var dictionary = (ResourceDictionary)System.Windows.Application.LoadComponent(uri);
            System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dictionary);
            // Appending puts it last among the merged dictionaries, and WPF searches those from
            // last to first, so its strings override keys from any dictionary added earlier.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(dictionary);
        }

        //语言设置
        public static void LanguageShow(int num)
        {
            // Any value other than 0 or 1 leaves the current language unchanged.
            switch (num)
            {
                case 0:
                    SetLanguage("zh-CN");
                    break;
                case 1:
                    SetLanguage("en-US");
                    break;
            }
        }

        //修改配置
        public static void ReviseConfig(string key,string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Removing first and then adding makes this work for both new and existing keys, so
            // the call always leaves exactly one entry with the new value.
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            // Without the refresh, ConfigurationManager.AppSettings would keep returning the
            // cached old value until restart.
            ConfigurationManager.RefreshSection("appSettings");
        }

        //显示快捷键
        public static string ShowHotKey(KeyEventArgs e)
        {
            // Keyboard.Modifiers is a flag set with Alt = 1, Control = 2, Shift = 4 and Windows =
            // 8, so the cases below name each sum of the first three.
            int flag = Convert.ToInt32(System.Windows.Input.Keyboard.Modifiers);
            if (flag != 0)
            {
                string text;
                switch (flag)
                {
                    case 1:
                        text = "Alt";
                        break;
                    case 2:
                        text = "Ctrl";
                        break;
                    case 3:
                        text = "Ctrl+Alt";
                        break;
                    case 4:
                        text = "Shift";
                        break;
                    case 5:
                        text = "Shift+Alt";
                        break;
                    case 6:
                        text = "Ctrl+Shift";
                        break;
                    case 7:
                        text = "Ctrl+Shift+Alt";
                        break;
                    // Any combination that includes the Windows key (8 or more) gets no label
                    // here.
                    default:
                        text = null;
                        break;
                }
                //按住 Alt 时按键在 SystemKey 中
                Key key = e.Key == Key.System ? e.SystemKey : e.Key;
                int ekey = Convert.ToInt32(key);
                // Since && binds tighter than ||, this accepts any key outside the
                // LeftShift..RightAlt block, which covers the six Shift, Ctrl and Alt keys, so
                // pressing only a modifier yields no hotkey yet.
                if (key < Key.LeftShift || key > Key.RightAlt && key != Key.System)
                {
                    text += "+" + key.ToString();
                    // The code is the flag digit followed by the key number; for example, Ctrl (2)
                    // with A (Key 44) gives the label "Ctrl+A" and the code "244", the form that
                    // RegHotKey and Text2Key parse.
                    MyVariable.Variable.HotKeyCode = flag.ToString() + ekey.ToString();
                    return text;
                }
                else
                {
                    // Clearing the code means a half-finished combination cannot be saved as a
                    // hotkey.
                    MyVariable.Variable.HotKeyCode = null;
                    return null;
                }
            }
            else
            {
                MyVariable.Variable.HotKeyCode = null;
                return null;
            }
        }

        //注册快捷键
        public static void RegHotKey(string tempKey,string hotKeyTag)
        {
            // A null string or one with no '|' registers nothing.
            if (tempKey != null)
            {
                var symbolIndex = tempKey.IndexOf("|");
                if (symbolIndex > -1)
                {
                    // Only the text after the first '|' is used; for example, "x|244" gives the
                    // flag 2 and the key 44, which is Ctrl+A.
                    var theFlag = tempKey.Substring(symbolIndex + 1, tempKey.Length - symbolIndex - 1);
                    // Text that is not numeric throws a FormatException here, outside any try
                    // block, so the caller receives it.
                    int hotKeyFlag = Convert.ToInt32(theFlag.Substring(0, 1));
                    Key shortcutKey = (Key)Convert.ToInt32(theFlag.Substring(1, theFlag.Length - 1));
                    // Flag values outside 1–7 fall to default and register nothing.
                    switch (hotKeyFlag)
                    {
                        case 1:
                            try
                            {
                                // AddOrReplace replaces the binding already stored under this tag,
                                // so a tag can be registered again after the user changes its
                                // keys; if registration fails, the message is shown and this tag
                                // keeps no new binding.
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Alt, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;
                        case 2:
                            try
                            {
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Control, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;
                        case 3:
                            try
                            {
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Alt | ModifierKeys.Control, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;
                        case 4:
                            try
                            {
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Shift, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;
                        case 5:
                            try
                            {
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Alt | ModifierKeys.Shift, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;
                        case 6:
                            try
                            {
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Control | ModifierKeys.Shift, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;                        
                        case 7:
                            try
                            {
                                HotkeyManager.Current.AddOrReplace(hotKeyTag, shortcutKey, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift, ResponseHotkey);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        //将字符串转换为keys
        public static Key Text2Key(string str)
        {
            if (str != null)
            {
                var symbolIndex = str.IndexOf("|");
                // The skip of two characters passes over the '|' and the single flag digit, so
                // "x|244" yields 44, Key.A.
                var strFlag = str.Substring(symbolIndex + 2, str.Length - symbolIndex - 2);
                return (Key)Convert.ToInt32(strFlag);
            }
            return Key.None;
        }

        //热键响应
        public static void ResponseHotkey(object sender, HotkeyEventArgs e)
        {
            // Dispatches by the tag given to RegHotKey: the first two tags open windows, and the
            // rest show a message box with fixed text.
            switch (e.Name)
            {
                case "CBP_ShowSet":
                    ShowSetting();
                    break;
                case "CBP_ShowHistory":
                    ShowHistoryCenter();
                    break;
                case "CBP_ShowLastOne":
                    MessageBox.Show("CBP_last_one");
                    break;
                case "CBP_ShowLastOnePaste":
                    MessageBox.Show("CBP_Last_paste");
                    break;
                case "CBP_ShowNextOne":
                    MessageBox.Show("CBP_NEXT");
                    break;
                case "CBP_ShowNextOnePaste":
                    MessageBox.Show("CBP_NEXT_paste");
                    break;
                case "CBP_PasteToWindow":
                    MessageBox.Show("CBP_p2win");
                    break;
                case "CBP_ShowHide":
                    MessageBox.Show("CBP_hide");
                    break;
                default:
                    break;
            }
        }

        //显示设置页
        public static void ShowSetting()
        {
            // A window is created only once; later calls bring the existing window, found by its
            // exact title, to the front.
            if (MyVariable.Variable.SettingLoaded)
            {
                foreach (Window item in Application.Current.Windows)
                {
                    if (item.Title == "Clipboard Plus Setting")
                    {
                        item.Activate();
                    }
                }
            }
            else
            {
                MainWindow mainWin = new MainWindow();
                mainWin.Show();
                // The flag is set here after creation, so the next call takes the activate branch.
                MyVariable.Variable.SettingLoaded = true;
            }
        }

        //显示历史记录
        public static void ShowHistoryCenter()
        {
            // This method does not set HistoryLoaded itself; it reuses a window only if the flag
            // is already set when it is called.
            if (MyVariable.Variable.HistoryLoaded)
            {
                foreach (Window item in Application.Current.Windows)
                {
                    if (item.Title == "history")
                    {
                        item.ShowInTaskbar = true;
                        item.Activate();
                    }
                }
            }
            else
            {
                // The full history view is centered and keeps a taskbar button, unlike the small
                // view in ShowHistory.
                history historyWin = new history() { WindowStartupLocation = WindowStartupLocation.CenterScreen ,ShowInTaskbar = true};
                historyWin.Show();
            }
        }

        //显示小历史记录
        public static void ShowHistory(double x,double y)
        {
            // When a history window already exists it is switched to the small style (no taskbar
            // button, always on top) rather than moved.
            if (MyVariable.Variable.HistoryLoaded)
            {
                foreach (Window item in Application.Current.Windows)
                {
                    if (item.Title == "history")
                    {
                        item.ShowInTaskbar = false;
                        item.Activate();
                        item.Topmost = true;
                    }
                }
            }
            else
            {
                history historyWin = new history() { WindowStartupLocation = WindowStartupLocation.Manual };
                // Places the window so that its bottom-right corner sits at (x, y); for example, x
                // = 1920, y = 1040 with a 300×400 window gives Left 1620 and Top 640.
                historyWin.Left = x - historyWin.Width;
                historyWin.Top = y - historyWin.Height;
                historyWin.ShowInTaskbar = false;
                historyWin.Show();
                // Topmost is set after Show, keeping the small view above other windows.
                historyWin.Topmost = true;
                // Marks the window as a temporary popup so that FindCloseWindow may close it.
                MyVariable.Variable.TempLoadedHistory = true;
            }
        }

        // 数据库连接字符串 
        public static string DbPath = AppDomain.CurrentDomain.BaseDirectory + "history\\db\\history.db";
        /// <summary>
        /// Folder for saved history images, next to the database folder under the application
        /// directory.
        /// </summary>
        public static string ImgPath = AppDomain.CurrentDomain.BaseDirectory + "history\\picture\\";
        /// <summary>
        /// One connection is shared by every database method here; it is opened lazily by Open and
        /// never closed in this class.
        /// </summary>
        public static SQLiteConnection SqLiteConnection = new SQLiteConnection("Data Source=" + DbPath + ";Version=3;");
        public static void Open(SQLiteConnection connection)
        {
            // An already open connection is left as is, so it is safe to call before every
            // statement.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                //首次使用前建立文件夹与数据表
                Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
                Directory.CreateDirectory(ImgPath);
                // The connection must be open before the CREATE TABLE statement: ExecuteNonQuery
                // calls Open again, and it is the Open state that stops that second call from
                // repeating this block.
                connection.Open();
                // Columns: num is the auto-numbered key; type, content, time, program and pinned
                // are stored as text.
                ExecuteNonQuery("create table if not exists history (num INTEGER PRIMARY KEY, type TEXT, content TEXT, time TEXT, program TEXT, pinned TEXT)");
            }
        }
        // 执行SQL语句 
        public static void ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            Open(SqLiteConnection);
            // Each statement runs in its own transaction; if the command throws, the transaction
            // is disposed without Commit and its changes are rolled back.
            using (SQLiteTransaction transaction = SqLiteConnection.BeginTransaction())
            {
                using (SQLiteCommand command = SqLiteConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Parameters.AddRange(parameters);
                    command.ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }
        // 记录一条历史
        public static void AddHistory(string type, string content, string time, string program)
        {
            // The values are passed as parameters, so they need no escaping; new rows always start
            // with pinned = '0'.
            ExecuteNonQuery("insert into history (type, content, time, program, pinned) values (@type, @content, @time, @program, '0')",
                new SQLiteParameter("@type", type), new SQLiteParameter("@content", content), new SQLiteParameter("@time", time), new SQLiteParameter("@program", program));
        }
        // 读取SQL数据 
        public static DataTable ExecuteQuery(String sql)
        {
            DataTable table = new DataTable();
            // The result has no type column; the type is folded into the text column as a prefix
            // instead.
            foreach (string column in new[] { "num", "text", "time", "program", "pinned" })
            {
                table.Columns.Add(column);
            }
            // The SQL must select num, type, content, time, program and pinned in that order,
            // because the reader below reads the columns by position.
            Open(SqLiteConnection);
            {
                using (SQLiteCommand command = SqLiteConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    SQLiteDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        //序号、type、文本、时间、程序位置、置顶状态
                        string num = reader.GetInt32(0).ToString();
                        string type = reader.GetString(1);
                        //Text或Img
                        object content = null;
                        try
                        {
                            content = reader.GetValue(2);
                        }
                        catch (Exception exc)
                        {
                            // A content value that cannot be read does not stop the loop; the row
                            // appears with text "Error|" followed by the exception message.
                            content = "Error|" + exc.Message;
                        }
                        string showText = null;
                        switch (type)
                        {
                            case "TEXT":
                                showText = Convert.ToString(content);
                                break;
                            case "IMG":
                                // Images and files keep their stored content (e.g. a path) behind
                                // a prefix that tells the display which kind of row it is, such as
                                // "Img|..." or "File|...".
                                showText = "Img|" + content.ToString();
                                break;
                            case "FILE":
                                showText = "File|" + content.ToString();
                                break;
                            default:
                                // An unknown type shows only the .NET type name of the content,
                                // e.g. "Byte|System.Byte[]".
                                showText = "Byte|" + content.GetType().ToString();
                                break;
                        }
                        // The stored time is parsed and then reformatted in the current culture,
                        // so a time string that cannot be parsed throws and ends the whole query.
                        var time = Convert.ToDateTime(reader.GetString(3)).ToString();
                        var program = reader.GetString(4);
                        var pinned = reader.GetString(5);
                        table.Rows.Add(num, showText, time, program, pinned);
                    }
                }    
            }
            return table;
        }

        //保存图片到本地
        public static void SaveImageToJpeg(BitmapSource tempSource, int quality, string filepath)
        {

            
            JpegBitmapEncoder jpeg = new JpegBitmapEncoder();
            BitmapFrame frame = BitmapFrame.Create(tempSource);
            jpeg.Frames.Add(frame);
            // JpegBitmapEncoder accepts QualityLevel values from 1 to 100 and throws outside that
            // range.
            jpeg.QualityLevel = quality;            
            // File.Create overwrites any existing file at this path; the target folder must
            // already exist, and Open creates ImgPath for this.
            using (var stm = File.Create(filepath))
            {
                jpeg.Save(stm);
            }
        }
        //SQL参数修改
        public static string SqlClean(string source)
        {
            // Single quotes are doubled first so that the later replacements cannot produce new
            // quotes; the other characters become full-width look-alikes or get a space inserted.
            source = source.Replace("'", "''");
            source = source.Replace(";", "；");
            source = source.Replace("(", "（");
            source = source.Replace(")", "）");
            source = source.Replace("xp_", "x p_");
            source = source.Replace("sp_", "s p_");
            source = source.Replace("0x", "0 x");

            return source;
        }
        //SQL参数修复
        public static string SqlRebuild(string source)
        {
            // Reverses SqlClean step by step, e.g. "it''s" becomes "it's" again. Text that already
            // held full-width '；' or '（', or "x p_", before cleaning comes back in the ASCII form.
            source = source.Replace("''", "'");
            source = source.Replace("；", ";");
            source = source.Replace("（", "(");
            source = source.Replace("）", ")");
            source = source.Replace("x p_", "xp_");
            source = source.Replace("s p_", "sp_");
            source = source.Replace("0 x", "0x");
            
            return source;
        }
    }
}

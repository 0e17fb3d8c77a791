/*
 * Settings window that shows the language choice and one row per CBP_ setting with the saved
 * hotkey's display text. A language change is applied and saved at once. A key press in a hotkey
 * box is turned into text by ShowHotKey, saved as text|code under the box's tag and registered
 * again.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Clipbrd_Plus
{
    //设置页
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            LanguageBox.SelectedIndex = Convert.ToInt32(ConfigurationManager.AppSettings["Language"]);
            // The handler is attached after the initial SelectedIndex is set, so opening the
            // window does not re-apply and re-save the language.
            LanguageBox.SelectionChanged += LanguageBox_SelectionChanged;
            //每个快捷键一行：名称与已保存的快捷键
            foreach (string tag in ConfigurationManager.AppSettings.AllKeys.Where(k => k.StartsWith("CBP_")))
            {
                TextBlock label = new TextBlock { Width = 160 };
                label.SetResourceReference(TextBlock.TextProperty, tag);
                // Only the part before | is shown, e.g. Ctrl+H from Ctrl+H|251. The box is
                // read-only, so only the key handler changes it.
                TextBox box = new TextBox { Tag = tag, IsReadOnly = true, Text = ConfigurationManager.AppSettings[tag].Split('|')[0] };
                box.PreviewKeyDown += HotKeyBox_PreviewKeyDown;
                DockPanel row = new DockPanel { Margin = new Thickness(0, 6, 0, 0) };
                row.Children.Add(label);
                row.Children.Add(box);
                HotKeyPanel.Children.Add(row);
            }
        }

        //切换语言并保存
        private void LanguageBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PublicFunction.LanguageShow(LanguageBox.SelectedIndex);
            PublicFunction.ReviseConfig("Language", LanguageBox.SelectedIndex.ToString());
        }

        //设置快捷键：显示、保存并注册
        private void HotKeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox box = (TextBox)sender;
            string text = PublicFunction.ShowHotKey(e);
            if (text != null)
            {
                // HotKeyCode is read right after ShowHotKey, so by then it must hold the code for
                // this key press.
                string hotKey = text + "|" + MyVariable.Variable.HotKeyCode;
                box.Text = text;
                PublicFunction.ReviseConfig((string)box.Tag, hotKey);
                PublicFunction.RegHotKey(hotKey, (string)box.Tag);
                e.Handled = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MyVariable.Variable.SettingLoaded = false;
        }
    }
}

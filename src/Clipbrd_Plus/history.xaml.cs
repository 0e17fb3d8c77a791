/*
 * Lists the history table newest first (highest num) and sets HistoryLoaded once loaded. Losing
 * focus closes the window through FindCloseWindow with its own title, and closing clears both
 * history flags.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Clipbrd_Plus
{
    public partial class history : Window
    {
        public history()
        {
            InitializeComponent();
            //最新的在前
            HistoryList.ItemsSource = PublicFunction.ExecuteQuery("select * from history order by num desc").DefaultView;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MyVariable.Variable.HistoryLoaded = true;
        }

        //失去焦点时关闭小历史记录
        private void Window_Deactivated(object sender, EventArgs e)
        {
            PublicFunction.FindCloseWindow(Title);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MyVariable.Variable.HistoryLoaded = false;
            MyVariable.Variable.TempLoadedHistory = false;
        }
    }
}

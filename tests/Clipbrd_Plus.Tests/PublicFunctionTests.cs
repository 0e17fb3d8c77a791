/*
 * xUnit tests that run PublicFunction against the real history table and application config. They
 * check reading the key out of a stored hotkey string, storing history rows, and adding then
 * replacing a setting. The history test empties the table first, and the config test leaves a
 * CBP_Test setting saved.
 */
using System.Configuration;
using System.Data;
using System.Windows.Input;
using Xunit;

namespace Clipbrd_Plus.Tests
{
    public class PublicFunctionTests
    {
        [Fact]
        public void Text2KeyReadsTheKeyOfAStoredHotkey()
        {
            Assert.Equal(Key.H, PublicFunction.Text2Key("Ctrl+H|251"));
            Assert.Equal(Key.None, PublicFunction.Text2Key(null));
        }

        [Fact]
        public void HistoryComesBackAsItWasCopied()
        {
            // Apostrophe, parentheses and semicolon matter in SQL, so getting this text back
            // unchanged shows that AddHistory stores it as given.
            string text = "it's (a) test; 0x1";
            string fullWidth = "全角（括号）；分号 and ''two''";
            PublicFunction.ExecuteNonQuery("delete from history");
            PublicFunction.AddHistory("TEXT", text, "2026-12-10 15:00:00", "C:\\note.exe");
            PublicFunction.AddHistory("IMG", "C:\\picture\\1.jpg", "2026-12-10 15:01:00", "");
            PublicFunction.AddHistory("TEXT", fullWidth, "2026-12-10 15:01:30", "");

            DataTable rows = PublicFunction.ExecuteQuery("select * from history order by num");
            Assert.Equal(text, rows.Rows[0]["text"]);
            Assert.Equal("C:\\note.exe", rows.Rows[0]["program"]);
            // IMG and FILE content is stored with an Img| or File| prefix, while TEXT is stored as
            // is.
            Assert.Equal("Img|C:\\picture\\1.jpg", rows.Rows[1]["text"]);
            Assert.Equal(fullWidth, rows.Rows[2]["text"]);

            PublicFunction.AddHistory("FILE", "C:\\a.txt", "2026-12-10 15:02:00", "");
            rows = PublicFunction.ExecuteQuery("select * from history order by num desc");
            // Descending num puts the newest row first, which is the order the history window
            // uses.
            Assert.Equal(4, rows.Rows.Count);
            Assert.Equal("File|C:\\a.txt", rows.Rows[0]["text"]);
        }

        [Fact]
        public void ReviseConfigAddsAndReplacesASetting()
        {
            PublicFunction.ReviseConfig("CBP_Test", "Ctrl+H|251");
            Assert.Equal("Ctrl+H|251", ConfigurationManager.AppSettings["CBP_Test"]);
            PublicFunction.ReviseConfig("CBP_Test", "Alt+J|153");
            //Mono 的 RefreshSection 不重新载入 appSettings：从保存的配置读回
            Assert.Equal("Alt+J|153", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["CBP_Test"].Value);
        }
    }
}

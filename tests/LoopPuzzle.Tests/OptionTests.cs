/*
 * Exercises the options dialog opened by toolbar item 8 and the help box opened by item 9.
 * SetOptions registers an OnDialog handler that fills the dialog's controls and clicks a button,
 * and only then opens the dialog, because the handler has to be in place before the modal form
 * appears. The tests then check what a new grid size, hint count or step setting does to the
 * window and to the next generated puzzle. They also check that cancelling keeps every value.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LoopPuzzle.Tests
{
    /// <summary>オプション設定 and ヘルプ.</summary>
    public class OptionTests
    {
        /// <summary>
        /// Answers the options dialog with these values; null keeps a value. Returns the hint
        /// maximum the dialog showed when it opened.
        /// </summary>
        private static decimal SetOptions(Driver d, int? x, int? y, int? hint, bool? step, string button = "OK")
        {
            // The lambda writes this value, and it stays 0 if no dialog ever opens.
            decimal hintMaximum = 0;
            d.OnDialog(f =>
            {
                // The maximum is read before any value is set, so it reflects the board the dialog
                // opened on: 25 for a 5x5 board.
                hintMaximum = ((NumericUpDown)f.Controls["numericUpDownHint"]).Maximum;
                if (x.HasValue) ((NumericUpDown)f.Controls["numericUpDownX"]).Value = x.Value;
                if (y.HasValue) ((NumericUpDown)f.Controls["numericUpDownY"]).Value = y.Value;
                if (hint.HasValue) ((NumericUpDown)f.Controls["numericUpDownHint"]).Value = hint.Value;
                if (step.HasValue) ((CheckBox)f.Controls["checkBoxStep"]).Checked = step.Value;
                // The button is found by its text, so First throws if no button carries that text.
                f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            });
            // The handler runs while this click shows the modal form, and the click returns once
            // the dialog has closed.
            d.Tool(8).PerformClick();
            return hintMaximum;
        }

        [Fact]
        public void NewSizeRelayoutsTheWindowAndGeneratesThatSize()
        {
            using (var d = new Driver())
            {
                // Sizes 5 and 6 give the title "6x7", one more than the cell count each way, and 5
                // × 6 = 30 clue boxes.
                SetOptions(d, 5, 6, null, null);
                Assert.Equal("ループパズル (6x7)", d.Form.Text);
                Assert.Equal(30, Form1.textBox.Length);
                // The canvas height follows the row count: six cells plus 10.
                Assert.Equal(d.CellSize * 6 + 10, d.Canvas.Height);
                // After the relayout the form buttons must still end above the status strip.
                Assert.True(d.Button(3).Bottom <= d.Form.Controls["statusStrip1"].Top);
                d.Generate();
                Assert.Equal(3, Form1.placeMode);
                Assert.Equal(30, d.Clues().Length);
            }
        }

        [Fact]
        public void HintCountSetsHowManyCluesAreLeft()
        {
            using (var d = new Driver(6, 6))
            {
                // The 6x6 board has 36 cells, and 30 of them should keep a clue.
                SetOptions(d, null, null, 30, null);
                d.Generate();
                int many = d.Clues().Count(c => c >= 0);
                SetOptions(d, null, null, 20, null);
                // OK accepts replacing the clues already on the board.
                d.Answer("OK");
                d.Generate();
                int few = d.Clues().Count(c => c >= 0);
                // Each range allows the count to be one below the number asked for.
                Assert.InRange(many, 29, 30);
                Assert.InRange(few, 19, 20);
            }
        }

        [Fact]
        public void StepAnswersCanBeSwitchedOffAndOn()
        {
            using (var d = new Driver(5, 5))
            {
                Assert.Equal(25, SetOptions(d, null, null, null, false));
                d.Generate();
                // With step answers off, the next-step button stays disabled after generation.
                Assert.False(d.Button(3).Enabled);
                d.Run(4);
                d.AssertSolved();

                SetOptions(d, null, null, null, true);
                d.Answer("OK");
                d.Generate();
                Assert.True(d.Button(3).Enabled);
            }
        }

        [Fact]
        public void CancelKeepsSizeAndSettings()
        {
            using (var d = new Driver())
            {
                // Every value is changed before cancelling, so any value that got through would
                // show.
                SetOptions(d, 7, 8, 10, false, "キャンセル");
                // gridDimensionX is 10 for the default "11x11" title.
                Assert.Equal(10, Form1.gridDimensionX);
                Assert.Equal("ループパズル (11x11)", d.Form.Text);
                string shown = null;
                d.OnDialog(f =>
                {
                    // Reopening the dialog reads back X, Y, hint count and step as one
                    // comma-separated string.
                    shown = string.Join(",", new[] { "numericUpDownX", "numericUpDownY", "numericUpDownHint" }.Select(n => ((NumericUpDown)f.Controls[n]).Value)) +
                        "," + ((CheckBox)f.Controls["checkBoxStep"]).Checked;
                    f.Close();
                });
                d.Tool(8).PerformClick();
                // These are the values the dialog shows by default.
                Assert.Equal("10,10,60,True", shown);
            }
        }

        [Fact]
        public void HelpShowsHowToUseTheProgram()
        {
            using (var d = new Driver())
            {
                string text = null;
                d.OnDialog(f =>
                {
                    // Mono's message box keeps its text in this field.
                    text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    f.Close();
                });
                d.Tool(9).PerformClick();
                Assert.Equal(new[] { "ヘルプ" }, d.Dialogs);
                // The help text must name how to play and every main button.
                foreach (string word in new[] { "遊び方", "自動出題", "入力出題", "パターン出題", "次解答", "全解答", "元に戻る", "終了" })
                {
                    Assert.Contains(word, text);
                }
            }
        }
    }
}

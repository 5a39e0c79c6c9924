/*
 * Drives the puzzle's main window through a Driver and checks what each form button and toolbar
 * item leaves behind: the layout at start, clue generation, step-by-step and full solving,
 * clearing the answer, stopping the worker, and quitting. Each test opens its own Driver in a
 * using block, so the window is disposed even when an assertion fails. Most tests pass a small
 * size and call Generate first, because the later buttons only act on a shown puzzle. Message-box
 * replies are set with Answer before the click that raises the box, and Dialogs is then compared
 * with the boxes the test expects.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LoopPuzzle.Tests
{
    public class MainJobsTests
    {
        [Fact]
        public void StartShowsToolbarButtonsGridAndStatusBar()
        {
            using (var d = new Driver())
            {
                // Controls are looked up by designer name, so renaming one makes the lookup return
                // null and the cast or the next access fail.
                var toolStrip = (ToolStrip)d.Form.Controls["toolStrip1"];
                var statusStrip = (StatusStrip)d.Form.Controls["statusStrip1"];
                // Every toolbar item the tests reach by index, up to Tool(10), counts among these
                // eleven buttons.
                Assert.Equal(11, toolStrip.Items.OfType<ToolStripButton>().Count());
                // Docked across the whole window, so no button goes into the overflow.
                Assert.Equal(d.Form.ClientSize.Width, toolStrip.Width);
                Assert.False(toolStrip.OverflowButton.Visible);
                // The status strip must end exactly at the bottom of the client area.
                Assert.Equal(d.Form.ClientSize.Height, statusStrip.Bottom);
                // The canvas must sit strictly between the toolbar and the first form button.
                Assert.True(d.Canvas.Top > toolStrip.Bottom && d.Canvas.Bottom < d.Button(0).Top);
                Assert.Equal("ループパズル (11x11)", d.Form.Text);
                // At start only the first three buttons work, and the three after them wait for a
                // puzzle.
                Assert.True(d.Button(0).Enabled && d.Button(1).Enabled && d.Button(2).Enabled);
                Assert.False(d.Button(3).Enabled || d.Button(4).Enabled || d.Button(5).Enabled);
            }
        }

        [Fact]
        public void AutoPuzzleShowsCluesAndAsksBeforeReplacingThem()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                // This is the placeMode value the tests expect after generation has finished.
                Assert.Equal(3, Form1.placeMode);
                int[] clues = d.Clues();
                // Entries of zero or more count as clues, the same test the option tests use to
                // count them.
                Assert.Contains(clues, c => c >= 0);
                Assert.True(d.Button(3).Enabled && d.Button(4).Enabled);
                // The clock runs once the puzzle is shown.
                Assert.True(Driver.WaitFor(() => d.Status(2) == "00:00:01", 5));

                // Cancel refuses the question that a second generation asks, so the clues shown
                // must stay as they were.
                d.Answer("Cancel");
                d.Button(0).PerformClick();
                Assert.Equal(new[] { "自動出題" }, d.Dialogs);
                Assert.Equal(clues, d.Clues());
            }
        }

        [Fact]
        public void SolveAllShowsTheLoopHighlightedAndStopsTheClock()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                // Run(4) is the full solve in these tests, and Run(3) is the next-step button.
                d.Run(4);
                d.AssertSolved();
                // Cell i maps to column i % 5 and row i / 5, so i = 7 checks (2, 1), and at least
                // one of the 25 cells must be highlighted.
                Assert.Contains(Enumerable.Range(0, 25), i => d.Highlighted(i % 5, i / 5));
                Assert.StartsWith("所要時間", d.Status(2));
                Assert.True(d.Button(5).Enabled);
                // The shown answer is not drawn over.
                int lines = d.LineCount();
                d.Draw(true, 0, 0);
                Assert.Equal(lines, d.LineCount());
            }
        }

        [Fact]
        public void NextStepShowsTenMoreLinesPerClick()
        {
            using (var d = new Driver(6, 6))
            {
                d.Generate();
                d.Run(3);
                // The first step shows exactly ten lines, so the 6x6 loop must have at least that
                // many.
                Assert.Equal(10, d.LineCount());
                d.Run(3);
                // The second click adds at least one line and never more than ten.
                Assert.True(d.LineCount() > 10 && d.LineCount() <= 20);
            }
        }

        [Fact]
        public void ClearAnswerRemovesTheLoopAndKeepsTheClues()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                int[] clues = d.Clues();
                d.Run(4);
                // Button 5 clears the answer.
                d.Button(5).PerformClick();
                Assert.Equal(0, d.LineCount());
                Assert.Equal(clues, d.Clues());
                // These two sample cells must lose their highlight along with the lines.
                Assert.False(d.Highlighted(0, 0) || d.Highlighted(2, 2));
            }
        }

        [Fact]
        public void StopEndsTheGenerationAndGivesTheButtonsBack()
        {
            using (var d = new Driver())
            {
                // Few clues to leave keep the worker busy until it is stopped.
                Board.Set(d.Form, "hintCount", 1);
                d.Button(0).PerformClick();
                // The array is read once, so the wait below sees cells fill only because the form
                // writes into this same array object.
                string[,] data = Board.Get<string[,]>(d.Form, "currentData");
                // A non-empty cell shows the worker has begun, and the stop item should be usable
                // only from then on.
                Assert.True(Driver.WaitFor(() => data.Cast<string>().Any(c => c != string.Empty)));
                Assert.True(d.Tool(7).Enabled);
                d.Tool(7).PerformClick();
                Assert.Equal("スレッドを中止しました。", d.Status(1));
                // Pumping messages lets the worker's end reach the form before the mode and the
                // buttons are checked.
                Driver.Pump(1000);
                Assert.Equal(-1, Form1.placeMode);
                Assert.True(d.Button(0).Enabled && d.Button(1).Enabled && d.Button(2).Enabled);
                Assert.False(d.Tool(7).Enabled);

                // The half-built clues went with the stop, so 入力出題 starts on an empty board
                // without asking whether to use them.
                d.Answer("Cancel");
                // The Cancel set above would refuse a question about the old clues, so no box at
                // all must appear.
                d.Button(1).PerformClick();
                Assert.Empty(d.Dialogs);
                Assert.Equal(1, Form1.placeMode);
            }
        }

        [Fact]
        public void QuitAsksAboutUnsavedDataAndCancelKeepsTheWindow()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                // Cancel on the quit confirmation must leave the window open.
                d.Answer("Cancel");
                d.Tool(10).PerformClick();
                Assert.Equal(new[] { "確認" }, d.Dialogs);
                Assert.True(d.Form.Visible);
                // The clock goes on counting the same puzzle.
                string time = d.Status(2);
                Assert.True(Driver.WaitFor(() => d.Status(2) != time, 3));

                // No answers the same question the other way, and the window goes.
                d.Answer("No");
                d.Tool(10).PerformClick();
                Assert.False(d.Form.Visible);
            }
        }
    }
}

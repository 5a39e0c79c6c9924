/*
 * Exercises hand entry and pattern entry with a Driver that opens Form1 and sends real clicks and
 * keystrokes. Replies are queued with Answer before the action that opens a message box, and
 * Dialogs collects the captions shown. Clues() lists each cell's clue, with -1 for a blank cell.
 * Buttons follow the help text's order: 0 generate, 1 hand entry, 2 pattern, 3 next answer, 4 full
 * answer, 5 clear, 6 erase, and 7 to 10 enter clues 0 to 3.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace LoopPuzzle.Tests
{
    /// <summary>入力出題 and パターン出題: clicks and keys go through the X server to the clue boxes.</summary>
    public class EntryTests
    {
        [Fact]
        public void HandEnteredPuzzleIsVerifiedAndSolved()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                int[] clues = d.Clues();

                // Answering No to the prompt on a generated puzzle starts hand entry with every
                // cell blank; the next test answers Yes and keeps the clues.
                d.Answer("No");
                d.Button(1).PerformClick();
                Assert.Equal(new[] { "入力出題" }, d.Dialogs);
                Assert.All(d.Clues(), c => Assert.Equal(-1, c));

                // Alternates input styles. Odd clue cells are typed, and even ones go through the
                // buttons after a deliberately wrong clue. For clue 3, button 7 enters 0, button 6
                // erases it, and button 10 enters 3.
                bool typed = false;
                for (int i = 0; i < clues.Length; i++)
                {
                    if (clues[i] < 0)
                    {
                        continue;
                    }
                    Driver.Click(Form1.textBox[i]);
                    if (typed)
                    {
                        // A wrong clue first, corrected with the buttons.
                        d.Button(7 + (clues[i] + 1) % 4).PerformClick();
                        d.Button(6).PerformClick();
                        d.Button(7 + clues[i]).PerformClick();
                    }
                    else
                    {
                        Driver.Xdo("type " + clues[i]);
                    }
                    typed = !typed;
                }
                Assert.Equal(clues, d.Clues());

                // Finishing entry verifies the clues, switches to play mode 3, restores the button
                // label and enables all five puzzle buttons.
                d.Run(1);
                Assert.Equal(3, Form1.placeMode);
                Assert.Equal("入力出題(&M)", d.Button(1).Text);
                Assert.True(Enumerable.Range(0, 5).All(i => d.Button(i).Enabled));
                d.Run(4);
                d.AssertSolved();
            }
        }

        [Fact]
        public void HandEntryCanKeepTheShownPuzzle()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                int[] clues = d.Clues();
                // Yes keeps the shown clues and switches the button to its finish label.
                d.Answer("Yes");
                d.Button(1).PerformClick();
                Assert.Equal(1, Form1.placeMode);
                Assert.Equal(clues, d.Clues());
                Assert.Equal("出題完了(&M)", d.Button(1).Text);
            }
        }

        [Fact]
        public void FinishingAnEmptyEntryReturnsToIdle()
        {
            using (var d = new Driver(5, 5))
            {
                // Starting and finishing an entry with no clues shows no dialog. It returns to
                // idle, where only generate, hand entry and pattern are enabled.
                d.Button(1).PerformClick();
                d.Button(1).PerformClick();
                Assert.Empty(d.Dialogs);
                Assert.Equal(-1, Form1.placeMode);
                Assert.Equal("入力出題(&M)", d.Button(1).Text);
                Assert.Equal(new[] { true, true, true, false, false, false }, Enumerable.Range(0, 6).Select(i => d.Button(i).Enabled));
            }
        }

        [Fact]
        public void OnlyCluesZeroToThreeGoIntoTheSelectedCell()
        {
            using (var d = new Driver(5, 5))
            {
                d.Button(1).PerformClick();
                d.Answer("OK");
                // With no cell selected, the clue-2 button shows a message box with an empty
                // caption and changes no cell.
                d.Button(9).PerformClick();
                Assert.Equal(new[] { "" }, d.Dialogs);
                Assert.All(d.Clues(), c => Assert.Equal(-1, c));

                Driver.Click(Form1.textBox[6]);
                // 5, a and 4 are all outside 0 to 3, so the key handler suppresses them and the
                // box stays empty.
                Driver.Xdo("type 5a4");
                Assert.Equal("", Form1.textBox[6].Text);
                Driver.Xdo("type 2");
                Assert.Equal("2", Form1.textBox[6].Text);
                // A new digit replaces the old one instead of appending, because each digit sets
                // the whole cell.
                Driver.Xdo("type 1");
                Assert.Equal("1", Form1.textBox[6].Text);
                Driver.Xdo("key Delete");
                Assert.Equal("", Form1.textBox[6].Text);

                // The arrow keys move the selection.
                Driver.Xdo("key Right key Down");
                Driver.Xdo("type 3");
                Assert.Equal("3", Form1.textBox[12].Text);
                Assert.Equal(Color.Lavender, Form1.textBox[6].BackColor);
                Assert.Equal(Color.LightSkyBlue, Form1.textBox[12].BackColor);
            }
        }

        [Fact]
        public void StoppingAPatternGivesTheButtonItsLabelBack()
        {
            using (var d = new Driver(6, 6))
            {
                string label = d.Button(2).Text;
                int width = d.Button(2).Width;
                d.Button(2).PerformClick();
                foreach (int cell in new[] { 14, 15, 20, 21 })
                {
                    Driver.Click(Form1.textBox[cell]);
                }
                // Few clues to leave keep the worker busy until it is stopped.
                Board.Set(d.Form, "hintCount", 1);
                d.Button(2).PerformClick();
                // Tool 7 stops work, and it is enabled only while the worker runs; stopping must
                // restore the pattern button's text and width.
                Assert.True(d.Tool(7).Enabled);
                d.Tool(7).PerformClick();
                Assert.Equal(label, d.Button(2).Text);
                Assert.Equal(width, d.Button(2).Width);
            }
        }

        [Fact]
        public void ShadedBlockBecomesTheLoopAndALoneCellIsRejected()
        {
            using (var d = new Driver(6, 6))
            {
                d.Button(2).PerformClick();
                // Shades columns 2 to 3 and rows 2 to 4, cells 14, 15, 20, 21, 26 and 27. Its
                // outline is 2 x (2 + 3) = 10 segments: top at row 2, bottom at row 5, left at x 2
                // and right at x 4.
                for (int row = 2; row <= 4; row++)
                {
                    for (int col = 2; col <= 3; col++)
                    {
                        Driver.Click(Form1.textBox[col + row * 6]);
                    }
                }
                Assert.Equal(Color.Yellow, Form1.textBox[2 + 2 * 6].BackColor);
                d.Run(2);
                Assert.Equal(3, Form1.placeMode);
                d.Run(4);
                d.AssertSolved();
                Assert.Equal(10, d.LineCount());
                Assert.True(d.Line(true, 2, 2) && d.Line(true, 3, 5) && d.Line(false, 2, 4) && d.Line(false, 4, 2));

                d.Answer("No");
                d.Button(2).PerformClick();
                // A single corner cell is rejected: the status shows the unsuitable-pattern
                // message, play mode is not entered and the button label returns.
                Driver.Click(Form1.textBox[0]);
                d.Run(2);
                Assert.Equal("出題パターンが不適切です。", d.Status(1));
                Assert.NotEqual(3, Form1.placeMode);
                Assert.Equal("パターン出題(&P)", d.Button(2).Text);
            }
        }
    }
}

/*
 * Checks drawing on the canvas through the Driver's Draw, which takes a flag and two coordinates
 * for each edge, together with toolbar items 5 and 6, which take back and redo lines. Lines
 * returns the drawn edges as (flag, x, y) tuples, so an answer from a full solve can be replayed
 * edge by edge. The tests tie play to the solver: drawing the whole loop by hand stops the clock,
 * and a next step continues from the lines already drawn.
 */
using System.Linq;
using Xunit;

namespace LoopPuzzle.Tests
{
    /// <summary>Drawing the loop on the canvas with real clicks, 元に戻る and やり直し.</summary>
    public class PlayTests
    {
        [Fact]
        public void LinesAreDrawnTakenBackAndRedone()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                // Both take-back and redo are off before any line is drawn.
                Assert.False(d.Tool(5).Enabled || d.Tool(6).Enabled);
                d.Draw(true, 0, 0);
                // The same coordinates with the other flag make a separate edge, so three lines
                // are counted.
                d.Draw(false, 0, 0);
                d.Draw(true, 1, 0);
                Assert.Equal(3, d.LineCount());
                Assert.True(d.Tool(5).Enabled);

                // Two take-backs leave only the first edge.
                d.Tool(5).PerformClick();
                d.Tool(5).PerformClick();
                Assert.Equal(new[] { System.Tuple.Create(true, 0, 0) }, d.Lines());
                Assert.True(d.Tool(6).Enabled);
                d.Tool(6).PerformClick();
                Assert.Equal(2, d.LineCount());
                Assert.True(d.Line(false, 0, 0));
                // Redone up to the newest line: the game goes on.
                d.Tool(6).PerformClick();
                Assert.Equal(3, d.LineCount());
                Assert.StartsWith("00:", d.Status(2));
                Assert.True(d.Button(4).Enabled);

                // The same edge twice: the line goes again. A click inside a cell changes nothing.
                d.Draw(true, 3, 3);
                d.Draw(true, 3, 3);
                // This clicks the middle of cell (2, 2): with a CellSize of 40 it would be 80 + 6
                // + 20 = 106 on each axis.
                Driver.Click(d.Canvas, 2 * d.CellSize + 6 + d.CellSize / 2, 2 * d.CellSize + 6 + d.CellSize / 2);
                Assert.Equal(3, d.LineCount());
                // New drawing empties the redo list.
                Assert.False(d.Tool(6).Enabled);
                Assert.StartsWith("00:", d.Status(2));
            }
        }

        [Fact]
        public void DrawingTheWholeLoopSolvesThePuzzle()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                d.Run(4);
                var answer = d.Lines();
                // The solved answer is saved first and the board cleared, so the replay starts
                // from nothing.
                d.Button(5).PerformClick();
                Assert.Equal(0, d.LineCount());

                foreach (var line in answer)
                {
                    d.Draw(line.Item1, line.Item2, line.Item3);
                }
                Assert.Equal(answer, d.Lines());
                Assert.StartsWith("所要時間", d.Status(2));
                Assert.Contains(Enumerable.Range(0, 25), i => d.Highlighted(i % 5, i / 5));
            }
        }

        [Fact]
        public void NextStepGoesOnFromTheDrawnLines()
        {
            using (var d = new Driver(6, 6))
            {
                d.Generate();
                d.Run(4);
                var answer = d.Lines();
                d.Button(5).PerformClick();

                // The first three answer edges are drawn by hand before asking for a step.
                var drawn = answer.Take(3).ToList();
                foreach (var line in drawn)
                {
                    d.Draw(line.Item1, line.Item2, line.Item3);
                }
                d.Run(3);
                var shown = d.Lines();
                // The three drawn lines plus the step's ten give 13.
                Assert.Equal(13, shown.Count);
                // Every shown line belongs to the answer, and every hand-drawn line is still
                // shown.
                Assert.Subset(answer.ToHashSet(), shown.ToHashSet());
                Assert.Subset(shown.ToHashSet(), drawn.ToHashSet());
            }
        }

        [Fact]
        public void UndoAndRedoStepThroughTheShownSteps()
        {
            using (var d = new Driver(6, 6))
            {
                d.Generate();
                d.Run(3);
                Assert.Equal(10, d.LineCount());
                Assert.True(d.Tool(5).Enabled);
                // Each take-back removes one line rather than a whole step: 10 goes to 8, and one
                // redo brings it to 9.
                d.Tool(5).PerformClick();
                d.Tool(5).PerformClick();
                Assert.Equal(8, d.LineCount());
                d.Tool(6).PerformClick();
                Assert.Equal(9, d.LineCount());
            }
        }
    }
}

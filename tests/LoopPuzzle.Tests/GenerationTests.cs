using System;
using System.Linq;
using Xunit;

namespace LoopPuzzle.Tests
{
    /// <summary>
    /// 自動出題's own steps run on the UI thread with a seeded Random, so that the loop it draws
    /// and the clues it removes are known.
    /// </summary>
    public class GenerationTests
    {
        /// <summary>Picks the centre cell of the grid as the first clue to remove.</summary>
        private sealed class CentreFirst : Random
        {
            private readonly int cells;
            private bool picked;

            public CentreFirst(int seed, int cells) : base(seed)
            {
                this.cells = cells;
            }

            public override int Next(int maxValue)
            {
                if (maxValue == cells && !picked)
                {
                    picked = true;
                    return cells / 2;
                }
                return base.Next(maxValue);
            }
        }

        [Fact]
        public void AWalkFromTheEastOrSouthBorderIsJudgedByItsOwnStartCell()
        {
            using (var d = new Driver(5, 5))
            {
                // Seed 14 lays the loop below (# inside, with each cell's line count). The walk
                // from the outside corner cell (4,4) goes left to (3,4) and out through its open
                // bottom edge; back on the border the start is on, that is isolated unless the
                // start's own bottom edge is a line, and it is open. The bottom edge of (0,4), a
                // line, has nothing to do with that walk.
                //   +  +--+  +--+  +
                //    .2|#3|.3|#3|.2
                //   +--+  +--+  +--+
                //   |#2 #1 #2 #0 #3|
                //   +  +  +  +  +--+
                //   |#2 #0 #0 #2|.2
                //   +  +  +  +  +  +
                //   |#1 #2 #1 #2|.1
                //   +  +--+  +--+  +
                //   |#3|.3|#3|.2 .0
                //   +--+  +--+  +  +
                Board.Set(d.Form, "rand", new Random(14));
                Assert.False((bool)Board.Call(d.Form, "GetSlitherRoute"));
                // Seed 111: the walk up from the outside corner cell (4,4) turns right at (4,3) and
                // reaches the east border; the start's left edge is a line, its own border edge is
                // open, so it is isolated too.
                Board.Set(d.Form, "rand", new Random(111));
                Assert.False((bool)Board.Call(d.Form, "GetSlitherRoute"));
            }
        }

        [Fact]
        public void AWalkRoundAPocketGoesOnThroughItsOtherOpening()
        {
            // The walk right from (1,1) goes round the 2x2 pocket (1,1)-(2,2) and back into
            // (1,1) from below; a cell it has already left the same way is not walked again, so
            // it goes on left through (0,1) and reaches the west border.
            using (var b = new Board(".....", ".....", ".....", "....."))
            {
                b.H[Board.P(1, 1)] = b.V[Board.P(3, 1)] = b.V[Board.P(3, 2)] = 1;
                b.H[Board.P(2, 3)] = b.H[Board.P(1, 3)] = b.V[Board.P(1, 2)] = 1;
                b.Set("orgCol", 1);
                b.Set("orgRow", 1);
                Assert.True((bool)b.Call("BreakRoute", 1, 1, 0));
            }
        }

        [Fact]
        public void TheCentreClueOfAnOddGridIsRemovedOnceOrKept()
        {
            using (var d = new Driver(5, 5))
            {
                Func<int, int, int[]> generate = (seed, hints) =>
                {
                    Board.Set(d.Form, "hintCount", hints);
                    Board.Set(d.Form, "rand", new CentreFirst(seed, 25));
                    Form1.placeMode = 0;
                    Board.Call(d.Form, "PlaceNumberOnTable");
                    Assert.Equal(3, Form1.placeMode);
                    return d.Clues();
                };
                // Seed 3: the centre clue can go; it counts as one removed clue, so no more than
                // 11 clues are left.
                Assert.True(generate(3, 11).Count(c => c >= 0) <= 11);
                // Seed 7: the centre clue cannot go and stays; the removal goes on in point-
                // symmetric pairs.
                int[] clues = generate(7, 20);
                Assert.True(clues[12] >= 0);
                Assert.All(Enumerable.Range(0, 25), i => Assert.Equal(clues[i] < 0, clues[24 - i] < 0));
            }
        }
    }
}

using Xunit;
using static LoopPuzzle.Tests.Board;

namespace LoopPuzzle.Tests
{
    /// <summary>
    /// Rules of the solver run on small boards set up by hand, as 全解答, 次解答 and 自動出題 run
    /// them. An edge that some solution uses must not be ruled out, and a forced edge is drawn.
    /// </summary>
    public class SolverRuleTests
    {
        /// <summary>One pass of SolvePuzzle, the solver's deductions over every cell.</summary>
        private static void Pass(Board b)
        {
            b.Set("isNext", false);
            b.Call("SolvePuzzle");
        }

        [Fact]
        public void OneWithALineAtACornerRulesOutOnlyTheEdgesAwayFromIt()
        {
            // A line comes into the bottom-left corner of the 1; the edge below its bottom-right
            // corner is ruled out. Its top and left are still open.
            using (var b = new Board("....", ".1..", "....", "...."))
            {
                b.V[P(2, 2)] = 0;
                b.H[P(0, 2)] = 1;
                Pass(b);
                Assert.NotEqual(0, b.H[P(1, 1)]);
                Assert.NotEqual(0, b.V[P(1, 1)]);
            }
        }

        [Fact]
        public void OnesAtACornerWithoutAZeroDrawNothing()
        {
            using (var b = new Board(".1..", "1...", ".0..", "...."))
            {
                Pass(b);
                Assert.NotEqual(1, b.H[P(1, 1)]);
                Assert.NotEqual(1, b.V[P(1, 1)]);
                Assert.NotEqual(1, b.H[P(1, 2)]);
            }
        }

        [Fact]
        public void OneInAGridCornerBesideAZeroIsItsInnerEdgeAndBothContinuations()
        {
            // Top-right corner, 0 below: the left edge, on along the top and left along row 1.
            using (var b = new Board("...1", "...0", "....", "...."))
            {
                Pass(b);
                Assert.Equal(1, b.V[P(3, 0)]);
                Assert.Equal(1, b.H[P(2, 0)]);
                Assert.Equal(1, b.H[P(2, 1)]);
                Assert.NotEqual(1, b.V[P(2, 1)]);
            }
            // Bottom-left corner, 0 above: the right edge, on along the bottom and right along row 3.
            using (var b = new Board("....", "....", "0...", "1..."))
            {
                Pass(b);
                Assert.Equal(1, b.V[P(1, 3)]);
                Assert.Equal(1, b.H[P(1, 4)]);
                Assert.Equal(1, b.H[P(1, 3)]);
                Assert.NotEqual(1, b.V[P(1, 4)]);
            }
        }

        [Fact]
        public void OneOnTheBorderBesideAZeroIsItsInnerEdgeAndTurnsInward()
        {
            // 1 on the top border, 0 on its left, the border edge beyond its right ruled out.
            using (var b = new Board(".01..", ".....", ".....", "....."))
            {
                b.H[P(3, 0)] = 0;
                Pass(b);
                Assert.Equal(1, b.H[P(2, 1)]);
                Assert.Equal(1, b.V[P(2, 1)]);
                Assert.Equal(0, b.V[P(3, 0)]);
            }
            // 0 on its right, the border edge beyond its left ruled out.
            using (var b = new Board("..10.", ".....", ".....", "....."))
            {
                b.H[P(1, 0)] = 0;
                Pass(b);
                Assert.Equal(1, b.H[P(2, 1)]);
                Assert.Equal(1, b.V[P(3, 1)]);
                Assert.Equal(0, b.V[P(2, 0)]);
            }
            // The same two on the bottom border.
            using (var b = new Board(".....", ".....", ".....", ".01.."))
            {
                b.H[P(3, 4)] = 0;
                Pass(b);
                Assert.Equal(1, b.H[P(2, 3)]);
                Assert.Equal(1, b.V[P(2, 2)]);
                Assert.Equal(0, b.V[P(3, 3)]);
            }
            using (var b = new Board(".....", ".....", ".....", "..10."))
            {
                b.H[P(1, 4)] = 0;
                Pass(b);
                Assert.Equal(1, b.H[P(2, 3)]);
                Assert.Equal(1, b.V[P(3, 2)]);
                Assert.Equal(0, b.V[P(2, 3)]);
            }
        }

        [Fact]
        public void TwoInAGridCornerBesideATwoKeepsBothPairsOfEdgesOpen()
        {
            // The border edge of the 2 beside it is drawn whichever pair the corner 2 takes, so
            // it forces neither its inner edges nor its border edges.
            using (var b = new Board("22..", "....", "....", "...."))
            {
                b.H[P(1, 0)] = 1;
                Pass(b);
                Assert.NotEqual(1, b.V[P(1, 0)]);
                Assert.NotEqual(1, b.H[P(0, 1)]);
            }
        }

        [Fact]
        public void AnLShapeBetweenTwoLooseEndsOnTheOtherDiagonalIsDrawn()
        {
            // Loose ends at (2,1) (from above) and (1,2) (from below) can each go on only into
            // the cell between them. Its corner (1,1) already has a line and its corner (2,2) has
            // no way out but into that cell, so both ends go round through (2,2).
            using (var b = new Board("....", "....", "....", "...."))
            {
                b.V[P(2, 0)] = 1;
                b.H[P(2, 1)] = 0;
                b.V[P(1, 2)] = 1;
                b.H[P(0, 2)] = 0;
                b.H[P(0, 1)] = 1;
                b.H[P(2, 2)] = 0;
                b.V[P(2, 2)] = 0;
                b.Set("isNext", false);
                b.Call("AddLinkLine");
                Assert.Equal(1, b.V[P(2, 1)]);
                Assert.Equal(1, b.H[P(1, 2)]);
            }
        }

        [Fact]
        public void AStepIsCheckedAroundItsOwnPointAndFailsOnAnyWronglyRuledOutEdge()
        {
            // IsPuzzleSolved(col, row, ...) compares the 5x5 points round (col, row) with the
            // stored answer: a new answer line there makes the step, a ruled-out answer line
            // anywhere there spoils it.
            using (var b = new Board("......", "......", "......"))
            {
                int[] answerH = b.Get<int[]>("orgindexH");
                // The board before the step: every edge open.
                int[] before = (int[])b.H.Clone();
                int[] beforeV = (int[])b.V.Clone();
                answerH[P(5, 1)] = b.H[P(5, 1)] = 1;
                Assert.True((bool)b.Call("IsPuzzleSolved", 5, 1, before, beforeV));
            }
            using (var b = new Board(".....", ".....", ".....", ".....", "....."))
            {
                int[] answerH = b.Get<int[]>("orgindexH");
                // The board before the step: every edge open.
                int[] before = (int[])b.H.Clone();
                int[] beforeV = (int[])b.V.Clone();
                answerH[P(0, 0)] = 1;
                before[P(0, 0)] = 0;
                answerH[P(0, 4)] = b.H[P(0, 4)] = 1;
                Assert.False((bool)b.Call("IsPuzzleSolved", 2, 2, before, beforeV));
            }
        }

        [Fact]
        public void AStepFoundInTheCellSweepEndsThePass()
        {
            // 次解答: the 0 in the first cell is the step. The loose end at (5,0), whose only way
            // on is right, is left for a later pass.
            using (var b = new Board("0.....", "......", "......", "......"))
            {
                int[] answerH = b.Get<int[]>("orgindexH");
                int[] answerV = b.Get<int[]>("orgindexV");
                answerH[P(0, 0)] = answerH[P(0, 1)] = answerV[P(0, 0)] = answerV[P(1, 0)] = 0;
                answerH[P(4, 0)] = b.H[P(4, 0)] = 1;
                answerV[P(5, 0)] = b.V[P(5, 0)] = 0;
                answerH[P(5, 0)] = 1;
                b.Set("isNext", true);
                b.Call("SolvePuzzle");
                Assert.Equal(0, b.H[P(0, 0)]);
                Assert.Equal(-1, b.H[P(5, 0)]);
            }
        }

        [Fact]
        public void ALineAlongTheBottomBorderIsACandidateWhileItsFarEndCanGoOn()
        {
            // From (2,4) to the left: the far end (1,4) cannot go up, as (1,3) already has two
            // lines, but it can go on to the left.
            using (var b = new Board("....", "....", "....", "...."))
            {
                b.H[P(0, 3)] = b.H[P(1, 3)] = 1;
                Assert.True((bool)b.Call("CanDrawLine", 3, 2, 4));
            }
        }
    }
}

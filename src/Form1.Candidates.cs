/*
 * Holds the line state of a grid puzzle and the logic that decides where a line may go next. Each
 * grid point owns one horizontal edge, to its right, and one vertical edge, below it, in the flat
 * arrays indexH and indexV, and string clues for the cells between points sit in currentData.
 * CanDrawLine tests one edge against link counts and the clues beside it, and GetCandidateLink
 * gathers the edges from a point that pass that test and still leave the far point a way on.
 * LoopCount and IsOutsideBlock walk along drawn edges (value 1). SetcvData and IsPuzzleSolved
 * compare the edges with the orgindexH/orgindexV copy and a second pair of arrays, while
 * button5_Click and ResizeGridDimension reset or rebuild the arrays the other methods index
 * without bounds checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;

namespace LoopPuzzle
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// RedrawCanvas forces isNext to false while it draws and then sets it from orgIsNext, not
        /// from the value it had before.
        /// </summary>
        private bool isNext = false;
        private bool orgIsNext = false;
        private bool isStart;
        private bool allSolved;
        /// <summary>
        /// ResizeGridDimension turns any non-negative cvMode into -1.
        /// </summary>
        private int cvMode;
        private int undoCount;
        private int redoCount;
        /// <summary>
        /// Set by SetcvData to the index of the last cvData entry, so it is -1 when the list is
        /// empty, and zeroed by button5_Click.
        /// </summary>
        private int cvCount;
        private int endCount;
        private int maxUndo;
        /// <summary>
        /// placeMode 3 makes button5_Click enable buttons 3 and 4 and start the timer, and
        /// solveType 1 keeps button 3 off. Both are static, so every Form1 instance shares them.
        /// </summary>
        public static int placeMode;
        public static int solveType;
        /// <summary>
        /// Indices into the button array, rebuilt before each EnableButtons call. Because the list
        /// is static, all instances share it.
        /// </summary>
        public static List<int> buttonEnabled = new List<int>();
        /// <summary>
        /// Each entry is {column, row, code} appended by SetcvData. Only button5_Click clears the
        /// list.
        /// </summary>
        private List<int[]> cvData = new List<int[]>();
        /// <summary>
        /// One entry per grid point, (gridDimensionX + 1) * (gridDimensionY + 1) in all, at col +
        /// row * (gridDimensionX + 1). indexH is the edge to the right neighbour and indexV the
        /// edge to the point below. With gridDimensionX 4, point (2, 1) sits at 7, and its upward
        /// edge is indexV[7 - 5], the vertical entry of point (2, 0).
        /// </summary>
        private int[] indexH;
        private int[] indexV;
        /// <summary>
        /// Same layout as indexH/indexV. IsPuzzleSolved copies these values back into the live
        /// arrays.
        /// </summary>
        private int[] orgindexH;
        private int[] orgindexV;
        /// <summary>
        /// One flag per cell, x by y as allocated in ResizeGridDimension.
        /// </summary>
        private bool[,] isInside;
        private bool[,] orgInside;
        /// <summary>
        /// One flag per grid point, (x + 1) by (y + 1).
        /// </summary>
        private bool[,] lineH;
        private bool[,] lineV;
        private bool[,] textBlockH;
        private bool[,] textBlockV;
        /// <summary>
        /// Cell text indexed [column, row], x by y. An empty string means no clue. Any other text
        /// is passed to int.Parse in CanDrawLine and must be a whole number, or a FormatException
        /// follows.
        /// </summary>
        private string[,] currentData;
        /// <summary>
        /// Copied into currentData by button5_Click.
        /// </summary>
        private string[,] tempData;
        private string[,] orgData;
        /// <summary>
        /// While this thread is alive, button5_Click returns at once.
        /// </summary>
        private Thread currentThread;
        
        /// <summary>
        /// Checks the 5x5 block of grid points centred on point (j, i) (column, row), clipped to the
        /// grid. It returns true when some edge there still holds its orgindexH/orgindexV value and
        /// differs from hindex/vindex, and no edge there is ruled out (0) in hindex/vindex while
        /// the stored answer differs. As a side effect it writes orgindexH/orgindexV back into
        /// indexH/indexV for every point it visits, so the current line state is changed.
        /// </summary>
        private bool IsPuzzleSolved(int j, int i, int[] hindex, int[] vindex)
        {
            bool solved = false;

            // Only rows i-2 to i+2 and columns j-2 to j+2 that fall inside 0..gridDimension are
            // visited. Centred on (0, 0), that is just the 3 by 3 corner of points.
            for (int k = i - 2; k < i + 3; k++)
            {
                if ((k >= 0) && (k <= gridDimensionY))
                {
                    for (int l = j - 2; l < j + 3; l++)
                    {
                        if ((l >= 0) && (l <= gridDimensionX))
                        {
                            int index = l + k * (gridDimensionX + 1);

                            // This test runs before the copy back below. It therefore only sees
                            // edges that already matched the stored copy, and edges that had
                            // drifted from it are restored without setting solved.
                            if (((indexH[index] == orgindexH[index]) && (indexH[index] != hindex[index])) ||
                                ((indexV[index] == orgindexV[index]) && (indexV[index] != vindex[index])))
                            {
                                solved = true;
                            }
                            
                            if (indexH[index] != orgindexH[index])
                            {
                                indexH[index] = orgindexH[index];
                            }

                            if (indexV[index] != orgindexV[index])
                            {
                                indexV[index] = orgindexV[index];
                            }
                            // An edge marked 0 in hindex/vindex that differs from the restored
                            // value makes the result false.
                            if (((hindex[index] == 0) && (indexH[index] != hindex[index])) ||
                                ((vindex[index] == 0) && (indexV[index] != vindex[index])))
                            {
                                // Returning here leaves the rest of the 5x5 block unvisited, so
                                // indexH/indexV may be only partly copied back.
                                return false;
                            }
                        }
                    }
                }
            }
            return solved;
        }

        /// <summary>
        /// Scans every grid point and appends one cvData entry for each edge that still equals its
        /// orgindexH/orgindexV value but differs from hindex/vindex. A horizontal edge gets code 5
        /// when its value is 0 and 1 otherwise, and a vertical edge gets 7 when 0 and 3 otherwise.
        /// For example, indexH = orgindexH = 0 with hindex 1 at point (2, 1) adds {2, 1, 5}. A
        /// point can add two entries, horizontal first. Earlier entries are kept, so a second call
        /// without clearing adds them again.
        /// </summary>
        private void SetcvData(int[] hindex, int[] vindex)
        {
            int index;
            int parameter = 0;

            for (int i = 0; i < gridDimensionY + 1; i++)
            {
                for (int j = 0; j < gridDimensionX + 1; j++)
                {
                    index = j + i * (gridDimensionX + 1);

                    if ((indexH[index] == orgindexH[index]) && (indexH[index] != hindex[index]))
                    {
                        if (indexH[index] == 0)
                        {
                            parameter = 5;
                        }
                        else
                        {
                            parameter = 1;
                        }
                        cvData.Add(new int[] { j, i, parameter });
                    }
                    if ((indexV[index] == orgindexV[index]) && (indexV[index] != vindex[index]))
                    {
                        if (indexV[index] == 0)
                        {
                            parameter = 7;
                        }
                        else
                        {
                            parameter = 3;
                        }
                        cvData.Add(new int[] { j, i, parameter });
                    }
                }
            }
            // With three entries cvCount becomes 2, and with none it becomes -1.
            cvCount = cvData.Count - 1;
        }

        /// <summary>
        /// Follows drawn edges from (col, row), adding one to count per step, and returns the new
        /// count with col and row left at the stopping point. Each pass tries left, right, up and
        /// down in that order and takes the first edge with value 1 whose far point is not yet in
        /// points. The do-while always makes one pass, so the walk can start at a line end. It
        /// continues only while GetLinkCount at the new point is 2.
        /// </summary>
        private int LoopCount(int count, ref int col, ref int row)
        {
            int lastCount = count;
            // points holds each point the walk has left, and the start joins it on the first step,
            // so the walk never re-enters the start. On a closed ring of four edges where
            // GetLinkCount gives 2 at every point, the walk takes three steps and stops beside the
            // start.
            List<Point> points = new List<Point>();

            do
            {
                Point point = new Point(col, row);
                int index = col + row * (gridDimensionX + 1);

                // For a horizontal edge, indexH at a point is the edge to its right. The edge to
                // the left of (col, row) therefore sits at index - 1.
                if ((col > 0) && (indexH[index - 1] == 1) && (points.IndexOf(new Point(col - 1, row)) == -1))
                {
                    points.Add(point);
                    col--;
                    count++;
                }
                else if ((col < gridDimensionX) && (indexH[index] == 1) && (points.IndexOf(new Point(col + 1, row)) == -1))
                {
                    points.Add(point);
                    col++;
                    count++;
                }
                else if ((row > 0) && (indexV[index - gridDimensionX - 1] == 1) && (points.IndexOf(new Point(col, row - 1)) == -1))
                {
                    points.Add(point);
                    row--;
                    count++;
                }
                else if ((row < gridDimensionY) && (indexV[index] == 1) && (points.IndexOf(new Point(col, row + 1)) == -1))
                {
                    points.Add(point);
                    row++;
                    count++;
                }
                // A pass that took no step ends the walk here, before the link-count test runs.
                if (count == lastCount)
                {
                    break;
                }
                lastCount = count;
            }
            while (GetLinkCount(col, row) == 2);

            points.Clear();

            return count;
        }

        /// <summary>
        /// Counts entries equal to 1 in both arrays at every point, and entries of 0 or -1 add
        /// nothing. A single closed square around one cell gives 4: two horizontal and two vertical
        /// edges.
        /// </summary>
        private int TotalLoopCount()
        {
            int count = 0;

            for (int i = 0; i < gridDimensionY + 1; i++)
            {
                for (int j = 0; j < gridDimensionX + 1; j++)
                {
                    int index = j + i* (gridDimensionX + 1);

                    if (indexH[index] == 1)
                    {
                        count++;
                    }
                    if (indexV[index] == 1)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Walks drawn edges from (col, row) the same way LoopCount does, and leaves col and row at
        /// the stopping point. It stops when no unvisited drawn neighbour is left, at a point
        /// without exactly two links, or at the left or right border column on a row other than
        /// the start row. It also stops at the top or bottom border row once the column has moved
        /// off the start column.
        /// </summary>
        private void IsOutsideBlock(ref int col, ref int row)
        {
            int startCol = col;
            int startRow = row;
            // Uses the same visited-point rule and direction order as LoopCount but keeps no
            // count.
            List<Point> points = new List<Point>();

            do
            {
                Point point = new Point(col, row);
                int index = col + row * (gridDimensionX + 1);

                if ((col > 0) && (indexH[index - 1] == 1) && (points.IndexOf(new Point(col - 1, row)) == -1))
                {
                    points.Add(point);
                    col--;
                }
                else if ((col < gridDimensionX) && (indexH[index] == 1) && (points.IndexOf(new Point(col + 1, row)) == -1))
                {
                    points.Add(point);
                    col++;
                }
                else if ((row > 0) && (indexV[index - gridDimensionX - 1] == 1) && (points.IndexOf(new Point(col, row - 1)) == -1))
                {
                    points.Add(point);
                    row--;
                }
                else if ((row < gridDimensionY) && (indexV[index] == 1) && (points.IndexOf(new Point(col, row + 1)) == -1))
                {
                    points.Add(point);
                    row++;
                }
                // The border test uses startRow. Reaching a side column on the start row
                // therefore does not end the walk. A pass that took no step ends it.
                if ((point == new Point(col, row)) || (GetLinkCount(col, row) != 2)  || ((row != startRow) && (col == 0 || col == gridDimensionX)))
                {
                    break;
                }
            }
            while ((col == startCol) || (row != 0 && row != gridDimensionY));
            points.Clear();
        }

        /// <summary>
        /// Returns, for point (j, i), each direction k (0 up, 1 right, 2 down, 3 left) that
        /// CanDrawLine accepts and whose far point either already has a link or has some drawable
        /// direction other than the way back. Each entry is {k, col, row}, where col and row name
        /// the point that owns the edge in indexH/indexV: the upper point for up, (j, i) for right
        /// and down, and the left point for left. For example, k 3 from (4, 2) yields {3, 3, 2},
        /// the indexH entry of point (3, 2).
        /// </summary>
        private List<int[]> GetCandidateLink(int j, int i)
        {
            int farCol, farRow, tried;
            List<int[]> result = new List<int[]>();

            // The four skips drop directions that lead off the grid. At corner (0, 0), only right
            // and down are tried.
            for (int k = 0; k < 4; k++)
            {
                if ((i == 0) && (k == 0))
                {
                    continue;
                }
                if ((j == gridDimensionX) && (k == 1))
                {
                    continue;
                }
                if ((i == gridDimensionY) && (k == 2))
                {
                    continue;
                }
                if ((j == 0) && (k == 3))
                {
                    continue;
                }
                if (CanDrawLine(k, j, i))
                {
                    if (k == 0)
                    {
                        tried = 0;
                        bool blocked = true;

                        // Only a far end with no links is checked further. If it already has a
                        // link, blocked stays true and tried stays 0, so the edge is accepted.
                        if (GetLinkCount(j, i - 1) < 1)
                        {
                            farCol = j;
                            farRow = i - 1;

                            // Onward directions from the far point skip those off the grid and l
                            // 2, which leads straight back down to (j, i).
                            for (int l = 0; l < 4; l++)
                            {
                                if ((farRow == 0) && (l == 0))
                                {
                                    continue;
                                }
                                if ((farCol == gridDimensionX) && (l == 1))
                                {
                                    continue;
                                }
                                if (l == 2)
                                {
                                    continue;
                                }
                                if ((farCol == 0) && (l == 3))
                                {
                                    continue;
                                }
                                tried++;
                                if (CanDrawLine(l, farCol, farRow))
                                {
                                    blocked = false;
                                    break;
                                }
                            }
                        }
                        
                        // tried == 0 means no direction was examined, which happens when the far
                        // end already had links. In that case the edge is kept. Otherwise the edge
                        // is kept only if some onward direction was found drawable.
                        if ((tried == 0) || !blocked)
                        {
                            result.Add(new int[] { k, j, i - 1 });
                        }
                    }
                    else if (k == 1)
                    {
                        bool blocked = true;
                        tried = 0;

                        // Far point (j + 1, i). Direction 3 is skipped there as the way back, and
                        // the edge is recorded at (j, i).
                        if (GetLinkCount(j + 1, i) < 1)
                        {
                            farCol = j + 1;
                            farRow = i;

                            for (int l = 0; l < 4; l++)
                            {
                                if ((farRow == 0) && (l == 0))
                                {
                                    continue;
                                }
                                if ((farCol == gridDimensionX) && (l == 1))
                                {
                                    continue;
                                }
                                if ((farRow == gridDimensionY) && (l == 2))
                                {
                                    continue;
                                }
                                if (l == 3)
                                {
                                    continue;
                                }
                                tried++;
                                if (CanDrawLine(l, farCol, farRow))
                                {
                                    blocked = false;
                                    break;
                                }
                            }
                        }
                        if ((tried == 0) || !blocked)
                        {
                            result.Add(new int[] { k, j, i });
                        }
                    }
                    else if (k == 2)
                    {
                        bool blocked = true;
                        tried = 0;

                        // Far point (j, i + 1). Direction 0 is skipped as the way back. The entry
                        // uses (j, i) because a downward edge is the indexV entry of the upper
                        // point.
                        if (GetLinkCount(j, i + 1) < 1)
                        {
                            farCol = j;
                            farRow = i + 1;

                            for (int l = 0; l < 4; l++)
                            {
                                if (l == 0)
                                {
                                    continue;
                                }
                                if ((farCol == gridDimensionX) && (l == 1))
                                {
                                    continue;
                                }
                                if ((farRow == gridDimensionY) && (l == 2))
                                {
                                    continue;
                                }
                                if ((farCol == 0) && (l == 3))
                                {
                                    continue;
                                }
                                tried++;
                                if (CanDrawLine(l, farCol, farRow))
                                {
                                    blocked = false;
                                    break;
                                }
                            }
                        }
                        if ((tried == 0) || !blocked)
                        {
                            result.Add(new int[] { k, j, i });
                        }
                    }
                    else if (k == 3)
                    {
                        bool blocked = true;
                        tried = 0;

                        // Far point (j - 1, i). Direction 1 is skipped as the way back. The entry
                        // names (j - 1, i) because a leftward edge is the indexH entry of the left
                        // point.
                        if (GetLinkCount(j - 1, i) < 1)
                        {
                            farCol = j - 1;
                            farRow = i;

                            for (int l = 0; l < 4; l++)
                            {
                                if ((farRow == 0) && (l == 0))
                                {
                                    continue;
                                }
                                if (l == 1)
                                {
                                    continue;
                                }
                                if ((farRow == gridDimensionY) && (l == 2))
                                {
                                    continue;
                                }
                                if ((farCol == 0) && (l == 3))
                                {
                                    continue;
                                }
                                tried++;
                                if (CanDrawLine(l, farCol, farRow))
                                {
                                    blocked = false;
                                    break;
                                }
                            }
                        }
                        if ((tried == 0) || !blocked)
                        {
                            result.Add(new int[] { k, j - 1, i });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Decides whether the edge in direction flags (0 up, 1 right, 2 down, 3 left) from (col0,
        /// row0) may be drawn. It rejects at once when GetLinkCount at the start point is 2, when
        /// the edge leads off the grid, when the edge already holds 1 or 0, or when IsLinkBlocked
        /// holds and a named neighbouring edge is 0. Otherwise it tests the one or two cells beside
        /// the edge: a cell with a clue needs GetLoopCount below the parsed clue, and a cell
        /// without one is judged by link counts around the far point. Any other flags value returns
        /// false.
        /// </summary>
        private bool CanDrawLine(int flags, int col0, int row0)
        {
            if (GetLinkCount(col0, row0) == 2)
            {
                return false;
            }

            int index = col0 + row0 * (gridDimensionX + 1);
            bool result = false;

            int col1, row1, loop;

            // The upward edge joins (col0, row0 - 1) and (col0, row0) and is stored as indexV of
            // the upper point. The cells beside it are (col0 - 1, row0 - 1) on the left and (col0,
            // row0 - 1) on the right.
            if (flags == 0)
            {
                if (row0 == 0)
                {
                    return false;
                }
                else if (row0 > 0)
                {
                    // Only an edge still at -1, the value button5_Click writes, gets past this.
                    // Values 1 and 0 are both rejected.
                    if ((indexV[index - gridDimensionX - 1] == 1) || (indexV[index - gridDimensionX - 1] == 0))
                    {
                        return false;
                    }
                    // indexH of the point above is the edge leaving the far point to the right.
                    if ((IsLinkBlocked(0, col0, row0 - 1)) && (indexH[index - gridDimensionX - 1] == 0))
                    {
                        return false;
                    }
                }
                // On the left border, only the cell to the right of the edge exists.
                if (col0 == 0)
                {
                    col1 = col0;
                    row1 = row0 - 1;
                    if (row1 >= 0)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                // Away from the top row, any clue other than "0" passes once loop
                                // is below it. For the top-left corner cell, "1" never passes. "2"
                                // needs loop 0, or loop 1 with the cell's top edge (indexH at
                                // point (0, 0)) drawn. "3" needs loop 1, or loop 2 with that edge
                                // drawn. So "2" with loop 1 and the top edge unset gives false.
                                // Below row 0, the first term already accepts "3".
                                if (((row1 > 0) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((row1 == 0) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexH[index - gridDimensionX - 1] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexH[index - gridDimensionX - 1] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col1, row1) < 2) && (loop < 3) &&
                            ((GetLinkCount(col1, row1) == 1) || 
                            ((GetLinkCount(col1, row1) == 0) && 
                            ((GetLinkCount(col1 + 1, row1) < 2) || ((row1 > 0) && (GetLinkCount(col1, row1 - 1) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
                else if ((col0 > 0) && (col0 < gridDimensionX))
                {
                    col1 = col0 - 1;
                    row1 = row0 - 1;
                    if (row1 >= 0)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            // A "1" in the left cell whose diagonal neighbour (col0, row0 - 2),
                            // meeting it at the far point, holds "0" rules the edge out.
                            if (row1 > 0 && currentData[col1, row1].Equals("1") && currentData[col1 + 1, row1 - 1].Equals("0"))
                            {
                                return false;
                            }
                            // A left cell at or above its clue leaves result false without looking
                            // at the right cell.
                            if (GetLoopCount(col1, row1) < int.Parse(currentData[col1, row1]))
                            {
                                col1 = col0;
                                loop = GetLoopCount(col1, row1);
                                if (!(currentData[col1, row1].Equals(string.Empty)))
                                {
                                    // Mirror of the diagonal test, for a "1" on the right with "0"
                                    // at (col0 - 1, row0 - 2).
                                    if (row1 > 0 && currentData[col1, row1].Equals("1") && currentData[col1 - 1, row1 - 1].Equals("0"))
                                    {
                                        return false;
                                    }
                                    if (loop < int.Parse(currentData[col1, row1]))
                                    {
                                        result = true;
                                    }
                                }
                                else if ((GetLinkCount(col1, row1) < 2) && (loop < 3))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col0, row1) < 2) && (loop < 3))
                        {
                            col1 = col0;
                            loop = GetLoopCount(col1, row1);
                            if (!(currentData[col1, row1].Equals(string.Empty)))
                            {
                                if (row1 > 0 && currentData[col1, row1].Equals("1") && currentData[col1 - 1, row1 - 1].Equals("0"))
                                {
                                    return false;
                                }
                                if (loop < int.Parse(currentData[col1, row1]))
                                {
                                    result = true;
                                }
                            }
                            else if((loop < 3) &&
                                ((GetLinkCount(col1, row1) == 1) || 
                                ((GetLinkCount(col1, row1) == 0) && 
                                ((GetLinkCount(col1 - 1, row1) < 2) ||
                                (GetLinkCount(col1 + 1, row1) < 2) || 
                                ((row1 > 0) && (GetLinkCount(col1, row1 - 1) < 2))))))
                            {
                                result = true;
                            }
                        }
                    }
                }
                else if (col0 == gridDimensionX)
                {
                    col1 = col0 - 1;
                    row1 = row0 - 1;
                    if (row1 >= 0)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                // The same clue rules apply, now for the top-right corner cell.
                                // indexH[index - gridDimensionX - 2] is that cell's top edge,
                                // owned by point (col0 - 1, 0).
                                if (((row1 > 0) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((row1 == 0) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexH[index - gridDimensionX - 2] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexH[index - gridDimensionX - 2] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col0, row1) < 2) && (loop < 3) && 
                            ((GetLinkCount(col0, row1) == 1) || 
                            ((GetLinkCount(col0, row1) == 0) && 
                            ((GetLinkCount(col1, row1) < 2) || ((row1 > 0) && (GetLinkCount(col0, row1 - 1) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
            }
            else if (flags == 1)
            {
                // The rightward edge is indexH of (col0, row0), joining it to (col0 + 1, row0).
                // The cells beside it are (col0, row0 - 1) above and (col0, row0) below.
                if (col0 == gridDimensionX)
                {
                    return false;
                }
                else if (col0 < gridDimensionX)
                {
                    if ((indexH[index] == 1) || (indexH[index] == 0))
                    {
                        return false;
                    }
                    // indexV[index + 1] is the downward edge of the far point (col0 + 1, row0).
                    if ((IsLinkBlocked(1, col0, row0)) && (indexV[index + 1] == 0))
                    {
                        return false;
                    }
                }
                
                // On the top row, only the cell below exists.
                if (row0 == 0)
                {
                    col1 = col0;
                    row1 = row0;
                    if (col1 <= gridDimensionX - 1)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                // The corner rules now cover the top-right corner cell, where col1
                                // is gridDimensionX - 1. indexV[index + 1] is that cell's right
                                // side.
                                if (((col1 < gridDimensionX - 1) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((col1 == gridDimensionX - 1) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexV[index + 1] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexV[index + 1] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col1 + 1, row1) < 2) && (loop < 3) && 
                            ((GetLinkCount(col1 + 1, row1) == 1) || 
                            ((GetLinkCount(col1 + 1, row1) == 0) && 
                            ((GetLinkCount(col1 + 1, row1 + 1) < 2) || ((col1 < gridDimensionX - 1) && (GetLinkCount(col1 + 2, row1) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
                else if ((row0 > 0) && (row0 < gridDimensionY))
                {
                    col1 = col0;
                    row1 = row0 - 1;
                    if (col1 < gridDimensionX)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            // A "1" above with "0" at (col0 + 1, row0), the cell meeting it at the
                            // far point, rules the edge out.
                            if (col1 < gridDimensionX - 1 && currentData[col1, row1].Equals("1") && currentData[col1 + 1, row0].Equals("0"))
                            {
                                return false;
                            }
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                row1 = row0;
                                loop = GetLoopCount(col1, row1);
                                if (!(currentData[col1, row1].Equals(string.Empty)))
                                {
                                    // A "1" below with "0" at (col0 + 1, row0 - 1), diagonal
                                    // across the far point, rules the edge out.
                                    if (col1 < gridDimensionX - 1 && currentData[col1, row1].Equals("1") && currentData[col1 + 1, row1 - 1].Equals("0"))
                                    {
                                        return false;
                                    }
                                    if (loop < int.Parse(currentData[col1, row1]))
                                    {
                                        result = true;
                                    }
                                }
                                else if ((GetLinkCount(col0 + 1, row1) < 2) && (loop < 3))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col0 + 1, row0) < 2) && (loop < 3))
                        {
                            row1 = row0;
                            loop = GetLoopCount(col1, row1);
                            if (!(currentData[col1, row1].Equals(string.Empty)))
                            {
                                if (col1 < gridDimensionX - 1 && currentData[col1, row1].Equals("1") && currentData[col1 + 1, row1 - 1].Equals("0"))
                                {
                                    return false;
                                }
                                if (loop < int.Parse(currentData[col1, row1]))
                                {
                                    result = true;
                                }
                            }
                            else if ((loop < 3) && 
                                ((GetLinkCount(col0 + 1, row1) == 1) ||
                                ((GetLinkCount(col0 + 1, row1) == 0) &&
                                ((GetLinkCount(col0 + 1, row1 - 1) < 2) ||
                                (GetLinkCount(col0 + 1, row1 + 1) < 2) ||
                                ((col1 < gridDimensionX - 1) && (GetLinkCount(col0 + 2, row1) < 2))))))
                            {
                                result = true;
                            }
                        }
                    }
                }
                else if (row0 == gridDimensionY)
                {
                    col1 = col0;
                    row1 = row0 - 1;
                    if (col1 < gridDimensionX)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                if (((col1 < gridDimensionX - 1) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((col1 == gridDimensionX - 1) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexV[index - gridDimensionX] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexV[index - gridDimensionX] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col0 + 1, row0) < 2) && (loop < 3) && ((GetLinkCount(col0 + 1, row0) == 1) || 
                            ((GetLinkCount(col0 + 1, row0) == 0) && 
                            ((GetLinkCount(col0 + 1, row0 - 1) < 2) || ((col1 < gridDimensionX - 1) && (GetLinkCount(col0 + 2, row0) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
            }
            else if (flags == 2)
            {
                if (row0 == gridDimensionY)
                {
                    return false;
                }
                else if (row0 < gridDimensionY)
                {
                    if ((indexV[index] == 1) || (indexV[index] == 0))
                    {
                        return false;
                    }
                    // indexH[index + gridDimensionX + 1] is the rightward edge of the far point
                    // (col0, row0 + 1).
                    if ((IsLinkBlocked(3, col0, row0)) && (indexH[index + gridDimensionX + 1] == 0))
                    {
                        return false;
                    }
                }
                // On the left border, only the cell (0, row0) exists. It is the bottom-left corner
                // cell when row1 is gridDimensionY - 1, and indexH at (0, row0 + 1) is its bottom
                // edge.
                if (col0 == 0)
                {
                    col1 = col0;
                    row1 = row0;
                    if (row1 < gridDimensionY)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                if (((row1 < gridDimensionY - 1) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((row1 == gridDimensionY - 1) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexH[index + gridDimensionX + 1] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexH[index + gridDimensionX + 1] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col1, row0 + 1) < 2) && (loop < 3) && 
                            ((GetLinkCount(col1, row0 + 1) == 1) || 
                            ((GetLinkCount(col1, row0 + 1) == 0) && 
                            ((GetLinkCount(col1 + 1, row0 + 1) < 2) || ((row1 < gridDimensionY - 1) && (GetLinkCount(col1, row0 + 2) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
                else if ((col0 > 0) && (col0 < gridDimensionX))
                {
                    col1 = col0;
                    row1 = row0;
                    if (row1 < gridDimensionY)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            // A "1" on the right with "0" at (col0 - 1, row0 + 1), diagonal across
                            // the far point, rules the edge out.
                            if (row1 < gridDimensionY - 1 && currentData[col1, row1].Equals("1") && currentData[col1 - 1, row1 + 1].Equals("0"))
                            {
                                return false;
                            }
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                col1 = col0 - 1;
                                loop = GetLoopCount(col1, row1);
                                if (!(currentData[col1, row1].Equals(string.Empty)))
                                {
                                    // A "1" on the left with "0" at (col0, row0 + 1) rules the
                                    // edge out.
                                    if (row1 < gridDimensionY - 1 && currentData[col1, row1].Equals("1") && currentData[col1 + 1, row1 + 1].Equals("0"))
                                    {
                                        return false;
                                    }
                                    if (loop < int.Parse(currentData[col1, row1]))
                                    {
                                        result = true;
                                    }
                                }
                                else if ((GetLinkCount(col0, row0 + 1) < 2) && (loop < 3))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col1, row0 + 1) < 2))
                        {
                            col1 = col0 - 1;
                            loop = GetLoopCount(col1, row1);
                            if (!(currentData[col1, row1].Equals(string.Empty)))
                            {
                                if (row1 < gridDimensionY - 1 && currentData[col1, row1].Equals("1") && currentData[col1 + 1, row1 + 1].Equals("0"))
                                {
                                    return false;
                                }
                                if (loop < int.Parse(currentData[col1, row1]))
                                {
                                    result = true;
                                }
                            }
                            else if ((loop < 3) && 
                                ((GetLinkCount(col0, row0 + 1) == 1) ||
                                ((GetLinkCount(col0, row0 + 1) == 0) && 
                                ((GetLinkCount(col0 - 1, row0 + 1) < 2) || (GetLinkCount(col0 + 1, row0 + 1) < 2) || 
                                ((row1 < gridDimensionY - 1) && (GetLinkCount(col0, row0 + 2) < 2))))))
                            {
                                result = true;
                            }
                        }
                    }
                }
                else if (col0 == gridDimensionX)
                {
                    col1 = col0 - 1;
                    row1 = row0;
                    if (row1 < gridDimensionY)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                if (((row1 < gridDimensionY - 1) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((row1 == gridDimensionY - 1) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexH[index + gridDimensionX] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexH[index + gridDimensionX] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col0, row0 + 1) < 2) && (loop < 3) && 
                            ((GetLinkCount(col0, row0 + 1) == 1) || 
                            ((GetLinkCount(col0, row0 + 1) == 0) && 
                            ((GetLinkCount(col0 - 1, row0 + 1) < 2) || 
                            ((row1 < gridDimensionY - 1) && (GetLinkCount(col0, row0 + 2) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
            }
            else if (flags == 3)
            {
                if (col0 == 0)
                {
                    return false;
                }
                else if (col0 > 0)
                {
                    if ((indexH[index - 1] == 1) || (indexH[index - 1] == 0))
                    {
                        return false;
                    }
                    // indexV[index - 1] is the downward edge of the far point (col0 - 1, row0).
                    if ((IsLinkBlocked(0, col0 - 1, row0)) && (indexV[index - 1] == 0))
                    {
                        return false;
                    }
                }
                // On the top row, only the cell (col0 - 1, 0) exists. It is the top-left corner
                // cell when col1 is 0, and indexV[index - 1] is then its left side.
                if (row0 == 0)
                {
                    col1 = col0 - 1;
                    row1 = row0;
                    if(col1 >= 0)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                if (((col1 > 0) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((col1 == 0) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexV[index - 1] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexV[index - 1] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col1, row1) < 2) && (loop < 3) && ((GetLinkCount(col1, row1) == 1) || 
                            ((GetLinkCount(col1, row1) == 0) && 
                            ((GetLinkCount(col1, row1 + 1) < 2) || ((col1 > 0) && (GetLinkCount(col1 - 1, row1) < 2))))))
                        {
                            result = true;
                        }
                    }
                }
                else if ((row0 > 0) && (row0 < gridDimensionY))
                {
                    col1 = col0 - 1;
                    row1 = row0;
                    if (col1 >= 0)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            // A "1" below with "0" at (col0 - 2, row0 - 1), meeting it at the far
                            // point, rules the edge out.
                            if (col1 > 0 && currentData[col1, row1].Equals("1") && currentData[col1 - 1, row1 - 1].Equals("0"))
                            {
                                return false;
                            }
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                row1 = row0 - 1;
                                loop = GetLoopCount(col1, row1);
                                if (!(currentData[col1, row1].Equals(string.Empty)))
                                {
                                    // A "1" above with "0" at (col0 - 2, row0) rules the edge out.
                                    if (col1 > 0 && currentData[col1, row1].Equals("1") && currentData[col1 - 1, row1 + 1].Equals("0"))
                                    {
                                        return false;
                                    }
                                    if (loop < int.Parse(currentData[col1, row1]))
                                    {
                                        result = true;
                                    }
                                }
                                else if ((GetLinkCount(col1, row0) < 2) && (loop < 3))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if (GetLinkCount(col1, row1) < 2)
                        {
                            row1 = row0 - 1;
                            loop = GetLoopCount(col1, row1);
                            if (!(currentData[col1, row1].Equals(string.Empty)))
                            {
                                if (col1 > 0 && currentData[col1, row1].Equals("1") && currentData[col1 - 1, row0].Equals("0"))
                                {
                                    return false;
                                }
                                if (loop < int.Parse(currentData[col1, row1]))
                                {
                                    result = true;
                                }
                            }
                            else if ((loop < 3) && ((GetLinkCount(col1, row0) == 1) || 
                                ((GetLinkCount(col1, row0) == 0) && ((GetLinkCount(col1, row1) < 2) || (GetLinkCount(col1, row0 + 1) < 2) ||
                                ((col1 > 0) && (GetLinkCount(col1 - 1, row0) < 2))))))
                            {
                                result = true;
                            }
                        }
                    }
                }
                else if (row0 == gridDimensionY)
                {
                    col1 = col0 - 1;
                    row1 = row0 - 1;
                    if (col1 >= 0)
                    {
                        loop = GetLoopCount(col1, row1);
                        if (!(currentData[col1, row1].Equals(string.Empty)))
                        {
                            if (loop < int.Parse(currentData[col1, row1]))
                            {
                                if (((col1 > 0) && (!currentData[col1, row1].Equals("0"))) ||
                                    ((col1 == 0) && ((currentData[col1, row1].Equals("2")) && ((loop == 0) || ((loop == 1) && (indexV[index - gridDimensionX - 2] == 1)))) ||
                                    (currentData[col1, row1].Equals("3")) && ((loop == 1) || ((loop == 2) && (indexV[index - gridDimensionX - 2] == 1)))))
                                {
                                    result = true;
                                }
                            }
                        }
                        else if ((GetLinkCount(col1, row0) < 2) && (loop < 3))
                        {
                            if ((GetLinkCount(col1, row0) == 1) || ((GetLinkCount(col1, row0) == 0) && 
                                ((GetLinkCount(col1, row1) < 2) || ((col1 > 0) && (GetLinkCount(col1 - 1, row0) < 2)))))
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            // Stays false unless one of the branches above set it.
            return result;
        }
    
        /// <summary>
        /// Returns play to the start of the current puzzle. Every edge goes back to -1, cell text
        /// comes from tempData, the cvData history and its counters are emptied, and the buttons
        /// and tool strip are re-enabled for play.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            // A click is ignored while currentThread is still alive, so the edge arrays are never
            // reset while it runs.
            if ((currentThread != null) && currentThread.IsAlive)
            {
                return;
            }

            allSolved = false;
            ClearTableModification();

            for (int i = 0; i < indexH.Length; i++)
            {
                indexH[i] = -1;
            }
            for (int i = 0; i < indexV.Length; i++)
            {
                indexV[i] = -1;
            }
            // Copies every element across both dimensions. The sizes match because
            // ResizeGridDimension allocates tempData and currentData alike as [x, y].
            Array.Copy(tempData, currentData, tempData.Length);
            SetCurrentCell();
            cvData.Clear();
            // Zeroing cvCount here differs from the -1 that SetcvData gives an empty list, which
            // affects the endCount test in RedrawCanvas.
            undoCount = maxUndo = redoCount = cvCount = endCount = 0;
            buttonEnabled.Clear();

            // Buttons 0-2 are always enabled and 3-4 only in placeMode 3, with 3 left out when
            // solveType is 1. placeMode 3 with solveType 1 therefore gives {0, 1, 2, 4}.
            for (int i = 0; i < button.Length; i++)
            {
                if ((i < 3) || ((placeMode == 3) && (i > 2) && (i < 5)))
                {
                    if ((solveType == 1) && (i == 3))
                    {
                        continue;
                    }
                    buttonEnabled.Add(i);
                }
            }
            EnableButtons();

            // Tool strip items 5-7 are disabled and all others enabled.
            for (int i = 0; i < toolStripButton.Length; i++)
            {
                if ((i > 4) && (i < 8))
                {
                    toolStripButton[i].Enabled = false;
                }
                else
                {
                    toolStripButton[i].Enabled = true;
                }
            }
            // Only placeMode 3 starts the timer and clears status label 1.
            if (placeMode == 3)
            {
                EnableTimer(true);
                SetStatusLabel(1, "");
            }
        }


        /// <summary>
        /// Finds the position of the clicked control in the button array by walking it until Equals
        /// matches.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            int i = 0;
            foreach (Button b in button)
            {
                if (b.Equals(sender))
                {
                    break;
                }
                i++;
            }
            // Buttons from index 6 on set a cell value offset by 6, so button[6] gives 0 and
            // button[8] gives 2. Lower indices do nothing here.
            if(i >= 6)
            {
                SetCellValue(i - 6);
            }
        }

        /// <summary>
        /// Rebuilds the form for a grid of x by y cells, that is (x + 1) by (y + 1) points. It
        /// resets the enabled controls, reallocates every per-cell and per-point array, and
        /// rearranges or recreates the controls as flags asks.
        /// </summary>
        public void ResizeGridDimension(int flags, int x, int y)
        {
            // isStart stays false during the rebuild and becomes true only after ChangeFormSize
            // has run.
            isStart = false;
            buttonEnabled.Clear();

            // Only buttons 0-2 stay enabled until a puzzle is started.
            for (int i = 0; i < button.Length; i++)
            {
                if (i < 3)
                {
                    buttonEnabled.Add(i);
                }
            }
            EnableButtons();

            // Tool strip item 1 and items 5-7 are disabled, and the rest enabled.
            for (int i = 0; i < toolStripButton.Length; i++)
            {
                if ((i == 1) || ((i > 4) && (i < 8)))
                {
                    toolStripButton[i].Enabled = false;
                }
                else
                {
                    toolStripButton[i].Enabled = true;
                }
            }

            EnableTimer(false);
            gridDimensionX = x;
            gridDimensionY = y;
            // With x 4 and y 3, the cell arrays are 4 by 3 and each edge array holds 5 * 4 = 20
            // entries. New int arrays hold 0, which CanDrawLine treats as not drawable until
            // button5_Click writes -1.
            currentData = new string[x, y];
            tempData = new string[x, y];
            orgData = new string[x, y];
            orgindexH = new int[(x + 1) * (y + 1)];
            orgindexV = new int[(x + 1) * (y + 1)];
            indexH = new int[(x + 1) * (y + 1)];
            indexV = new int[(x + 1) * (y + 1)];
            lineH = new bool[x + 1, y + 1];
            lineV = new bool[x + 1, y + 1];
            textBlockH = new bool[x + 1, y + 1];
            textBlockV = new bool[x + 1, y + 1];
            isInside = new bool[x, y];
            orgInside = new bool[x, y];

            if (cvMode >= 0)
            {
                cvMode = -1;
            }
            if (flags > 0)		//keep button and textbox in right display order
            {
                for (int i = 0; i < button.Length; i++)
                {
                    Controls.Remove(button[i]);
                    Controls.Add(button[i]);
                }

                for (int i = 0; i < textBox.Length; i++)		//remove textbox from control
                {
                    Controls.Remove(textBox[i]);
                }
                Controls.Remove(canvas);
            }

            // flags 0 and 2 create x * y new boxes with their event handlers. flags 1 keeps the
            // existing textBox array, which was only removed from Controls above.
            if ((flags == 0) || (flags == 2))		//create textbox
            {
                textBox = new MyTextBox[x * y];
                for (int i = 0; i < textBox.Length; i++)
                {
                    textBox[i] = new MyTextBox();
                    textBox[i].TextAlign = HorizontalAlignment.Center;
                    textBox[i].TextChanged += new EventHandler(textBox_TextChanged);
                    textBox[i].KeyDown += new KeyEventHandler(textBox_KeyDown);
                    textBox[i].KeyUp += new KeyEventHandler(textBox_KeyUp);
                    textBox[i].MouseDown += new MouseEventHandler(textBox_MouseDown);
                    textBox[i].AutoSize = false;
                    textBox[i].BorderStyle = BorderStyle.None;
                }
            }

            ChangeFormSize(flags);
            isStart = true;
            ResetNumberTable(0);
            ClearTableModification();
            // The title shows point counts, so x 4 and y 3 gives "(5x4)".
            Text = string.Format("ループパズル ({0}x{1})", gridDimensionX + 1, gridDimensionY + 1);
        }

        /// <summary>
        /// Resizes the form with flags 1, then redraws the links. isNext is held false during the
        /// draw when endCount has reached the end of the recorded cvData steps.
        /// </summary>
        public void RedrawCanvas()
        {
            ChangeFormSize(1);

            // Since cvCount is the last index of cvData, this holds when endCount equals
            // cvData.Count. With 4 entries, cvCount is 3 and an endCount of 4 matches.
            if (endCount == cvCount + 1)
            {
                isNext = false;
            }

            DrawLinkLine(Point.Empty, true);
            isNext = orgIsNext;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;

namespace LoopPuzzle
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing. It reads the grid size, currentData, tempData,
        /// placeMode, isNext and quitProcess, and its visible result is what it writes into indexH
        /// and indexV. Those are fields, so a later call starts from whatever an earlier call left
        /// in them.
        /// </summary>
        private void SolvePuzzle()
        {
            // The empty catch at the end takes any exception thrown by a rule or helper, and the
            // method then returns. The method makes no attempt to undo writes to indexH and indexV
            // made before the throw, so a partly applied rule stays in place.
            try
            {
                // Holds the latest IsPuzzleSolved result. It can only become true when placeMode
                // is 3 and isNext is set, and a true value breaks the loops and makes the method
                // return before the later passes.
                bool correct = false;
                // i and j are shared by all three sweeps. In the first two they are cell
                // coordinates; in the last they are vertex coordinates that run one step further,
                // to gridDimensionX and gridDimensionY inclusive.
                int i, j;
                // Index of the current cell's top-left vertex, and the base for its four sides:
                // top indexH[start_point], bottom indexH[start_point + gridDimensionX + 1], left
                // indexV[start_point] and right indexV[start_point + 1].
                int start_point;
                // GetLoopCount result for the current cell, read once before its numbered rules.
                // Several rules below test this saved value even after earlier rules have changed
                // the cell's sides.
                int currentLoopCount;
                // Copy buffers with one slot per vertex: gridDimensionX = 5 and gridDimensionY = 4
                // give 6 * 5 = 30 entries. Array.Copy below copies indexH.Length and indexV.Length
                // entries into them, so those arrays must not be longer than this.
                int[] indexCopyH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
                int[] indexCopyV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
                // col and row are passed to LoopCount by ref in the last pass, and LoopCount
                // overwrites them with the vertex where its walk ends.
                int col, row;
                // The two loops reach only cells, so vertices in the last column and last row are
                // never a cell's top-left corner here; only the last pass visits them.
                for (j = 0; j < gridDimensionY; j++)
                {
                    for (i = 0; i < gridDimensionX; i++)
                    {
                        // Copies taken before anything at this cell changes. Every IsPuzzleSolved
                        // call made for this cell receives the state from before the free-line
                        // step and before all of the cell's rule groups.
                        Array.Copy(indexH, indexCopyH, indexH.Length);
                        Array.Copy(indexV, indexCopyV, indexV.Length);
                        // With gridDimensionX = 5, cell (2, 3) gives 2 + 3 * 6 = 20: top
                        // indexH[20], bottom indexH[26], left indexV[20] and right indexV[21].
                        start_point = i + j * (gridDimensionX + 1);
                        // GetLinkCount is asked about vertex (i, j), the cell's top-left corner. A
                        // result of 1 marks a line ending there, and the block extends that line
                        // only when GetLinkFreeLine offers exactly one direction.
                        if (GetLinkCount(i, j) == 1)
                        {
                            // Direction codes as the branches below use them: 0 up, 1 right, 2
                            // down and 3 left from vertex (i, j).
                            List<int> freeIndex = GetLinkFreeLine(i, j);
                            if (freeIndex.Count == 1)
                            {
                                // The up segment is stored at the vertex one row above,
                                // start_point - (gridDimensionX + 1). With gridDimensionX = 5 and
                                // start_point 20, that is indexV[14].
                                if (freeIndex[0] == 0)
                                {
                                    indexV[start_point - gridDimensionX - 1] = 1;
                                }
                                else if (freeIndex[0] == 1)
                                {
                                    // Going right from the vertex uses the cell's own top side.
                                    indexH[start_point] = 1;
                                }
                                else if (freeIndex[0] == 2)
                                {
                                    // Going down from the vertex uses the cell's own left side.
                                    indexV[start_point] = 1;
                                }
                                else if (freeIndex[0] == 3)
                                {
                                    // The left segment is stored at the vertex one column to the
                                    // left, start_point - 1.
                                    indexH[start_point - 1] = 1;
                                }
                                // The check runs only after a free line was placed. A true result
                                // breaks the inner loop, and the test after that loop breaks the
                                // outer one.
                                if (placeMode == 3 && isNext)
                                {
                                    correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                    if (correct) break;
                                }
                            }
                            freeIndex.Clear();
                        }
                        // An empty cell gets only the four rules below, and then continue moves to
                        // the next cell. For an empty cell the numbered rules and the quitProcess
                        // test at the end of the loop body are not reached.
                        if (currentData[i, j].Equals(string.Empty))
                        {
                            if (i < gridDimensionX && j < gridDimensionY)
                            {
                                // Top drawn while IsLinkBlocked returns true for arguments 0 and
                                // 1: the bottom is set to 0 and the left and right are drawn. The
                                // next three rules rotate this pattern around the cell, and each
                                // one reads values the previous rule may have just written.
                                if (indexH[start_point] == 1 && IsLinkBlocked(0, i, j) && IsLinkBlocked(1, i, j))
                                {
                                    indexH[start_point + gridDimensionX + 1] = 0;
                                    indexV[start_point] = indexV[start_point + 1] = 1;
                                }
                                // Right side drawn with IsLinkBlocked true for 1 and 2: the left
                                // side is set to 0 and the top and bottom are drawn.
                                if (indexV[start_point + 1] == 1 && IsLinkBlocked(1, i, j) && IsLinkBlocked(2, i, j))
                                {
                                    indexV[start_point] = 0;
                                    indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                }
                                // Bottom drawn with IsLinkBlocked true for 2 and 3: the top is set
                                // to 0 and the left and right are drawn.
                                if (indexH[start_point + gridDimensionX + 1] == 1 && IsLinkBlocked(2, i, j) && IsLinkBlocked(3, i, j))
                                {
                                    indexH[start_point] = 0;
                                    indexV[start_point] = indexV[start_point + 1] = 1;
                                }
                                // Left side drawn with IsLinkBlocked true for 3 and 0: the right
                                // side is set to 0 and the top and bottom are drawn. Across this
                                // method, argument 0 goes with the top-left corner, 1 with
                                // top-right, 2 with bottom-right and 3 with bottom-left.
                                if (indexV[start_point] == 1 && IsLinkBlocked(3, i, j) && IsLinkBlocked(0, i, j))
                                {
                                    indexV[start_point + 1] = 0;
                                    indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                }
                            }
                            // For an empty cell the check runs whether or not any of the four
                            // rules fired.
                            if (placeMode == 3 && isNext)
                            {
                                correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                if (correct) break;
                            }
                            continue;
                        }
                        else if (currentData[i, j].Equals("0"))
                        {
                            // A 0 cell has no drawn side, so all four sides are set to 0 before
                            // the neighbour rules below read them.
                            indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexV[start_point + 1] = 0;
                            // A 0 in a grid corner with a 3 diagonally inward: if neither cell
                            // between them is 0, the 3's two sides that meet at the vertex it
                            // shares with the 0 are drawn.
                            if (j == 0)
                            {
                                if (i == 0)
                                {
                                    // With gridDimensionX = 5: start_point is 0, and start_point +
                                    // gridDimensionX + 2 = 7 is vertex (1, 1). indexH[7] and
                                    // indexV[7] are the top and left sides of cell (1, 1).
                                    if (currentData[i + 1, j + 1].Equals("3") && !currentData[i + 1, j].Equals("0") && !currentData[i, j + 1].Equals("0"))
                                        indexH[start_point + gridDimensionX + 2] = indexV[start_point + gridDimensionX + 2] = 1;
                                }
                                else if (i == gridDimensionX - 1)
                                {
                                    // Top-right corner: for cell (i - 1, 1), indexH[start_point +
                                    // gridDimensionX] is its top and indexV[start_point +
                                    // gridDimensionX + 1] its right side.
                                    if (currentData[i - 1, j + 1].Equals("3") && !currentData[i - 1, j].Equals("0") && !currentData[i, j + 1].Equals("0"))
                                        indexH[start_point + gridDimensionX] = indexV[start_point + gridDimensionX + 1] = 1;
                                }
                            }
                            else if (j == gridDimensionY - 1)
                            {
                                if (i == 0)
                                {
                                    // Bottom-left corner: indexH[start_point + 1] is the bottom
                                    // and indexV[start_point - gridDimensionX] the left side of
                                    // cell (1, j - 1).
                                    if (currentData[i + 1, j - 1].Equals("3") && !currentData[i + 1, j].Equals("0") && !currentData[i, j - 1].Equals("0"))
                                        indexH[start_point + 1] = indexV[start_point - gridDimensionX] = 1;
                                }
                                else if (i == gridDimensionX - 1)
                                {
                                    // Bottom-right corner: indexH[start_point - 1] is the bottom
                                    // and indexV[start_point - gridDimensionX - 1] the right side
                                    // of cell (i - 1, j - 1).
                                    if (currentData[i - 1, j - 1].Equals("3") && !currentData[i - 1, j].Equals("0") && !currentData[i, j - 1].Equals("0"))
                                        indexH[start_point - 1] = indexV[start_point - gridDimensionX - 1] = 1;
                                }
                            }
                            // At each corner of the 0 cell, the two segments pointing away from
                            // the cell are paired. The cell's own two sides at that corner are now
                            // 0, so when one outward segment is drawn the other is drawn too, and
                            // a line that reaches the corner goes on. The bounds tests skip
                            // corners that lie on the grid border.
                            if (j > 0)
                            {
                                if (i > 0)
                                {
                                    // Top-left corner, vertex (i, j): the up segment is
                                    // indexV[start_point - gridDimensionX - 1] and the left
                                    // segment is indexH[start_point - 1].
                                    if (indexV[start_point - gridDimensionX - 1] == 1)
                                        indexH[start_point - 1] = 1;
                                    else if (indexH[start_point - 1] == 1)
                                        indexV[start_point - gridDimensionX - 1] = 1;
                                }
                                if (i < gridDimensionX - 1)
                                {
                                    // Top-right corner, vertex (i + 1, j): the up segment is
                                    // indexV[start_point - gridDimensionX] and the right segment
                                    // is indexH[start_point + 1].
                                    if (indexV[start_point - gridDimensionX] == 1)
                                        indexH[start_point + 1] = 1;
                                    else if (indexH[start_point + 1] == 1)
                                        indexV[start_point - gridDimensionX] = 1;
                                }
                            }
                            if (j < gridDimensionY - 1)
                            {
                                if (i > 0)
                                {
                                    // Bottom-left corner, vertex (i, j + 1): the down segment is
                                    // indexV[start_point + gridDimensionX + 1] and the left
                                    // segment is indexH[start_point + gridDimensionX].
                                    if (indexV[start_point + gridDimensionX + 1] == 1)
                                        indexH[start_point + gridDimensionX] = 1;
                                    else if (indexH[start_point + gridDimensionX] == 1)
                                        indexV[start_point + gridDimensionX + 1] = 1;
                                }
                                if (i < gridDimensionX - 1)
                                {
                                    // Bottom-right corner, vertex (i + 1, j + 1): both outward
                                    // segments are stored at index start_point + gridDimensionX +
                                    // 2.
                                    if (indexV[start_point + gridDimensionX + 2] == 1)
                                        indexH[start_point + gridDimensionX + 2] = 1;
                                    else if (indexH[start_point + gridDimensionX + 2] == 1)
                                        indexV[start_point + gridDimensionX + 2] = 1;
                                }
                            }
                            // Check for the 0 cell. Control then falls through to the count test,
                            // which a 0 cell enters only if GetLoopCount for it is not 0.
                            if (placeMode == 3 && isNext)
                            {
                                correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                if (correct) break;
                            }
                        }
                        // Read before any numbered rule. Many rules below test a corner's outward
                        // pair: top-left is indexV[start_point - gridDimensionX - 1] and
                        // indexH[start_point - 1]; top-right is indexV[start_point -
                        // gridDimensionX] and indexH[start_point + 1]; bottom-left is
                        // indexV[start_point + gridDimensionX + 1] and indexH[start_point +
                        // gridDimensionX]; bottom-right is indexV and indexH at start_point +
                        // gridDimensionX + 2.
                        currentLoopCount = GetLoopCount(i, j);
                        // A cell whose count already equals its digit is skipped, except a 3 cell,
                        // which runs its rules in every case. Empty cells left through continue
                        // above, so int.Parse is not reached for them.
                        if (currentLoopCount != int.Parse(currentData[i, j]) || currentData[i, j].Equals("3"))
                        {
                            // Rules for a 3 cell. They split first by how many sides GetLoopCount
                            // reported before this cell's rules ran, then by neighbours and
                            // borders.
                            if (currentData[i, j].Equals("3"))
                            {
                                // One side counted. The branches find which side it is, then look
                                // at the corners at its two ends; a drawn outward segment at one
                                // end leads to the two sides that do not touch that corner being
                                // drawn.
                                if (currentLoopCount == 1)
                                {
                                    // Top drawn: an outward segment at top-left gives bottom and
                                    // right, otherwise one at top-right gives bottom and left.
                                    // Each bounds test guards only the index beside it, because &&
                                    // binds tighter than ||.
                                    if (indexH[start_point] == 1)
                                    {
                                        if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        else if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                    }
                                    else if (indexH[start_point + gridDimensionX + 1] == 1)
                                    {
                                        // Bottom drawn: an outward segment at bottom-left gives
                                        // top and right, otherwise one at bottom-right gives top
                                        // and left.
                                        if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                            indexH[start_point] = indexV[start_point + 1] = 1;
                                        else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                            indexH[start_point] = indexV[start_point] = 1;
                                    }
                                    else if (indexV[start_point] == 1)
                                    {
                                        // Left drawn: an outward segment at top-left gives bottom
                                        // and right, otherwise one at bottom-left gives top and
                                        // right.
                                        if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                            indexH[start_point] = indexV[start_point + 1] = 1;
                                    }
                                    else if (indexV[start_point + 1] == 1)
                                    {
                                        // Right drawn: an outward segment at top-right gives
                                        // bottom and left, otherwise one at bottom-right gives top
                                        // and left.
                                        if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                            indexH[start_point] = indexV[start_point] = 1;
                                    }
                                }
                                else if (currentLoopCount == 2)
                                {
                                    // Two sides counted. Each branch names the two sides still at
                                    // -1 and draws one of them when the far end of the other open
                                    // side already has an outward segment drawn. Top and left
                                    // open: an outward segment at top-right draws the left side,
                                    // otherwise one at bottom-left draws the top.
                                    if (indexH[start_point] == -1 && indexV[start_point] == -1)
                                    {
                                        if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                            indexV[start_point] = 1;
                                        else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                            indexH[start_point] = 1;
                                    }
                                    else if (indexH[start_point] == -1 && indexV[start_point + 1] == -1)
                                    {
                                        // Top and right open: an outward segment at top-left draws
                                        // the right side, otherwise one at bottom-right draws the
                                        // top.
                                        if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                            indexV[start_point + 1] = 1;
                                        else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                            indexH[start_point] = 1;
                                    }
                                    else if (indexH[start_point + gridDimensionX + 1] == -1 && indexV[start_point + 1] == -1)
                                    {
                                        // Bottom and right open: an outward segment at bottom-left
                                        // draws the right side, otherwise one at top-right draws
                                        // the bottom.
                                        if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                            indexV[start_point + 1] = 1;
                                        else if (j > 0 && indexV[start_point -gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (indexH[start_point + gridDimensionX + 1] == -1 && indexV[start_point] == -1)
                                    {
                                        // Bottom and left open: an outward segment at bottom-right
                                        // draws the left side, otherwise one at top-left draws the
                                        // bottom.
                                        if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                            indexV[start_point] = 1;
                                        else if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (indexH[start_point + gridDimensionX + 1] == -1 && indexH[start_point] == -1)
                                    {
                                        // Top and bottom open, with left and right counted: an
                                        // outward segment at either bottom corner draws the top,
                                        // otherwise one at either top corner draws the bottom.
                                        if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1 || 
                                            (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1))
                                            indexH[start_point] = 1;
                                        else if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1 || 
                                            (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1))
                                            indexH[start_point + gridDimensionX + 1] = 1;

                                    }
                                    else if (indexV[start_point] == -1 && indexV[start_point + 1] == -1)
                                    {
                                        // Left and right open: an outward segment at either
                                        // right-hand corner draws the left side, otherwise one at
                                        // either left-hand corner draws the right side.
                                        if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1 || (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 ||
                                            i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1))
                                            indexV[start_point] = 1;
                                        else if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1 || (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 ||
                                            i > 0 && indexH[start_point + gridDimensionX] == 1))
                                            indexV[start_point+ 1] = 1;
                                    }
                                }
                                else if (currentLoopCount == 3)
                                {
                                    // Three sides counted and the open side lies on the grid
                                    // border: the border segments past both ends of that side are
                                    // drawn where they exist. Example: cell (2, 0) with its top at
                                    // -1 draws indexH[start_point - 1] and indexH[start_point +
                                    // 1], the top border to its left and right.
                                    if (j == 0 && indexH[start_point] == -1)
                                    {
                                        if (i > 0)
                                            indexH[start_point - 1] = 1;
                                        if (i < gridDimensionX - 1)
                                            indexH[start_point + 1] = 1;
                                    }
                                    else if (j == gridDimensionY - 1 && indexH[start_point + gridDimensionX + 1] == -1)
                                    {
                                        // Bottom-border version: indexH[start_point +
                                        // gridDimensionX] and indexH[start_point + gridDimensionX
                                        // + 2] run along the bottom border on either side of the
                                        // cell.
                                        if (i > 0)
                                            indexH[start_point + gridDimensionX] = 1;
                                        if (i < gridDimensionX - 1)
                                            indexH[start_point + gridDimensionX + 2] = 1;
                                    }
                                    else if (i == 0 && indexV[start_point] == -1)
                                    {
                                        // Left-border version: the left-border segments directly
                                        // above and below the cell.
                                        if (j > 0)
                                            indexV[start_point - gridDimensionX - 1] = 1;
                                        if (j < gridDimensionY - 1)
                                            indexV[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 1 && indexV[start_point + 1] == -1)
                                    {
                                        // Right-border version: indexV[start_point -
                                        // gridDimensionX] above the cell and indexV[start_point +
                                        // gridDimensionX + 2] below it, both on the right border.
                                        if (j > 0)
                                            indexV[start_point - gridDimensionX] = 1;
                                        if (j < gridDimensionY - 1)
                                            indexV[start_point + gridDimensionX + 2] = 1;
                                    }
                                }
                                // A 3 in a grid corner gets both of its border sides. The i == 1
                                // test comes before the i == gridDimensionX - 1 test, so on a grid
                                // two columns wide, cell (1, 0) takes only the i == 1 branch.
                                if (j == 0)
                                {
                                    if (i == 0)
                                        indexH[start_point] = indexV[start_point] = 1;
                                    else if (i == 1)
                                    {
                                        // Cell (1, 0) with a 3 at (0, 1): six segments are drawn,
                                        // namely the top, left and right of (1, 0) and the left,
                                        // top and bottom of (0, 1). With gridDimensionX = 5 and
                                        // start_point 1, the three for (0, 1) are indexV[6],
                                        // indexH[6] and indexH[12].
                                        if (currentData[i - 1, j + 1].Equals("3"))
                                            indexV[start_point] = indexH[start_point] = indexV[start_point + 1] = indexV[start_point + gridDimensionX] = indexH[start_point + gridDimensionX] = indexH[start_point + 2 * gridDimensionX + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                        indexH[start_point] = indexV[start_point + 1] = 1;
                                }
                                else if (j == gridDimensionY - 1)
                                {
                                    // Bottom-row corners: the left side and bottom for (0,
                                    // gridDimensionY - 1), and the right side and bottom for the
                                    // last column.
                                    if (i == 0)
                                    {
                                        indexV[start_point] = 1;
                                        indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        indexV[start_point + 1] = 1;
                                        indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                }
                                // A 3 with a 0 on its left, or a 1 whose own line is placed
                                // elsewhere: the shared side is set to 0 and the other three are
                                // drawn. These rules are for inner cells only, with i > 0 and j >
                                // 0 here and j < gridDimensionY - 1 below.
                                if (j > 0 && i > 0)
                                {
                                    if (j < gridDimensionY - 1)
                                    {
                                        // Left neighbour 0, or a 1 whose far side
                                        // indexV[start_point - 1] is drawn: besides the three
                                        // sides, the vertical segments above the top-left vertex
                                        // and below the bottom-left vertex are drawn.
                                        if (currentData[i - 1, j].Equals("0") || currentData[i - 1, j].Equals("1") && indexV[start_point - 1] == 1)
                                        {
                                            indexV[start_point - gridDimensionX - 1] = indexV[start_point + gridDimensionX + 1] = indexV[start_point + 1] = indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                            indexV[start_point] = 0;
                                        }
                                        else if (currentData[i - 1, j].Equals("1") && indexH[start_point - 1] == 1)
                                        {
                                            // Left neighbour 1 with its top drawn: the same,
                                            // without the segment above the top-left vertex.
                                            indexV[start_point + gridDimensionX + 1] = indexV[start_point + 1] = indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                            indexV[start_point] = 0;
                                        }
                                        else if (currentData[i - 1, j].Equals("1") && indexH[start_point + gridDimensionX] == 1)
                                        {
                                            // Left neighbour 1 with its bottom drawn: the same,
                                            // without the segment below the bottom-left vertex.
                                            indexV[start_point - gridDimensionX - 1] = indexV[start_point + 1] = indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                            indexV[start_point] = 0;
                                        }
                                    }
                                    // The same idea for the neighbour above. Because it is nested
                                    // inside the i > 0 test, the cell must also be past the first
                                    // column.
                                    if (i < gridDimensionX - 1)
                                    {
                                        // Above is 0, or a 1 whose own top indexH[start_point -
                                        // gridDimensionX - 1] is drawn: the top is set to 0, and
                                        // the left, right and bottom are drawn together with the
                                        // segments going left from the top-left vertex and right
                                        // from the top-right vertex.
                                        if (currentData[i, j - 1].Equals("0") || currentData[i, j - 1].Equals("1") && indexH[start_point - gridDimensionX - 1] == 1)
                                        {
                                            indexV[start_point] = indexV[start_point + 1] = indexH[start_point - 1] = indexH[start_point + 1] = indexH[start_point + gridDimensionX + 1] = 1;
                                            indexH[start_point] = 0;
                                        }
                                        else if (currentData[i, j - 1].Equals("1") && indexV[start_point - gridDimensionX - 1] == 1)
                                        {
                                            // Above is 1 with its left side drawn: the same,
                                            // without indexH[start_point - 1].
                                            indexV[start_point] = indexV[start_point + 1] = indexH[start_point + 1] = indexH[start_point + gridDimensionX + 1] = 1;
                                            indexH[start_point] = 0;
                                        }
                                        else if (currentData[i, j - 1].Equals("1") && indexV[start_point - gridDimensionX] == 1)
                                        {
                                            // Above is 1 with its right side drawn: the same,
                                            // without indexH[start_point + 1].
                                            indexV[start_point] =  indexV[start_point + 1] = indexH[start_point - 1] = indexH[start_point + gridDimensionX + 1] = 1;
                                            indexH[start_point] = 0;
                                        }
                                    }
                                }
                                // Right-neighbour version. The j > 0 test is needed because
                                // indexV[start_point - gridDimensionX] lies in the row above.
                                if (j > 0 && i < gridDimensionX - 1 && j < gridDimensionY - 1)
                                {
                                    // Right neighbour 0, or a 1 whose far side indexV[start_point
                                    // + 2] is drawn: the right side is set to 0, the other three
                                    // are drawn, and so are the vertical segments above the
                                    // top-right vertex and below the bottom-right vertex.
                                    if (currentData[i + 1, j].Equals("0") || currentData[i + 1, j].Equals("1") && indexV[start_point + 2] == 1)
                                    {
                                        indexV[start_point - gridDimensionX] = indexV[start_point + gridDimensionX + 2] = indexV[start_point] = indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                        indexV[start_point + 1] = 0;
                                    }
                                    else if (currentData[i + 1, j].Equals("1") && indexH[start_point + 1] == 1)
                                    {
                                        // Right neighbour 1 with its top drawn: the same, without
                                        // the segment above.
                                        indexV[start_point + gridDimensionX + 2] = indexV[start_point] = indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                        indexV[start_point + 1] = 0;
                                    }
                                    else if (currentData[i + 1, j].Equals("1") && indexH[start_point + gridDimensionX + 2] == 1)
                                    {
                                        // Right neighbour 1 with its bottom drawn: the same,
                                        // without the segment below.
                                        indexV[start_point - gridDimensionX] = indexV[start_point] = indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                        indexV[start_point + 1] = 0;
                                    }
                                }
                                // Version for the neighbour below, for cells off the left and
                                // right borders.
                                if (j < gridDimensionY - 1 && i > 0 && i < gridDimensionX - 1)
                                {
                                    // Below is 0, or a 1 whose own bottom indexH[start_point + 2 *
                                    // (gridDimensionX + 1)] is drawn: the bottom is set to 0, the
                                    // other three are drawn, and so are the horizontal segments
                                    // leaving both bottom corners outward.
                                    if (currentData[i, j + 1].Equals("0") || currentData[i, j + 1].Equals("1") && indexH[start_point + 2 * (gridDimensionX + 1)] == 1)
                                    {
                                        indexV[start_point] = indexV[start_point + 1] = indexH[start_point] = indexH[start_point + gridDimensionX] = indexH[start_point + gridDimensionX + 2] = 1;
                                        indexH[start_point + gridDimensionX + 1] = 0;
                                    }
                                    else if (currentData[i, j + 1].Equals("1") && indexV[start_point + gridDimensionX + 1] == 1)
                                    {
                                        // Below is 1 with its left side drawn: the same, without
                                        // indexH[start_point + gridDimensionX].
                                        indexV[start_point] = indexV[start_point + 1] = indexH[start_point] = indexH[start_point + gridDimensionX + 2] = 1;
                                        indexH[start_point + gridDimensionX + 1] = 0;
                                    }
                                    else if (currentData[i, j + 1].Equals("1") && indexV[start_point + gridDimensionX + 2] == 1)
                                    {
                                        // Below is 1 with its right side drawn: the same, without
                                        // indexH[start_point + gridDimensionX + 2].
                                        indexV[start_point] = indexV[start_point + 1] = indexH[start_point] = indexH[start_point + gridDimensionX] = 1;
                                        indexH[start_point + gridDimensionX + 1] = 0;
                                    }
                                }
                                // A 0 diagonally up and to the left: the 3 takes the two sides
                                // that meet at the shared vertex, top and left. Near a grid corner
                                // one more pair is drawn: at (gridDimensionX - 1, 1) the right
                                // side and the right-border segment below it, and at (1,
                                // gridDimensionY - 1) the bottom and the bottom-border segment to
                                // its right.
                                if (j > 0 && i > 0 && currentData[i - 1, j - 1].Equals("0"))
                                {
                                    indexH[start_point] = indexV[start_point] = 1;
                                    if (j == 1 && i == gridDimensionX - 1)
                                        indexV[start_point + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                    else if (j == gridDimensionY - 1 && i == 1)
                                        indexH[start_point + gridDimensionX + 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                }
                                // A 0 up and to the right: top and right are drawn. At (0, 1) the
                                // left side and the left-border segment below are added; at
                                // (gridDimensionX - 2, gridDimensionY - 1) the bottom and the
                                // bottom-border segment to its left.
                                if (j > 0 && i < gridDimensionX - 1 && currentData[i + 1, j - 1].Equals("0"))
                                {
                                    indexH[start_point] = indexV[start_point + 1] = 1;
                                    if (j == 1 && i == 0)
                                        indexV[start_point] = indexV[start_point + gridDimensionX + 1] = 1;
                                    else if (j == gridDimensionY - 1 && i == gridDimensionX - 2)
                                        indexH[start_point + gridDimensionX + 1] = indexH[start_point + gridDimensionX] = 1;
                                }
                                // A 0 down and to the left: bottom and left are drawn. At
                                // (gridDimensionX - 1, gridDimensionY - 2) the right side and the
                                // right-border segment above are added; at (1, 0) the top and the
                                // top-border segment to its right.
                                if (j < gridDimensionY - 1 && i > 0 && currentData[i - 1, j + 1].Equals("0"))
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                    if (j == gridDimensionY - 2 && i == gridDimensionX - 1)
                                        indexV[start_point + 1] = indexV[start_point - gridDimensionX] = 1;
                                    else if (j == 0 && i == 1)
                                        indexH[start_point] = indexH[start_point + 1] = 1;
                                }
                                // A 0 down and to the right: bottom and right are drawn. At (0,
                                // gridDimensionY - 2) the left side and the left-border segment
                                // above are added; at (gridDimensionX - 2, 0) the top and the
                                // top-border segment to its left.
                                if (j < gridDimensionY - 1 && i < gridDimensionX - 1 && currentData[i + 1, j + 1].Equals("0"))
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                    if (j == gridDimensionY - 2 && i == 0)
                                        indexV[start_point] = indexV[start_point - gridDimensionX - 1] = 1;
                                    else if (j == 0 && i == gridDimensionX - 2)
                                        indexH[start_point - 1] = indexH[start_point] = 1;
                                }
                                // Two 3 cells side by side: this cell's left side, the shared side
                                // and the far right side indexV[start_point + 2] are drawn.
                                if (i < gridDimensionX - 1 && currentData[i + 1, j].Equals("3"))
                                {
                                    indexV[start_point] = indexV[start_point + 1] = indexV[start_point + 2] = 1;
                                    // The vertical segment above the shared top vertex is set to
                                    // 0. When a 2 sits above either cell, the horizontal segment
                                    // leaving the pair's outer top corner on that side is also set
                                    // to 0.
                                    if (j > 0)
                                    {
                                        indexV[start_point - gridDimensionX] = 0;
                                        if (i > 0 && currentData[i, j - 1].Equals("2"))
                                            indexH[start_point - 1] = 0;
                                        if (currentData[i + 1, j - 1].Equals("2"))
                                            indexH[start_point + 2] = 0;
                                    }
                                    // The same below the pair: the segment under the shared bottom
                                    // vertex is set to 0, and so are the outer bottom-corner
                                    // segments beside a 2.
                                    if (j < gridDimensionY - 1)
                                    {
                                        indexV[start_point + gridDimensionX + 2] = 0;
                                        if (i > 0 && currentData[i, j + 1].Equals("2"))
                                            indexH[start_point + gridDimensionX] = 0;
                                        if (currentData[i + 1, j + 1].Equals("2"))
                                            indexH[start_point + gridDimensionX + 3] = 0;
                                    }
                                    // A segment drawn going left from the pair's top-left vertex
                                    // draws the right cell's top; otherwise a segment going left
                                    // from the bottom-left vertex draws this cell's top.
                                    if (i > 0)
                                    {
                                        if (indexH[start_point - 1] == 1)
                                            indexH[start_point + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX] == 1)
                                            indexH[start_point] = 1;
                                    }
                                    // From here on the two cells take opposite tops and bottoms:
                                    // this cell's top drawn gives the right cell's bottom,
                                    // indexH[start_point + gridDimensionX + 2]. On the top row the
                                    // border segment past the pair's top-right vertex is also
                                    // drawn, on the bottom row the one left of the bottom-left
                                    // vertex, and when the pair reaches the right border, the
                                    // right-border segment above it.
                                    if (indexH[start_point] == 1)
                                    {
                                        indexH[start_point + gridDimensionX + 2] = 1;
                                        if (j == 0 && i < gridDimensionX - 2)
                                            indexH[start_point + 2] = 1;
                                        else if (j == gridDimensionY - 1 && i > 0)
                                            indexH[start_point + gridDimensionX] = 1;
                                        else if (j > 0 && i == gridDimensionX - 2)
                                            indexV[start_point - gridDimensionX + 1] = 1;
                                    }
                                    else if (indexH[start_point + 1] == 1)
                                    {
                                        // The right cell's top drawn gives this cell's bottom,
                                        // plus the matching border segment: past the pair's
                                        // bottom-right vertex on the bottom row, left of the
                                        // top-left vertex on the top row, or down the right
                                        // border.
                                        indexH[start_point + gridDimensionX + 1] = 1;
                                        if (j == gridDimensionY - 1 && i < gridDimensionX - 2)
                                            indexH[start_point + gridDimensionX + 3] = 1;
                                        else if (j == 0 && i > 0)
                                            indexH[start_point - 1] = 1;
                                        else if (j < gridDimensionY - 1 && i == gridDimensionX - 2)
                                            indexV[start_point + gridDimensionX + 3] = 1;
                                    }
                                    else if (indexH[start_point + gridDimensionX + 2] == 1)
                                    {
                                        // The right cell's bottom drawn gives this cell's top,
                                        // with border segments as in the first case, or the
                                        // segment down the left border when i is 0.
                                        indexH[start_point] = 1;
                                        if (j == 0 && i < gridDimensionX - 2)
                                            indexH[start_point + 2] = 1;
                                        else if (j == gridDimensionY - 1 && i > 0)
                                            indexH[start_point + gridDimensionX] = 1;
                                        else if (j < gridDimensionY - 1 && i == 0)
                                            indexV[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (indexH[start_point + gridDimensionX + 1] == 1)
                                    {
                                        // This cell's bottom drawn gives the right cell's top,
                                        // with a border segment, or the segment up the left border
                                        // when i is 0.
                                        indexH[start_point + 1] = 1;
                                        if (j == gridDimensionY - 1 && i < gridDimensionX - 2)
                                            indexH[start_point + gridDimensionX + 3] = 1;
                                        else if (j == 0 && i > 0)
                                            indexH[start_point - 1] = 1;
                                        else if (j > 0 && i == 0)
                                            indexV[start_point - gridDimensionX - 1] = 1;
                                    }
                                }
                                // Two 3 cells one above the other: this cell's top, the shared
                                // side and the lower cell's bottom are drawn.
                                if (j < gridDimensionY - 1)
                                {
                                    if (currentData[i, j + 1].Equals("3"))
                                    {
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexH[start_point + 2 * (gridDimensionX + 1)] = 1;
                                        if (i > 0)
                                        {
                                            // The horizontal segment left of the shared left
                                            // vertex is set to 0. When a 2 sits to the left of
                                            // either cell, the vertical segment at the pair's
                                            // outer left corner is set to 0; as an else-if, only
                                            // the first matching case applies.
                                            indexH[start_point + gridDimensionX] = 0;
                                            if (j > 0 && currentData[i - 1, j].Equals("2"))
                                                indexV[start_point - gridDimensionX - 1] = 0;
                                            else if (currentData[i - 1, j + 1].Equals("2"))
                                                indexV[start_point + 2 * (gridDimensionX + 1)] = 0;
                                        }
                                        if (i < gridDimensionX - 1)
                                        {
                                            // The right-hand version of the same.
                                            indexH[start_point + gridDimensionX + 2] = 0;
                                            if (j > 0 && currentData[i + 1, j].Equals("2"))
                                                indexV[start_point - gridDimensionX] = 0;
                                            else if (currentData[i + 1, j + 1].Equals("2"))
                                                indexV[start_point + 2 * gridDimensionX + 3] = 0;
                                        }
                                        // A segment drawn upward from the top-left vertex draws
                                        // this cell's right side; otherwise one drawn upward from
                                        // the top-right vertex draws its left side.
                                        if (j > 0)
                                        {
                                            if (indexV[start_point - gridDimensionX - 1] == 1)
                                                indexV[start_point + 1] = 1;
                                            else if (indexV[start_point - gridDimensionX] == 1)
                                                indexV[start_point] = 1;
                                        }
                                        // The two cells take opposite left and right sides: this
                                        // cell's left side drawn gives the lower cell's right
                                        // side. Border cases add the left-border segment below the
                                        // pair, the right-border segment above it, or, when the
                                        // pair reaches the bottom row, the bottom-border segment
                                        // to its left. These four tests are separate ifs, so one
                                        // can feed the next.
                                        if (indexV[start_point] == 1)
                                        {
                                            indexV[start_point + gridDimensionX + 2] = 1;
                                            if (i == 0 && j < gridDimensionY - 2)
                                                indexV[start_point + 2 * (gridDimensionX + 1)] = 1;
                                            else if (i == gridDimensionX - 1 && j > 0)
                                                indexV[start_point - gridDimensionX] = 1;
                                            else if (i > 0 && j == gridDimensionY - 2)
                                                indexH[start_point + 2 * gridDimensionX + 1] = 1;
                                        }
                                        // This cell's right side drawn gives the lower cell's left
                                        // side, indexV[start_point + gridDimensionX + 1], with the
                                        // matching border segment.
                                        if (indexV[start_point + 1] == 1)
                                        {
                                            indexV[start_point + gridDimensionX + 1] = 1;
                                            if (i == gridDimensionX - 1 && j < gridDimensionY - 2)
                                                indexV[start_point + 2 * gridDimensionX + 3] = 1;
                                            else if (i == 0 && j > 0)
                                                indexV[start_point - gridDimensionX - 1] = 1;
                                            else if (i < gridDimensionX - 1 && j == gridDimensionY - 2)
                                                indexH[start_point + 2 * gridDimensionX + 3] = 1;
                                        }
                                        // The lower cell's right side drawn gives this cell's left
                                        // side, plus a border segment, or the top-border segment
                                        // to the right when j is 0.
                                        if (indexV[start_point + gridDimensionX + 2] == 1)
                                        {
                                            indexV[start_point] = 1;
                                            if (i == 0 && j < gridDimensionY - 2)
                                                indexV[start_point + 2 * (gridDimensionX + 1)] = 1;
                                            else if (i == gridDimensionX - 1 && j > 0)
                                                indexV[start_point - gridDimensionX] = 1;
                                            else if (i < gridDimensionX - 1 && j == 0)
                                                indexH[start_point + 1] = 1;
                                        }
                                        // The lower cell's left side drawn gives this cell's right
                                        // side, plus a border segment, or the top-border segment
                                        // to the left when j is 0.
                                        if (indexV[start_point + gridDimensionX + 1] == 1)
                                        {
                                            indexV[start_point + 1] = 1;
                                            if (i == gridDimensionX - 1 && j < gridDimensionY - 2)
                                                indexV[start_point + 2 * gridDimensionX + 3] = 1;
                                            else if (i == 0 && j > 0)
                                                indexV[start_point - gridDimensionX - 1] = 1;
                                            else if (i > 0 && j == 0)
                                                indexH[start_point - 1] = 1;
                                        }
                                    }
                                    // A 3 diagonally down and to the right: the sides that do not
                                    // touch the shared vertex are drawn. These are this cell's top
                                    // and left, and the other cell's right side indexV[start_point
                                    // + gridDimensionX + 3] and bottom indexH[start_point + 2 *
                                    // gridDimensionX + 3].
                                    if (i < gridDimensionX - 1 && currentData[i + 1, j + 1].Equals("3"))
                                    {
                                        indexH[start_point] = indexV[start_point] = indexV[start_point + gridDimensionX + 3] = indexH[start_point + 2 * gridDimensionX + 3] = 1;
                                    }
                                    // A 3 down and to the left: this cell's top and right are
                                    // drawn, with the other cell's left side indexV[start_point +
                                    // gridDimensionX] and bottom indexH[start_point + 2 *
                                    // gridDimensionX + 1].
                                    if (i > 0 && currentData[i - 1, j + 1].Equals("3"))
                                    {
                                        indexH[start_point] = indexV[start_point + gridDimensionX] = indexV[start_point + 1] = indexH[start_point + 2 * gridDimensionX + 1] = 1;
                                    }
                                }
                                // For cells off the left and right borders: when all four outward
                                // segments at both top corners are 0, the top, left and right are
                                // drawn. Otherwise the same test on the bottom corners draws the
                                // bottom, left and right.
                                if (i > 0 && i < gridDimensionX - 1)
                                {
                                    if (j > 0 && indexV[start_point - gridDimensionX - 1] == 0 && indexV[start_point - gridDimensionX] == 0 && indexH[start_point -1] == 0 && indexH[start_point + 1] == 0)
                                        indexH[start_point] = indexV[start_point] = indexV[start_point + 1] = 1;
                                    else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 0 && indexV[start_point + gridDimensionX + 2] == 0 &&
                                        indexH[start_point + gridDimensionX] == 0 && indexH[start_point + gridDimensionX + 2] == 0)
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexV[start_point + 1] = 1;
                                }
                                // The same test rotated: outward segments at both left corners all
                                // 0 draw the top, bottom and left side; otherwise at both right
                                // corners they draw the top, bottom and right side.
                                if (j > 0 && j < gridDimensionY - 1)
                                {
                                    if (i > 0 && indexH[start_point - 1] == 0 && indexH[start_point + gridDimensionX] == 0 && indexV[start_point - gridDimensionX - 1] == 0 && indexV[start_point + gridDimensionX + 1] == 0)
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                    else if (i < gridDimensionX - 1 && indexH[start_point + 1] == 0 && indexH[start_point + gridDimensionX + 2] == 0 && indexV[start_point - gridDimensionX] == 0 && indexV[start_point + gridDimensionX + 2] == 0)
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                }
                                // A side set to 0 leaves three sides for the 3, so the other three
                                // are drawn. Only the first 0 found in the order top, right,
                                // bottom, left is acted on.
                                if (indexH[start_point] == 0)
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexV[start_point + 1] = 1;
                                else if (indexV[start_point + 1] == 0)
                                    indexH[start_point] = indexV[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                else if (indexH[start_point + gridDimensionX + 1] == 0)
                                    indexH[start_point] = indexV[start_point] = indexV[start_point + 1] = 1;
                                else if (indexV[start_point] == 0)
                                    indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                // A drawn outward segment at a corner: the two sides away from
                                // that corner are drawn. Corners are tried in the order top-left,
                                // top-right, bottom-left, bottom-right, and only the first match
                                // applies. Example: a line drawn up from the top-left vertex draws
                                // the bottom and right.
                                if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                }
                                else if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                }
                                else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                {
                                    indexH[start_point] = indexV[start_point + 1] = 1;
                                }
                                else if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                {
                                    indexH[start_point] = indexV[start_point] = 1;
                                }
                                // Check after all the 3 rules for this cell have run.
                                if (placeMode == 3 && isNext)
                                {
                                    correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                    if (correct) break;
                                }
                            }
                            else if (currentData[i, j].Equals("2"))
                            {
                                // Rules for a 2 cell. For inner cells with a 2 diagonally below:
                                // when both outward segments at the corner opposite that 2 are
                                // drawn, the pair's far sides are drawn.
                                if (i > 0 && i < gridDimensionX - 1 && j > 0 && j < gridDimensionY - 1)
                                {
                                    // A 2 down and to the right, with both outward segments at
                                    // top-left drawn: this cell's right side and bottom are drawn,
                                    // and so are that cell's right side and bottom.
                                    if (currentData[i + 1, j + 1].Equals("2") && indexH[start_point - 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1)
                                        indexV[start_point + 1] = indexV[start_point + gridDimensionX + 3] = indexH[start_point + 2 * gridDimensionX + 3] = indexH[start_point + gridDimensionX + 1] = 1;
                                    // A 2 down and to the left, with both outward segments at
                                    // top-right drawn: this cell's left side and bottom are drawn,
                                    // and so are that cell's left side and bottom.
                                    if (currentData[i - 1, j + 1].Equals("2") && indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1)
                                        indexV[start_point] = indexV[start_point + gridDimensionX] = indexH[start_point + 2 * gridDimensionX + 1] = indexH[start_point + gridDimensionX + 1] = 1;
                                }
                                // A corner whose two outward segments are both drawn is treated as
                                // used, so the 2 gets the two sides away from it. Corners are
                                // tried top-left, top-right, bottom-right, bottom-left, and only
                                // the first match applies.
                                if (i > 0 && indexH[start_point - 1] == 1 && j > 0 && indexV[start_point - gridDimensionX - 1] == 1)
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                }
                                else if (i < gridDimensionX - 1 && indexH[start_point + 1] == 1 && j > 0 && indexV[start_point - gridDimensionX] == 1)
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                }
                                else if (i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1 && j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                {
                                    indexH[start_point] = indexV[start_point] = 1;
                                }
                                else if (i > 0 && indexH[start_point + gridDimensionX] == 1 && j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                {
                                    indexH[start_point] = indexV[start_point + 1] = 1;
                                }
                                // A 2 in a grid corner. When one inner side is drawn, the other
                                // inner side and the border segments just past the cell are drawn.
                                // Otherwise a neighbouring 1, or a full outward pair at the inner
                                // corner, leads to both border sides and those segments being
                                // drawn.
                                if (j == 0 && i == 0)
                                {
                                    // At (0, 0): the bottom drawn gives the right side,
                                    // indexV[start_point + gridDimensionX + 1] down the left
                                    // border and indexH[start_point + 1] along the top border. The
                                    // right side drawn gives the bottom and the same two segments.
                                    // Otherwise the top and left are drawn together with them.
                                    if (indexH[start_point + gridDimensionX + 1] == 1)
                                        indexV[start_point + gridDimensionX + 1] = indexV[start_point + 1] = indexH[start_point + 1] = 1;
                                    else if (indexV[start_point + 1] == 1)
                                        indexV[start_point + gridDimensionX + 1] = indexH[start_point + gridDimensionX + 1] = indexH[start_point + 1] = 1;
                                    else if (currentData[i + 1, j].Equals("1") || currentData[i, j + 1].Equals("1") || 
                                        (indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1))
                                        indexH[start_point] = indexV[start_point] = indexH[start_point + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                }
                                else if (i == 0 && j == gridDimensionY - 1)
                                {
                                    // At (0, gridDimensionY - 1): the top drawn gives the right
                                    // side, the left-border segment above and the bottom-border
                                    // segment to the right; the right side drawn gives the top and
                                    // the same two; otherwise the bottom and left side are drawn
                                    // with them.
                                    if (indexH[start_point] == 1)
                                        indexV[start_point - gridDimensionX - 1] = indexV[start_point + 1]= indexH[start_point + gridDimensionX + 2] = 1;
                                    else if (indexV[start_point+ 1] == 1)
                                        indexV[start_point - gridDimensionX - 1] = indexH[start_point] = indexH[start_point + gridDimensionX + 2] = 1;
                                    else if (currentData[i + 1, j].Equals("1") || currentData[i, j - 1].Equals("1") ||
                                        (indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1))
                                        indexH[start_point + gridDimensionX + 1] = indexH[start_point + gridDimensionX + 2] = indexV[start_point - gridDimensionX - 1] = indexV[start_point] = 1;
                                }
                                else if (j == gridDimensionY - 1 && i == gridDimensionX - 1)
                                {
                                    // At the bottom-right corner: the top gives the left side, the
                                    // right-border segment above and the bottom-border segment to
                                    // the left; the left side gives the top; otherwise the bottom
                                    // and right side are drawn with those segments.
                                    if (indexH[start_point] == 1)
                                        indexV[start_point - gridDimensionX] = indexV[start_point] = indexH[start_point + gridDimensionX] = 1;
                                    else if (indexV[start_point] == 1)
                                        indexV[start_point - gridDimensionX] = indexH[start_point] = indexH[start_point + gridDimensionX] = 1;
                                    else if (currentData[i - 1, j].Equals("1") || currentData[i, j - 1].Equals("1") ||
                                        (indexH[start_point - 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1))
                                        indexH[start_point + gridDimensionX + 1] = indexH[start_point + gridDimensionX] = indexV[start_point + 1] =  indexV[start_point - gridDimensionX] = 1;
                                }
                                else if (j == 0 && i == gridDimensionX - 1)
                                {
                                    // At (gridDimensionX - 1, 0): the bottom gives the left side,
                                    // the right-border segment below and the top-border segment to
                                    // the left; the left side gives the bottom; otherwise the top
                                    // and right side are drawn with them.
                                    if (indexH[start_point + gridDimensionX + 1] == 1)
                                        indexV[start_point + gridDimensionX + 2] = indexV[start_point] = indexH[start_point - 1] = 1;
                                    else if (indexV[start_point] == 1)
                                        indexV[start_point + gridDimensionX + 2] = indexH[start_point - 1] = indexH[start_point + gridDimensionX + 1] = 1;
                                    else if (currentData[i - 1, j].Equals("1") || currentData[i, j + 1].Equals("1") ||
                                        indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                        indexH[start_point] = indexH[start_point - 1] = indexV[start_point + gridDimensionX + 2] = indexV[start_point + 1] = 1;
                                }
                                // A 2 on the left or right border with a 0 directly above or below
                                // it: two sides are drawn, plus the segments leaving the far
                                // corners.
                                if (j > 0 && j < gridDimensionY - 1)
                                {
                                    if (i == 0)
                                    {
                                        // Left border with a 0 above: the bottom and right side
                                        // are drawn, with the segment right of the top-right
                                        // vertex and the left-border segment below. A 0 below
                                        // mirrors this upward.
                                        if (currentData[i, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = indexH[start_point + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                        else if (currentData[i, j + 1].Equals("0"))
                                            indexH[start_point] = indexV[start_point + 1] = indexV[start_point - gridDimensionX - 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // Right border with a 0 above: the bottom and left side,
                                        // the segment left of the top-left vertex and the
                                        // right-border segment below. With a 0 below: the top and
                                        // left side, the right-border segment above and the
                                        // segment left of the bottom-left vertex.
                                        if (currentData[i, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexH[start_point - 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                        else if (currentData[i, j + 1].Equals("0"))
                                            indexH[start_point] = indexV[start_point] = indexV[start_point - gridDimensionX] = indexH[start_point + gridDimensionX] = 1;
                                    }
                                }
                                // The top and bottom rows, with a 0 beside the cell along the
                                // border.
                                if (i > 0 && i < gridDimensionX - 1)
                                {
                                    if (j == 0)
                                    {
                                        // Top row with a 0 to the left: the bottom and right side,
                                        // the top-border segment right of the cell and the segment
                                        // down from the bottom-left vertex. A 0 to the right gives
                                        // the bottom and left side with the mirrored segments.
                                        if (currentData[i - 1, j].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = indexH[start_point + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                        else if (currentData[i + 1, j].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexH[start_point - 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        // Bottom row with a 0 to the left: the top and right side,
                                        // the bottom-border segment to the right and the segment
                                        // up from the top-left vertex. A 0 to the right gives the
                                        // mirrored set.
                                        if (currentData[i - 1, j].Equals("0"))
                                            indexH[start_point] = indexV[start_point + 1] = indexH[start_point + gridDimensionX + 2] = indexV[start_point - gridDimensionX - 1] = 1;
                                        else if (currentData[i + 1, j].Equals("0"))
                                            indexH[start_point] = indexV[start_point] = indexH[start_point + gridDimensionX] = indexV[start_point - gridDimensionX] = 1;
                                    }
                                }
                                // A 2 on the left or right border with a line beside it. When the
                                // segment leaving the inner top corner upward and the inner side
                                // are drawn, while the border segment above is 0, the bottom and
                                // the border segment below are drawn. The reverse case draws the
                                // top and the border segment above.
                                if (j > 0 && j < gridDimensionY - 1)
                                {
                                    if (i == 0)
                                    {
                                        // Left border: the inner side is the right side
                                        // indexV[start_point + 1], and indexV[start_point -
                                        // gridDimensionX] leaves its top end upward.
                                        if (indexV[start_point - gridDimensionX] == 1 && indexV[start_point + 1] == 1 && indexV[start_point - gridDimensionX - 1] == 0)
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                        else if (indexV[start_point + gridDimensionX + 2] == 1 && indexV[start_point + 1] == 1 && indexV[start_point + gridDimensionX + 1] == 0)
                                            indexH[start_point] = indexV[start_point - gridDimensionX - 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // Right border: the inner side is the left side, and
                                        // indexV[start_point - gridDimensionX - 1] leaves its top
                                        // end upward. The border segments are indexV[start_point -
                                        // gridDimensionX] and indexV[start_point + gridDimensionX
                                        // + 2].
                                        if (indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point] == 1 && indexV[start_point - gridDimensionX] == 0)
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                        else if (indexV[start_point + gridDimensionX + 1] == 1 && indexV[start_point] == 1 && indexV[start_point + gridDimensionX + 2] == 0)
                                            indexH[start_point] = indexV[start_point - gridDimensionX] = 1;
                                    }
                                }
                                // Top and bottom row version, where the inner side is the bottom
                                // or the top.
                                if (i > 0 && i < gridDimensionX - 1)
                                {
                                    if (j == 0)
                                    {
                                        // Top row: the bottom drawn, with the segment left of the
                                        // bottom-left vertex drawn and the top-border segment left
                                        // of the cell at 0, gives the right side and the
                                        // top-border segment to the right. The mirrored case gives
                                        // the left side and the segment to the left.
                                        if (indexH[start_point + gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 1] == 1 && indexH[start_point - 1] == 0)
                                            indexV[start_point + 1] = indexH[start_point + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX + 2] == 1 && indexH[start_point + gridDimensionX + 1] == 1 && indexH[start_point + 1] == 0)
                                            indexV[start_point] = indexH[start_point - 1] = 1;
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        // Bottom row: the top drawn, with the segment left of the
                                        // top-left vertex drawn and the bottom-border segment left
                                        // of the cell at 0, gives the right side and the
                                        // bottom-border segment to the right. The mirrored case
                                        // gives the left side.
                                        if (indexH[start_point - 1] == 1 && indexH[start_point] == 1 && indexH[start_point + gridDimensionX] == 0)
                                            indexV[start_point + 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                        else if (indexH[start_point + 1] == 1 && indexH[start_point] == 1 && indexH[start_point + gridDimensionX + 2] == 0)
                                            indexV[start_point] = indexH[start_point + gridDimensionX] = 1;
                                    }
                                }
                                // A 0 and a 1 on two sides that meet at a corner, in either order:
                                // the two sides away from that corner are drawn. Left and above
                                // meet at top-left, so the bottom and right side are drawn.
                                if (j > 0)
                                {
                                    if (i > 0)
                                    {
                                        if (currentData[i - 1, j].Equals("0") && currentData[i, j - 1].Equals("1") || currentData[i - 1, j].Equals("1") && currentData[i, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                    }
                                    if (i < gridDimensionX - 1)
                                    {
                                        // Right and above meet at top-right: the bottom and left
                                        // side are drawn.
                                        if (currentData[i + 1, j].Equals("0") && currentData[i, j - 1].Equals("1") || currentData[i + 1, j].Equals("1") && currentData[i, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                    }

                                }
                                // Below paired with left draws the top and right side; below
                                // paired with right draws the top and left side.
                                if (j < gridDimensionY - 1)
                                {
                                    if (i > 0)
                                    {
                                        if (currentData[i - 1, j].Equals("0") && currentData[i, j + 1].Equals("1") || currentData[i - 1, j].Equals("1") && currentData[i, j + 1].Equals("0"))
                                            indexH[start_point] = indexV[start_point + 1] = 1;
                                    }
                                    if (i < gridDimensionX - 1)
                                    {
                                        if (currentData[i + 1, j].Equals("0") && currentData[i, j + 1].Equals("1") || currentData[i + 1, j].Equals("1") && currentData[i, j + 1].Equals("0"))
                                            indexH[start_point] = indexV[start_point] = 1;
                                    }
                                }
                                // GetLoopCount is called again here, so the count reflects the
                                // rules above. With no side counted, a side whose two end vertices
                                // both report GetLinkCount 1 is set to 0 when its opposite side is
                                // already 0, and the other two sides are drawn. Only the first
                                // match applies, in the order top, right, bottom, left; the
                                // vertices are (i, j), (i + 1, j), (i, j + 1) and (i + 1, j + 1).
                                if (GetLoopCount(i, j) == 0)
                                {
                                    if (indexH[start_point + gridDimensionX + 1] == 0 && GetLinkCount(i, j) == 1 && GetLinkCount(i + 1, j) == 1)
                                    {
                                        indexH[start_point] = 0;
                                        indexV[start_point] = indexV[start_point + 1] = 1;
                                    }
                                    else if (indexV[start_point] == 0 && GetLinkCount(i + 1, j) == 1 && GetLinkCount(i + 1, j + 1) == 1)
                                    {
                                        indexV[start_point + 1] = 0;
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (indexH[start_point] == 0 && GetLinkCount(i, j + 1) == 1 && GetLinkCount(i + 1, j + 1) == 1)
                                    {
                                        indexH[start_point + gridDimensionX + 1] = 0;
                                        indexV[start_point] = indexV[start_point + 1] = 1;
                                    }
                                    else if (indexV[start_point+ 1] == 0 && GetLinkCount(i, j) == 1 && GetLinkCount(i, j + 1) == 1)
                                    {
                                        indexV[start_point] = 0;
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                }
                                // A side not yet drawn whose two end vertices both report
                                // GetLinkCount 1. When a neighbouring side is also not drawn and
                                // the named IsLinkBlocked test is true, two sides are drawn and
                                // the other two are set to 0. Top case: left not drawn with
                                // IsLinkBlocked(2) gives bottom and right; right not drawn with
                                // IsLinkBlocked(3) gives bottom and left.
                                if (indexH[start_point] != 1 && GetLinkCount(i, j) == 1 && GetLinkCount(i + 1, j) == 1)
                                {
                                    if (indexV[start_point] != 1 && IsLinkBlocked(2, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        indexH[start_point] = indexV[start_point] = 0;
                                    }
                                    else if (indexV[start_point + 1] != 1 && IsLinkBlocked(3, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        indexH[start_point] = indexV[start_point + 1] = 0;
                                    }
                                }
                                else if (indexV[start_point + 1] != 1 && GetLinkCount(i + 1, j) == 1 && GetLinkCount(i + 1, j + 1) == 1)
                                {
                                    // Right-side case: bottom not drawn with IsLinkBlocked(0)
                                    // gives top and left; top not drawn with IsLinkBlocked(3)
                                    // gives bottom and left.
                                    if (indexH[start_point + gridDimensionX + 1] != 1 && IsLinkBlocked(0, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point] = 1;
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                    }
                                    else if (indexH[start_point] != 1 && IsLinkBlocked(3, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        indexH[start_point] = indexV[start_point + 1] = 0;
                                    }
                                }
                                else if (indexH[start_point + gridDimensionX + 1] != 1 && GetLinkCount(i, j + 1) == 1 && GetLinkCount(i + 1, j + 1) == 1)
                                {
                                    // Bottom case: right not drawn with IsLinkBlocked(0) gives top
                                    // and left; left not drawn with IsLinkBlocked(1) gives top and
                                    // right.
                                    if (indexV[start_point + 1] != 1 && IsLinkBlocked(0, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point] = 1;
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                    }
                                    else if (indexV[start_point] != 1 && IsLinkBlocked(1, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point + 1] = 1;
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                    }
                                }
                                else if (indexV[start_point] != 1 && GetLinkCount(i, j) == 1 && GetLinkCount(i, j + 1) == 1)
                                {
                                    // Left-side case: bottom not drawn with IsLinkBlocked(1) gives
                                    // top and right; top not drawn with IsLinkBlocked(2) gives
                                    // bottom and right.
                                    if (indexH[start_point + gridDimensionX + 1] != 1 && IsLinkBlocked(1, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point + 1] = 1;
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                    }
                                    else if (indexH[start_point] != 1 && IsLinkBlocked(2, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        indexH[start_point] = indexV[start_point] = 0;
                                    }
                                }
                                // These four checks are separate ifs, so a later one can overwrite
                                // what an earlier one set. IsLinkBlocked(0) with an outward
                                // segment drawn at the bottom-right corner gives top and left, and
                                // sets bottom and right to 0.
                                if (IsLinkBlocked(0, i, j))
                                {
                                    if (indexH[start_point + gridDimensionX + 2] == 1 || indexV[start_point + gridDimensionX + 2] == 1)
                                    {
                                        indexH[start_point] = indexV[start_point] = 1;
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                    }
                                }
                                // IsLinkBlocked(1) with an outward segment at the bottom-left
                                // corner gives top and right, and sets bottom and left to 0.
                                if (IsLinkBlocked(1, i, j))
                                {
                                    if (i > 0 && indexH[start_point + gridDimensionX] == 1 || indexV[start_point + gridDimensionX + 1] == 1)
                                    {
                                        indexH[start_point] = indexV[start_point + 1] = 1;
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                    }
                                }
                                // IsLinkBlocked(2) with an outward segment at the top-left corner
                                // gives bottom and right, and sets top and left to 0.
                                if (IsLinkBlocked(2, i, j))
                                {
                                    if (i > 0 && indexH[start_point - 1] == 1 || j > 0 && indexV[start_point - gridDimensionX - 1] == 1)
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        indexH[start_point] = indexV[start_point] = 0;
                                    }
                                }
                                // IsLinkBlocked(3) with an outward segment at the top-right corner
                                // gives bottom and left, and sets top and right to 0.
                                if (IsLinkBlocked(3, i, j))
                                {
                                    if (indexH[start_point + 1] == 1 || j > 0 && indexV[start_point - gridDimensionX] == 1)
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        indexH[start_point] = indexV[start_point + 1] = 0;
                                    }
                                }
                                // A side already at 0 leaves three candidates for the 2's two
                                // sides, and an IsLinkBlocked result picks the pair. Top at 0:
                                // IsLinkBlocked(2) gives bottom and right with the left set to 0;
                                // otherwise IsLinkBlocked(3) gives bottom and left with the right
                                // set to 0.
                                if (indexH[start_point] == 0)
                                {
                                    if (IsLinkBlocked(2, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        indexV[start_point] = 0;
                                    }
                                    else if (IsLinkBlocked(3, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        indexV[start_point + 1] = 0;
                                    }
                                }
                                else if (indexV[start_point+ 1] == 0)
                                {
                                    // Right side at 0: IsLinkBlocked(0) gives top and left with
                                    // the bottom set to 0; IsLinkBlocked(3) gives bottom and left
                                    // with the top set to 0.
                                    if (IsLinkBlocked(0, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point] = 1;
                                        indexH[start_point + gridDimensionX + 1] = 0;
                                    }
                                    else if (IsLinkBlocked(3, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        indexH[start_point] = 0;
                                    }
                                }
                                else if (indexH[start_point + gridDimensionX + 1] == 0)
                                {
                                    // Bottom at 0: IsLinkBlocked(0) gives top and left with the
                                    // right set to 0; IsLinkBlocked(1) gives top and right with
                                    // the left set to 0.
                                    if (IsLinkBlocked(0, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point] = 1;
                                        indexV[start_point + 1] = 0;
                                    }
                                    else if (IsLinkBlocked(1, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point + 1] = 1;
                                        indexV[start_point] = 0;
                                    }
                                }
                                else if (indexV[start_point] == 0)
                                {
                                    // Left side at 0: IsLinkBlocked(1) gives top and right with
                                    // the bottom set to 0; IsLinkBlocked(2) gives bottom and right
                                    // with the top set to 0.
                                    if (IsLinkBlocked(1, i, j))
                                    {
                                        indexH[start_point] = indexV[start_point + 1] = 1;
                                        indexH[start_point+ gridDimensionX + 1] = 0;
                                    }
                                    else if (IsLinkBlocked(2, i, j))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        indexH[start_point] = 0;
                                    }
                                }
                                // Everything from here down to the brace before StepCheck
                                // is inside this test. That includes the border rules and the
                                // rules for a neighbouring 0, so they only run when the cell had
                                // exactly one edge drawn when currentLoopCount was read.
                                if (currentLoopCount == 1)
                                {
                                    // With the top drawn and an outward segment drawn at both of
                                    // its ends, the bottom is drawn. Both nested conditions must
                                    // hold, and the goto skips the three side tests that follow
                                    // once one of them matches.
                                    if (indexH[start_point] == 1)
                                    {
                                        if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                            if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                            {
                                                indexH[start_point + gridDimensionX + 1] = 1;
                                                goto BorderRules;
                                            }
                                    }
                                    // Bottom drawn with outward segments at both bottom corners:
                                    // the top is drawn.
                                    if (indexH[start_point + gridDimensionX + 1] == 1)
                                    {
                                        if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                            if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                            {
                                                indexH[start_point] = 1;
                                                goto BorderRules;
                                            }
                                    }
                                    // Left side drawn with outward segments at both left corners:
                                    // the right side is drawn.
                                    if (indexV[start_point] == 1)
                                    {
                                        if (j > 0 && indexV[start_point - gridDimensionX - 1] == 1 || i > 0 && indexH[start_point - 1] == 1)
                                            if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 1 || i > 0 && indexH[start_point + gridDimensionX] == 1)
                                            {
                                                indexV[start_point + 1] = 1;
                                                goto BorderRules;
                                            }
                                    }
                                    // Right side drawn with outward segments at both right
                                    // corners: the left side is drawn. No goto is needed here
                                    // because BorderRules comes next.
                                    if (indexV[start_point+ 1] == 1)
                                    {
                                        if (j > 0 && indexV[start_point - gridDimensionX] == 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 1)
                                            if (j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                                indexV[start_point] = 1;
                                    }
                                    // Reached by falling through or by goto. Top row, inner
                                    // column: when both top-border segments beside the cell are
                                    // drawn and the bottom is drawn, the top is drawn; with those
                                    // two segments and one of the left or right sides drawn, the
                                    // other side is drawn.
                                    BorderRules:
                                    if (i > 0 && i < gridDimensionX - 1)
                                    {
                                        if (j == 0)
                                        {
                                            if (indexH[start_point - 1] == 1 && indexH[start_point + 1] == 1 && indexH[start_point + gridDimensionX + 1] == 1)
                                                indexH[start_point] = 1;
                                            if (indexH[start_point - 1] == 1 && indexH[start_point + 1] == 1 && indexV[start_point] == 1)
                                                indexV[start_point + 1] = 1;
                                            else if (indexH[start_point - 1] == 1 && indexH[start_point + 1] == 1 && indexV[start_point + 1] == 1)
                                                indexV[start_point] = 1;
                                        }
                                        else if (j == gridDimensionY - 1)
                                        {
                                            // Bottom-row version, using the bottom-border segments
                                            // on either side of the cell.
                                            if (indexH[start_point + gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 2] == 1 && indexH[start_point] == 1)
                                                indexH[start_point + gridDimensionX + 1] = 1;
                                            if (indexH[start_point + gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point] == 1)
                                                indexV[start_point + 1] = 1;
                                            else if (indexH[start_point + gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + 1] == 1)
                                                indexV[start_point] = 1;
                                        }
                                    }
                                    // Left and right columns, inner rows: the border segments
                                    // above and below the cell play the same part.
                                    if (j > 0 && j < gridDimensionY - 1)
                                    {
                                        if (i == 0)
                                        {
                                            // Left column: both left-border segments beside the
                                            // cell with the right side drawn give the left side;
                                            // with the top or bottom drawn as well, the other one
                                            // is drawn.
                                            if (indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point + gridDimensionX + 1] == 1 && indexV[start_point + 1] == 1)
                                                indexV[start_point] = 1;
                                            if (indexH[start_point] == 1 && indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                                indexH[start_point + gridDimensionX + 1] = 1;
                                            else if (indexH[start_point + gridDimensionX + 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                                indexH[start_point] = 1;
                                        }
                                        else if (i == gridDimensionX - 1)
                                        {
                                            // Right column, the mirror of the left-column rule.
                                            if (indexV[start_point - gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 2] == 1 && indexV[start_point] == 1)
                                                indexV[start_point + 1] = 1;
                                            if (indexH[start_point] == 1 && indexV[start_point - gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                                indexH[start_point + gridDimensionX + 1] = 1;
                                            else if (indexH[start_point + gridDimensionX + 1] == 1 && indexV[start_point - gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                                indexH[start_point] = 1;
                                        }
                                    }
                                    // A 0 above an inner-column cell, tested before a 0 below. The
                                    // bottom drawn with the segment left of the bottom-left vertex
                                    // gives the right side and the segment right of the top-right
                                    // vertex; with the segment right of the bottom-right vertex
                                    // instead, it gives the left side and the segment left of the
                                    // top-left vertex.
                                    if (j > 0 && currentData[i, j - 1].Equals("0"))
                                    {
                                        if (i > 0 && i < gridDimensionX - 1)
                                        {
                                            if (indexH[start_point + gridDimensionX + 1] == 1 && indexH[start_point + gridDimensionX] == 1)
                                                indexH[start_point + 1] = indexV[start_point + 1] = 1;
                                            else if (indexH[start_point + gridDimensionX + 1] == 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                                indexH[start_point - 1] = indexV[start_point] = 1;
                                        }
                                    }
                                    else if (j < gridDimensionY - 1 && currentData[i, j + 1].Equals("0"))
                                    {
                                        // A 0 below: the top drawn with the segment left of the
                                        // top-left vertex gives the right side and the segment
                                        // right of the bottom-right vertex; the top drawn with the
                                        // segment to its right gives the left side and the segment
                                        // left of the bottom-left vertex.
                                        if (i > 0 && i < gridDimensionX - 1)
                                        {
                                            if (indexH[start_point - 1] == 1 && indexH[start_point] == 1)
                                                indexH[start_point + gridDimensionX + 2] = indexV[start_point + 1] = 1;
                                            else if (indexH[start_point + 1] == 1 && indexH[start_point] == 1)
                                                indexH[start_point + gridDimensionX] = indexV[start_point] = 1;
                                        }
                                    }
                                    // A 0 to the left, tested before a 0 to the right, for inner
                                    // rows. The right side drawn with the segment up from the
                                    // top-right vertex gives the bottom and the segment down from
                                    // the bottom-left vertex; with the segment down from the
                                    // bottom-right vertex instead, it gives the top and the
                                    // segment up from the top-left vertex.
                                    if (i > 0 && currentData[i - 1, j].Equals("0"))
                                    {
                                        if (j > 0 && j < gridDimensionY - 1)
                                        {
                                            if (indexV[start_point - gridDimensionX] == 1 && indexV[start_point + 1] == 1)
                                                indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                            else if (indexV[start_point + gridDimensionX + 2] == 1 && indexV[start_point + 1] == 1)
                                                indexH[start_point] = indexV[start_point - gridDimensionX - 1] = 1;
                                        }
                                    }
                                    else if (i < gridDimensionX - 1 && currentData[i + 1, j].Equals("0"))
                                    {
                                        // A 0 to the right: the left side with the segment up from
                                        // the top-left vertex gives the bottom and the segment
                                        // down from the bottom-right vertex; the left side with
                                        // the segment down from the bottom-left vertex gives the
                                        // top and the segment up from the top-right vertex.
                                        if (j > 0 && j < gridDimensionY - 1)
                                        {
                                            if (indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point] == 1)
                                                indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                            else if (indexV[start_point + gridDimensionX + 1] == 1 && indexV[start_point] == 1)
                                                indexH[start_point] = indexV[start_point - gridDimensionX] = 1;
                                        }
                                    }
                                    // A border 2 beside a neighbour whose border side is out: a 0,
                                    // or a 1 whose border side is 0. The chain tests the rows
                                    // first, so a cell in a grid corner takes only its top-row or
                                    // bottom-row case.
                                    if (j == 0)
                                    {
                                        if (i > 0)
                                        {
                                            // Top row with a left neighbour that is 0, or a 1
                                            // whose top indexH[start_point - 1] is 0: with the
                                            // right side drawn, the bottom is drawn, the top and
                                            // left are set to 0, and goto StepCheck skips the
                                            // remaining 2 rules.
                                            if (currentData[i - 1, j].Equals("1") && indexH[start_point - 1] == 0 || currentData[i - 1, j].Equals("0"))
                                            {
                                                if (indexV[start_point + 1] == 1)
                                                {
                                                    indexH[start_point + gridDimensionX + 1] = 1;
                                                    indexH[start_point] = indexV[start_point] = 0;
                                                    goto StepCheck;
                                                }
                                            }
                                        }
                                        // Right neighbour on the top row: with the left side
                                        // drawn, the bottom is drawn and the top and right side
                                        // are set to 0.
                                        if (i < gridDimensionX - 1 &&
                                            (currentData[i + 1, j].Equals("1") && indexH[start_point + 1] == 0 || currentData[i + 1, j].Equals("0")) && indexV[start_point] == 1)
                                        {
                                                indexH[start_point + gridDimensionX + 1] = 1;
                                                indexH[start_point] = indexV[start_point + 1] = 0;
                                        }
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        // Bottom row with a left neighbour that is 0, or a 1 whose
                                        // bottom is 0, and the right side drawn: the top is drawn
                                        // and the bottom and left side are set to 0.
                                        if (i > 0)
                                        {
                                            if (currentData[i - 1, j].Equals("1") && indexH[start_point + gridDimensionX] == 0 || currentData[i - 1, j].Equals("0"))
                                            {
                                                if (indexV[start_point + 1] == 1)
                                                {
                                                    indexH[start_point] = 1;
                                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                                    goto StepCheck;
                                                }
                                            }
                                        }
                                        // Right neighbour on the bottom row with the left side
                                        // drawn: the top is drawn and the bottom and right side
                                        // are set to 0.
                                        if (i < gridDimensionX - 1 &&
                                            (currentData[i + 1, j].Equals("1") && indexH[start_point + gridDimensionX + 2] == 0 || currentData[i + 1, j].Equals("0")) && indexV[start_point] == 1)
                                        {
                                            indexH[start_point] = 1;
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                        }
                                    }
                                    else if (i == 0)
                                    {
                                        // Left column with the cell above 0, or a 1 whose left
                                        // side is 0, and the bottom drawn: the right side is drawn
                                        // and the top and left set to 0. With the cell below in
                                        // that state and the top drawn: the right side is drawn
                                        // and the bottom and left set to 0.
                                        if (j > 0)
                                        {
                                            if (currentData[i, j - 1].Equals("1") && indexV[start_point - gridDimensionX - 1] == 0 || currentData[i, j - 1].Equals("0"))
                                            {
                                                if (indexH[start_point + gridDimensionX + 1] == 1)
                                                {
                                                    indexV[start_point + 1] = 1;
                                                    indexH[start_point] = indexV[start_point] = 0;
                                                    goto StepCheck;
                                                }
                                            }
                                        }
                                        if (j < gridDimensionY - 1 &&
                                            (currentData[i, j + 1].Equals("1") && indexV[start_point + gridDimensionX + 1] == 0 || currentData[i, j + 1].Equals("0")) && indexH[start_point] == 1)
                                        {
                                            indexV[start_point + 1] = 1;
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                        }
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // Right column: the same rules, with the left side drawn
                                        // and the right side set to 0.
                                        if (j > 0)
                                        {
                                            if (currentData[i, j - 1].Equals("1") && indexV[start_point - gridDimensionX] == 0 || currentData[i, j - 1].Equals("0"))
                                            {
                                                if (indexH[start_point + gridDimensionX + 1] == 1)
                                                {
                                                    indexV[start_point] = 1;
                                                    indexH[start_point] = indexV[start_point + 1] = 0;
                                                    goto StepCheck;
                                                }
                                            }
                                        }
                                        if (j < gridDimensionY - 1)
                                        {
                                            if (currentData[i, j + 1].Equals("1") && indexV[start_point + gridDimensionX + 2] == 0 || currentData[i, j + 1].Equals("0"))
                                            {
                                                if (indexH[start_point] == 1)
                                                {
                                                    indexV[start_point] = 1;
                                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                                // StepCheck is the target of the gotos above, so the check still
                                // runs once when a border rule ends the 2 rules early.
                                StepCheck:
                                if (placeMode == 3 && isNext)
                                {
                                    correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                    if (correct) break;
                                }
                            }
                            else if (currentData[i,j].Equals("1"))
                            {
                                // Rules for a 1 cell. Each true IsLinkBlocked result sets the two
                                // sides at its corner to 0: 0 top and left, 1 top and right, 2
                                // bottom and right, 3 bottom and left.
                                if (IsLinkBlocked(0, i, j))
                                    indexH[start_point] = indexV[start_point] = 0;
                                if (IsLinkBlocked(1, i, j))
                                    indexH[start_point] = indexV[start_point + 1] = 0;
                                if (IsLinkBlocked(2, i, j))
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                if (IsLinkBlocked(3, i, j))
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                // Cells next to a grid corner with another 1 diagonally across the
                                // corner. When a nearby numbered cell already matches its count
                                // and a given segment is drawn, two segments near the corner are
                                // drawn. The non-empty test comes first in each && chain, so
                                // int.Parse only runs on a cell that holds text.
                                if (j == 0)
                                {
                                    if (i == 1)
                                    {
                                        // At (1, 0) with a 1 at (0, 1): the test is on cell (2, 0)
                                        // with indexH[start_point + gridDimensionX + 2] drawn, or
                                        // cell (0, 2) with indexV[start_point + 2 *
                                        // (gridDimensionX + 1)] drawn, each with GetLoopCount
                                        // equal to its digit. Then the bottom and
                                        // indexV[start_point + gridDimensionX + 1], the side
                                        // between (0, 1) and (1, 1), are drawn.
                                        if (currentData[i - 1, j + 1].Equals("1") && (!currentData[i + 1, j].Equals(string.Empty) && indexH[start_point + gridDimensionX + 2] == 1 && GetLoopCount(i + 1, j) == int.Parse(currentData[i + 1, j])
                                            || !currentData[i - 1, j + 2].Equals(string.Empty) && indexV[start_point + 2 * (gridDimensionX + 1)] == 1 && GetLoopCount(i - 1, j + 2) == int.Parse(currentData[i - 1, j + 2])))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 2)
                                    {
                                        // The mirror at (gridDimensionX - 2, 0) with a 1 at
                                        // (gridDimensionX - 1, 1): the bottom and
                                        // indexV[start_point + gridDimensionX + 2] are drawn.
                                        if (currentData[i + 1, j + 1].Equals("1"))
                                        {
                                            if (!currentData[i + 1, j + 2].Equals(string.Empty) && indexV[start_point + 2 * gridDimensionX + 3] == 1 && GetLoopCount(i + 1, j + 2) == int.Parse(currentData[i + 1, j + 2]) ||
                                                !currentData[i - 1, j].Equals(string.Empty) && indexH[start_point + gridDimensionX] == 1 && GetLoopCount(i - 1, j) == int.Parse(currentData[i - 1, j]))
                                                indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                        }
                                    }
                                }
                                else if (j == gridDimensionY - 2)
                                {
                                    // Row gridDimensionY - 2, first column, with a 1 at (1,
                                    // gridDimensionY - 1): the right side and indexH[start_point +
                                    // gridDimensionX + 2] are drawn.
                                    if (i == 0)
                                    {
                                        if (currentData[i + 1, j + 1].Equals("1"))
                                        {
                                            if (!currentData[i + 2, j + 1].Equals(string.Empty) && indexH[start_point + gridDimensionX + 3] == 1 && GetLoopCount(i + 2, j + 1) == int.Parse(currentData[i + 2, j + 1]) ||
                                                !currentData[i, j - 1].Equals(string.Empty) && indexV[start_point - gridDimensionX] == 1 && GetLoopCount(i, j - 1) == int.Parse(currentData[i, j - 1]))
                                                indexH[start_point + gridDimensionX + 2] = indexV[start_point + 1] = 1;
                                        }
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // The last-column mirror: the left side and
                                        // indexH[start_point + gridDimensionX] are drawn.
                                        if (currentData[i - 1, j + 1].Equals("1"))
                                        {
                                            if (!currentData[i - 2, j + 1].Equals(string.Empty) && indexH[start_point + gridDimensionX - 1] == 1 && GetLoopCount(i - 2, j + 1) == int.Parse(currentData[i - 2, j + 1]) ||
                                                !currentData[i, j - 1].Equals(string.Empty) && indexV[start_point - gridDimensionX - 1] == 1 && GetLoopCount(i, j - 1) == int.Parse(currentData[i, j - 1]))
                                                indexH[start_point + gridDimensionX] = indexV[start_point] = 1;
                                        }
                                    }
                                }
                                // All four outward segments at both left corners drawn: the right
                                // side is drawn.
                                if (j > 0 && j < gridDimensionY - 1 && i > 0 && indexH[start_point - 1] == 1 &&
                                    indexV[start_point - gridDimensionX - 1] == 1 && indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                    indexV[start_point + 1] = 1;
                                // All outward segments at both right corners drawn: the left side
                                // is drawn.
                                if (j > 0 && j < gridDimensionY - 1 && i < gridDimensionX - 1 && indexH[start_point + 1] == 1 &&
                                    indexV[start_point - gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                    indexV[start_point] = 1;
                                // All outward segments at both top corners drawn: the bottom is
                                // drawn.
                                if (j > 0 && i > 0 && i < gridDimensionX - 1 && indexH[start_point - 1] == 1 &&
                                    indexV[start_point - gridDimensionX - 1] == 1 && indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1)
                                    indexH[start_point + gridDimensionX + 1] = 1;
                                // All outward segments at both bottom corners drawn: the top is
                                // drawn.
                                if (j < gridDimensionY - 1 && i > 0 && i < gridDimensionX - 1 && indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1 &&
                                    indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                    indexH[start_point] = 1;
                                // A corner where one outward segment is 1 and the other exactly 0
                                // (a -1 does not count), or a border corner whose single outward
                                // segment is drawn: the code takes the 1 to lie at that corner and
                                // sets the two sides away from it to 0. Corners are tried
                                // top-left, top-right, bottom-right, bottom-left, first match
                                // only. Example: up from the top-left vertex at 1 and left of it
                                // at 0 sets the bottom and right to 0.
                                if (j > 0 && i > 0 && (indexV[start_point - gridDimensionX - 1] == 1 && indexH[start_point - 1] == 0 || indexV[start_point - gridDimensionX - 1] == 0 && indexH[start_point - 1] == 1)
                                    || (j == 0 && i > 0 && indexH[start_point - 1] == 1 || i == 0 && j > 0 && indexV[start_point - gridDimensionX - 1] == 1))
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                else if (j > 0 && i < gridDimensionX - 1 && (indexV[start_point - gridDimensionX] == 1 && indexH[start_point + 1] == 0 || indexV[start_point - gridDimensionX] == 0 && indexH[start_point + 1] == 1)
                                    || (j == 0 && i < gridDimensionX - 1 && indexH[start_point + 1] == 1 || i == gridDimensionX - 1 && j > 0 && indexV[start_point - gridDimensionX] == 1))
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                else if (j < gridDimensionY - 1 && i < gridDimensionX - 1 && (indexV[start_point + gridDimensionX + 2] == 1 && indexH[start_point + gridDimensionX + 2] == 0 || indexV[start_point + gridDimensionX + 2] == 0 && indexH[start_point + gridDimensionX + 2] == 1)
                                    || (j == gridDimensionY - 1 && i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 1 || j < gridDimensionY - 1 && i == gridDimensionX - 1 && indexV[start_point + gridDimensionX + 2] == 1))
                                    indexH[start_point] = indexV[start_point] = 0;
                                else if (j < gridDimensionY - 1 && i > 0 && (indexV[start_point + gridDimensionX + 1] == 1 && indexH[start_point + gridDimensionX] == 0 || indexV[start_point + gridDimensionX + 1] == 0 && indexH[start_point + gridDimensionX] == 1)
                                    || (j == gridDimensionY - 1 && i > 0 && indexH[start_point + gridDimensionX] == 1 || j < gridDimensionY - 1 && i == 0 && indexV[start_point + gridDimensionX + 1] == 1))
                                    indexH[start_point] = indexV[start_point + 1] = 0;
                                // A border 1 with the border segments on both sides of its border
                                // side drawn: that border side is drawn.
                                if (i > 0 && i < gridDimensionX - 1)
                                {
                                    if (j == 0)
                                    {
                                        if (indexH[start_point - 1] == 1 && indexH[start_point + 1] == 1)
                                            indexH[start_point] = 1;
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        if (indexH[start_point + gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 2] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                }
                                else if (j > 0 && j < gridDimensionY - 1)
                                {
                                    // Left and right columns: drawn border segments above and
                                    // below the cell draw its border side.
                                    if (i == 0)
                                    {
                                        if (indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                            indexV[start_point] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        if (indexV[start_point - gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                            indexV[start_point + 1] = 1;
                                    }
                                }
                                // Cells one step from a grid corner along the border, with a 0
                                // diagonally toward the inside: the side away from the corner and
                                // the border segment past it are drawn. Example: (1, 0) with a 0
                                // at (0, 1) draws its right side and the top-border segment to its
                                // right.
                                if (j == 0)
                                {
                                    if (i == 1)
                                    {
                                        if (currentData[i - 1, j + 1].Equals("0"))
                                            indexH[start_point + 1] = indexV[start_point + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 2)
                                    {
                                        if (currentData[i + 1, j + 1].Equals("0"))
                                            indexH[start_point - 1] = indexV[start_point] = 1;
                                    }
                                }
                                else if (j == 1)
                                {
                                    if (i == 0)
                                    {
                                        if (currentData[i + 1, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        if (currentData[i - 1, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 1)
                                {
                                    if (i == 1)
                                    {
                                        if (currentData[i - 1, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 2] = indexV[start_point + 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 2)
                                    {
                                        if (currentData[i + 1, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX] = indexV[start_point] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 2)
                                {
                                    if (i == 0)
                                    {
                                        if (currentData[i + 1, j + 1].Equals("0"))
                                            indexH[start_point] = indexV[start_point - gridDimensionX - 1] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        if (currentData[i - 1, j + 1].Equals("0"))
                                            indexH[start_point] = indexV[start_point - gridDimensionX] = 1;
                                    }
                                }
                                // Two 1 cells side by side on the top or bottom border: the side
                                // between them is set to 0.
                                if (j == 0 || j == gridDimensionY - 1)
                                {
                                    if (i > 0 && currentData[i - 1, j].Equals("1"))
                                        indexV[start_point] = 0;
                                    if (i < gridDimensionX - 1 && currentData[i + 1, j].Equals("1"))
                                        indexV[start_point+ 1] = 0;
                                }
                                // Two 1 cells one above the other on the left or right border: the
                                // side between them is set to 0.
                                if (i == 0 || i == gridDimensionX - 1)
                                {
                                    if (j > 0 && currentData[i, j - 1].Equals("1"))
                                        indexH[start_point] = 0;
                                    if (j < gridDimensionY - 1 && currentData[i, j + 1].Equals("1"))
                                        indexH[start_point + gridDimensionX + 1] = 0;
                                }
                                // An inner-column cell on the top or bottom row, with a 0 on one
                                // side and a 0 or 1 on the other: the side away from the border is
                                // drawn, together with the segment leaving the corner on the 0's
                                // side away from the border.
                                if (i > 0 && i < gridDimensionX - 1)
                                {
                                    if (currentData[i - 1, j].Equals("0"))
                                    {
                                        if (currentData[i + 1, j].Equals("0") || currentData[i + 1, j].Equals("1"))
                                        {
                                            if (j == 0)
                                                indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                            else if (j == gridDimensionY - 1)
                                                indexH[start_point] = indexV[start_point - gridDimensionX - 1] = 1;
                                        }
                                    }
                                    // The same with the 0 on the right: the segment leaves the
                                    // bottom-right vertex on the top row, or the top-right vertex
                                    // on the bottom row.
                                    if (currentData[i + 1, j].Equals("0"))
                                    {
                                        if (currentData[i - 1, j].Equals("0") || currentData[i - 1, j].Equals("1"))
                                        {
                                            if (j == 0)
                                                indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                            else if (j == gridDimensionY - 1)
                                                indexH[start_point] = indexV[start_point - gridDimensionX] = 1;
                                        }
                                    }
                                }
                                // Column version for the left and right borders: the inner side is
                                // drawn with the segment leaving the corner next to the 0 along
                                // the row.
                                if (j > 0 && j < gridDimensionY - 1)
                                {
                                    if (currentData[i, j - 1].Equals("0"))
                                    {
                                        if (currentData[i, j + 1].Equals("0") || currentData[i, j + 1].Equals("1"))
                                        {
                                            if (i == 0)
                                                indexH[start_point + 1] = indexV[start_point + 1] = 1;
                                            else if (i == gridDimensionX - 1)
                                                indexH[start_point - 1] = indexV[start_point] = 1;
                                        }
                                    }
                                    if (currentData[i, j + 1].Equals("0"))
                                    {
                                        if (currentData[i, j - 1].Equals("0") || currentData[i, j - 1].Equals("1"))
                                        {
                                            if (i == 0)
                                                indexH[start_point + gridDimensionX + 2] = indexV[start_point + 1] = 1;
                                            else if (i == gridDimensionX - 1)
                                                indexH[start_point + gridDimensionX] = indexV[start_point] = 1;
                                        }
                                    }
                                }
                                // A 1 in a grid corner with a 0 beside it: the 1's inner side away
                                // from the 0 is drawn, with the segments continuing from both of
                                // its ends.
                                if (j == 0)
                                {
                                    if (i == 0)
                                    {
                                        // At (0, 0): a 0 to the right draws the bottom and the two
                                        // segments below its ends; a 0 below draws the right side
                                        // and the two segments to the right of its ends.
                                        if (currentData[i + 1, j].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                        else if (currentData[i, j + 1].Equals("0"))
                                            indexH[start_point + 1] = indexV[start_point + 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // At (gridDimensionX - 1, 0): a 0 to the left draws the
                                        // bottom and the segments below its ends; a 0 below draws
                                        // the left side and the segments to the left of its ends.
                                        if (currentData[i - 1, j].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                        else if (currentData[i, j + 1].Equals("0"))
                                            indexH[start_point - 1] = indexV[start_point] = indexH[start_point + gridDimensionX] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 1)
                                {
                                    if (i == 0)
                                    {
                                        // At (0, gridDimensionY - 1): a 0 to the right draws the
                                        // top and the segments above its ends; a 0 above draws the
                                        // right side and the segments to the right of its ends.
                                        if (currentData[i + 1, j].Equals("0"))
                                            indexH[start_point] = indexV[start_point - gridDimensionX - 1] = indexV[start_point - gridDimensionX] = 1;
                                        else if (currentData[i, j - 1].Equals("0"))
                                            indexH[start_point + 1] = indexV[start_point + 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // At the bottom-right corner: a 0 to the left draws the
                                        // top and the segments above its ends; a 0 above draws the
                                        // left side and the segments to the left of its ends.
                                        if (currentData[i - 1, j].Equals("0"))
                                            indexH[start_point] = indexV[start_point - gridDimensionX - 1] = indexV[start_point - gridDimensionX] = 1;
                                        else if (currentData[i, j - 1].Equals("0"))
                                            indexH[start_point - 1] = indexV[start_point] = indexH[start_point + gridDimensionX] = 1;
                                    }
                                }
                                // Top row with a 0 to the left: if the cell is last in the row, or
                                // the top-border segment to its right is 0, the bottom and the
                                // segment down from the bottom-left vertex are drawn and the right
                                // side is set to 0. The i test comes first so indexH[start_point +
                                // 1] is not read past the last column.
                                if (j == 0)
                                {
                                    if (i > 0 && currentData[i - 1, j].Equals("0"))
                                    {
                                        if (i == gridDimensionX - 1 || i < gridDimensionX - 1 && indexH[start_point + 1] == 0)
                                        {
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = 1;
                                            indexV[start_point + 1] = 0;
                                        }
                                    }
                                    // A 0 to the right: the mirror, drawing the bottom and the
                                    // segment down from the bottom-right vertex and setting the
                                    // left side to 0.
                                    if (i < gridDimensionX - 1 && currentData[i + 1, j].Equals("0"))
                                    {
                                        if (i == 0 || i > 0 && indexH[start_point - 1] == 0)
                                        {
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                            indexV[start_point] = 0;
                                        }
                                    }
                                }
                                // Bottom-row version: the top and a segment going up from the top
                                // corner on the 0's side are drawn, and the side away from the 0
                                // is set to 0.
                                if (j == gridDimensionY - 1)
                                {
                                    if (i > 0 && currentData[i - 1, j].Equals("0"))
                                    {
                                        if (i == gridDimensionX - 1 || i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 0)
                                        {
                                            indexH[start_point] = indexV[start_point - gridDimensionX - 1] = 1;
                                            indexV[start_point + 1] = 0;
                                        }
                                    }
                                    if (i < gridDimensionX - 1 && currentData[i + 1, j].Equals("0"))
                                    {
                                        if (i == 0 || i > 0 && indexH[start_point + gridDimensionX] == 0)
                                        {
                                            indexH[start_point] = indexV[start_point - gridDimensionX] = 1;
                                            indexV[start_point] = 0;
                                        }
                                    }
                                }
                                // Left column with a 0 above: if the cell is last in the column,
                                // or the left-border segment below is 0, the bottom is set to 0
                                // and the right side is drawn with the segment right of the
                                // top-right vertex. A 0 below mirrors this upward.
                                if (i == 0)
                                {
                                    if (j > 0 && currentData[i, j - 1].Equals("0"))
                                    {
                                        if (j == gridDimensionY - 1 || j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 1] == 0)
                                        {
                                            indexH[start_point + gridDimensionX + 1] = 0;
                                            indexV[start_point + 1] = indexH[start_point + 1] = 1;
                                        }
                                    }
                                    if (j < gridDimensionY - 1 && currentData[i, j + 1].Equals("0"))
                                    {
                                        if (j == 0 || j > 0 && indexV[start_point - gridDimensionX - 1] == 0)
                                        {
                                            indexH[start_point] = 0;
                                            indexV[start_point + 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                        }
                                    }
                                }
                                // Right column: the same as the left-column rule, with the left
                                // side and the segments left of the cell's corners.
                                if (i == gridDimensionX - 1)
                                {
                                    if (j > 0 && currentData[i, j - 1].Equals("0"))
                                    {
                                        if (j == gridDimensionY - 1 || j < gridDimensionY - 1 && indexV[start_point + gridDimensionX + 2] == 0)
                                        {
                                            indexH[start_point + gridDimensionX + 1] = 0;
                                            indexV[start_point] = indexH[start_point - 1] = 1;
                                        }
                                    }
                                    if (j < gridDimensionY - 1 && currentData[i, j + 1].Equals("0"))
                                    {
                                        if (j == 0 || j > 0 && indexV[start_point - gridDimensionX] == 0)
                                        {
                                            indexH[start_point] = 0;
                                            indexV[start_point] = indexH[start_point + gridDimensionX] = 1;
                                        }
                                    }
                                }
                                // Inner cells next to a 0, first matching direction only: above,
                                // below, left, right, then the four diagonals. For a 0 beside the
                                // cell, a full corner on the far side draws the side away from it,
                                // and if the two sides next to the 0's side are both 0, the side
                                // opposite the 0 is drawn.
                                if (j > 0 && j < gridDimensionY - 1 && i > 0 && i < gridDimensionX - 1)
                                {
                                    // A 0 above: a full bottom-left corner draws the right side,
                                    // and a full bottom-right corner draws the left side.
                                    if (currentData[i, j - 1].Equals("0"))
                                    {
                                        if (indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                            indexV[start_point + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                            indexV[start_point] = 1;
                                        else if (indexV[start_point] == 0 && indexV[start_point + 1] == 0)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                    else if (currentData[i, j + 1].Equals("0"))
                                    {
                                        // A 0 below: a full top-left corner draws the right side,
                                        // a full top-right corner the left side, and the top is
                                        // the last resort.
                                        if (indexH[start_point - 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1)
                                            indexV[start_point + 1] = 1;
                                        else if (indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1)
                                            indexV[start_point] = 1;
                                        else if (indexV[start_point] == 0 && indexV[start_point + 1] == 0)
                                            indexH[start_point] = 1;
                                    }
                                    else if (currentData[i - 1, j].Equals("0"))
                                    {
                                        // A 0 to the left: a full top-right corner draws the
                                        // bottom, a full bottom-right corner the top, and the
                                        // right side is the last resort.
                                        if (indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                            indexH[start_point] = 1;
                                        else if (indexH[start_point] == 0 && indexH[start_point + gridDimensionX + 1] == 0)
                                            indexV[start_point + 1] = 1;
                                    }
                                    else if (currentData[i + 1, j].Equals("0"))
                                    {
                                        // A 0 to the right: a full top-left corner draws the
                                        // bottom, a full bottom-left corner the top, and the left
                                        // side is the last resort.
                                        if (indexH[start_point - 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                            indexH[start_point] = 1;
                                        else if (indexH[start_point] == 0 && indexH[start_point + gridDimensionX + 1] == 0)
                                            indexV[start_point] = 1;
                                    }
                                    else if (currentData[i + 1, j + 1].Equals("0"))
                                    {
                                        // A 0 down and to the right: a full top-right corner draws
                                        // the left side, and a full bottom-left corner draws the
                                        // top.
                                        if (indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1)
                                            indexV[start_point] = 1;
                                        else if (indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                            indexH[start_point] = 1;
                                    }
                                    else if (currentData[i - 1, j + 1].Equals("0"))
                                    {
                                        // A 0 down and to the left: a full top-left corner draws
                                        // the right side, and a full bottom-right corner draws the
                                        // top.
                                        if (indexH[start_point - 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1)
                                            indexV[start_point + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                            indexH[start_point] = 1;
                                    }
                                    else if (currentData[i + 1, j - 1].Equals("0"))
                                    {
                                        // A 0 up and to the right: a full top-left corner draws
                                        // the bottom, and a full bottom-right corner draws the
                                        // left side.
                                        if (indexH[start_point - 1] == 1 && indexV[start_point - gridDimensionX - 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX + 2] == 1 && indexV[start_point + gridDimensionX + 2] == 1)
                                            indexV[start_point] = 1;
                                    }
                                    else if (currentData[i - 1, j - 1].Equals("0"))
                                    {
                                        // A 0 up and to the left: a full top-right corner draws
                                        // the bottom, and a full bottom-left corner draws the
                                        // right side.
                                        if (indexH[start_point + 1] == 1 && indexV[start_point - gridDimensionX] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                        else if (indexH[start_point + gridDimensionX] == 1 && indexV[start_point + gridDimensionX + 1] == 1)
                                            indexV[start_point + 1] = 1;
                                    }
                                    // A 0 both above and below: the horizontal segments leaving
                                    // the left corners and the right corners decide. If a left one
                                    // is 0 and a right one is not, the right side and both
                                    // right-hand segments are drawn, and the goto skips the next
                                    // test. Otherwise, if a left one is not 0 and a right one is,
                                    // the left side and its two segments are drawn.
                                    if (currentData[i, j - 1].Equals("0") && currentData[i, j + 1].Equals("0"))
                                    {
                                        if (indexH[start_point - 1] == 0 || indexH[start_point + gridDimensionX] == 0)
                                        {
                                            if (indexH[start_point + 1] != 0 || indexH[start_point + gridDimensionX + 2] != 0)
                                            {
                                                indexH[start_point + 1] = indexV[start_point + 1] = indexH[start_point + gridDimensionX + 2] = 1;
                                                goto DiagonalZeroRules;
                                            }
                                        }
                                        if ((indexH[start_point - 1] != 0 || indexH[start_point + gridDimensionX] != 0) && (indexH[start_point + 1] == 0 || indexH[start_point + gridDimensionX + 2] == 0))
                                            indexH[start_point - 1] = indexV[start_point] = indexH[start_point + gridDimensionX] = 1;
                                    }
                                    else if (currentData[i - 1, j].Equals("0") && currentData[i + 1, j].Equals("0"))
                                    {
                                        // A 0 both left and right: the same with the vertical
                                        // segments above and below the cell. A 0 above with one
                                        // below not 0 draws the bottom and both segments under it;
                                        // the reverse draws the top and both segments over it.
                                        if (indexV[start_point - gridDimensionX - 1] == 0 || indexV[start_point - gridDimensionX] == 0)
                                        {
                                            if (indexV[start_point + gridDimensionX + 1] != 0 || indexV[start_point + gridDimensionX + 2] != 0)
                                            {
                                                indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                                goto DiagonalZeroRules;
                                            }
                                        }
                                        if (indexV[start_point - gridDimensionX - 1] != 0 || indexV[start_point - gridDimensionX] != 0)
                                        {
                                            if (indexV[start_point + gridDimensionX + 1] == 0 || indexV[start_point + gridDimensionX + 2] == 0)
                                                indexH[start_point] = indexV[start_point - gridDimensionX - 1] = indexV[start_point - gridDimensionX] = 1;
                                        }
                                    }
                                }
                                // Reached directly or by goto. A 0 diagonally at a corner sets the
                                // two sides at that corner to 0. These are separate ifs, so
                                // several can apply to one cell.
                                DiagonalZeroRules:
                                if (j > 0 && i > 0 && currentData[i - 1, j - 1].Equals("0"))
                                {
                                    indexH[start_point] = indexV[start_point] = 0;
                                }
                                if (j > 0 && i < gridDimensionX - 1 && currentData[i + 1, j - 1].Equals("0"))
                                {
                                    indexH[start_point] = indexV[start_point + 1] = 0;
                                }
                                if (j < gridDimensionY - 1 && i > 0 && currentData[i - 1, j + 1].Equals("0"))
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                }
                                if (j < gridDimensionY - 1 && i < gridDimensionX - 1 && currentData[i + 1, j + 1].Equals("0"))
                                {
                                    indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                }
                                // Cell (1, 0) with a 1 at (0, 1): a 0 at (0, 2) draws the bottom,
                                // the bottom of (1, 1) and the side between (0, 1) and (1, 1);
                                // otherwise a 0 at (2, 0) draws the bottom and both vertical
                                // segments below its ends.
                                if (j == 0 && i == 1)
                                {
                                    if (currentData[i - 1, j + 1].Equals("1"))
                                    {
                                        if (currentData[i - 1, j + 2].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexH[start_point + 2 * gridDimensionX + 2] = indexV[start_point + gridDimensionX + 1] = 1;
                                        else if (currentData[i + 1, j].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                    }
                                }
                                else if (j == 0 && i == gridDimensionX - 2)
                                {
                                    // The mirror at (gridDimensionX - 2, 0) with a 1 at
                                    // (gridDimensionX - 1, 1): a 0 two rows down draws the bottom,
                                    // the bottom of the cell below and the side between the two
                                    // cells below; a 0 two columns left draws the bottom and both
                                    // segments below it.
                                    if (currentData[i + 1, j + 1].Equals("1"))
                                    {
                                        if (currentData[i + 1, j + 2].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexH[start_point + 2 * gridDimensionX + 2] = indexV[start_point + gridDimensionX + 2] = 1;
                                        else if (currentData[i - 1, j].Equals("0"))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 1] = indexV[start_point + gridDimensionX + 2] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 2 && i == 0)
                                {
                                    // Row gridDimensionY - 2, column 0, with a 1 at (1,
                                    // gridDimensionY - 1): a 0 at (0, gridDimensionY - 3) draws
                                    // the right side and the segments right of both its ends.
                                    // Otherwise a 0 at (2, gridDimensionY - 1) draws the right
                                    // side, the segment right of the bottom-right vertex and
                                    // indexV[start_point + 2], the right side of cell (1, j).
                                    if (currentData[i + 1, j + 1].Equals("1"))
                                    {
                                        if (currentData[i, j - 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 2] = indexH[start_point + 1] = indexV[start_point + 1] = 1;
                                        else if (currentData[i + 2, j + 1].Equals("0"))
                                            indexH[start_point + gridDimensionX + 2] = indexV[start_point + 1] = indexV[start_point + 2] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 2 && i == gridDimensionX - 1)
                                {
                                    // The last-column mirror: a 0 two rows up draws the left side
                                    // and the segments left of both its ends. Otherwise a 0 at
                                    // (gridDimensionX - 3, gridDimensionY - 1) draws the left
                                    // side, the segment left of the bottom-left vertex and
                                    // indexV[start_point - 1], the left side of cell (i - 1, j).
                                    if (currentData[i - 1, j + 1].Equals("1"))
                                    {
                                        if (currentData[i, j - 1].Equals("0"))
                                            indexH[start_point - 1] = indexH[start_point + gridDimensionX] = indexV[start_point] = 1;
                                        else if (currentData[i - 2, j + 1].Equals("0"))
                                            indexH[start_point + gridDimensionX] = indexV[start_point] = indexV[start_point - 1] = 1;
                                    }
                                }
                                // Left column with a 0 two cells up: when the right side of the
                                // cell between them is drawn, and the segment going right from
                                // vertex (1, j) is 0, or is -1 while GetLinkCount at its far end
                                // (2, j) is 2, this cell's right side is drawn. The next test does
                                // the same looking two cells down.
                                if (i == 0)
                                {
                                    if (j > 1)
                                    {
                                        if (currentData[i, j - 2].Equals("0") && indexV[start_point - gridDimensionX] == 1 && (indexH[start_point + 1] == 0 || indexH[start_point + 1] == -1 && GetLinkCount(i + 2, j) == 2))
                                            indexV[start_point + 1] = 1;
                                    }
                                    if (j < gridDimensionY - 2 && currentData[i, j + 2].Equals("0") && indexV[start_point + gridDimensionX + 2] == 1 && (indexH[start_point + gridDimensionX + 2] == 0 || indexH[start_point + gridDimensionX + 2] == -1 && GetLinkCount(i + 2, j + 1) == 2))
                                    {
                                        indexV[start_point + 1] = 1;
                                    }
                                }
                                else if (i == gridDimensionX - 1)
                                {
                                    // The right-column mirror, which draws the left side.
                                    // GetLinkCount is read at the far left end of the horizontal
                                    // segment.
                                    if (j > 1)
                                    {
                                        if (currentData[i, j - 2].Equals("0") && indexV[start_point - gridDimensionX - 1] == 1 && (indexH[start_point - 1] == 0 || indexH[start_point - 1] == -1 && GetLinkCount(i - 1, j) == 2))
                                            indexV[start_point] = 1;
                                    }
                                    if (j < gridDimensionY - 2 && currentData[i, j + 2].Equals("0") && indexV[start_point + gridDimensionX + 1] == 1 && (indexH[start_point + gridDimensionX] == 0 || indexH[start_point + gridDimensionX] == -1 && GetLinkCount(i - 1, j + 1) == 2))
                                    {
                                        indexV[start_point] = 1;
                                    }
                                }
                                else if (j == 0)
                                {
                                    // Top row with a 0 two cells left or right: the bottom of the
                                    // cell between them drawn, together with the segment down from
                                    // the shared vertex being 0, or -1 with GetLinkCount 2 at its
                                    // lower end, draws this cell's bottom.
                                    if (i > 1)
                                    {
                                        if (currentData[i - 2, j].Equals("0") && indexH[start_point + gridDimensionX] == 1 && (indexV[start_point + gridDimensionX + 1] == 0 || indexV[start_point + gridDimensionX + 1] == -1 && GetLinkCount(i, j + 2) == 2))
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                    if (i < gridDimensionX - 2 && currentData[i + 2, j].Equals("0") && indexH[start_point + gridDimensionX + 2] == 1 && (indexV[start_point + gridDimensionX + 2] == 0 || indexV[start_point + gridDimensionX + 2] == -1 && GetLinkCount(i + 1, j + 2) == 2))
                                    {
                                        indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 1)
                                {
                                    // The bottom-row mirror, which draws the top, using the
                                    // segment up from the shared vertex and GetLinkCount at its
                                    // upper end.
                                    if (i > 1)
                                    {
                                        if (currentData[i - 2, j].Equals("0") && indexH[start_point - 1] == 1 && (indexV[start_point - gridDimensionX - 1] == 0 || indexV[start_point - gridDimensionX - 1] == -1 && GetLinkCount(i, j - 1) == 2))
                                            indexH[start_point] = 1;
                                    }
                                    if (i < gridDimensionX - 2 && currentData[i + 2, j].Equals("0") && indexH[start_point + 1] == 1)
                                    {
                                        {
                                            if (indexV[start_point - gridDimensionX] == 0 || indexV[start_point - gridDimensionX] == -1 && GetLinkCount(i + 1, j - 1) == 2)
                                                indexH[start_point] = 1;
                                        }
                                    }
                                }
                                // Top row, 1 < i < gridDimensionX - 1. The top-border segment left
                                // of the cell, together with the top and left side of cell (i + 2,
                                // 0), draws the left side. The top-border segment to the right,
                                // with the top of (i - 2, 0) and the left side of (i - 1, 0),
                                // draws the right side.
                                if (j == 0)
                                {
                                    if (i > 1 && i < gridDimensionX - 1)
                                    {
                                        if (indexH[start_point - 1] == 1 && indexH[start_point + 2] == 1 && indexV[start_point + 2] == 1)
                                            indexV[start_point] = 1;
                                        else if (indexH[start_point + 1] == 1 && indexH[start_point - 2] == 1 && indexV[start_point - 1] == 1)
                                            indexV[start_point + 1] = 1;
                                    }
                                }
                                else if (j == gridDimensionY - 1)
                                {
                                    // Bottom-row version: each bottom-border segment beside the
                                    // cell pairs with the bottom and a side of the cell two
                                    // columns away.
                                    if (i > 1 && i < gridDimensionX - 1)
                                    {
                                        if (indexH[start_point + gridDimensionX] == 1 && indexH[start_point + gridDimensionX + 3] == 1 && indexV[start_point + 2] == 1)
                                            indexV[start_point] = 1;
                                        else if (indexH[start_point + gridDimensionX + 2] == 1 && indexH[start_point + gridDimensionX - 1] == 1 && indexV[start_point - 1] == 1)
                                            indexV[start_point + 1] = 1;
                                    }
                                }
                                else if (i == 0)
                                {
                                    if (j > 1 && j < gridDimensionY - 1)
                                    {
                                        // Left column: the left-border segment above the cell,
                                        // with the left side and top of cell (0, j + 2), draws the
                                        // top. The segment below, with the left side of (0, j - 2)
                                        // and the top of (0, j - 1), draws the bottom.
                                        if (indexV[start_point - gridDimensionX - 1] == 1 && indexV[start_point + 2 * (gridDimensionX + 1)] == 1 && indexH[start_point + 2 * (gridDimensionX + 1)] == 1)
                                            indexH[start_point] = 1;
                                        else if (indexV[start_point + gridDimensionX + 1] == 1 && indexV[start_point - 2 * (gridDimensionX + 1)] == 1 && indexH[start_point - gridDimensionX - 1] == 1)
                                            indexH[start_point + gridDimensionX + 1] = 1;
                                    }
                                }
                                else if (i == gridDimensionX - 1 && j > 1 && j < gridDimensionY - 1)
                                {
                                    // Right column: the segment above, with the right side and top
                                    // of (i, j + 2), draws the top. The segment below, with the
                                    // right side of (i, j - 2) and the top of (i, j - 1), draws
                                    // the bottom.
                                    if (indexV[start_point - gridDimensionX] == 1 && indexV[start_point + 2 * gridDimensionX + 3] == 1 && indexH[start_point + 2 * (gridDimensionX + 1)] == 1)
                                        indexH[start_point] = 1;
                                    else if (indexV[start_point + gridDimensionX + 2] == 1 && indexV[start_point - 2 * gridDimensionX - 1] == 1 && indexH[start_point - gridDimensionX - 1] == 1)
                                        indexH[start_point + gridDimensionX + 1] = 1;
                                }
                                // A 1 or 2 above: when the horizontal segments leaving both top
                                // corners outward are 0, the top is set to 0. For a cell in the
                                // first or last column, only the inner one of those segments is
                                // tested.
                                if (j > 0)
                                {
                                    if (currentData[i, j - 1].Equals("1") || currentData[i, j - 1].Equals("2"))
                                    {
                                        if (i == 0 && indexH[start_point + 1] == 0 || i == gridDimensionX - 1 && indexH[start_point - 1] == 0 ||
                                            i > 0 && i < gridDimensionX - 1 && indexH[start_point + 1] == 0 && indexH[start_point - 1] == 0)
                                            indexH[start_point] = 0;
                                    }
                                }
                                // The same for a 1 or 2 below, using the segments leaving the
                                // bottom corners, which sets the bottom to 0.
                                if (j < gridDimensionY - 1)
                                {
                                    if (currentData[i, j + 1].Equals("1") ||currentData[i, j + 1].Equals("2"))
                                    {
                                        if (i == 0 && indexH[start_point + gridDimensionX + 2] == 0 || i == gridDimensionX - 1 && indexH[start_point + gridDimensionX] == 0 ||
                                            i > 0 && i < gridDimensionX - 1 && indexH[start_point + gridDimensionX + 2] == 0 && indexH[start_point + gridDimensionX] == 0)
                                            indexH[start_point + gridDimensionX + 1] = 0;
                                    }
                                }
                                // A 1 or 2 to the left: the vertical segments above and below the
                                // left side decide, and the left side is set to 0.
                                if (i > 0)
                                {
                                    if (currentData[i - 1, j].Equals("1") || currentData[i - 1, j].Equals("2"))
                                    {
                                        if (j == 0 && indexV[start_point + gridDimensionX + 1] == 0 || j == gridDimensionY - 1 && indexV[start_point - gridDimensionX - 1] == 0 ||
                                            j > 0 && j < gridDimensionY - 1 && indexV[start_point - gridDimensionX - 1] == 0 && indexV[start_point + gridDimensionX + 1] == 0)
                                            indexV[start_point] = 0;
                                    }
                                }
                                // A 1 or 2 to the right: the vertical segments above and below the
                                // right side decide, and the right side is set to 0.
                                if (i < gridDimensionX - 1)
                                {
                                    if (currentData[i + 1, j].Equals("1") || currentData[i + 1, j].Equals("2"))
                                    {
                                        if (j == 0 && indexV[start_point + gridDimensionX + 2] == 0 || j == gridDimensionY - 1 && indexV[start_point - gridDimensionX] == 0 ||
                                            j > 0 && j < gridDimensionY - 1 && indexV[start_point - gridDimensionX] == 0 && indexV[start_point + gridDimensionX + 2] == 0)
                                            indexV[start_point + 1] = 0;
                                    }
                                }
                                // Check after all the 1 rules for this cell have run.
                                if (placeMode == 3 && isNext)
                                {
                                    correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                    if (correct) break;
                                }
                            }
                            // Extra rules for a 2 or 3 near a border, looking two cells along it.
                            // The neighbour in between must not be 1, a set of segments around it
                            // must be drawn, and one of two segments at the near corner must still
                            // be -1; then two sides of this cell are drawn.
                            if (currentData[i, j].Equals("2") || currentData[i, j].Equals("3"))
                            {
                                if (i > 1 && i < gridDimensionX - 1)
                                {
                                    if (j == 0)
                                    {
                                        // Top row looking left: the top of (i - 2, 0) and the left
                                        // side of (i - 1, 0) drawn, plus either the bottom of (i -
                                        // 2, 0) or the segment down from vertex (i - 1, 1), while
                                        // this cell's bottom or the segment down from its
                                        // bottom-left vertex is still -1, draws the top and left
                                        // side. The else branch mirrors this to the right.
                                        if (!currentData[i - 1, j].Equals("1") && indexH[start_point - 2] == 1 && indexV[start_point - 1] == 1 && (indexH[start_point + gridDimensionX - 1] == 1 || indexV[start_point + gridDimensionX] == 1) &&
                                            (indexV[start_point + gridDimensionX + 1] == -1 || indexH[start_point + gridDimensionX + 1] == -1))
                                            indexH[start_point] = indexV[start_point] = 1;
                                        else if (!currentData[i + 1, j].Equals("1") && indexH[start_point + 2] == 1 && indexV[start_point + 2] == 1 && (indexH[start_point + gridDimensionX + 3] == 1 || indexV[start_point + gridDimensionX + 3] == 1) &&
                                            (indexH[start_point + gridDimensionX + 1] == -1 || indexV[start_point + gridDimensionX + 2] == -1))
                                            indexH[start_point] = indexV[start_point + 1] = 1;
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        // Bottom-row version of the same: it draws the bottom
                                        // together with the left or right side.
                                        if (!currentData[i - 1, j].Equals("1") && indexH[start_point + gridDimensionX - 1] == 1 && indexV[start_point - 1] == 1 && (indexH[start_point - 2] == 1 || indexV[start_point - gridDimensionX - 2] == 1) &&
                                            (indexV[start_point - gridDimensionX - 1] == -1 || indexH[start_point] == -1))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        else if (!currentData[i + 1, j].Equals("1") && indexH[start_point + gridDimensionX + 3] == 1 && indexV[start_point + 2] == 1 && (indexH[start_point + 2] == 1 || indexV[start_point - gridDimensionX + 1] == 1) &&
                                            (indexH[start_point] == -1 || indexV[start_point - gridDimensionX] == -1))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                    }
                                }
                                else if (j > 1 && j < gridDimensionY - 1)
                                {
                                    if (i == 0)
                                    {
                                        // Left column looking down: the bottom of (0, j + 1) and
                                        // the left-border segment below it drawn, one of the two
                                        // segments at vertex (1, j + 2) drawn, and this cell's
                                        // right side or the segment right of its bottom-right
                                        // vertex still -1, draw the bottom and left side. The two
                                        // column tests are separate ifs, so both can fire.
                                        if (!currentData[i, j + 1].Equals("1") && indexH[start_point + 2 * (gridDimensionX + 1)] == 1 && indexV[start_point + 2 * (gridDimensionX + 1)] == 1 && (indexV[start_point + 2 * gridDimensionX + 3] == 1 || indexH[start_point + 2 * gridDimensionX + 3] == 1) &&
                                            (indexV[start_point + 1] == -1 || indexH[start_point + gridDimensionX + 2] == -1))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 1;
                                        // Looking up, with the top of (0, j - 1) and the left side
                                        // of (0, j - 2) among the drawn segments: the top and left
                                        // side are drawn.
                                        if (!currentData[i, j - 1].Equals("1") && indexH[start_point - gridDimensionX - 1] == 1 && indexV[start_point - 2 * (gridDimensionX + 1)] == 1 && (indexV[start_point - 2 * gridDimensionX - 1] == 1 || indexH[start_point - gridDimensionX] == 1) &&
                                            (indexH[start_point + 1] == -1 || indexV[start_point + 1] == -1))
                                            indexH[start_point] = indexV[start_point] = 1;
                                    }
                                    else if (i == gridDimensionX - 1)
                                    {
                                        // Right column looking down, the mirror of the left-column
                                        // rule: it draws the bottom and right side.
                                        if (!currentData[i, j + 1].Equals("1") && indexH[start_point + 2 * (gridDimensionX + 1)] == 1 && indexV[start_point + 2 * gridDimensionX + 3] == 1 && (indexV[start_point + 2 * (gridDimensionX + 1)] == 1 || indexH[start_point + 2 * gridDimensionX + 1] == 1) &&
                                            (indexV[start_point] == -1 || indexH[start_point + gridDimensionX] == -1))
                                            indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 1;
                                        // Right column looking up: it draws the top and right
                                        // side.
                                        if (!currentData[i, j - 1].Equals("1") && indexH[start_point - gridDimensionX - 1] == 1 && indexV[start_point - 2 * gridDimensionX - 1] == 1 && (indexV[start_point - 2 * (gridDimensionX + 1)] == 1 || indexH[start_point - gridDimensionX - 2] == 1) &&
                                            (indexH[start_point - 1] == -1 || indexV[start_point] == -1))
                                            indexH[start_point] = indexV[start_point + 1] = 1;
                                    }
                                }
                                // Check after the rules for a 2 or 3 near a border.
                                if (placeMode == 3 && isNext)
                                {
                                    correct = IsPuzzleSolved(i, j, indexCopyH, indexCopyV);
                                    if (correct) break;
                                }
                            }
                            // Tested after each numbered cell. A break here ends the inner loop,
                            // and the test after that loop ends the outer one.
                            if (quitProcess) break;
                        }
                    }
                    // Passes on a quit request from inside the row.
                    if (quitProcess) break;
                    // Passes on a true check result from inside the row.
                    if (placeMode == 3 && isNext & correct) break;
                }
                // A quit request, or a step already found, skips both passes that follow.
                if (quitProcess || placeMode == 3 && isNext && correct) return;
                // Second pass, for placeMode 3 only. It looks at border cells that are empty in
                // tempData, whose GetLoopCount is 3 and whose listed neighbours in tempData are
                // also empty, and leaves exactly one side drawn: the first side in a fixed order
                // that was not 1, with the other three set to 0. Inner cells are not touched.
                if (placeMode == 3)
                {
                    for (j = 0; j < gridDimensionY; j++)
                    {
                        for (i = 0; i < gridDimensionX; i++)
                        {
                            // start_point is recomputed only inside this test, because nothing
                            // else in this pass reads it.
                            if (tempData[i, j].Equals(string.Empty) && GetLoopCount(i, j) == 3)
                            {
                                start_point = i + j * (gridDimensionX + 1);
                                if (i == 0)
                                {
                                    if (j == 0)
                                    {
                                        if (tempData[i + 1, j].Equals(string.Empty) && tempData[i, j + 1].Equals(string.Empty))
                                        {
                                            // Example at (0, 0) with top, left and bottom drawn:
                                            // the right side is not 1, so those three are set to 0
                                            // and the right side is drawn. If the right side was
                                            // one of the three drawn sides, the bottom is tried
                                            // next.
                                            if (indexV[start_point + 1] != 1)
                                            {
                                                indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                               indexV[start_point + 1] = 1;
                                            }
                                            else if (indexH[start_point + gridDimensionX + 1] != 1)
                                            {
                                                indexH[start_point] = indexV[start_point] = indexV[start_point + 1] = 0;
                                               indexH[start_point + gridDimensionX + 1] = 1;
                                            }
                                        }
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        // At (0, gridDimensionY - 1): the right side is tried
                                        // first, then the top.
                                        if (tempData[i + 1, j].Equals(string.Empty) && tempData[i, j - 1].Equals(string.Empty))
                                        {
                                            if (indexV[start_point + 1] != 1)
                                            {
                                                indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                               indexV[start_point + 1] = 1;
                                            }
                                            else if (indexH[start_point] != 1)
                                            {
                                               indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexV[start_point + 1] = 0;
                                               indexH[start_point] = 1;
                                            }
                                        }
                                    }
                                    else if (indexV[start_point + 1] != 1 && tempData[i + 1, j].Equals(string.Empty) && tempData[i, j - 1].Equals(string.Empty) && tempData[i, j + 1].Equals(string.Empty))
                                    {
                                        // Inner rows of the left column: only the right side is
                                        // tried.
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                       indexV[start_point + 1] = 1;
                                    }
                                }
                                else if (i == gridDimensionX - 1)
                                {
                                    // Right column: the left side is tried first, then the bottom
                                    // at the top corner or the top at the bottom corner. Inner
                                    // rows try only the left side.
                                    if (j == 0)
                                    {
                                        if (tempData[i - 1, j].Equals(string.Empty) && tempData[i, j + 1].Equals(string.Empty))
                                        {
                                            if (indexV[start_point] != 1)
                                            {
                                                indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                               indexV[start_point] = 1;
                                            }
                                            else if (indexH[start_point + gridDimensionX + 1] != 1)
                                            {
                                                indexH[start_point] = indexV[start_point] = indexV[start_point + 1] = 0;
                                               indexH[start_point + gridDimensionX + 1] = 1;
                                            }
                                        }
                                    }
                                    else if (j == gridDimensionY - 1)
                                    {
                                        if (tempData[i - 1, j].Equals(string.Empty) && tempData[i, j - 1].Equals(string.Empty))
                                        {
                                            if (indexV[start_point] != 1)
                                            {
                                                indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                               indexV[start_point] = 1;
                                            }
                                            else if (indexH[start_point] != 1)
                                            {
                                               indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexV[start_point + 1] = 0;
                                               indexH[start_point] = 1;
                                            }
                                        }
                                    }
                                    else if (indexV[start_point] != 1 && tempData[i - 1, j].Equals(string.Empty) && tempData[i, j - 1].Equals(string.Empty) && tempData[i, j + 1].Equals(string.Empty))
                                    {
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                        indexV[start_point] = 1;
                                    }
                                }
                                else if (j == 0)
                                {
                                    // Top row, inner columns: the bottom is tried first, then the
                                    // left side, then the right side.
                                    if (tempData[i, j + 1].Equals(string.Empty) && tempData[i - 1, j].Equals(string.Empty) && tempData[i + 1, j].Equals(string.Empty))
                                    {
                                        if (indexH[start_point + gridDimensionX + 1] != 1)
                                        {
                                            indexH[start_point] = indexV[start_point] = indexV[start_point + 1] = 0;
                                           indexH[start_point + gridDimensionX + 1] = 1;
                                        }
                                        else if (indexV[start_point] != 1)
                                        {
                                            indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                           indexV[start_point] = 1;
                                        }
                                        else if (indexV[start_point + 1] != 1)
                                        {
                                            indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                            indexV[start_point + 1] = 1;
                                        }
                                    }
                                }
                                else if (j == gridDimensionY - 1 && tempData[i, j - 1].Equals(string.Empty) && tempData[i - 1, j].Equals(string.Empty) && tempData[i + 1, j].Equals(string.Empty))
                                {
                                    // Bottom row, inner columns: the top is tried first, then the
                                    // left side, then the right side.
                                    if (indexH[start_point] != 1)
                                    {
                                        indexH[start_point + gridDimensionX + 1] = indexV[start_point] = indexV[start_point + 1] = 0;
                                       indexH[start_point] = 1;
                                    }
                                    else if (indexV[start_point] != 1)
                                    {
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point + 1] = 0;
                                       indexV[start_point] = 1;
                                    }
                                    else if (indexV[start_point + 1] != 1)
                                    {
                                        indexH[start_point] = indexH[start_point + gridDimensionX + 1] = indexV[start_point] = 0;
                                       indexV[start_point + 1] = 1;
                                    }
                                }
                            }
                        }
                    }
                }
                // This closing pass visits every vertex, including those on the right and bottom
                // borders that the cell sweep never reaches. At a loose end with several
                // candidates, each candidate going right (1) or down (2) is tried by walking from
                // its far vertex with LoopCount. The code treats col and row ending back at
                // (i, j) as the candidate closing the chain.
                for (j = 0; j < gridDimensionY + 1; j++)
                {
                    for (i = 0; i < gridDimensionX + 1; i++)
                    {
                        // A vertex with GetLinkCount 1 is treated as a loose end whose candidate
                        // links are examined.
                        if (GetLinkCount(i, j) == 1)
                        {
                            // Each entry is an int[]: [0] is a direction code as in the first
                            // sweep, and [1] and [2] are the x and y of the vertex whose index
                            // stores the segment, since start_point is built from them below.
                            List<int[]> candidateLinks = GetCandidateLink(i, j);
                            // A single candidate needs no testing and is placed directly below.
                            if (candidateLinks.Count > 1)
                            {
                                // Runs backwards so that RemoveAt(k) only shifts entries that have
                                // already been visited.
                                for (int k = candidateLinks.Count - 1; k >= 0; k--)
                                {
                                    // Only right (1) and down (2) candidates are walked; up and
                                    // left candidates stay in the list untested.
                                    if (candidateLinks[k][0] == 2 || candidateLinks[k][0] == 1)
                                    {
                                        // col and row start at the candidate's far vertex. LoopCount
                                        // updates them through ref to where its walk ends.
                                        col = candidateLinks[k][0] == 1 ? i + 1 : i;
                                        row = candidateLinks[k][0] == 2 ? j + 1 : j;
                                        // The walk is started with first argument 0, and its
                                        // result is compared with TotalLoopCount, which is asked
                                        // again for each candidate.
                                        currentLoopCount = LoopCount(0, ref col, ref row);
                                        int totalLoopCount = TotalLoopCount();
                                        // Candidates whose walk ends at some other vertex stay in
                                        // the list unchanged.
                                        if (i == col && j == row)
                                        {
                                            // start_point comes from the candidate, not from (i,
                                            // j), because the candidate records where its segment
                                            // is stored.
                                            start_point = candidateLinks[k][1] + candidateLinks[k][2] * (gridDimensionX + 1);
                                            // A closing candidate whose count differs from
                                            // TotalLoopCount is set to 0 at its stored index and
                                            // removed from the list.
                                            if (currentLoopCount != totalLoopCount)
                                            {
                                                if (candidateLinks[k][0] == 1)
                                                    indexH[start_point] = 0;
                                                else if (candidateLinks[k][0] == 2)
                                                    indexV[start_point] = 0;
                                                candidateLinks.RemoveAt(k);
                                            }
                                            else if (IsAllHintInvolved())
                                            {
                                               // A closing candidate whose count matches, with
                                               // IsAllHintInvolved true, replaces the whole list:
                                               // its three values are copied into a new array
                                               // before Clear, and that array is added back as the
                                               // only entry.
                                               int[] candidateLink = { candidateLinks[k][0], candidateLinks[k][1], candidateLinks[k][2] };
                                               candidateLinks.Clear();
                                               candidateLinks.Add(candidateLink);
                                               // Stops testing the remaining candidates; the Count
                                               // == 1 test below then places this one.
                                               break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Once we get only one available link we set that link whether it places correctly or not
                            if (candidateLinks.Count == 1)
                            {
                                // Copies taken just before the link is placed, so IsPuzzleSolved
                                // receives the state from before it.
                                Array.Copy(indexH, indexCopyH, indexH.Length);
                                Array.Copy(indexV, indexCopyV, indexV.Length);
                                // With gridDimensionX = 5, a candidate stored at vertex (3, 2)
                                // gives start_point 3 + 2 * 6 = 15.
                                start_point = candidateLinks[0][1] + candidateLinks[0][2] * (gridDimensionX + 1);
                                // Codes 0 and 2 write indexV and codes 1 and 3 write indexH. The
                                // stored vertex already points at the segment's own index, so no
                                // offset is added here, unlike in the first sweep.
                                if (candidateLinks[0][0] == 0 || candidateLinks[0][0] == 2)
                                    indexV[start_point] = 1;
                                else if (candidateLinks[0][0] == 1 || candidateLinks[0][0] == 3)
                                    indexH[start_point] = 1;
                                if (placeMode == 3 && isNext)
                                {
                                    correct = IsPuzzleSolved(candidateLinks[0][1], candidateLinks[0][2], indexCopyH, indexCopyV);
                                    // A true result breaks the vertex loop, and the tests after it
                                    // break the row loop.
                                    if (correct) break;
                                }
                            }
                        }
                        // quitProcess is checked after every vertex, whether or not it was a loose
                        // end.
                        if (quitProcess) break;
                    }
                    if (quitProcess) break;
                    // The same stop test as in the first sweep, for a check that came back true
                    // inside this row.
                    if (placeMode == 3 && isNext & correct) break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

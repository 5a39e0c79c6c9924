/*
 * Works out which edges of a loop puzzle grid carry a line, by local deduction and by trial. Edges
 * live in the shared arrays indexH and indexV, indexed by point k = col + row * (gridDimensionX +
 * 1): indexH[k] runs right from that point, indexV[k] runs down, and each entry is -1 undecided, 0
 * excluded or 1 line. For cell (col,row) the top, bottom, left and right edges are indexH[k],
 * indexH[k + gridDimensionX + 1], indexV[k] and indexV[k + 1]. SetUnLinkedLine and the AddLinkLine
 * methods change these arrays in place using the counting helpers. TryAllOver and
 * RecurrentSolvePuzzle write trial clues into the empty strings of currentData, rerun the solver,
 * and restore the arrays from snapshots after a failed try.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LoopPuzzle
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Set impossible-to-exist edges to "non-existent" (ie., 0)
		/// </summary>
		private void SetUnLinkedLine()
		{
			int unlinkedCount;
			int loopCount;
			int i, j, k;
			// Snapshot of the edges before this pass; it is only handed to SetcvData at the end.
			// The rules below write straight into indexH and indexV, so cells later in the scan
			// see earlier deductions.
			int[] tmpIndexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
			int[] tmpIndexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];

			Array.Copy(indexH, tmpIndexH, indexH.Length);
			Array.Copy(indexV, tmpIndexV, indexV.Length);

			for (i = 0; i < gridDimensionY; i++)	
			{
				for (j = 0; j < gridDimensionX; j++)	
				{
					// k is the cell's top-left point; e.g. with gridDimensionX = 5, cell (2,1) has
					// k = 8, top indexH[8], bottom indexH[14], left indexV[8], right indexV[9].
					k = j + i * (gridDimensionX + 1);
					loopCount = GetLoopCount(j, i);		
					unlinkedCount = GetUnLinkedLineCount(j, i);	
					// An empty clue or "0" is skipped here. If the excluded edges leave exactly as
					// many as the clue (e.g. clue 3 with one edge at 0), every undecided edge
					// becomes a line. If the lines already meet the clue, every non-line edge
					// becomes 0. int.Parse throws on a clue that is not a number.
					if (!currentData[j, i].Equals(string.Empty) && !currentData[j, i].Equals("0"))
					{
						if (unlinkedCount == (4 - int.Parse(currentData[j, i])))
						{
							if (indexH[k] == -1)
								indexH[k] = 1;
							if (indexH[k + gridDimensionX + 1] == -1)
								indexH[k + gridDimensionX + 1] = 1;

							if (indexV[k] == -1)
								indexV[k] = 1;
							if (indexV[k + 1] == -1)
								indexV[k + 1] = 1;
						}
						if (loopCount == int.Parse(currentData[j, i]))
						{
							if (indexH[k] != 1)
								indexH[k] = 0;
							if (indexH[k + gridDimensionX + 1] != 1)
								indexH[k + gridDimensionX + 1] = 0;

							if (indexV[k] != 1)
								indexV[k] = 0;
							if (indexV[k + 1] != 1) 
								indexV[k + 1] = 0;
						}
					}

					// Border cells. A point holds zero or two lines, so a point whose other edges
					// are already two lines, or all excluded, rules out the cell edge it touches.
					// When the left and right columns are the same column, only this branch runs.
					if (j == 0)	
					{
						if (i == 0)
						{
							// Point (1,0) is full with the neighbour's top edge and this cell's
							// right edge, so this top edge cannot join it.
							if (indexH[k + 1] == 1 && indexV[k + 1] == 1)	
								indexH[k] = 0;
							// Point (0,1) is full with the bottom edge and the vertical below it,
							// so the left edge is excluded.
							if (indexH[k + gridDimensionX + 1] == 1 && indexV[k + gridDimensionX + 1] == 1)
								indexV[k] = 0;
							// Grid corner (0,0) has only the top and left edges, so both are lines
							// or neither is.
							if (indexH[k] == 0)
								indexV[k] = 0;
							if (indexV[k] == 0)
								indexH[k] = 0;
						}
						else if (i == gridDimensionY - 1)	
						{
							// Point (0,i) is full with the top edge and the vertical above it, so
							// the left edge is excluded.
							if (indexH[k] == 1 && indexV[k - gridDimensionX - 1] == 1)	
								indexV[k] = 0;
							// Point (1,i+1) is full with the right edge and the horizontal to its
							// right, so the bottom edge is excluded.
							if (indexV[k + 1] == 1 && indexH[k + gridDimensionX + 2] == 1)	
								indexH[k + gridDimensionX + 1] = 0;
							// Grid corner (0,gridDimensionY) has only the bottom and left edges,
							// so a 0 on one forces a 0 on the other.
							if (indexH[k + gridDimensionX + 1] == 0)
								indexV[k] = 0;
							if (indexV[k] == 0)
								indexH[k + gridDimensionX + 1] = 0;
						}
						else	
						{
							// The left edge in a middle row is excluded when either of its end
							// points has its two other edges both 0 (a dead end) or both 1
							// (already full).
							if ((indexV[k - gridDimensionX - 1] == 0 && indexH[k] == 0) || (indexV[k + gridDimensionX + 1] == 0 && indexH[k + gridDimensionX + 1] == 0) ||
								(indexV[k - gridDimensionX - 1] == 1 && indexH[k] == 1) || (indexV[k + gridDimensionX + 1] == 1 && indexH[k + gridDimensionX + 1] == 1))
								indexV[k] = 0;
						}
					}
					else if (j == gridDimensionX - 1)	
					{
						if (i == 0)
						{
							// Point (j,0) is full with the left neighbour's top edge and this left
							// edge, so the top edge is excluded.
							if (indexH[k - 1] == 1 && indexV[k] == 1)	
								indexH[k] = 0;
							// Point (gridDimensionX,1) is full with the bottom edge and the
							// vertical below it, so the right edge is excluded.
							if (indexH[k + gridDimensionX + 1] == 1 && indexV[k + gridDimensionX + 2] == 1)	
								indexV[k + 1] = 0;
							// Grid corner (gridDimensionX,0) links only the top and right edges.
							if (indexH[k] == 0)
								indexV[k + 1] = 0;
							if (indexV[k + 1] == 0)
								indexH[k] = 0;
						}
						else if (i == gridDimensionY - 1)	
						{
							// Point (gridDimensionX,i) is full with the top edge and the vertical
							// above it, so the right edge is excluded.
							if (indexH[k] == 1 && indexV[k - gridDimensionX] == 1)	
								indexV[k + 1] = 0;
							// Point (j,i+1) is full with the horizontal to its left and this left
							// edge, so the bottom edge is excluded.
							if (indexH[k + gridDimensionX] == 1 && indexV[k] == 1)
								indexH[k + gridDimensionX + 1] = 0;
							// Grid corner (gridDimensionX,gridDimensionY) links only the bottom
							// and right edges.
							if (indexH[k + gridDimensionX + 1] == 0)
								indexV[k + 1] = 0;
							if (indexV[k + 1] == 0)
								indexH[k + gridDimensionX + 1] = 0;
						}
						else	
						{
							// This is the left-column rule mirrored for the right edge.
							if ((indexV[k - gridDimensionX] == 0 && indexH[k] == 0) || (indexV[k + gridDimensionX + 2] == 0 && indexH[k + gridDimensionX + 1] == 0) || 
								(indexV[k - gridDimensionX] == 1 && indexH[k] == 1) || (indexV[k + gridDimensionX + 2] == 1 && indexH[k + gridDimensionX + 1] == 1))
								indexV[k + 1] = 0;	
						}
					}
					else if (j > 0 && j < gridDimensionX)
					{
						if (i == 0)
						{
							// Top row: the top edge is excluded when either end point is a dead
							// end or full through its other two edges. Only when that fails is a
							// full lower corner used to exclude the two cell edges meeting there,
							// and at most one of the three rules fires.
							if ((indexH[k - 1] == 0 && indexV[k] == 0) || (indexH[k + 1] == 0 && indexV[k + 1] == 0) ||	
								(indexH[k - 1] == 1 && indexV[k] == 1) || (indexH[k + 1] == 1 && indexV[k + 1] == 1))
								indexH[k] = 0;
							else if (indexH[k + gridDimensionX] == 1 && indexV[k + gridDimensionX + 1] == 1)
								indexH[k + gridDimensionX + 1] = indexV[k] = 0;
							else if (indexH[k + gridDimensionX + 2] == 1 && indexV[k + gridDimensionX + 2] == 1)
								indexH[k + gridDimensionX + 1] = indexV[k + 1] = 0;
						}
						else if (i == gridDimensionY - 1)	
						{
							// This is the top-row rule mirrored for the bottom edge and the two
							// upper corners.
							if ((indexH[k + gridDimensionX] == 0 && indexV[k] == 0) || (indexH[k + gridDimensionX + 2] == 0 && indexV[k + 1] == 0) ||
								(indexH[k + gridDimensionX] == 1 && indexV[k] == 1) || (indexH[k + gridDimensionX + 2] == 1 && indexV[k + 1] == 1))
								indexH[k + gridDimensionX + 1] = 0;
							else if (indexH[k - 1] == 1 && indexV[k - gridDimensionX - 1] == 1)	
								indexH[k] = indexV[k] = 0;
							else if (indexH[k + 1] == 1 && indexV[k - gridDimensionX] == 1)	
								indexH[k] = indexV[k + 1] = 0;
						}
						else	
						{
							// Interior cell: an edge whose two end points have all their other
							// edges at 0 could only be an isolated segment, so it is excluded.
							// This is checked for the top, bottom, left and right edges in turn.
							if (indexH[k - 1] == 0 && indexH[k + 1] == 0 && indexV[k - gridDimensionX - 1] == 0 && indexV[k - gridDimensionX] == 0 &&
								indexV[k] == 0 && indexV[k + 1] == 0)	
								indexH[k] = 0;
							if (indexH[k + gridDimensionX] == 0 && indexH[k + gridDimensionX + 2] == 0 && indexV[k + gridDimensionX + 1] == 0 &&
								indexV[k + gridDimensionX + 2] == 0 && indexV[k] == 0 && indexV[k + 1] == 0)
								indexH[k + gridDimensionX + 1] = 0;
							if (indexH[k - 1] == 0 && indexH[k + gridDimensionX] == 0 && indexV[k - gridDimensionX - 1] == 0 &&
								indexV[k + gridDimensionX + 1] == 0 && indexH[k] == 0 && indexH[k + gridDimensionX + 1] == 0)
								indexV[k] = 0;
							if (indexH[k + 1] == 0 && indexH[k + gridDimensionX + 2] == 0 && indexV[k - gridDimensionX] == 0 &&
								indexV[k + gridDimensionX + 2] == 0 && indexH[k] == 0 && indexH[k + gridDimensionX + 1] == 0)
								indexV[k + 1] = 0;

							// A corner whose two outside edges are both lines is full, so both
							// cell edges meeting there are excluded; e.g. indexH[k-1] and the
							// vertical above k at 1 clear top and left.
							if (indexH[k - 1] == 1 && indexV[k - gridDimensionX - 1] == 1)	
								indexH[k] = indexV[k] = 0;
							if (indexH[k + 1] == 1 && indexV[k - gridDimensionX] == 1)	
								indexH[k] = indexV[k + 1] = 0;
							if (indexH[k + gridDimensionX] == 1 && indexV[k + gridDimensionX + 1] == 1)
								indexH[k + gridDimensionX + 1] = indexV[k] = 0;
							if (indexH[k + gridDimensionX + 2] == 1 && indexV[k + gridDimensionX + 2] == 1)
								indexH[k + gridDimensionX + 1] = indexV[k + 1] = 0;
						}
					}

					// IsLinkBlocked flags 0 to 3 are the top-left, top-right, bottom-right and
					// bottom-left points of the cell. A blocked corner can only pass a line
					// between the two cell edges meeting there, so a 0 on one forces a 0 on the
					// other.
					if (IsLinkBlocked(0, j, i))	
					{
						// With both top corners blocked, a line on the top, left or right edge
						// would force all three. With the bottom line that closes a loop around
						// this single cell, so all three are set to 0.
						if (IsLinkBlocked(1, j, i) && indexH[k + gridDimensionX + 1] == 1)	
							indexH[k] = indexV[k] = indexV[k + 1] = 0;
						if (indexH[k] == 0)	
							indexV[k] = 0;
						if (indexV[k] == 0)
							indexH[k] = 0;
					}
					if (IsLinkBlocked(1, j, i))	
					{
						// The same rule for the right-hand corners, with the left edge as the
						// known line; the next two blocks apply it to the bottom and left corner
						// pairs.
						if (IsLinkBlocked(2, j, i) && indexV[k] == 1)
							indexH[k] = indexH[k + gridDimensionX + 1] = indexV[k + 1] = 0;
						if (indexH[k] == 0)
							indexV[k + 1] = 0;
						if (indexV[k + 1] == 0)
							indexH[k] = 0;
					}
					if (IsLinkBlocked(2, j, i))	
					{
						if (IsLinkBlocked(3, j, i) && indexH[k] == 1)	
							indexV[k] = indexH[k + gridDimensionX + 1] = indexV[k + 1] = 0;
						if (indexH[k + gridDimensionX + 1] == 0)
							indexV[k + 1] = 0;
						if (indexV[k + 1] == 0)
							indexH[k + gridDimensionX + 1] = 0;
					}
					if (IsLinkBlocked(3, j, i))	
					{
						if (IsLinkBlocked(0, j, i) && indexV[k + 1] == 1)	
							indexH[k] = indexH[k + gridDimensionX + 1] = indexV[k] = 0;
						if (indexH[k + gridDimensionX + 1] == 0)
							indexV[k] = 0;
						if (indexV[k] == 0)
							indexH[k + gridDimensionX + 1] = 0;
					}
				}
			}

			// Only in placeMode 3 with isNext set is the snapshot from before the pass handed to
			// SetcvData.
			if ((placeMode == 3) && isNext)	
				SetcvData(tmpIndexH, tmpIndexV);
		}

		/// <summary>
		/// Depth-first search over clue values for the clue-free cells in list, each entry {col,
		/// row}. For a cell it first tries each count from its current line count up to one below
		/// GetMaxLoopCount through RecurrentSolvePuzzle. If none solves, it fixes each count in
		/// turn and recurses so the later cells are tried under it. A solving try returns true and
		/// leaves its edges in place; quitProcess ends the search early.
		/// </summary>
		private bool TryAllOver(List<int[]> list)
		{
			bool completed = false;
			int linkCount;
			int maxLinkCount;
			int i, j;
			// A single snapshot is taken per call, and every failed single-cell try rolls indexH
			// and indexV back to it.
			int[] tmpIndexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
			int[] tmpIndexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];

			Array.Copy(indexH, tmpIndexH, (gridDimensionX + 1) * (gridDimensionY + 1));
			Array.Copy(indexV, tmpIndexV, (gridDimensionX + 1) * (gridDimensionY + 1));

			for (i = 0; i < list.Count; i++)	
			{
				// Cells that already hold a clue, including those fixed by an outer call, are
				// skipped, so each recursion level works on the cells still empty.
				if (currentData[list[i][0], list[i][1]].Equals(string.Empty))	
				{
					linkCount = GetLoopCount(list[i][0],list[i][1]);
					// Point (0,row) on the left border already has one line, and it is not on this
					// cell. Its only other edges are this cell's top and left, so the cell must
					// take at least one line and 0 is not tried.
					if (linkCount == 0 && GetLinkCount(list[i][0], list[i][1]) == 1 && list[i][0] == 0)	
						linkCount = 1;
					maxLinkCount = GetMaxLoopCount(list[i][0],list[i][1]);

					// The upper bound is exclusive; e.g. with one excluded edge maxLinkCount is 3,
					// so counts from linkCount to 2 are tried.
					for (j = linkCount; j < maxLinkCount; j++)	
					{
						completed = RecurrentSolvePuzzle(list[i][0], list[i][1], j.ToString());
						// The trial clue is cleared after every attempt, solved or not.
						currentData[list[i][0], list[i][1]] = string.Empty;
						if (completed || quitProcess)
							break;

						// The rollback comes after the break, so a solved attempt keeps its edges.
						Array.Copy(tmpIndexH, indexH, tmpIndexH.Length);
						Array.Copy(tmpIndexV, indexV, tmpIndexV.Length);
					}

					if (completed || quitProcess)	
						break;

					// In the second phase this cell keeps each count as its clue while TryAllOver
					// recurses. The inner call then skips this cell and searches the rest of the
					// list.
					for (j = linkCount; j < maxLinkCount; j++)
					{
						currentData[list[i][0], list[i][1]] = j.ToString();
						completed = TryAllOver(list);
						if (completed || quitProcess)
							break;
					}
					if (completed || quitProcess)
						break;
				}
			}

			return completed;
		}

		/// <summary>
		/// Reports whether a corner of cell (col,row) has no way out of the cell. Flags 0, 1, 2 and
		/// 3 pick the top-left, top-right, bottom-right and bottom-left point. The result is true
		/// when every edge at that point other than the two cell edges is 0 or lies past the grid
		/// border. Undecided edges (-1) never block, and other flag values return false.
		/// </summary>
		private bool IsLinkBlocked(int flags, int col, int row)
		{
			int k = col + row * (gridDimensionX + 1);
			bool blocked = false;

			if (flags == 0)
			{
				// For cell (0,2), point (0,2) has only the vertical above it outside the cell, so
				// a 0 there blocks. Point (0,0) is a grid corner and is blocked at once.
				if (col == 0)
				{
					if (row == 0)
						blocked = true;
					else if (row < gridDimensionY && indexV[k - gridDimensionX - 1] == 0)
						blocked = true;
				}
				else if (col < gridDimensionX)
				{
					if (row == 0)
					{
						if (indexH[k - 1] == 0)
							blocked = true;
					}
					else if (row < gridDimensionY && indexH[k - 1] == 0 && indexV[k - gridDimensionX - 1] == 0)
						blocked = true;
				}
			}
			else if (flags == 1)
			{
				// The top-right point (col+1,row) has outside edges indexH[k+1] to its right and
				// indexV[k - gridDimensionX] above it.
				if (col < gridDimensionX - 1)
				{
					if (row == 0)
					{
						if (indexH[k + 1] == 0)
							blocked = true;
					}
					else if (row < gridDimensionY && indexH[k + 1] == 0 && indexV[k - gridDimensionX] == 0)
						blocked = true;
				}
				else if (col == gridDimensionX - 1)
				{
					if (row == 0)
						blocked = true;
					else if (row > 0 && indexV[k - gridDimensionX] == 0)
						blocked = true;
				}
			}
			else if (flags == 2)
			{
				// The bottom-right point (col+1,row+1) sits at k + gridDimensionX + 2; its outside
				// edges run right and down from it.
				if (row < gridDimensionY - 1)
				{
					if (col < gridDimensionX - 1)
					{
						if (indexH[k + gridDimensionX + 2] == 0 && indexV[k + gridDimensionX + 2] == 0)
							blocked = true;
					}
					else if (col == gridDimensionX - 1 && indexV[k + gridDimensionX + 2] == 0)
						blocked = true;
				}
				else if (row == gridDimensionY - 1)
				{
					if (col < gridDimensionX - 1)
					{
						if (indexH[k + gridDimensionX + 2] == 0)
							blocked = true;
					}
					else if (col == gridDimensionX - 1)
						blocked = true;
				}
			}
			else if (flags == 3)
			{
				// The bottom-left point (col,row+1) sits at k + gridDimensionX + 1; its outside
				// edges are indexH[k + gridDimensionX] to its left and the vertical below it.
				if (row < gridDimensionY - 1)
				{
					if (col == 0)
					{
						if (indexV[k + gridDimensionX + 1] == 0)
							blocked = true;
					}
					else if (col < gridDimensionX && indexH[k + gridDimensionX] == 0 && indexV[k + gridDimensionX + 1] == 0)
						blocked = true;
				}
				else if (row == gridDimensionY - 1)
				{
					if (col == 0)
						blocked = true;
					else if (col > 0 && indexH[k + gridDimensionX] == 0)
						blocked = true;
				}
			}

			return blocked;
		}

		/// <summary>
		/// Counts the lines meeting at point (col,row), not around a cell: left, right, up and
		/// down. The left and up edges are skipped on the first column and row.
		/// RecurrentSolvePuzzle treats a count above 2 as a rejected solution.
		/// </summary>
		private int GetLinkCount(int col, int row)
		{
			int linkCount = 0;
			int k = col + row * (gridDimensionX + 1);

			if (col > 0 && indexH[k - 1] == 1)	
				linkCount ++;
			if (indexH[k] == 1)	
				linkCount++;
			if (row > 0 && indexV[k - gridDimensionX - 1] == 1)	
				linkCount++;
			if (indexV[k] == 1)	
				linkCount++;

			return linkCount;
		}

		/// <summary>
		/// Returns an empty list when no undecided edge at the point leads to a point with room for
		/// another line.
		/// </summary>
		private List<int> GetLinkFreeLine(int col, int row)
		{
			int k = col + row * (gridDimensionX + 1);
			List<int> emptyGrid = new List<int>();

			// Directions follow GetCandidateLink: 0 up, 1 right, 2 down, 3 left. An edge is offered
			// only while it is undecided and its far point has fewer than two lines.
			if (col < gridDimensionX && indexH[k] == -1 && GetLinkCount(col + 1, row) < 2)	
				emptyGrid.Add(1);
			if (row < gridDimensionY && indexV[k] == -1 && GetLinkCount(col, row + 1) < 2)
				emptyGrid.Add(2);
			if (col > 0 && indexH[k - 1] == -1 && GetLinkCount(col - 1, row) < 2)	
				emptyGrid.Add(3);
			if (row > 0 && indexV[k - gridDimensionX - 1] == -1 && GetLinkCount(col, row - 1) < 2)	
				emptyGrid.Add(0);

			return emptyGrid;
		}

		/// <summary>
		/// Highest line count the cell can still reach: 4 minus its excluded edges, with undecided
		/// edges counted as possible; e.g. one edge at 0 and one at 1 gives 3.
		/// </summary>
		private int GetMaxLoopCount(int col, int row)
		{
			int max = 4;
			int k = col + row * (gridDimensionX + 1);

			if (indexH[k] == 0)
				max--;
			if (indexH[k + gridDimensionX + 1] == 0)
				max--;
			if (indexV[k] == 0)
				max--;
			if (indexV[k + 1] == 0)
				max--;

			return max;
		}

		/// <summary>
		/// Lines already drawn on the four edges of the cell; SetUnLinkedLine compares this with
		/// the clue and TryAllOver uses it as the lowest trial clue.
		/// </summary>
		private int GetLoopCount(int col, int row)
		{
			int count = 0;
			int k = col + row * (gridDimensionX + 1);

			if (indexH[k] == 1)
				count++;
			if (indexH[k + gridDimensionX + 1] == 1)
				count++;
			if (indexV[k] == 1)
				count++;
			if (indexV[k + 1] == 1)
				count++;

			return count;
		}

		/// <summary>
		/// Excluded edges around the cell. Undecided edges count in neither this nor GetLoopCount,
		/// so the two add up to at most 4.
		/// </summary>
		private int GetUnLinkedLineCount(int col, int row)
		{
			int unlinkedCount = 0;
			int k = col + row * (gridDimensionX + 1);

			if (indexH[k] == 0)
				unlinkedCount++;
			if (indexH[k + gridDimensionX + 1] == 0)
				unlinkedCount++;
			if (indexV[k] == 0)
				unlinkedCount++;
			if (indexV[k + 1] == 0)
				unlinkedCount++;

			return unlinkedCount;
		}

		/// <summary>
		/// Sets value as the clue of cell (col,row) and reports whether the solver then reaches an
		/// accepted solution. The clue stays in currentData, so the caller must clear it. Whenever
		/// quitProcess is found set, the method returns false at once.
		/// </summary>
		private bool RecurrentSolvePuzzle(int col, int row, string value)
		{
			bool isSolved;

			currentData[col, row] = value;
			isSolved = IterativelySolvePuzzle();
			if (quitProcess)
				return false;

			// When plain iteration stalls, AddLinkLine draws forced lines, RetrySolvePuzzle runs,
			// and iteration is repeated once.
			if (!isSolved)
			{
				AddLinkLine();
				if (quitProcess)
					return false;
				RetrySolvePuzzle();
				if (quitProcess)
					return false;
				isSolved = IterativelySolvePuzzle();
				if (quitProcess)
					return false;
			}

			// A solution is rejected if any point, border points included, carries more than two
			// lines.
			if (isSolved) 
			{
				for (int row2 = 0; row2 < gridDimensionY + 1; row2++)
				{
					for (int col2 = 0; col2 < gridDimensionX + 1; col2++) 
					{
						if (GetLinkCount(col2, row2) > 2)
						{
							isSolved = false;
							break;
						}
					}

					if (!isSolved)	
						break;
				}
			}
			
			// GetIsInside refills isInside first. For each row whose column-0 entry is false,
			// BreakRoute runs upward from (0,row2) with orgCol, orgRow and a cleared routeData,
			// and a true result rejects the solution.
			if (isSolved) 
			{
				GetIsInside();
				for (int row2 = 0; row2 < gridDimensionY; row2++)
				{
					if (isInside[0, row2] == false)
					{
						orgCol = 0;
						orgRow = row2;
						routeData.Clear();
						if (BreakRoute(0, row2, MakeRoute.lkUp))
						{
							isSolved = false;
							break;
						}
					}
				}
			}

			return isSolved;
		}

		/// <summary>
		/// Draws lines forced at dangling ends. It visits each cell's top-left point that has
		/// exactly one line and reads GetCandidateLink entries {direction, col, row}. Direction 0
		/// is up, 1 right, 2 down, 3 left, and col,row is the edge's array slot (indexV for 0 and
		/// 2, indexH for 1 and 3). In placeMode 3 with isNext, the snapshot goes to SetcvData only
		/// if some IsPuzzleSolved check returned true.
		/// </summary>
		private void AddLinkLine()
		{
			bool valid = false;
			List<int> candidateGrid = new List<int>();
			List<int[]> linkDatas = new List<int[]>();
			int[] tmpIndexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
			int[] tmpIndexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];

			Array.Copy(indexH, tmpIndexH, indexH.Length);
			Array.Copy(indexV, tmpIndexV, indexV.Length);

			for (int i = 0; i < gridDimensionY; i++)
			{
				for (int j = 0; j < gridDimensionX; j++) 
				{
					if (GetLinkCount(j, i) == 1) 
					{
						int k = j + i * (gridDimensionX + 1);
						linkDatas = GetCandidateLink(j, i);
						// More than two ways on leaves nothing forced, so the point is skipped.
						if (linkDatas.Count > 2) 
							continue;

						candidateGrid.Clear();
						// Two dangling ends sit at opposite corners of one cell, each able to
						// continue only along that cell's edges. They are joined through whichever
						// of the other two corners has no line yet, so the corner that already has
						// a line does not end up with three.
						if (linkDatas.Count == 2)	
						{
							// This case is right and down from (j,i), paired with up and left from
							// (j+1,i+1); the next three cases are the same pattern turned around
							// the cell.
							if (linkDatas[0][0] == 1 && linkDatas[0][1] == j && linkDatas[0][2] == i && 
								linkDatas[1][0] == 2 && linkDatas[1][1] == j && linkDatas[1][2] == i)
							{
								if (j < gridDimensionX - 1 && i < gridDimensionY - 1 && GetLinkCount(j + 1, i + 1) == 1)
								{
									List<int[]> linkDatas2 = GetCandidateLink(j + 1, i + 1);
									if (linkDatas2.Count == 2 && linkDatas2[0][0] == 0 && linkDatas2[0][1] == j + 1 && linkDatas2[0][2] == i &&
										linkDatas2[1][0] == 3 && linkDatas2[1][1] == j && linkDatas2[1][2] == i + 1)
									{	// Three lines intersect at a grid
										// E.g. if (j,i+1) has no line and (j+1,i) has one, the
										// left and bottom edges are drawn, giving the path (j,i)
										// to (j,i+1) to (j+1,i+1).
										if (GetLinkCount(j, i + 1) < 1 && GetLinkCount(j + 1, i) > 0)
											indexH[k + gridDimensionX + 1] = indexV[k] = 1;
										else if (GetLinkCount(j + 1, i) < 1 && GetLinkCount(j,i + 1) > 0)
											indexH[k] = indexV[k + 1] = 1;

										// Only the first true result is kept; once valid is set,
										// further checks are skipped.
										if (placeMode == 3 && isNext && !valid)	
											valid = IsPuzzleSolved(j, i, tmpIndexH, tmpIndexV);
									}
								}
							}
							else if (linkDatas[0][0] == 2 && linkDatas[0][1] == j && linkDatas[0][2] == i &&
								linkDatas[1][0] == 3 && linkDatas[1][1] == j - 1 && linkDatas[1][2] == i)
							{
								if (j > 0 && i < gridDimensionY - 1 && GetLinkCount(j - 1, i + 1) == 1)
								{
									List<int[]> linkDatas2 = GetCandidateLink(j - 1, i + 1);
									if (linkDatas2.Count == 2 && linkDatas2[0][0] == 0 && linkDatas2[0][1] == j - 1 && linkDatas2[0][2] == i &&
										linkDatas2[1][0] == 1 && linkDatas2[1][1] == j - 1 && linkDatas2[1][2] == i + 1)
									{	// Three lines intersect at a grid
										if (GetLinkCount(j, i + 1) < 1 && GetLinkCount(j - 1, i) > 0)
											indexH[k + gridDimensionX] = indexV[k] = 1;
										else if (GetLinkCount(j - 1, i) < 1 && GetLinkCount(j, i + 1) > 0)
											indexH[k - 1] = indexV[k - 1] = 1;

										if (placeMode == 3 && isNext && !valid)	
											valid = IsPuzzleSolved(j, i, tmpIndexH, tmpIndexV);
									}
								}
							}
							else if (linkDatas[0][0] == 0 && linkDatas[0][1] == j && linkDatas[0][2] == i - 1 &&
								linkDatas[1][0] == 3 && linkDatas[1][1] == j - 1 && linkDatas[1][2] == i)
							{
								if (j > 0 && i > 0 && GetLinkCount(j - 1, i - 1) == 1)
								{
									List<int[]> linkDatas2 = GetCandidateLink(j - 1, i - 1);
									if (linkDatas2.Count == 2 && linkDatas2[0][0] == 1 && linkDatas2[0][1] == j - 1 && linkDatas2[0][2] == i - 1 &&
										linkDatas2[1][0] == 2 && linkDatas2[1][1] == j - 1 && linkDatas2[1][2] == i - 1)
									{	// Three lines intersect at a grid
										if (GetLinkCount(j, i - 1) < 1 && GetLinkCount(j - 1, i) > 0)
											indexH[k - gridDimensionX - 2] = indexV[k - gridDimensionX - 1] = 1;
										else if (GetLinkCount(j - 1, i) < 1 && GetLinkCount(j, i - 1) > 0)
											indexH[k - 1] = indexV[k - gridDimensionX - 2] = 1;

										if (placeMode == 3 && isNext && !valid)	
											valid = IsPuzzleSolved(j, i, tmpIndexH, tmpIndexV);
									}
								}
							}
							else if (linkDatas[0][0] == 0 && linkDatas[0][1] == j && linkDatas[0][2] == i - 1 && 
								linkDatas[1][0] == 1 && linkDatas[1][1] == j && linkDatas[1][2] == i)
							{
								if (j < gridDimensionX - 1 && i > 0 && GetLinkCount(j + 1, i - 1) == 1)
								{
									List<int[]> linkDatas2 = GetCandidateLink(j + 1, i - 1);
									if (linkDatas2.Count == 2 && linkDatas2[0][0] == 2 && linkDatas2[0][1] == j + 1 && linkDatas2[0][2] == i - 1 && 
										linkDatas2[1][0] == 3 && linkDatas2[1][1] == j  && linkDatas2[1][2] == i - 1)
									{	// Three lines intersect at a grid
										if (GetLinkCount(j, i - 1) < 1 && GetLinkCount(j + 1, i) > 0)
											indexH[k - gridDimensionX - 1] = indexV[k - gridDimensionX - 1] = 1;
										else if (GetLinkCount(j + 1, i) < 1 && GetLinkCount(j, i - 1) > 0)
											indexH[k] = indexV[k - gridDimensionX] = 1;

										if (placeMode == 3 && isNext && !valid)	
											valid = IsPuzzleSolved(j, i, tmpIndexH, tmpIndexV);
									}
								}
							}
						}

						// The remaining rule is used only when none of the four cells around point
						// (j,i) has a clue.
						if (!currentData[j, i].Equals(string.Empty) || j > 0 && !currentData[j - 1, i].Equals(string.Empty) ||
							i > 0 && !currentData[j, i - 1].Equals(string.Empty) || i > 0 && j > 0 && !currentData[j - 1, i - 1].Equals(string.Empty)) 
							continue;

						// A candidate is kept when one of the two cells beyond its far end point,
						// those not touching (j,i), has a clue. E.g. for a right move the far
						// point is (j+1,i) and the cells checked are (j+1,i-1) and (j+1,i).
						for (int k2 = 0; k2 < linkDatas.Count; k2++) 
						{
							int col2;
							int row2;
							if (linkDatas[k2][0] == 0) 
							{
								col2 = linkDatas[k2][1];
								row2 = linkDatas[k2][2] - 1;
								if (row2 >= 0 && col2 < gridDimensionX && ((col2 >= 1 && !currentData[col2 - 1, row2].Equals(string.Empty)) || !currentData[col2, row2].Equals(string.Empty)))
									candidateGrid.Add(k2);
							}
							else if (linkDatas[k2][0] == 1) 
							{
								col2 = linkDatas[k2][1] + 1;
								row2 = linkDatas[k2][2];
								if (col2 < gridDimensionX && row2 < gridDimensionY && ((row2 >= 1 && !currentData[col2, row2 - 1].Equals(string.Empty)) || !currentData[col2, row2].Equals(string.Empty)))
									candidateGrid.Add(k2);
							}
							else if (linkDatas[k2][0] == 2) 
							{
								col2 = linkDatas[k2][1];
								row2 = linkDatas[k2][2] + 1;
								if (col2 < gridDimensionX && row2 < gridDimensionY && ((col2 >= 1 && !currentData[col2 - 1, row2].Equals(string.Empty)) || !currentData[col2, row2].Equals(string.Empty)))
									candidateGrid.Add(k2);
							}
							else 
							{
								col2 = linkDatas[k2][1] - 1;
								row2 = linkDatas[k2][2];
								if (col2 >= 0)
								{
									if (row2 < gridDimensionY && ((row2 >= 1 && !currentData[col2, row2 - 1].Equals(string.Empty)) || !currentData[col2, row2].Equals(string.Empty)))
										candidateGrid.Add(k2);
								}
							}
						}

						// Only a single qualifying candidate is drawn; with none or several
						// nothing changes. k is recomputed from the candidate's slot, so up and
						// down both write indexV[k] and left and right both write indexH[k].
						if (candidateGrid.Count == 1)
						{
							k = linkDatas[candidateGrid[0]][1] + linkDatas[candidateGrid[0]][2] * (gridDimensionX + 1);
							if (linkDatas[candidateGrid[0]][0] == 0)
								indexV[k] = 1;
							else if (linkDatas[candidateGrid[0]][0] == 1)
								indexH[k] = 1;
							else if (linkDatas[candidateGrid[0]][0] == 2)
								indexV[k] = 1;
							else if (linkDatas[candidateGrid[0]][0] == 3)
								indexH[k] = 1;

							if (placeMode == 3 && isNext && !valid)	
								valid = IsPuzzleSolved(linkDatas[candidateGrid[0]][1], linkDatas[candidateGrid[0]][2], tmpIndexH, tmpIndexV);
						}
						candidateGrid.Clear();
					}
					// quitProcess breaks both loops, but the SetcvData check after them still
					// runs.
					if (quitProcess)	
						break;
				}

				if (quitProcess)
					break;
			}

			if ((placeMode == 3 && isNext) && valid)	
				SetcvData(tmpIndexH, tmpIndexV);
		}

		/// <summary>
		/// Variant over every grid point, last row and column included, for points with one line
		/// and exactly two candidates. A straight pair on a border point is narrowed with
		/// IsOutsideBlock, and a right-and-down pair is settled by trial drawing checked with
		/// BreakRoute. Snapshot and SetcvData handling follow AddLinkLine.
		/// </summary>
		private void AddLinkLine2()	
		{
			bool valid = false;
			List<int> candidateGrid = new List<int>();
			List<int[]> linkDatas = new List<int[]>();
			int[] tmpIndexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
			int[] tmpIndexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];

			Array.Copy(indexH, tmpIndexH, indexH.Length);
			Array.Copy(indexV, tmpIndexV, indexV.Length);

			for (int i = 0; i < gridDimensionY + 1; i++)	
			{
				for (int j = 0; j < gridDimensionX + 1; j++)	
				{
					int k = j + i * (gridDimensionX + 1);
					if (GetLinkCount(j, i) == 1)	
					{	
						linkDatas = GetCandidateLink(j, i);
						if (linkDatas.Count == 2)	
						{
							// For a straight pair on the left or right border in rows 1 to
							// gridDimensionY - 2, IsOutsideBlock moves col and row. Ending on the
							// bottom border excludes the edge below the point; ending on the top
							// border excludes the edge above it.
							if (((linkDatas[0][0] == 0 && linkDatas[1][0] == 2)) || ((linkDatas[0][0] == 1 && linkDatas[1][0] == 3)))
							{
								if (i > 0 && i < gridDimensionY - 1)
								{
									int col = j;
									int row = i;
									if (j == 0 || j == gridDimensionX)
									{
										IsOutsideBlock(ref col, ref row);
										if (row == gridDimensionY)
											indexV[k] = 0;
										else if (row == 0)
											indexV[k - gridDimensionX - 1] = 0;
									}
								}
								// The same rule for a point on the top or bottom border in columns
								// 1 to gridDimensionX - 2, excluding the edge to its right or
								// left.
								if (j > 0 && j < gridDimensionX - 1)
								{
									int col = j;
									int row = i;
									if (i == 0 || i == gridDimensionY)
									{
										IsOutsideBlock(ref col, ref row);
										if (col == gridDimensionX)
											indexH[k] = 0;
										else if (col == 0)
											indexH[k - 1] = 0;
									}
								}
							}
							else if ((linkDatas[0][0] == 1 && linkDatas[1][0] == 2))
							{
								// isInside is refreshed and orgCol and orgRow set to this point
								// before any tracing.
								GetIsInside();
								orgCol = j;
								orgRow = i;
								indexV[k] = 1;
								routeData.Clear();
								if (!BreakRoute(j, i, MakeRoute.lkDown) && !BreakRoute(j, i, MakeRoute.lkLeft))
									continue;
								indexV[k] = -1;
								indexH[k] = 1;
								routeData.Clear();
								if (!BreakRoute(j, i, MakeRoute.lkUp) && !BreakRoute(j, i, MakeRoute.lkRight))
									continue;
								indexH[k] = -1;
							}

							// Reached for straight pairs, for other pairs, and for a
							// right-and-down pair where both trials failed.
							if (placeMode == 3 && isNext && !valid)	
								valid = IsPuzzleSolved(j, i, tmpIndexH, tmpIndexV);
						}

						if (quitProcess)
							break;
					}
				}
				if (quitProcess)	
					break;
			}

			if ((placeMode == 3 && isNext) && valid)	
				SetcvData(tmpIndexH, tmpIndexV);
		}
	}
}

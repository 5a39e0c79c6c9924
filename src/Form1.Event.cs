/*
 * Runs the deduction passes of a loop-drawing puzzle solver and turns their outcome into grid,
 * step-list and button state. indexH and indexV hold one entry per grid point, indexed x + y *
 * (gridDimensionX + 1), with 1 for a drawn segment, 0 for a segment known to be empty and -1 for
 * an undecided one. IterativelySolvePuzzle repeats SolvePuzzle until the count of decided entries
 * stops changing. RetrySolvePuzzle tries extensions at loose ends and undoes them when more than
 * one was possible, and IsAllSolved checks the hint counts and a single closed loop.
 * FollowSolvePuzzle then reconciles the user's marks with the stored answer in orgindexH/orgindexV
 * and prunes the step list cvData through ResetcvData. It also fills isInside through GetIsInside
 * and chooses which buttons are enabled, all through fields shared on the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LoopPuzzle
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Trial-and-error stage: at each point with exactly one link it draws each candidate
        /// continuation in turn, lets IterativelySolvePuzzle propagate it, and stops as soon as
        /// allSolved or quitProcess is set.
        /// </summary>
        private void RetrySolvePuzzle()
        {
            // Snapshot of the segment state taken before any trial, so a failed trial can be
            // rolled back by copying it back.
            int[] tempindexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            int[] tempindexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            Array.Copy(indexH, tempindexH, indexH.Length);
            Array.Copy(indexV, tempindexV, indexV.Length);
            // First cvData position that belongs to the current trial; trimming cvData back to
            // this count drops every record a rejected trial added.
            int recordCvDataCount = cvCount + 1;
            List<int[]> candidates;
            int index;

            for (int y = 0; y < gridDimensionY + 1; y++)
            {
                for (int x = 0; x < gridDimensionX + 1; x++)
                {
                    // Only loose ends are extended; points with zero or two links are left to the
                    // deduction passes.
                    if (GetLinkCount(x, y) == 1)
                    {
                        // Each candidate holds a direction code in [0] and, in [1] and [2], the
                        // coordinates used directly as the segment index, so index addresses the
                        // segment itself rather than the loose-end point.
                        candidates = GetCandidateLink(x, y);
                        for (int k = 0; k < candidates.Count; k++)
                        {
                            index = candidates[k][1] + candidates[k][2] * (gridDimensionX + 1);
                            // Direction codes 0 and 2 set a vertical segment, 1 and 3 a horizontal
                            // one; the y >= 0 guard here and the x >= 0 guard for code 3 keep
                            // index from going negative.
                            if (candidates[k][0] == 0 && candidates[k][2] >= 0)
                            {
                                // The candidate is skipped without being tried when it lies on the
                                // top row, the two cells it borders and the cells beside them
                                // carry no hint (or are off the grid), and its point is not itself
                                // a loose end.
                                if (candidates[k][2] == 0 && candidates[k][1] < gridDimensionX && tempData[candidates[k][1], candidates[k][2]].Equals(string.Empty) &&
                                    tempData[candidates[k][1], candidates[k][2] + 1].Equals(string.Empty) && GetLinkCount(candidates[k][1], candidates[k][2]) != 1 &&
                                    ((candidates[k][1] == 0 || (candidates[k][1] > 0 && tempData[candidates[k][1] - 1, candidates[k][2]].Equals(string.Empty))) && (candidates[k][1] == gridDimensionX - 1 || (candidates[k][1] < gridDimensionX - 1 && tempData[candidates[k][1] + 1, candidates[k][2]].Equals(string.Empty)))))
                                    continue;
                                indexV[index] = 1;
                            }
                            else if (candidates[k][0] == 1)
                            {
                                // Same skip test for the last column: the cell on each side of the
                                // candidate and the cells above and below carry no hint, and the
                                // point to its right is not a loose end.
                                if (candidates[k][1] == gridDimensionX - 1 && candidates[k][2] < gridDimensionY && tempData[candidates[k][1], candidates[k][2]].Equals(string.Empty) &&
                                    tempData[candidates[k][1] - 1, candidates[k][2]].Equals(string.Empty) && GetLinkCount(candidates[k][1] + 1, candidates[k][2]) != 1 &&
                                    ((candidates[k][2] == 0 || candidates[k][2] > 0 && tempData[candidates[k][1], candidates[k][2] - 1].Equals(string.Empty)) &&
                                    (candidates[k][2] == gridDimensionY - 1 || (candidates[k][2] < gridDimensionY - 1 && tempData[candidates[k][1], candidates[k][2] + 1].Equals(string.Empty)))))
                                    continue;
                                indexH[index] = 1;
                            }
                            else if (candidates[k][0] == 2)
                            {
                                // Same skip test for the bottom row, using the cells above and
                                // beside the candidate and the point below it.
                                if (candidates[k][2] == gridDimensionY - 1 && candidates[k][1] < gridDimensionX && tempData[candidates[k][1], candidates[k][2]].Equals(string.Empty) &&
                                    tempData[candidates[k][1], candidates[k][2] - 1].Equals(string.Empty) && GetLinkCount(candidates[k][1], candidates[k][2] + 1) != 1 &&
                                    (candidates[k][1] == 0 || (candidates[k][1] > 0 && tempData[candidates[k][1] - 1, candidates[k][2]].Equals(string.Empty))) && (candidates[k][1] == gridDimensionX - 1 || (candidates[k][1] < gridDimensionX - 1 && tempData[candidates[k][1] + 1, candidates[k][2]].Equals(string.Empty))))
                                    continue;
                                indexV[index] = 1;
                            }
                            else if (candidates[k][0] == 3 && candidates[k][1] >= 0)
                            {
                                // Same skip test for the left column, using the cells beside,
                                // above and below the candidate.
                                if (candidates[k][1] == 0 && candidates[k][2] < gridDimensionY && tempData[candidates[k][1], candidates[k][2]].Equals(string.Empty) && tempData[candidates[k][1] + 1, candidates[k][2]].Equals(string.Empty) &&
                                    GetLinkCount(candidates[k][1], candidates[k][2]) != 1 && (candidates[k][2] == 0 || candidates[k][2] > 0 && tempData[candidates[k][1], candidates[k][2] - 1].Equals(string.Empty)) &&
                                    (candidates[k][2] == gridDimensionY - 1 || (candidates[k][2] < gridDimensionY - 1 && tempData[candidates[k][1], candidates[k][2] + 1].Equals(string.Empty))))
                                    continue;
                                indexH[index] = 1;
                            }

                            // Try again with extra start point.
                            if (placeMode == 3 && isNext)
                            {
                                // In step mode the trial is checked by IsPuzzleSolved against the
                                // snapshot first; a failing trial moves on to the next candidate
                                // here. A passing one is recorded into cvData, after which the
                                // snapshot and the trial's record start are moved past it.
                                if (!IsPuzzleSolved(candidates[k][1], candidates[k][2], tempindexH, tempindexV))
                                    continue;
                                else
                                {
                                    SetcvData(tempindexH, tempindexV);
                                    Array.Copy(indexH, tempindexH, indexH.Length);
                                    Array.Copy(indexV, tempindexV, indexV.Length);
                                    recordCvDataCount = cvCount + 1;
                                }
                            }
                            // A true result only means no loose end remains, so IsAllSolved still
                            // has to confirm the hints and the single loop before allSolved is
                            // set.
                            if (IterativelySolvePuzzle())
                                allSolved = IsAllSolved();
                            if (allSolved || quitProcess)
                                break;
                            // A lone candidate is forced, so its result is kept by refreshing the
                            // snapshot. With several candidates the trial is undone. Example:
                            // cvCount 9 gives a record start of 10; a trial that adds records 10
                            // to 14 is trimmed by RemoveRange(10, 5), leaving cvCount at 9.
                            if (candidates.Count == 1)
                            {
                                Array.Copy(indexH, tempindexH, indexH.Length);
                                Array.Copy(indexV, tempindexV, indexV.Length);
                            }
                            else
                            {
                                Array.Copy(tempindexH, indexH, tempindexH.Length);
                                Array.Copy(tempindexV, indexV, tempindexV.Length);
                                if (placeMode == 3 && isNext)
                                {
                                    cvData.RemoveRange(recordCvDataCount, cvData.Count - recordCvDataCount);
                                    cvCount = cvData.Count - 1;
                                }
                            }
                        }
                        // The break above only leaves the candidate loop; this one and the one
                        // below carry it out of both point loops.
                        if (allSolved || quitProcess)
                            break;
                    }
                }
                if (allSolved || quitProcess)
                    break;
            }
        }

        /// <summary>
        /// Runs after a solve or a reset. In solve mode it brings the user's marks and the segment
        /// arrays into line, then advances or ends the step display and enables buttons according
        /// to the result. Outside solve mode it resets the board for fresh play.
        /// </summary>
        private void FollowSolvePuzzle()
        {
            int bEnable;
            int endIndex;
            int[] tempindexH;
            int[] tempindexV;
            int index;

            Cursor = Cursors.Arrow;
            // Tool-strip buttons 5, 6 and 7 are disabled and every other one is enabled, before
            // the cases below adjust button 5.
            for (int k = 0; k < toolStripButton.Length; k++)
            {
                if (k > 4 && k < 8)
                    toolStripButton[k].Enabled = false;
                else
                    toolStripButton[k].Enabled = true;
            }

            if (solveMode)
            {
                if (!isNext)
                {
                    // Outside step mode the textBlock flags follow the solved segments: a drawn
                    // segment clears the flag, a known-empty one sets it, and an undecided one
                    // leaves it as it was.
                    for (int y = 0; y < gridDimensionY + 1; y++)
                    {
                        for (int x = 0; x < gridDimensionX + 1; x++)
                        {
                            index = x + y * (gridDimensionX + 1);
                            if (indexH[index] == 1)
                            {
                                if (textBlockH[x, y])
                                    textBlockH[x, y] = false;
                            }
                            else if (indexH[index] == 0 && !textBlockH[x, y])
                                textBlockH[x, y] = true;
                            if (indexV[index] == 1)
                            {
                                if (textBlockV[x, y])
                                    textBlockV[x, y] = false;
                            }
                            else if (indexV[index] == 0 && !textBlockV[x, y])
                                textBlockV[x, y] = true;
                        }
                    }
                }

                SetCurrentCell();
                // bEnable is how many leading buttons get enabled at the end: 3 by default, 5 when
                // the puzzle turns out unsolvable, 6 while recorded steps remain to be shown.
                bEnable = 3;
                if (isNext && !quitProcess)
                {
                    // Snapshot of the state before the user's marks are merged in; it is handed to
                    // SetcvData once the loop has finished.
                    tempindexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
                    tempindexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
                    Array.Copy(indexH, tempindexH, indexH.Length);
                    Array.Copy(indexV, tempindexV, indexV.Length);
                    for (int y = 0; y < gridDimensionY + 1; y++)
                    {
                        for (int x = 0; x < gridDimensionX + 1; x++)
                        {
                            index = x + y * (gridDimensionX + 1);
                            if (indexH[index] == 1)                                  // Exception processing
                            {                                                       // for the unique rule of Non-"Draw each square(segment) lonesome"
                                // A segment in the stored answer that the user has not drawn gets
                                // -1 in the snapshot and loses its textBlock flag. A drawn segment
                                // the answer says is empty is reset to 0 and gets the flag; if the
                                // user drew it, its snapshot entry becomes -1.
                                if (orgindexH[index] == 1)
                                {
                                    if (!lineH[x, y])
                                        tempindexH[index] = -1;
                                    if (textBlockH[x, y])
                                        textBlockH[x, y] = false;
                                }
                                else if (orgindexH[index] == 0)
                                {
                                    indexH[index] = orgindexH[index];
                                    if (lineH[x, y])
                                        tempindexH[index] = -1;
                                    if (!textBlockH[x, y])
                                        textBlockH[x, y] = true;
                                }
                            }
                            // The entry is then rebuilt from the user's own marks only: a drawn
                            // line gives 1, a textBlock flag gives 0 and neither gives -1.
                            if (lineH[x, y])
                                indexH[index] = 1;
                            else if (textBlockH[x, y])
                                indexH[index] = 0;
                            else
                                indexH[index] = -1;

                            if (indexV[index] == 1)
                            {
                                if (orgindexV[index] == 1)
                                {
                                    if (!lineV[x, y])
                                        tempindexV[index] = -1;
                                    if (textBlockV[x, y])
                                        textBlockV[x, y] = false;
                                }
                                else if (orgindexV[index] == 0)
                                {
                                    indexV[index] = orgindexV[index];
                                    if (lineV[x, y])
                                        tempindexV[index] = -1;
                                    if (!textBlockV[x, y])
                                        textBlockV[x, y] = true;
                                }
                            }
                            if (lineV[x, y])
                                indexV[index] = 1;
                            else
                            {
                                if (textBlockV[x, y])
                                    indexV[index] = 0;
                                else
                                    indexV[index] = -1;
                            }

                            // A point with one link and exactly one free direction is extended
                            // that way. The codes map as the indexes show: 1 is the segment to the
                            // right, 2 the one below, 3 the one to the left (index - 1) and 0 the
                            // one above. Example: code 2 at point (3, 1) on a 5-wide grid sets
                            // indexV[3 + 1 * 6].
                            if (GetLinkCount(x, y) == 1)
                            {
                                List<int> linkedLine = GetLinkFreeLine(x, y);
                                if (linkedLine.Count == 1)
                                {
                                    if (linkedLine[0] == 1)
                                        indexH[index] = 1;
                                    if (linkedLine[0] == 2)
                                        indexV[index] = 1;
                                    if (linkedLine[0] == 3)
                                        indexH[index - 1] = 1;
                                    if (linkedLine[0] == 0)
                                        indexV[index - gridDimensionX - 1] = 1;
                                }
                            }
                            else if (GetLinkCount(x, y) == 2)
                            {                                           // Exception processing
                                                                        // for the unique rule of Non-"Draw each square(segment) lonesome"
                                if (x > 0 && indexH[index - 1] != 1)
                                    indexH[index - 1] = 0;
                                // A point with two links is complete, so every adjoining segment
                                // that is not drawn is set to 0; the x > 0 and y > 0 guards keep
                                // the left and upper indexes inside the arrays.
                                if (indexH[index] != 1)
                                    indexH[index] = 0;
                                if (y > 0 && indexV[index - gridDimensionX - 1] != 1)
                                    indexV[index - gridDimensionX - 1] = 0;
                                if (indexV[index] != 1)
                                    indexV[index] = 0;
                            }
                        }
                    }

                    // The merged state is recorded against the snapshot, and ResetcvData then
                    // drops records the stored answer does not support, along with duplicates.
                    SetcvData(tempindexH, tempindexV);
                    ResetcvData();
                }

                if (!allSolved)
                {
                    if (isNext)
                    {
                        SetStatusLabel(1, string.Empty);
                        if (!unSolved)
                        {
                            // The step display moves forward by at most ten records. Example:
                            // endCount 10 with 40 records gives 20; endCount 20 with 25 records
                            // gives 25.
                            endIndex = (endCount + 10) >= cvData.Count ? cvData.Count : (endCount + 10);
                            endCount = maxUndo = endIndex;
                            // Once every recorded step has been shown, MatchData compares the
                            // state with the stored answer. It overwrites indexH and indexV with
                            // that answer in either case, so a mismatch is recorded, pruned and
                            // rechecked with IsAllSolved.
                            if (endIndex == cvData.Count)
                            {
                                tempindexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
                                tempindexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
                                Array.Copy(indexH, tempindexH, indexH.Length);
                                Array.Copy(indexV, tempindexV, indexV.Length);
                                if (!MatchData())
                                {
                                    SetcvData(tempindexH, tempindexV);
                                    ResetcvData();
                                    GetIsInside();
                                    allSolved = IsAllSolved();
                                    if (!allSolved)
                                        unSolved = true;
                                }
                                else
                                    unSolved = true;
                            }
                            // More steps remain, so the sixth button is enabled as well.
                            if (endCount <= cvData.Count)
                                bEnable = 6;
                            DrawLinkLine1(endIndex);
                        }
                    }

                    // Outside step mode, or once step mode has found no solution, the timer stops
                    // and the puzzle is marked unsolvable.
                    if (!isNext || (isNext && unSolved))
                    {
                        EnableTimer(false);
                        unSolved = true;
                        bEnable = 5;
                    }
                }
                else
                {
                    SetStatusLabel(1, string.Empty);
                    GetIsInside();
                    if (!isNext)
                    {
                        // The finished solution becomes the stored answer, with undecided entries
                        // turned into 0 so orgindexH and orgindexV hold only 1 and 0.
                        Array.Copy(indexH, orgindexH, indexH.Length);
                        Array.Copy(indexV, orgindexV, indexV.Length);
                        for (int y = 0; y < gridDimensionY + 1; y++)
                        {
                            for (int x = 0; x < gridDimensionX + 1; x++)
                            {
                                index = x + y * (gridDimensionX + 1);
                                if (orgindexH[index] == -1)
                                    orgindexH[index] = 0;
                                if (orgindexV[index] == -1)
                                    orgindexV[index] = 0;
                            }
                        }

                        EnableTimer(false);
                        DrawLinkLine(Point.Empty, false);
                    }
                    else
                    {
                        // Step mode with a solved puzzle advances the display by the same
                        // ten-record window; the timer stops only when the last record has been
                        // reached.
                        endIndex = (endCount + 10) >= cvData.Count ? cvData.Count : (endCount + 10);
                        endCount = maxUndo = endIndex;
                        if (endCount < cvData.Count)
                            bEnable = 6;
                        else
                            EnableTimer(false);
                        DrawLinkLine1(endIndex);
                    }
                }

                // buttonEnabled gets every index below bEnable, except 3 when solveType is 1.
                // Index 5 is added outside step mode when the puzzle is solvable, and again if the
                // button is already enabled, so it can appear twice.
                buttonEnabled.Clear();
                for (int i = 0; i < button.Length; i++)
                {
                    if (i < bEnable)
                    {
                        if (solveType == 1 && i == 3)
                            continue;
                        buttonEnabled.Add(i);
                    }

                    if (!isNext && !unSolved && i == 5)
                        buttonEnabled.Add(i);
                }
                if (button[5].Enabled)
                    buttonEnabled.Add(5);
                EnableButtons();

                // The first overridable tool-strip button comes back on only for a solvable
                // puzzle.
                if (!unSolved)
                    toolStripButton[5].Enabled = true;

                // An unsolvable puzzle shows a status message that it cannot be solved and skips
                // the rest of the method.
                if (!allSolved && unSolved)
                {
                    SetStatusLabel(1, "解答不能！(パズル出題が不適切です)");
                    return;
                }
            }
            else
            {
                // Leaving solve mode resets the timer count and starts a fresh play session.
                SetStatusLabel(1, string.Empty);
                timeCount = 0;
                // The hint grids are restored from orgData unless the puzzle is marked easy or was
                // fully solved.
                if (!easyPuzzle && !allSolved)
                {
                    Array.Copy(orgData, currentData, orgData.Length);
                    Array.Copy(orgData, tempData, orgData.Length);
                }
                // The solver's result must be copied into the stored answer before the loop below
                // sets every entry of indexH and indexV to -1.
                Array.Copy(indexH, orgindexH, indexH.Length);
                Array.Copy(indexV, orgindexV, indexV.Length);
                lineCount = 0;

                // For each point this clears the user's marks, turns undecided answer entries into
                // 0 and counts drawn answer segments. Example: an answer with 12 entries equal to
                // 1 across both arrays gives lineCount 12.
                for (int y = 0; y < gridDimensionY + 1; y++)
                {
                    for (int x = 0; x < gridDimensionX + 1; x++)
                    {
                        index = x + y * (gridDimensionX + 1);
                        indexH[index] = indexV[index] = -1;
                        if (orgindexH[index] == -1)
                            orgindexH[index] = 0;
                        if (orgindexV[index] == -1)
                            orgindexV[index] = 0;
                        if (orgindexH[index] == 1)
                            lineCount++;
                        if (orgindexV[index] == 1)
                            lineCount++;

                        lineH[x, y] = lineV[x, y] = textBlockH[x, y] = textBlockV[x, y] = false;
                        if (x < gridDimensionX && y < gridDimensionY)
                            isInside[x, y] = false;
                    }
                }
                // The step list and every undo, redo and step counter start again from zero for
                // the new session.
                cvData.Clear();
                cvMode = undoCount = maxUndo = redoCount = cvCount = endCount = 0;


                SetCurrentCell();
                SelectTextBox(currentIndex, true);

                // Enable the buttons.
                buttonEnabled.Clear();
                // Buttons 0 to 4 are enabled, except 3 when solveType is 1.
                for (int i = 0; i < button.Length; i++)
                {
                    if (i < 5)
                    {
                        if (solveType == 1 && i == 3)
                            continue;
                        buttonEnabled.Add(i);
                    }
                }
                EnableButtons();
                allSolved = false;
            }
        }
        /// <summary>
        /// Returns true only when both segment arrays already equal the stored answer. It also
        /// overwrites each differing entry with the answer's value, so after the call the arrays
        /// always match the answer.
        /// </summary>
        private bool MatchData()
        {
            bool res = true;
            int index;

            for (int y = 0; y < gridDimensionY + 1; y++)
            {
                for (int x = 0; x < gridDimensionX + 1; x++)
                {
                    index = x + y * (gridDimensionX + 1);
                    if (indexH[index] != orgindexH[index])
                    {
                        indexH[index] = orgindexH[index];
                        res = false;
                    }
                    if (indexV[index] != orgindexV[index])
                    {
                        indexV[index] = orgindexV[index];
                        res = false;
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Prunes the step list cvData, whose entries hold x in [0], y in [1] and a kind code in
        /// [2], then sets cvCount to the last remaining position.
        /// </summary>
        private void ResetcvData()
        {
            List<int> itemsToDelete = new List<int>();

            for (int k = 0; k < cvData.Count; k++)
            {
                // Records of kind 5 or 7 are always dropped.
                if (cvData[k][2] == 5 || cvData[k][2] == 7)
                    itemsToDelete.Add(k);
                // A kind 1 record of a horizontal segment the stored answer does not draw is
                // undone: the segment returns to the answer's value, its line mark is cleared and
                // the record is dropped. Kind 3 does the same for vertical segments.
                if (cvData[k][2] == 1)
                {
                    int index = cvData[k][0] + cvData[k][1] * (gridDimensionX + 1);
                    if (orgindexH[index] != 1)
                    {
                        indexH[index] = orgindexH[index];
                        lineH[cvData[k][0], cvData[k][1]] = false;
                        itemsToDelete.Add(k);
                        continue;
                    }
                }
                if (cvData[k][2] == 3)
                {
                    int index = cvData[k][0] + cvData[k][1] * (gridDimensionX + 1);
                    if (orgindexV[index] != 1)
                    {
                        indexV[index] = orgindexV[index];
                        lineV[cvData[k][0], cvData[k][1]] = false;
                        itemsToDelete.Add(k);
                        continue;
                    }
                }
            }
            // Sorting and removing from the highest position down keeps the positions still to be
            // removed valid.
            itemsToDelete.Sort();
            for (int k = itemsToDelete.Count - 1; k >= 0; k--)
                cvData.RemoveAt(itemsToDelete[k]);

            itemsToDelete.Clear();
            // Later records with the same x, y and kind as an earlier one are dropped, so the
            // first occurrence survives; the IndexOf check keeps each position in the removal list
            // once.
            for (int k = 0; k < cvData.Count; k++)
            {
                for (int h = cvData.Count - 1; h > k; h--)
                {
                    if (cvData[k][0] == cvData[h][0] && cvData[k][1] == cvData[h][1] && cvData[k][2] == cvData[h][2] && itemsToDelete.IndexOf(h) == -1)
                        itemsToDelete.Add(h);
                }
            }
            // Positions are added in falling order for each k but mixed across k, so they are
            // sorted again before removal from the end.
            itemsToDelete.Sort();
            for (int k = itemsToDelete.Count - 1; k >= 0; k--)
                cvData.RemoveAt(itemsToDelete[k]);
            // An empty list leaves cvCount at -1.
            cvCount = cvData.Count - 1;
        }
        /// <summary>
        /// Marks each cell inside or outside the loop by scanning rows top to bottom and cells left
        /// to right. Each cell copies a neighbour already visited, flipping it across a drawn edge
        /// and keeping it across a known-empty one, while a drawn edge on the grid border marks the
        /// cell inside.
        /// </summary>
        private void GetIsInside()
        {
            int index;

            for (int y = 0; y < gridDimensionY; y++)
            {
                for (int x = 0; x < gridDimensionX; x++)
                {
                    // Each cell starts outside, so a cell whose deciding edges are all undecided
                    // stays outside.
                    isInside[x, y] = false;
                    // With this index the cell's top edge is indexH[index], its left edge
                    // indexV[index], its right edge indexV[index + 1] and its bottom edge
                    // indexH[index + gridDimensionX + 1].
                    index = x + y * (gridDimensionX + 1);
                    // Top row. A grid one cell wide takes the x == 0 branch and never reaches the
                    // last-column branch.
                    if (y == 0)
                    {
                        if (x == 0)
                        {
                            // A drawn left border edge marks the cell inside.
                            if (indexV[index] == 1)
                                isInside[x, y] = true;
                        }
                        else if (x < gridDimensionX - 1)
                        {
                            // Example: if cell (0, 0) is inside and the edge between it and (1, 0)
                            // is drawn, (1, 0) flips to outside; an empty edge keeps it inside.
                            if (indexV[index] == 1)
                                isInside[x, y] = !isInside[x - 1, y];
                            else if (indexV[index] == 0)
                                isInside[x, y] = isInside[x - 1, y];
                        }
                        else if (x == gridDimensionX - 1)
                        {
                            if (indexV[index + 1] == 1)
                                isInside[x, y] = true;
                            else if (indexV[index + 1] == 0)
                                isInside[x, y] = false;
                        }

                        // The top border edge is checked last and overrides the horizontal result:
                        // drawn means inside, empty means outside.
                        if (indexH[index] == 1)
                            isInside[x, y] = true;
                        else if (indexH[index] == 0)
                            isInside[x, y] = false;
                    }
                    else if (y < gridDimensionY - 1)
                    {
                        // Middle rows, left column: the left border edge decides when it is known;
                        // otherwise the top edge flips or copies the cell above.
                        if (x == 0)
                        {
                            if (indexV[index] == 1)
                                isInside[x, y] = true;
                            else if (indexV[index] == 0)
                                isInside[x, y] = false;
                            else if (indexH[index] == 1)
                                isInside[x, y] = !isInside[x, y - 1];
                            else if (indexH[index] == 0)
                                isInside[x, y] = isInside[x, y - 1];
                        }
                        else if (x < gridDimensionX - 1)
                        {
                            // With both top and left edges drawn, the cell flips only when its
                            // left and upper neighbours agree; when they disagree it stays
                            // outside.
                            if (indexH[index] == 1 && indexV[index] == 1)
                            {
                                if (isInside[x - 1, y] == isInside[x, y - 1])
                                    isInside[x, y] = !isInside[x - 1, y];
                            }
                            else if (indexH[index] == 1 || indexV[index] == 1)
                            {
                                // With one drawn edge the cell flips from the neighbour across
                                // that edge.
                                if (indexV[index] == 1)
                                    isInside[x, y] = !isInside[x - 1, y];
                                if (indexH[index] == 1)
                                    isInside[x, y] = !isInside[x, y - 1];
                            }
                            else if (isInside[x - 1, y] == isInside[x, y - 1])
                                isInside[x, y] = isInside[x - 1, y];
                            else
                            {
                                // Neighbours that disagree with no drawn edge between them are
                                // settled by a known-empty edge; the top edge is checked last, so
                                // it wins when both are empty.
                                if (indexV[index] == 0)
                                    isInside[x, y] = isInside[x - 1, y];
                                if (indexH[index] == 0)
                                    isInside[x, y] = isInside[x, y - 1];
                            }
                        }
                        else if (x == gridDimensionX - 1)
                        {
                            // Last column: a known right border edge decides directly; otherwise
                            // the left edge and then the top edge are applied, so the top edge
                            // wins.
                            if (indexV[index + 1] == 1)
                                isInside[x, y] = true;
                            else if (indexV[index + 1] == 0)
                                isInside[x, y] = false;
                            else
                            {
                                if (indexV[index] == 1)
                                    isInside[x, y] = !isInside[x - 1, y];
                                else if (indexV[index] == 0)
                                    isInside[x, y] = isInside[x - 1, y];

                                if (indexH[index] == 1)
                                    isInside[x, y] = !isInside[x, y - 1];
                                else if (indexH[index] == 0)
                                    isInside[x, y] = isInside[x, y - 1];
                            }
                        }
                    }
                    else if (y == gridDimensionY - 1)
                    {
                        // Bottom row, handled like the top row but with the bottom border edge.
                        if (x == 0)
                        {
                            if (indexV[index] == 1)
                                isInside[x, y] = true;
                        }
                        else if (x < gridDimensionX - 1)
                        {
                            if (indexV[index] == 1)
                                isInside[x, y] = !isInside[x - 1, y];
                            else if (indexV[index] == 0)
                                isInside[x, y] = isInside[x - 1, y];

                            // For middle cells of the bottom row the bottom border edge, when
                            // known, overrides the horizontal result.
                            if (indexH[index + gridDimensionX + 1] == 1)
                                isInside[x, y] = true;
                            else if (indexH[index + gridDimensionX + 1] == 0)
                                isInside[x, y] = false;
                        }
                        else if (x == gridDimensionX - 1)
                        {
                            if (indexV[index + 1] == 1)
                                isInside[x, y] = true;
                            else if (indexV[index + 1] == 0)
                                isInside[x, y] = false;
                            else
                            {
                                if (indexV[index] == 1)
                                    isInside[x, y] = !isInside[x - 1, y];
                                else if (indexV[index] == 0)
                                    isInside[x, y] = isInside[x - 1, y];

                                if (indexH[index] == 1)
                                    isInside[x, y] = !isInside[x, y - 1];
                                else if (indexH[index] == 0)
                                    isInside[x, y] = isInside[x, y - 1];
                            }
                        }
                        // After every other rule, a drawn bottom border edge marks each bottom-row
                        // cell inside.
                        if (indexH[index + gridDimensionX + 1] == 1)
                            isInside[x, y] = true;
                    }
                }
            }
        }
        /// <summary>
        /// Repeats SolvePuzzle until a pass no longer changes the number of decided segments, or
        /// quitProcess is set. It then returns true if no drawn segment ends at a loose end, which
        /// does not by itself prove the hints or a single loop.
        /// </summary>
        private bool IterativelySolvePuzzle()
        {
            bool res = false;
            int lUnit1, lUnit2;
            int[] tempindexH, tempindexV;
            bool looseEnd;

            // The decided-segment count is the progress measure; an unchanged count after a pass
            // ends the loop.
            lUnit1 = GetLoopUnit();

            tempindexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            tempindexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            Array.Copy(indexH, tempindexH, indexH.Length);
            Array.Copy(indexV, tempindexV, indexV.Length);

            while (true)
            {
                if (quitProcess)
                    break;
                SolvePuzzle();
                lUnit2 = GetLoopUnit();
                // In step mode each pass is recorded against the state before it, and the snapshot
                // moves on so the next pass records only its own changes.
                if (isNext)
                {
                    SetcvData(tempindexH, tempindexV);
                    Array.Copy(indexH, tempindexH, indexH.Length);
                    Array.Copy(indexV, tempindexV, indexV.Length);
                }

                if (lUnit2 == lUnit1)
                    break;

                lUnit1 = lUnit2;
            }

            // allSolved is cleared first, so it ends true only outside step mode and only when no
            // loose end is found.
            allSolved = false;
            looseEnd = true;

            for (int y = 0; y < gridDimensionY + 1; y++)
            {
                for (int x = 0; x < gridDimensionX + 1; x++)
                {
                    // looseEnd is reset for every point, so only a loop end found at this
                    // point breaks out. With a grid of zero points looseEnd stays true.
                    looseEnd = false;
                    int index = x + y * (gridDimensionX + 1);
                    // Only points that have a drawn segment going right or down are checked, each
                    // at its own end and at the far end of that segment.
                    if (indexH[index] == 1 || indexV[index] == 1)
                    {
                        if (GetLinkCount(x, y) == 1)
                        {
                            looseEnd = true;
                            // This break only leaves the inner loop; the check after it leaves the
                            // outer one.
                            break;
                        }
                        if (x < gridDimensionX && indexH[index] == 1 && GetLinkCount(x + 1, y) == 1)
                        {
                            looseEnd = true;
                            break;
                        }
                        if (y < gridDimensionY && indexV[index] == 1 && GetLinkCount(x, y + 1) == 1)
                        {
                            looseEnd = true;
                            break;
                        }
                    }
                }
                if (looseEnd)
                    break;
            }
            // In step mode allSolved is left false even on success, and RetrySolvePuzzle decides
            // through IsAllSolved.
            if (!looseEnd)
            {
                res = true;
                if (!isNext)
                    allSolved = true;               // Hint processing completed.
            }
            return res;
        }
        /// <summary>
        /// Returns true when every hint cell's count from GetLoopCount equals its number, stopping
        /// at the first mismatch; a grid with no hints gives true.
        /// </summary>
        private bool IsAllHintInvolved()
        {
            bool res = true;
            for (int y = 0; y < gridDimensionY + 1; y++)
            {
                for (int x = 0; x < gridDimensionX + 1; x++)
                {
                    // The loops also cover the extra point row and column, so this test limits the
                    // check to real cells with a hint; int.Parse throws if a hint is not a number.
                    if (y < gridDimensionY && x < gridDimensionX && !tempData[x, y].Equals(string.Empty))
                    {
                        if (GetLoopCount(x, y) != int.Parse(tempData[x, y]))
                        {
                            res = false;
                            break;
                        }
                    }
                }
                if (!res)
                    break;
            }
            return res;
        }
        /// <summary>
        /// Check if the terminal end of the link is connected and all points are multiples of two.
        /// </summary>
        /// <returns></returns>
        private bool IsAllSolved()
        {
            // allSolved is cleared first, so returning early on a hint mismatch leaves it false.
            allSolved = false;
            if (!IsAllHintInvolved())
                return allSolved;

            bool result = false;
            for (int y = 0; y < gridDimensionY + 1; y++)
            {
                for (int x = 0; x < gridDimensionX + 1; x++)
                {
                    if (GetLinkCount(x, y) == 2)
                    {
                        // If the condition of 1-loop is satisfied, it is judged that it is connected.
                        int x0 = x, y0 = y;
                        // LoopCount takes its coordinates by ref, so copies keep the loop
                        // variables from being moved. Every two-link point is tried until one
                        // gives a count equal to TotalLoopCount.
                        if (LoopCount(1, ref x0, ref y0) == TotalLoopCount())
                        {
                            result = true;
                            break;
                        }
                    }
                }
                if (result)
                    break;
            }

            if (result)
            {
                // The connected loop also needs every point to have zero or two links; any point
                // with one or more than two fails the check.
                for (int y = 0; y < gridDimensionY + 1; y++)
                {
                    for (int x = 0; x < gridDimensionX + 1; x++)
                    {
                        int lCount = GetLinkCount(x, y);

                        //Check if it is not a terminal or a branch.
                        if (lCount == 1 || lCount > 2)
                        {
                            result = false;
                            break;
                        }
                    }
                    if (!result)
                        break;
                }
            }
            allSolved = result;
            return result;
        }
        /// <summary>
        /// Counts the entries of indexH and indexV that are not -1, including the spare entries
        /// past the last column and row. Example: a 3 by 3 cell grid has 16 entries per array, so
        /// the count ranges from 0 to 32.
        /// </summary>
        private int GetLoopUnit()
        {
            int retVal = 0;
            int index;
            for (int i = 0; i < gridDimensionY + 1; i++)
            {
                for (int j = 0; j < gridDimensionX + 1; j++)
                {
                    index = j + i * (gridDimensionX + 1);
                    if (indexH[index] != -1)
                        retVal++;
                    if (indexV[index] != -1)
                        retVal++;
                }
            }
            return retVal;
        }
    }
}

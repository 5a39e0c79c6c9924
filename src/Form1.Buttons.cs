/*
 * Runs the form's puzzle buttons: hand entry of clues, building a puzzle from a shaded pattern,
 * stepping through or re-running verification, and the staged solver that does the work. Buttons 1
 * and 2 toggle on their caption: the first click enters an edit mode (placeMode 1 or 2) and moves
 * the cell text boxes onto the canvas, and the second click moves them back and snapshots the
 * board into the org* arrays. It then starts a worker thread (SolveAllAtOnce or SetHintCell). The
 * handlers and that thread share currentData, orgData, tempData, indexH, indexV, isInside, cvData
 * and the mode flags, and SolveAllAtOnce hands control back to the UI thread through
 * followSolvePuzzleDelegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace LoopPuzzle
{
	// Loopパズル
	public partial class Form1 : Form
	{
		// パズル入力
		private void button1_Click(object sender, EventArgs e)
		{
			// A solver thread that is still running owns the shared board arrays, so the click is
			// ignored rather than starting a second one.
			if ((currentThread != null) && currentThread.IsAlive) {
				return;
			}
			int i, j;
			DialogResult dr;
			// The caption selects the phase: while it carries the input label, the click starts
			// hand entry; otherwise the caption was switched to the finish label and this click
			// ends entry.
			if (button[1].Text.Contains("入力出題")) {
				bool isExists = false;
				for (i = 0; i < gridDimensionY; i++) {
					for (j = 0; j < gridDimensionX; j++) {
						if (!currentData[j, i].Equals(string.Empty)) {
							isExists = true;
							break;
						}
					}
					if (isExists) {
						break;
					}
				}
				// Yes reloads the saved original puzzle (HandMakePuzzle(1)), No starts blank
				// (HandMakePuzzle(0)), and Cancel changes nothing.
				if (isExists) {
					dr = CustomMessageBox.Show(this, "現在のパズルを利用しますか？", "入力出題", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (dr.Equals(DialogResult.Yes)) {
						HandMakePuzzle(1);
					} else if (dr.Equals(DialogResult.No)) {
						HandMakePuzzle(0);
					}
				} else {
					HandMakePuzzle(0);
				}
			} else {
				SetStatusLabel(1, "");
				button[1].Text = "入力出題(&M)";
				// Each box goes from the canvas back onto the form, positioned from neighbours
				// already placed, so index order matters: row 0 sits at top0 + 15, and later rows
				// sit 4 px below the box above. Column 0 is centred, for example formWidth 600,
				// cellSize 40 and 10 columns give (600 - 400) * 0.5 + 5 = 105; later columns sit 4
				// px right of the box to the left.
				for (int k = 0; k < textBox.Length; k++) {
					canvas.Controls.Remove(textBox[k]);
					int colMod = k % gridDimensionX;
					double top;
					if ((k / gridDimensionX).Equals(0)) {
						top = top0 + 15;
					} else {
						top = textBox[k - gridDimensionX].Bottom + 4;
					}
					double left;
					if (colMod.Equals(0)) {
						left = (formWidth - cellSize * gridDimensionX) * 0.5 + 5;
					} else {
						left = textBox[k - 1].Right + 4;
					}
					textBox[k].Location = new Point((int)left, (int)top);
					Controls.Add(textBox[k]);
				}
				// The board is redrawn into a fresh bitmap, and the previous canvas image is
				// disposed before the new one replaces it.
				Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height);
				gr = Graphics.FromImage(bitmap);
				gr.Clear(Color.White);
				DrawCanvas(gr, PointF.Empty);
				gr.Dispose();
				canvas.Image?.Dispose();
				canvas.Image = bitmap;
				int count = 0;
				for (i = 0; i < gridDimensionY; i++) {
					for (j = 0; j < gridDimensionX; j++) {
						if (!currentData[j, i].Equals(string.Empty)) {
							count++;
						}
					}
				}
				// With no clues entered, the form returns to idle: placeMode -1, only buttons 0 to
				// 2 and tool strip items 0, 1 and 8 usable.
				if (count.Equals(0)) {
					placeMode = -1;
					buttonEnabled.Clear();
					for (int k = 0; k < button.Length; k++) {
						if (k < 3) {
							buttonEnabled.Add(k);
						}
					}
					EnableButtons();
					toolStripButton[0].Enabled = true;
					toolStripButton[1].Enabled = true;
					toolStripButton[8].Enabled = true;
					SetCurrentCell();
					return;
				}
				allSolved = false;
				placeMode = 3;
				// orgData keeps the entered puzzle for later reloads and for SolveAllAtOnce's
				// random retries, and tempData is the copy button4_Click restarts from.
				Array.Copy(currentData, orgData, currentData.Length);
				Array.Copy(currentData, tempData, currentData.Length);
				isNext = orgIsNext = tryOver = false;
				solveMode = quitProcess = false;
				buttonEnabled.Clear();
				EnableButtons();
				// While the thread runs, tool strip item 7 is the only control left enabled.
				for (int k = 0; k < toolStripButton.Length; k++) {
					if (k.Equals(7)) {
						toolStripButton[k].Enabled = true;
					} else {
						toolStripButton[k].Enabled = false;
					}
				}
				SetCurrentCell();
				SetStatusLabel(1, "パズル検証中...");
				EnableTimer(true);
				Cursor = Cursors.WaitCursor;
				currentThread = new Thread(SolveAllAtOnce);
				currentThread.Start();
			}
		}

		/// <summary>
		/// flags 1 restores the saved original clues into the working arrays first; flags 0 keeps
		/// currentData as it is. ResetNumberTable gets the same flag.
		/// </summary>
		private void HandMakePuzzle(int flags)
		{
			if (flags.Equals(1))
			{
				Array.Copy(orgData, currentData, orgData.Length);
				Array.Copy(orgData, tempData, orgData.Length);
			}
			placeMode = 1;
			// ChangeFormSize(1) runs only when the boxes are not already on the canvas, so layout
			// is not redone on repeated entry.
			if (!canvas.Controls.Contains(textBox[0]))
			{
				ChangeFormSize(1);
			}
			ClearTableModification();
			ResetNumberTable(flags);
			button[1].Text = "出題完了(&M)";
			cvData.Clear();
			// Entering edit mode discards the recorded solution steps and the undo/redo position.
			cvMode = undoCount = maxUndo = redoCount = cvCount = endCount = 0;
			EnableTimer(false);
			buttonEnabled.Clear();
			// Buttons 1 and 6 upward stay enabled; tool strip items 0, 1 and 5 to 8 are disabled,
			// the rest enabled.
			for (int i = 0; i < button.Length; i++) {
				if (i.Equals(1) || i >= 6) {
					buttonEnabled.Add(i);
				}
			}
			EnableButtons();
			for (int i = 0; i < toolStripButton.Length; i++) {
				if (i < 2 || (i > 4 && i < 9)) {
					toolStripButton[i].Enabled = false;
				} else {
					toolStripButton[i].Enabled = true;
				}
			}
			SetStatusLabel(1, "出題が完了したら「出題完了」ボタンをクリックして下さい。");
			SetStatusLabel(2, "");
		}

		// パターン生成
		private void button2_Click(object sender, EventArgs e)
		{ 
			if ((currentThread != null) && currentThread.IsAlive) {
				return;
			}
			int i, j;
			Color color;
			DialogResult dr;
			if (button[2].Text.Contains("パターン出題"))
			{
				// Edge tables are reset to the last saved pattern before deciding whether a
				// pattern exists.
				Array.Copy(orgindexH, indexH, indexH.Length);
				Array.Copy(orgindexV, indexV, indexV.Length);
				// A cell counts as content if its box is highlighted or it holds a clue.
				bool isEmpty = true;
				for (i = 0; i < gridDimensionY; i++)
				{
					for (j = 0; j < gridDimensionX; j++)
					{
						color = textBox[j + i * gridDimensionX].BackColor;
						if (color.Equals(highlightColor) || !currentData[j, i].Equals(string.Empty))
						{
							isEmpty = false;
							break;
						}
					}
				}
				// GetIsInside refreshes isInside before the prompt; Yes keeps the current pattern
				// (MakePatternedPuzzle(0)), No clears it (1), Cancel does nothing.
				if (!isEmpty || IsAllSolved())
				{
					GetIsInside();
					dr = CustomMessageBox.Show(this, "現在のパズルパターンを利用しますか？", "パターン出題", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (dr.Equals(DialogResult.Yes))
					{
						MakePatternedPuzzle(0);
					}
					else if (dr.Equals(DialogResult.No))
					{
						MakePatternedPuzzle(1);
					}
				}
				else
				{
					MakePatternedPuzzle(1);
				}
			}
			else
			{
				SetStatusLabel(1, "");
				button[2].Text = "パターン出題(&P)";
				bool isEmpty = true;
				// The scan covers the (gridDimensionX + 1) x (gridDimensionY + 1) grid points,
				// with index = j + i * (gridDimensionX + 1); cell work runs only where (j, i) is
				// also a cell.
				for (i = 0; i < gridDimensionY + 1; i++)
				{
					for (j = 0; j < gridDimensionX + 1; j++)
					{
						int index = j + i * (gridDimensionX + 1);
						if (i < gridDimensionY && j < gridDimensionX)
						{
							if (isEmpty && isInside[j, i])
							{
								isEmpty = false;
							}
							int cell = j + i * gridDimensionX;
							// Boxes still on the canvas are moved back to the form with the same
							// layout as in button1_Click, emptied, and highlighted if their cell
							// is inside.
							if (canvas.Controls.Contains(textBox[cell]))
							{
								canvas.Controls.Remove(textBox[cell]);
								double top;
								if (i.Equals(0))
								{
									top = top0 + 15;
								}
								else
								{
									top = textBox[cell - gridDimensionX].Bottom + 4;
								}
								double left;
								if (j.Equals(0))
								{
									left = (formWidth - cellSize * gridDimensionX) * 0.5 + 5;
								}
								else
								{
									left = textBox[cell - 1].Right + 4;
								}
								textBox[cell].Text = string.Empty;
								if (isInside[j, i])
								{
									textBox[cell].BackColor = highlightColor;
								}
								textBox[cell].Location = new Point((int)left, (int)top);
								Controls.Add(textBox[cell]);
							}
						}
						// At an interior point, indexH is the edge on top of cell (j, i) and
						// indexV its left edge; each is 1 exactly when the cell and its upper or
						// left neighbour differ in isInside. For example, inside with an outside
						// cell above gives indexH 1, and both inside gives 0.
						if (i > 0 && i < gridDimensionY && j > 0 && j < gridDimensionX)
						{
							if (isInside[j, i])
							{
								indexH[index] = !isInside[j, i - 1] ? 1 : 0;
								indexV[index] = !isInside[j - 1, i] ? 1 : 0;
							}
							else
							{
								indexH[index] = isInside[j, i - 1] ? 1 : 0;
								indexV[index] = isInside[j - 1, i] ? 1 : 0;
							}
						}
						else if (i.Equals(0))
						{
							// On the top row, the area beyond the board counts as outside, so the
							// top edge is 1 when the cell is inside; the left edge follows the
							// same difference rule, and column 0 compares with the outside.
							if (j < gridDimensionX)
							{
								indexH[index] = isInside[j, i] ? 1 : 0;
								if (j.Equals(0))
								{
									indexV[index] = isInside[j, i] ? 1 : 0;
								}
								else if (isInside[j, i])
								{
									indexV[index] = !isInside[j - 1, i] ? 1 : 0;
								}
								else
								{
									indexV[index] = isInside[j - 1, i] ? 1 : 0;
								}
							}
							else if (j.Equals(gridDimensionX))
							{
								// The right-most point has no horizontal edge to its right, so
								// indexH is 0 and only the vertical edge down the board's right
								// side is set.
								indexH[index] = 0;
								indexV[index] = isInside[j - 1, i] ? 1 : 0;
							}
						}
						else if (i.Equals(gridDimensionY))
						{
							// The bottom row of points holds the edges under the last cell row,
							// set when that cell is inside; nothing lies below, so indexV is 0.
							if (j < gridDimensionX)
							{
								indexH[index] = isInside[j, i - 1] ? 1 : 0;
							}
							else if (j.Equals(gridDimensionX))
							{
								indexH[index] = 0;
							}
							indexV[index] = 0;
						}
						else if (j.Equals(0))
						{
							// In column 0, the left border edge is 1 whenever the cell is inside,
							// because the outside is on its left.
							if (isInside[j, i])
							{
								indexH[index] = !isInside[j, i - 1] ? 1 : 0;
								indexV[index] = 1;
							}
							else
							{
								indexH[index] = isInside[j, i - 1] ? 1 : 0;
								indexV[index] = 0;
							}
						}
						else if (j.Equals(gridDimensionX))
						{
							indexH[index] = 0;
							indexV[index] = isInside[j - 1, i] ? 1 : 0;
						}
					}
					ClearTableModification();
				}
				// isEmpty stays true only when no cell is inside, and then the form returns to
				// idle as in button1_Click.
				if (isEmpty)
				{
					placeMode = -1;
					buttonEnabled.Clear();
					for (int k = 0; k < button.Length; k++)
					{
						if (k < 3)
						{
							buttonEnabled.Add(k);
						}
					}
					EnableButtons();
					toolStripButton[0].Enabled = true;
					toolStripButton[1].Enabled = true;
					toolStripButton[8].Enabled = true;
					SetCurrentCell();
				}
				else
				{
					// The derived edges and inside map become the saved pattern before SetHintCell
					// starts on the worker thread with a new Random.
					Array.Copy(indexH, orgindexH, indexH.Length);
					Array.Copy(indexV, orgindexV, indexV.Length);
					Array.Copy(isInside, orgInside, isInside.Length);
					isNext = orgIsNext = unSolved = false;
					rand = new Random();
					SetCurrentCell();
					buttonEnabled.Clear();
					EnableButtons();
					for (int k = 0; k < toolStripButton.Length; k++)
					{
						if (k.Equals(7))
						{
							toolStripButton[k].Enabled = true;
						}
						else
						{
							toolStripButton[k].Enabled = false;
						}
					}
					EnableTimer(true);
					Cursor = Cursors.WaitCursor;
					quitProcess = false;
					currentThread = new Thread(SetHintCell);
					currentThread.Start();
				}
			}
		}

		// パターン生成
		private void MakePatternedPuzzle(int flags)
		{
			// placeMode 2 marks pattern editing. flags 0 keeps the pattern, recomputing isInside,
			// clearing clue text and highlighting inside cells. Otherwise every box gets
			// backColor.
			placeMode = 2;
			if (!canvas.Controls.Contains(textBox[0]))
			{
				ChangeFormSize(1);
			}
			ClearTableModification();
			if (flags.Equals(0))
			{
				GetIsInside();
				for (int i = 0; i < gridDimensionY; i++)
				{
					for (int j = 0; j < gridDimensionX; j++)
					{
						textBox[j + i * gridDimensionX].Text = string.Empty;
						if (isInside[j, i])
						{
							textBox[j + i * gridDimensionX].BackColor = highlightColor;
						}
					}
				}
				ResetNumberTable(2);
			}
			else
			{
				for (int k = 0; k < textBox.Length; k++)
				{
					textBox[k].BackColor = backColor;
				}
				ResetNumberTable(0);
			}
			button[2].Text = "出題完了(&P)";
			// -1 leaves no cell selected, and button 2 is the only button enabled.
			currentIndex = -1;
			cvData.Clear();
			cvMode = undoCount = maxUndo = redoCount = cvCount = endCount = 0;
			EnableTimer(false);
			buttonEnabled.Clear();
			EnableButton(2, true);
			EnableButtons();
			for (int i = 0; i < toolStripButton.Length; i++)
			{
				if (i < 2 || (i > 4 && i < 9))
				{
					toolStripButton[i].Enabled = false;
				}
				else
				{
					toolStripButton[i].Enabled = true;
				}
			}
			SetStatusLabel(1, "出題が完了したら「出題完了」ボタンをクリックして下さい。");
			SetStatusLabel(2, "");
		}

		// 数字検証
		private void button3_Click(object sender, EventArgs e)
		{
			// After a solve, each click reveals up to 10 more recorded steps: endCount 20 with 25
			// steps gives endIndex 25, and endCount 0 with 25 gives 10.
			if (allSolved)
			{
				isNext = orgIsNext;
				int endIndex = (endCount + 10) >= cvData.Count ? cvData.Count : (endCount + 10);
				endCount = maxUndo = endIndex;
				// On reaching the last step, the current edges are copied aside. If MatchData
				// returns false, that copy is stored in cvData through SetcvData and ResetcvData,
				// and isInside is recomputed.
				if (endIndex.Equals(cvData.Count))
				{
					int[] tempindexH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
					int[] tempindexV = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
					Array.Copy(indexH, tempindexH, indexH.Length);
					Array.Copy(indexV, tempindexV, indexV.Length);
					if (!MatchData())
					{
						SetcvData(tempindexH, tempindexV);
						ResetcvData();
						GetIsInside();
					}
				}
				DrawLinkLine1(endIndex);
				// cvCount is kept within the last valid step index.
				if (cvCount > cvData.Count - 1)
				{
					cvCount = cvData.Count - 1;
				}
			}
			else
			{
				// Before a solve, the click runs SolveAllAtOnce in solveMode, which gives it a
				// single solving pass with no random retries.
				isNext = orgIsNext = true;
				solveMode = true;
				unSolved = tryOver = false;
				buttonEnabled.Clear();
				EnableButtons();
				for (int i = 0; i < toolStripButton.Length; i++)
				{
					if (i.Equals(7))
					{
						toolStripButton[i].Enabled = true;
					}
					else
					{
						toolStripButton[i].Enabled = false;
					}
				}
				SetCurrentCell();
				SetStatusLabel(1, "解答検証中...");
				quitProcess = false;
				Cursor = Cursors.WaitCursor;
				currentThread = new Thread(SolveAllAtOnce);
				currentThread.Start();
			}
		}

		private void button4_Click(object sender, EventArgs e)
		{
			// undoCount -1 with empty cvData puts the history at its start, and the board is
			// rebuilt from tempData.
			isNext = unSolved = orgIsNext = tryOver = false;
			cvData.Clear();
			undoCount = -1;
			maxUndo = redoCount = cvCount = endCount = 0;
			solveMode = true;
			ClearTableModification();
			Array.Copy(tempData, currentData, tempData.Length);
			for (int i = 0; i < gridDimensionY + 1; i++)
			{
				for (int j = 0; j < gridDimensionX + 1; j++)
				{
					if (lineH[j, i])
					{
						lineH[j, i] = false;
					}
					if (lineV[j, i])
					{
						lineV[j, i] = false;
					}
					if (textBlockH[j, i])
					{
						textBlockH[j, i] = false;
					}
					if (textBlockV[j, i])
					{
						textBlockV[j, i] = false;
					}
				}
			}
			// -1 marks every edge as undecided; StartSolvePuzzle treats only non -1 edges as
			// known.
			for (int j = 0; j < indexH.Length; j++)
			{
				indexH[j] = -1;
			}
			for (int k = 0; k < indexV.Length; k++)
			{
				indexV[k] = -1;
			}
			SelectTextBox(currentIndex, true);
			buttonEnabled.Clear();
			EnableButtons();
			for (int i = 0; i < toolStripButton.Length; i++)
			{
				if (i.Equals(7))
				{
					toolStripButton[i].Enabled = true;
				}
				else
				{
					toolStripButton[i].Enabled = false;
				}
			}
			SetCurrentCell();
			SetStatusLabel(1, "解答検証中...");
			quitProcess = false;
			Cursor = Cursors.WaitCursor;
			currentThread = new Thread(SolveAllAtOnce);
			currentThread.Start();
		}

		// 盤面全てに対して解答を試みる。
		private void SolveAllAtOnce()
		{
			// Collects spare positions near lone border clues. A clue on a non-corner border cell
			// qualifies when its inward and two along-border neighbours are empty. It adds the
			// along-border neighbour nearer its edge: with 10 rows, j 3 gives row 2 and j 6 gives
			// row 7. For a clue of 1 it also adds the inward neighbour.
			List<int[]> point = new List<int[]>();
			for (int j = 0; j < gridDimensionY; j++)
			{
				for (int i = 0; i < gridDimensionX; i++)
				{
					if ((i == 0) && (j > 0) && (j < gridDimensionY - 1) && !currentData[i, j].Equals(string.Empty) && currentData[i + 1, j].Equals(string.Empty) && currentData[i, j - 1].Equals(string.Empty) && currentData[i, j + 1].Equals(string.Empty))
					{
						int row = j < gridDimensionY / 2 ? j - 1 : j + 1;
						int[] item = new int[2] { i, row };
						point.Add(item);
						if (currentData[i, j].Equals("1"))
						{
							item = new int[2] { i + 1, j };
							point.Add(item);
						}
					}
					if (i > 0 && i < gridDimensionX - 1)
					{
						if ((j == 0) && !currentData[i, j].Equals(string.Empty) && currentData[i, j + 1].Equals(string.Empty) && currentData[i - 1, j].Equals(string.Empty) && currentData[i + 1, j].Equals(string.Empty))
						{
							int col = i < gridDimensionX / 2 ? i - 1 : i + 1;
							int[] item = new int[2] { col, j };
							point.Add(item);
							if (currentData[i, j].Equals("1"))
							{
								item = new int[2] { i, j + 1 };
								point.Add(item);
							}
						}
						if ((j == gridDimensionY - 1) && !currentData[i, j].Equals(string.Empty) && currentData[i, j - 1].Equals(string.Empty) && currentData[i - 1, j].Equals(string.Empty) && currentData[i + 1, j].Equals(string.Empty))
						{
							int col = i < gridDimensionX / 2 ? i - 1 : i + 1;
							int[] item = new int[2] { col, j };
							point.Add(item);
							if (currentData[i, j].Equals("1"))
							{
								item = new int[2] { i, j - 1 };
								point.Add(item);
							}
						}
					}
					if ((i == gridDimensionX - 1) && (j > 0) && (j < gridDimensionY - 1) && !currentData[i, j].Equals(string.Empty) && currentData[i - 1, j].Equals(string.Empty) && currentData[i, j - 1].Equals(string.Empty) && currentData[i, j + 1].Equals(string.Empty)) {
						int row = j < gridDimensionY / 2 ? j - 1 : j + 1;
						int[] item = new int[2] { i, row };
						point.Add(item);
						if (currentData[i, j].Equals("1")) {
							item = new int[2] { i - 1, j };
							point.Add(item);
						}
					}
				}
			}
			// Up to 500 attempts. The loop stops after the first pass in solveMode, once
			// IsAllSolved confirms a solution, or when there are no candidate positions.
			int times = 0;
			bool isAllSolved;
			do
			{
				isAllSolved = StartSolvePuzzle();
				if (isAllSolved)
				{
					isAllSolved = IsAllSolved();
				}
				if (solveMode || isAllSolved || point.Count <= 0)
				{
					break;
				}
				// Each retry restores the original clues, then writes a random clue 1 to 3 at
				// every candidate, since the upper bound of Next is exclusive, into both tempData
				// and currentData.
				rand = new Random();
				ResetNumberTable(1);
				Array.Copy(orgData, tempData, orgData.Length);
				Array.Copy(orgData, currentData, orgData.Length);
				int i;
				for (i = 0; i < point.Count; i++)
				{
					string text = rand.Next(1, 4).ToString();
					tempData[point[i][0], point[i][1]] = text;
					currentData[point[i][0], point[i][1]] = text;
				}
				times++;
			}
			while (times < 500);
			if (isNext && cvData.Count.Equals(0))
			{
				unSolved = true;
			}
			// Invoke runs the follow-up on the UI thread and blocks this thread until it returns.
			Invoke(followSolvePuzzleDelegate);	//処理を戻す。
		}

		/// <summary>
		/// Works in stages, returning at the first that solves or when quitProcess is set. The
		/// stages are plain iteration, iteration after RetrySolvePuzzle, iteration with temporary
		/// derived clues, then trial clues through TryAllOver. easyPuzzle is true only when the
		/// first stage succeeds.
		/// </summary>
		private bool StartSolvePuzzle()
		{
			easyPuzzle = false;
			bool solved = IterativelySolvePuzzle();
			SetUnLinkedLine();
			if (solved || quitProcess)
			{
				if (solved) {
					easyPuzzle = true;
				}
				return solved;
			}
			RetrySolvePuzzle();
			solved = IterativelySolvePuzzle();
			SetUnLinkedLine();
			if (solved || quitProcess)
			{
				return solved;
			}
			// Empty cells whose four edges are all decided get their loop count as a temporary
			// clue. index is the top edge, index + gridDimensionX + 1 the bottom and index + 1 the
			// right, and the real clues are restored after solving.
			string[,] clues = new string[gridDimensionX, gridDimensionY];
			Array.Copy(currentData, clues, currentData.Length);
			for (int i = 0; i < gridDimensionY; i++)
			{
				for (int j = 0; j < gridDimensionX; j++)
				{
					int index = j + i * (gridDimensionX + 1);
					if (currentData[j, i].Equals(string.Empty) && indexH[index] != -1 && indexV[index] != -1 && indexH[index + gridDimensionX + 1] != -1 && indexV[index + 1] != -1)
					{
						currentData[j, i] = GetLoopCount(j, i).ToString();
					}
				}
			}
			AddLinkLine();
			RetrySolvePuzzle();
			solved = IterativelySolvePuzzle();
			SetUnLinkedLine();
			Array.Copy(clues, currentData, clues.Length);
			if (solved || quitProcess)
			{
				return solved;
			}
			// Trial candidates are clue-less cells with exactly one link.
			List<int[]> list = new List<int[]>();
			for (int k = 0; k < gridDimensionY; k++)
			{
				for (int l = 0; l < gridDimensionX; l++)
				{
					if (GetLinkCount(l, k) == 1 && currentData[l, k].Equals(string.Empty))
					{
						list.Add(new int[2] { l, k });
					}
				}
			}
			clues = new string[gridDimensionX, gridDimensionY];
			Array.Copy(currentData, clues, currentData.Length);
			for (int l = 0; l < list.Count; l++)
			{
				int loopCount = GetLoopCount(list[l][0], list[l][1]);
				// A candidate in column 0 with one link and a loop count of 0 starts its trials at
				// 1.
				if (loopCount.Equals(0) && GetLinkCount(list[l][0], list[l][1]).Equals(1) && list[l][0].Equals(0))
				{
					loopCount = 1;
				}
				int maxLoopCount = GetMaxLoopCount(list[l][0], list[l][1]);
				// Each value from the loop count up to GetMaxLoopCount minus 1 is tried, and the
				// clues are restored after every try.
				for (int n = loopCount; n < maxLoopCount; n++)
				{
					currentData[list[l][0], list[l][1]] = n.ToString();
					solved = TryAllOver(list);
					Array.Copy(clues, currentData, clues.Length);
					if (solved || quitProcess)
					{
						break;
					}
				}
				if (solved || quitProcess)
				{
					break;
				}
			}
			// The last stage runs only while tryOver is false, and then only for verifying hand
			// input (placeMode 3). It repeats RetrySolvePuzzle and AddLinkLine2 until solved,
			// cancelled, or GetLoopUnit returns the same value twice in a row.
			if (!tryOver)
			{
				if (!solved && !quitProcess && placeMode.Equals(3))
				{
					solved = IterativelySolvePuzzle();
					SetUnLinkedLine();
					if (!solved) {
						int lUnit1 = GetLoopUnit();
						while (true) {
							RetrySolvePuzzle();
							AddLinkLine2();
							solved = IterativelySolvePuzzle();
							SetUnLinkedLine();
							if (solved || quitProcess) {
								break;
							}
							int lUnit2 = GetLoopUnit();
							if (lUnit2 == lUnit1) {
								break;
							}
							lUnit1 = lUnit2;
						}
					}
				}
				tryOver = true;
			}
			return solved;
		}
	}
}

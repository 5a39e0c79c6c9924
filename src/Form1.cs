/*
 * Generates a new loop puzzle on a worker thread and hands the result back to the form's UI
 * thread. A click on the new-puzzle button resets the board and controls and starts
 * PlaceNumberOnTable. That method retries GetSlitherRoute until a layout is accepted, randomly
 * mirrors it, and calls SetHintCell, which gives each cell its number and then removes numbers
 * while StartSolvePuzzle still recovers the saved lines. The loop lives in indexH and indexV, one
 * entry per lattice point for the edge to its right and the edge below it; isInside marks enclosed
 * cells and currentData holds cell numbers as strings. BreakRoute walks through outside cells,
 * both to reshape the loop and to reject layouts. FollowPlaceNumberOnTable runs on the UI thread
 * to publish the puzzle or report a rejected pattern, and quitProcess is polled throughout so the
 * worker can stop early.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace LoopPuzzle
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Signature of the callback the worker thread passes to Invoke. The field of this type
        /// runs on the UI thread, and the worker waits until it returns.
        /// </summary>
        private delegate void FollowPlaceNumberDelegate();

        /// <summary>
        /// 新パズル作成
        /// </summary>
        private void button0_Click(object sender, EventArgs e)
        {
            // placeMode 3 is set by FollowPlaceNumberOnTable once a generated puzzle is on the
            // table. Only then is the user asked to confirm discarding it, and Cancel returns
            // before any state is touched.
            if (placeMode == 3)
            {
                string otherMessage = "現在のパズルは消去されます。\n" +
                    "よろしいですか？\n" +
                    "自動出題を実行しない場合は「キャンセル」をクリックしてください。";
                if (CustomMessageBox.Show(this, otherMessage, "自動出題", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                {
                    return;
                }
            }
            ResetNumberTable(0);
            // When the cells are hosted on the canvas, every text box is moved back onto the form
            // and laid out again in row-major order. Only textBox[0] is tested before all of them
            // are moved.
            if (canvas.Controls.Contains(textBox[0]))
            {
                for (int i = 0; i < textBox.Length; i++)
                {
                    canvas.Controls.Remove(textBox[i]);
                    int colMod = i % gridDimensionX;
                    double top;
                    // The layout depends on this order. A box in a later row goes 4 pixels below
                    // the box directly above it, and a box in a later column goes 4 pixels right
                    // of its left neighbour; both of those were already repositioned earlier in
                    // this loop.
                    if (i / gridDimensionX == 0)
                    {
                        // Boxes in the first row sit 15 pixels below top0.
                        top = top0 + 15;
                    }
                    else
                    {
                        top = textBox[i - gridDimensionX].Bottom + 4;
                    }
                    double left;
                    if (colMod == 0)
                    {
                        // The first column starts where a row of gridDimensionX cells of cellSize
                        // would be centred in formWidth, plus 5. For example, formWidth 600,
                        // cellSize 40 and 10 columns give (600 - 400) * 0.5 + 5 = 105.
                        left = ((formWidth - cellSize * gridDimensionX) * 0.5) + 5;
                    }
                    else
                    {
                        left = textBox[i - 1].Right + 4;
                    }
                    textBox[i].Location = new Point((int)left, (int)top);
                    Controls.Add(textBox[i]);
                }
            }

            ClearTableModification();   // コントロールの状態を「編集なし」にする

            // The generator must start from placeMode 0 with all flags cleared and a fresh Random.
            // unSolved in particular has to be false, because SetHintCell only ever sets it to
            // true.
            placeMode = 0;
            isNext = orgIsNext = unSolved = false;
            rand = new Random();
            SetCurrentCell();           // 初期位置をセット
            // EnableButtons is called after buttonEnabled has been emptied, so no button is listed
            // as enabled while generation runs.
            buttonEnabled.Clear();
            EnableButtons();

            // During generation only tool strip button 7 stays enabled. FollowPlaceNumberOnTable
            // later reverses this by disabling buttons 5 to 7 and enabling the rest.
            for (int i = 0; i < toolStripButton.Length; i++)
            {
                if (i == 7)
                {
                    toolStripButton[i].Enabled = true;
                }
                else
                {
                    toolStripButton[i].Enabled = false;
                }
            }
            Cursor = Cursors.WaitCursor;
            SetStatusLabel(1, "");
            SetStatusLabel(2, "");
            EnableTimer(true);
            // quitProcess must be reset before the thread starts, since every stage of the
            // generator returns or breaks as soon as it sees it true.
            quitProcess = false;
            // The generator runs on its own thread while the UI thread keeps processing messages.
            // It reports back only through Invoke at the end of SetHintCell.
            currentThread = new Thread(new ThreadStart(PlaceNumberOnTable));
            currentThread.Start();
        }

        /// <summary>
        /// パズル作成
        /// </summary>
        private void PlaceNumberOnTable()
        {
            // 閉路が作成できるまでループ
            do
            {
            }
            while (!GetSlitherRoute() && !quitProcess);
            // GetSlitherRoute is retried with fresh random choices until it accepts a layout. If
            // quitProcess ends the retries instead, nothing is posted back to the UI thread.
            if (quitProcess)
            {
                return;
            }
            int randVal;                   // ランダムに上下／左右反転
            // rand.Next(4) yields 0 to 3 with equal odds. 0 keeps the layout, 1 mirrors it left to
            // right, 2 top to bottom, and 3 does both, which amounts to a 180° rotation.
            randVal = rand.Next(4);
            switch (randVal)
            {
                case 1:
                    HorizontalFlip();   // 左右反転
                    break;
                case 2:
                    VerticalFlip();     // 上下反転
                    break;
                case 3:
                    HorizontalFlip();   // 左右反転
                    VerticalFlip();     // 上下反転
                    break;
                default:                // ０の場合
                    break;
            }
            // Both flips rewrite indexH, indexV, currentData and isInside together, so hint
            // selection sees a consistent layout.
            SetHintCell();              // 出題する数字を決める
        }

        /// <summary>
        /// 出題する数字の決定
        /// </summary>
        private void SetHintCell()
        {
            // Every cell's number is recomputed from the final lines. In placeMode 2 the first
            // cell that breaks the pattern rules sets unSolved and stops the scan, and later cells
            // keep the values GetSlitherRoute left.
            for (int row = 0; row < gridDimensionY; row++)
            {
                for (int col = 0; col < gridDimensionX; col++)
                {
                    // 出題のルール外の配置の出題パターンを除外
                    currentData[col, row] = GetLoopCount(col, row).ToString();
                    // Pattern mode rejects three cases. The first is a count of 4. The second is a
                    // cell whose inside state differs from orgInside. The third is an inside cell
                    // whose lower-left or lower-right diagonal neighbour is inside while both
                    // cells between them are outside.
                    if (placeMode == 2)
                    {
                        if (currentData[col, row].Equals("4"))
                        {
                            // 「４」は置かない
                            unSolved = true;
                            // break only leaves the column loop; the unSolved test after that loop
                            // ends the row loop too.
                            break;
                        }
                        else if (!isInside[col, row].Equals(orgInside[col, row]))
                        {
                            // 内外がパターンと一致しない
                            unSolved = true;
                            break;
                        }
                        else if (isInside[col, row])
                        {
                            // 内部が斜めにだけ接する配置を作らない
                            if (col > 0 && row < gridDimensionY - 1 && isInside[col - 1, row + 1] && !isInside[col - 1, row] && !isInside[col, row + 1])
                            {
                                unSolved = true;
                                break;
                            }
                            else if (col < gridDimensionX - 1 && row < gridDimensionY - 1 && isInside[col + 1, row + 1] && !isInside[col + 1, row] && !isInside[col, row + 1])
                            {
                                unSolved = true;
                                break;
                            }
                        }
                    }
                }
                if (unSolved)
                {
                    break;
                }
            }

            // A rejected pattern is still reported through the UI-thread callback. Its placeMode 2
            // branch clears the table and shows the message.
            if (unSolved)
            {
                Invoke(followPlaceNumberDelegate);
                return;
            }
            // 数字を消す前の状態
            string[,] saveData = new string[gridDimensionX, gridDimensionY];
            // saveData keeps the full set of numbers and saveH the answer's horizontal lines.
            // Removal falls back to saveData, and saveH decides whether the solver still finds the
            // loop.
            Array.Copy(currentData, saveData, currentData.Length);

            int[] saveH = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            Array.Copy(indexH, saveH, indexH.Length);

            // indexList holds cell indices (col + row * gridDimensionX) whose numbers are removed
            // for good. Its size decides when removal stops.
            List<int> indexList = new List<int>();           // 使用済みインデックス
            string temp = string.Empty;                      // 点対称位置の数字退避用
            // passKaiten starts true, so numbers are removed in pairs that are point-symmetric
            // about the centre. It is switched off for the rest of the run after too many
            // consecutive failures.
            bool passKaiten = true;                          // 180°回転で対称に消すかどうか

            // mod counts consecutive failed removals since the last success or restart.
            int mod = 0;
            while (true)
            {
                if (quitProcess)
                {
                    break;
                }
                // 数字を消す候補
                int index = rand.Next(gridDimensionX * gridDimensionY);
                // An index already in indexList is skipped and another is drawn. The loop
                // therefore relies on later random draws hitting a remaining cell.
                if (indexList.IndexOf(index) == -1)
                {
                    // Cell index to coordinates: on a 10-column grid, index 23 is col 3, row 2.
                    int col = index % gridDimensionX;
                    int row = index / gridDimensionX;
                    string wkdata = currentData[col, row];
                    currentData[col, row] = string.Empty;
                    // The mirror of (col, row) is (gridDimensionX - 1 - col, gridDimensionY - 1 -
                    // row); on 10×10, (3, 2) pairs with (6, 7). The mirror's old value is kept in
                    // temp so it can be put back.
                    if (passKaiten)
                    {
                        // 点対称の位置の数字も消す
                        temp = currentData[gridDimensionX - col - 1, gridDimensionY - row - 1];
                        currentData[gridDimensionX - col - 1, gridDimensionY - row - 1] = string.Empty;
                    }
                    // All edges are reset to -1 before StartSolvePuzzle runs. This leaves no edge
                    // from the answer or from the previous attempt in indexH or indexV.
                    for (int i = 0; i < indexH.Length; i++)
                    {
                        indexH[i] = -1;
                    }
                    for (int i = 0; i < indexV.Length; i++)
                    {
                        indexV[i] = -1;
                    }
                    bool solved = StartSolvePuzzle();
                    // A removal counts only if the solver reports success and every horizontal
                    // edge that is 1 in saveH is also 1 afterwards. Vertical edges are not
                    // compared in this loop.
                    for (int i = 0; i < indexH.Length; i++)
                    {
                        if (saveH[i] == 1 && !indexH[i].Equals(saveH[i]))
                        {
                            solved = false;
                            break;
                        }
                    }
                    // 消した結果、確定しなかったら数字を戻す
                    if (solved)
                    {
                        // On success the failure streak resets, and the cell joins indexList,
                        // along with its mirror when removing in pairs.
                        mod = 0;
                        indexList.Add(index);
                        if (passKaiten && gridDimensionX * gridDimensionY - index - 1 != index)
                        {
                            // The mirror index is X*Y-1-index; for example, index 23 on a 10×10
                            // grid pairs with 76. The centre cell of an odd-sized grid is its own
                            // mirror and is counted once.
                            indexList.Add(gridDimensionX * gridDimensionY - index - 1);
                        }
                        // Removal stops once the removed count reaches X * Y - hintCount, leaving
                        // about hintCount numbers; 10×10 with hintCount 30 stops at 70. Pairs are
                        // added two at a time, so the count can pass the target by one, e.g. 69 +
                        // 2 = 71.
                        if (indexList.Count >= gridDimensionX * gridDimensionY - hintCount)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // The mirror is restored before the cell itself. When the centre cell of
                        // an odd-sized grid is its own mirror, temp already holds the emptied
                        // value, and writing wkdata last keeps the number.
                        if (passKaiten)
                        {
                            currentData[gridDimensionX - col - 1, gridDimensionY - row - 1] = temp;
                        }
                        currentData[col, row] = wkdata;
                        mod++;
                        // After more than 2 * X * Y consecutive failures (over 200 on 10×10),
                        // symmetric removal is abandoned. All numbers come back from saveData,
                        // indexList is emptied, and removal continues one cell at a time.
                        if (mod > gridDimensionX * gridDimensionY * 2)
                        {
                            Array.Copy(saveData, currentData, saveData.Length);
                            mod = 0;
                            indexList.Clear();
                            passKaiten = false;
                        }
                    }
                }
            }

            // A cancelled run publishes nothing and makes no callback. Otherwise the remaining
            // hints are copied to both tempData and orgData before the UI thread builds the board
            // from them.
            if (!quitProcess)
            {
                Array.Copy(currentData, tempData, currentData.Length);
                Array.Copy(currentData, orgData, currentData.Length);
                // Invoke blocks this worker thread until the UI thread has finished the callback.
                Invoke(followPlaceNumberDelegate);
            }
        }

        /// <summary>
        /// スリザーリンクの閉路を作る
        /// </summary>
        private bool GetSlitherRoute()
        {
            // Returns true only for a layout that passes every check below; false makes the caller
            // retry, or signals quitProcess. For point index p = col + row * (gridDimensionX + 1),
            // indexH[p] is the edge to the point's right and indexV[p] the edge below it, with 1
            // for a line and -1 for none. Cell (col, row) is therefore bounded by indexH[p],
            // indexH[p + X + 1], indexV[p] and indexV[p + 1].
            int rndVal;
            int index;

            // 初期化
            for (int row = 0; row < gridDimensionY + 1; row++)
            {
                for (int col = 0; col < gridDimensionX + 1; col++)
                {
                    // There is one more row and column of points than of cells. Cells are cleared
                    // only at points that have a cell to their lower right.
                    index = col + row * (gridDimensionX + 1);
                    indexH[index] = indexV[index] = -1;
                    if (row != gridDimensionY && col != gridDimensionX)
                    {
                        currentData[col, row] = string.Empty;
                        isInside[col, row] = false;
                    }
                }
            }

            // 乱数を利用してランダムに境界線の配置を作成
            for (int row = 0; row < gridDimensionY + 1; row++)
            {
                // Points are visited in row-major order. At each point, the line from the west
                // (indexH[p - 1]) and the line from the north (indexV[p - X - 1]) are already
                // settled, so only the edges leaving right and down are decided. The cell to the
                // lower right of the point gets its inside state at the same time, from the cell
                // on the other side of the edge just drawn.
                for (int col = 0; col < gridDimensionX + 1; col++)
                {
                    index = col + row * (gridDimensionX + 1);
                    if (row == 0)
                    {
                        // （北辺）
                        if (col == 0)
                        {
                            // At the top-left point a corner starts with even odds, drawing the
                            // top and left edges of cell (0, 0), which then becomes inside.
                            if ((rand.Next(2) == 1))
                            {
                                // 左上の点から下と右に境界線を引き、内側にする
                                indexH[index] = 1;
                                indexV[index] = 1;
                                isInside[col, row] = true;
                            }
                        }
                        else if (col > 0 && col < gridDimensionX)
                        {
                            // A line arriving from the west leaves either to the right, drawing
                            // this cell's top edge and keeping it inside, or downward, drawing its
                            // left edge and leaving it outside. Without a line from the west, a
                            // new corner starts with even odds.
                            if (indexH[index - 1] == 1)
                            {
                                // 西から線が来ている場合
                                rndVal = rand.Next(2);
                                if (rndVal == 0)
                                {
                                    // 右に線を続ける
                                    indexH[index] = 1;
                                    isInside[col, row] = true;
                                }
                                else if (rndVal == 1)
                                {
                                    // 下に線を曲げる
                                    indexV[index] = 1;
                                    isInside[col, row] = false;
                                }
                            }
                            else
                            {
                                // 西から線が来ていない場合
                                if (rand.Next(2) == 1)
                                {
                                    // 下と右に境界線を引く
                                    indexH[index] = 1;
                                    indexV[index] = 1;
                                    isInside[col, row] = true;
                                }
                            }
                        }
                        else if (col == gridDimensionX)
                        {
                            // At the top-right point, a line from the west can only turn down.
                            if (indexH[index - 1] == 1)
                            {
                                indexV[index] = 1;    // 右上の点に線が来ていれば下に境界線を引く
                            }
                        }
                    }
                    else if (row > 0 && row < gridDimensionY)
                    {
                        // （中央の行）
                        if (col == 0)
                        {
                            // （西辺）
                            rndVal = rand.Next(2);
                            // On the west border, a line from the north continues right, leaving
                            // cell (0, row) outside, or down, drawing its left edge and making it
                            // inside. Without such a line, a new corner starts with even odds.
                            if (indexV[index - gridDimensionX - 1] == 1)
                            {
                                // 北から線が来ている場合は、ランダムに右か下へ
                                if (rndVal == 0)
                                {
                                    indexH[index] = 1;
                                    isInside[col, row] = false;
                                }
                                else if (rndVal == 1)
                                {
                                    indexV[index] = 1;
                                    isInside[col, row] = true;
                                }
                            }
                            else
                            {
                                if (rndVal == 1)
                                {
                                    // 乱数が１のときは、下と右に線を引く
                                    indexH[index] = 1;
                                    indexV[index] = 1;
                                    isInside[col, row] = true;
                                }
                            }
                        }
                        else if (col > 0 && col < gridDimensionX)
                        {
                            // 西と北の両方から線が来ている場合
                            if (indexH[index - 1] == 1 && indexV[index - gridDimensionX - 1] == 1)
                            {
                                // Lines from both west and north close a corner at this point, so
                                // nothing leaves it. The cell's top edge stays undrawn, so it
                                // shares the state of the cell above.
                                isInside[col, row] = isInside[col, row - 1];
                            }
                            else if (indexH[index - 1] == 1 || indexV[index - gridDimensionX - 1] == 1)
                            {
                                // With a line from one side only, a line that already ran straight
                                // for two edges must turn: two horizontal edges force down, two
                                // vertical ones force right. col > 1 and row > 1 keep index - 2
                                // and index - 2 * (X + 1) in the same row or column.
                                if (indexH[index - 1] == 1 && col > 1 && indexH[index - 2] == 1)
                                {
                                    // 西に直線が続いていたら、下へ
                                    indexV[index] = 1;
                                    isInside[col, row] = !isInside[col - 1, row];
                                }
                                else if (indexV[index - gridDimensionX - 1] == 1 && row > 1 && indexV[index - 2 * (gridDimensionX + 1)] == 1)
                                {
                                    // 北に直線が続いていたら、右へ
                                    indexH[index] = 1;
                                    isInside[col, row] = !isInside[col, row - 1];
                                }
                                else
                                {
                                    // Otherwise the turn is random. Drawing right makes this cell
                                    // the opposite of the one above it; drawing down makes it the
                                    // opposite of the one to its west.
                                    rndVal = rand.Next(2);
                                    if (rndVal == 0)
                                    {
                                        indexH[index] = 1;
                                        isInside[col, row] = !isInside[col, row - 1];
                                    }
                                    else if (rndVal == 1)
                                    {
                                        indexV[index] = 1;
                                        isInside[col, row] = !isInside[col - 1, row];
                                    }
                                }
                            }
                            else
                            {
                                // 北にも西にも境界線がなければ、下と右
                                indexH[index] = 1;
                                // In the middle rows, a point with no incoming line always starts
                                // a new corner. The new left edge makes the cell the opposite of
                                // its west neighbour.
                                indexV[index] = 1;
                                isInside[col, row] = !isInside[col - 1, row];
                            }
                        }
                        else if (col == gridDimensionX)
                        {
                            // （東辺）西と北のどちらか一方だけから線が来ていたら下に境界線
                            if ((indexH[index - 1] != 1 || indexV[index - gridDimensionX - 1] != 1) &&
                                (indexH[index - 1] != -1 || indexV[index - gridDimensionX - 1] != -1))
                            {
                                // Edges hold only 1 or -1 here, so the two conditions together
                                // mean exactly one line arrives. On the east border that line can
                                // only continue down; with lines from both sides, the corner
                                // closes and nothing is drawn.
                                indexV[index] = 1;
                            }
                        }
                    }
                    else if (row == gridDimensionY)
                    {
                        // （南辺）
                        if (col == 0)
                        {
                            // No line may leave the bottom row of points downward. At col 0 a line
                            // from the north turns right, and further along exactly one incoming
                            // line continues right.
                            if (indexV[index - gridDimensionX - 1] == 1)
                            {
                                indexH[index] = 1;
                            }
                        }
                        else if (col > 0 && col < gridDimensionX)
                        {
                            // 西と北のどちらか一方だけから線が来ていたら右に境界線
                            if ((indexH[index - 1] != 1 || indexV[index - gridDimensionX - 1] != 1) &&
                                (indexH[index - 1] != -1 || indexV[index - gridDimensionX - 1] != -1))
                            {
                                indexH[index] = 1;
                            }
                        }
                    }
                }
            }
            // quitProcess is checked between stages, so a cancelled run returns false and the
            // retry loop in PlaceNumberOnTable ends.
            if (quitProcess)
            {
                return false;
            }
            // 各マスの線の数を数える
            for (int row = 0; row < gridDimensionY + 1; row++)
            {
                for (int col = 0; col < gridDimensionX + 1; col++)
                {
                    index = col + row * (gridDimensionX + 1);

                    // Each cell takes GetLoopCount as its number. A count of 4 is treated as all
                    // four edges drawn, a closed square of its own. Those edges are removed, the
                    // number becomes 0, and the cell copies its inside state from its east
                    // neighbour, or its west neighbour in the last column.
                    if (row < gridDimensionY && col < gridDimensionX)
                    {
                        // ４方向すべてが線だったら線を消して０
                        int lineCount = GetLoopCount(col, row);
                        if (lineCount == 4)
                        {
                            lineCount = 0;
                            indexH[index] = indexH[index + gridDimensionX + 1] = indexV[index] = indexV[index + 1] = -1;
                            if (col < gridDimensionX - 1)
                            {
                                isInside[col, row] = isInside[col + 1, row];
                            }
                            else
                            {
                                isInside[col, row] = isInside[col - 1, row];
                            }
                        }
                        currentData[col, row] = lineCount.ToString();
                    }
                }
            }

            if (quitProcess)
            {
                return false;
            }
            // 隣り合う「３」の間に線がない場合は、その２マスを囲む線を消す
            for (int row = 0; row < gridDimensionY + 1; row++)
            {
                for (int col = 0; col < gridDimensionX + 1; col++)
                {
                    index = col + row * (gridDimensionX + 1);
                    if (row < gridDimensionY && col < gridDimensionX)
                    {
                        // Two neighbouring 3s with no line between them have all six outer edges
                        // of the pair drawn, a closed rectangle. All six edges go, both numbers
                        // become 0, and the pair takes the inside state of the cell before it. At
                        // the first column or row it uses col + 2 or row + 2 instead, when the
                        // grid is wider or taller than 2.
                        if (currentData[col, row].Equals("3"))
                        {
                            // 左右に並んだ「３」
                            if (col < gridDimensionX - 1 && currentData[col + 1, row].Equals("3") && indexV[index + 1] == -1)
                            {
                                // indexH[p + 1] and indexH[p + X + 2] are the top and bottom edges
                                // of the right-hand cell, and indexV[p + 2] is its right edge.
                                indexH[index] = indexH[index + 1] = indexH[index + gridDimensionX + 1] = indexH[index + gridDimensionX + 2] = indexV[index] = indexV[index + 2] = -1;
                                currentData[col, row] = currentData[col + 1, row] = "0";
                                if (col > 0)
                                {
                                    isInside[col, row] = isInside[col + 1, row] = isInside[col - 1, row];
                                }
                                else if (gridDimensionX > 2)
                                {
                                    isInside[col, row] = isInside[col + 1, row] = isInside[col + 2, row];
                                }
                            }
                            // 上下に並んだ「３」
                            if (row < gridDimensionY - 1 && currentData[col, row + 1].Equals("3") && indexH[index + gridDimensionX + 1] == -1)
                            {
                                // indexV[p + X + 1] and indexV[p + X + 2] are the side edges of
                                // the lower cell, and indexH[p + 2 * (X + 1)] is its bottom edge.
                                indexV[index] = indexV[index + 1] = indexV[index + gridDimensionX + 1] = indexV[index + gridDimensionX + 2] = indexH[index] = indexH[index + (gridDimensionX + 1) * 2] = -1;
                                currentData[col, row] = currentData[col, row + 1] = "0";
                                if (row > 0)
                                {
                                    isInside[col, row] = isInside[col, row + 1] = isInside[col, row - 1];
                                }
                                else if (gridDimensionY > 2)
                                {
                                    isInside[col, row] = isInside[col, row + 1] = isInside[col, row + 2];
                                }
                            }
                        }
                        // 「４」の箇所の線を消す
                        if (currentData[col, row].Equals("4"))
                        {
                            // Any cell still marked 4 loses its four edges in the same way as
                            // above and becomes 0.
                            indexH[index] = indexH[index + gridDimensionX + 1] = indexV[index] = indexV[index + 1] = -1;
                            if (col < gridDimensionX - 1)
                            {
                                isInside[col, row] = isInside[col + 1, row];
                            }
                            else
                            {
                                isInside[col, row] = isInside[col - 1, row];
                            }
                            currentData[col, row] = "0";
                        }
                    }
                }
            }

            if (quitProcess)
            {
                return false;
            }
            // Each pass scans row by row for an outside cell numbered 2 whose two drawn edges face
            // each other, and swaps them for the other pair so the cell becomes inside. After one
            // swap the pass stops and starts over, because the swap changes numbers and inside
            // states the rest of the scan reads.
            while (true)
            {
                if (quitProcess)
                {
                    break;
                }
                routeData.Clear();
                bool success = false;
                for (int row = 0; row < gridDimensionY; row++)
                {
                    for (int col = 0; col < gridDimensionX; col++)
                    {
                        // index is the cell index col + row * X; adding row turns it into the
                        // point index. For example, on 10 columns cell (3, 2) has cell index 23
                        // and point index 25 = 3 + 2 * 11.
                        index = col + row * gridDimensionX;
                        if (!isInside[col, row] && currentData[col, row].Equals("2"))
                        {
                            // 外部のマスが両側の線に挟まれている場合
                            if (indexH[index + row] == 1 && indexH[index + row + gridDimensionX + 1] == 1)
                            {
                                // orgCol and orgRow tell BreakRoute where the walk started, for
                                // its border rules. The swap is made only when the walks to the
                                // right and to the left both return true.
                                orgCol = col;
                                orgRow = row;
                                if (BreakRoute(col, row, MakeRoute.lkRight) &&
                                    BreakRoute(col, row, MakeRoute.lkLeft))
                                {
                                    // 線の向きを変えて内部に取り込む
                                    indexH[index + row] = -1;
                                    indexV[index + row] = 1;
                                    indexV[index + row + 1] = 1;
                                    indexH[index + row + gridDimensionX + 1] = -1;
                                    isInside[col, row] = true;
                                    if (row > 0)
                                    {
                                        // Replacing the top and bottom edges with the left and
                                        // right ones takes one edge from the cells above and below
                                        // and adds one to the cells left and right. A neighbour
                                        // above showing 2 becomes 1, and a neighbour with an empty
                                        // number gets 0.
                                        int num = (!currentData[col, row - 1].Equals(string.Empty)) ? (int.Parse(currentData[col, row - 1]) - 1) : 0;
                                        currentData[col, row - 1] = num.ToString();
                                    }
                                    if (row < gridDimensionY - 1)
                                    {
                                        int num = (!currentData[col, row + 1].Equals(string.Empty)) ? (int.Parse(currentData[col, row + 1]) - 1) : 0;
                                        currentData[col, row + 1] = num.ToString();
                                    }
                                    if (col > 0)
                                    {
                                        int num = (!currentData[col - 1, row].Equals(string.Empty)) ? (int.Parse(currentData[col - 1, row]) + 1) : 0;
                                        currentData[col - 1, row] = num.ToString();
                                    }
                                    if (col < gridDimensionX - 1)
                                    {
                                        int num = (!currentData[col + 1, row].Equals(string.Empty)) ? (int.Parse(currentData[col + 1, row]) + 1) : 0;
                                        currentData[col + 1, row] = num.ToString();
                                    }
                                    success = true;
                                    break;
                                }
                            }
                            else if (indexV[index + row] == 1 && indexV[index + row + 1] == 1)
                            {
                                // This is the mirrored case: a cell between a left and a right
                                // line gets top and bottom lines instead, when the downward and
                                // upward walks both return true. Neighbours left and right lose
                                // one, and those above and below gain one.
                                orgCol = col;
                                orgRow = row;
                                // 線の向きを変えて内部に取り込む
                                if (BreakRoute(col, row, MakeRoute.lkDown) &&
                                    BreakRoute(col, row, MakeRoute.lkUp))
                                {
                                    indexH[index + row] = 1;
                                    indexV[index + row] = -1;
                                    indexV[index + row + 1] = -1;
                                    indexH[index + row + gridDimensionX + 1] = 1;
                                    isInside[col, row] = true;
                                    if (col > 0)
                                    {
                                        int num = (!currentData[col - 1, row].Equals(string.Empty)) ? (int.Parse(currentData[col - 1, row]) - 1) : 0;
                                        currentData[col - 1, row] = num.ToString();
                                    }
                                    if (col < gridDimensionX - 1)
                                    {
                                        int num = (!currentData[col + 1, row].Equals(string.Empty)) ? (int.Parse(currentData[col + 1, row]) - 1) : 0;
                                        currentData[col + 1, row] = num.ToString();
                                    }
                                    if (row > 0)
                                    {
                                        int num = (!currentData[col, row - 1].Equals(string.Empty)) ? (int.Parse(currentData[col, row - 1]) + 1) : 0;
                                        currentData[col, row - 1] = num.ToString();
                                    }
                                    if (row < gridDimensionY - 1)
                                    {
                                        int num = (!currentData[col, row + 1].Equals(string.Empty)) ? (int.Parse(currentData[col, row + 1]) + 1) : 0;
                                        currentData[col, row + 1] = num.ToString();
                                    }
                                    success = true;
                                    break;
                                }
                            }
                        }
                        if (quitProcess)
                        {
                            break;
                        }
                    }
                    if (success || quitProcess)
                    {
                        break;
                    }
                }
                // The loop ends when a full pass makes no swap or generation is cancelled.
                if (!success || quitProcess)
                {
                    break;
                }
            }
            if (quitProcess)
            {
                return false;
            }

            // 外周から外部をたどれるかのチェック
            bool result = false;
            // Walks start from each outside cell on the west border heading right. The north, east
            // and south borders are tried in turn, heading down, left and up, only while no walk
            // has returned true. routeData is cleared before each start. For example, a walk from
            // the west border that reaches the last column returns true, because orgCol is 0.
            for (int row = 0; row < gridDimensionY; row++)
            {
                // 西辺
                if (!isInside[0, row])
                {
                    orgCol = 0;
                    orgRow = row;
                    routeData.Clear();
                    if (BreakRoute(0, row, MakeRoute.lkRight))
                    {
                        result = true;
                        break;
                    }
                }
            }
            if (!result)
            {
                for (int col = 0; col < gridDimensionX; col++)
                {
                    // 北辺
                    if (!isInside[col, 0])
                    {
                        orgCol = col;
                        orgRow = 0;
                        routeData.Clear();
                        if (BreakRoute(col, 0, MakeRoute.lkDown))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                if (!result)
                {
                    for (int row = 0; row < gridDimensionY; row++)
                    {
                        // 東辺
                        if (!isInside[gridDimensionX - 1, row])
                        {
                            orgCol = gridDimensionX - 1;
                            orgRow = row;
                            routeData.Clear();
                            if (BreakRoute(gridDimensionX - 1, row, MakeRoute.lkLeft))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                    if (!result)
                    {
                        for (int col = 0; col < gridDimensionX; col++)
                        {
                            // 南辺
                            if (!isInside[col, gridDimensionY - 1])
                            {
                                orgCol = col;
                                orgRow = gridDimensionY - 1;
                                routeData.Clear();
                                if (BreakRoute(col, gridDimensionY - 1, MakeRoute.lkUp))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // A true result from any border walk makes this layout unusable, so false is returned
            // and a new layout is generated.
            if (result)
            {
                return false;
            }

            // 内側の外部領域が外周につながっているかのチェック
            routeData.Clear();
            result = false;
            // A second check covers interior cells only (indices 1 to size - 2). A walk starts
            // from an outside cell that is not 3 whose west neighbour is inside or is an outside
            // 3. It tries down, then up, and the layout is rejected if neither returns true.
            // routeData is cleared once for the whole scan, not per start.
            for (int row = 1; row < gridDimensionY - 1; row++)
            {
                for (int col = 1; col < gridDimensionX - 1; col++)
                {
                    // Cells that an earlier walk of this scan has already visited are skipped.
                    if (routeData.Contains(new int[] { col, row, MakeRoute.lkRight }) ||
                        routeData.Contains(new int[] { col, row, MakeRoute.lkLeft }) ||
                        routeData.Contains(new int[] { col, row, MakeRoute.lkDown }) ||
                        routeData.Contains(new int[] { col, row, MakeRoute.lkUp }))
                    {
                        continue;
                    }
                    else if ((isInside[col - 1, row] && !isInside[col, row] && !currentData[col, row].Equals("3"))
                        || (!isInside[col - 1, row] && currentData[col - 1, row].Equals("3") && !isInside[col, row] && !currentData[col, row].Equals("3")))
                    {
                        orgCol = col;
                        orgRow = row;
                        if (!BreakRoute(col, row, MakeRoute.lkDown) && !BreakRoute(col, row, MakeRoute.lkUp))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                if (result)
                {
                    break;
                }
            }
            // true means both checks passed and the layout is kept.
            return (!result);
        }

        /// <summary>
        /// 出題パターンをテーブルに置く
        /// </summary>
        private void FollowPlaceNumberOnTable()
        {
            // Runs on the UI thread after SetHintCell, either with a finished puzzle or, when
            // unSolved, with a rejected pattern. For a finished puzzle, the current edges are
            // saved as the answer in orgindexH and orgindexV, and indexH and indexV are cleared to
            // -1 for the player's input.
            int index;
            if (!unSolved)
            {
                // 境界線の配置
                Array.Copy(indexH, orgindexH, indexH.Length);
                Array.Copy(indexV, orgindexV, indexV.Length);

                for (int row = 0; row < gridDimensionY + 1; row++)
                {
                    for (int col = 0; col < gridDimensionX + 1; col++)
                    {
                        index = col + row * (gridDimensionX + 1);
                        if (col < gridDimensionX && row < gridDimensionY)
                        {
                            // index - row turns the point index back into the cell index; point 25
                            // on 10 columns is cell (3, 2), text box 23. In pattern mode, inside
                            // cells are shaded with backColor.
                            textBox[index - row].Text = currentData[col, row];
                            if (placeMode == 2 && isInside[col, row])
                            {
                                textBox[index - row].BackColor = backColor;
                            }
                        }
                        // The answer arrays use 0 for no line, so -1 is converted here.
                        if (orgindexH[index] == -1)
                        {
                            orgindexH[index] = 0;
                        }
                        if (orgindexV[index] == -1)
                        {
                            orgindexV[index] = 0;
                        }
                        indexH[index] = -1;
                        indexV[index] = -1;
                    }
                }
                // placeMode 3 is what makes the next new-puzzle click ask for confirmation.
                placeMode = 3;          // 出題、解答モードへ
                allSolved = false;
                saveData = false;
                tryOver = false;

                // キャンバスの作成
                Bitmap img = new Bitmap(canvas.Width, canvas.Height);
                // The board is drawn by DrawCanvas onto a new bitmap the size of the canvas. gr is
                // kept as a field holding this bitmap's Graphics.
                gr = Graphics.FromImage(img);
                gr.Clear(Color.White);
                DrawCanvas(gr, PointF.Empty);
                canvas.Image = img;
                timeCount = 0;              // 出題終了、編集へ

                // 初期化
                routeData.Clear();
                // The play history is emptied: routeData, which the generator's walks also used,
                // cvData, and the undo and redo counters.
                cvData.Clear();
                cvMode = undoCount = maxUndo = redoCount = cvCount = endCount = 0;

                SetCurrentCell();           // 初期位置をセット
                SelectTextBox(currentIndex, true);
            }
            else if (placeMode == 2)
            {
                // For a rejected pattern, the numbers SetHintCell left are wiped from currentData
                // and tempData. Button 2 gets its pattern caption back, the timer stops, and the
                // status bar says the pattern is unsuitable.
                for (int row = 0; row < gridDimensionY; row++)
                {
                    for (int col = 0; col < gridDimensionX; col++)
                    {
                        currentData[col, row] = tempData[col, row] = string.Empty;
                    }
                }
                button[2].Text = "パターン出題(&P)";
                EnableTimer(false);
                // メッセージをステータスバーに出力
                SetStatusLabel(1, "出題パターンが不適切です。");
                SetStatusLabel(2, "");
            }
            Cursor = Cursors.Arrow;
            // クリック可能なボタンを表示する
            int allBtn = (unSolved) ? 3 : 5;
            buttonEnabled.Clear();
            for (int i = 0; i < button.Length; i++)
            {
                if (i < allBtn)
                {
                    if (solveType != 1 || i != 3)
                    {
                        buttonEnabled.Add(i);
                    }
                }
            }
            EnableButtons();

            // Tool strip buttons 5, 6 and 7 are disabled and all others enabled. This is the
            // reverse of the generation state, where only button 7 is on.
            for (int i = 0; i < toolStripButton.Length; i++)
            {
                if (i > 4 && i < 8)
                {
                    toolStripButton[i].Enabled = false;
                }
                else
                {
                    toolStripButton[i].Enabled = true;
                }
            }
        }

        /// <summary>
        /// 上下反転処理
        /// </summary>
        private void VerticalFlip()
        {
            // Mirrors the layout top to bottom using snapshot copies, so no value is read after
            // being overwritten. Horizontal edges lie on point rows 0 to Y and map row r to Y - r.
            // Vertical edges span one row of cells and map r to Y - 1 - r. With 10 rows, line row
            // 0 swaps with 10, and vertical row 0 swaps with 9.
            int[] wkIndex0H = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            int[] wkIndex0V = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            string[,] wkData = new string[gridDimensionX, gridDimensionY];
            bool[,] wkInside = new bool[gridDimensionX, gridDimensionY];
            Array.Copy(indexH, wkIndex0H, indexH.Length);
            Array.Copy(indexV, wkIndex0V, indexV.Length);
            Array.Copy(isInside, wkInside, isInside.Length);
            Array.Copy(currentData, wkData, currentData.Length);

            // 置き換え
            for (int col = 0; col < gridDimensionX + 1; col++)
            {
                for (int row = 0; row < gridDimensionY + 1; row++)
                {
                    if (row < gridDimensionY)
                    {
                        indexV[col + row * (gridDimensionX + 1)] = wkIndex0V[col + (gridDimensionY - 1 - row) * (gridDimensionX + 1)];
                    }
                    else
                    {
                        // Point row Y has no vertical edge below it inside the grid, so it is
                        // copied unchanged.
                        indexV[col + row * (gridDimensionX + 1)] = wkIndex0V[col + row * (gridDimensionX + 1)];
                    }
                    indexH[col + row * (gridDimensionX + 1)] = wkIndex0H[col + (gridDimensionY - row) * (gridDimensionX + 1)];
                }
            }
            for (int col = 0; col < gridDimensionX; col++)
            {
                for (int row = 0; row < gridDimensionY; row++)
                {
                    // Cells and their inside flags map row r to Y - 1 - r.
                    currentData[col, row] = wkData[col, gridDimensionY - 1 - row];
                    isInside[col, row] = wkInside[col, gridDimensionY - 1 - row];
                }
            }
        }

        /// <summary>
        /// 左右反転処理
        /// </summary>
        private void HorizontalFlip()
        {
            // Left-to-right counterpart of VerticalFlip. Horizontal edges span one column of cells
            // and map col c to X - 1 - c, with the extra point column X copied unchanged. Vertical
            // edges lie on point columns 0 to X and map c to X - c, and cells map c to X - 1 - c.
            int[] wkIndex0H = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            Array.Copy(indexH, wkIndex0H, indexH.Length);
            int[] wkIndex0V = new int[(gridDimensionX + 1) * (gridDimensionY + 1)];
            Array.Copy(indexV, wkIndex0V, indexV.Length);
            string[,] wkData = new string[gridDimensionX, gridDimensionY];
            bool[,] wkInside = new bool[gridDimensionX, gridDimensionY];
            Array.Copy(isInside, wkInside, isInside.Length);
            Array.Copy(currentData, wkData, currentData.Length);

            // 置き換え
            for (int row = 0; row < gridDimensionY + 1; row++)
            {
                for (int col = 0; col < gridDimensionX + 1; col++)
                {
                    if (col < gridDimensionX)
                    {
                        indexH[col + row * (gridDimensionX + 1)] = wkIndex0H[gridDimensionX - 1 - col + row * (gridDimensionX + 1)];
                    }
                    else
                    {
                        indexH[col + row * (gridDimensionX + 1)] = wkIndex0H[col + row * (gridDimensionX + 1)];
                    }
                    indexV[col + row * (gridDimensionX + 1)] = wkIndex0V[gridDimensionX - col + row * (gridDimensionX + 1)];
                }
            }
            for (int row = 0; row < gridDimensionY; row++)
            {
                for (int col = 0; col < gridDimensionX; col++)
                {
                    currentData[col, row] = wkData[gridDimensionX - 1 - col, row];
                    isInside[col, row] = wkInside[gridDimensionX - 1 - col, row];
                }
            }
        }

        /// <summary>
        /// Recursive walk through outside cells from cell (col, row) in direction flags, one of the
        /// MakeRoute constants. It returns false when blocked, when routeData has more than 10 * X
        /// * Y entries (1000 on 10×10), or on quitProcess. The caller must first set orgCol and
        /// orgRow to the starting cell. Every step is recorded in routeData, which builds up across
        /// calls until a caller clears it.
        /// </summary>
        private bool BreakRoute(int col, int row, int flags)
        {
            if (routeData.Count > 10 * (gridDimensionX * gridDimensionY) || quitProcess)
            {
                return false;
            }

            bool isIsolated = false;
            // index is the point at the cell's top-left corner, used to read the cell's four
            // edges.
            int index = col + row * (gridDimensionX + 1);
            if (!routeData.Contains(new int[] { col, row, flags }))
            {
                routeData.Add(new int[] { col, row, flags });
            }

            // A drawn right edge blocks a step right. Arriving in the last column counts as true,
            // unless the walk started in that column and the start cell's right edge is drawn.
            if (flags == MakeRoute.lkRight)
            {
                if (indexV[index + 1] == 1)
                {
                    return false;
                }
                if (col == gridDimensionX - 1)
                {
                    if (orgCol != gridDimensionX - 1)
                    {
                        isIsolated = true;
                    }
                    else if (indexV[orgCol + orgRow * (gridDimensionX + 1) + 1] != 1)
                    {
                        isIsolated = true;
                    }
                }
                else if (!routeData.Contains(new int[] { col + 1, row, MakeRoute.lkRight }))
                {
                    // An outside neighbour is entered unless it is a 3 with a GetLoopCount of 2 or
                    // more. From there the walk tries straight on, then down, then up, stopping at
                    // the first true. An inside neighbour instead returns true if its bottom or
                    // top edge is undrawn and the cell beyond it is outside.
                    if (!isInside[col + 1, row])
                    {
                        if ((!currentData[col + 1, row].Equals("3") || GetLoopCount(col + 1, row) < 2))
                        {
                            isIsolated = BreakRoute(col + 1, row, flags);
                            if (!isIsolated && !routeData.Contains(new int[] { col + 1, row, MakeRoute.lkDown }))
                            {
                                isIsolated = BreakRoute(col + 1, row, MakeRoute.lkDown);
                                if (!isIsolated && !routeData.Contains(new int[] { col + 1, row, MakeRoute.lkUp }))
                                {
                                    isIsolated = BreakRoute(col + 1, row, MakeRoute.lkUp);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (row < gridDimensionY - 1 && indexH[(col + 1) + row * (gridDimensionX + 1) + gridDimensionX + 1] == -1 && !isInside[col + 1, row + 1])
                        {
                            return true;
                        }
                        if (row > 0 && indexH[(col + 1) + row * (gridDimensionX + 1)] == -1 && !isInside[col + 1, row - 1])
                        {
                            return true;
                        }
                    }
                }
            }
            else if (flags == MakeRoute.lkLeft)
            {
                // Moving left mirrors the right case: the cell's own left edge blocks, column 0 is
                // the border, and the walk continues left, then down, then up.
                if (indexV[index] == 1)
                {
                    return false;
                }
                if (col == 0)
                {
                    if (orgCol != 0)
                    {
                        isIsolated = true;
                    }
                    else if (indexV[orgCol + orgRow * (gridDimensionX + 1)] != 1)
                    {
                        isIsolated = true;
                    }
                }
                else if (!routeData.Contains(new int[] { col - 1, row, MakeRoute.lkLeft }))
                {
                    if (!isInside[col - 1, row])
                    {
                        if ((!currentData[col - 1, row].Equals("3") || GetLoopCount(col - 1, row) < 2))
                        {
                            isIsolated = BreakRoute(col - 1, row, flags);
                            if (!isIsolated)
                            {
                                if (!routeData.Contains(new int[] { col - 1, row, MakeRoute.lkDown }))
                                {
                                    isIsolated = BreakRoute(col - 1, row, MakeRoute.lkDown);
                                }
                                if (!isIsolated && !routeData.Contains(new int[] { col - 1, row, MakeRoute.lkUp }))
                                {
                                    isIsolated = BreakRoute(col - 1, row, MakeRoute.lkUp);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (row < gridDimensionY - 1 && indexH[(col - 1) + row * (gridDimensionX + 1) + gridDimensionX + 1] == -1 && !isInside[col - 1, row + 1])
                        {
                            return true;
                        }
                        if (row > 0 && indexH[(col - 1) + row * (gridDimensionX + 1)] == -1 && !isInside[col - 1, row - 1])
                        {
                            return true;
                        }
                    }
                }
            }
            else if (flags == MakeRoute.lkDown)
            {
                // Moving down uses the cell's bottom edge and the last row as the border. It
                // continues down, then right, then left. An inside cell below returns true when
                // its right or left edge is undrawn and the cell beside it is outside.
                if (indexH[index + gridDimensionX + 1] == 1)
                {
                    return false;
                }
                if (row == gridDimensionY - 1)
                {
                    if (orgRow != gridDimensionY - 1)
                    {
                        isIsolated = true;
                    }
                    else if (indexH[orgCol + orgRow * (gridDimensionX + 1) + gridDimensionX + 1] != 1)
                    {
                        isIsolated = true;
                    }
                }
                else if (!routeData.Contains(new int[] { col, row + 1, MakeRoute.lkDown }))
                {
                    if (!isInside[col, row + 1])
                    {
                        if ((!currentData[col, row + 1].Equals("3") || GetLoopCount(col, row + 1) < 2))
                        {
                            isIsolated = BreakRoute(col, row + 1, flags);
                            if (!isIsolated)
                            {
                                if (!routeData.Contains(new int[] { col, row + 1, MakeRoute.lkRight }))
                                {
                                    isIsolated = BreakRoute(col, row + 1, MakeRoute.lkRight);
                                }
                                if (!isIsolated && !routeData.Contains(new int[] { col, row + 1, MakeRoute.lkLeft }))
                                {
                                    isIsolated = BreakRoute(col, row + 1, MakeRoute.lkLeft);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (col < gridDimensionX - 1 && indexV[(col + 1) + (row + 1) * (gridDimensionX + 1)] == -1 && !isInside[col + 1, row + 1])
                        {
                            return true;
                        }
                        if (col > 0 && indexV[col + (row + 1) * (gridDimensionX + 1)] == -1 && !isInside[col - 1, row + 1])
                        {
                            return true;
                        }
                    }
                }
            }
            else if (flags == MakeRoute.lkUp)
            {
                // Moving up follows the same rules, using the top edge and row 0 as the border.
                if (indexH[index] == 1)
                {
                    return false;
                }
                if (row == 0)
                {
                    if (orgRow != 0)
                    {
                        isIsolated = true;
                    }
                    else if (indexH[orgCol + orgRow * (gridDimensionX + 1)] != 1)
                    {
                        isIsolated = true;
                    }
                }
                else if (!routeData.Contains(new int[] { col, row - 1, MakeRoute.lkUp }))
                {
                    if (!isInside[col, row - 1])
                    {
                        if ((!currentData[col, row - 1].Equals("3") || GetLoopCount(col, row - 1) < 2))
                        {
                            isIsolated = BreakRoute(col, row - 1, flags);
                            if (!isIsolated)
                            {
                                if (!routeData.Contains(new int[] { col, row - 1, MakeRoute.lkRight }))
                                {
                                    isIsolated = BreakRoute(col, row - 1, MakeRoute.lkRight);
                                }
                                if (!isIsolated && !routeData.Contains(new int[] { col, row - 1, MakeRoute.lkLeft }))
                                {
                                    isIsolated = BreakRoute(col, row - 1, MakeRoute.lkLeft);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (col < gridDimensionX - 1 && indexV[(col + 1) + (row - 1) * (gridDimensionX + 1)] == -1 && !isInside[col + 1, row - 1])
                        {
                            return true;
                        }
                        if (col > 0 && indexV[col + (row - 1) * (gridDimensionX + 1)] == -1 && !isInside[col - 1, row - 1])
                        {
                            return true;
                        }
                    }
                }
            }
            // Reached when no early return applied. The result is true only if a border was
            // reached or a deeper call returned true.
            return isIsolated;
        }
    }
}

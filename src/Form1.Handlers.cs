/*
 * Handles user input on the loop-puzzle window. In hand-entry mode (placeMode 1), keys and clicks
 * on the clue text boxes edit clues. In pattern mode (2), clicks mark inside cells. While playing
 * (3), canvas clicks toggle line segments. Each line click is appended to cvData as (col, row,
 * code), where code 0/1 is a horizontal line off/on and 2/3 a vertical line off/on. endCount is
 * how many records are in effect, so undo and redo only move endCount and rebuild the one affected
 * line from the records. ShowRecords then copies lineH/lineV into indexH/indexV, checks for a
 * solution and redraws. Toolbar and menu handlers pass work to the option, file and print
 * routines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace LoopPuzzle
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Pixel size of one cell on the canvas; canvas_MouseDown divides by it after removing the
        /// 6-pixel offset of the first point.
        /// </summary>
        private int cellSize;
        private double top0;
        private Graphics gr;
        private bool quitProcess;
        private bool unSolved;
        private bool tryOver;
        private bool solveMode;
        private bool easyPuzzle;
        /// <summary>
        /// Starts true because a fresh board has nothing to lose; textBox_TextChanged sets it false
        /// whenever a clue changes during hand entry.
        /// </summary>
        private bool saveData = true;
        private bool mouseDwn;
        /// <summary>
        /// Index of the selected clue box in textBox, or -1 when none is selected; textBox_KeyUp
        /// ignores arrow keys while it is -1.
        /// </summary>
        private int currentIndex = -1;
        private int orgCol;
        private int orgRow;
        private int timeCount;
        private int lineCount;
        /// <summary>
        /// Handed to OptionForm as the starting hint count and replaced by its HintCount when the
        /// dialog returns OK.
        /// </summary>
        private int hintCount = 60;
        private Random rand = new Random();
        private RouteList routeData = new RouteList();
        private Color lineColor = Color.Blue;
        private Color highlightColor = Color.Yellow;
        private Color backColor = Color.Lavender;
        private Color foreColor = Color.Red;
        private Color selectColor = Color.LightSkyBlue;
        private PrintDialog printDlg;
        private PrintPreviewDialog previewDlg;
        private int leftMargin = 100;
        private int rightMargin = 100;
        private int topMargin = 100;
        private int bottomMargin = 100;
        private PaperSize paperSize;
        private PaperKind paperKind = PaperKind.A4;
        private bool landScape;
        private string currentDirectry;
        private string lastFile = string.Empty;
        private FollowPlaceNumberDelegate followPlaceNumberDelegate;
        private FollowSolvePuzzleDelegate followSolvePuzzleDelegate;
        private SetStatusLabelDelegate setStatusLabelDelegate;

        /// <summary>
        /// BreakRoute がたどった (列, 行, 向き) の記録。Contains は中身で比べる
        /// </summary>
        private class RouteList : List<int[]>
        {
            /// <summary>
            /// Because this uses new rather than override, only calls made through a
            /// RouteList-typed reference compare contents; every entry must hold at least three
            /// elements.
            /// </summary>
            public new bool Contains(int[] route)
            {
                return Exists(r => r[0] == route[0] && r[1] == route[1] && r[2] == route[2]);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Form1()
        {
            // InitializeComponent はこの大きさでテキストボックスを作る
            gridDimensionX = 10;
            gridDimensionY = 10;
            InitializeComponent();
            // The three delegates are built once here and kept in fields, so later calls reuse the
            // same instances.
            followPlaceNumberDelegate = new FollowPlaceNumberDelegate(FollowPlaceNumberOnTable);
            followSolvePuzzleDelegate = new FollowSolvePuzzleDelegate(FollowSolvePuzzle);
            setStatusLabelDelegate = new SetStatusLabelDelegate(SetStatusLabel);
        }

        /// <summary>
        /// 起動時の初期設定
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Puzzle files default to a LoopPuzzle folder under the user's Documents; nothing here
            // creates that folder.
            currentDirectry = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LoopPuzzle");
            // プリンタがなくても起動できるよう、用紙は固定値で持つ
            paperSize = new PaperSize("A4", 827, 1169);
            // PaperSize uses hundredths of an inch, so 827 x 1169 is 8.27 x 11.69 inches; RawKind
            // tags this custom size with the A4 kind value.
            paperSize.RawKind = (int)paperKind;
            // Starts idle (-1), the state with no entry or play under way, before the first board
            // is built.
            placeMode = -1;
            ResizeGridDimension(0, gridDimensionX, gridDimensionY);
        }

        /// <summary>
        /// 画面サイズ変更時の再配置
        /// </summary>
        private void Form1_SizeChanged(object sender, EventArgs e)
        {
            if (isStart && WindowState != FormWindowState.Minimized)
            {
                RedrawCanvas();
            }
        }

        /// <summary>
        /// 終了時の処理
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A false result from QuitProcess(true), for example after the save prompt is
            // cancelled or the save fails, keeps the window open.
            if (!QuitProcess(true))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 未保存データの確認 (1:保存する, 2:キャンセル, その他:保存しない)
        /// </summary>
        private int ConfirmSaveData()
        {
            DialogResult dr = CustomMessageBox.Show(this, "データが保存されていません。\n保存しますか？", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Yes maps to 1 and Cancel to 2; No and any other result fall through to 0, meaning
            // close without saving.
            if (dr == DialogResult.Yes)
            {
                return 1;
            }
            else if (dr == DialogResult.Cancel)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// 中止
        /// </summary>
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            // Unlike closing, stopping ignores the result of QuitProcess.
            QuitProcess(false);
        }

        /// <summary>
        /// 終了
        /// </summary>
        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 入力出題で変わった数字をデータに反映
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            if (placeMode == 1)
            {
                // The box's position in textBox gives the cell: with gridDimensionX 10, index 23
                // is column 3, row 2.
                int index = Array.IndexOf(textBox, sender);
                currentData[index % gridDimensionX, index / gridDimensionX] = textBox[index].Text;
                saveData = false;
            }
        }

        /// <summary>
        /// 数字の入力 (0～3 のみ、Delete/Back で消去)
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            // Number-pad keys are shifted onto the top-row digits, so NumPad2 is then handled
            // exactly like D2.
            if (key >= Keys.NumPad0 && key <= Keys.NumPad3)
            {
                key = key - Keys.NumPad0 + Keys.D0;
            }
            if (placeMode == 1 && key >= Keys.D0 && key <= Keys.D3)
            {
                // Digit d is passed as d + 1, which keeps 0 free for the Delete/Back case below.
                SetCellValue(key - Keys.D0 + 1);
            }
            else if (placeMode == 1 && (key == Keys.Delete || key == Keys.Back))
            {
                SetCellValue(0);
            }
            // 矢印キー以外はテキストボックスに直接入れない
            if (key < Keys.Left || key > Keys.Down)
            {
                // Left, Up, Right and Down are consecutive Keys values, so this suppresses every
                // key but the arrows in all modes; digits never reach the box as typed text.
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// 矢印キーで隣のマスを選択
        /// </summary>
        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (placeMode != 1 || currentIndex < 0)
            {
                return;
            }
            // Splits the selected index into column and row the same way textBox_TextChanged does.
            int col = currentIndex % gridDimensionX;
            int row = currentIndex / gridDimensionX;
            switch (e.KeyCode)
            {
                case Keys.Left:
                    col--;
                    break;
                case Keys.Right:
                    col++;
                    break;
                case Keys.Up:
                    row--;
                    break;
                case Keys.Down:
                    row++;
                    break;
                default:
                    return;
            }
            // A move off the board is ignored rather than wrapped. With a 5-wide grid, Right then
            // Down from index 6 goes to 7 and then to 12.
            if (col >= 0 && col < gridDimensionX && row >= 0 && row < gridDimensionY)
            {
                // The old box is deselected before the new one is selected, so only one box shows
                // the selection.
                SelectTextBox(currentIndex, false);
                SelectTextBox(col + row * gridDimensionX, true);
            }
        }

        /// <summary>
        /// 入力出題ではマスを選択、パターン出題ではマスの内外を切り替える
        /// </summary>
        private void textBox_MouseDown(object sender, MouseEventArgs e)
        {
            int index = Array.IndexOf(textBox, sender);
            if (placeMode == 1)
            {
                SelectTextBox(currentIndex, false);
                SelectTextBox(index, true);
            }
            else if (placeMode == 2)
            {
                int col = index % gridDimensionX;
                int row = index / gridDimensionX;
                // Each click toggles the cell between inside (highlightColor) and outside
                // (backColor).
                isInside[col, row] = !isInside[col, row];
                textBox[index].BackColor = isInside[col, row] ? highlightColor : backColor;
            }
        }

        /// <summary>
        /// 点と点の間の近くを押すと、その線を引く／消す
        /// </summary>
        private void canvas_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDwn = true;
            // mouseDwn is set before this check, so it is true even for ignored clicks. Clicks do
            // nothing outside play mode, after a solve when isNext is false, or while the worker
            // thread runs.
            if (placeMode != 3 || (allSolved && !isNext) || (currentThread != null && currentThread.IsAlive))
            {
                return;
            }
            // 線は点 (i*cellSize+6, j*cellSize+6) から次の点まで
            double x = (e.X - 6) / (double)cellSize;
            double y = (e.Y - 6) / (double)cellSize;
            // Floor gives the cell the point lies in, and Round the nearest grid line. With
            // cellSize 30 and a click at (50, 8), x = 1.47 and y = 0.07, so col 1, nearRow 0, dx
            // 0.47, dy 0.07: horizontal segment lineH[1,0].
            int col = (int)Math.Floor(x);
            int row = (int)Math.Floor(y);
            int nearCol = (int)Math.Round(x);
            int nearRow = (int)Math.Round(y);
            double dx = Math.Abs(x - nearCol);
            double dy = Math.Abs(y - nearRow);
            int[] record;
            // A click counts only within a quarter cell of a line, on whichever axis is closer.
            // nearRow may equal gridDimensionY because there are gridDimensionY + 1 rows of
            // points.
            if (dy <= dx && dy < 0.25 && col >= 0 && col < gridDimensionX && nearRow >= 0 && nearRow <= gridDimensionY)
            {
                lineH[col, nearRow] = !lineH[col, nearRow];
                record = new int[] { col, nearRow, lineH[col, nearRow] ? 1 : 0 };
            }
            else if (dx < dy && dx < 0.25 && row >= 0 && row < gridDimensionY && nearCol >= 0 && nearCol <= gridDimensionX)
            {
                lineV[nearCol, row] = !lineV[nearCol, row];
                // Vertical records use codes 2 and 3, so code / 2 tells the orientation and code %
                // 2 the new on/off state.
                record = new int[] { nearCol, row, lineV[nearCol, row] ? 3 : 2 };
            }
            else
            {
                return;
            }
            // 元に戻した先の記録は捨てる
            cvData.RemoveRange(endCount, cvData.Count - endCount);
            cvData.Add(record);
            // Both counters now cover every record, which disables redo in ShowRecords.
            endCount = maxUndo = cvData.Count;
            cvCount = cvData.Count - 1;
            ShowRecords();
        }

        private void canvas_MouseUp(object sender, MouseEventArgs e)
        {
            mouseDwn = false;
        }

        /// <summary>
        /// 元に戻る
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            if (endCount > 0)
            {
                // Undo only shortens the effective history; SetRecordLine then works out what that
                // line looked like without the dropped record.
                endCount--;
                SetRecordLine(cvData[endCount]);
            }
        }

        /// <summary>
        /// やり直し
        /// </summary>
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            if (endCount < maxUndo)
            {
                endCount++;
                // Redo re-applies the record at the new end of the effective history.
                SetRecordLine(cvData[endCount - 1]);
            }
        }

        /// <summary>
        /// 記録の線を、表示する記録 (先頭から endCount 件) の中での最後の状態にする
        /// </summary>
        private void SetRecordLine(int[] record)
        {
            bool on = false;
            // The last earlier record for the same segment and orientation wins; if there is none,
            // the line is off. For records {1,0,1},{1,0,0} with endCount 1, lineH[1,0] goes back
            // on.
            for (int k = 0; k < endCount; k++)
            {
                if (cvData[k][0] == record[0] && cvData[k][1] == record[1] && cvData[k][2] / 2 == record[2] / 2)
                {
                    on = (cvData[k][2] % 2 == 1);
                }
            }
            if (record[2] < 2)
            {
                lineH[record[0], record[1]] = on;
            }
            else
            {
                lineV[record[0], record[1]] = on;
            }
            // 元に戻る／やり直しも線を引くのと同じに描く (次解答の表示の終わりとして時計を止めない)
            mouseDwn = true;
            ShowRecords();
            mouseDwn = false;
        }

        /// <summary>
        /// 記録を endCount 件まで表示し、引いた線で解けていれば時計を止めて内側を表示する
        /// </summary>
        private void ShowRecords()
        {
            // Marks lines as 1 and empty places as -1 before the solve check and the redraw.
            SetIndexFromLine(-1);
            if (IsAllSolved())
            {
                // 内側の判定は線のない所を 0 として行う
                SetIndexFromLine(0);
                // GetIsInside runs on the 0-marked copy, and the -1 marking is then restored for
                // drawing.
                GetIsInside();
                SetIndexFromLine(-1);
                EnableTimer(false);
            }
            DrawLinkLine1(endCount);
            toolStripButton[5].Enabled = (endCount > 0);
            // Undo is enabled while any record is in effect, and redo while some remain beyond
            // endCount.
            toolStripButton[6].Enabled = (endCount < maxUndo);
        }

        /// <summary>
        /// 盤面の線 (lineH/lineV) を indexH/indexV に写す (線のない所は off)
        /// </summary>
        private void SetIndexFromLine(int off)
        {
            for (int j = 0; j < gridDimensionY + 1; j++)
            {
                for (int i = 0; i < gridDimensionX + 1; i++)
                {
                    // Points are flattened row by row with gridDimensionX + 1 per row. With
                    // gridDimensionX 10, lineH[3,2] goes to index 25. Both line arrays are read
                    // over (gridDimensionX + 1) x (gridDimensionY + 1) places.
                    indexH[i + j * (gridDimensionX + 1)] = lineH[i, j] ? 1 : off;
                    indexV[i + j * (gridDimensionX + 1)] = lineV[i, j] ? 1 : off;
                }
            }
        }

        /// <summary>
        /// オプション設定
        /// </summary>
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            // Step answers are on for any solveType except 1, and OK maps them back to 0 or 1.
            OptionForm dlg = new OptionForm(gridDimensionX, gridDimensionY, hintCount, solveType != 1);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                hintCount = dlg.HintCount;
                solveType = dlg.StepAnswer ? 0 : 1;
                if (dlg.GridX != gridDimensionX || dlg.GridY != gridDimensionY)
                {
                    // The board is rebuilt only when the size really changed; placeMode goes idle
                    // first, as at startup.
                    placeMode = -1;
                    ResizeGridDimension(2, dlg.GridX, dlg.GridY);
                }
            }
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
            // disposed here after its values are read.
            dlg.Dispose();
        }

        /// <summary>
        /// ヘルプ
        /// </summary>
        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            string help = "【遊び方】\n" +
                "点と点の間に線を引いて、1つの輪(ループ)を作ります。\n" +
                "数字は、そのマスの4辺のうち線を引く辺の数です。線は交差も枝分かれもしません。\n" +
                "点と点の間をクリックすると線を引き、もう一度クリックすると消します。\n" +
                "輪が完成すると時計が止まり、輪の内側に色が付きます。\n\n" +
                "【ボタン】\n" +
                "自動出題: 新しいパズルを作ります。\n" +
                "入力出題: マスをクリックして数字(0～3)を入力し、「出題完了」で出題します。\n" +
                "パターン出題: マスをクリックして内側を塗り、「出題完了」でその形の輪のパズルを作ります。\n" +
                "次解答: 解答を10手ずつ表示します。\n" +
                "全解答: 解答をすべて表示します。\n" +
                "解答クリア: 表示した解答を消します。\n" +
                "B / 0～3: 入力出題で、選んだマスの数字を消す／入力します。\n\n" +
                "【ツールバー】\n" +
                "データ読込／データ保存: パズルをファイルから読み込む／ファイルに保存します。\n" +
                "ページ設定／印刷プレビュー／印刷: 盤面を印刷します。\n" +
                "元に戻る／やり直し: 引いた線や表示した解答を1手戻す／進めます。\n" +
                "中止: 出題や解答の処理を中止します。\n" +
                "オプション設定: 盤面の大きさ、ヒントの数、次解答を使うかを設定します。\n" +
                "終了: プログラムを終了します。";
            CustomMessageBox.Show(this, help, "ヘルプ", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// データ読込
        /// </summary>
        private void 読込ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportData();
        }

        /// <summary>
        /// データ保存
        /// </summary>
        private void 保存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportData();
        }

        /// <summary>
        /// ページ設定
        /// </summary>
        private void ページ設定ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnSetPage();
        }

        /// <summary>
        /// 印刷プレビュー
        /// </summary>
        private void プレビューToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // OnPrint takes 0 for the preview and 1 for printing.
            OnPrint(0);
        }

        /// <summary>
        /// 印刷
        /// </summary>
        private void 印刷ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnPrint(1);
        }
    }
}

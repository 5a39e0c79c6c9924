/*
 * Lays out, draws, loads, saves and prints a loop-puzzle board whose cells are numbered text boxes
 * over a PictureBox canvas. ChangeFormSize derives cellSize from the client area and places the
 * buttons, canvas and text boxes. DrawCanvas paints cell backgrounds, numbers and corner dots.
 * DrawLinkLine and DrawLinkLine1 first paint line segments into a fresh bitmap and then call
 * DrawCanvas on top of them. Shared fields carry the state between these methods: lineH/lineV
 * segment flags, indexH/indexV and their org copies, currentData, isInside, placeMode and
 * buttonEnabled, which EnableButtons applies. ImportData reads the GZip, Shift_JIS format that
 * ExportData writes, then starts SolveAllAtOnce on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LoopPuzzle
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Flags 0 means startup, 1 means resize and 2 means load. On startup a size is derived
        /// from the grid dimensions; otherwise the current ClientSize is used. cellSize is then
        /// taken from whichever axis is tighter. The canvas is always rebuilt, and every button and
        /// text box is repositioned around it.
        /// </summary>
        private void ChangeFormSize(int flags)
        {
            //flags: 0:起動時, 1:サイズ変更時:, 2:読み込み時
            double dWidth, dHeight, gap, top, left, currentFontSize;
            Font font;

            if (flags == 0)
            {
                // Example for a 10x10 grid at startup: formWidth is (0.5+0.5)*400 = 400, dWidth is
                // 400*10/10+200 = 600, and formHeight is 600, which is not above 600, so it stays
                // 600.
                formWidth = (gridDimensionX * 0.05 + 0.5) * 400;
                dWidth = formWidth * gridDimensionY / gridDimensionX + 200;
                formHeight = (gridDimensionY * 0.05 + 0.5) * 600;
                if (formHeight > dWidth) {
                    formHeight = dWidth;
                }
            }
            else
            {
                // On resize or load, the text boxes and the old canvas come off the form first. A
                // new canvas is built below, and the boxes are re-added to it only in some modes.
                for (int i = 0; i < textBox.Length; i++)
                {
                    Controls.Remove(textBox[i]);
                }
                Controls.Remove(canvas);
                formHeight = ClientSize.Height;
                formWidth = ClientSize.Width;
            }

            double width;
            double height;

            if (flags == 0)
            {
                width = formWidth * 0.94;
            }
            else
            {
                // Outside startup, 20 pixels are taken off the client width before the 94% share
                // is applied.
                width = (formWidth - 20) * 0.94;
            }
            height = formHeight * 0.75;
            // The smaller per-cell share wins, so the grid fits both ways; the cast truncates.
            // Continuing the 10x10 example: width is 376 and height is 450. Since 37.6 < 45,
            // cellSize becomes 37.
            if (width / gridDimensionX < height / gridDimensionY)
            {
                cellSize = (int)(width / gridDimensionX);
            }
            else
            {
                cellSize = (int)(height / gridDimensionY);
            }

            // At startup the client area is shrunk to fit the grid exactly, plus 43 pixels across
            // and 198 down. It is still kept at least 20 pixels wider than buttons 0–2 plus 60% of
            // button 10. For cellSize 37 on a 10x10 grid that gives 413 by 568.
            if (flags == 0)
            {
                formWidth = cellSize * gridDimensionX + 3 + 40;
                formHeight = cellSize * gridDimensionY + 3 + 195;

                width = button[0].Width + button[1].Width + button[2].Width + button[10].Width * 0.6;
                formWidth = formWidth < (width + 20) ? width + 20 : formWidth;
            }
            dHeight = button[6].Height;
            top = toolStrip1.Bottom + 10;
            ClientSize = new Size((int)formWidth, (int)formHeight);

            // The gap between buttons is 30% of button 6's width. The top row is centred using
            // button 6 plus four widths of button 7 and four gaps, then laid left to right from
            // button 6 to the last button.
            dWidth = button[6].Width;
            gap = dWidth * 0.3;
            width = button[6].Width + button[7].Width * 4 + gap * 4;
            button[6].Location = new Point((int)((formWidth - width) / 2), (int)top);
            for (int i = 7; i < button.Length; i++)
            {
                button[i].Location = new Point(button[i - 1].Right + (int)gap, (int)top);
            }

            // top0 keeps the canvas top so that ImportData can place text boxes over the same area
            // on the form.
            top0 = top + 40;

            canvas = new PictureBox();
            // The extra 10 pixels each way leave room for the 10-pixel dot that DrawCanvas puts at
            // the last corner, which starts at gridDimension*cellSize.
            canvas.ClientSize = new Size(gridDimensionX * cellSize + 10, gridDimensionY * cellSize + 10);
            canvas.MouseDown += new MouseEventHandler(canvas_MouseDown);
            canvas.MouseUp += new MouseEventHandler(canvas_MouseUp);

            canvas.Location = new Point((int)((formWidth - canvas.Width) * 0.5), (int)top0);
            Controls.Add(canvas);

            // The font is cellSize/2.2 for most sizes, cellSize/2 when cellSize is 35 or 36, and 1
            // only when cellSize is below 2.2. For example, cellSize 37 gives about 16.8 and
            // cellSize 40 gives about 18.2.
            if (cellSize > 36 || (cellSize < 35 && cellSize >= 2.2))
            {
                currentFontSize = cellSize / 2.2;
            }
            else if (cellSize >= 35)
            {
                currentFontSize = cellSize / 2;
            }
            else
            {
                currentFontSize = 1;
            }
            // Sizes above 18 points use regular weight; smaller sizes are bold. With the example
            // above, 16.8 is bold and 18.2 is regular.
            if (currentFontSize > 18)
            {
                font = new Font("MS UI Gothic", (float)currentFontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
            }
            else
            {
                font = new Font("MS UI Gothic", (float)currentFontSize, FontStyle.Bold, GraphicsUnit.Point, 128);
            }

            // Boxes are laid out row-major, with i = col + row*gridDimensionX. Each box is
            // cellSize-8 square and is followed by an 8-pixel gap, so it advances exactly one
            // cellSize from its left or upper neighbour. That lines it up with the squares
            // DrawCanvas fills at cellSize*i+10.
            for (int i = 0; i < textBox.Length; i++)
            {
                textBox[i].Font = font;
                textBox[i].Width = cellSize - 8;
                textBox[i].Height = cellSize - 8;
                int col = i % gridDimensionX;
                int row = i / gridDimensionX;
                if (row == 0)
                {
                    top = 10;
                }
                else
                {
                    top = textBox[i - gridDimensionX].Bottom + 8;
                }
                if (col == 0)
                {
                    left = 10;
                }
                else
                {
                    left = textBox[i - 1].Right + 8;
                }
                textBox[i].Location = new Point((int)left, (int)top);
                textBox[i].ForeColor = SystemColors.WindowText;
                // Boxes go onto the canvas only when placeMode is not -1, 0 or 3. In those modes
                // they stay off the form, and the numbers are seen only as DrawCanvas paints them.
                if (placeMode != 3 && placeMode != 0 && placeMode != -1)
                {
                    canvas.Controls.Add(textBox[i]);
                }
            }

            // Buttons 0–2 form a centred row one button height below the canvas. Buttons 3–5 form
            // a second centred row 1.3 button heights further down.
            width = button[0].Width + button[1].Width + button[2].Width + gap * 2;
            top = canvas.Bottom + dHeight;
            button[0].Location = new Point((int)((formWidth - width) / 2), (int)top);
            top = button[0].Top;
            for (int i = 1; i < 3; i++)
            {
                button[i].Location = new Point(button[i - 1].Right + (int)gap, (int)top);
            }

            width = button[3].Width + button[4].Width + button[5].Width + gap * 2;
            top = top + (int)(1.3f * dHeight);
            button[3].Location = new Point((int)((formWidth - width) / 2), (int)top);
            top = button[3].Top;
            for (int i = 4; i < 6; i++)
            {
                button[i].Location = new Point(button[i - 1].Right + (int)gap, (int)top);
            }
            // フォームの AutoSize の代わりに、下段のボタンとステータスバーが収まるまで広げる
            if (button[3].Bottom + statusStrip1.Height > ClientSize.Height)
            {
                ClientSize = new Size(ClientSize.Width, button[3].Bottom + statusStrip1.Height);
            }
        }

        /// <summary>
        /// Repaints the canvas with cells, numbers and dots but no line segments. It then clears
        /// all four segment flag arrays, which must be at least (gridDimensionX+1) by
        /// (gridDimensionY+1).
        /// </summary>
        private void ClearTableModification()
        {
            Bitmap bitmap;

            bitmap = new Bitmap(canvas.Width, canvas.Height);

            gr = Graphics.FromImage(bitmap);
            gr.Clear(Color.White);
            DrawCanvas(gr, PointF.Empty);

            canvas.Image = bitmap;

            for (int j = 0; j < gridDimensionY + 1; j++)
            {
                for (int i = 0; i < gridDimensionX + 1; i++)
                {
                    if (lineH[i, j])
                    {
                        lineH[i, j] = false;
                    }
                    if (lineV[i, j])
                    {
                        lineV[i, j] = false;
                    }
                    if (textBlockH[i, j])
                    {
                        textBlockH[i, j] = false;
                    }
                    if (textBlockV[i, j])
                    {
                        textBlockV[i, j] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Flags 0 clears the numbers and the inside marks, 1 only the inside marks and cell
        /// colours, and 2 only the numbers. The corner-indexed arrays are reset for every corner,
        /// including the last row and column. Those corners are then skipped for cell data because
        /// there is no cell there.
        /// </summary>
        private void ResetNumberTable(int flags)
        {
            int index;

            for (int j = 0; j < gridDimensionY + 1; j++)
            {
                for (int i = 0; i < gridDimensionX + 1; i++)
                {
                    index = i + j * (gridDimensionX + 1);
                    orgindexH[index] = indexH[index] = -1;
                    orgindexV[index] = indexV[index] = -1;
                    if (j == gridDimensionY || i == gridDimensionX)
                    {
                        continue;
                    }
                    if (flags == 0 || flags == 2)
                    {
                        // index counts corners in rows one wider than the cell grid, so
                        // subtracting j turns it into a cell index. With gridDimensionX = 5, cell
                        // (2,1) has corner index 2+1*6 = 8, and 8-1 = 7, which equals 2+1*5.
                        textBox[index - j].Text = string.Empty;
                        currentData[i, j] = tempData[i, j] = orgData[i, j] = string.Empty;
                    }
                    if (flags < 2)
                    {
                        isInside[i, j] = orgInside[i, j] = false;
                        textBox[index - j].BackColor = backColor;
                    }
                }
            }
        }

        //表全体を描く
        private void DrawCanvas(Graphics gr, PointF po)
        {
            // Cells are filled lavender by default. They get highlightColor in placeMode 2 when
            // inside, or in placeMode 3 when solved and inside while either no stepping is pending
            // or endCount has reached the end of cvData.
            for (int k = 0; k < textBox.Length; k++)
            {
                int i = k % gridDimensionX;
                int j = k / gridDimensionX;
                Brush brush = new SolidBrush(Color.Lavender);
                if ((placeMode == 2 && isInside[i, j])
                    || (placeMode == 3 && allSolved && isInside[i, j] && (!isNext || endCount == cvData.Count)))
                {
                    brush.Dispose();
                    brush = new SolidBrush(highlightColor);
                }
                gr.FillRectangle(brush, new Rectangle(new Point((int)po.X + i * cellSize + 10, (int)po.Y + j * cellSize + 10),
                    new Size(cellSize - 8, cellSize - 8)));
                brush.Dispose();
                // A number is painted only when the cell's text box is not empty, but the string
                // painted comes from currentData, so the two have to be kept in step. It is
                // centred in the cell using MeasureString, plus a 6-pixel offset.
                if (!(textBox[k].Text.Equals(string.Empty)))
                {
                    Color fc;
                    // The solved colour uses the same condition as the highlight fill above; every
                    // other number is navy.
                    if (allSolved && isInside[i, j] && (!isNext || endCount == cvData.Count))
                    {
                        fc = foreColor;
                    }
                    else
                    {
                        fc = Color.Navy;
                    }
                    SizeF size = gr.MeasureString(currentData[i, j], textBox[0].Font);
                    brush = new SolidBrush(fc);
                    gr.DrawString(currentData[i, j], textBox[0].Font, brush, new PointF(po.X + i * cellSize +
                        (cellSize - size.Width) / 2 + 6, po.Y + j * cellSize + (cellSize - size.Height) / 2 + 6));
                    brush.Dispose();
                }
            }

            // A 10-pixel dot is drawn at every grid corner, (gridDimensionX+1)*(gridDimensionY+1)
            // of them. They are drawn after the cells so they sit on top.
            for (int j = 0; j <= gridDimensionY; j++)
            {
                for (int i = 0; i <= gridDimensionX; i++)
                {
                    gr.FillEllipse(Brushes.Navy, (int)po.X + i * cellSize, (int)po.Y + j * cellSize, 10, 10);
                }
            }
        }

        //表全体を描く
        private void DrawLinkLine(Point po, bool redraw)
        {
            // Each corner owns the horizontal segment to its right and the vertical segment below
            // it. Set segments are painted in lineColor and unset ones in the canvas background.
            // DrawCanvas then paints the cells and dots over their ends, and the old image is
            // disposed only once the new bitmap is ready.
            Bitmap bitmap;
            int index;

            bitmap = new Bitmap(canvas.Width, canvas.Height);

            gr = Graphics.FromImage(bitmap);
            gr.Clear(Color.White);

            for (int j = 0; j < gridDimensionY + 1; j++)
            {
                for (int i = 0; i < gridDimensionX + 1; i++)
                {
                    index = i + j * (gridDimensionX + 1);
                    // && binds tighter than ||, so this reads (not redraw and indexH is 1) or
                    // (redraw and lineH is set). With redraw false, lineH is rebuilt from indexH.
                    // With redraw true, the existing flags are simply repainted.
                    if (!redraw && indexH[index] == 1 || (redraw && lineH[i, j]))
                    {
                        lineH[i, j] = true;
                        gr.DrawLine(new Pen(lineColor, 5), po.X + i * cellSize + 6, po.Y + j * cellSize + 6,
                            po.X + (i + 1) * cellSize + 6, po.Y + j * cellSize + 6);
                    }
                    else if (!redraw && indexH[index] != 1 || (redraw && !lineH[i, j]))
                    {
                        lineH[i, j] = false;
                        gr.DrawLine(new Pen(canvas.BackColor, 5), po.X + i * cellSize + 6, po.Y + j * cellSize + 6,
                            po.X + (i + 1) * cellSize + 6, po.Y + j * cellSize + 6);
                    }
                    // The vertical check follows the same rule as the horizontal one, with indexV
                    // feeding lineV.
                    if (!redraw && indexV[index] == 1 || (redraw && lineV[i, j]))
                    {
                        lineV[i, j] = true;
                        gr.DrawLine(new Pen(lineColor, 5), po.X + i * cellSize + 6, po.Y + j * cellSize + 6,
                            po.X + i * cellSize + 6, po.Y + (j + 1) * cellSize + 6);
                    }
                    else if (!redraw && indexV[index] != 1 || (redraw && !lineV[i, j]))
                    {
                        lineV[i, j] = false;
                        gr.DrawLine(new Pen(canvas.BackColor, 5), po.X + i * cellSize + 6, po.Y + j * cellSize + 6,
                            po.X + i * cellSize + 6, po.Y + (j + 1) * cellSize + 6);
                    }
                }
            }

            DrawCanvas(gr, po);
            gr.Dispose();

            canvas.Image?.Dispose();
            canvas.Image = bitmap;
        }

        //ポイントを描く
        private void DrawLinkLine1(int end)
        {
            // Replays the first end entries of cvData, each [col, row, d]. d 0 clears a horizontal
            // segment, 1 sets one, 2 clears a vertical one and 3 sets one. Each change applies
            // only when indexH/indexV or its org copy agrees with it. Entries are drawn with no
            // offset, matching DrawCanvas at PointF.Empty.
            Bitmap bitmap;
            int col, row;
            int index;

            bitmap = new Bitmap(canvas.Width, canvas.Height);

            gr = Graphics.FromImage(bitmap);
            gr.Clear(Color.White);

            for (int k = 0; k < end; k++)
            {
                // An end larger than the list stops at the last entry. For example, end 7 with 5
                // entries replays just those 5.
                if (k >= cvData.Count)
                {
                    break;
                }
                col = cvData[k][0];
                row = cvData[k][1];
                int d = cvData[k][2];
                index = col + row * (gridDimensionX + 1);
                if (d == 0)
                {
                    if (orgindexH[index] == -1 || indexH[index] == -1)
                    {
                        lineH[col, row] = false;
                        gr.DrawLine(new Pen(canvas.BackColor, 5), col * cellSize + 6, row * cellSize + 6, (col + 1) * cellSize + 6, row * cellSize + 6);
                    }
                }
                if (d == 1)
                {
                    if (orgindexH[index] == 1 || indexH[index] == 1)
                    {
                        lineH[col, row] = true;
                        gr.DrawLine(new Pen(lineColor, 5), col * cellSize + 6, row * cellSize + 6, (col + 1) * cellSize + 6, row * cellSize + 6);
                    }
                }
                if (d == 2)
                {
                    if (orgindexV[index] == -1 || indexV[index] == -1)
                    {
                        lineV[col, row] = false;
                        gr.DrawLine(new Pen(canvas.BackColor, 5), col * cellSize + 6, row * cellSize + 6, col * cellSize + 6, (row + 1) * cellSize + 6);
                    }
                }
                if (d == 3)
                {
                    if (orgindexV[index] == 1 || indexV[index] == 1)
                    {
                        lineV[col, row] = true;
                        gr.DrawLine(new Pen(lineColor, 5), col * cellSize + 6, row * cellSize + 6, col * cellSize + 6, (row + 1) * cellSize + 6);
                    }
                }
            }

            // The final step is reached only when the mouse is up, the whole list has been
            // replayed and maxUndo does not exceed its length. Buttons 0–2 are then enabled, plus
            // button 5 when cvData has entries, and toolstrip button 5 is enabled. The timer is
            // stopped.
            if (!mouseDwn && end == cvData.Count && maxUndo <= cvData.Count)
            {
                buttonEnabled.Clear();
                for (int i = 0; i < button.Length; i++)
                {
                    if (i < 3)
                    {
                        buttonEnabled.Add(i);
                    }
                    if (solveType != 1 || i != 3)
                    {
                        if (i == 5)
                        {
                            if (cvData.Count > 0)
                            {
                                buttonEnabled.Add(i);
                            }
                        }
                    }
                }
                EnableButtons();
                if (!(toolStripButton[5].Enabled))
                {
                    toolStripButton[5].Enabled = true;
                }
                EnableTimer(false);
            }

            DrawCanvas(gr, PointF.Empty);
            gr.Dispose();

            canvas.Image?.Dispose();
            canvas.Image = bitmap;
        }

        /// <summary>
        /// Stops any running worker thread and sets quitProcess. With exit true it may ask to save
        /// and returns false when saving fails or the user cancels, so the caller must not close
        /// the form in that case. Otherwise it disposes the timer.
        /// </summary>
        private bool QuitProcess(bool exit)
        {
            if (currentThread != null)
                if (currentThread.IsAlive) {
                    currentThread.Abort();
                }

            quitProcess = true;
            Cursor = Cursors.Arrow;

            if (exit)
            {
                if (!saveData)
                {
                    // An answer of 1 exports first, and a failed or cancelled export keeps the
                    // form open. An answer of 2 cancels the quit. Any other answer quits without
                    // saving.
                    int answer = ConfirmSaveData();
                    if (answer == 1)
                    {
                        if (!ExportData())
                        {
                            return false;
                        }
                    }
                    else if (answer == 2)
                    {
                        return false;
                    }
                }
                timer1.Dispose();
            }
            if (!exit)
            {
                // Modes 0 and 2 drop the entered numbers. Mode 2 also restores the label of button
                // 2.
                if (placeMode == 0 || placeMode == 2)
                {
                    for (int i = 0; i < gridDimensionY; i++)
                    {
                        for (int j = 0; j < gridDimensionX; j++)
                        {
                            currentData[j, i] = tempData[j, i] = string.Empty;
                        }
                    }
                    if (placeMode == 2)
                    {
                        button[2].Text = "パターン出題(&P)";
                    }
                }
                // Every mode other than 2 and 3 stops the timer and falls back to placeMode -1.
                if (placeMode != 3 && placeMode != 2)
                {
                    EnableTimer(false);
                    placeMode = -1;
                }

                buttonEnabled.Clear();
                // placeMode is read after the reset above; modes 2 and 3 are left unchanged by it.
                // Mode 3 enables buttons 0–4, leaving out 3 when solveType is 1. Every other mode
                // enables buttons 0–2.
                int allBtn = placeMode == 3 ? 5 : 3;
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
                for (int i = 0; i < toolStripButton.Length; i++)
                {
                    // Toolstrip buttons 1, 5, 6 and 7 are disabled and all others are enabled.
                    if (i == 1 || i > 4 && i < 8)
                    {
                        toolStripButton[i].Enabled = false;
                    }
                    else
                    {
                        toolStripButton[i].Enabled = true;
                    }
                }
                SetStatusLabel(1, "スレッドを中止しました。");
                SetStatusLabel(2, "");
            }
            return true;
        }

        //データを読み込む
        private void ImportData()
        {
            int pm;
            bool err;
            List<string> dt;
            string fileName;

            if (!saveData)
            {
                int answer = ConfirmSaveData();
                if (answer == 1)
                {
                    if (!ExportData())
                    {
                        return;
                    }
                }
                else if (answer == 2)
                {
                    return;
                }
            }

            // placeMode is held at -1 while loading. Every cancel and failure path restores the
            // saved value pm, while success sets it to 3.
            pm = placeMode;
            placeMode = -1;
            err = false;

            dt = new List<string>();

            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Title = "データ読込";
            ofd.FileName = "";
            ofd.Filter = "dat ファイル (*.dat)|*.dat|すべてのファイル (*.*)|*.*";
            ofd.InitialDirectory = currentDirectry;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                fileName = ofd.FileName;
            }
            else
            {
                fileName = string.Empty;
                placeMode = pm;
                return;
            }
            try
            {
                // The whole file is read in one call, and a short read is reported as a failure.
                // The bytes are then GZip-decompressed one byte at a time and decoded as
                // Shift_JIS.
                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                Byte[] bs = new Byte[fs.Length];
                int byteLength = fs.Read(bs, 0, bs.Length);
                fs.Close();

                if (byteLength != bs.Length)
                {
                    SetStatusLabel(1, "読み込みに失敗しました。");
                    placeMode = pm;
                    return;
                }

                MemoryStream ms = new MemoryStream(bs);

                GZipStream zipped = new GZipStream(ms, CompressionMode.Decompress);
                int buf;
                List<int> originalData = new List<int>();

                buf = zipped.ReadByte();
                if (buf >= 0) {
                    originalData.Add(buf);
                }

                while (true)
                {
                    buf = zipped.ReadByte();
                    if (buf < 0)
                    {
                        break;
                    }
                    originalData.Add(buf);
                }

                Byte[] buffer = new Byte[originalData.Count];
                for (int i = 0; i < originalData.Count; i++)
                {
                    buffer[i] = (Byte)originalData[i];
                }

                zipped.Close();
                ms.Close();

                string s = enc.GetString(buffer);
                // Trimming removes the trailing newline that would otherwise add an empty last
                // line. The text is then split on '\n' only.
                s = s.Trim();
                string[] lines = s.Split('\n');

                string key = lines[0];
                if (key.Contains("#SlitherLink Data"))
                {
                    // The grid size is read between the first '(' and ')' and split on 'x'. A
                    // header written as "#SlitherLink Data(5x4)#" yields width 5 and height 4. Any
                    // exception from a malformed header lands in the catch below.
                    string[] tmp = key.Substring(key.IndexOf('(') + 1, key.IndexOf(')') - key.IndexOf('(') - 1).Split('x');
                    int width = int.Parse(tmp[0]);
                    int height = int.Parse(tmp[1]);
                    // The data line must follow with its "Dat1:" prefix and no more values than
                    // cells; anything else is reported by the catch below.
                    if (lines.Length < 2 || lines[1].Length < 5 || lines[1].Split(',').Length > width * height)
                    {
                        throw new FormatException("データを読み込めません");
                    }

                    // The grid is resized before any cell is filled, so that textBox and
                    // currentData match the file's dimensions.
                    if (width != gridDimensionX || height != gridDimensionY)
                    {
                        ResizeGridDimension(2, width, height);
                    }
                    // dt keeps every line after the header, but only dt[0], the data line, is
                    // used.
                    for (int i = 1; i < lines.Length; i++)
                    {
                        dt.Add(lines[i]);
                    }
                }
                else
                {
                    err = true;
                    placeMode = pm;
                    CustomMessageBox.Show(this, "データを読み込めません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception ex)
            {
                err = true;
                placeMode = pm;
                CustomMessageBox.Show(this, ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // On success, all values are cleared, then the file's values are written row-major.
            // For width 5, value 7 goes to column 2, row 1. Array.Copy on the two-dimensional
            // arrays copies their flattened contents, so tempData and orgData must have the same
            // shape as currentData.
            if (!err)
            {
                cvMode = -1;
                ResetNumberTable(0);

                // Substring(5) skips the "Dat1:" prefix.
                string[] strArray = dt[0].Substring(5).Split(',');
                for (int i = 0; i < strArray.Length; i++)
                {
                    currentIndex = i;
                    textBox[i].Text = currentData[i % gridDimensionX, i / gridDimensionX] = strArray[i];
                }
                Array.Copy(currentData, tempData, currentData.Length);
                Array.Copy(currentData, orgData, currentData.Length);

                // If the boxes sit on the canvas, they are moved onto the form itself. They start
                // 15 pixels below top0, centred from the canvas width, and each steps 4 pixels
                // past its neighbour.
                if (canvas.Controls.Contains(textBox[0]))
                {
                    for (int i = 0; i < textBox.Length; i++)
                    {
                        canvas.Controls.Remove(textBox[i]);
                        int left, top;
                        int colMod = i % gridDimensionX;
                        if (i / gridDimensionX == 0)
                        {
                            top = (int)(top0 + 15);
                        }
                        else
                        {

                            top = textBox[i - gridDimensionX].Bottom + 4;
                        }
                        if (colMod == 0)
                        {
                            left = (int)((formWidth - cellSize * gridDimensionX) * 0.5 + 5);
                        }
                        else
                        {
                            left = textBox[i - 1].Right + 4;
                        }
                        textBox[i].Location = new Point(left, top);
                        Controls.Add(textBox[i]);
                    }
                }

                Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height);
                gr = Graphics.FromImage(bitmap);
                gr.Clear(Color.White);
                DrawCanvas(gr, Point.Empty);
                canvas.Image = bitmap;

                // The puzzle now enters mode 3 with all undo and step counters reset and every
                // button disabled. Only toolstrip button 7 stays usable while the checking thread
                // runs.
                placeMode = 3;
                undoCount = maxUndo = redoCount = cvCount = endCount = 0;
                isNext = orgIsNext = solveMode = allSolved = quitProcess = tryOver = false;

                buttonEnabled.Clear();
                EnableButtons();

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
                // The first empty cell becomes current and read-only before checking starts.
                SetCurrentCell();

                SetStatusLabel(1, "パズル検証中...");
                EnableTimer(true);
                Cursor = Cursors.WaitCursor;
                // SolveAllAtOnce runs on its own thread, with the timer running and a wait cursor
                // shown. QuitProcess is the path that stops it.
                currentThread = new Thread(SolveAllAtOnce);
                currentThread.Start();
            }
            dt.Clear();
        }

        //データを書き出す
        public bool ExportData()
        {
            //SaveFileDialogクラスのインスタンスを作成
            SaveFileDialog sfd = new SaveFileDialog();

            //オブジェクトが作成されるときにダイアログ ボックスが表示されないようにするには
            //、CreatePrompt プロパティに false を設定します。
            sfd.CreatePrompt = true;
            //OverwritePromptプロパティ
            //OverwritePromptプロパティにbool型の値を設定します。
            //trueならば、上書きするファイルを指定した時に警告を表示します。
            //デフォルトではtrueです。
            sfd.OverwritePrompt = true;
            //[ファイルの種類]で表示される文字列を指定する
            sfd.Title = "データ保存";
            sfd.Filter = "dat ファイル (*.dat)|*.dat|すべてのファイル (*.*)|*.*";

            //既存のファイル名を指定して、警告を表示する
            sfd.AddExtension = true;
            // The dialog suggests the last file's name and opens in the last folder.
            // CreateDirectory does nothing if that folder already exists.
            sfd.FileName=Path.GetFileName(lastFile);

            Directory.CreateDirectory(currentDirectry);
            sfd.InitialDirectory = currentDirectry;

            //ダイアログを表示する
            string fileName;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                //OKボタンがクリックされたとき
                //「ファイル名」で選択されたファイル名を表示する
                fileName = sfd.FileName;
            }
            else
            {
                fileName = string.Empty;
            }

            // Returns false on cancel, which QuitProcess and ImportData take as "do not go on".
            if (fileName.Equals(string.Empty))
            {
                return false;
            }

            // The chosen folder becomes the starting folder for both later dialogs.
            currentDirectry = Path.GetDirectoryName(fileName);

            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Create);
                GZipStream gs = new GZipStream(fs, CompressionMode.Compress);

                try
                {
                    // Every cell contributes a field, empty or not, followed by a comma, and the
                    // last comma is cut off. A 2x1 grid holding "3" and nothing gives "Dat1:3,",
                    // so ImportData's field count matches the cell count.
                    string dt = "Dat1:";
                    for (int j = 0; j < gridDimensionY; j++)
                    {
                        for (int i = 0; i < gridDimensionX; i++)
                        {
                            dt += (textBox[i + j * gridDimensionX].Text + ",");
                        }
                    }
                    dt = dt.Substring(0, dt.Length - 1);
                    // The header line, with its newline, comes first. The whole text is Shift_JIS
                    // encoded and then compressed.
                    string key = string.Format("#SlitherLink Data({0}x{1})#\n", gridDimensionX, gridDimensionY);
                    key += dt;
                    byte[] bData = enc.GetBytes(key);
                    gs.Write(bData, 0, bData.Length);
                    lastFile = fileName;
                    // saveData is set only once the bytes have been written without an exception.
                    saveData = true;
                }
                catch (Exception)
                {
                    CustomMessageBox.Show(this, "", "書き込みに失敗しました", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                finally
                {
                    // The GZip stream is closed before the file stream so that its compressed tail
                    // reaches the file. Toolstrip button 1 is disabled after every attempt,
                    // whether it succeeded or not.
                    gs.Close();
                    fs.Close();
                    if (toolStripButton[1].Enabled)
                    {
                        toolStripButton[1].Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(this, ex.Message, "書き込みに失敗しました", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A num of 0 clears the current cell. Any other value writes num-1, so 4 writes "3". In
        /// placeMode 1 nothing is written until a cell has been chosen.
        /// </summary>
        private void SetCellValue(int num)
        {
            if (placeMode == 1 && currentIndex < 0)
            {
                CustomMessageBox.Show(this, "入力するマスをクリックして下さい。", "", MessageBoxButtons.OK, MessageBoxIcon.None);

                return;
            }
            if (!(textBox[currentIndex].ReadOnly))
            {
                if (num == 0)
                {
                    textBox[currentIndex].Text = string.Empty;
                }
                else
                {
                    num--;
                    textBox[currentIndex].Text = num.ToString();
                }
                // The caret is moved to the end of the new text before the box takes focus.
                textBox[currentIndex].SelectionStart = textBox[currentIndex].Text.Length;
            }

            textBox[currentIndex].Focus();
        }

        /// <summary>
        /// Scans row-major for the first cell with an empty value, makes it current, focuses it and
        /// makes it read-only. If no cell is empty, currentIndex keeps its old value. Any exception
        /// raised here is ignored.
        /// </summary>
        private void SetCurrentCell()
        {
            try
            {
                bool hit = false;
                for (int j = 0; j < gridDimensionY; j++)
                {
                    for (int i = 0; i < gridDimensionX; i++)
                    {
                        if (currentData[i, j].Equals(string.Empty))
                        {
                            currentIndex = i + j * gridDimensionX;
                            hit = true;
                            break;
                        }
                    }
                    if (hit)
                    {
                        break;
                    }
                }
                textBox[currentIndex].Focus();
                textBox[currentIndex].ReadOnly = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Four ticks are counted as one second, and the label is updated on every fourth tick. For
        /// example, timeCount 14648 gives 3662 seconds, which shows as "01:01:02". Hours are not
        /// wrapped and are padded only to two digits.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timeCount++;

            if (timeCount % 4 == 0)
            {
                int[] time = new int[3];
                string[] buf = new string[4];
                time[0] = (timeCount / 4) % 60;
                time[1] = (timeCount / 4 / 60) % 60;
                time[2] = (timeCount / 4 / 60 / 60);

                for (int i = 0; i < 3; i++)
                {
                    buf[i] = (time[i] < 10 ? "0" + time[i].ToString() : time[i].ToString());
                }

                buf[3] = string.Format("{0}:{1}:{2}", buf[2], buf[1], buf[0]);
                // The label update goes through Invoke, so it runs on the thread that owns the
                // form.
                Invoke(setStatusLabelDelegate, new object[] { 2, buf[3] });
            }
        }

        /// <summary>
        /// Enabling restarts the count from zero. Disabling acts only while the timer runs: it
        /// stops the timer, prefixes the shown time and clears the first status label. A second
        /// disable therefore does not prefix the time again.
        /// </summary>
        private void EnableTimer(bool enable)
        {
            if (enable)
            {
                timeCount = 0;
                SetStatusLabel(2, "00:00:00");
                if (!timer1.Enabled)
                {
                    timer1.Start();
                }
            }
            else
            {
                if (timer1.Enabled)
                {
                    timer1.Stop();
                    if (!(toolStripStatusLabel2.Text.Equals(string.Empty)))
                    {
                        SetStatusLabel(2, string.Format("所要時間: {0}", toolStripStatusLabel2.Text));
                    }
                    SetStatusLabel(1, "");
                }
            }
        }

        /// <summary>
        /// Indexes outside the text box array are ignored. Selecting in placeMode 1 highlights the
        /// box and makes it editable, while other modes make it read-only. Deselecting restores the
        /// normal colour and makes it editable again. Only selecting changes currentIndex.
        /// </summary>
        private void SelectTextBox(int index, bool select)
        {
            if (index < 0 || index > textBox.Length - 1)
            {
                return;
            }
            if (select)
            {
                if (placeMode == 1)
                {
                    textBox[index].BackColor = selectColor;
                    textBox[index].ReadOnly = false;
                }
                else
                {
                    textBox[index].ReadOnly = true;
                }
                textBox[index].Focus();
                currentIndex = index;
            }
            else
            {
                textBox[index].BackColor = backColor;
                textBox[index].ReadOnly = false;
            }
        }

        /// <summary>
        /// Each enable appends the index, and List.Remove deletes one occurrence. An index added
        /// twice therefore needs two disables before EnableButtons treats it as off.
        /// </summary>
        public void EnableButton(int index, bool enable)
        {
            button[index].Enabled = enable;
            if (enable)
            {
                buttonEnabled.Add(index);
            }
            else
            {
                if (buttonEnabled.IndexOf(index) != -1)
                {
                    buttonEnabled.Remove(index);
                }
            }
        }

        /// <summary>
        /// buttonEnabled is the one source for button state here. Any button whose index is not
        /// listed is disabled.
        /// </summary>
        private void EnableButtons()
        {
            for (int i = 0; i < button.Length; i++)
            {
                if (buttonEnabled.IndexOf(i) != -1)
                {
                    button[i].Enabled = true;
                }
                else
                {
                    button[i].Enabled = false;
                }
            }
        }

        /// <summary>
        /// A flags value of 1 targets the first status label; every other value targets the second.
        /// </summary>
        public void SetStatusLabel(int flags, string str)
        {
            if (flags == 1)
            {
                toolStripStatusLabel1.Text = str;
            }
            else
            {
                toolStripStatusLabel2.Text = str;
            }
        }

        private void OnSetPage()
        {
            PageSetupDialog dlg = new PageSetupDialog();

            dlg.AllowMargins = true;
            dlg.AllowOrientation = true;
            dlg.AllowPaper = true;
            dlg.ShowNetwork = false;

            // The dialog starts from the stored paper size and orientation, and the stored values
            // are replaced only when it returns OK.
            dlg.PageSettings = new PageSettings();
            dlg.PageSettings.PaperSize = paperSize;
            dlg.PageSettings.Landscape = landScape;

            // Margins are kept in hundredths of an inch, the unit the dialog takes and returns.
            dlg.PageSettings.Margins.Left = leftMargin;
            dlg.PageSettings.Margins.Right = rightMargin;
            dlg.PageSettings.Margins.Top = topMargin;
            dlg.PageSettings.Margins.Bottom = bottomMargin;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                leftMargin = dlg.PageSettings.Margins.Left;
                rightMargin = dlg.PageSettings.Margins.Right;
                topMargin = dlg.PageSettings.Margins.Top;
                bottomMargin = dlg.PageSettings.Margins.Bottom;
                paperSize = dlg.PageSettings.PaperSize;
                paperKind = paperSize.Kind;
                landScape = dlg.PageSettings.Landscape;
            }
        }

        /// <summary>
        /// Flags 0 shows a preview sized like the form, and 1 prints after the print dialog returns
        /// OK. Any other value builds the document but shows nothing. Both routes render through
        /// PrintCanvas.
        /// </summary>
        private void OnPrint(int flags)
        {
            //flags: 0: print preview, 1: print

            PrintDocument pd = new PrintDocument();
            pd.DefaultPageSettings.Margins.Left = leftMargin;
            pd.DefaultPageSettings.Margins.Right = rightMargin;
            pd.DefaultPageSettings.Margins.Top = topMargin;
            pd.DefaultPageSettings.Margins.Bottom = bottomMargin;

            pd.DefaultPageSettings.PaperSize = paperSize;
            pd.DefaultPageSettings.Landscape = landScape;

            pd.PrintPage += new PrintPageEventHandler(PrintCanvas);

            if (flags == 0)
            {
                previewDlg = new PrintPreviewDialog();
                previewDlg.ClientSize = new Size((int)formWidth, (int)formHeight);
                previewDlg.Document = pd;
                previewDlg.ShowDialog();
            }
            else if (flags == 1)
            {
                printDlg = new PrintDialog();
                printDlg.Document = pd;
                printDlg.AllowSomePages = true;
                printDlg.UseEXDialog = true;

                if (printDlg.ShowDialog() == DialogResult.OK)
                {
                    pd.Print();
                }
            }
        }

        private void PrintCanvas(object sender, PrintPageEventArgs e)
        {
            // Margins in hundredths of an inch are turned into points, so a margin of 100 becomes
            // 72.
            PointF po = new PointF(leftMargin * (72f / 100), topMargin * (72f / 100));

            // The shared gr field now points at the page's Graphics, which PrintCanvas does not
            // own.
            gr = e.Graphics;
            // libgdiplus draws text on the printer in points whatever the PageUnit, so the lines
            // and dots are drawn in points there too (the preview keeps the default unit).
            if (!((PrintDocument)sender).PrintController.IsPreview)
            {
                gr.PageUnit = GraphicsUnit.Point;
            }

            // Only set segments are drawn here, with no background strokes to erase unset ones.
            // DrawCanvas then lays cells, numbers and dots over them at the same offset.
            for (int j = 0; j < gridDimensionY + 1; j++)
            {
                for (int i = 0; i < gridDimensionX + 1; i++)
                {
                    if (lineH[i, j])
                    {
                        gr.DrawLine(new Pen(lineColor, 5), (int)po.X + i * cellSize + 6, (int)po.Y + j * cellSize + 6,
                            (int)po.X + (i + 1) * cellSize + 6, (int)po.Y + j * cellSize + 6);
                    }
                    if (lineV[i, j])
                    {
                        gr.DrawLine(new Pen(lineColor, 5), (int)po.X + i * cellSize + 6, (int)po.Y + j * cellSize + 6,
                            (int)po.X + i * cellSize + 6, (int)po.Y + (j + 1) * cellSize + 6);
                    }
                }
            }

            DrawCanvas(gr, po);

            // The board always fits on a single page, with cellSize taken from the current screen
            // layout.
            e.HasMorePages = false;
        }
        /// <summary>
        /// Disposes the designer's component container when called from Dispose, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

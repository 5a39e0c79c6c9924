/*
 * Tests loading, saving, page setup, preview and printing through the real file and print dialogs.
 * Each test gets its own temporary folder, removed in Dispose. A saved puzzle is gzip-compressed
 * Shift_JIS text: a header line carrying the size, then a Dat1: line of comma-separated clues,
 * blank for none. Write builds such files, gzipped or plain, for the malformed-file cases.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace LoopPuzzle.Tests
{
    /// <summary>データ読込/データ保存 through Mono's file dialogs, ページ設定, 印刷プレビュー and 印刷 (printer stand-in: stubs/printer.sh).</summary>
    public class FileAndPrintTests : IDisposable
    {
        /// <summary>
        /// The N format gives 32 hex digits without hyphens, so concurrent runs never share a
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "LoopPuzzleTests-" + Guid.NewGuid().ToString("N"));

        public FileAndPrintTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive, so saved puzzles and any subfolders go with it.
            Directory.Delete(dir, true);
        }

        /// <summary>Generates a puzzle and saves it with データ保存; returns its clues.</summary>
        private static int[] GenerateAndSave(Driver d, string file)
        {
            d.Generate();
            // Queues the path for the save dialog and an OK for the message that follows; tool 1
            // is the save command.
            d.ChooseFile(file);
            d.Answer("OK");
            d.Tool(1).PerformClick();
            Assert.True(File.Exists(file));
            return d.Clues();
        }

        private static void Write(string file, string text, bool gzip)
        {
            // Uses the same Shift_JIS encoding the save check reads with.
            byte[] bytes = Encoding.GetEncoding("Shift_JIS").GetBytes(text);
            using (Stream fs = File.Create(file))
            using (Stream s = gzip ? new GZipStream(fs, CompressionMode.Compress) : fs)
            {
                s.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void SaveWritesTheCluesAndQuitThenClosesWithoutAsking()
        {
            string file = Path.Combine(dir, "p.dat");
            using (var d = new Driver(5, 5))
            {
                int[] clues = GenerateAndSave(d, file);
                using (var gz = new GZipStream(File.OpenRead(file), CompressionMode.Decompress))
                using (var reader = new StreamReader(gz, Encoding.GetEncoding("Shift_JIS")))
                {
                    // For 5x5 this is the header, a newline and 25 values with no trailing
                    // newline, for example ",,3,,...".
                    string expected = "#SlitherLink Data(5x5)#\nDat1:" + string.Join(",", clues.Select(c => c < 0 ? "" : c.ToString()));
                    Assert.Equal(expected, reader.ReadToEnd());
                }
                // After a save, the save tool is off and closing asks nothing: no 確認 caption
                // appears.
                Assert.False(d.Tool(1).Enabled);
                d.Tool(10).PerformClick();
                Assert.False(d.Form.Visible);
                Assert.Equal(new[] { "データ保存", "Save" }, d.Dialogs);
            }
        }

        [Fact]
        public void QuitWithUnsavedPuzzleSavesOnYes()
        {
            string file = Path.Combine(dir, "q.dat");
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                // A file that cannot be written: the error is shown and the window stays.
                d.Answer("Yes");
                // Yes answers the unsaved-data prompt, and the path under the missing folder none
                // makes the write fail; the two OKs dismiss the dialogs that follow.
                d.ChooseFile(Path.Combine(dir, "none", "q.dat"));
                d.Answer("OK");
                d.Answer("OK");
                d.Tool(10).PerformClick();
                Assert.Equal("書き込みに失敗しました", d.Dialogs.Last());
                Assert.True(d.Form.Visible);

                // On the second try the first caption must be the unsaved-data prompt, and the
                // file must exist before the window goes away.
                d.Dialogs.Clear();
                d.Answer("Yes");
                d.ChooseFile(file);
                d.Answer("OK");
                d.Tool(10).PerformClick();
                Assert.Equal("確認", d.Dialogs[0]);
                Assert.True(File.Exists(file));
                Assert.False(d.Form.Visible);
            }
        }

        [Fact]
        public void LoadShowsTheSavedCluesVerifiedAndSolvable()
        {
            string file = Path.Combine(dir, "p.dat");
            int[] clues;
            using (var d = new Driver(5, 5))
            {
                clues = GenerateAndSave(d, file);
            }
            using (var d = new Driver(5, 5))
            {
                d.ChooseFile(file);
                d.Tool(0).PerformClick();
                // Loading ends with verification on the worker, so the test waits until tool 7
                // (stop) is disabled again.
                Assert.True(Driver.WaitFor(() => !d.Tool(7).Enabled));
                Assert.Equal(3, Form1.placeMode);
                Assert.Equal(clues, d.Clues());
                d.Run(4);
                d.AssertSolved();
            }
        }

        [Fact]
        public void LoadingAnotherSizeResizesGridWindowAndTitle()
        {
            string file = Path.Combine(dir, "tall.dat");
            int[] clues;
            using (var d = new Driver(5, 6))
            {
                clues = GenerateAndSave(d, file);
            }
            using (var d = new Driver())
            {
                int height = d.Form.ClientSize.Height;
                d.ChooseFile(file);
                d.Tool(0).PerformClick();
                Assert.True(Driver.WaitFor(() => !d.Tool(7).Enabled));
                Assert.Equal(5, Form1.gridDimensionX);
                Assert.Equal(6, Form1.gridDimensionY);
                // A 5x6 board titles itself 6x7, one more than the cell count each way.
                Assert.Equal("ループパズル (6x7)", d.Form.Text);
                Assert.Equal(clues, d.Clues());
                Assert.True(d.Form.ClientSize.Height > height);
                // The window grows with the board, and the bottom button must still sit above the
                // status strip.
                Assert.True(d.Button(3).Bottom <= d.Form.Controls["statusStrip1"].Top);
            }
        }

        [Fact]
        public void LoadingAFileWithWindowsLineEndsKeepsTheLastClue()
        {
            string file = Path.Combine(dir, "crlf.dat");
            // CRLF line ends: the last clue, cell 24 (column 4, row 4), must be read as 3 on
            // screen and in currentData.
            Write(file, "#SlitherLink Data(5x5)#\r\nDat1:,,,,,,3,,,,,,,,,,,,,,,,,,3\r\n", true);
            using (var d = new Driver(5, 5))
            {
                d.ChooseFile(file);
                d.Tool(0).PerformClick();
                Assert.True(Driver.WaitFor(() => !d.Tool(7).Enabled));
                Assert.Equal("3", Form1.textBox[24].Text);
                Assert.Equal("3", Board.Get<string[,]>(d.Form, "currentData")[4, 4]);
            }
        }

        [Fact]
        public void LoadingAFileThatIsNotAPuzzleShowsAnErrorAndKeepsTheBoard()
        {
            string plain = Path.Combine(dir, "plain.dat");
            string noHeader = Path.Combine(dir, "nohead.dat");
            string noData = Path.Combine(dir, "nodata.dat");
            string shortData = Path.Combine(dir, "short.dat");
            string tooMany = Path.Combine(dir, "toomany.dat");
            // Five bad inputs: plain text that is not gzip, no header, a header without a data
            // line, a cut-off Dat, and 26 clues for a 25-cell board.
            File.WriteAllText(plain, "not a puzzle");
            Write(noHeader, "Dat1:1,2,3", true);
            Write(noData, "#SlitherLink Data(6x6)#\n", true);
            Write(shortData, "#SlitherLink Data(5x5)#\nDat", true);
            Write(tooMany, "#SlitherLink Data(5x5)#\nDat1:" + string.Join(",", Enumerable.Repeat("2", 26)), true);
            string[] files = { plain, noHeader, noData, shortData, tooMany };
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                int[] clues = d.Clues();
                foreach (string file in files)
                {
                    d.Answer("No");
                    d.ChooseFile(file);
                    d.Answer("OK");
                    d.Tool(0).PerformClick();
                }
                // Each attempt shows the unsaved prompt (answered No), the open dialog and an
                // error. Mode, size and clues all stay as before.
                Assert.Equal(files.SelectMany(f => new[] { "確認", "データ読込", "エラー" }), d.Dialogs);
                Assert.Equal(3, Form1.placeMode);
                Assert.Equal(5, Form1.gridDimensionX);
                Assert.Equal(clues, d.Clues());
            }
        }

        [Fact]
        public void PageSetupShowsTheSettingsAndKeepsTheChangesForThePreview()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                string shown = null;
                d.OnDialog(f =>
                {
                    // Descendants reaches controls inside nested containers, which Controls alone
                    // would miss.
                    TextBox[] margins = Descendants(f).OfType<TextBox>().ToArray();
                    RadioButton[] orientation = Descendants(f).OfType<RadioButton>().ToArray();
                    shown = string.Join(",", margins.Select(t => t.Text)) + "|" + orientation.Single(r => r.Checked).Text.Replace("&", "") +
                        "|" + string.Join(",", Descendants(f).OfType<ComboBox>().Select(c => c.Text));
                    orientation.Single(r => r.Text.Replace("&", "") == "Landscape").Checked = true;
                    margins[0].Text = "10";
                    f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                });
                d.Tool(2).PerformClick();
                // The default 100 hundredths of an inch show as 25 (millimetres), with portrait
                // orientation, a blank source and A4.
                Assert.Equal("25,25,25,25|Portrait|,A4", shown);

                PageSettings page = null;
                d.OnDialog(f =>
                {
                    page = ((PrintPreviewDialog)f).Document.DefaultPageSettings;
                    f.Close();
                });
                d.Tool(3).PerformClick();
                Assert.True(page.Landscape);
                // The 10 entered comes back as 39 hundredths of an inch (10 / 25.4 x 100 = 39.37).
                // Contains is used because the order of the margin boxes is not pinned down.
                Assert.Contains(39, new[] { page.Margins.Left, page.Margins.Right, page.Margins.Top, page.Margins.Bottom });
            }
        }

        [Fact]
        public void PreviewDrawsTheBoardWithItsCluesAndLines()
        {
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                d.Run(4);
                Bitmap pageImage = null;
                d.OnDialog(f =>
                {
                    // Renders the previewed document the way the preview does.
                    PrintDocument doc = ((PrintPreviewDialog)f).Document;
                    // PreviewPrintController renders pages to images instead of a printer, and
                    // entry 0 is page one.
                    var controller = new PreviewPrintController();
                    doc.PrintController = controller;
                    doc.Print();
                    pageImage = (Bitmap)controller.GetPreviewPageInfo()[0].Image;
                    f.Close();
                });
                d.Tool(3).PerformClick();
                int blue = 0, red = 0;
                // Sampling every second pixel each way is enough for counts. Blue must match the
                // line color exactly, while red uses a range to allow for text anti-aliasing.
                for (int y = 0; y < pageImage.Height; y += 2)
                {
                    for (int x = 0; x < pageImage.Width; x += 2)
                    {
                        Color c = pageImage.GetPixel(x, y);
                        blue += c.ToArgb() == Color.Blue.ToArgb() ? 1 : 0;
                        red += c.R > 200 && c.G < 60 && c.B < 60 ? 1 : 0;
                    }
                }
                Assert.True(blue > 100, "loop lines");
                Assert.True(red > 10, "clues inside the loop");
            }
        }

        [Fact]
        public void PrintWritesAPdfThroughThePrinterStandIn()
        {
            // The printed PDF is expected under $HOME/PDF. start is one second early to allow for
            // timestamp rounding, over 1000 bytes rules out an empty file, and WaitFor allows 30
            // seconds.
            string pdfDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            DateTime start = DateTime.Now.AddSeconds(-1);
            using (var d = new Driver(5, 5))
            {
                d.Generate();
                d.Answer("OK");
                d.Tool(4).PerformClick();
                // Printing progress captions are filtered out, leaving only the print dialog.
                Assert.Equal(new[] { "Print" }, d.Dialogs.Where(t => t != "Printing"));
                Assert.True(Driver.WaitFor(() => Directory.Exists(pdfDir) &&
                    Directory.GetFiles(pdfDir, "*.pdf").Any(f => File.GetLastWriteTime(f) > start && new FileInfo(f).Length > 1000), 30));
            }
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            // Depth first: each child is followed by its own descendants.
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(Descendants(k)));
        }
    }
}

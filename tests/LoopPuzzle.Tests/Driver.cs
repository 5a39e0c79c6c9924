using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoopPuzzle.Tests
{
    /// <summary>
    /// Starts Form1 the way Program.Main does (shown, so Form1_Load runs) and drives it through
    /// its own controls: buttons, toolbar items, the canvas and the modal dialogs it opens.
    /// </summary>
    internal sealed class Driver : IDisposable
    {
        public readonly Form1 Form;
        /// <summary>Captions of the dialogs answered so far.</summary>
        public readonly List<string> Dialogs = new List<string>();
        private readonly System.Windows.Forms.Timer answerTimer = new System.Windows.Forms.Timer();
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> answered = new HashSet<Form>();

        public Driver(int x = 10, int y = 10)
        {
            Form = new Form1();
            Form.Show();
            Pump(100);
            if (x != Form1.gridDimensionX || y != Form1.gridDimensionY)
            {
                Form.ResizeGridDimension(2, x, y);
            }
            answerTimer.Interval = 100;
            answerTimer.Tick += (s, e) =>
            {
                // The newest modal dialog not answered yet gets the next answer.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible && f.Modal && !answered.Contains(f));
                if (dialog != null && answers.Count > 0)
                {
                    answered.Add(dialog);
                    Dialogs.Add(dialog.Text);
                    // Run outside the tick, so that a dialog the answer opens gets its answer too.
                    Action<Form> act = answers.Dequeue();
                    dialog.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            act(dialog);
                        }
                        catch (Exception ex)
                        {
                            // A failed answer must not leave the test waiting on an open dialog.
                            Dialogs.Add(ex.Message);
                            dialog.Close();
                        }
                    }));
                }
            };
            answerTimer.Start();
        }

        public static void Pump(int ms = 50)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        public static bool WaitFor(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Pump(20);
            }
            return true;
        }

        /// <summary>Real input through the X server (xdotool), as a person gives it.</summary>
        public static void Xdo(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                while (!p.HasExited)
                {
                    Pump(10);
                }
            }
            Pump(100);
        }

        public static void Click(Control c, int x, int y)
        {
            Point pt = c.PointToScreen(new Point(x, y));
            Xdo($"mousemove {pt.X} {pt.Y} click 1");
        }

        public static void Click(Control c) => Click(c, c.Width / 2, c.Height / 2);

        public Button Button(int i) => (Button)Form.Controls["button" + i];

        public ToolStripItem Tool(int i) => ((ToolStrip)Form.Controls["toolStrip1"]).Items["toolStripButton" + i];

        public string Status(int i) => ((StatusStrip)Form.Controls["statusStrip1"]).Items[i - 1].Text;

        public PictureBox Canvas => Form.Controls.OfType<PictureBox>().Single();

        public int CellSize => (Canvas.Width - 10) / Form1.gridDimensionX;

        /// <summary>Clicks a button, then waits until the worker it started is done (中止 goes grey again).</summary>
        public void Run(int button)
        {
            Button(button).PerformClick();
            Assert.True(WaitFor(() => !Tool(7).Enabled), "the worker did not finish");
            Pump();
        }

        /// <summary>
        /// 自動出題. Now and then the generator meets a loop its solver cannot verify and runs on
        /// until stopped; like a person, the test then presses 中止 and asks for another puzzle.
        /// </summary>
        public void Generate()
        {
            for (int tries = 0; tries < 5; tries++)
            {
                Button(0).PerformClick();
                if (WaitFor(() => !Tool(7).Enabled, 15))
                {
                    Pump();
                    return;
                }
                Tool(7).PerformClick();
            }
            Assert.True(false, "no puzzle was generated");
        }

        /// <summary>The next modal dialog is handed to <paramref name="act"/>.</summary>
        public void OnDialog(Action<Form> act)
        {
            answers.Enqueue(act);
        }

        /// <summary>The next modal dialog is answered with the button that has this text.</summary>
        public void Answer(string text)
        {
            OnDialog(d => d.Controls.OfType<Button>().First(b => b.Text == text).PerformClick());
        }

        /// <summary>The next file dialog (Mono's own form) gets this file name and is confirmed.</summary>
        public void ChooseFile(string path)
        {
            OnDialog(d =>
            {
                d.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = path;
                d.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        public int[] Clues()
        {
            return Form1.textBox.Select(t => t.Text == string.Empty ? -1 : int.Parse(t.Text)).ToArray();
        }

        private Color Pixel(int x, int y) => ((Bitmap)Canvas.Image).GetPixel(x, y);

        /// <summary>Whether the canvas shows the edge from point (i, j) to the right (h) or downward.</summary>
        public bool Line(bool h, int i, int j)
        {
            int cs = CellSize;
            Color c = h ? Pixel(i * cs + 6 + cs / 2, j * cs + 6) : Pixel(i * cs + 6, j * cs + 6 + cs / 2);
            return c.ToArgb() == Color.Blue.ToArgb();
        }

        /// <summary>A real click on the middle of the edge from point (i, j) to the right (h) or downward.</summary>
        public void Draw(bool h, int i, int j)
        {
            int cs = CellSize;
            Click(Canvas, h ? i * cs + 6 + cs / 2 : i * cs + 6, h ? j * cs + 6 : j * cs + 6 + cs / 2);
        }

        /// <summary>The edges the canvas shows, as (horizontal, i, j).</summary>
        public List<Tuple<bool, int, int>> Lines()
        {
            var lines = new List<Tuple<bool, int, int>>();
            for (int j = 0; j <= Form1.gridDimensionY; j++)
            {
                for (int i = 0; i <= Form1.gridDimensionX; i++)
                {
                    if (i < Form1.gridDimensionX && Line(true, i, j)) lines.Add(Tuple.Create(true, i, j));
                    if (j < Form1.gridDimensionY && Line(false, i, j)) lines.Add(Tuple.Create(false, i, j));
                }
            }
            return lines;
        }

        public bool Highlighted(int col, int row)
        {
            return Pixel(col * CellSize + 12, row * CellSize + 12).ToArgb() == Color.Yellow.ToArgb();
        }

        public int LineCount() => Lines().Count;

        /// <summary>The shown lines are one closed loop and every clue counts its sides.</summary>
        public void AssertSolved()
        {
            int x = Form1.gridDimensionX, y = Form1.gridDimensionY;
            int[] clues = Clues();
            for (int r = 0; r < y; r++)
            {
                for (int c = 0; c < x; c++)
                {
                    int sides = (Line(true, c, r) ? 1 : 0) + (Line(true, c, r + 1) ? 1 : 0) + (Line(false, c, r) ? 1 : 0) + (Line(false, c + 1, r) ? 1 : 0);
                    Assert.True(clues[c + r * x] < 0 || clues[c + r * x] == sides, $"clue at ({c},{r})");
                }
            }
            // Walk the loop from its first point: every point has 0 or 2 lines and the walk uses them all.
            Func<int, int, List<Point>> next = (i, j) =>
            {
                var n = new List<Point>();
                if (i < x && Line(true, i, j)) n.Add(new Point(i + 1, j));
                if (i > 0 && Line(true, i - 1, j)) n.Add(new Point(i - 1, j));
                if (j < y && Line(false, i, j)) n.Add(new Point(i, j + 1));
                if (j > 0 && Line(false, i, j - 1)) n.Add(new Point(i, j - 1));
                return n;
            };
            Point start = Point.Empty;
            for (int j = 0; j <= y; j++)
            {
                for (int i = 0; i <= x; i++)
                {
                    int d = next(i, j).Count;
                    Assert.True(d == 0 || d == 2, $"point ({i},{j}) has {d} lines");
                    if (d == 2 && start == Point.Empty)
                    {
                        start = new Point(i, j);
                    }
                }
            }
            Point prev = start, cur = next(start.X, start.Y)[0];
            int steps = 1;
            while (cur != start)
            {
                Point n = next(cur.X, cur.Y).First(p => p != prev);
                prev = cur;
                cur = n;
                steps++;
            }
            Assert.Equal(LineCount(), steps);
        }

        public void Dispose()
        {
            // Unsaved data is discarded so the window closes without waiting for a person.
            answers.Clear();
            Answer("No");
            Form.Close();
            Pump();
            answerTimer.Stop();
            Form.Dispose();
        }
    }
}

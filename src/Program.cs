/*
 * Enables visual styles and default text rendering, then runs Form1 as the main window until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace LoopPuzzle
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}

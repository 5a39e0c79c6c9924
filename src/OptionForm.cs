/*
 * Lets the user choose the board's width and height (5 to 15 cells), the number of hints and
 * whether step answers are used. The caller reads the choices through the read-only properties
 * after ShowDialog returns OK. The hint limit always tracks width times height.
 */
using System;
using System.Windows.Forms;

namespace LoopPuzzle
{
    /// <summary>
    /// オプション設定 (盤面の大きさ、ヒントの数、次解答を使うか)
    /// </summary>
    public partial class OptionForm : Form
    {
        /// <summary>
        /// コンストラクタ (オプション設定)
        /// </summary>
        public OptionForm(int x, int y, int hint, bool step)
        {
            InitializeComponent();
            // 読み込んだファイルの大きさが範囲外のときは範囲内に収める
            numericUpDownX.Value = Math.Max(numericUpDownX.Minimum, Math.Min(numericUpDownX.Maximum, x));
            numericUpDownY.Value = Math.Max(numericUpDownY.Minimum, Math.Min(numericUpDownY.Maximum, y));
            // Called directly so the hint maximum is set even when setting the sizes raised no
            // ValueChanged.
            numericUpDownXY_ValueChanged(this, EventArgs.Empty);
            // A value above Maximum would throw, so the hint is capped first: a 5x6 board caps 60
            // to 30.
            numericUpDownHint.Value = Math.Min(hint, numericUpDownHint.Maximum);
            checkBoxStep.Checked = step;
        }

        public int GridX
        {
            get { return (int)numericUpDownX.Value; }
        }

        public int GridY
        {
            get { return (int)numericUpDownY.Value; }
        }

        public int HintCount
        {
            get { return (int)numericUpDownHint.Value; }
        }

        public bool StepAnswer
        {
            get { return checkBoxStep.Checked; }
        }

        /// <summary>
        /// ヒントの数はマスの数まで
        /// </summary>
        private void numericUpDownXY_ValueChanged(object sender, EventArgs e)
        {
            numericUpDownHint.Maximum = numericUpDownX.Value * numericUpDownY.Value;
        }
    }
}

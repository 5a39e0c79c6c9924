namespace LoopPuzzle
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// オプション設定
    /// </summary>
    partial class OptionForm
    {
        /// <summary>
        /// 横のマス数
        /// </summary>
        private NumericUpDown numericUpDownX;
        /// <summary>
        /// 縦のマス数
        /// </summary>
        private NumericUpDown numericUpDownY;
        /// <summary>
        /// ヒント数
        /// </summary>
        private NumericUpDown numericUpDownHint;
        /// <summary>
        /// 次解答を使う
        /// </summary>
        private CheckBox checkBoxStep;

        /// <summary>
        /// フォームデザイナーで生成されたコード
        /// </summary>
        private void InitializeComponent()
        {
            Label labelX = new Label();
            Label labelY = new Label();
            Label labelHint = new Label();
            Button buttonOK = new Button();
            Button buttonCancel = new Button();
            this.numericUpDownX = new NumericUpDown();
            this.numericUpDownY = new NumericUpDown();
            this.numericUpDownHint = new NumericUpDown();
            this.checkBoxStep = new CheckBox();
            this.SuspendLayout();

            //
            // ラベル
            //
            labelX.AutoSize = true;
            labelX.Location = new Point(16, 20);
            labelX.Text = "横のマス数";
            labelY.AutoSize = true;
            labelY.Location = new Point(16, 52);
            labelY.Text = "縦のマス数";
            labelHint.AutoSize = true;
            labelHint.Location = new Point(16, 84);
            labelHint.Text = "ヒントの数";
            //
            // 数値 (大きさは 5～15 マス、ヒントはマスの数まで)
            //
            this.numericUpDownX.Name = "numericUpDownX";
            this.numericUpDownX.Location = new Point(120, 16);
            this.numericUpDownX.Size = new Size(80, 19);
            this.numericUpDownX.Minimum = 5;
            this.numericUpDownX.Maximum = 15;
            this.numericUpDownX.ValueChanged += new System.EventHandler(this.numericUpDownXY_ValueChanged);
            this.numericUpDownY.Name = "numericUpDownY";
            this.numericUpDownY.Location = new Point(120, 48);
            this.numericUpDownY.Size = new Size(80, 19);
            this.numericUpDownY.Minimum = 5;
            this.numericUpDownY.Maximum = 15;
            this.numericUpDownY.ValueChanged += new System.EventHandler(this.numericUpDownXY_ValueChanged);
            this.numericUpDownHint.Name = "numericUpDownHint";
            this.numericUpDownHint.Location = new Point(120, 80);
            this.numericUpDownHint.Size = new Size(80, 19);
            this.numericUpDownHint.Minimum = 1;
            //
            // checkBoxStep
            //
            this.checkBoxStep.Name = "checkBoxStep";
            this.checkBoxStep.AutoSize = true;
            this.checkBoxStep.Location = new Point(16, 114);
            this.checkBoxStep.Text = "次解答を使う";
            //
            // OK / キャンセル
            //
            buttonOK.Name = "buttonOK";
            buttonOK.Location = new Point(30, 148);
            buttonOK.Size = new Size(80, 25);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Location = new Point(120, 148);
            buttonCancel.Size = new Size(80, 25);
            buttonCancel.Text = "キャンセル";
            buttonCancel.DialogResult = DialogResult.Cancel;

            //
            // Form
            //
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.ClientSize = new Size(230, 190);
            this.Controls.AddRange(new Control[] {
                labelX, this.numericUpDownX, labelY, this.numericUpDownY, labelHint, this.numericUpDownHint,
                this.checkBoxStep, buttonOK, buttonCancel
            });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "OptionForm";
            this.Text = "オプション設定";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

namespace LoopPuzzle
{
    using System.Windows.Forms;

    /// <summary>
    /// 自作テキストボックスクラス(透過性を実現)
    /// </summary>
    public class MyTextBox : TextBox
    {
        /// <summary>
        /// コンストラクタ (自作テキストボックスクラス)
        /// </summary>
        public MyTextBox()
        {
            // 透過性を設定
            this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}

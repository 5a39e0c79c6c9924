/*
 * Routes every message box through one call that always passes an owner window, so the box opens
 * over that form.
 */
using System.Windows.Forms;

namespace LoopPuzzle
{
    /// <summary>
    /// フォームを親にして表示するメッセージボックス
    /// </summary>
    public static class CustomMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}

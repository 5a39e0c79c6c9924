namespace LoopPuzzle
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// WindowsAPI
    /// </summary>
    public class WinApi
    {
        /// <summary>
        /// ウィンドウへのメッセージ送信
        /// </summary>
        /// <param name="hWnd">ウィンドウへのハンドル</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="wParam">補足情報１</param>
        /// <param name="lParam">補足情報２</param>
        /// <returns>処理結果</returns>
        [DllImport("User32.Dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int[] lParam);

        /// <summary>
        /// ウィンドウ更新の抑止
        /// </summary>
        /// <param name="hwnd">ウィンドウへのハンドル</param>
        /// <returns>処理結果</returns>
        [DllImport("user32")]
        public static extern int LockWindowUpdate(IntPtr hwnd);

        /// <summary>
        /// ダイアログボックスで使われている基底単位
        /// </summary>
        /// <returns>平均文字幅</returns>
        [DllImport("user32")]
        public static extern int GetDialogBaseUnits();
    }
}

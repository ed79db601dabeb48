using System;
using System.Windows.Forms;

namespace AACE.WinForms
{
    public static class MsgBox
    {
        public enum MsgType
        {
            INFO,
            WARNING,
            ERROR,
            Error = ERROR
        }

        public enum MsgButtons
        {
            OK,
            YESNO
        }

        public static DialogResult ShowBox(string text, string caption, MsgType type = MsgType.INFO, MsgButtons buttons = MsgButtons.OK)
        {
            return MessageBox.Show(text, caption, ToButtons(buttons), ToIcon(type));
        }

        /// <summary>
        /// A box that stays above every window, optionally shown on the default desktop.
        /// </summary>
        public static DialogResult ShowBox(string text, string caption, MsgType type, bool topMost, bool defaultDesktopOnly)
        {
            using (var owner = new Form { TopMost = topMost })
            {
                return MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, ToIcon(type), MessageBoxDefaultButton.Button1,
                    defaultDesktopOnly ? MessageBoxOptions.DefaultDesktopOnly : 0);
            }
        }

        private static MessageBoxButtons ToButtons(MsgButtons buttons)
        {
            return buttons == MsgButtons.YESNO ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
        }

        private static MessageBoxIcon ToIcon(MsgType type)
        {
            switch (type)
            {
                case MsgType.WARNING:
                    return MessageBoxIcon.Warning;
                case MsgType.ERROR:
                    return MessageBoxIcon.Error;
                default:
                    return MessageBoxIcon.Information;
            }
        }
    }

    /// <summary>
    /// Shows the wait cursor until disposed, then the cursor that was there before.
    /// </summary>
    public sealed class CursorWait : IDisposable
    {
        private readonly Cursor previous;

        public CursorWait()
        {
            previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = previous;
        }
    }
}

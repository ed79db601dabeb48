/*
 * Shows WPF windows from a WinForms application, either modal or modeless, optionally owned by a
 * WinForms control's window handle.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace FENROREX.Fiskalizator.Common.Extensions
{
    public static class WindowsWpfExtension
    {
        public static bool? ShowDialogFromWinForms(this Window wpfWindow, Control parentForm = null)
        {
            PrepareWpfWindow(wpfWindow, parentForm);
            return wpfWindow.ShowDialog();
        }

        public static void ShowFromWinForms(this Window wpfWindow, Control parentForm = null)
        {
            PrepareWpfWindow(wpfWindow, parentForm);
            wpfWindow.Show();
        }

        /// <summary>
        /// Setting Owner through WindowInteropHelper keeps the WPF window above its WinForms
        /// parent. EnableModelessKeyboardInterop lets a modeless WPF window receive keyboard input
        /// under the WinForms message loop. Both steps run before Show or ShowDialog.
        /// </summary>
        private static void PrepareWpfWindow(Window wpfWindow, Control parentForm)
        {

            if (parentForm != null)
            {
                var owner = new WindowInteropHelper(wpfWindow);
                owner.Owner = parentForm.Handle;
            }

            ElementHost.EnableModelessKeyboardInterop(wpfWindow);
        }
    }
}

/*
 * Opens a link through the shell's default handler and shows any failure in a WPF message box
 * instead of throwing.
 */
using AACE.Localization;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace FENROREX.Fiskalizator.Common
{
    public class BrowserUtils
    {
        public static void OpenLink(string link)
        {
            try
            {
                Process.Start(link);
            }
            catch (Win32Exception winEx)
            {
                // Only this error code shows the system's own message; other Win32 codes get a
                // translated generic text.
                if (winEx.ErrorCode == -2147467259)
                    System.Windows.MessageBox.Show(winEx.Message);
                else
                    System.Windows.MessageBox.Show("Blad234PodczasOtwieraniaStronyWPrzegladarce".TranslateKey());
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}

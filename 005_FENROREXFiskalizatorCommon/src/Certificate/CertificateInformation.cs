/*
 * Shows a localized SSL certificate installation error followed by the exception's full message,
 * with the product name as title.
 */
using AACE.Localization;
using AACE.WinForms;
using System;
using System.Windows.Forms;


namespace FENROREX.Fiskalizator.Common.Certificate
{
    public static class CertificateInformation
    {
        public static void ShowErrorMessage(Exception ex)
        {
            MsgBox.ShowBox("NieMoznaUkonczycInstalacjiCertyfikatuSSL".TranslateKey() + " " + ex.FullMessage(), Application.ProductName, MsgBox.MsgType.ERROR, true, true);
        }
    }
}

/*
 * Shows a modal dialog with a prompt, a text box prefilled from value, and OK and Cancel buttons.
 * It then writes the text back through the ref parameter and returns the result of the button that
 * closed the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelnoLor
{
    public class InputBox
    {
        public static DialogResult Show(string title, string promptText, ref string value)
        {
            using Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            // The right anchors make the text box stretch and the buttons move when the client
            // width is changed further down.
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // The width becomes the larger of 300 and the label's right edge plus 10; with a short
            // prompt it shrinks from 396 to 300, and the anchored OK button moves from x 228 to
            // 132.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter presses OK and Esc presses Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // The text is copied on Cancel as well, so value holds whatever was in the box when
            // the dialog closed, whichever button was used.
            value = textBox.Text;
            return dialogResult;
        }
    }
}

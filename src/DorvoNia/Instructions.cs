/*
 * Builds a fixed-size, centred help dialog with a black background, a white multi-line label and
 * one OK button. It has no handlers of its own, because the button's DialogResult and the form's
 * AcceptButton close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// Shown at start while the stored setting ShowInstructions is not 0.
    /// </summary>
    public class Instructions : Form
    {
        public Instructions()
        {
            Text = "Instructions";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(560, 300);
            BackColor = Color.Black;
            ForeColor = Color.White;
            // The label and button set no Font of their own, so they inherit this 14-point font
            // from the form.
            Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular, GraphicsUnit.Point);

            Label text = new Label();
            text.Parent = this;
            text.SetBounds(20, 20, 520, 200);
            text.Text = "Touch a picture on the main menu to open that mode.\n\n" +
                        "Each screen has its buttons on the right; touch a button once to use it. " +
                        "RETURN goes back to the screen before.\n\n" +
                        "The instructions can be turned off under Info, OPTIONS.";

            Button ok = new Button();
            ok.Parent = this;
            ok.SetBounds(220, 235, 120, 45);
            ok.Text = "OK";
            ok.FlatStyle = FlatStyle.Flat;
            // Pressing OK sets the form's DialogResult to OK, which closes the form when it is
            // shown modally.
            ok.DialogResult = DialogResult.OK;
            // Pressing Enter also presses OK.
            AcceptButton = ok;
        }
    }
}

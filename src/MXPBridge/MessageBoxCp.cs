/*
 * Provides a modal message box and a one-field text editor, both built on one small form sized to
 * fit its text. Show and Edit split the text into lines with GetTextLine, measure each line with
 * the text box font, and grow the form from the widest line and the summed heights plus fixed
 * margins before showing it over the main PANRServ form. When the static XRelay is set, no form is
 * shown: the caption and text go to the main form's status line and a fixed result is returned.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MXPBridge
{
    public partial class MessageBoxCp : Form
    {
        public static bool WasCalled = false;

        /// <summary>
        /// Margins added to the measured text size to get the form size, leaving room for the
        /// borders and the button row; the line height value is the gap Show adds after each line.
        /// </summary>
        private const int add2txtboxwidth = 40;
        private const int add2txtboxheight = 87;
        private const int add2txtboxlineheight = 1;
        private const int mintxtboxwidth = 155;
        private const int mintxtboxheight = 25;

        /// <summary>
        /// Only ever compared with null: any non-null value turns every Show and Edit call into a
        /// status-line message.
        /// </summary>
        public static object XRelay = null;  

        public MessageBoxCp()
        {
            InitializeComponent();
        }

        private void MessageBoxCP_Load(object sender, EventArgs e)
        {}
 
        public static DialogResult Show(string text, string caption)
        {
            if (XRelay == null)
            {
                return Show(text, caption, false);
            }

            // Invoke runs the delegate on the main form's UI thread and waits for it to finish, so
            // this path also works when called from a worker thread.
            PANRServ.FrmMain.PanrServForm.Invoke(PANRServ.FrmMain.PanrServForm.UpdateStatusLine, new object[] { 1, "[" + caption + "]: " + text });
            return DialogResult.Cancel;
        }

        public static DialogResult Show(string text, string caption, bool showCancelButton)
        {
            if (XRelay == null)
            {
                WasCalled = true;
                var msgBoxCP = new MessageBoxCp();

                Font f = msgBoxCP.textBoxMain.Font;

                string line;
                int lineNo = 1;
                var size = new Size(0, 0);
                while ((line = GetTextLine(lineNo, text, Environment.NewLine)) != null)
                {
                    Size sizeline = TextRenderer.MeasureText(line, f);
                    if (size.Width < sizeline.Width)
                    {
                        size.Width = sizeline.Width;
                    }
                    size.Height += sizeline.Height + add2txtboxlineheight;
                    lineNo++;
                }

                msgBoxCP.Size = new Size(size.Width + add2txtboxwidth, size.Height + add2txtboxheight);

                msgBoxCP.textBoxMain.ReadOnly = true;
                msgBoxCP.textBoxMain.Text = text;
                msgBoxCP.textBoxMain.Select(0, 0);
                msgBoxCP.Text = caption;

                msgBoxCP.buttonCancel.Visible = showCancelButton;

                // ShowDialog does not dispose the form when it closes, hence the explicit Dispose;
                // closing with the title bar button returns Cancel.
                var rc = msgBoxCP.ShowDialog(PANRServ.FrmMain.PanrServForm);

                msgBoxCP.Dispose();

                return rc;
            }
            PANRServ.FrmMain.PanrServForm.Invoke(PANRServ.FrmMain.PanrServForm.UpdateStatusLine, new object[] { 1, "[" + caption + "]: " + text });
            return DialogResult.Cancel;
        }

        public static string Edit(string text, string caption,
                                  Point parentLocation, Size parentSize)
        {
            return Edit(text, caption,
                        mintxtboxwidth, mintxtboxheight,
                        parentLocation,
                        parentSize);
        }

        public static string Edit(string text, string caption,
                                  int minTxtBoxWidth, int minTxtBoxHeight,
                                  Point parentLocation, Size parentSize)
        {
            return Edit(text, caption,
                        minTxtBoxWidth, minTxtBoxHeight,
                        parentLocation.X, parentLocation.Y, parentSize.Width, parentSize.Height);
        }

        /// <summary>
        /// Centres the editor in a fixed 400 by 400 area at 200, 200 in place of a real parent.
        /// </summary>
        public static string Edit(string text, string caption)
        {
            return Edit(text, caption,
                        mintxtboxwidth, mintxtboxheight,
                        200, 200, 400, 400);
        }

        /// <summary>
        /// Measures like Show, but with 4 pixels between lines, minimum text area sizes, an
        /// editable box and centring over the given parent rectangle. Returns the edited text on
        /// Okay, null on Cancel, and a fixed marker string when XRelay is set.
        /// </summary>
        public static string Edit(string text, string caption,
                                  int minTxtBoxWidth, int minTxtBoxHeight,
                                  int parentX, int parentY, int parentW, int parentH)
        {
            if (XRelay == null)
            {
                var msgBoxCp = new MessageBoxCp();
                Font f = msgBoxCp.textBoxMain.Font;

                string line;
                int lineNo = 1;
                var size = new Size(0, 0);
                while ((line = GetTextLine(lineNo, text, Environment.NewLine)) != null)
                {
                    Size sizeline = TextRenderer.MeasureText(line, f);
                    if (size.Width < sizeline.Width)
                    {
                        size.Width = sizeline.Width;
                    }
                    size.Height += sizeline.Height + 4;
                    lineNo++;
                }

                // Example with a minimum of 155: a widest line of 100 gives a width of 195, and
                // one of 200 gives 240.
                if (size.Width < minTxtBoxWidth)
                {
                    size.Width = minTxtBoxWidth + add2txtboxwidth;
                }
                else
                {
                    size.Width += add2txtboxwidth;
                }

                // Example with a minimum of 25: one 13-pixel line totals 17, so the height becomes
                // 25 + 87 = 112.
                if (size.Height < minTxtBoxHeight)
                {
                    size.Height = minTxtBoxHeight + add2txtboxheight;
                }
                else
                {
                    size.Height += add2txtboxheight;
                }

                msgBoxCp.Size = new Size(size.Width, size.Height);

                // Example: a parent width of 400 and a form width of 195 give x = 102, so the form
                // sits at parentX + 102.
                int x = (parentW - msgBoxCp.Size.Width) / 2;
                int y = (parentH - msgBoxCp.Size.Height) / 2;

                msgBoxCp.Location = new Point(parentX + x, parentY + y);

                // The designer makes the box read-only, so Edit must clear that flag to allow
                // typing.
                msgBoxCp.textBoxMain.ReadOnly = false;
                msgBoxCp.textBoxMain.Text = text;
                msgBoxCp.textBoxMain.Select(0, 0);
                msgBoxCp.Text = caption;

                var rc = msgBoxCp.ShowDialog(PANRServ.FrmMain.PanrServForm);

                // The text is read before Dispose; null tells the caller that the user cancelled.
                string editedText = rc == DialogResult.OK ? msgBoxCp.textBoxMain.Text : null;

                msgBoxCp.Dispose();
                return editedText;
            }
            PANRServ.FrmMain.PanrServForm.Invoke(PANRServ.FrmMain.PanrServForm.UpdateStatusLine, new object[] { 1, "[" + caption + "]: " + text });
            return "MsgBoxCP_Edit_DISABLED";
        }

        /// <summary>
        /// Returns line number linNo, counting from 1, with lines split on endOfLine using ordinal
        /// comparison. It returns null for null text, for linNo below 1, for a line past the last
        /// separator, or for a line that would start at the very end of the text.
        /// </summary>
        public static string GetTextLine(int linNo, string text, string endOfLine)
        {
            string line = null;
            if (text != null)
            {
                var start = 0;
                for (var i = 1; i <= linNo; i++)
                {
                    int index = -1;
                    if (i == linNo)
                    {
                        if (text.Length > start)
                        {
                            index = text.Substring(start).IndexOf(endOfLine, StringComparison.Ordinal);
                            if (index >= 0)
                            {
                                line = text.Substring(start, index);
                            }
                            else
                            {
                                line = text.Substring(start);
                            }
                        }
                        else
                        {
                            line = null;
                        }
                    }
                    else
                    {
                        if (text.Length <= start)
                        {
                            break;
                        }
                        index = text.Substring(start).IndexOf(endOfLine, StringComparison.Ordinal);
                        if (index < 0)
                        {
                            break;
                        }
                        start += index + endOfLine.Length;
                    }
                }
            }
            return line;
        }


        private void buttonOkay_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}

using MXPBridge;

namespace PANRServ
{
    /// <summary>
    /// Asks for one line of text, over the main form, with MessageBoxCp.Edit.
    /// </summary>
    public static class PromptForString
    {
        /// <summary>
        /// Returns the text entered on Okay, or null on Cancel.
        /// </summary>
        public static string ShowDialog(string prompt, string label, string defaultText)
        {
            return MessageBoxCp.Edit(defaultText ?? "", prompt + " (" + label + ")",
                                     FrmMain.PanrServForm.Location, FrmMain.PanrServForm.Size);
        }
    }
}

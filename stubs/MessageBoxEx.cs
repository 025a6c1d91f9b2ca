// Stand-in for the maker's message box library Utils.MessageBoxExLib: only the members that the
// program calls, handed on to System.Windows.Forms.MessageBox.
using System.Windows.Forms;

namespace Utils.MessageBoxExLib
{
    /// <summary>
    /// Ikona poruke; vrijednosti su one od MessageBoxIcon.
    /// </summary>
    public enum MessageBoxExIcon
    {
        Error = MessageBoxIcon.Error,
        Exclamation = MessageBoxIcon.Exclamation,
        Information = MessageBoxIcon.Information
    }

    /// <summary>
    /// Prikazuje poruku korisniku.
    /// </summary>
    public static class MessageForm
    {
        public static DialogResult Show(string inCaption, MessageBoxExIcon inIcon, string inText, MessageBoxButtons inButtons)
        {
            return MessageBox.Show(inText, inCaption, inButtons, (MessageBoxIcon)inIcon);
        }
    }
}

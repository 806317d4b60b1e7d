using System.Windows;

namespace RadialMenu_C
{
    /// <summary>
    /// A message box with an OK button, or with Yes and No.
    /// </summary>
    public class MsgBox
    {
        public enum btnType
        {
            btnOk,
            btnYesNo
        }

        /// <summary>
        /// True when the user answers Yes or OK.
        /// </summary>
        public bool Show(string title, string message, btnType buttons)
        {
            MessageBoxResult result = MessageBox.Show(message, title, buttons == btnType.btnYesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK);
            return result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
        }
    }
}

/*
 * Checks user text for being blank or containing a reserved character and returns which case
 * applied. On a failure it queues a message box through the control's BeginInvoke instead of
 * showing it directly.
 */
using System;
using System.Windows.Forms;
using System.Resources;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    public class CharactersChecker
    {
        private delegate void MessageBoxInvoker(Control c, string msg);
        /// <summary>
        /// IndexOfAny finds any one of these characters, and a single match makes the text Invalid.
        /// </summary>
        private static char[] msInvalidChars = { '>', '<', '\\', '"', '/', ':', ';', '?', '*', '|', ',', '=', '`' };

        public static CharacterTypes ValidateInvalidCharacters(string text, System.Windows.Forms.Control c, string blankMessage,
                                                                                                            string invalidMessage)
        {
            // Null and whitespace-only text both count as Blank, and the character check runs only
            // on non-blank text.
            if (null == text || string.IsNullOrEmpty(text.Trim()))
            {
                // The message box is posted to the control's thread, so this method returns its
                // result before the box appears.
                c.BeginInvoke(new MessageBoxInvoker(CharactersChecker.ErrorMessage), new object[] {c, blankMessage});
                return CharacterTypes.Blank;
            }

            int nIndex = text.IndexOfAny(msInvalidChars);
            if (nIndex >= 0)
            {
                c.BeginInvoke(new MessageBoxInvoker(CharactersChecker.ErrorMessage), new object[] { c, invalidMessage });
                return CharacterTypes.Invalid;
            }

            return CharacterTypes.Valid;
        }

        private static void ErrorMessage(System.Windows.Forms.Control c, string msg)
        {
            V12MessageBox.Show(c, msg);
        }
    }
}

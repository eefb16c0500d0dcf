/*
 * Turns Windows Forms key values into display text for shortcuts. The single-key method splits a
 * Keys value into its Shift, Control and Alt flags and the remaining key code. It names each part
 * through KeyNames or GetKeyName and joins them with KeyNames.KeyCombinationFormat. The sequence
 * method calls it once per key and joins the results with KeyNames.ShortcutSeparator. No state is
 * kept, and AShortcut.GetShortcutString calls the single-key method with the shortcut's key.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class KeysStringConverter
    {
        public static string GetKeysString(Keys key)
        {
            Keys single = key;

            // clear our modifier keys
            single &= ~Keys.Alt;
            single &= ~Keys.Shift;
            single &= ~Keys.Control;

            string modifierString = string.Empty; 
            string keyString = string.Empty;

            // Each later modifier is passed as the first format argument, ahead of the text built
            // so far, so with all three flags set the arguments nest as Alt, then Ctrl, then
            // Shift.
            if ((key & Keys.Shift) != 0)
            {
                modifierString = 
                    modifierString == string.Empty ? KeyNames.Shift :
                    string.Format(KeyNames.KeyCombinationFormat, KeyNames.Shift, modifierString);
            }
            if ((key & Keys.Control) != 0)
            {
                modifierString =
                    modifierString == string.Empty ? KeyNames.Ctrl :
                    string.Format(KeyNames.KeyCombinationFormat, KeyNames.Ctrl, modifierString);
            }
            if ((key & Keys.Alt) != 0)
            {
                modifierString =
                    modifierString == string.Empty ? KeyNames.Alt :
                    string.Format(KeyNames.KeyCombinationFormat, KeyNames.Alt, modifierString);
            }

            // A key code that is itself a modifier key gets no name of its own. So Keys.Control |
            // Keys.ControlKey yields only the Ctrl name instead of naming Control twice, and a
            // bare Keys.ShiftKey with no flag yields an empty string.
            if (single != Keys.ShiftKey && single != Keys.ControlKey && single != Keys.Menu)
            {
                keyString = GetKeyName(single);
            }
            
            var shortcutStr = string.Empty;
            // The format is applied only when both parts are present. For example, Keys.Control |
            // Keys.S passes the Ctrl name and "S" to KeyCombinationFormat.
            if (modifierString == string.Empty)
            {
                shortcutStr = keyString;
            }
            else if (keyString == string.Empty)
            {
                shortcutStr = modifierString;
            }
            else
            {
                shortcutStr = string.Format(KeyNames.KeyCombinationFormat, modifierString, keyString);
            }

            return shortcutStr;
        }

        public static string GetKeysString(IEnumerable<Keys> keys)
        {
            // An empty sequence returns an empty string.
            string shortcutStr = string.Empty;

            foreach (Keys key in keys)
            {
                string str = GetKeysString(key);

                // The test is on the accumulated text, so a key whose name is empty adds no
                // leading separator while nothing has been added yet.
                if (shortcutStr == string.Empty)
                {
                    shortcutStr = str;
                }
                else
                {
                    shortcutStr= shortcutStr + KeyNames.ShortcutSeparator + str;
                }
            }
            return shortcutStr;
        }

        static string GetKeyName(Keys key)
        {
            Keys single = key;
            switch (single)
            {
                case Keys.PageDown:
                    return KeyNames.PageDown;

                case Keys.PageUp:
                    return KeyNames.PageUp;

                case Keys.Alt:
                case Keys.Menu:
                    return KeyNames.Alt;

                case Keys.ShiftKey:
                case Keys.Shift:
                    return KeyNames.Shift;

                case Keys.ControlKey:
                case Keys.Control:
                    return KeyNames.Control;

                case Keys.Tab:
                    return KeyNames.Tab;

                case Keys.Space:
                    return KeyNames.Space;

                case Keys.Escape:
                    return KeyNames.Escape;

                case Keys.Home:
                    return KeyNames.Home;

                case Keys.End:
                    return KeyNames.End;

                case Keys.Insert:
                    return KeyNames.Insert;

                case Keys.Delete:
                    return KeyNames.Delete;

                // Top-row digit keys show as the bare digit, because their enum names carry a D
                // prefix, as in D1.
                case Keys.D0:
                    return "0";

                case Keys.D1:
                    return "1";

                case Keys.D2:
                    return "2";

                case Keys.D3:
                    return "3";

                case Keys.D4:
                    return "4";

                case Keys.D5:
                    return "5";

                case Keys.D6:
                    return "6";

                case Keys.D7:
                    return "7";

                case Keys.D8:
                    return "8";

                case Keys.D9:
                    return "9";

                // OEM keys map to fixed characters that do not depend on the active keyboard
                // layout.
                case Keys.OemSemicolon:
                    return ";";

                case Keys.OemQuestion:
                    return "/";

                case Keys.Oemtilde:
                    return "`";

                case Keys.OemOpenBrackets:
                    return "[";

                case Keys.OemPipe:
                    return "\\";

                case Keys.OemCloseBrackets:
                    return "]";

                case Keys.OemQuotes:
                    return "\'";

                case Keys.Oemplus:
                    return "=";

                case Keys.Oemcomma:
                    return ",";

                case Keys.OemMinus:
                    return "-";

                case Keys.OemPeriod:
                    return ".";

                // Keys without a case show their enum name; for example, Keys.F5 gives "F5" and
                // Keys.A gives "A".
                default:
                    return key.ToString();
            }
        }

    }
}

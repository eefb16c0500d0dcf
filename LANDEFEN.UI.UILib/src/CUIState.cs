/*
 * Internal enum of UI interaction states: none, split, populate, adjust, rubber, delete and move.
 */
using System.Windows.Forms;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{    
    internal enum CUIState
    {
        None,
        Split,
        Populate,
        Adjust,
        Rubber,
        Delete,
        Move
    }
}

/*
 * Event data for SelectedColorChanged that carries one FColor, fixed at construction and read back
 * through the Color property.
 */
using System;

using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    //
    // the sent back event arguements
    //
    public class ColorEventArgs : EventArgs
    {
        #region Variables

        FColor mColor;

        #endregion//Variables

        #region Constructor

        public ColorEventArgs(FColor color)
        {
            mColor = color;
        }

        #endregion//Constructor

        #region Properties

        public FColor Color
        {
            get 
            {
                return mColor;
            }
        }
        #endregion//Properties
    }
}

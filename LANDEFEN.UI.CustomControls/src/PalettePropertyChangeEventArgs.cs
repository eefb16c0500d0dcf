/*
 * Carries one change-type value to event handlers; the constructor sets it once and the property
 * exposes it read-only.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    public class PalettePropertyChangeEventArgs : EventArgs
    {
        private PalettePropertyChangeType mChangeType;

        public PalettePropertyChangeEventArgs(PalettePropertyChangeType changeType) : base()
        {
            mChangeType = changeType;
        }

        public PalettePropertyChangeType ChangeType
        {
            get { return mChangeType; }
        }
    }
}

/*
 * Offers a number combo box preset with seven tracking values, from 1.0 to 4.0 in steps of 0.5.
 * Its overridden properties give the NumberComboBox base the tooltip, the overflow message and the
 * minimum and maximum tracking limits taken from the text Char type.
 */
using System;
using LANDEFEN.GeomTypes.Text;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
    public class TrackingComboBox : NumberComboBox
    {
        private static readonly float[] kTrckings = { 1.0f, 1.5f, 2.0f, 2.5f, 3.0f, 3.5f, 4.0f };
        public TrackingComboBox() : base()
        {
            // The seven items are added between BeginUpdate and EndUpdate, so the list is filled
            // as one batch.
            BeginUpdate();
            float f;
            foreach (float tracking in kTrckings)
            {
                f = tracking;
                Add(new NumberComboBoxItem(f));
            }
            EndUpdate();
        }

        protected override string ToolTip
        {
            get 
            {
                return StringTable.TrackingComboBoxToolTip;
            }
        }
        protected override string OverFlowMsg
        {
            get 
            {
                return StringTable.TrackingOverFlowMsg;
            }
        }
        protected override float MaxValue
        {
            get { return LANDEFEN.GeomTypes.Text.Char.MaxTrackingValue; }
        }
        protected override float MinValue
        {
            get { return LANDEFEN.GeomTypes.Text.Char.MinTrackingValue; }
        }
    }
}

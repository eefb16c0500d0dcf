/*
 * Class description for the split container, shared through one static instance; it names the
 * control, sets its action id and docking options, and keeps it out of public listings.
 */
using System;

namespace LANDEFEN.UI.UILib
{
    using System.Windows.Forms;
    using LANDEFEN.CoreApi;
    using LANDEFEN.UI.CustomControls;

    internal class SplittableViewClassDesc : ACustomControlClassDesc
    {
        /// <summary>
        /// Shared instance passed to CustomControlsManager.RegisterInstance when ControlDesc
        /// creates a view, and returned by ClassDesc.
        /// </summary>
        public static SplittableViewClassDesc msCD = new SplittableViewClassDesc();

        public SplittableViewClassDesc() 
        {
            Name = "Splittable View";
            ActionID = "Action.CustomControls.SplittableView";
            ActionDescription = StringTable.GetString("CUI_Splittable UI frame");
            FixedWidth = false;
            FixedHeight = false;
            Dockable = true;
            Floatable = true;
            CreateFloaterAction = false;
            CreateSecondaryViewAction = false;
            Public = false;
        }

        /// <summary>
        /// Always creates Column style; SplitLeaf constructs its views directly with the style it
        /// needs.
        /// </summary>
        public override Control GetCustomControl()
        {
            return new SplittableView(AutoLayoutPanelStyle.Column);
        }

        public override ClassDesc ClassDesc
        {
            get 
            {
                return msCD;
            }
        }
    }
}

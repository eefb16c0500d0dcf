/*
 * A clickable beige panel that, when it sits in an AutoLayoutPanel, shows or hides the controls on
 * one side of it in the layout order. Its class descriptor registers it as a dockable,
 * non-floating custom control 5 wide with fixed width, and creates a new HideUI on each request.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    internal class HideUIClassDesc : ACustomControlClassDesc
    {
        public static HideUIClassDesc msCD = new HideUIClassDesc();

        public HideUIClassDesc()
        {
            Name = StringTable.GetString("CUI_Hide UI Toggle");
            ActionCategoryID = "Category.Actions.Debug";
            ActionID = "Action.CustomControls.HideUI";
            ActionDescription = StringTable.GetString("CUI_Horizontal Splitter between two panels");
            FixedWidth = true;
            FixedHeight = false;
            Dockable = true;
            Floatable = false;
            CreateFloaterAction = false;
            CreateSecondaryViewAction = false;
            Width = 5;
        }

        public override Control GetCustomControl()
        {
            return new HideUI();
        }

        public override LANDEFEN.CoreApi.ClassDesc ClassDesc
        {
            get
            {
                return msCD;
            }
        }
    }

    internal class HideUI : V12Panel
    {
        public HideUI()
        {
            BackColor = Color.Beige;
        }

        protected override void OnClick(EventArgs e)
        {
            AutoLayoutPanel panel = Parent as AutoLayoutPanel;
            if (panel == null)
                return;

            int[] order = panel.GetWindowOrder();
            int rubberIndex = panel.RubberIndex;
            bool beforeRubber = true;

            // Painting stays frozen across all the visibility changes and the relayout, and is
            // released only after PerformLayout.
            panel.FreezePainting = true;

            // find our own position in the layout order
            int selfIndex = 0;
            for (int i = 0; i < panel.Controls.Count; i++)
            {
                Control control = panel.Controls[order[i]];
                // The rubber check runs before the self check, so a control sitting exactly at the
                // rubber index counts as being after the rubber.
                if (i == rubberIndex)
                    beforeRubber = false;

                if (control == this)
                {
                    selfIndex = i;
                    break;
                }
            }

            bool first = true;
            for (int i = 0; i < panel.Controls.Count; i++)
            {
                IAutoLayoutControl layoutControl = (IAutoLayoutControl)panel.Controls[order[i]];
                bool show = false;

                // Before the rubber, only the first control after this one is toggled; its new
                // state is then copied to every later control, e.g. if that control was visible,
                // it and all controls after it are hidden.
                if (beforeRubber && i > selfIndex)
                {
                    if (first)
                    {
                        show = !layoutControl.ShowControl;
                        first = false;
                    }

                    if (layoutControl.ShowControl == show)
                        continue;

                    layoutControl.ShowControl = show;
                }

                // At or after the rubber, each control before this one is flipped on its own
                // instead.
                if (!beforeRubber && i < selfIndex)
                    layoutControl.ShowControl = !layoutControl.ShowControl;
            }

            panel.PerformLayout();
            panel.FreezePainting = false;
        }
    }
}

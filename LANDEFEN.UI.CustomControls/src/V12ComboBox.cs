/*
 * A ComboBox whose background comes from UIColorManager's "ListBoxBackground" colour. It meets
 * IAutoLayoutControl by forwarding each member to an AutoLayoutControl helper created in the
 * constructor. The helper holds the layout hints, margins and flags; this class keeps no layout
 * state of its own.
 */
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.CustomControls
{
    public class V12ComboBox : ComboBox,IAutoLayoutControl
    {
        /// <summary>
        /// Assigned only in the constructor and private, so the forwarding members always reach the
        /// same helper.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;

        public V12ComboBox()
        {
            // The colour is set once here; nothing in this class updates it later.
            BackColor = UIColorManager.GetColor("ListBoxBackground");
            // Passes this control as the owner, starting with AutoLayoutControlFlags.None, so no
            // anchor or proportional sizing flag is set.
            mAutoLayoutControl=new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);
        }

        #region IAutoLayoutControl member
        public bool ShowControl
        {
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        /// <summary>
        /// The point and its X and Y parts are forwarded separately; how they relate is decided by
        /// the helper.
        /// </summary>
        public System.Drawing.Point LocationHint
        {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        public int LocationHintX
        {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }
         
        public int LocationHintY
        {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        /// <summary>
        /// The same holds for the size and its width and height parts.
        /// </summary>
        public System.Drawing.Size SizeHint
        {
            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        public int SizeHintWidth
        {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        public int SizeHintHeight
        {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }
        /// <summary>
        /// Flags can be passed singly or combined, for example AnchorLeft|AnchorTop; the helper
        /// decides how they are stored.
        /// </summary>
        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }
        
        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        /// <summary>
        /// The four margins are plain pass-throughs to the helper.
        /// </summary>
        public int MarginLeft
        {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        public int MarginRight
        {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        public int MarginTop
        {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        public int MarginBottom
        {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }
	
	    #endregion
    }
}

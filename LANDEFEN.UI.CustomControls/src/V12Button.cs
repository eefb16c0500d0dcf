/*
 * Button that implements IAutoLayoutControl by forwarding its layout members to a private
 * AutoLayoutControl helper bound to this button. Visibility, location and size hints, margins and
 * flags all live in that helper, so layout code reads and writes them through these members while
 * Button keeps its normal behaviour. The constructor zeroes all four margins and switches to
 * system-drawn styling.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class V12Button : System.Windows.Forms.Button, IAutoLayoutControl
    {
        //
        // Member variables
        //
        private AutoLayoutControl mAutoLayoutControl;


        //
        //	properties
        //
        public bool ShowControl
        {
            // These forwards rely on the helper created in the constructor being non-null.
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        public Point LocationHint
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
        public Size SizeHint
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
        /// Flag operations pass through unchanged to the helper.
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
        /// Margins are stored in the helper rather than in Control.Margin, so layout code reading
        /// IAutoLayoutControl sees these values.
        /// </summary>
        public int MarginLeft
        {
            get
            {
                return mAutoLayoutControl.MarginLeft;
            }
            set
            {
                mAutoLayoutControl.MarginLeft = value;
            }
        }

        public int MarginRight
        {
            get
            {
                return mAutoLayoutControl.MarginRight;
            }
            set
            {
                mAutoLayoutControl.MarginRight = value;
            }
        }

        public int MarginTop
        {
            get
            {
                return mAutoLayoutControl.MarginTop;
            }
            set
            {
                mAutoLayoutControl.MarginTop = value;
            }
        }

        public int MarginBottom
        {
            get
            {
                return mAutoLayoutControl.MarginBottom;
            }
            set
            {
                mAutoLayoutControl.MarginBottom = value;
            }
        }

        //
        // Constructor
        //
        public V12Button()
            : base()
        {
            // Created before any margin is set, since each margin setter writes through to this
            // helper; the meaning of the 0 and false arguments is defined by AutoLayoutControl.
            this.mAutoLayoutControl = new AutoLayoutControl(this, 0, false);

            MarginLeft = 0;
            MarginRight = 0;
            MarginTop = 0;
            MarginBottom = 0;

            // FlatStyle.System lets the operating system draw the button.
            FlatStyle = FlatStyle.System;
        }

    }
}

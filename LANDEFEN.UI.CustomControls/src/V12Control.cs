/*
 * Base user control that takes its colors from the UIColorManager theme, can paint a gradient
 * background, attaches itself to MetaTip, and passes every layout hint, margin and flag member to
 * a private AutoLayoutControl helper. The theme colors are applied in the constructor, on Enabled
 * changes, and whenever BackColor would match the parent's. The IAutoLayoutControl members keep no
 * state of their own and only forward values.
 */
using System;
using System.Drawing;
using System.Drawing.Text; 
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class V12Control : UserControl, IAutoLayoutControl, IMetaTipProvider
    {
        /// <summary>
        /// Created in the constructor; it holds all auto-layout state for this control.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;

        bool mGradientBackground;

        #region IMetaTipProvider Implementation
        /// <summary>
        /// The default tip is the control's Text; subclasses can override it to supply another.
        /// </summary>
        public virtual string GetTip()
        {
            return Text; 
        }
        #endregion IMetaTipProvider Implementation

        /// <summary>
        /// If the back color is set to the same color as the parent, it is replaced with the
        /// theme's ControlBackground color. The control is then never drawn in its parent's color.
        /// The base method is called once for the color that is finally kept.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            if(Parent != null)
            {
                if(this.BackColor == this.Parent.BackColor)
                {
                    // Assigning BackColor here re-enters this override. When the theme color
                    // differs from the parent's, that nested call reaches the base method, and
                    // this outer call then returns.
                    this.BackColor = UIColorManager.GetColor("ControlBackground");
                    if(this.BackColor != this.Parent.BackColor)
                    {
                        return;
                    }
                }
            }
            base.OnBackColorChanged(e);
        }

        /// <summary>
        /// Parent is still null here, so if the BackColor assignment raises a change it goes
        /// straight to the base handler; the parent check applies only once the control is placed.
        /// </summary>
        public V12Control()
        {
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);
            this.BackColor = UIColorManager.GetColor("ControlBackground");
            MetaTip.AttachMetaTip(this); 
        }

        /// <summary>
        /// The setter only stores the flag and does not repaint; OnPaintBackground reads it on the
        /// next paint.
        /// </summary>
        public bool GradientBackground
        {
            get
            {
                return mGradientBackground;
            }

            set
            {
                mGradientBackground = value;
            }
        }

        /// <summary>
        /// Base runs first; then ForeColor is switched between the theme's foreground and
        /// disabled-text colors, replacing any ForeColor that was set directly.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs ea)
        {
            base.OnEnabledChanged(ea);
            if(this.Enabled)
            {
                this.ForeColor = UIColorManager.GetColor("UIForeground");
            }
            else
            {
                this.ForeColor = UIColorManager.GetColor("DisabledText"); 
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        /// <summary>
        /// The gradient is used only when GradientBackground is on and UseWindowsColors is off;
        /// otherwise the area is cleared with BackColor. The brush is created and disposed on each
        /// paint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pea)
        {
            if(!mGradientBackground || UIColorManager.UseWindowsColors)
            {
                pea.Graphics.Clear(this.BackColor);
                return; 
            }

            Brush background = GradientBackgroundBrush.Create(this);
            pea.Graphics.FillRectangle(background, 0, 0, this.Width, this.Height); 
            background.Dispose(); 
        }

	    /// <summary>
	    /// Static, so a single value is shared by every V12Control and subclass.
	    /// </summary>
	    static TextRenderingHint msTextRenderingHint;
	    public static TextRenderingHint TextRenderingHint
	    {
		    get { return msTextRenderingHint; }
		    set { msTextRenderingHint = value; }
	    }
        #region Automatic Layout Control Stuff

        public bool ShowControl 
        {
            get
            {
                return mAutoLayoutControl.ShowControl;
            }

            set
            {
                mAutoLayoutControl.ShowControl = value;
            }
        }

        public Point LocationHint
        {
            get
            {
                return mAutoLayoutControl.LocationHint;
            }

            set
            {
                mAutoLayoutControl.LocationHint = value;
            }
        }

        public int LocationHintX
        {
            get
            {
                return mAutoLayoutControl.LocationHintX;
            }

            set
            {
                mAutoLayoutControl.LocationHintX = value;
            }
        }

        public int LocationHintY
        {
            get
            {
                return mAutoLayoutControl.LocationHintY;
            }

            set
            {
                mAutoLayoutControl.LocationHintY = value;
            }
        }

        public Size SizeHint
        {
            get
            {
                return mAutoLayoutControl.SizeHint;
            }

            set
            {
                mAutoLayoutControl.SizeHint = value;
            }
        }

        public int SizeHintWidth
        {
            get
            {
                return mAutoLayoutControl.SizeHintWidth;
            }

            set
            {
                mAutoLayoutControl.SizeHintWidth = value;
            }
        }

        public int SizeHintHeight
        {
            get
            {
                return mAutoLayoutControl.SizeHintHeight;
            }

            set
            {
                mAutoLayoutControl.SizeHintHeight = value;
            }
        }

        /// <summary>
        /// Flag operations pass straight to the helper, which owns the flag set.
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
        /// These margins are kept by the helper and are separate from the inherited Control.Margin
        /// property.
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


        #endregion //Automatic Layout Control Stuff
    }
}

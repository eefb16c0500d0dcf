/*
 * Shows an FColor as a solid, borderless, double-buffered panel with a one-pixel border. Setting
 * Color stores the value, copies its red, green and blue into BackColor, raises ColorChanged
 * through the control's shared Events list and then invalidates the panel. OnPaint draws the
 * border with a pen looked up by name from UIColorManager and then lets the base panel paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.MathLib;

/// <summary>
/// ***
/// This file contains LANDEFEN-coupled code
/// ***
/// 
/// LANDEFEN Coupling Items:
///     - V12Panel (inheritance)
///     - LANDEFEN.UI.UIColorManager - to get pens
///     - LANDEFEN.MathLib - FColor (object FColor)
/// </summary>


namespace LANDEFEN.UI.CustomControls
{
    public class ColorSwatch : V12Panel
    {
        /// <summary>
        /// Backing value for Color; BackColor is derived from it only when Color is set.
        /// </summary>
        FColor mColor;
        /// <summary>
        /// Key object that identifies ColorChanged handlers in the Events list; one instance is
        /// shared by all swatches.
        /// </summary>
        static readonly object ColorChangedEvent = new object();

        public ColorSwatch()
        {
            this.BorderStyle = BorderStyle.None;
            this.DoubleBuffered = true;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FColor Color
        {
            get
            {
                return mColor;
            }
            set
            {
                mColor = value;
                // Only R, G and B are copied, so the swatch is always opaque whatever alpha the
                // FColor holds.
                this.BackColor = System.Drawing.Color.FromArgb((int)mColor.SystemColor.R,
                                                               (int)mColor.SystemColor.G,
                                                               (int)mColor.SystemColor.B);
                // fire OnColorChanged
                this.OnColorChanged(new EventArgs());

                // Invalidating queues a repaint, so OnPaint redraws the border over the new
                // background.
                this.Invalidate();  // refresh color
            }
        }

        public event EventHandler ColorChanged
        {
            add
            {
                Events.AddHandler(ColorChangedEvent, value);
            }
            remove
            {
                Events.RemoveHandler(ColorChangedEvent, value);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // draw the border
            Pen pen = UIColorManager.GetPen("MediumBorderColor");
            // Width and height are reduced by one so the right and bottom edges land inside the
            // client area; a 20x10 client draws from (0,0) to (19,9).
            e.Graphics.DrawRectangle(pen,
                                     0, 0,
                                     this.ClientSize.Width - 1, this.ClientSize.Height - 1);
            base.OnPaint(e);
        }

        protected virtual void OnColorChanged(EventArgs e)
        {
            // The lookup yields null when no handler has subscribed, so the check prevents the
            // call.
            EventHandler eh = (EventHandler)Events[ColorChangedEvent];
            if (eh != null)
            {
                eh(this, e);
            }
        }
    }
}

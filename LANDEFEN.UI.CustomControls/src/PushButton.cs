using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LANDEFEN.UI;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Push button supporting toggle, menu, rollup and radio group styles.
    /// </summary>
    public class PushButton : V12Control, IButtonControl
    {
        #region Constants

        /// <summary>
        /// Border width.
        /// </summary>
        private const int msBorderWidth = 1;

        /// <summary>
        /// Width of rectangle containing menu triangle.
        /// </summary>
        private const int msMenuWidth = 5;

        /// <summary>
        /// Width of rolled up triangle
        /// </summary>
        private const int msRollupButtonWidth = 10;

        /// <summary>
        /// Right/top/bottom shift from the menu width.
        /// </summary>
        private const int msMenuTextMargin = 3;

        /// <summary>
        /// Top margin above the menu triangle.
        /// </summary>
        private const int msMenuTopMargin = 7;

        /// <summary>
        /// Top margin above a rollup triangle.
        /// </summary>
        private const int msRollupTopMargin = 3;

        /// <summary>
        /// Bottom margin below rollup triangle
        /// </summary>
        private const int msRollupBotMargin = 5;


        #endregion

        #region Member Variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set if button currently pressed by mouse.
        /// </summary>
        private bool mPressed = false;

        /// <summary>
        /// Set if button currently pressed.
        /// </summary>
        private bool mChecked = false;

        /// <summary>
        /// Set if button is a menu-style button.
        /// </summary>
        private bool mMenuStyle = false;

        /// <summary>
        /// Set if this is a title over rollup controls.
        /// </summary>
        private bool mRollupTitle = false;

        /// <summary>
        /// Set if controls are rolled up.
        /// </summary>
        private bool mRolledUp = false;

        /// <summary>
        /// Set if border is not to be drawn.
        /// </summary>
        private bool mNoBorder = false;

        /// <summary>
        /// Set if this button is the default push button on its form.
        /// </summary>
        private bool mIsDefault = false;

        /// <summary>
        /// Set if button switches state when clicked.
        /// </summary>
        private bool mCheckButtonStyle = false;

        /// <summary>
        /// Set if show both icon and text label.
        /// </summary>
        private bool mShowIconAndText = false;

        /// <summary>
        /// Color displayed when button is checked
        /// </summary>
        private Color mCheckedColor;

        /// <summary>
        /// Text color displayed when button is checked
        /// </summary>
        private Color mCheckedTextColor;

        /// <summary>
        /// Icon to display if set
        /// </summary>
        private V12Icon mIcon = null;

        /// <summary>
        /// Result from a dialog if button used to dismiss a dialog
        /// </summary>
        private DialogResult mDialogResult;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Initialise a default PushButton
        /// </summary>
        public PushButton()
        {
            // Required for Win Form Designer support.
            InitializeComponent();

            // The checked colors are read once at construction, so later theme changes do not
            // reach buttons that already exist unless they are set again.
            CheckedColor = UIColorManager.GetColor("PushButtonCheckedColor");
            CheckedTextColor = UIColorManager.GetColor("PushButtonCheckedTextColor");

            // With standard double click off, a fast second click still goes through OnClick, so
            // toggle buttons flip on every click.
            SetStyle(ControlStyles.StandardDoubleClick, false);
            // ResizeRedraw repaints the whole button after a resize. The borders and triangles are
            // placed from Width and Height, so they would otherwise be left stale.
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Toolbar buttons are nice :)
            GradientBackground = false;

            // The margins are copied from UIInfo here; later changes to UIInfo do not follow.
            MarginTop = UIInfo.MarginTop;
            MarginBottom = UIInfo.MarginBottom;
            MarginRight = UIInfo.MarginRight;
            MarginLeft = UIInfo.MarginLeft;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Get accessor to determine if pushbutton is a menu button.
        /// </summary>
        public bool MenuButton
        {
            get { return mMenuStyle; }
            set { mMenuStyle = value; }
        }


        /// <summary>
        /// Get accessor to determine if this is  a title over rollup controls.
        /// </summary>
		public bool RollupTitle
        {
            get { return mRollupTitle; }
            set { mRollupTitle = value; }
        }


        /// <summary>
        /// Get/set if style uses rollup triangle.
        /// </summary>
        public bool RolledUp
        {
            get { return mRolledUp; }
            set { mRolledUp = value; }
        }


        /// <summary>
        /// Get accessor to determine if pushbutton has border set.
        /// </summary>
        public bool NoBorder
        {
            get { return mNoBorder; }
            set { mNoBorder = value; }
        }
        

        /// <summary>
        /// Get/set whether button is in toggle style mode that switches
        /// state every click.
        /// </summary>
        public bool CheckButtonStyle
        {
            get { return mCheckButtonStyle; }
            set { mCheckButtonStyle = value; }
        }
        
        /// <summary>
        /// Get/set icon to display.
        /// </summary>
        public V12Icon Icon
        {
            get { return mIcon; }
            set { mIcon = value; }
        }


        /// <summary>
        /// Get/set the icon is visible at the same time as the text machine
        /// </summary>
        public bool ShowIconAndText
        {
            get { return mShowIconAndText; }
            set { mShowIconAndText = value; }
        }


        #endregion

        #region Styling

        /// <summary>
        /// Draw the primitive border lines
        /// </summary>
        /// <param name="pea">The paint arguments, from which graphics region can be obtained.</param>
        private void DrawBorders(PaintEventArgs pea)
        {
            // Find pens.
            Pen darkPen = UIColorManager.GetPen("DarkBorderColor");
            Pen mediumPen = UIColorManager.GetPen("MediumBorderColor");
            Pen lightPen = UIColorManager.GetPen("LightBorderColor");

            // Draw border lines.
            pea.Graphics.DrawLine(darkPen, 0, 0, Width, 0);

            // The top edge uses the dark pen and the other three edges the medium pen. A light
            // line just inside the top gives a raised look.
            pea.Graphics.DrawLine(mediumPen, 0, 1, 0, Height - 1);

            pea.Graphics.DrawLine(mediumPen, 0, Height - 1, Width - 1, Height - 1);

            pea.Graphics.DrawLine(mediumPen, Width - 1, 1, Width - 1, Height - 1);

            pea.Graphics.DrawLine(lightPen, 1, 1, Width - 2, 1);
        }



        /// <summary>
        /// Are we in a toolsheaf
        /// </summary>
        private bool OnToolShelf()
        {
            // Only the parent chain up to four levels is searched; a ToolShelf any further up is
            // not detected. Each null check stops the walk before it dereferences a missing
            // parent.
            if (Parent is ColumnShelfPanel)
                return true;

           if (Parent == null)
               return false;


            if (Parent.Parent is ColumnShelfPanel)
                return true;

            if (Parent.Parent == null)
               return false;


            if (Parent.Parent.Parent is ColumnShelfPanel)
                return true;

            if ((Parent.Parent.Parent) == null)
                return false;

            if ((Parent.Parent.Parent.Parent) is ColumnShelfPanel)
                return true;
            
            return false;
        }

        /// <summary>
        /// Draw the display text for the button
        /// </summary>
        /// <param name="pea">The paint arguments, from which graphics region can be obtained.</param>
        private void DrawText(PaintEventArgs pea)
        {
            pea.Graphics.TextRenderingHint = TextRenderingHint;

            // Take account of menu button if used.
            string text = this.Text;
            // A menu button gives up msMenuWidth on the right for its triangle, so the text is
            // centred in what remains.
            int textWidth = Width - (mMenuStyle ? msMenuWidth : 0);
            Brush textBrush = new SolidBrush(ForeColor);
            SizeF textLayoutArea = new SizeF(textWidth - 2, Height - 2);
            StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);

            SizeF sz = pea.Graphics.MeasureString(text, Font, textLayoutArea, sf);

            // The text is shifted one pixel right and down while pressed, to match the icon's
            // pressed offset.
            float left = (textWidth - 1) / 2 - sz.Width / 2 + (mPressed ? 1 : 0);
            if (mRollupTitle)
            {
                // A rollup title starts its text at 26, to the right of the triangle drawn between
                // x = 10 and 20.
                left = 26 + (mPressed ? 1 : 0);
            }
            else if (OnToolShelf())
            {
                 left = 5 + (mPressed ? 1 : 0);
            }

            if (mShowIconAndText && mIcon != null)
            {
                // With both icon and text, the text sits right after the icon. This replaces the
                // rollup and tool shelf offsets and gets no pressed shift.
                left = 2 + mIcon.ImageList.ImageSize.Width;
            }

            // The top is computed in floats from the halved integer height. Height 21 gives 10
            // minus half the text height.
            float top = Height / 2 - sz.Height / 2 + (mPressed ? 1 : 0);
            RectangleF layoutRect = new RectangleF(left, top, sz.Width, sz.Height);

            pea.Graphics.DrawString(text, Font, textBrush, layoutRect, sf);
        }

        /// <summary>
        /// Method to draw menu-style triangle.
        /// </summary>
        /// <param name="pea">The paint arguments, from which graphics region can be obtained.</param>
        private void DrawMenuTriangle(PaintEventArgs pea)
        {
            pea.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // The triangle points right and sits inside the reserved menu area, 3 pixels in from
            // the right edge.
            int left = Width - msMenuWidth - msMenuTextMargin - 1;
            int right = Width - msMenuTextMargin + 1;
            int top = msMenuTopMargin + 1;
            // The point is at the vertical middle and the base runs from 8 down to Height - 6. The
            // base collapses once the height reaches about 14 or less.
            int bottom = Height - msMenuTopMargin + 1;
            int middle = Height / 2;

            Brush triBrush = new SolidBrush(Color.FromArgb(140, 140, 140));

            Point p1 = new Point(left, top);
            Point p2 = new Point(left, bottom);
            Point p3 = new Point(right, middle);

            pea.Graphics.FillPolygon(triBrush, new Point[] { p1, p2, p3 });
        }


        /// <summary>
        /// Method to draw rollup-style triangle.
        /// </summary>
        /// <param name="pea">The paint arguments, from which graphics region can be obtained.</param>
        private void DrawRollupTriangle(PaintEventArgs pea)
        {
            // Fixed x range 10..20 with the point at 15. A rollup title must leave that space free
            // on the left.
            int left = msRollupButtonWidth;
            int right = 20;
            int top = 3;
            int bottom = Height - 5;
            int middle = 15;

            Brush triBrush = new SolidBrush(Color.DarkGray);

            Point p1;
            Point p2;
            Point p3;

            // When expanded, the triangle points down (base on top). When rolled up, it is flipped
            // to point up.
            if (mRolledUp == false)
            {
                p1 = new Point(left, top);
                p2 = new Point(right, top);
                p3 = new Point(middle, bottom);
            }
            else
            {
                p1 = new Point(left, bottom);
                p2 = new Point(right, bottom);
                p3 = new Point(middle, top);
            }


            pea.Graphics.FillPolygon(triBrush, new Point[] { p1, p2, p3 });

            Pen p = new Pen(Color.Black, 1.0f);

            // The first point is repeated so DrawLines closes the outline around the filled
            // triangle.
            pea.Graphics.DrawLines(p, new Point[] { p1, p2, p3, p1 });

            triBrush.Dispose();
            p.Dispose();


        }


        /// <summary>
        /// Method to draw button icon.
        /// </summary>
        /// <param name="pea">The paint arguments, from which graphics region can be obtained.</param>
        private void DrawIcon(PaintEventArgs pea)
        {
            ImageList images = mIcon.ImageList;

            // Center within ourselves.

            if (mShowIconAndText)
            {
                // With text, the icon is pinned 1 pixel from the left, and DrawText starts the
                // text just after it. Without text, it is centred in both directions.
                images.Draw(pea.Graphics, 
                    1 + (mPressed ? 1 : 0),
                    (Height - images.ImageSize.Height) / 2 + (mPressed ? 1 : 0),
                                mIcon.ImageIndex
                    );
            }
            else
            {
                images.Draw(pea.Graphics, 
                    (Width - images.ImageSize.Width) / 2 + (mPressed ? 1 : 0),
                    (Height - images.ImageSize.Height) / 2 + (mPressed ? 1 : 0),
                    mIcon.ImageIndex
                    );
            }
            
        }


        #endregion

        #region Overrides of Control

         /// <summary>
        /// Handler for mouse entering our space.  Restore the cursor (we might have changed it).
        /// </summary>
        /// <param name="ea">Event arguments.</param>
        protected override void OnMouseEnter(EventArgs ea)
		{
            base.OnMouseEnter(ea);
            // The cursor is reset on entry because a parent or a schematic mode may have left a
            // different cursor shape behind.
            this.Cursor = Cursors.Default;
		}

        /// <summary>
        /// Click handler.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected override void OnClick(System.EventArgs args)
        {
            // A button with a dialog result passes it to its form before the Click listeners run,
            // so they can still change it.
            if (mDialogResult != DialogResult.None)
            {
                Form form = FindForm();
                if (form != null)
                    form.DialogResult = mDialogResult;
            }

            // The Click listeners run before the toggle, so they see the state from before the
            // click.
            base.OnClick(args);

            // If we're toggle style, toggle.
            if (mCheckButtonStyle)
                Checked = !Checked;
        }

        /// <summary>
        /// Method to paint a pushbutton.
        /// </summary>
        /// <param name="pea">Paint arguments.</param>
        protected override void OnPaint(PaintEventArgs pea)
        {
            // If we are in Windows mode, we 
            //  draw system buttons if this button has no
            //  icon, otherwise, we have to fall back
            //  to the standard methods.
            if (UIColorManager.UseWindowsColors)
            {
                // A themed button background is drawn only when text will be shown. Icon-only
                // buttons keep the control's own background.
                if (mIcon == null  || mShowIconAndText)
                {
                    ButtonState bs = ButtonState.Normal;

                    if (Checked)
                        bs |= ButtonState.Pushed;

                    if (!Enabled)
                        bs |= ButtonState.Inactive;

                    // Draw system push button.
                    ControlPaint.DrawButton(pea.Graphics, 0, 0, Width, Height, bs);
                    
                }
            }

            // Always draw on top any icon/text...
            if (mIcon != null)
                DrawIcon(pea);

            // Text is skipped for icon-only buttons, so Text is ignored unless ShowIconAndText is
            // set.
            if (mIcon == null || mShowIconAndText)
                DrawText(pea);

            // Draw the extra menu decorations
            // rather than onpaint overrides
            if (mMenuStyle)
            {
                DrawMenuTriangle(pea);  
            }

            if (mRollupTitle)
            {
                DrawRollupTriangle(pea);
            }

            // The custom borders are only drawn in the LANDEFEN theme; system-drawn buttons
            // already have their own.
            if (mNoBorder == false && UIColorManager.UseWindowsColors == false)
                DrawBorders(pea);
               
            // base.OnPaint runs last, so Paint event handlers draw on top of everything above.
            base.OnPaint(pea);
        }

        protected override void OnEnabledChanged(EventArgs ea)
        {
            base.OnEnabledChanged (ea);

            // The Checked setter changes ForeColor too. This keeps the enabled colour consistent
            // with the checked state when re-enabled.
            if (Enabled)
            {
                if (Checked)
                {
                    ForeColor = CheckedTextColor;
                }
                else
                {
                    ForeColor = UIColorManager.GetColor("UIForeground");
                }
            }
            else
                ForeColor = UIColorManager.GetColor("DisabledText");
        }

        /// <summary>
        /// Mouse down handler.
        /// </summary>
        /// <param name="mea">Mouse event arguments.</param>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            // Press button.
            mPressed = true;
            // Update forces an immediate repaint so the pressed offset shows before any long click
            // handler runs.
            Invalidate();
            Update();

            base.OnMouseDown (mea);
        }

        /// <summary>
        /// Mouse up handler.
        /// </summary>
        /// <param name="mea">Mouse event arguments.</param>
        protected override void OnMouseUp(MouseEventArgs mea)
        {
            // unPress button.
            mPressed = false;
            Invalidate();
            Update();

            base.OnMouseUp (mea);
        }
        #endregion

        #region Checked
        /// <summary>
        /// Raises the CheckedChanged event.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains 
        /// the event data.</param>
        protected virtual void OnCheckedChanged(System.EventArgs e)
        {
            // The handler is kept in the component's Events list under a private static key
            // instead of a delegate field.
            EventHandler eh = (EventHandler)(Events[CheckChangedEvent]);
            if (eh != null)
            {
                eh(this, e);            // Call any hooked-up listeners
            }
        }

        
        public bool Checked
        {
            get
            {
                return mChecked;
            }

            set
            {
                // Only a real change raises CheckChanged. Without this guard, the radio group's
                // clearing of siblings would raise events again and again.
                if (mChecked != value)
                {
                    mChecked = value;

                    // The event fires before the colours change. Radio-group listeners may uncheck
                    // other buttons from within this call.
                    OnCheckedChanged(new System.EventArgs());

                    if (mChecked == true)
                    {
                        BackColor = CheckedColor;
                        ForeColor = CheckedTextColor;
                    
                    }
                    else
                    {
                        // Resetting lets the colours fall back to the inherited or ambient value,
                        // rather than a saved pre-check colour.
                        ResetBackColor();
                        ResetForeColor();
                    }
                    Invalidate();
                }
            }
        }

        private static readonly object CheckChangedEvent = new object();


        
        public event System.EventHandler CheckChanged
        {
            add
            {
                Events.AddHandler(CheckChangedEvent, value);
            }
            remove
            {
                Events.RemoveHandler(CheckChangedEvent, value);
            }
        }

        // Set our background color when checked
        public Color CheckedColor
        {
            get { return mCheckedColor; }
            // Update only handles paint already pending. An already checked button keeps its old
            // BackColor until Checked changes again.
            set { mCheckedColor = value; this.Update(); }
        }

        // Set our text color when checked
        public Color CheckedTextColor
        {
            get { return mCheckedTextColor; }
            set { mCheckedTextColor = value; this.Update(); }
        }



        #endregion



        #region IButtonControl

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing">Whether bit being disposed or garbage collected.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// Get the location for the popup, just below at our RHS.
        /// </summary>
        /// <returns>The popup menu location.</returns>
        public Point GetPopupMenuLocation()
        {
            // The point is in this button's client coordinates: the top-right corner.
            return new Point(Width, 0);
        }


        /// <summary>
        /// Dialog result to be returned if used to dismiss a dialog.
        /// </summary>
        public DialogResult DialogResult
        {
            get { return mDialogResult; }
            // Values outside the DialogResult enum are silently ignored, leaving the previous
            // value.
            set
            {
                // Check is valid enumerator.
                if (Enum.IsDefined(typeof(DialogResult), value))
                    mDialogResult = value;
            }
        }

        /// <summary>
        /// Notification that the default button status changed.
        /// </summary>
        /// <param name="value">New value of this button.</param>
        public void NotifyDefault(bool value)
        {
            if (IsDefault != value)
                IsDefault = value;
        }

        /// <summary>
        /// Get accessor to determine if is default button.
        /// </summary>
        public bool IsDefault
        {
            get { return mIsDefault; }
            set { mIsDefault = value; }
        }

        /// <summary>
        /// Method to perform a click.
        /// </summary>
        public void PerformClick()
        {
            // No click is raised for a disabled or hidden button.
            if (CanSelect)
                OnClick(EventArgs.Empty);
        }


        #endregion
        #region Radio Group Support

        /// <summary>
        /// Collection to ensure that any dispose calls don't
        ///  reference null button.
        /// </summary>
        private static Hashtable msRadioGroups = new Hashtable();


        /// <summary>
        /// Method to make button objects into radio buttons, turn
        ///  one on and the other off.
        /// </summary>
        /// <param name="buts">Buttons to become radio group.</param>
        public static void MakeRadioGroup(PushButton[] buts)
        {
            // Each button maps to the whole array, so any member can find its siblings. A button
            // added to a second group is remapped to the new array but keeps its old handlers as
            // well.
            foreach (PushButton b in buts)
            {
                // Track for disposal we needn't call remove on this hash if
                // we hark on to disposal.
                msRadioGroups[b] = buts;
                
                b.CheckChanged += new System.EventHandler(RadioCheckedChanged);
                b.Disposed += new EventHandler(RadioDispose);
            }
        }


        /// <summary>
        /// Static method to make sure button doesn't reference dead one.
        /// </summary>
        /// <param name="sender">Button being disposed.</param>
        /// <param name="args">Empty args.</param>
        private static void RadioDispose(object sender, System.EventArgs args)
        {
            // Removing the disposed button drops the table's reference to it. Siblings still hold
            // the shared array, so a disposed button can still be unchecked by them.
            msRadioGroups.Remove(sender);
        }


        /// <summary>
        /// Static method to handle radio changing.
        /// </summary>
        /// <param name="sender">Button being changed.</param>
        /// <param name="args">No args to event.</param>
        private static void RadioCheckedChanged(object sender, System.EventArgs args)
        {
            PushButton but = (PushButton)sender;
            // Only the button that became checked clears the others. Unchecking all members is
            // allowed and leaves none checked.
            if (!but.Checked)
                return;

            PushButton[] buts = (PushButton[])msRadioGroups[but];
            if (buts == null)
                return;
            foreach (PushButton b in buts)
            {
                // Setting Checked = false on siblings re-enters this handler, which returns at
                // once because they are unchecked.
                if (b != but)
                    b.Checked = false;
            }
        }


        #endregion
        
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components  = new System.ComponentModel.Container();
        }
        #endregion
    }

}

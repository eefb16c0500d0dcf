/*
 * Works as a screen eyedropper: a borderless, topmost, transparent form covering the whole virtual
 * screen reads the pixel under the cursor on each mouse move and shows that color in a small
 * PickerForm that follows the cursor. A left-button release stores the color as
 * ColorForm.Document.CurrentColor and sets NewColorPicked. Any release, Escape (through OnKeyDown
 * or a low-level keyboard hook) or loss of focus closes the form. Closing restores the cursor,
 * closes the picker and stops the hook; Dispose then releases the picker and the hook.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class ScreenForm : Form
    {
        /// <summary>
        /// Win32 extended window style bit, ORed into CreateParams.
        /// </summary>
        private const int WS_EX_TRANSPARENT = 0x20;

        /// <summary>
        /// The picker is drawn 18 px right of and 6 px above the sampled point.
        /// </summary>
        private const int kPickerFormXOffset = 18;
        private const int kPickerFormYOffset = -6;

        public ScreenForm()
        {
            SetupFormStyles();
            InitializePickerForm();
        }

        /// <summary>
        /// True only after a left-button release; callers read it once the form has closed.
        /// </summary>
        public bool NewColorPicked
        {
            get
            {
                return mNewColorPicked;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams mCreateParams = base.CreateParams;
                mCreateParams.ExStyle |= WS_EX_TRANSPARENT;
                return mCreateParams;
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {

            // Releasing any other button closes the form without picking a color.
            if (e.Button == MouseButtons.Left)
            {
                ColorForm.Document.CurrentColor = new FColor(mCurrentColor);
                mNewColorPicked = true;
            }
            Close();

            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            // The form's origin is the virtual-screen origin, so client points are converted to
            // screen coordinates before sampling.
            UpdatePicker(PointToScreen(e.Location));

            base.OnMouseMove(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {

            // Painting nothing keeps the screen beneath visible.
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The keyboard hook lets Escape close the form even when this form does not receive
            // the key.
            mKeyboardHook = new LowLevelKeyboardHook();
            mKeyboardHook.Start();

            mKeyboardHook.EscPressed += EscPressedHandler;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A one-shot 20 ms timer samples once, so the picker shows the color under the cursor
            // before the mouse moves.
            Timer timer = new Timer();
            timer.Interval = 20;
            timer.Tick += TimerTickHandler;
            timer.Start();
        }

        void TimerTickHandler(object sender, EventArgs e)
        {
            Timer timer = (Timer)sender;
            // The timer stops and disposes itself on its first tick.
            timer.Stop();
            timer.Dispose();
            UpdatePicker(Cursor.Position);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Mono also reports lost focus after the form has closed, and again while it is
            // disposed; only a form still shown is closed.
            if (Visible)
            {
                Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {

            // Restores the cursor saved in SetupFormStyles, then closes the picker and stops the
            // hook.
            Cursor = mOldCursor;
            mPickerForm.Close();

            mKeyboardHook.Stop();

            base.OnClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mPickerForm != null)
                {
                    mPickerForm.Dispose();
                }

                if (mKeyboardHook != null)
                {
                    mKeyboardHook.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        void EscPressedHandler(object sender, EventArgs e)
        {
            Close();
        }

        void SetupFormStyles()
        {
            // Control Styles
            
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // The cursor is saved before the eyedropper is applied, so OnClosing can restore it.
            mOldCursor = Cursor;
            Cursor = msEyeDropCursor;

            BackColor = Color.Transparent;

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Location = SystemInformation.VirtualScreen.Location;

            TopMost = true;
            ShowInTaskbar = false;

            ClientSize = SystemInformation.VirtualScreen.Size;

            // Places and sizes the form to cover every monitor, including any that sit at negative
            // coordinates.
            SetBounds(SystemInformation.VirtualScreen.X, SystemInformation.VirtualScreen.Y, ClientSize.Width, ClientSize.Height, BoundsSpecified.All);
        }

        void InitializePickerForm()
        {
            Rectangle screenRectangle = SystemInformation.VirtualScreen;
            Point pickerLocation = new Point(screenRectangle.Top, screenRectangle.Right + 10);

            // The picker is created and shown at once so that UpdatePicker can move it later.
            mPickerForm = new PickerForm();
            mPickerForm.StartPosition = FormStartPosition.Manual;
            mPickerForm.Location = pickerLocation;
            mPickerForm.CurrentColor = mCurrentColor;
            mPickerForm.Show();
        }

        private Color RetrieveColor(Point point)
        {
            // Reads one pixel from the whole-screen device context, converts the Win32 color value
            // and releases the context.
            IntPtr hdc = Win32.GetDC(System.IntPtr.Zero);
            Color pixel = ColorTranslator.FromWin32(Win32.GetPixel(hdc, point.X, point.Y));

            Win32.ReleaseDC(System.IntPtr.Zero, hdc);
            return pixel;
        }

        void UpdatePicker(Point location)
        {

            // Once the picker is disposed, late mouse or timer events do nothing.
            if (mPickerForm.IsDisposed)
            {
                return;
            }

            mCurrentColor = RetrieveColor(location);

            // Offset the picker a bit, so it's not right under the cursor.
            location.Offset(kPickerFormXOffset, kPickerFormYOffset);
            mPickerForm.Location = location;
            mPickerForm.CurrentColor = mCurrentColor;
        }

        /// <summary>
        /// Static, so all instances share one cursor.
        /// </summary>
        private static Cursor msEyeDropCursor = CursorFactory.Create("eyedrop.cur");
        
        private LowLevelKeyboardHook mKeyboardHook;
        private Color mCurrentColor = Color.Empty;
        private PickerForm mPickerForm;
        private Cursor mOldCursor;
        private bool mNewColorPicked = false;
    }
}

/*
 * A borderless, white Panel that fills its parent and acts as one page of a tab control, with its
 * caption kept in Text. DrawPageHeader paints that caption through a CustomDrawContext passed in
 * by the caller. ToolTipContent falls back to the caption when no tooltip was set.
 */
namespace LANDEFEN.UI.CustomControls.CommonTabControl
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class CommonTabPage : Panel
    {
        private IContainer components = null;
        private Pen mBorderPen;
        private string mToolTipContent;

        [Localizable(true)]
        public virtual string ToolTipContent
        {
            get
            {
                // When no tooltip was set, the current caption is copied into the field and kept.
                // A later change to Text is therefore not picked up unless the tooltip is first
                // set back to null or empty.
                if (string.IsNullOrEmpty(this.mToolTipContent))
                {
                    this.mToolTipContent = base.Text;
                }
                return this.mToolTipContent;
            }
            set
            {
                this.mToolTipContent = value;
            }
        }

        /// <summary>
        /// Virtual, so a derived page can draw more than the caption. The base version uses only
        /// the context's own font, brush, bounds and format.
        /// </summary>
        public virtual void DrawPageHeader(CustomDrawContext drawingContext)
        {
            drawingContext.DrawText(base.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            if (this.mBorderPen != null)
            {
                this.mBorderPen.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BackColor = Color.White;
            this.Dock = DockStyle.Fill;
        }

        public CommonTabPage()
        {
            this.InitializeComponent();
            this.mBorderPen = new Pen(Color.FromArgb(0x3f, 0x3f, 0x3f));
            base.Text = string.Empty;
        }

        public CommonTabPage(string name)
        {
            this.InitializeComponent();
            this.mBorderPen = new Pen(Color.FromArgb(0x3f, 0x3f, 0x3f));
            base.Text = name;
        }


        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        protected override void OnResize(System.EventArgs eventargs)
        {
            // Invalidates before the base call, so the whole page is repainted at its new size
            // rather than only the newly exposed area.
            this.Invalidate();
            base.OnResize(eventargs);
        }
    }
}

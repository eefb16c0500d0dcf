/*
 * Stacks summary lines in a flow layout, each control at the panel's full width, and returns each
 * one wrapped in a SummaryEntry subtype that the caller uses to set content or remove it. Every
 * add goes through AddControlInternal, which sizes the control, adds it with a single layout pass
 * and forwards its clicks as the panel's own MouseClick. After each layout the panel height is set
 * to the total height of the rows.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    public sealed class SummaryPanel : FlowLayoutPanel
    {
        public SummaryPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A fixed-size label that trims with an ellipsis, so a long line stays on one row.
        /// </summary>
        public SimpleTextEntry AddSingleLineText()
        {
            Label label = new Label();
            label.AutoSize = false;
            label.AutoEllipsis = true;
            return new SimpleTextEntry(this.AddControlInternal(label));
        }

        public SimpleTextEntry AddSingleLineText(string text)
        {
            SimpleTextEntry item = this.AddSingleLineText();
            item.Text = text;
            return item;
        }

        public RTFTextEntry AddRtfText()
        {
            RichTextLabel label = new RichTextLabel();
            label.InheritParentStyle = true;
            label.Multiline = false;
            // Single-line rich text gets 10 px beyond its preferred height.
            label.Height = label.PreferredHeight + 10;

            return new RTFTextEntry(this.AddControlInternal(label));
        }

        public TextImageEntry AddTextImage()
        {
            TextImageControl control = new TextImageControl();
            return new TextImageEntry(this.AddControlInternal(control));
        }

        public RTFTextEntry AddRtfText(string rtfText)
        {
            RTFTextEntry ret = this.AddRtfText();
            ret.RTFText = rtfText;
            return ret;
        }

        public TextImageEntry AddTextImage(string text, Image image)
        {
            TextImageEntry ret = this.AddTextImage();
            ret.SetTextImage(text, image);
            return ret;
        }

        /// <summary>
        /// Detaches the click forwarding after removal; an entry whose control is null is ignored.
        /// </summary>
        public void Remove(SummaryEntry entry)
        {
            Control control = entry.Control;
            if (control != null)
            {
                this.Controls.Remove(control); ;
                control.MouseClick -= new MouseEventHandler(control_MouseClick);
            }
        }

        /// <summary>
        /// Handlers are detached before the collection is emptied; the controls are not disposed
        /// here.
        /// </summary>
        public void Clear()
        {
            foreach (Control control in this.Controls)
            {
                control.MouseClick -= new MouseEventHandler(control_MouseClick);
            }
            this.Controls.Clear();
        }

        /// <summary>
        /// Height is recomputed after each layout pass, so adding or removing rows resizes the
        /// panel.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.Height = this.GetTotalHeight();
        }

        /// <summary>
        /// Layout is suspended on both controls while the row is set up, then performed once
        /// explicitly. Zero margin makes rows touch, and anchoring left and right keeps each row
        /// stretched with the panel.
        /// </summary>
        private Control AddControlInternal(Control control)
        {
            this.SuspendLayout();
            control.SuspendLayout();
            control.Width = this.Width;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            control.Margin = new Padding(0);
            Controls.Add(control);
            control.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            control.MouseClick += new MouseEventHandler(control_MouseClick);
            return control;
        }

        /// <summary>
        /// Sums each row's height and vertical margin; three 20 px rows with zero margin give 60.
        /// It also resets any row whose width has drifted from the panel's.
        /// </summary>
        private int GetTotalHeight()
        {
            int height = 0;
            foreach (Control control in this.Controls)
            {
                height += control.Margin.Vertical + control.Height;
                if (control.Width != this.Width)
                {
                    control.Width = this.Width;
                }
            }
            return height;
        }

        /// <summary>
        /// Relays a row click as the panel's own MouseClick, with coordinates still relative to the
        /// row.
        /// </summary>
        private void control_MouseClick(object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryPanel));
            this.SuspendLayout();
            // 
            // $this
            // 
            this.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
    }

    /// <summary>
    /// Base for the handles returned by the Add methods. The internal constructor limits subclasses
    /// to this assembly, and Control lets the panel find the row to remove.
    /// </summary>
    public abstract class SummaryEntry
    {
        private Control mControl;
        internal SummaryEntry(Control control)
        {
            mControl = control;
        }

        internal Control Control
        {
            get { return mControl; }
        }
    }
}

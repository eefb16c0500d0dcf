/*
 * Shows a modal dialog where the user picks a stroke, or None, and a percentage scale for all line
 * work in the active document. On OK, the chosen style is duplicated, its first stroke is taken,
 * and the IReplaceStrokes service swaps that stroke in across all styles inside one undo step. The
 * chosen style name, or an empty string for None, is saved as a default under a wizard context
 * key. That saved name decides which entry is preselected the next time the dialog is filled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.UILib.DWGImportWizard;

namespace LANDEFEN.UI.UILib.ToolBar
{
    public class GlobalStrokeDialog : System.Windows.Forms.Form
    {
        const String kHelpTopicID = "GlobalStrokeDialog";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label mTitleLabel = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox mStrokeDropDown;
        private System.Windows.Forms.Label label3;
        private LANDEFEN.UI.CustomControls.NumericSlider mStrokeScale;
        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.Button mCancelButton;

        public GlobalStrokeDialog()
        {
            Font = LANDEFEN.AppApi.App.DefaultUIFont;
            InitializeComponent();
            this.Icon = LANDEFEN.AppApi.App.TopLevelForm.Icon;
            mTitleLabel.Font = LANDEFEN.AppApi.App.GetUIFont(13.0F, FontStyle.Bold);

            // Title colour set here replaces the CadetBlue set in InitializeComponent.
            mTitleLabel.ForeColor = Color.FromArgb(33, 90, 135);
            this.BackColor = Color.White;

            mOKButton.Click += mOKButton_Click;
            mCancelButton.Click += mCancelButton_Click;
            FillStrokeDropDown();
            mStrokeScale.Unit = Core.ResourceManager.GetString("Resource.UnitNameTable.PercentUnitString");
        }

        private void FillStrokeDropDown()
        {
            var availableStrokes = StyleAssignmentsPage.GetFilteredStrokeElements(Core.ActiveUIContext.Document);

            mStrokeDropDown.Items.Clear();

            IAppearanceStyle defaultStroke = null;
            string defaultStrokeName = GetDefaultStrokeName();

            // None is always the first entry, so the list has an item even when no strokes are
            // available.
            mStrokeDropDown.Items.Add(StringTable.None);

            foreach (var stroke in availableStrokes)
            {
                mStrokeDropDown.Items.Add(stroke);

                // Strokes are matched to the saved default by name. If several share the name, the
                // last one wins.
                if (stroke.Name == defaultStrokeName)
                {
                    defaultStroke = stroke;
                }
            }

            // If no stroke matches the saved name, including when None was saved as an empty
            // string, None is selected.
            if (defaultStroke != null)
            {
                mStrokeDropDown.SelectedItem = defaultStroke;
            }
            else if (availableStrokes.Count >= 0)
            {
                mStrokeDropDown.SelectedItem = StringTable.None;
            }
        }
        
        private string GetDefaultStrokeName()
        {            
            string category = "WizardContextCategory";
            Type type = typeof(CustomControls.Wizard.WizardContext);
            string key = "DefaultStrokeName";

            // A missing or non-string default falls back to the built-in default stroke name.
            var result = Core.DefaultsManager.GetDefault(category, type, key) as string;
            if (result == null)
            {
                return StringTable.DefaultStrokeName;
            }

            return result;
        }

        private void SetDefaultStrokeName(string name)
        {
            // Must use the same category, type and key as GetDefaultStrokeName, or the saved
            // choice will not be found again.
            string category = "WizardContextCategory";
            Type type = typeof(CustomControls.Wizard.WizardContext);
            string key = "DefaultStrokeName";

            Core.DefaultsManager.SetDefault(category, type, key, name);            
        }

        void mCancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();            
        }

        void mOKButton_Click(object sender, System.EventArgs e)
        {
            // The dialog still closes with OK even if RescaleStrokes returns early without
            // changing anything.
            RescaleStrokes();

            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint(e);

            // Draw a seperator at the bottom for the ok/cancel buttons
            SolidBrush buttonBarBrush = new SolidBrush(Color.FromArgb(245, 245, 245));
            // Fills a 54-pixel band at the bottom of the client area behind the OK and Cancel
            // buttons.
            e.Graphics.FillRectangle(buttonBarBrush, 0, this.ClientSize.Height - 54, this.ClientSize.Width, 54);
            buttonBarBrush.Dispose();

            // Draw line between sections
            Pen p = new Pen(Color.FromArgb(245, 245, 245), 2);
            // The divider line sits halfway between the bottom of label2 and the top of label3.
            int y = (label2.Bottom + label3.Top) / 2;
            e.Graphics.DrawLine(p, 5, y, this.ClientSize.Width - 5, y);
            p.Dispose();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { kHelpTopicID });
            // Marked as handled so the form's built-in help does not also run.
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }

        private void RescaleStrokes()
        {
            IReplaceStrokes replaceStrokes = (IReplaceStrokes)Core.GetService(typeof(IReplaceStrokes));
            // With no service or no active document, nothing changes and no default is saved.
            if (replaceStrokes == null)
            {
                return;
            }

            Document document = Core.ActiveUIContext.Document;
            if (document == null)
            {
                return;
            }

            //Duplicate the style if it is not none, and use that as the reference
            //to see if a registered stroke with the same name already exists. If it does
            //then we use that.Otherwise, we use the Duplicated style.
            //This handles the bug where duplicated strokes with same style names were being
            //created and no changes wee made to the whole line work.
            IAppearanceStyle style = mStrokeDropDown.SelectedItem as IAppearanceStyle;
            System.Collections.Generic.List<IPipeline> strokes = null;
            IPipeline stroke = null;
            if (style != null)
            {
                // The lookup uses a duplicate of the style in the default collection. If it yields
                // no strokes, the method returns before any undo step or default update.
                strokes = replaceStrokes.GetStrokesFromStyle(style.DuplicateStyle(document, AppearanceStyleCollectionIDs.Default));
                if (strokes == null || strokes.Count == 0)
                {
                    return;
                }

                stroke = strokes[0];
            }
            // The slider value is a percentage: 100 gives 1.0 and 250 gives 2.5.
            float scale = ((float)mStrokeScale.Value) / 100f;

            Core.UndoManager.Begin();

            // stroke is null when None is selected, so only the scale is passed with a real value.
            replaceStrokes.ReplaceStrokesInAllStyles(stroke, scale, Core.ActiveUIContext.Document);

            // Begin and Accept enclose the replacement, so it can be undone as one step.
            Core.UndoManager.Accept("Global stroke reassign");

            if (style != null)
            {
                SetDefaultStrokeName(style.Name);
            }
            else
            {
                // An empty name is saved for None, which matches no stroke on the next open, so
                // None is selected again.
                SetDefaultStrokeName(string.Empty);
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalStrokeDialog));
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mStrokeDropDown = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mStrokeScale = new UI.CustomControls.NumericSlider();
            ((System.ComponentModel.ISupportInitialize)(this.mStrokeScale)).BeginInit();
            this.SuspendLayout();
            // 
            // mTitleLabel
            // 
            resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
            this.mTitleLabel.ForeColor = System.Drawing.Color.CadetBlue;
            this.mTitleLabel.Name = "mTitleLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // mStrokeDropDown
            // 
            this.mStrokeDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mStrokeDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.mStrokeDropDown, "mStrokeDropDown");
            this.mStrokeDropDown.Name = "mStrokeDropDown";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseVisualStyleBackColor = true;
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mStrokeScale
            // 
            this.mStrokeScale.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
            this.mStrokeScale.DecimalPlaces = 0;
            this.mStrokeScale.FreezePainting = false;
            this.mStrokeScale.HasImageIcon = false;
            this.mStrokeScale.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mStrokeScale.Icon")));
            this.mStrokeScale.IconRightSpace = 5;
            this.mStrokeScale.Increment = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.mStrokeScale.Indeterminate = false;
            resources.ApplyResources(this.mStrokeScale, "mStrokeScale");
            this.mStrokeScale.LocationHint = new System.Drawing.Point(-1, -1);
            this.mStrokeScale.LocationHintX = -1;
            this.mStrokeScale.LocationHintY = -1;
            this.mStrokeScale.MarginBottom = 0;
            this.mStrokeScale.MarginLeft = 0;
            this.mStrokeScale.MarginRight = 0;
            this.mStrokeScale.MarginTop = 0;
            this.mStrokeScale.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            65536});
            this.mStrokeScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.mStrokeScale.Name = "mStrokeScale";
            this.mStrokeScale.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.mStrokeScale.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.mStrokeScale.PixelSnap = 1;
            this.mStrokeScale.ShowControl = true;
            this.mStrokeScale.SizeHint = new System.Drawing.Size(0, 0);
            this.mStrokeScale.SizeHintHeight = 0;
            this.mStrokeScale.SizeHintWidth = 0;
            this.mStrokeScale.SliderMaximum = new decimal(new int[] {
            10000,
            0,
            0,
            65536});
            this.mStrokeScale.SliderMinimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.mStrokeScale.SlowDown = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.mStrokeScale.SpeedUp = new decimal(new int[] {
            20,
            0,
            0,
            65536});
            this.mStrokeScale.ToolTipContent = null;
            this.mStrokeScale.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.mStrokeScale.UseSliderMaximum = false;
            this.mStrokeScale.UseSliderMinimum = false;
            this.mStrokeScale.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // GlobalStrokeDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mStrokeScale);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.mStrokeDropDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mTitleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GlobalStrokeDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.mStrokeScale)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}

/*
 * Lets the user choose a paper-space layout and one of its viewports from a multi-layout drawing,
 * writes the choices into the shared DWGImportWizardContext and shows them as two lines in a
 * SummaryPanel. Init and Reset rebuild those lines, list the qualifying layouts and fill the
 * viewport combo for the selected layout. Changing the layout refills the viewports, committing a
 * viewport updates the summary and the context, and Prepare rebuilds the summary and pushes both
 * selections into the context. Init, Prepare and the handlers use the context and the panel, which
 * only the two-argument constructor sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.UILib.OpenImportDialog;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
    public class OpenViewportControl : UserControl
    {
        public OpenViewportControl()
        {
            InitializeComponent();

            // Handlers are attached once here; FillLayoutListbox detaches the layout handler only
            // for a moment.
            WireEvent();
        }

        private DWGImportWizardContext mContext;
        private SummaryPanel mSummaryPanel;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label mLayoutLabel;
        private System.Windows.Forms.Label mViewportLabel;
        private LANDEFEN.UI.CustomControls.CommonListBox mLayoutListBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mViewportComboBox;
        private System.Windows.Forms.Label mDescriptionLabel;

        public OpenViewportControl(DWGImportWizardContext context, SummaryPanel summary)
            : this()
        {
            mContext = context;
            mSummaryPanel = summary;
        }
        public void Prepare()
        {
            // The entries are recreated first, because AddSummaryEntries clears the panel before
            // adding them.
            AddSummaryEntries();

            mSummaryPanel.SuspendLayout();

            UpdateSummaryPanel();

            mSummaryPanel.ResumeLayout();

            // Both selections must exist here, because the selection properties read the selected
            // items directly.
            mContext.SelectedLayout = SelectedLayout;
            mContext.SelectedViewport = SelectedViewport;
        }
        public void Reset()
        {
            Init();
        }
        public void Init()
        {
            // The entries must exist before the lists are filled, because FillViewportCombobox
            // updates the summary through the commit handler.
            AddSummaryEntries();
            FillLayoutListbox();
            FillViewportCombobox();
        }
        private void AddSummaryEntries()
        {
            mSummaryPanel.SuspendLayout();

            // Remove the old summary entries
            mSummaryPanel.Clear();

            mLayoutSummaryEntry = mSummaryPanel.AddSingleLineText();
            mViewportSummaryEntry = mSummaryPanel.AddSingleLineText();

            mSummaryPanel.ResumeLayout();
        }

        private SimpleTextEntry mLayoutSummaryEntry;
        private SimpleTextEntry mViewportSummaryEntry;

        /// <summary>
        /// The list shows the ToString text, and Tag carries the layout behind it.
        /// </summary>
        private class ListBoxItem
        {
            public ListBoxItem(string text, object tag)
            {
                mTag = tag;
                mText = text;
            }

            public object Tag
            {
                get
                {
                    return mTag;
                }
            }
            public override string ToString()
            {
                return mText;
            }

            private object mTag;
            private string mText;
        }

        IViewportInfo SelectedViewport
        {
            get
            {
                return (IViewportInfo)((CommonComboBoxItem)mViewportComboBox.SelectedItem).Tag;
            }
        }
        ILayoutInfo SelectedLayout
        {
            get
            {
                return (ILayoutInfo)((ListBoxItem)mLayoutListBox.SelectedItem).Tag;
            }
        }

        IList<ILayoutInfo> Layouts
        {
            get
            {
                return mContext.MultiLayoutDoc.Layouts;
            }
        }

        void WireEvent()
        {
            mLayoutListBox.SelectedIndexChanged += LayoutListBoxSelectedIndexChanged;
            mViewportComboBox.SelectionChangeCommitted += ViewportComboBoxSelectionChangeCommitted;
        }

        void ViewportComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            UpdateSummaryPanel();

            mContext.SelectedViewport = SelectedViewport;
        }

        void LayoutListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            FillViewportCombobox();
            UpdateSummaryPanel();

            mContext.SelectedLayout = SelectedLayout;
        }

        void FillLayoutListbox()
        {
            mLayoutListBox.Items.Clear();

            for (int i = 0; i < Layouts.Count; i++)
            {
                ILayoutInfo aLayout = Layouts[i];
                // Only layouts that are not model space, are expandable and have at least one
                // viewport are listed.
                if (!aLayout.IsModelSpace && aLayout.Expandable && aLayout.Viewports != null && aLayout.Viewports.Count > 0)
                {
                    string layoutName;
                    if (string.IsNullOrEmpty(aLayout.Name))
                    {
                        // An unnamed layout gets a generated label numbered by its 1-based
                        // position in the full layout list, so skipped layouts still count; the
                        // fourth layout shows as number 4.
                        layoutName = string.Format(StringTable.NullNameString, i + 1);
                    }
                    else
                    {
                        layoutName = aLayout.Name;
                    }
                    ListBoxItem newItem = new ListBoxItem(layoutName, aLayout);
                    mLayoutListBox.Items.Add(newItem);
                }
            }

            // The handler is detached so that selecting the first item does not refill the
            // viewports; Init fills them next.
            mLayoutListBox.SelectedIndexChanged -= LayoutListBoxSelectedIndexChanged;
            mLayoutListBox.SelectedIndex = 0;
            mLayoutListBox.SelectedIndexChanged += LayoutListBoxSelectedIndexChanged;
        }

        void FillViewportCombobox()
        {
            mViewportComboBox.Items.Clear();
            // Requires a selected layout, which FillLayoutListbox provides by selecting index 0.
            IList<IViewportInfo> allViewports = SelectedLayout.Viewports;
            for (int i = 0; i < allViewports.Count; ++i)
            {
                IViewportInfo aViewPort = allViewports[i];
                string viewportName;
                if (string.IsNullOrEmpty(aViewPort.Name))
                {
                    viewportName = string.Format(StringTable.NullNameString, i+1);
                }
                else
                {
                    viewportName = aViewPort.Name;
                }

                CommonComboBoxItem newItem = new CommonComboBoxItem(viewportName, aViewPort);
                mViewportComboBox.Items.Add(newItem);
            }
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // handler is called directly to update the summary and the context.
            mViewportComboBox.SelectedIndex = 0;
            ViewportComboBoxSelectionChangeCommitted(this, new EventArgs());
        }

        void UpdateSummaryPanel()
        {
            // Skips the update while either list has no selection, for example while it is being
            // refilled.
            if (mLayoutListBox.SelectedItem == null || mViewportComboBox.SelectedItem == null)
            {
                return;
            }
            mLayoutSummaryEntry.Text = string.Format(StringTable.OpenString, mLayoutListBox.SelectedItem.ToString());
            mViewportSummaryEntry.Text = string.Format(StringTable.ViewportString, mViewportComboBox.SelectedItem.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // Drops the references to the shared context and panel; this happens only when
                // designer components exist.
                mContext = null;
                mSummaryPanel = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenViewportControl));
            this.mLayoutLabel = new System.Windows.Forms.Label();
            this.mLayoutListBox = new LANDEFEN.UI.CustomControls.CommonListBox();
            this.mViewportLabel = new System.Windows.Forms.Label();
            this.mViewportComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mDescriptionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mLayoutLabel
            // 
            resources.ApplyResources(this.mLayoutLabel, "mLayoutLabel");
            this.mLayoutLabel.Name = "mLayoutLabel";
            // 
            // mLayoutListBox
            // 
            resources.ApplyResources(this.mLayoutListBox, "mLayoutListBox");
            this.mLayoutListBox.Name = "mLayoutListBox";
            this.mLayoutListBox.EnableTooltip = true;
            // 
            // mViewportLabel
            // 
            resources.ApplyResources(this.mViewportLabel, "mViewportLabel");
            this.mViewportLabel.Name = "mViewportLabel";
            // 
            // mViewportComboBox
            // 
            this.mViewportComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mViewportComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mViewportComboBox.EllipsisCharacter = true;
            this.mViewportComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mViewportComboBox, "mViewportComboBox");
            this.mViewportComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mViewportComboBox.LocationHintX = -1;
            this.mViewportComboBox.LocationHintY = -1;
            this.mViewportComboBox.MarginBottom = 1;
            this.mViewportComboBox.MarginLeft = 2;
            this.mViewportComboBox.MarginRight = 2;
            this.mViewportComboBox.MarginTop = 2;
            this.mViewportComboBox.Name = "mViewportComboBox";
            this.mViewportComboBox.OwnToolTip = true;
            this.mViewportComboBox.SelectedCommonItem = null;
            this.mViewportComboBox.ShowControl = true;
            this.mViewportComboBox.ShowImage = true;
            this.mViewportComboBox.ShowText = true;
            this.mViewportComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mViewportComboBox.SizeHintHeight = 0;
            this.mViewportComboBox.SizeHintWidth = 0;
            // 
            // mDescriptionLabel
            // 
            resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
            this.mDescriptionLabel.Name = "mDescriptionLabel";
            // 
            // OpenViewportControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mDescriptionLabel);
            this.Controls.Add(this.mViewportComboBox);
            this.Controls.Add(this.mViewportLabel);
            this.Controls.Add(this.mLayoutListBox);
            this.Controls.Add(this.mLayoutLabel);
            this.Name = "OpenViewportControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

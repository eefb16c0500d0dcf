/*
 * Wizard page for picking one non-model-space layout of the context's multi-layout document. It
 * shows the choice as a line in a shared SummaryPanel and stores it in the context. Init builds
 * the summary entry and fills the combo box. Prepare rebuilds the entry, refreshes its text,
 * writes the current layout to the context and clears SelectedViewport. Both call
 * AddSummaryEntries first because UpdateSummaryPanel writes to the entry it creates.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.CustomControls;
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
	public class OpenLayoutControl : UserControl
	{
		#region Data Field

		private DWGImportWizardContext							mContext			= null;
		private SummaryPanel									mSummaryPanel		= null;
		private SimpleTextEntry 								mSummaryEntry		= null;

		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
		    {
		        if(components != null)
		        {
		            components.Dispose();
		            mContext = null;
		            mSummaryPanel = null;
		        }
		    }
		    base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenLayoutControl));
			this.mLayoutLabel = new System.Windows.Forms.Label();
			this.mLayoutComboBox = new CommonComboBox();
			this.SuspendLayout();
			// 
			// mLayoutLabel
			// 
			resources.ApplyResources(this.mLayoutLabel, "mLayoutLabel");
			this.mLayoutLabel.Name = "mLayoutLabel";
			// 
			// mLayoutComboBox
			// 
			this.mLayoutComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.mLayoutComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mLayoutComboBox.EllipsisCharacter = true;
			this.mLayoutComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.mLayoutComboBox, "mLayoutComboBox");
			this.mLayoutComboBox.LocationHint = new System.Drawing.Point(-1, -1);
			this.mLayoutComboBox.LocationHintX = -1;
			this.mLayoutComboBox.LocationHintY = -1;
			this.mLayoutComboBox.MarginBottom = 1;
			this.mLayoutComboBox.MarginLeft = 2;
			this.mLayoutComboBox.MarginRight = 2;
			this.mLayoutComboBox.MarginTop = 2;
			this.mLayoutComboBox.Name = "mLayoutComboBox";
			this.mLayoutComboBox.OwnToolTip = true;
			this.mLayoutComboBox.SelectedCommonItem = null;
			this.mLayoutComboBox.ShowControl = true;
			this.mLayoutComboBox.ShowImage = true;
			this.mLayoutComboBox.ShowText = true;
			this.mLayoutComboBox.SizeHint = new System.Drawing.Size(0, 0);
			this.mLayoutComboBox.SizeHintHeight = 0;
			this.mLayoutComboBox.SizeHintWidth = 0;

			// 
			// OpenLayoutControl
			// 		
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.mLayoutComboBox);
			this.Controls.Add(this.mLayoutLabel);
			this.Name = "OpenLayoutControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label mLayoutLabel;
		private CommonComboBox mLayoutComboBox;
		#endregion
		
		#region Construction & Deconstruction
		public OpenLayoutControl()
		{
			InitializeComponent();
			WireEvent();
		}
		
		public OpenLayoutControl(DWGImportWizardContext context, SummaryPanel summary) : this()
		{
			mContext = context;
			mSummaryPanel = summary;
		}
		
		#endregion
		
		#region Internal Interface

		public void Prepare()
		{
			AddSummaryEntries();

			this.mSummaryPanel.SuspendLayout();
			UpdateSummaryPanel();
			this.mSummaryPanel.ResumeLayout();

			mContext.SelectedLayout = this.SelectedLayout;
			mContext.SelectedViewport = null;
		}
		
		/// <summary>
		/// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so Reset updates
		/// neither the summary text nor the context until Prepare runs or the user picks again.
		/// </summary>
		public void Reset()
		{
			// Reset to the first Layout
			this.mLayoutComboBox.SelectedIndex = 0;
		}
		
		public void Init()
		{
			AddSummaryEntries();
			FillLayoutCombobox();
		}
		
		#endregion
		
		#region Private Methods

		private void AddSummaryEntries()
		{
			this.mSummaryPanel.SuspendLayout();
			// Clear removes whatever the panel held before, leaving a single one-line entry whose
			// text UpdateSummaryPanel sets.
			mSummaryPanel.Clear();
			mSummaryEntry = mSummaryPanel.AddSingleLineText();
			this.mSummaryPanel.ResumeLayout();
		}

		private LANDEFEN.UI.UILib.OpenImportDialog.ILayoutInfo SelectedLayout
		{
			get 
			{
				// Each combo item carries its ILayoutInfo in Tag, as built in FillLayoutCombobox.
				return (LANDEFEN.UI.UILib.OpenImportDialog.ILayoutInfo)((CommonComboBoxItem)mLayoutComboBox.SelectedItem).Tag;
			}
		}
		
		private System.Collections.Generic.IList<LANDEFEN.UI.UILib.OpenImportDialog.ILayoutInfo> Layouts
		{
			get 
			{ 
				return mContext.MultiLayoutDoc.Layouts;
			}
		}		
		
		private void FillLayoutCombobox()
		{
            mLayoutComboBox.Items.Clear();
			for (int i = 0; i < Layouts.Count; i++)
			{
				LANDEFEN.UI.UILib.OpenImportDialog.ILayoutInfo layoutInfo = Layouts[i];
				// Skipping model space means combo indexes do not match Layouts indexes. An
				// unnamed layout is numbered by its 1-based position in the full list: [model
				// space, unnamed, "A"] yields an entry formatted with 2, then "A".
				if(layoutInfo.IsModelSpace)
					continue;
				String name;
				if(String.IsNullOrEmpty(layoutInfo.Name) )
					name = String.Format(StringTable.NullNameString, i + 1);
				else
					name = layoutInfo.Name;

                CommonComboBoxItem item = new CommonComboBoxItem(name, layoutInfo);                
            	mLayoutComboBox.Items.Add(item);
            	
			}			
			mLayoutComboBox.SelectedIndex = 0;
		}		

		#endregion
		#region Private Implementation

		private void WireEvent()
		{
			this.mLayoutComboBox.SelectionChangeCommitted += new EventHandler(this.LayoutComboBoxSelectionChangeCommitted);
		}
		
		private void LayoutComboBoxSelectionChangeCommitted(object sender, EventArgs e)
		{
			UpdateSummaryPanel();
			mContext.SelectedLayout = this.SelectedLayout;
		}
		
		private void UpdateSummaryPanel()
		{
			if (mLayoutComboBox.SelectedItem == null)
				return;

			String summaryString = String.Format(StringTable.OpenString,mLayoutComboBox.SelectedItem.ToString());
			mSummaryEntry.Text = summaryString;
		}
		
		#endregion
	}
}

/*
 * Keeps the pack-layers choice of the shared wizard context in step with two radio buttons, a
 * summary line and a note. Init takes the context from the model, subscribes to its ValueChanged
 * event, rebuilds the summary panel and copies the PackLayers flag onto the controls. A click
 * writes the flag back to the context, and a PackLayers change reported by the context re-applies
 * it to the buttons. Dispose removes the subscription.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;

namespace LANDEFEN.UI.UILib.DWFImportWizard
{
	internal partial class PackLayersPage : APanelWizardStep
	{
		private DWFImportWizardContext mContext;
		private SummaryPanel mSummaryPanel;
		private SimpleTextEntry mPackLayersEntry;
		/// <summary>
		/// Raised while UpdatePackedState sets the buttons, so the CheckedChanged handler doesn't
		/// write the same value back into the context.
		/// </summary>
		private bool mIgnoreChanges;

		public PackLayersPage()
		{
			this.components = new Container();
			InitializeComponent();

			mSummaryPanel = new SummaryPanel();
			// Added to components so that Dispose releases the panel along with the designer's
			// controls.
			this.components.Add(mSummaryPanel);
			Tooltip = new TipInfo(StringTable.DWFPackLayersDrawingTooltipTitle, StringTable.DWFPackLayersDrawingTooltipText);
			MoreInfoURLLink = "DWFImportWizardPackLayers";
		}

		public override Control SummaryPanel
		{
			get
			{
				return mSummaryPanel;
			}
		}

		public override void Init(LANDEFEN.UI.CustomControls.Wizard.IWizardModel model)
		{
			base.Init(model);
			mContext = (DWFImportWizardContext)model.Context;
			mContext.ValueChanged += new WizardPropertyChangedEventHandler(Context_ValueChanged);
			// Clearing first keeps a repeated Init from stacking summary lines; AddSummaryEntries
			// must run before UpdatePackedState, because UpdateSummary writes to the entry it
			// creates.
			mSummaryPanel.Clear();
			AddSummaryEntries();
			UpdatePackedState();
		}

		public override void Prepare()
		{
			base.Prepare();
		}

		/// <summary>
		/// Only the pack button raises this handler, but a click on the don't-pack button also
		/// lands here because checking it unchecks the pack button.
		/// </summary>
		private void mPackLayersRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (mIgnoreChanges == true)
				return;

			mContext.PackLayers = mPackLayersRadioButton.Checked;
			UpdateSummary();
			UpdateNotes();
		}

		private void UpdateNotes()
		{
			if (mContext.PackLayers)
				mNoteLabel.ContentText = StringTable.DWFPackLayersPackNote;
			else
				mNoteLabel.ContentText = StringTable.DWFPackLayersDontPackNote;
		}

		private void AddSummaryEntries()
		{
			 mPackLayersEntry = mSummaryPanel.AddSingleLineText();
		}

		private void UpdateSummary()
		{
			string summaryText = mContext.PackLayers ? StringTable.DWFPackLayersPackAllLayers : StringTable.DWFPackLayersDontPackAnyLayers;
			mPackLayersEntry.Text = summaryText;
		}
		
		private void UpdatePackedState()
		{
			mIgnoreChanges = true;
			if (mContext.PackLayers)
				mPackLayersRadioButton.Checked = true;
			else
				mDontPackRadioButton.Checked = true;

			mIgnoreChanges = false;
			UpdateSummary();
			UpdateNotes();
		}

		private void Context_ValueChanged(object sender, WizardPropertyChangedEventArgs args)
		{
			if (args.PropertyName == "PackLayers")
			{
				UpdatePackedState();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				if (mContext != null)
				{
					mContext.ValueChanged -= new WizardPropertyChangedEventHandler(Context_ValueChanged);
					mContext = null;
				}
			}
			base.Dispose(disposing);
		}

	}
}

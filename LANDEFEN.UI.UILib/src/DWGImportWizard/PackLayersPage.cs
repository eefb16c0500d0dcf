/*
 * Keeps the pack-layers flag of the shared wizard context in step with a yes/no radio pair, a
 * summary line and a note, with the guard working in the direction opposite to a button-side
 * guard. Init(model) subscribes to the context, and Init() copies PackLayers onto the buttons and
 * then calls the change handler directly. The handler writes the yes button's state to the context
 * and refreshes the summary and the note from the buttons. mIgnoreChanged is raised around that
 * write, so the context's own report of it doesn't run Init() again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
	public partial class PackLayersPage : APanelWizardStep
	{
		private SummaryPanel mSummaryPanel;
		private DWGImportWizardContext mContext;
		private SimpleTextEntry mPackLayersSummaryEntry;
		/// <summary>
		/// True only during the handler's write to mContext.PackLayers, so ContextValueChanged
		/// skips the change the page itself caused.
		/// </summary>
		private bool mIgnoreChanged = false;

		public PackLayersPage()
		{
			this.components = new Container();
			InitializeComponent();

			mSummaryPanel = new SummaryPanel();
			this.components.Add(mSummaryPanel);
			WireEvent();

			this.Tooltip = new TipInfo(StringTable.PackLayersTooltipTitle, StringTable.PackLayersTooltipText);
			this.MoreInfoURLLink = "DWGImportWizardPackLayers";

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
			mContext = (DWGImportWizardContext)model.Context;
			mContext.ValueChanged += new WizardPropertyChangedEventHandler(ContextValueChanged);
			Init();
		}

		//private methods
		private void Init()
		{
			mSummaryPanel.Clear();
			AddSummaryEntries();
			mYesRadioButton.Checked = mContext.PackLayers;
			// Set explicitly because assigning false to the yes button doesn't check the other
			// one.
			mNoRadioButton.Checked = !mYesRadioButton.Checked;
			// Called directly because setting Checked to its current value raises no
			// CheckedChanged; this also writes the unchanged flag back to the context while the
			// guard is up.
			YesRadioButtonCheckedChanged(this, new System.EventArgs());  // force update of summary
		}

		private void WireEvent()
		{
			mYesRadioButton.CheckedChanged += new System.EventHandler(YesRadioButtonCheckedChanged);
		}

		private void YesRadioButtonCheckedChanged(object sender, EventArgs e)
		{			
			mIgnoreChanged = true; 
			mContext.PackLayers = mYesRadioButton.Checked;
			mIgnoreChanged = false;
			UpdateSummaryPanel();
			UpdateNoteLabel();
		}

		private void AddSummaryEntries()
		{
			mPackLayersSummaryEntry = mSummaryPanel.AddSingleLineText();
		}

		private void UpdateSummaryPanel()
		{
			// Reads the button rather than the context; the two agree once the handler has run.
			mPackLayersSummaryEntry.Text = mYesRadioButton.Checked ?
					StringTable.PackLayersString : StringTable.DontPackLayersString;
		}

		private void UpdateNoteLabel()
		{
			if (!mYesRadioButton.Checked)
				mNoteRichTextLabel.ContentText = StringTable.DontPackLayersNote;
			else
				mNoteRichTextLabel.ContentText = StringTable.PackLayersNote;
		}

		private void ContextValueChanged(object sender, WizardPropertyChangedEventArgs args)
		{
			if (mIgnoreChanged == true)
			{
				return;
			}

			if (args.PropertyName == "PackLayers")
			{
				Init();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				if (mContext != null)
				{
					mContext.ValueChanged -= new WizardPropertyChangedEventHandler(ContextValueChanged);
					mContext = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}

/*
 * Lets the user pick a style map file and a substitute font for a DWF import, keeping the
 * controls, the shared wizard context and two summary-panel lines in step. Init must run before
 * any handler, because it takes the context from the model and creates the summary entries that
 * the update methods write to. User edits go from the map list or the font dropdown into the
 * context. Context changes come back into the controls with mIgnoreChanges set, so the resulting
 * control events do not write the value back again. The style map's default directory is read from
 * and saved to DefaultsManager under this key with the sub-id "StyleMapFile".
 */
namespace LANDEFEN.UI.UILib.DWFImportWizard
{
   using System;
   using System.ComponentModel;
   using System.IO;
   using System.Windows.Forms;

   using LANDEFEN.CoreApi;
   using LANDEFEN.UI.CustomControls;
   using LANDEFEN.UI.CustomControls.Wizard;
   using LANDEFEN.UI.UILib.OpenImportDialog;
   using LANDEFEN.UI.UILib.TextPropertyControls;

   /// <summary>
   /// Wizard Page for Setting Mapping Options for DWF
   /// </summary>
   internal class MappingOptionsPage : APanelWizardStep
   {
      /// <summary>
      /// Defaults key for the starting map directory; GetMapDefaultDirectory and the
      /// directory-changed handler both pair it with "StyleMapFile", so the two must stay matched.
      /// </summary>
      private const string kMapDefaultDirectory = "DefaultMapFileDirectory";

      /// <summary>
      /// Style Map List Control
      /// </summary>
      MapFileSelectionList mStyleMapList;

      /// <summary>
      /// Page Context
      /// </summary>
      private DWFImportWizardContext mContext;

      /// <summary>
      /// Summary Panel
      /// </summary>
      private SummaryPanel mSummaryPanel;

      /// <summary>
      /// Created by AddSummaryEntries during Init and null before that, so the summary update
      /// methods cannot run earlier.
      /// </summary>
      private SimpleTextEntry mStyleMapEntry;
      private SimpleTextEntry mSubstituteFontEntry;

      /// <summary>
      /// Flag to ignore control value changes
      /// </summary>     
      private bool mIgnoreChanges;

      /// <summary>
      /// Standard dialog designer controls
      /// </summary>
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label label3;
      private LANDEFEN.UI.UILib.TextPropertyControls.FontFamilyComboBox mFontDropdown;
      private LANDEFEN.UI.CustomControls.CommonComboBox mStyleMapComboBox;

      /// <summary>
      /// Constructor
      /// </summary>
      public MappingOptionsPage()
      {
         // The container owns the summary panel added below, so Dispose(bool) releases it along
         // with the page.
         components = new System.ComponentModel.Container();
         InitializeComponent();

         // The summary panel is not added to this page's Controls; the components container is
         // what disposes it.
         mSummaryPanel = new SummaryPanel();
         components.Add(mSummaryPanel);

         // Must follow InitializeComponent, which is where the wrapped combo box is created.
         mStyleMapList = new MapFileSelectionList(mStyleMapComboBox);

         Tooltip = new TipInfo(StringTable.DWFMappingOptionsTooltipTitle, StringTable.DWFMappingOptionsTooltipText, StringTable.DWFMappingOptionsTooltipDetails);
         MoreInfoURLLink = @"DWFImportWizardMappingOptions";
      }      

      /// <summary>
      /// Gets the SummaryPanel.
      /// </summary>
      public override Control SummaryPanel
      {
         get
         {
            return mSummaryPanel;
         }
      }


      //___________________________________________________________________________________________
      /// <summary>
      /// Initialize the Control
      /// </summary>
      public override void Init(IWizardModel model)
      {
         // base init
         base.Init(model);

         // page specific init
         mContext = (DWFImportWizardContext)model.Context;
         // Detached again in Dispose so the page does not keep receiving context changes after
         // disposal.
         mContext.ValueChanged += Context_ValueChanged;

         AddSummaryEntries();
         
         // The handler is attached only after this assignment, so setting the starting directory
         // does not reach SetDefault through it.
         mStyleMapList.DefaultDirectory = GetMapDefaultDirectory("StyleMapFile");
         mStyleMapList.DefaultDirectoryChanged += mStyleMapFileChooser_OnDefaultDirectoryChanged;
         mStyleMapList.MapFileNameChanged += mStyleMapFileChooser_MapFileNameChanged;
         UpdateStyleMapSummary();

         UpdateFontDropdownSelection();
         UpdateSubstituteFontSummary();
      }

      void AddSummaryEntries()
      {
         mStyleMapEntry = mSummaryPanel.AddSingleLineText();
         mSubstituteFontEntry = mSummaryPanel.AddSingleLineText();
      }


      /// <summary>
      /// Selects the dropdown item whose Tag equals the context font; if none matches, for example
      /// when the font is null, the current selection is left as it is.
      /// </summary>
      void UpdateFontDropdownSelection()
      {
         string substituteFont = mContext.SubstitutionFont;
         foreach (IComboBoxItem item in mFontDropdown.Items)
         {
            if ((string)item.Tag == substituteFont)
            {
               mFontDropdown.SelectedIComboBoxItem = item;
               break;
            }
         }
      }

      /// <summary>
      /// The guard skips echoes caused by Context_ValueChanged pushing the context value into the
      /// list.
      /// </summary>
      private void mStyleMapFileChooser_MapFileNameChanged(object sender, EventArgs e)
      {
         if (mIgnoreChanges) return;

         mContext.StyleMap = mStyleMapList.MapFileName;
         UpdateStyleMapSummary();
      }

      private void mFontDropdown_SelectionChangeCommitted(object sender, System.EventArgs e)
      {
         if (mIgnoreChanges) return;

         // A Tag that is not a string stores null, which the summary then shows as the "none"
         // text.
         mContext.SubstitutionFont = mFontDropdown.SelectedIComboBoxItem.Tag as string;
         UpdateSubstituteFontSummary();
      }

      /// <summary>
      /// The flag is raised only around the programmatic control update, so the handlers above
      /// return early; the summary is refreshed afterwards in either case.
      /// </summary>
      private void Context_ValueChanged(object sender, WizardPropertyChangedEventArgs args)
      {
         if (args.PropertyName == "StyleMap")
         {
            mIgnoreChanges = true;
            mStyleMapList.MapFileName = mContext.StyleMap;
            mIgnoreChanges = false;
            UpdateStyleMapSummary();
         }
         if (args.PropertyName == "SubstituteFont")
         {
            mIgnoreChanges = true;
            UpdateFontDropdownSelection();
            mIgnoreChanges = false;
            UpdateSubstituteFontSummary();
         }
      }


      /// <summary>
      /// Uses the stored directory only if it still exists on disk; otherwise, or if nothing is
      /// stored, it falls back to the user's Personal folder.
      /// </summary>
      private string GetMapDefaultDirectory(string stringId)
      {
         if (Core.DefaultsManager.HasDefault(kMapDefaultDirectory, typeof(string), stringId))
         {
            string dir = (string)Core.DefaultsManager.GetDefault(kMapDefaultDirectory, typeof(string), stringId);
            if (Directory.Exists(dir))
            {
               return dir;
            }
         }
         return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      }

      private void mStyleMapFileChooser_OnDefaultDirectoryChanged(object sender, System.EventArgs e)
      {
         Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "StyleMapFile", mStyleMapList.DefaultDirectory);
      }

      private void UpdateStyleMapSummary()
      {
         string styleMapPart = string.Format(StringTable.DWFMappingOptionsStyleMap, GetStyleMapName());
         mStyleMapEntry.Text = styleMapPart;
      }

      /// <summary>
      /// Only the file part is shown, so a StyleMap of "maps\a.map" appears as "a.map".
      /// </summary>
      private string GetStyleMapName()
      {
         if (mContext.StyleMap != null)
         {
            return Path.GetFileName(mContext.StyleMap);
         }
         else
         {
            return StringTable.DWFMappingOptionsNone;
         }
      }

      private void UpdateSubstituteFontSummary()
      {
         string fontPart = string.Format(StringTable.DWFMappingOptionsSubstituteFont, GetFontName());
         mSubstituteFontEntry.Text = fontPart;
      }

      private string GetFontName()
      {
         if (mContext.SubstitutionFont != null)
         {
            return mContext.SubstitutionFont;
         }
         else
         {
            return StringTable.DWFMappingOptionsNone;
         }
      }

      /// <summary>
      /// Disposes the summary panel through components and unhooks the context handler subscribed
      /// in Init.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
            if (mContext != null)
            {
               mContext.ValueChanged -= Context_ValueChanged;
               mContext = null;
            }
         }
         base.Dispose(disposing);
      }
      // ___________________________________________________________________________________________
      // Component Initialization - use the designer!

      #region Designer Generated Code
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingOptionsPage));
         this.label1 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this.label3 = new System.Windows.Forms.Label();
         this.mFontDropdown = new LANDEFEN.UI.UILib.TextPropertyControls.FontFamilyComboBox();
         this.mStyleMapComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
         this.SuspendLayout();
         // 
         // mDescriptionLabel
         // 
         resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
         // 
         // mMoreInfoLinkLabel
         // 
         resources.ApplyResources(this.mMoreInfoLinkLabel, "mMoreInfoLinkLabel");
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
         // label3
         // 
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
         // 
         // mFontDropdown
         // 
         this.mFontDropdown.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
         this.mFontDropdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.mFontDropdown.FontListType = LANDEFEN.UI.UILib.TextPropertyControls.FontListTypes.All;
         this.mFontDropdown.FormattingEnabled = true;
         resources.ApplyResources(this.mFontDropdown, "mFontDropdown");
         this.mFontDropdown.LocationHint = new System.Drawing.Point(-1, -1);
         this.mFontDropdown.LocationHintX = -1;
         this.mFontDropdown.LocationHintY = -1;
         this.mFontDropdown.MarginBottom = 1;
         this.mFontDropdown.MarginLeft = 2;
         this.mFontDropdown.MarginRight = 2;
         this.mFontDropdown.MarginTop = 2;
         this.mFontDropdown.Name = "mFontDropdown";
         this.mFontDropdown.SelectedIComboBoxItem = null;
         this.mFontDropdown.ShowControl = true;
         this.mFontDropdown.SizeHint = new System.Drawing.Size(0, 0);
         this.mFontDropdown.SizeHintHeight = 0;
         this.mFontDropdown.SizeHintWidth = 0;
         this.mFontDropdown.SelectionChangeCommitted += new System.EventHandler(this.mFontDropdown_SelectionChangeCommitted);
         // 
         // mStyleMapComboBox
         // 
         this.mStyleMapComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
         this.mStyleMapComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.mStyleMapComboBox.EllipsisCharacter = true;
         resources.ApplyResources(this.mStyleMapComboBox, "mStyleMapComboBox");
         this.mStyleMapComboBox.LocationHint = new System.Drawing.Point(-1, -1);
         this.mStyleMapComboBox.LocationHintX = -1;
         this.mStyleMapComboBox.LocationHintY = -1;
         this.mStyleMapComboBox.MarginBottom = 1;
         this.mStyleMapComboBox.MarginLeft = 2;
         this.mStyleMapComboBox.MarginRight = 2;
         this.mStyleMapComboBox.MarginTop = 2;
         this.mStyleMapComboBox.Name = "mStyleMapComboBox";
         this.mStyleMapComboBox.OwnToolTip = true;
         this.mStyleMapComboBox.SelectedCommonItem = null;
         this.mStyleMapComboBox.ShowControl = true;
         this.mStyleMapComboBox.ShowImage = true;
         this.mStyleMapComboBox.ShowText = true;
         this.mStyleMapComboBox.SizeHint = new System.Drawing.Size(0, 0);
         this.mStyleMapComboBox.SizeHintHeight = 0;
         this.mStyleMapComboBox.SizeHintWidth = 0;
         // 
         // MappingOptionsPage
         // 
         resources.ApplyResources(this, "$this");
         this.Controls.Add(this.label1);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.mFontDropdown);
         this.Controls.Add(this.mStyleMapComboBox);
         this.Controls.Add(this.label3);
         this.Name = "MappingOptionsPage";
         this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
         this.Controls.SetChildIndex(this.label3, 0);
         this.Controls.SetChildIndex(this.mStyleMapComboBox, 0);
         this.Controls.SetChildIndex(this.mFontDropdown, 0);
         this.Controls.SetChildIndex(this.label2, 0);
         this.Controls.SetChildIndex(this.label1, 0);
         this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion
   }
}

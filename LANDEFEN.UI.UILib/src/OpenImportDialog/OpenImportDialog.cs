/*
 * Shows a modal dialog that lists the layouts of a multi-layout document in a palette tree, with
 * their viewports when asked, previews the selection and gathers page size, orientation, drawing
 * unit, plot style table, default stroke, map files and import flags for the caller. The
 * constructor fills each combo from the document, the defaults store, the current user's registry
 * and the static Canvas lists, then selects the first tree item. That selection handler drives
 * CheckSelection, AutoSelectUnit, DisplayPagesize and SelectPlotStyle, and it runs again on every
 * later selection. Plot style entries are tracked by two dictionaries that must stay in step with
 * the plot style combo's item indices. The OK handler stores the canvas unit and the stroke name
 * as defaults, and the caller reads the choices through the public properties once the dialog
 * closes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Microsoft.Win32;

using LANDEFEN.UI.CustomControls;

using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.UI.UILib.OpenImportDialog {

  /// <summary>
  /// Dialog for choosing a layout or viewport from a multi-layout document. It edits page size,
  /// orientation, units, plot style table, default stroke, map files and import flags. Some choices
  /// are written back to the defaults store when OK is pressed.
  /// </summary>
  public class OpenImportDialog : V12Form {

    /// <summary>
    /// Root children are layout items tagged with their ILayoutInfo. When viewports are listed,
    /// each layout item's children are viewport items tagged with their IViewportInfo, and the
    /// selection handler tells the two kinds apart by whether the parent is the root.
    /// </summary>
    private LayoutPaletteTree mLayoutsPaletteTree;
    /// <summary>
    /// Lives inside the tree and is used only to measure a full item name: MouseMove sets its Text
    /// and compares its Width with the width of the text the item draws.
    /// </summary>
    private Label mTipLabel;

    private Button mCancelButton;
    private Button mOKButton;
    /// <summary>
    /// Holds the tooltips of the orientation and trash buttons.
    /// </summary>
    private ToolTip mToolTip;
    /// <summary>
    /// The arrow button has its own tooltip so RightArrowbuttonClick can switch its text between
    /// the expand and collapse hints.
    /// </summary>
    private ToolTip mArrowToolTip;
    /// <summary>
    /// While the options are collapsed, this panel holds the group box panel and the button panel.
    /// When they are expanded, the button panel is moved from here onto the form.
    /// </summary>
    private FlowLayoutPanel mFlowLayoutPanel;
    private FlowLayoutPanel mButtonFlowLayoutPanel;
    private FlowLayoutPanel mGroupBoxFlowLayoutPanel;
    private GroupBox mStyleGroupBox;
    private GroupBox mMapGroupBox;
    private ComboBox mDefaultStrokeComboBox;
    private CommonComboBox mPlotStyleComboBox;
    private Label mDefaultStrokeLabel;
    private Label mPlotStyleLable;
    private Button mRightArrowbutton;
    private FlowLayoutPanel mMapFlowLayoutPanel;
    private Label mLayoutNameLabel;
    /// <summary>
    /// Holds the name and page size labels and, once GetInfoFromDoc has run, the preview box. It is
    /// shown when a layout item is selected.
    /// </summary>
    private GroupBox mPreviewPanel;
    /// <summary>
    /// Hidden whenever a layout item is selected. No code here shows it again.
    /// </summary>
    private GroupBox mLVPanel;
    private Label mNameLabel;
    private MapFileChooser mStyleMapChooser;
    private MapFileChooser mBlockMapChooser;
    /// <summary>
    /// Read for its layouts, its preview box and its PlotStyleType, which decides the plot style
    /// file extension and the Browse filter.
    /// </summary>
    private IMultiLayoutDoc mDoc;
    /// <summary>
    /// Null while a layout item is selected. Set when a viewport item is selected.
    /// </summary>
    private IViewportInfo mSelectedViewport;
    /// <summary>
    /// For a viewport selection this is the parent layout. Many members dereference it without a
    /// null check, so they depend on InitializeControls having selected the first item.
    /// </summary>
    private ILayoutInfo mSelectedLayout;
    private PreviewInfoCollection<ILayoutInfo> mLayouts;
    /// <summary>
    /// Decides which side becomes the longer one when canvas entries are swapped. FillCanvasSize
    /// resets it to Landscape for each new dialog.
    /// </summary>
    private Orientation mOrientation;
    /// <summary>
    /// True while the option groups are collapsed and the arrow shows the expand image.
    /// CheckSelection and the hover handlers branch on it.
    /// </summary>
    private bool mIsRightArrow = true;
    /// <summary>
    /// Gates the arrow button in InitializeControls and both map file properties.
    /// </summary>
    private bool mNeedMappingOptions = true;
    private bool mCanSetPageSize;
    private bool mExpandLayout;
    /// <summary>
    /// The canvas index from the last user commit. The orientation buttons use it to reselect the
    /// same row after UpdateCanvasSize rebuilds the list.
    /// </summary>
    private int mSelectedIndex;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Created on first need by LayoutsPaletteTreeMouseMove. Until then the hide calls are skipped.
    /// </summary>
    private ToolTip mTip;

    /// <summary>
    /// Maps a full plot style path, or the display text of a missing entry, to its index in the
    /// plot style combo. Browse has no entry here.
    /// </summary>
    private Dictionary<string, int> mCTBFileDic;
    /// <summary>
    /// The reverse map, from combo index to full path, with null for None and for missing entries.
    /// Its Count equals the index of the Browse item once Browse is added, which is why new entries
    /// are inserted at that position.
    /// </summary>
    private Dictionary<int, string> mCTBIndexDic;
    /// <summary>
    /// Maps the displayed stroke name to its style. The stroke combo holds plain names, so a lookup
    /// by SelectedItem text resolves the choice.
    /// </summary>
    private Dictionary<string, IAppearanceStyle> mDefaultStrokeDic;

    /// <summary>
    /// Pixel offsets used to place the name tooltip below a tree item.
    /// </summary>
    private const int kTipLeftMargin = 4;
    private const int kTipMargin = 18;
    private const int kLevelOffset = 12;
    /// <summary>
    /// Used both for rounding displayed sizes and for comparing custom sizes with existing ones.
    /// </summary>
    private const int kDecimalPlaces = 2;
    /// <summary>
    /// Metres per inch. Built-in canvas sizes are divided by it to get inches.
    /// </summary>
    private const float kInchtoMeter = 0.0254f;
    private bool mCanPlotStyle;
    /// <summary>
    /// Keys in the defaults store. The map directory key is further split by a per-chooser id in
    /// GetMapDefaultDirectory.
    /// </summary>
    private const string kMapDefaultDirectory = "DefaultMapFileDirectory";
    private const string kCTBDefaultDirectory = "DefaultCTBFileDirectory";
    private const string kDefaultCTBFileName = "DefaultCTBFileName";
    /// <summary>
    /// The chosen plot style path. It is null for None and for a missing entry.
    /// </summary>
    private string mPlotStyleFileName;
    /// <summary>
    /// Null when None is chosen in the stroke combo.
    /// </summary>
    private IAppearanceStyle mDefaultStroke;
    /// <summary>
    /// These two items are compared by identity. The Browse item is found with IndexOf, so the same
    /// instance must stay in the combo.
    /// </summary>
    private CommonComboBoxItem mNoneSelectionItem = new CommonComboBoxItem(msNoneSelection);
    private CommonComboBoxItem mBrowseSeletctionItem = new CommonComboBoxItem(msBrowseSelection);

    /// <summary>
    /// Static, so the list is built once and shared by all dialogs.
    /// </summary>
    private static List<string> msStylesInImpressionToolbar;
    private static readonly string msNoneSelection = StringTable.NoneSelection;
    private static readonly string msBrowseSelection = StringTable.BrowseSelection;
    private static readonly string msCustomSelection = StringTable.CustomSelection;

    /// <summary>
    /// Button images created for each dialog. The arrow button switches among the four expand and
    /// collapse images on click, hover and mouse leave.
    /// </summary>
    private Image msTrash = new V12Icon("trash.PNG",0, 24, 24).Bitmap;
    private Image msLandscape = new V12Icon("landscape.PNG",0, 16, 16).Bitmap;
    private Image msPortrait = new V12Icon("portrait.PNG", 0, 16, 16).Bitmap;
    private Image msExpand = new V12Icon("collapse_tabs.PNG", 0, 24, 24).Bitmap;
    private Image msExpandHigh = new V12Icon("Show_High_24.png", 0, 24, 24).Bitmap;
    private Image msCollapse = new V12Icon("expand_tabs.PNG", 0, 24, 24).Bitmap;
    private Image msCollapseHigh = new V12Icon("Hide_High_24.png", 0, 24, 24).Bitmap;

    private APreviewBox mLayoutPreviewBox;
    private GroupBox mCanvasSizeGroupBox;
    private Button mtrashButton;
    private Button mPortraitButton;
    private Button mLandscapeButton;
    private Label mOrientationLabel;
    private ComboBox mCanvasSizeComboBox;
    /// <summary>
    /// Decides whether the block map chooser gets a stored directory and stays visible. It is set
    /// from the constructor's useBSM argument.
    /// </summary>
    private bool mUseBlockSubstitutionMap = true;

    private GroupBox mUnitGroupBox;
    private GroupBox mImportOptionsGroupBox;
    private V12CheckBox mOffLayerCheckBox;
    private V12CheckBox mFrozenLayerCheckBox;
    private V12CheckBox mJoinSuccessiveLines;
    private ComboBox mUnitComboBox;
    private GroupBox mHLROptionsGroupBox;
    private CheckBox mHLRCheckBox;
    private Label mHLRLabel;
    private Label mPageSizeLabel;
    private Label mUnitLabel;

    /// <summary>
    /// Passes false for expandLayout, joinLines, importOffLayers and importFrozenLayers.
    /// </summary>
    public OpenImportDialog(string title, IMultiLayoutDoc doc, bool canSetPageSize, bool canPlotStyle, bool useBSM)
      : this(title, doc, canSetPageSize, canPlotStyle, useBSM, false, false, false, false) {
    }

    public OpenImportDialog(string title, IMultiLayoutDoc doc, bool canSetPageSize, bool canPlotStyle, bool useBSM, bool expandLayout, bool joinLines, bool importOffLayers, bool importFrozenLayers) {
      // Must come first, because every step below uses controls that it creates.
      InitializeComponent();
      AddHelpButton();
      // Double buffering keeps the hand-drawn border around the layout tree from flickering on
      // repaint.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      UpdateStyles();
      Icon = CustomControlDefaults.Manager.TopLevelForm.Icon;

      mtrashButton.Image = msTrash;
      mLandscapeButton.Image = msLandscape;
      mPortraitButton.Image = msPortrait;
      mRightArrowbutton.Image = msExpand;

      Title = title;
      mDoc = doc;
      // Needs mPreviewPanel, created by InitializeComponent, to size the preview box.
      GetInfoFromDoc(doc);

      // These flags must be set before the fill calls. FillLayoutsPaletteTree reads mExpandLayout,
      // while InitializeControls reads mCanPlotStyle and mUseBlockSubstitutionMap.
      mCanSetPageSize = canSetPageSize;
      mCanPlotStyle = canPlotStyle;
      mUseBlockSubstitutionMap = useBSM;
      mExpandLayout = expandLayout;

      // These group boxes start detached. CheckSelection adds the canvas group back only when the
      // layout needs a page size. The expand arrow re-adds the map, hidden-line and import groups.
      mGroupBoxFlowLayoutPanel.Controls.Remove(mCanvasSizeGroupBox);
      mMapFlowLayoutPanel.Controls.Remove(mMapGroupBox);
      mMapFlowLayoutPanel.Controls.Remove(mHLROptionsGroupBox);
      mMapFlowLayoutPanel.Controls.Remove(mImportOptionsGroupBox);

      // The dictionaries must exist before FillPlotStyleTable, which adds entries to them.
      mCTBFileDic = new Dictionary<string, int>();
      mCTBIndexDic = new Dictionary<int, string>();
      mDefaultStrokeDic = new Dictionary<string, IAppearanceStyle>();

      // Each directory change in the chooser is written to the defaults store under the
      // StyleMapFile id, so the next dialog starts in the same folder.
      mStyleMapChooser.OnDefaultDirectoryChanged += new EventHandler(StyleMapChooserOnDefaultDirectoryChanged);
      mStyleMapChooser.DefaultDirectory = GetMapDefaultDirectory("StyleMapFile");
      // The block map chooser gets a stored directory only when block substitution is in use.
      // Otherwise it stays hidden.
      if (useBSM) {
        mBlockMapChooser.OnDefaultDirectoryChanged += new EventHandler(BlockMapChooserOnDefaultDirectoryChanged);
        mBlockMapChooser.DefaultDirectory = GetMapDefaultDirectory("BlockSubMapFile");
      }

      // Fill order matters. InitializeControls selects the first tree item, which fires the
      // selection handler. That handler reads the units, canvas and plot style combos, so all of
      // them must already be filled.
      FillLayoutsPaletteTree();
      FillPlotStyleTable();
      FillDefaultStrokes();
      FillCanvasSize();
      FillUnits();

      InitializeControls();

      // These three flags are applied last. No other code in the dialog changes these check boxes.
      mJoinSuccessiveLines.Checked = joinLines;
      mOffLayerCheckBox.Checked = importOffLayers;
      mFrozenLayerCheckBox.Checked = importFrozenLayers;

    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
        // Unhook the help handler that AddHelpButton attached.
        HelpButtonClicked -= new System.ComponentModel.CancelEventHandler(OnHelpButtonClicked);
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Designer layout. The OK button has no DialogResult of its own and is wired to OKButtonClick,
    /// so the dialog closes as OK only when that handler sets DialogResult. Enter triggers it
    /// through AcceptButton, and Escape cancels through CancelButton. MaximizeBox and MinimizeBox
    /// are both false, which WinForms requires before the help button added by AddHelpButton is
    /// shown in the caption. The tree's own border is turned off here, and ChooseLayoutDialogPaint
    /// draws one instead.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenImportDialog
        ));
      this.mCancelButton = new System.Windows.Forms.Button();
      this.mOKButton = new System.Windows.Forms.Button();
      this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
      this.mLandscapeButton = new System.Windows.Forms.Button();
      this.mPortraitButton = new System.Windows.Forms.Button();
      this.mtrashButton = new System.Windows.Forms.Button();
      this.mArrowToolTip = new System.Windows.Forms.ToolTip(this.components);
      this.mRightArrowbutton = new System.Windows.Forms.Button();
      this.mFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.mGroupBoxFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.mCanvasSizeGroupBox = new System.Windows.Forms.GroupBox();
      this.mOrientationLabel = new System.Windows.Forms.Label();
      this.mCanvasSizeComboBox = new System.Windows.Forms.ComboBox();
      this.mButtonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.mStyleGroupBox = new System.Windows.Forms.GroupBox();
      this.mDefaultStrokeComboBox = new System.Windows.Forms.ComboBox();
      this.mPlotStyleComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
      this.mDefaultStrokeLabel = new System.Windows.Forms.Label();
      this.mPlotStyleLable = new System.Windows.Forms.Label();
      this.mMapGroupBox = new System.Windows.Forms.GroupBox();
      this.mStyleMapChooser = new LANDEFEN.UI.UILib.OpenImportDialog.MapFileChooser
      ();
      this.mBlockMapChooser = new LANDEFEN.UI.UILib.OpenImportDialog.MapFileChooser
      ();
      this.mMapFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.mHLROptionsGroupBox = new System.Windows.Forms.GroupBox();
      this.mHLRLabel = new System.Windows.Forms.Label();
      this.mHLRCheckBox = new System.Windows.Forms.CheckBox();
      this.mImportOptionsGroupBox = new System.Windows.Forms.GroupBox();
      this.mOffLayerCheckBox = new LANDEFEN.UI.CustomControls.V12CheckBox();
      this.mFrozenLayerCheckBox = new LANDEFEN.UI.CustomControls.V12CheckBox();
      this.mJoinSuccessiveLines = new LANDEFEN.UI.CustomControls.V12CheckBox();
      this.mLayoutNameLabel = new System.Windows.Forms.Label();
      this.mPreviewPanel = new System.Windows.Forms.GroupBox();
      this.mPageSizeLabel = new System.Windows.Forms.Label();
      this.mNameLabel = new System.Windows.Forms.Label();
      this.mLVPanel = new System.Windows.Forms.GroupBox();
      this.mUnitGroupBox = new System.Windows.Forms.GroupBox();
      this.mUnitComboBox = new System.Windows.Forms.ComboBox();
      this.mUnitLabel = new System.Windows.Forms.Label();
      this.mLayoutsPaletteTree = new LANDEFEN.UI.UILib.OpenImportDialog.LayoutPaletteTree
      ();
      this.mTipLabel = new System.Windows.Forms.Label();
      this.mFlowLayoutPanel.SuspendLayout();
      this.mGroupBoxFlowLayoutPanel.SuspendLayout();
      this.mCanvasSizeGroupBox.SuspendLayout();
      this.mButtonFlowLayoutPanel.SuspendLayout();
      this.mStyleGroupBox.SuspendLayout();
      this.mMapGroupBox.SuspendLayout();
      this.mMapFlowLayoutPanel.SuspendLayout();
      this.mHLROptionsGroupBox.SuspendLayout();
      this.mImportOptionsGroupBox.SuspendLayout();
      this.mPreviewPanel.SuspendLayout();
      this.mUnitGroupBox.SuspendLayout();
      this.mLayoutsPaletteTree.SuspendLayout();
      this.SuspendLayout();
      // 
      // mCancelButton
      // 
      this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.mCancelButton, "mCancelButton");
      this.mCancelButton.Name = "mCancelButton";
      this.mCancelButton.Text = StringTable.CancelButtonText;
      this.mCancelButton.UseVisualStyleBackColor = true;
      // 
      // mOKButton
      // 
      resources.ApplyResources(this.mOKButton, "mOKButton");
      this.mOKButton.Name = "mOKButton";
      this.mOKButton.Text = StringTable.OKButtonText;
      this.mOKButton.UseVisualStyleBackColor = true;
      this.mOKButton.Click += new System.EventHandler(this.OKButtonClick);
      // 
      // mLandscapeButton
      // 
      this.mLandscapeButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(
        ((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
      resources.ApplyResources(this.mLandscapeButton, "mLandscapeButton");
      this.mLandscapeButton.ForeColor = System.Drawing.Color.Black;
      this.mLandscapeButton.Name = "mLandscapeButton";
      this.mToolTip.SetToolTip(this.mLandscapeButton, StringTable.LandscapeToolTip);
      this.mLandscapeButton.UseVisualStyleBackColor = true;
      this.mLandscapeButton.Click += new System.EventHandler(this.LandscapeButtonClick);
      // 
      // mPortraitButton
      // 
      this.mPortraitButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(
        ((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(235)))));
      resources.ApplyResources(this.mPortraitButton, "mPortraitButton");
      this.mPortraitButton.Name = "mPortraitButton";
      this.mToolTip.SetToolTip(this.mPortraitButton, StringTable.PortraitToolTip);
      this.mPortraitButton.UseVisualStyleBackColor = true;
      this.mPortraitButton.Click += new System.EventHandler(this.PortraitButtonClick);
      // 
      // mtrashButton
      // 
      this.mtrashButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(
        ((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(241)))));
      resources.ApplyResources(this.mtrashButton, "mtrashButton");
      this.mtrashButton.Name = "mtrashButton";
      this.mToolTip.SetToolTip(this.mtrashButton, StringTable.DeleteIconToolTip);
      this.mtrashButton.UseVisualStyleBackColor = true;
      this.mtrashButton.Click += new System.EventHandler(this.TrashButtonClick);
      // 
      // mRightArrowbutton
      // 
      resources.ApplyResources(this.mRightArrowbutton, "mRightArrowbutton");
      this.mRightArrowbutton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(
        235, 235, 235);
      this.mRightArrowbutton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(
        235, 235, 235);
      this.mRightArrowbutton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(
        235, 235, 235);
      this.mRightArrowbutton.Name = "mRightArrowbutton";
      this.mArrowToolTip.SetToolTip(this.mRightArrowbutton, StringTable.ExpandOptionToolTip);
      this.mRightArrowbutton.UseVisualStyleBackColor = true;
      this.mRightArrowbutton.MouseLeave += new System.EventHandler(this.mRightArrowbutton_MouseLeave);
      this.mRightArrowbutton.Click += new System.EventHandler(this.RightArrowbuttonClick);
      this.mRightArrowbutton.MouseHover += new System.EventHandler(this.mRightArrowbutton_MouseHover);

      // 
      // mFlowLayoutPanel
      // 
      resources.ApplyResources(this.mFlowLayoutPanel, "mFlowLayoutPanel");
      this.mFlowLayoutPanel.Controls.Add(this.mGroupBoxFlowLayoutPanel);
      this.mFlowLayoutPanel.Controls.Add(this.mButtonFlowLayoutPanel);
      this.mFlowLayoutPanel.Name = "mFlowLayoutPanel";
      // 
      // mGroupBoxFlowLayoutPanel
      // 
      resources.ApplyResources(this.mGroupBoxFlowLayoutPanel, "mGroupBoxFlowLayoutPanel");
      this.mGroupBoxFlowLayoutPanel.Controls.Add(this.mCanvasSizeGroupBox);
      this.mGroupBoxFlowLayoutPanel.Name = "mGroupBoxFlowLayoutPanel";
      // 
      // mCanvasSizeGroupBox
      // 
      this.mCanvasSizeGroupBox.Controls.Add(this.mtrashButton);
      this.mCanvasSizeGroupBox.Controls.Add(this.mPortraitButton);
      this.mCanvasSizeGroupBox.Controls.Add(this.mLandscapeButton);
      this.mCanvasSizeGroupBox.Controls.Add(this.mOrientationLabel);
      this.mCanvasSizeGroupBox.Controls.Add(this.mCanvasSizeComboBox);
      resources.ApplyResources(this.mCanvasSizeGroupBox, "mCanvasSizeGroupBox");
      this.mCanvasSizeGroupBox.Name = "mCanvasSizeGroupBox";
      this.mCanvasSizeGroupBox.TabStop = false;
      // 
      // mOrientationLabel
      // 
      resources.ApplyResources(this.mOrientationLabel, "mOrientationLabel");
      this.mOrientationLabel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mOrientationLabel.Name = "mOrientationLabel";
      // 
      // mCanvasSizeComboBox
      // 
      this.mCanvasSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.mCanvasSizeComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.mCanvasSizeComboBox, "mCanvasSizeComboBox");
      this.mCanvasSizeComboBox.Name = "mCanvasSizeComboBox";
      this.mCanvasSizeComboBox.SelectionChangeCommitted += new System.EventHandler(this.CanvasSizeComboBoxSelectionChangeCommitted);
      // 
      // mButtonFlowLayoutPanel
      // 
      resources.ApplyResources(this.mButtonFlowLayoutPanel, "mButtonFlowLayoutPanel");
      this.mButtonFlowLayoutPanel.Controls.Add(this.mOKButton);
      this.mButtonFlowLayoutPanel.Controls.Add(this.mCancelButton);
      this.mButtonFlowLayoutPanel.Controls.Add(this.mRightArrowbutton);
      this.mButtonFlowLayoutPanel.Name = "mButtonFlowLayoutPanel";
      // 
      // mStyleGroupBox
      // 
      this.mStyleGroupBox.Controls.Add(this.mDefaultStrokeComboBox);
      this.mStyleGroupBox.Controls.Add(this.mPlotStyleComboBox);
      this.mStyleGroupBox.Controls.Add(this.mDefaultStrokeLabel);
      this.mStyleGroupBox.Controls.Add(this.mPlotStyleLable);
      resources.ApplyResources(this.mStyleGroupBox, "mStyleGroupBox");
      this.mStyleGroupBox.Name = "mStyleGroupBox";
      this.mStyleGroupBox.TabStop = false;
      // 
      // mDefaultStrokeComboBox
      // 
      this.mDefaultStrokeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.mDefaultStrokeComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.mDefaultStrokeComboBox, "mDefaultStrokeComboBox");
      this.mDefaultStrokeComboBox.Name = "mDefaultStrokeComboBox";
      this.mDefaultStrokeComboBox.SelectedIndexChanged += new System.EventHandler(this.DefaultStrokeComboBoxSelectedIndexChanged);
      // 
      // mPlotStyleComboBox
      // 
      this.mPlotStyleComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.mPlotStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.mPlotStyleComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.mPlotStyleComboBox, "mPlotStyleComboBox");
      this.mPlotStyleComboBox.LocationHint = new System.Drawing.Point(-1, -1);
      this.mPlotStyleComboBox.LocationHintX = -1;
      this.mPlotStyleComboBox.LocationHintY = -1;
      this.mPlotStyleComboBox.MarginBottom = 1;
      this.mPlotStyleComboBox.MarginLeft = 2;
      this.mPlotStyleComboBox.MarginRight = 2;
      this.mPlotStyleComboBox.MarginTop = 2;
      this.mPlotStyleComboBox.Name = "mPlotStyleComboBox";
      this.mPlotStyleComboBox.OwnToolTip = true;
      this.mPlotStyleComboBox.SelectedCommonItem = null;
      this.mPlotStyleComboBox.ShowControl = true;
      this.mPlotStyleComboBox.ShowImage = true;
      this.mPlotStyleComboBox.ShowText = true;
      this.mPlotStyleComboBox.SizeHint = new System.Drawing.Size(0, 0);
      this.mPlotStyleComboBox.SizeHintHeight = 0;
      this.mPlotStyleComboBox.SizeHintWidth = 0;
      this.mPlotStyleComboBox.SelectionChangeCommitted += new System.EventHandler(this.PlotStyleComboBoxSelectionChangeCommitted);
      // 
      // mDefaultStrokeLabel
      // 
      resources.ApplyResources(this.mDefaultStrokeLabel, "mDefaultStrokeLabel");
      this.mDefaultStrokeLabel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mDefaultStrokeLabel.Name = "mDefaultStrokeLabel";
      // 
      // mPlotStyleLable
      // 
      resources.ApplyResources(this.mPlotStyleLable, "mPlotStyleLable");
      this.mPlotStyleLable.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mPlotStyleLable.Name = "mPlotStyleLable";
      // 
      // mMapGroupBox
      // 
      resources.ApplyResources(this.mMapGroupBox, "mMapGroupBox");
      this.mMapGroupBox.Controls.Add(this.mStyleMapChooser);
      this.mMapGroupBox.Controls.Add(this.mBlockMapChooser);
      this.mMapGroupBox.Name = "mMapGroupBox";
      this.mMapGroupBox.TabStop = false;
      // 
      // mStyleMapChooser
      // 
      this.mStyleMapChooser.BackColor = System.Drawing.Color.FromArgb(235, 235, 235);
      this.mStyleMapChooser.DefaultDirectory = null;
      this.mStyleMapChooser.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mStyleMapChooser.GradientBackground = false;
      resources.ApplyResources(this.mStyleMapChooser, "mStyleMapChooser");
      this.mStyleMapChooser.LocationHint = new System.Drawing.Point(-1, -1);
      this.mStyleMapChooser.LocationHintX = -1;
      this.mStyleMapChooser.LocationHintY = -1;
      this.mStyleMapChooser.MapFileName = null;
      this.mStyleMapChooser.MapMsg = "Style Map";
      this.mStyleMapChooser.MarginBottom = 1;
      this.mStyleMapChooser.MarginLeft = 2;
      this.mStyleMapChooser.MarginRight = 2;
      this.mStyleMapChooser.MarginTop = 2;
      this.mStyleMapChooser.Name = "mStyleMapChooser";
      this.mStyleMapChooser.ShowControl = true;
      this.mStyleMapChooser.SizeHint = new System.Drawing.Size(0, 0);
      this.mStyleMapChooser.SizeHintHeight = 0;
      this.mStyleMapChooser.SizeHintWidth = 0;
      // 
      // mBlockMapChooser
      // 
      this.mBlockMapChooser.BackColor = System.Drawing.Color.FromArgb(235, 235, 235);
      this.mBlockMapChooser.DefaultDirectory = null;
      this.mBlockMapChooser.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mBlockMapChooser.GradientBackground = false;
      resources.ApplyResources(this.mBlockMapChooser, "mBlockMapChooser");
      this.mBlockMapChooser.LocationHint = new System.Drawing.Point(-1, -1);
      this.mBlockMapChooser.LocationHintX = -1;
      this.mBlockMapChooser.LocationHintY = -1;
      this.mBlockMapChooser.MapFileName = null;
      this.mBlockMapChooser.MapMsg = "Block Substitution Map ";
      this.mBlockMapChooser.MarginBottom = 0;
      this.mBlockMapChooser.MarginLeft = 2;
      this.mBlockMapChooser.MarginRight = 2;
      this.mBlockMapChooser.MarginTop = 2;
      this.mBlockMapChooser.Name = "mBlockMapChooser";
      this.mBlockMapChooser.ShowControl = true;
      this.mBlockMapChooser.SizeHint = new System.Drawing.Size(0, 0);
      this.mBlockMapChooser.SizeHintHeight = 0;
      this.mBlockMapChooser.SizeHintWidth = 0;
      // 
      // mMapFlowLayoutPanel
      // 
      resources.ApplyResources(this.mMapFlowLayoutPanel, "mMapFlowLayoutPanel");
      this.mMapFlowLayoutPanel.Controls.Add(this.mMapGroupBox);
      this.mMapFlowLayoutPanel.Controls.Add(this.mHLROptionsGroupBox);
      this.mMapFlowLayoutPanel.Controls.Add(this.mImportOptionsGroupBox);
      this.mMapFlowLayoutPanel.Name = "mMapFlowLayoutPanel";
      // 
      // mHLROptionsGroupBox
      // 
      this.mHLROptionsGroupBox.Controls.Add(this.mHLRLabel);
      this.mHLROptionsGroupBox.Controls.Add(this.mHLRCheckBox);
      resources.ApplyResources(this.mHLROptionsGroupBox, "mHLROptionsGroupBox");
      this.mHLROptionsGroupBox.Name = "mHLROptionsGroupBox";
      this.mHLROptionsGroupBox.TabStop = false;
      // 
      // mHLRLabel
      // 
      resources.ApplyResources(this.mHLRLabel, "mHLRLabel");
      this.mHLRLabel.Name = "mHLRLabel";
      // 
      // mHLRCheckBox
      // 
      resources.ApplyResources(this.mHLRCheckBox, "mHLRCheckBox");
      this.mHLRCheckBox.Name = "mHLRCheckBox";
      this.mHLRCheckBox.UseVisualStyleBackColor = true;
      // 
      // mImportOptionsGroupBox
      // 
      this.mImportOptionsGroupBox.Controls.Add(this.mOffLayerCheckBox);
      this.mImportOptionsGroupBox.Controls.Add(this.mFrozenLayerCheckBox);
      this.mImportOptionsGroupBox.Controls.Add(this.mJoinSuccessiveLines);
      resources.ApplyResources(this.mImportOptionsGroupBox, "mImportOptionsGroupBox");
      this.mImportOptionsGroupBox.Name = "mImportOptionsGroupBox";
      this.mImportOptionsGroupBox.TabStop = false;
      // 
      // mOffLayerCheckBox
      // 
      resources.ApplyResources(this.mOffLayerCheckBox, "mOffLayerCheckBox");
      this.mOffLayerCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mOffLayerCheckBox.LocationHint = new System.Drawing.Point(-1, -1);
      this.mOffLayerCheckBox.LocationHintX = -1;
      this.mOffLayerCheckBox.LocationHintY = -1;
      this.mOffLayerCheckBox.MarginBottom = 1;
      this.mOffLayerCheckBox.MarginLeft = 2;
      this.mOffLayerCheckBox.MarginRight = 2;
      this.mOffLayerCheckBox.MarginTop = 2;
      this.mOffLayerCheckBox.Name = "mOffLayerCheckBox";
      this.mOffLayerCheckBox.ShowControl = true;
      this.mOffLayerCheckBox.SizeHint = new System.Drawing.Size(0, 0);
      this.mOffLayerCheckBox.SizeHintHeight = 0;
      this.mOffLayerCheckBox.SizeHintWidth = 0;
      this.mOffLayerCheckBox.Text = StringTable.OffLayerCheckBoxText;
      this.mOffLayerCheckBox.UseVisualStyleBackColor = true;
      // 
      // mFrozenLayerCheckBox
      // 
      resources.ApplyResources(this.mFrozenLayerCheckBox, "mFrozenLayerCheckBox");
      this.mFrozenLayerCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mFrozenLayerCheckBox.LocationHint = new System.Drawing.Point(-1, -1);
      this.mFrozenLayerCheckBox.LocationHintX = -1;
      this.mFrozenLayerCheckBox.LocationHintY = -1;
      this.mFrozenLayerCheckBox.MarginBottom = 1;
      this.mFrozenLayerCheckBox.MarginLeft = 2;
      this.mFrozenLayerCheckBox.MarginRight = 2;
      this.mFrozenLayerCheckBox.MarginTop = 2;
      this.mFrozenLayerCheckBox.Name = "mFrozenLayerCheckBox";
      this.mFrozenLayerCheckBox.ShowControl = true;
      this.mFrozenLayerCheckBox.SizeHint = new System.Drawing.Size(0, 0);
      this.mFrozenLayerCheckBox.SizeHintHeight = 0;
      this.mFrozenLayerCheckBox.SizeHintWidth = 0;
      this.mFrozenLayerCheckBox.Text = StringTable.FrozenLayerCheckBoxText;
      this.mFrozenLayerCheckBox.UseVisualStyleBackColor = true;
      // 
      // mJoinSuccessiveLines
      // 
      resources.ApplyResources(this.mJoinSuccessiveLines, "mJoinSuccessiveLines");
      this.mJoinSuccessiveLines.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mJoinSuccessiveLines.LocationHint = new System.Drawing.Point(-1, -1);
      this.mJoinSuccessiveLines.LocationHintX = -1;
      this.mJoinSuccessiveLines.LocationHintY = -1;
      this.mJoinSuccessiveLines.MarginBottom = 1;
      this.mJoinSuccessiveLines.MarginLeft = 2;
      this.mJoinSuccessiveLines.MarginRight = 2;
      this.mJoinSuccessiveLines.MarginTop = 2;
      this.mJoinSuccessiveLines.Name = "mJoinSuccessiveLines";
      this.mJoinSuccessiveLines.ShowControl = true;
      this.mJoinSuccessiveLines.SizeHint = new System.Drawing.Size(0, 0);
      this.mJoinSuccessiveLines.SizeHintHeight = 0;
      this.mJoinSuccessiveLines.SizeHintWidth = 0;
      this.mJoinSuccessiveLines.Text = StringTable.JoinLinesCheckBoxText;
      this.mJoinSuccessiveLines.UseVisualStyleBackColor = true;
      // 
      // mLayoutNameLabel
      // 
      resources.ApplyResources(this.mLayoutNameLabel, "mLayoutNameLabel");
      this.mLayoutNameLabel.Name = "mLayoutNameLabel";
      // 
      // mPreviewPanel
      // 
      this.mPreviewPanel.Controls.Add(this.mPageSizeLabel);
      this.mPreviewPanel.Controls.Add(this.mNameLabel);
      resources.ApplyResources(this.mPreviewPanel, "mPreviewPanel");
      this.mPreviewPanel.Name = "mPreviewPanel";
      this.mPreviewPanel.TabStop = false;
      // 
      // mPageSizeLabel
      // 
      resources.ApplyResources(this.mPageSizeLabel, "mPageSizeLabel");
      this.mPageSizeLabel.Name = "mPageSizeLabel";
      // 
      // mNameLabel
      // 
      this.mNameLabel.AutoEllipsis = true;
      resources.ApplyResources(this.mNameLabel, "mNameLabel");
      this.mNameLabel.Name = "mNameLabel";
      // 
      // mLVPanel
      // 
      resources.ApplyResources(this.mLVPanel, "mLVPanel");
      this.mLVPanel.Name = "mLVPanel";
      this.mLVPanel.TabStop = false;
      // 
      // mUnitGroupBox
      // 
      this.mUnitGroupBox.Controls.Add(this.mUnitComboBox);
      this.mUnitGroupBox.Controls.Add(this.mUnitLabel);
      resources.ApplyResources(this.mUnitGroupBox, "mUnitGroupBox");
      this.mUnitGroupBox.Name = "mUnitGroupBox";
      this.mUnitGroupBox.TabStop = false;
      // 
      // mUnitComboBox
      // 
      this.mUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.mUnitComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.mUnitComboBox, "mUnitComboBox");
      this.mUnitComboBox.Name = "mUnitComboBox";
      this.mUnitComboBox.SelectedIndexChanged += new System.EventHandler(this.UnitComboBoxSelectedIndexChanged);
      // 
      // mUnitLabel
      // 
      resources.ApplyResources(this.mUnitLabel, "mUnitLabel");
      this.mUnitLabel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.mUnitLabel.Name = "mUnitLabel";
      // 
      // mLayoutsPaletteTree
      // 
      this.mLayoutsPaletteTree.Animation = true;
      this.mLayoutsPaletteTree.BackColor = System.Drawing.Color.White;
      this.mLayoutsPaletteTree.BorderColor = System.Drawing.Color.Red;
      this.mLayoutsPaletteTree.BorderWidth = 4F;
      this.mLayoutsPaletteTree.CollapseButtonSize = 13;
      this.mLayoutsPaletteTree.Controls.Add(this.mTipLabel);
      this.mLayoutsPaletteTree.CurrentHit = null;
      this.mLayoutsPaletteTree.DefaultItemActiveBorderColor = System.Drawing.Color.FromArgb(255, 153, 0);
      this.mLayoutsPaletteTree.DefaultItemBackColor = System.Drawing.Color.White;
      this.mLayoutsPaletteTree.DefaultItemForeColor = System.Drawing.Color.Black;
      this.mLayoutsPaletteTree.DefaultItemSelectedBackColor = System.Drawing.Color.FromArgb(255, 229, 191);
      this.mLayoutsPaletteTree.DefaultItemSelectedForeColor = System.Drawing.Color.Black;
      this.mLayoutsPaletteTree.FreezePainting = false;
      this.mLayoutsPaletteTree.KeySupport = true;
      this.mLayoutsPaletteTree.LastSelected = null;
      this.mLayoutsPaletteTree.LevelOffset = 10;
      resources.ApplyResources(this.mLayoutsPaletteTree, "mLayoutsPaletteTree");
      this.mLayoutsPaletteTree.Name = "mLayoutsPaletteTree";
      this.mLayoutsPaletteTree.SelectedItem = null;
      this.mLayoutsPaletteTree.ShowBorder = false;
      this.mLayoutsPaletteTree.ShowSplitter = false;
      this.mLayoutsPaletteTree.ShowTreeLines = false;
      this.mLayoutsPaletteTree.SplitterLocation = 0.5F;
      this.mLayoutsPaletteTree.TreeLineIndentOffset = 25;
      this.mLayoutsPaletteTree.MouseLeave += new System.EventHandler(this.LayoutsPaletteTreeMouseLeave);
      this.mLayoutsPaletteTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LayoutsPaletteTreeMouseMove);
      this.mLayoutsPaletteTree.SelectedItemChanged += new System.EventHandler(this.LayoutsPaletteTreeSelectedItemChanged);
      this.mLayoutsPaletteTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.LayoutsPaletteTreeMouseDoubleClick);
      // 
      // mTipLabel
      // 
      resources.ApplyResources(this.mTipLabel, "mTipLabel");
      this.mTipLabel.BackColor = System.Drawing.Color.White;
      this.mTipLabel.Name = "mTipLabel";
      // 
      // OpenImportDialog
      // 
      this.AcceptButton = this.mOKButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.mCancelButton;
      this.Controls.Add(this.mPreviewPanel);
      this.Controls.Add(this.mUnitGroupBox); 
      this.Controls.Add(this.mLVPanel);
      this.Controls.Add(this.mLayoutNameLabel);
      this.Controls.Add(this.mMapFlowLayoutPanel);
      this.Controls.Add(this.mStyleGroupBox);
      this.Controls.Add(this.mFlowLayoutPanel);
      this.Controls.Add(this.mLayoutsPaletteTree);
      this.Cursor = System.Windows.Forms.Cursors.Default;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OpenImportDialog";
      this.ShowInTaskbar = true;
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.ChooseLayoutDialogPaint);

      this.mFlowLayoutPanel.ResumeLayout(false);
      this.mFlowLayoutPanel.PerformLayout();
      this.mGroupBoxFlowLayoutPanel.ResumeLayout(false);
      this.mCanvasSizeGroupBox.ResumeLayout(false);
      this.mCanvasSizeGroupBox.PerformLayout();
      this.mButtonFlowLayoutPanel.ResumeLayout(false);
      this.mButtonFlowLayoutPanel.PerformLayout();
      this.mStyleGroupBox.ResumeLayout(false);
      this.mStyleGroupBox.PerformLayout();
      this.mMapGroupBox.ResumeLayout(false);
      this.mMapFlowLayoutPanel.ResumeLayout(false);
      this.mMapFlowLayoutPanel.PerformLayout();
      this.mHLROptionsGroupBox.ResumeLayout(false);
      this.mHLROptionsGroupBox.PerformLayout();
      this.mImportOptionsGroupBox.ResumeLayout(false);
      this.mImportOptionsGroupBox.PerformLayout();
      this.mPreviewPanel.ResumeLayout(false);
      this.mUnitGroupBox.ResumeLayout(false);
      this.mUnitGroupBox.PerformLayout();
      this.mLayoutsPaletteTree.ResumeLayout(false);
      this.mLayoutsPaletteTree.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    /// <summary>
    /// Read by the caller after the dialog closes. The import flag properties simply report their
    /// check boxes.
    /// </summary>
    public bool JoinLines {
      get {
        return mJoinSuccessiveLines.Checked;
      }
    }

    public bool ImportOffLayers {
      get {
        return mOffLayerCheckBox.Checked;
      }
    }
    
    public bool ImportFrozenLayers {
      get {
        return mFrozenLayerCheckBox.Checked;
      }
    }

    /// <summary>
    /// Assumes a unit is selected. Each unit item is a CommonTextItem whose Tag is the converter
    /// added by FillUnits.
    /// </summary>
    public AUnitsConverter DrawingUnit {
      get {
        return (mUnitComboBox.SelectedItem as CommonTextItem).Tag as AUnitsConverter;
      }
    }

    /// <summary>
    /// Maps to the form caption. ShowHelpTopic compares this text with known titles to pick a help
    /// topic.
    /// </summary>
    public string Title {
      get { return this.Text; }
      set { this.Text = value; }
    }

    public string LayoutNameMsg {
      get { return this.mLayoutNameLabel.Text; }
      set { this.mLayoutNameLabel.Text = value; }
    }

    /// <summary>
    /// The setter only changes the flag. It takes effect the next time CheckSelection or the arrow
    /// button reads it.
    /// </summary>
    public bool CanSetPageSize {
      get {
        return mCanSetPageSize;
      }
      set {
        mCanSetPageSize = value;
      }
    }

    /// <summary>
    /// Read only by InitializeControls. Setting it after construction does not re-enable or disable
    /// the combo.
    /// </summary>
    public bool CanPlotStyle {
      get { return mCanPlotStyle; }
      set { mCanPlotStyle = value; }
    }

    /// <summary>
    /// Read only by FillLayoutsPaletteTree during construction, so later changes do not rebuild the
    /// tree.
    /// </summary>
    public bool ExpandLayout {
      get { return mExpandLayout; }
      set { mExpandLayout = value; }
    }

    public IViewportInfo SelectedViewport {
      get {
        return mSelectedViewport;
      }
      set {
        mSelectedViewport = value;
      }
    }

    public ILayoutInfo SelectedLayout {
      get {
        return mSelectedLayout;
      }
      set {
        mSelectedLayout = value;
      }
    }

    /// <summary>
    /// For example, with five built-in sizes and no custom ones, the Custom entry sits at index 5.
    /// If it is selected and the layout has no page size, this getter resets the combo to 0 and
    /// returns entry 0's width and height.
    /// </summary>
    public SizeF LayoutSize {
      get {
        SizeF size = new SizeF(11, 8.5f);

        // A page size stored in the layout takes precedence over the canvas combo. 11 x 8.5 is the
        // fallback when neither gives a size.
        if (mSelectedLayout.PageSize != SizeF.Empty) {
          size = mSelectedLayout.PageSize;
        } else if (mCanvasSizeComboBox.SelectedIndex != -1) {
          // The last combo item is the Custom entry, which has no CanvasList entry. Reading this
          // property therefore moves the selection back to index 0, a side effect of a getter.
          if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1) mCanvasSizeComboBox.SelectedIndex = 0;
          size = new SizeF(Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasWidth, Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasHeight);
        }
        return size;
      }
    }

    /// <summary>
    /// Both the size and the unit come from one source: the layout when it has a page size,
    /// otherwise the selected canvas entry. Inches is the fallback.
    /// </summary>
    public PageSizeUnits PageSizeUnit {
      get {
        PageSizeUnits units = PageSizeUnits.Inches;
        // Uses the same precedence as LayoutSize, and has the same side effect of leaving the
        // Custom entry.
        if (SelectedLayout.PageSize != SizeF.Empty) {
          units = mSelectedLayout.PageSizeUnit;
        } else if (mCanvasSizeComboBox.SelectedIndex != -1) {
          if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1) mCanvasSizeComboBox.SelectedIndex = 0;
          units = Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasUnit;
        }
        return units;
      }
    }

    /// <summary>
    /// Only an existing file is returned or accepted. A path that no longer exists yields null.
    /// </summary>
    public string PlotStyleFileName {
      // The combo handlers set the backing field. The setter changes only the field and not the
      // combo selection.
      get {
        if (mPlotStyleFileName != null && File.Exists(mPlotStyleFileName))
          return mPlotStyleFileName;
        return null;
      }
      set {
        if (value != null && File.Exists(value))
          mPlotStyleFileName = value;
      }
    }

    /// <summary>
    /// Set by DefaultStrokeComboBoxSelectedIndexChanged. OKButtonClick stores its Name as the
    /// default stroke for later dialogs.
    /// </summary>
    public IAppearanceStyle DefaultStroke {
      get { return mDefaultStroke; }
      set { mDefaultStroke = value; }
    }

    /// <summary>
    /// InitializeControls reads it once to enable the arrow. Later it gates only the map file
    /// properties and the expand branch of the arrow handler.
    /// </summary>
    public bool NeedMappingOptions {
      get { return mNeedMappingOptions; }
      set { mNeedMappingOptions = value; }
    }

    /// <summary>
    /// Style and block map files count only while mapping options are enabled and no plot style
    /// file is chosen. A chosen plot style table suppresses both.
    /// </summary>
    public string StyleMapFile {
      // For example, if a .ctb table is chosen, this returns null even when the chooser holds an
      // existing file. The setter is likewise ignored.
      get {
        if (mNeedMappingOptions && mPlotStyleFileName == null && mStyleMapChooser.MapFileName != null && File.Exists(mStyleMapChooser.MapFileName))
          return mStyleMapChooser.MapFileName;
        return null;
      }
      // Only an existing file is stored in the chooser. Other values leave the chooser unchanged.
      set {
        if (mNeedMappingOptions && mPlotStyleFileName == null && value != null && File.Exists(value))
          mStyleMapChooser.MapFileName = value;
      }
    }

    /// <summary>
    /// Follows the same rules as StyleMapFile, using the block chooser, even when that chooser is
    /// hidden.
    /// </summary>
    public string BlockSubstitutionMapFile {
      get {
        if (mNeedMappingOptions && mPlotStyleFileName == null && mBlockMapChooser.MapFileName != null && File.Exists(mBlockMapChooser.MapFileName))
          return mBlockMapChooser.MapFileName;
        return null;
      }
      set {
        if (mNeedMappingOptions && mPlotStyleFileName == null && value != null && File.Exists(value))
          mBlockMapChooser.MapFileName = value;
      }
    }

    /// <summary>
    /// The check box is overwritten on each selection change from the layout's or viewport's
    /// UseHLR, so a value set before then does not survive.
    /// </summary>
    public bool RemoveHiddenLines {
      get {
        return mHLRCheckBox.Checked;
      }
      set {
        mHLRCheckBox.Checked = value;
      }
    }

    /// <summary>
    /// The matching unsubscribe is in Dispose.
    /// </summary>
    private void AddHelpButton() {
      this.HelpButton = true;
      HelpButtonClicked += new System.ComponentModel.CancelEventHandler(OnHelpButtonClicked);
    }

    /// <summary>
    /// GetCustomPreviewBox is called twice, and the box from the second call is the one added to
    /// the panel.
    /// </summary>
    private void GetInfoFromDoc(IMultiLayoutDoc doc) {
      mLayouts = doc.Layouts;

      // Any failure while building the preview leaves mLayoutPreviewBox null. Later code checks
      // for null before using it.
      try {
        if (doc.UseCustomPreviewBox && doc.GetCustomPreviewBox() != null) {
          mLayoutPreviewBox = doc.GetCustomPreviewBox();
        } else {
          mLayoutPreviewBox = new SimplePreviewBox();
        }
        // The preview takes the panel width minus 20 and half its height, centred horizontally 15
        // px from the top.
        this.mLayoutPreviewBox.Size = new Size(this.mPreviewPanel.Width - 20, this.mPreviewPanel.Height / 2);
        this.mLayoutPreviewBox.Location = new Point((mPreviewPanel.Width - mLayoutPreviewBox.Width) / 2, 15);
        this.mPreviewPanel.Controls.Add(mLayoutPreviewBox);
      } catch (Exception) {
        if (this.mLayoutPreviewBox != null && !this.mLayoutPreviewBox.IsDisposed) {
          mLayoutPreviewBox.Dispose();
        }
        mLayoutPreviewBox = null;
      }
    }

    /// <summary>
    /// The match is tried in three steps: a .ctb file with the same file name in the registry plot
    /// style directory, then any entry already listed, then a missing entry. For example, "a.ctb"
    /// that is absent everywhere becomes the item "a.ctb (" plus the missing note and ")", selected
    /// with a null path. A second call with the same name reuses that item rather than adding
    /// another.
    /// </summary>
    private void SelectPlotStyle(string styleSheet) {
      if (styleSheet == null || styleSheet == string.Empty) {
        // An empty style sheet selects the None item at index 0, which maps to no file.
        mPlotStyleComboBox.SelectedIndex = 0;
        mPlotStyleFileName = null;
        return;
      }

      try {
        string dir = GetPlotStyleSheetDir();
        // This step reads the registry directory directly, not the stored default from
        // GetDefaultCTBDirectory, so a file listed from a stored folder is found by the second
        // step instead.
        if (dir != null && Directory.Exists(dir)) {
          string[] files = Directory.GetFiles(dir);
          foreach (string filename in files) {
            // Only .ctb files in the plot style directory are matched here, compared by file name
            // without folder.
            if (filename.Substring(filename.LastIndexOf(".") + 1).ToLower() == "ctb") {
              string tempName = Path.GetFileName(filename);
              if (tempName == styleSheet) {
                if (!mCTBFileDic.ContainsKey(filename)) {
                  CommonComboBoxItem ctbItem = new CommonComboBoxItem(tempName);
                  // Inserting at Count - 1 keeps the Browse item last. mCTBIndexDic holds every
                  // item except Browse, so its Count equals the insert position. For example, None
                  // plus three files gives Count 4 with Browse at 4. The new item goes to 4 and
                  // Browse moves to 5.
                  mPlotStyleComboBox.Items.Insert(mPlotStyleComboBox.Items.Count - 1, ctbItem);
                  mCTBFileDic.Add(filename, mCTBIndexDic.Count);
                  mCTBIndexDic.Add(mCTBIndexDic.Count, filename);
                }
                // A file already in the combo is selected at its existing index, not added again.
                mPlotStyleComboBox.SelectedIndex = mCTBFileDic[filename];
                mPlotStyleFileName = this.mCTBIndexDic[mPlotStyleComboBox.SelectedIndex];
                return;
              }
            }
          }
        }

        // Falls back to entries already listed, such as files added earlier through Browse from
        // another folder.
        foreach (string filename in mCTBFileDic.Keys) {
          if (styleSheet == Path.GetFileName(filename)) {
            mPlotStyleComboBox.SelectedIndex = mCTBFileDic[filename];
            mPlotStyleFileName = this.mCTBIndexDic[mPlotStyleComboBox.SelectedIndex];
            return;
          }
        }

        // ctb file not found
        string tempString = styleSheet + " (" + StringTable.FileMissingString + ")";
        // A style sheet not found on disk is listed under its name plus a missing note. It is
        // keyed by that text and maps to a null path, so PlotStyleFileName stays null while it is
        // selected.
        if (!mCTBFileDic.ContainsKey(tempString)) {
          CommonComboBoxItem ctbItem = new CommonComboBoxItem(tempString);
          mPlotStyleComboBox.Items.Insert(mPlotStyleComboBox.Items.Count - 1, ctbItem);
          mCTBFileDic.Add(tempString, mCTBIndexDic.Count);
          mCTBIndexDic.Add(mCTBIndexDic.Count, null);
        }
        mPlotStyleComboBox.SelectedIndex = mCTBFileDic[tempString];
        mPlotStyleFileName = null;
      }
      catch {
        // Any error while reading the directory falls back to None.
        mPlotStyleComboBox.SelectedIndex = 0;
        mPlotStyleFileName = null;
      }
    }

    /// <summary>
    /// The first loop only decides whether any layout qualifies for expansion. The second builds
    /// one item for each layout in document order, so the first root child is the first layout.
    /// </summary>
    private void FillLayoutsPaletteTree() {
      bool expandedByDefault = false;
      foreach (ILayoutInfo layout in mLayouts) {
        // Viewports are listed only when expansion is requested and the layout provides them. If
        // any layout qualifies, every layout item is drawn expanded and the label text changes.
        if (layout.Expandable && mExpandLayout && layout.Viewports != null) {
          expandedByDefault = true;
          mLayoutNameLabel.Text = StringTable.LayoutViewportLabelText;
          break;
        }
      }

      for (int i = 0; i < mLayouts.Count; i++) {
        ILayoutInfo layout = mLayouts[i];
        LayoutPaletteTreeItem layoutItem = new LayoutPaletteTreeItem();
        if (expandedByDefault) {
          layoutItem.ExpandTree = true;
        }
        // Unnamed layouts show their 1-based position, for example "[2] (...)" for the second one.
        if (string.IsNullOrEmpty(layout.Name)) {
          // The unnamed label uses a 1-based position, so the first unnamed layout reads "[1] ("
          // plus the null text and ")".
          layoutItem.Text = "[" + (i + 1) + "] (" + StringTable.NullStr + ")";
        } else {
          layoutItem.Text = layout.Name;
        }    
        layoutItem.Tag = layout;
        if (layout.Expandable && mExpandLayout && layout.Viewports != null) {
          for (int j = 0; j < layout.Viewports.Count; j++) {
            IViewportInfo viewport = layout.Viewports[j];
            LayoutPaletteTreeItem viewportItem = new LayoutPaletteTreeItem();
            viewportItem.ExpandTree = true;
            if (string.IsNullOrEmpty(viewport.Name)) {
              viewportItem.Text = "[" + (j + 1) + "] (" + StringTable.NullStr + ")";
            } else {
              viewportItem.Text = viewport.Name;
            }
            viewportItem.Tag = viewport;
            layoutItem.Children.Add(viewportItem);
          }
        }
        mLayoutsPaletteTree.RootItem.Children.Add(layoutItem);
      }
    }

    /// <summary>
    /// Adds None, then the files in the default directory, then Browse, then an entry for each
    /// layout's style sheet. The inserts made by SelectPlotStyle go before Browse, so Browse stays
    /// last.
    /// </summary>
    private void FillPlotStyleTable() {
      // None is always index 0 and maps to a null path. Browse is appended last, after the
      // directory files.
      mPlotStyleComboBox.Items.Add(this.mNoneSelectionItem);
      mCTBIndexDic.Add(0, null);
      // With no usable directory the combo holds None and Browse, plus whatever the layouts' style
      // sheets add.
      if (GetDefaultCTBDirectory() == null) {
        mPlotStyleComboBox.SelectedIndex = 0;
      } else {
        // The file list runs before Browse is added, so IndexOf in AddPlotStyleFiles gives each
        // file its final index.
        AddPlotStyleFiles(GetDefaultCTBDirectory(), mDoc.PlotStyleType);
      }
      mPlotStyleComboBox.Items.Add(this.mBrowseSeletctionItem);

      // Every layout's style sheet is pre-listed, including missing ones, so switching layouts
      // finds its entry. The selection made here is replaced in InitializeControls.
      foreach (ILayoutInfo layout in mLayouts) {
        SelectPlotStyle(layout.StyleSheet);
      }
    }

    /// <summary>
    /// SelectPlotStyle runs here while the combo is still enabled. The first layout's sheet is
    /// therefore selected before mCanPlotStyle may disable the combo and freeze that choice for
    /// later selections.
    /// </summary>
    private void InitializeControls() {
      // Assumes the document has at least one layout.
      mLayoutsPaletteTree.SelectedItem = (LayoutPaletteTreeItem)mLayoutsPaletteTree.RootItem.Children[0];
      AutoSelectUnit();
      SelectPlotStyle(mSelectedLayout.StyleSheet);

      if (!mCanPlotStyle) mPlotStyleComboBox.Enabled = false;  
      if (!mUseBlockSubstitutionMap) {
        this.mBlockMapChooser.Visible = false;
      }

      // With mapping options off, the option groups cannot be expanded, and the map file
      // properties return null.
      this.mRightArrowbutton.Enabled = this.mNeedMappingOptions;
      this.ActiveControl = mLayoutsPaletteTree;
    }

    /// <summary>
    /// A stored directory takes precedence over the registry. If the stored folder no longer
    /// exists, this returns null and does not fall back to the registry.
    /// </summary>
    private string GetDefaultCTBDirectory() {
      string dir = null;

      if (Core.DefaultsManager.HasDefault(kCTBDefaultDirectory, typeof(string))) {
        dir = (string) Core.DefaultsManager.GetDefault(kCTBDefaultDirectory, typeof(string));
      } else {
        dir = GetPlotStyleSheetDir();
      }

      if (dir != null && Directory.Exists(dir))
        return dir;
      return null;
    }

    /// <summary>
    /// Reads a fixed application key under HKEY_CURRENT_USER. Among its subkeys it takes the "R"
    /// name with the largest number, for example "R2.5" over "R1", and searches that subkey for the
    /// directory value. Any exception in the scan returns null.
    /// </summary>
    private string GetPlotStyleSheetDir() {
      string path = null;
      try {
        RegistryKey userKey = Registry.CurrentUser;
        RegistryKey acResults = userKey.OpenSubKey(@"Software\Autodesk\AutoCAD");

        if (acResults != null) {
          float designVersion = 0;
          string recentVersion = null;
          foreach (string subKeyName in acResults.GetSubKeyNames()) {
            // Picks the subkey "R<number>" with the highest number. A non-numeric suffix makes
            // float.Parse throw, and the catch then returns null for the whole lookup.
            if (subKeyName.Substring(0, 1) == "R" &&
                    float.Parse(subKeyName.Substring(1).Trim()) > designVersion) {
              designVersion = float.Parse(subKeyName.Substring(1).Trim());
              recentVersion = subKeyName;
            }
          }

          RegistryKey acadProd = acResults.OpenSubKey(recentVersion);
          if (acadProd != null) {
            path = FindPlotStyleSheet(acadProd);
          }
        }
      } catch (Exception) {
        return null;
      }

      return path;
    }

    /// <summary>
    /// Depth-first search of the subkeys. The first PrinterStyleSheetDir value found wins.
    /// </summary>
    private string FindPlotStyleSheet(RegistryKey registryKey) {
      string path = null;
      try {
        // The value is cast to string. A value of another type throws, and the catch returns null
        // for this branch.
        path = (string)registryKey.GetValue("PrinterStyleSheetDir", null);
        if (path == null) {
          foreach (string subKeyName in registryKey.GetSubKeyNames()) {
            RegistryKey subKey = registryKey.OpenSubKey(subKeyName);
            if (subKey != null) {
              path = (string)subKey.GetValue("PrinterStyleSheetDir", null);
              if (path == null) {
                path = FindPlotStyleSheet(subKey);
              } else {
                return path;
              }
            }
            if (path != null)
              return path;
          }
        }
      } catch (Exception) {
        return null;
      }
      return path;
    }

    /// <summary>
    /// Each matching file is appended, so its index comes from IndexOf. Browse is not yet in the
    /// combo at this point. With None at 0, three matching files land at 1, 2 and 3, and both
    /// dictionaries record those indices.
    /// </summary>
    private void AddPlotStyleFiles(string path, PlotStyleType plotStyleType) {
      string extension = null;
      // Other plot style types add no files.
      switch (plotStyleType) {
        // Path.GetExtension includes the dot, so the constants include it too.
        case PlotStyleType.ColorDependent:
          extension = ".ctb";
          break;
        case PlotStyleType.Named:
          extension = ".stb";
          break;
        default:
          return;
      }

      try {
        string[] files = Directory.GetFiles(path);
        foreach (string filename in files) {
          if (Path.GetExtension(filename).ToLower() == extension) {
            string tempName = Path.GetFileName(filename);
            CommonComboBoxItem ctbItem = new CommonComboBoxItem(tempName);
            mPlotStyleComboBox.Items.Add(ctbItem);
            // Add throws on a repeated path. The catch then stops listing the remaining files.
            mCTBFileDic.Add(filename, mPlotStyleComboBox.Items.IndexOf(ctbItem));
            mCTBIndexDic.Add(mPlotStyleComboBox.Items.IndexOf(ctbItem), filename);
          }
        }
      } catch (Exception) {
        return;
      }
    }


    /// <summary>
    /// Names of styles that FillDefaultStrokes moves to the front of the stroke combo.
    /// </summary>
    private List<string> StylesInImpressionToolbar {
      get {
        // The list is built once and shared by all dialog instances.
        if (OpenImportDialog.msStylesInImpressionToolbar == null) {
          OpenImportDialog.msStylesInImpressionToolbar = new List<string>();
          OpenImportDialog.msStylesInImpressionToolbar.Add("Wiggle pen stroke");
          OpenImportDialog.msStylesInImpressionToolbar.Add("Heavy wiggle pen stroke");
          OpenImportDialog.msStylesInImpressionToolbar.Add("Soft pencil stroke");
          OpenImportDialog.msStylesInImpressionToolbar.Add("Hard pencil stroke");
          OpenImportDialog.msStylesInImpressionToolbar.Add("Brown pencil stroke");
          OpenImportDialog.msStylesInImpressionToolbar.Add("Wiggle pencil stroke");
          OpenImportDialog.msStylesInImpressionToolbar.Add("Heavy wiggle pencil stroke");
        }
        return OpenImportDialog.msStylesInImpressionToolbar;
      }
    }

    /// <summary>
    /// For example, if the document's stroke styles are A, "Soft pencil stroke" and "Wiggle pen
    /// stroke", the reordering gives "Soft pencil stroke", "Wiggle pen stroke", A. The combo then
    /// reads None followed by those three.
    /// </summary>
    private void FillDefaultStrokes() {
      mDefaultStrokeComboBox.Items.Add(msNoneSelection);
      IAppearanceStyleCollection styles = StyleManager.MakeCollection(Core.Scene.Document, AppearanceStyleCollectionIDs.StrokeStyle);
      List<IAppearanceStyle> styleList = new List<IAppearanceStyle>();
      foreach (IAppearanceStyle style in styles) {
        styleList.Add(style);
      }
      // Each toolbar style found is moved to the front in list order. The last name ends up first,
      // so the final order is the reverse of the toolbar list.
      List<string>.Enumerator enumerator = this.StylesInImpressionToolbar.GetEnumerator();
      try {
        while (enumerator.MoveNext()) {
          string styleName = enumerator.Current;
          int styleIndex = styleList.FindIndex(node => node.Name == styleName);
          if(styleIndex > -1){
            IAppearanceStyle style = styleList[styleIndex];
            styleList.RemoveAt(styleIndex);
            styleList.Insert(0, style);
          }
        }
      }
      finally {
        enumerator.Dispose();
      }

      foreach (IAppearanceStyle style in styleList) {
        mDefaultStrokeComboBox.Items.Add(style.Name);
        // Add throws if two styles share a name.
        mDefaultStrokeDic.Add(style.Name, style);
      }
      // A stored empty name means the user chose None last time. The hard-coded stroke applies
      // only when no default has been stored. If that name is absent, the first real style at
      // index 1 is used.
      string name = string.Empty;
      if (Core.DefaultsManager.HasDefault("DefaultStrokeName", typeof(string))) {
        name = (string) Core.DefaultsManager.GetDefault("DefaultStrokeName", typeof(string));
        if (string.IsNullOrEmpty(name)) {
          name = msNoneSelection;
        }
      }
      if (string.IsNullOrEmpty(name)) {
        name = "Black line stroke";
      }
      if (mDefaultStrokeDic.ContainsKey(name) || name == msNoneSelection) {
        // Setting SelectedIndex raises SelectedIndexChanged, which sets mDefaultStroke, so
        // DefaultStroke is already filled when the dialog first shows.
        mDefaultStrokeComboBox.SelectedIndex = mDefaultStrokeComboBox.Items.IndexOf(name);
      } else if(mDefaultStrokeComboBox.Items.Count > 1) {
        mDefaultStrokeComboBox.SelectedIndex = 1;
      } else {
        mDefaultStrokeComboBox.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// stringId keeps the style map and block map directories apart under the same defaults key.
    /// </summary>
    private string GetMapDefaultDirectory(string stringId) {
      if (Core.DefaultsManager.HasDefault(kMapDefaultDirectory, typeof(string), stringId)) {
        string dir = (string)Core.DefaultsManager.GetDefault(kMapDefaultDirectory, typeof(string), stringId);
        if (Directory.Exists(dir))
          return dir;
      }
      // Falls back to the user's documents folder when no stored directory still exists.
      return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }

    /// <summary>
    /// Subscribed only when block substitution is in use.
    /// </summary>
    private void BlockMapChooserOnDefaultDirectoryChanged(object sender, EventArgs e) {
      Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "BlockSubMapFile", mBlockMapChooser.DefaultDirectory);
    }

    private void StyleMapChooserOnDefaultDirectoryChanged(object sender, EventArgs e) {
      Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "StyleMapFile", mStyleMapChooser.DefaultDirectory);
    }

    /// <summary>
    /// Called both from the selection handler and from InitializeControls. When the layout's
    /// converter type is not in the combo, for example one of the excluded types, the current
    /// selection is left as it was.
    /// </summary>
    private void AutoSelectUnit() {
      // Runs before FillUnits when called early, so an empty combo is skipped.
      if (mUnitComboBox == null || mUnitComboBox.Items.Count < 1) return;

      AUnitsConverter converter = mSelectedLayout.LengthUnitConverter;
      if (converter == null) {
        mUnitComboBox.SelectedIndex = 0;
        return; ;
      }

      // Matches by runtime type name, so the document's converter instance need not be one of the
      // listed instances.
      for (int i = 0; i < mUnitComboBox.Items.Count; i++) {
        AUnitsConverter tempConverter = (mUnitComboBox.Items[i] as CommonTextItem).Tag as AUnitsConverter;
        string converterType = tempConverter.GetType().ToString();
        string curTempConverterType = converter.GetType().ToString();
        if (converterType == curTempConverterType) {
          mUnitComboBox.SelectedIndex = i;
          return;
        }
      }
    }

    /// <summary>
    /// Setting SelectedIndex here raises UnitComboBoxSelectedIndexChanged. That handler does
    /// nothing yet because SelectedLayout is still null during construction.
    /// </summary>
    private void FillUnits() {
      ArrayList converters = Core.UnitsManager.GetConverters(Units.Lineal);
      foreach (AUnitsConverter converter in converters) {
        // Picas and points are excluded from the drawing unit choices. Inches is preselected when
        // present.
        if (converter == Core.UnitsManager.PicasConverter || converter == Core.UnitsManager.PointsConverter) {
          continue;
        }
        mUnitComboBox.Items.Add(new CommonTextItem(converter.Name, converter));
        if (converter == Core.UnitsManager.InchesConverter) {
          mUnitComboBox.SelectedIndex =  mUnitComboBox.Items.Count - 1;
        }
      }
    }

    /// <summary>
    /// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so mSelectedIndex
    /// keeps its initial 0 and the trash button keeps its designer visibility.
    /// </summary>
    private void FillCanvasSize() {
      mOrientation = Orientation.Landscape;
      float temp;
      // Canvas.CanvasList is static. It is seeded once, so custom sizes and orientation swaps
      // carry over between dialogs.
      if (Canvas.CanvasList.Count == 0) {
        foreach (CanvasSize cs in CanvasDefaults.AvailableCanvasSizes) {
          // Converts metres to inches. For example, 0.2794 / 0.0254 = 11.
          float w = cs.Width / kInchtoMeter;
          float h = cs.Height / kInchtoMeter;
          // Swaps so landscape has width >= height and portrait has width <= height.
          if (mOrientation == Orientation.Landscape && w < h || mOrientation == Orientation.Portrait && w > h) {
            temp = w;
            w = h;
            h = temp;
          }
          CanvasInfo ci = new CanvasInfo(cs.Name, w, h, PageSizeUnits.Inches);
          Canvas.CanvasList.Add(ci);
        }
       
      }
      UpdateCanvasSize();
      mCanvasSizeComboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Runs on every tree selection. When the options are expanded, it also resizes the import
    /// group and moves the buttons so they stay below the map panel.
    /// </summary>
    private void CheckSelection() {
      // The canvas group is shown only when the layout has no page size, allows setting one, and
      // the caller permits it.
      if (mSelectedLayout.PageSize.IsEmpty&&mSelectedLayout.SetPageSize&&mCanSetPageSize){
          mGroupBoxFlowLayoutPanel.Controls.Add(this.mCanvasSizeGroupBox);
          if (!this.mIsRightArrow) {
            Point groupBoxLocation = this.mMapFlowLayoutPanel.Location;
            // When options are expanded, the import group is stretched so its bottom lines up with
            // the canvas group. The buttons are then moved below the map panel.
            int imHeight = groupBoxLocation.Y + this.mCanvasSizeGroupBox.Height - mImportOptionsGroupBox.Location.Y - mImportOptionsGroupBox.Padding.Top - mImportOptionsGroupBox.Padding.Bottom;
            if (imHeight > mImportOptionsGroupBox.Height) {
              mImportOptionsGroupBox.Height = imHeight;
            }
            this.mButtonFlowLayoutPanel.Location = new Point(this.mButtonFlowLayoutPanel.Location.X, this.mMapFlowLayoutPanel.Location.Y + this.mMapFlowLayoutPanel.Height);
          }
      } else {
        this.mGroupBoxFlowLayoutPanel.Controls.Remove(this.mCanvasSizeGroupBox);
        if (!this.mIsRightArrow) {
          Point groupBoxLocation = this.mUnitGroupBox.Location;
          int imHeight = groupBoxLocation.Y + this.mUnitGroupBox.Height - mImportOptionsGroupBox.Location.Y - mImportOptionsGroupBox.Padding.Top - mImportOptionsGroupBox.Padding.Bottom;
          if (imHeight > mImportOptionsGroupBox.Height) {
            mImportOptionsGroupBox.Height = imHeight;
          }
          this.mButtonFlowLayoutPanel.Location = new Point(this.mButtonFlowLayoutPanel.Location.X, this.mMapFlowLayoutPanel.Location.Y + this.mMapFlowLayoutPanel.Height);
        }
      }
    }

    /// <summary>
    /// The unit comes from PageSizeUnit, which reads the selected layout and not the argument.
    /// Every caller passes the selected layout, so the two agree. Sizes are rounded to two places,
    /// so 8.4999 shows as 8.5.
    /// </summary>
    private void DisplayPagesize(ILayoutInfo layout) {
      if (layout == null) return;

      string AbbreviativeUnit = string.Empty;
      switch (PageSizeUnit) {
        case PageSizeUnits.Inches:
          AbbreviativeUnit = Core.UnitsManager.InchesConverter.AbbreviativeName;
          break;
        case PageSizeUnits.Millimeters:
          AbbreviativeUnit = Core.UnitsManager.MillimetersConverter.AbbreviativeName;
          break;
        case PageSizeUnits.Meter:
          AbbreviativeUnit = Core.UnitsManager.MetersConverter.AbbreviativeName;
          break;
        case PageSizeUnits.Pixels:
          AbbreviativeUnit = StringTable.PixelUnitAbbrName;
          break;
        default:
          break;
      }

      SizeF size = layout.PageSize;
      // Without a layout page size, the chosen canvas size is shown with a scale-to-fit note
      // instead of the drawing unit.
      if (size.IsEmpty) {
        mNameLabel.Text = layout.Name;
        mPageSizeLabel.Text = Math.Round(LayoutSize.Width, kDecimalPlaces).ToString() + " " + AbbreviativeUnit + " x " + Math.Round(LayoutSize.Height, kDecimalPlaces).ToString() + " " + AbbreviativeUnit + "\n" + StringTable.UnitsString + StringTable.ScaleToFitString;
      } else {
        mNameLabel.Text = layout.Name;
        mPageSizeLabel.Text = Math.Round(layout.PageSize.Width, kDecimalPlaces).ToString() + AbbreviativeUnit + " x " + Math.Round(layout.PageSize.Height, kDecimalPlaces).ToString() + AbbreviativeUnit + "\n" + StringTable.UnitsString + DrawingUnit.Name;
      }
    }

    /// <summary>
    /// Each row reads "Name (W x H unit)". Rows follow CanvasList order, so combo index i and
    /// CanvasList[i] are the same entry, and the delete and reuse code relies on this.
    /// </summary>
    private void UpdateCanvasSize() {
      mCanvasSizeComboBox.Items.Clear();
      float temp;
      foreach (CanvasInfo cs in Canvas.CanvasList) {
        // The swap edits the shared CanvasInfo in place, so the orientation persists in
        // Canvas.CanvasList.
        if (mOrientation == Orientation.Landscape && cs.CanvasWidth < cs.CanvasHeight || mOrientation == Orientation.Portrait && cs.CanvasWidth > cs.CanvasHeight) {
          temp = cs.CanvasWidth;
          cs.CanvasWidth = cs.CanvasHeight;
          cs.CanvasHeight = temp;
        }
        mCanvasSizeComboBox.Items.Add(cs.CanvasName + " (" + Math.Round(cs.CanvasWidth, kDecimalPlaces).ToString() + " x " +
                                      Math.Round(cs.CanvasHeight, kDecimalPlaces).ToString() + " " + cs.CanvasUnitName + ")");
      }
      // Custom is always the last item. Other code relies on Items.Count - 1 being this entry.
      mCanvasSizeComboBox.Items.Add(msCustomSelection);
    }

    /// <summary>
    /// When the layout has no page size, reading LayoutSize here moves the combo off Custom to
    /// index 0. If the custom dialog is cancelled, the first size stays selected.
    /// </summary>
    private void SetCustomCanvas() {
      CustomCanvasSize cs = new CustomCanvasSize(mOrientation, LayoutSize, PageSizeUnit);
      if (cs.ShowDialog() == DialogResult.OK) {
        // Because combo and list indices match, index i can be selected directly.
        for (int i = 0; i < Canvas.CanvasList.Count; i++) {
          // A size matching an existing entry to two decimals, in the same unit, reuses that entry
          // instead of adding a duplicate.
          if (Math.Round(cs.CanvasWidth, kDecimalPlaces) == Math.Round(Canvas.CanvasList[i].CanvasWidth, kDecimalPlaces) &&
              Math.Round(cs.CanvasHeight, kDecimalPlaces) == Math.Round(Canvas.CanvasList[i].CanvasHeight, kDecimalPlaces) && cs.CanvasUnit == Canvas.CanvasList[i].CanvasUnit) {
            mCanvasSizeComboBox.SelectedIndex = i;
            DisplayPagesize(this.SelectedLayout);
            return;
          }
        }
        // Finds the smallest unused number in the sorted NameCount. For example, [1,2,4] gives 3,
        // [2,3] gives 1, and [1,2] gives 3.
        int nameCount = 1;
        for (int i = 0; i < Canvas.NameCount.Count; i++) {
          if (nameCount == Canvas.NameCount[i]) {
            nameCount++;
          } else {
              if ((i-1) < 0) {
                nameCount = 1;
                break;
              }
              else {
                nameCount = Canvas.NameCount[i-1] + 1;
                break;
              }
          }
        }
        // Covers the case where the loop ran to the end and landed on the last used number.
        if (Canvas.NameCount.Count != 0 && nameCount == Canvas.NameCount[Canvas.NameCount.Count - 1]) nameCount++;
        // The list is kept sorted, because the gap search above walks it in order.
        Canvas.NameCount.Add(nameCount);
        Canvas.NameCount.Sort();
        string name = StringTable.CustomCanvasName + nameCount.ToString();
        CanvasInfo csc = new CanvasInfo(name, cs.CanvasWidth, cs.CanvasHeight, cs.CanvasUnit);
        Canvas.CanvasList.Add(csc);
        mCanvasSizeComboBox.Items.Insert(mCanvasSizeComboBox.Items.Count - 1, name + " (" + Math.Round(cs.CanvasWidth, kDecimalPlaces).ToString() + " x " +
                                         Math.Round(cs.CanvasHeight, kDecimalPlaces).ToString() + " " + cs.CanvasUnit + ")");
        // Count - 2 is the entry just inserted ahead of Custom.
        mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mCanvasSizeComboBox.Items.Count - 2];
        DisplayPagesize(this.SelectedLayout);
        mtrashButton.Visible = true;
      }
    }

    /// <summary>
    /// The rectangle sits 2 px outside the tree on every side.
    /// </summary>
    private void ChooseLayoutDialogPaint(object sender, PaintEventArgs e) {
      Point formPic = this.mLayoutsPaletteTree.Location;
      Rectangle borderRect = new Rectangle((formPic.X) - 2, this.mLayoutsPaletteTree.Location.Y - 2, this.mLayoutsPaletteTree.Size.Width + 3, this.mLayoutsPaletteTree.Size.Height + 3);
      // Draws the border here because the tree's own border is turned off.
      e.Graphics.DrawRectangle(new Pen(Color.FromArgb(127, 157, 185)), borderRect);
    }

    /// <summary>
    /// Both branches sync the HLR check box and the canvas group before the common steps. The
    /// viewport branch leaves the preview showing the parent layout.
    /// </summary>
    private void LayoutsPaletteTreeSelectedItemChanged(object sender, EventArgs e) {
      LayoutPaletteTreeItem selectedItem = mLayoutsPaletteTree.SelectedItem;
      if (selectedItem == null) return;
      if (selectedItem.Parent == mLayoutsPaletteTree.RootItem) {
        // Reselecting the current item does nothing, so the preview and controls are not reset.
        if (mSelectedLayout == (ILayoutInfo)selectedItem.Tag) return;
        mSelectedLayout = selectedItem.Tag as ILayoutInfo;
        mSelectedViewport = null;
        this.mHLRCheckBox.Checked = mSelectedLayout.UseHLR;
        CheckSelection();
        this.mLVPanel.Visible = false;
        this.mPreviewPanel.Visible = true;
        if (this.mLayoutPreviewBox != null) {
          this.mLayoutPreviewBox.SetPreview(selectedItem.Tag as IPreviewable);
        }
      } else {
        if (mSelectedViewport == (IViewportInfo)selectedItem.Tag) return;
        mSelectedViewport = selectedItem.Tag as IViewportInfo;
        // A viewport's layout is its parent item. The preview is not changed for viewports.
        mSelectedLayout = selectedItem.Parent.Tag as ILayoutInfo;
        this.mHLRCheckBox.Checked = mSelectedViewport.UseHLR;
        CheckSelection();
      }
      AutoSelectUnit();
      DisplayPagesize(mSelectedLayout);
      // The plot style is resynced only while the combo is enabled, so a disabled combo keeps its
      // value.
      if (mPlotStyleComboBox.Enabled)
        SelectPlotStyle(mSelectedLayout.StyleSheet);
    }

    /// <summary>
    /// Accepts through the OK button, so a double-click applies the same defaults and result as
    /// pressing OK. It does so only when the pointer is over an item.
    /// </summary>
    private void LayoutsPaletteTreeMouseDoubleClick(object sender, MouseEventArgs e) {
     LayoutPaletteTreeItem form = this.mLayoutsPaletteTree.RootItem.FindItem(e, mLayoutsPaletteTree.ScrollOffset) as LayoutPaletteTreeItem;
      if (form != null) {
        mOKButton.PerformClick();
      }
    }

    /// <summary>
    /// The tip is shown for 5000 ms. It is hidden as soon as the pointer is over an item whose full
    /// name fits.
    /// </summary>
    private void LayoutsPaletteTreeMouseMove(object sender, MouseEventArgs e) {
     LayoutPaletteTreeItem form = this.mLayoutsPaletteTree.RootItem.FindItem(e, mLayoutsPaletteTree.ScrollOffset) as LayoutPaletteTreeItem;
      if (form != null) {
        String tipMsg = ((IPreviewable)form.Tag).Name;
        mTipLabel.Text = tipMsg;
        // The tooltip appears only when the full name is wider than the text drawn in the item.
        if (mTipLabel.Width > form.TextWidth) {
          if (mTip == null) {
            mTip = new ToolTip();
            V12ToolTip.InitializeToolTipStyle(mToolTip);
          }
          mTip.Active = true;
          int left;
          if (!form.ExpandTree) {
            left = kTipLeftMargin;
          } else {
            // Expanded items are indented by level, for example 18 + 4 + 1 * 12 = 34 px at level
            // 1.
            left = kTipMargin + kTipLeftMargin + form.ItemLevel * kLevelOffset;
          }
          int top;
          // The pointer is compared in unscrolled item coordinates, and the tip is placed just
          // below the item.
          if (form.Rect.Contains(new Point(e.X, e.Y - this.mLayoutsPaletteTree.ScrollOffset))) {
            top = form.Rect.Location.Y + this.mLayoutsPaletteTree.ScrollOffset + form.Height;
            mTip.Show(tipMsg, this.mLayoutsPaletteTree, new Point(left, top), 5000);
          }
        } else {
          if (mTip != null) {
            mTip.Hide(this);
            mTip.Active = false;
          }
        }
      }
    }

    /// <summary>
    /// Hides the name tip when the pointer leaves the tree.
    /// </summary>
    private void LayoutsPaletteTreeMouseLeave(object sender, EventArgs e) {
        if (mTip != null) {
          mTip.Hide(this);
          mTip.Active = false;
        }
    }

    /// <summary>
    /// For example, with five built-in sizes, indices 0 to 4 hide the trash button and later custom
    /// rows show it. The Custom row hides it again before opening the custom dialog.
    /// </summary>
    private void CanvasSizeComboBoxSelectionChangeCommitted(object sender, EventArgs e) {
      // Indices below the built-in count are built-in sizes and cannot be deleted.
      if (mCanvasSizeComboBox.SelectedIndex < CanvasDefaults.AvailableCanvasSizes.Count) {
        mtrashButton.Visible = false;
      }
      else {
        mtrashButton.Visible = true;
      }
      if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1) {
        this.mtrashButton.Visible = false;
        SetCustomCanvas();
      } else {
        DisplayPagesize(this.SelectedLayout);
      }
      // Remembered so an orientation toggle can reselect the same size after the list is rebuilt.
      mSelectedIndex = mCanvasSizeComboBox.SelectedIndex;
    }

    /// <summary>
    /// Fires during FillUnits and AutoSelectUnit as well. The null check skips the label update
    /// before any layout is selected.
    /// </summary>
    private void UnitComboBoxSelectedIndexChanged(object sender, EventArgs e) {
      if (SelectedLayout != null) {
        DisplayPagesize(SelectedLayout);
      }
    }

    /// <summary>
    /// The border highlight is applied even when the orientation is unchanged. When it does change,
    /// the shared entries are swapped in place and the last committed row is selected again.
    /// </summary>
    private void PortraitButtonClick(object sender, EventArgs e) {
      this.mPortraitButton.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
      this.mLandscapeButton.FlatAppearance.BorderColor = this.BackColor;
      if (mOrientation == Orientation.Portrait) return;
      mOrientation = Orientation.Portrait;
      UpdateCanvasSize();
      // If Custom was the last choice, fall back to the first size, since Custom is not a real
      // size.
      if (mSelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
        mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
      else
        mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mSelectedIndex];
      DisplayPagesize(mSelectedLayout);
    }

    /// <summary>
    /// Mirrors PortraitButtonClick with the roles reversed.
    /// </summary>
    private void LandscapeButtonClick(object sender, EventArgs e) {
      this.mLandscapeButton.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
      this.mPortraitButton.FlatAppearance.BorderColor = this.BackColor;
      if (mOrientation == Orientation.Landscape) return;
      mOrientation = Orientation.Landscape;    
      UpdateCanvasSize();
      if (mSelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
        mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
      else
        mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mSelectedIndex];
      DisplayPagesize(mSelectedLayout);
    }

    /// <summary>
    /// The built-in check comes first, so only custom rows reach the confirmation box.
    /// </summary>
    private void TrashButtonClick(object sender, EventArgs e) {
      // Built-in sizes and the Custom entry, whose index equals CanvasList.Count, cannot be
      // deleted.
      if (mCanvasSizeComboBox.SelectedIndex < CanvasDefaults.AvailableCanvasSizes.Count || mCanvasSizeComboBox.SelectedIndex == Canvas.CanvasList.Count) return;
      if (V12MessageBox.Show(StringTable.DeleteCanvasSizeWarning, StringTable.WarningMessageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
        // The combo index matches the CanvasList index, so the list entry and the row removed
        // below are the same size.
        Canvas.CanvasList.Remove(Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex]);
        int index = (int.Parse(mCanvasSizeComboBox.SelectedItem.ToString().Substring(7, 1)));
        Canvas.NameCount.Remove(index);
        mCanvasSizeComboBox.Items.Remove(mCanvasSizeComboBox.SelectedItem);
        // Falls back to the first size and hides the trash button, because index 0 is a built-in
        // size.
        mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
        this.mtrashButton.Visible = false;
      }
    }


    /// <summary>
    /// A null selection closes the dialog as Cancel, and nothing is stored.
    /// </summary>
    private void OKButtonClick(object sender, EventArgs e) {
      if (SelectedLayout != null) {
        // Reading LayoutSize can move the canvas selection off Custom before the unit is stored.
        SizeF layoutSize = this.LayoutSize;
        // When the layout has its own page size, the unit stored is the layout's unit rather than
        // the canvas unit.
        Core.DefaultsManager.SetDefault("CanvasUnit", typeof(PageSizeUnits), PageSizeUnit);
        string strokeName = string.Empty;
        if (DefaultStroke != null) {
          strokeName = DefaultStroke.Name;
        }
        // An empty name is stored for None, and FillDefaultStrokes maps it back to None.
        Core.DefaultsManager.SetDefault("DefaultStrokeName", typeof(string), strokeName);
        this.DialogResult = DialogResult.OK;
      } else {
        this.DialogResult = DialogResult.Cancel;
      }
    }

    /// <summary>
    /// Choosing Browse opens a file dialog filtered by the document's plot style type. A new file
    /// is inserted before Browse and added to both dictionaries. For other plot style types the
    /// handler returns at once, leaving Browse selected and mPlotStyleFileName unchanged.
    /// </summary>
    private void PlotStyleComboBoxSelectionChangeCommitted(object sender, EventArgs e) {
      if (mPlotStyleComboBox.SelectedIndex == mPlotStyleComboBox.Items.IndexOf(this.mBrowseSeletctionItem)) {
        UILib.FileDialog.OpenFileDialog fileBrowser = new UILib.FileDialog.OpenFileDialog();
        fileBrowser.RestoreDirectory = true;
        if (GetDefaultCTBDirectory() != null) {
          fileBrowser.InitialDirectory = GetDefaultCTBDirectory();
        }

        string filter = null;
        switch (mDoc.PlotStyleType) {
          case PlotStyleType.ColorDependent:
            filter = StringTable.CTBFileFilter + " (*.ctb)|*.ctb";
            break;
          case PlotStyleType.Named:
            filter = StringTable.STBFileFilter + " (*.stb)|*.stb";
            break;
          default:
            return;
        }
        fileBrowser.Filter = filter;

        if (fileBrowser.ShowDialog() == DialogResult.OK) {
          string filename = fileBrowser.FileName;
          string dir = Path.GetDirectoryName(filename);
          // The browsed folder becomes the default plot style directory for later dialogs.
          Core.DefaultsManager.SetDefault(kCTBDefaultDirectory, typeof(string), dir);
          if (!mCTBFileDic.ContainsKey(filename)) {
            string tempName = Path.GetFileName(filename);
            CommonComboBoxItem ctbItem = new CommonComboBoxItem(tempName);
            mPlotStyleComboBox.Items.Insert(mPlotStyleComboBox.Items.Count - 1, ctbItem);
            mCTBFileDic.Add(filename, mCTBIndexDic.Count);
            mCTBIndexDic.Add(mCTBIndexDic.Count, filename);
          }
          // This selects the browsed file whether it was just added or already listed.
          mPlotStyleComboBox.SelectedIndex = mCTBFileDic[filename];
        } else {
          // Cancelling Browse restores the previous table, or None if there was none.
          if (mPlotStyleFileName != null) {
            mPlotStyleComboBox.SelectedIndex = mCTBFileDic[mPlotStyleFileName];
          } else {
            mPlotStyleComboBox.SelectedIndex = 0;
          }
        }
      }
      // Works for every item except Browse. None and missing entries map to null.
      mPlotStyleFileName = mCTBIndexDic[mPlotStyleComboBox.SelectedIndex];
    }

    /// <summary>
    /// Every other index is a style name from FillDefaultStrokes, and it is resolved through
    /// mDefaultStrokeDic.
    /// </summary>
    private void DefaultStrokeComboBoxSelectedIndexChanged(object sender, EventArgs e) {
      // Index 0 is None.
      if (mDefaultStrokeComboBox.SelectedIndex == 0) {
        mDefaultStroke = null;
        return;
      }
      mDefaultStroke = mDefaultStrokeDic[mDefaultStrokeComboBox.SelectedItem.ToString()];
    }

    /// <summary>
    /// Expanding adds the map, HLR and import groups, stretches the import group, moves the buttons
    /// onto the form and swaps the arrow image and tooltip. Collapsing undoes the moves, so the
    /// button panel returns to its flow panel.
    /// </summary>
    private void RightArrowbuttonClick(object sender, EventArgs e) {
      if (this.mIsRightArrow && this.mNeedMappingOptions) {
        this.mMapFlowLayoutPanel.Controls.Add(this.mMapGroupBox);
        this.mMapFlowLayoutPanel.Controls.Add(this.mHLROptionsGroupBox);
        this.mMapFlowLayoutPanel.Controls.Add(this.mImportOptionsGroupBox);
        if (mSelectedLayout.PageSize.IsEmpty && mSelectedLayout.SetPageSize && mCanSetPageSize) {
          Point groupBoxLocation = this.mMapFlowLayoutPanel.Location;
          // The import group is stretched to reach the bottom of the canvas group, or of the unit
          // group when no canvas group is shown.
          int imHeight = groupBoxLocation.Y + this.mCanvasSizeGroupBox.Location.Y + this.mCanvasSizeGroupBox.Height - mImportOptionsGroupBox.Location.Y - mImportOptionsGroupBox.Padding.Top - mImportOptionsGroupBox.Padding.Bottom;
          if (imHeight > mImportOptionsGroupBox.Height) {
            mImportOptionsGroupBox.Height = imHeight;
          }
        } else {
          Point groupBoxLocation = this.mUnitGroupBox.Location;
          int imHeight = groupBoxLocation.Y + this.mUnitGroupBox.Height - mImportOptionsGroupBox.Location.Y - mImportOptionsGroupBox.Padding.Top - mImportOptionsGroupBox.Padding.Bottom;
          if (imHeight > mImportOptionsGroupBox.Height) {
            mImportOptionsGroupBox.Height = imHeight;
          }
        }

        // While expanded, the buttons leave the flow panel and sit on the form below the map
        // panel, right-aligned with a 12 px margin.
        this.Controls.Add(this.mButtonFlowLayoutPanel);
        this.mFlowLayoutPanel.Controls.Remove(this.mButtonFlowLayoutPanel);
        // The buttons sit right-aligned, kLevelOffset (12 px) from the client edge, directly below
        // the map panel.
        this.mButtonFlowLayoutPanel.Location = new Point(this.ClientSize.Width - this.mButtonFlowLayoutPanel.Width - kLevelOffset, this.mMapFlowLayoutPanel.Location.Y + this.mMapFlowLayoutPanel.Height);

        this.mRightArrowbutton.Image = msCollapse;
        this.mArrowToolTip.SetToolTip(this.mRightArrowbutton, StringTable.CollapseOptionsButtonTip);
        this.mIsRightArrow = false;
      } else {
        this.mMapFlowLayoutPanel.Controls.Remove(this.mMapGroupBox);
        this.mMapFlowLayoutPanel.Controls.Remove(this.mHLROptionsGroupBox);
        this.mMapFlowLayoutPanel.Controls.Remove(this.mImportOptionsGroupBox);
        this.mFlowLayoutPanel.Controls.Add(this.mButtonFlowLayoutPanel);
        this.Controls.Remove(this.mButtonFlowLayoutPanel);
        this.mRightArrowbutton.Image = msExpand;
        this.mArrowToolTip.SetToolTip(this.mRightArrowbutton, StringTable.ExpandOptionToolTip);
        this.mIsRightArrow = true;
      }
    }

    /// <summary>
    /// Handles F1. It shows the same topic as the caption help button.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent) {
      ShowHelpTopic();
      // Marked handled so the help request does not propagate further.
      hevent.Handled = true;
      base.OnHelpRequested(hevent);
    }

    private void OnHelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e) {
      ShowHelpTopic();
    }

    /// <summary>
    /// The topic is shown through the named help action, passing the topic name as its argument.
    /// </summary>
    private void ShowHelpTopic() {
      string name = string.Empty;
      // The help topic is chosen by the dialog title. Other titles pass an empty topic name.
      if (this.Title == StringTable.OpenLayoutsTitle) {
        name = "OpenLayoutsDialog";
      } else if (this.Title == StringTable.ImportLayoutAndViewportsTitle) {
        name = "ImportLayoutAndViewportsDialog";
      }
      Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null,name);
    }

    /// <summary>
    /// Shows the highlighted image that matches the current expand state. MouseLeave restores the
    /// plain one.
    /// </summary>
    private void mRightArrowbutton_MouseHover(object sender, EventArgs e) {
      if (mIsRightArrow == true) {
        this.mRightArrowbutton.Image = msExpandHigh;
      } else {
        this.mRightArrowbutton.Image = msCollapseHigh;
      }
    }

    private void mRightArrowbutton_MouseLeave(object sender, EventArgs e) {
      if (mIsRightArrow == true) {
        this.mRightArrowbutton.Image = msExpand;
      } else {
        this.mRightArrowbutton.Image = msCollapse;
      }
    }
  }
}

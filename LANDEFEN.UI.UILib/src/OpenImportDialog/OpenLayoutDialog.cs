#region -- Using directives --
#if NewCustomControls
using LANDEFEN.UI.CustomControls;
#else
using LANDEFEN.UI.CustomControls;
#endif

using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Win32;

using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.UI.CustomControls;


using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.FileDialog;
using LANDEFEN.CoreApi.SceneGraph;
#endregion

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
	#region -- OpenLayoutDialog.cs --
	public class OpenLayoutDialog : V12Form
	{
		private const int kTipLeftMargin = 4;
		private const int kTipMargin = 18;
		private const int kLevelOffset = 12;
		private const float kInchtoMeter = 0.0254f;

		public OpenLayoutDialog(string title, IMultiLayoutDoc doc, bool canSetPageSize, bool canPlotStyle, bool useBSM, bool packLayers):
            this(title, doc, canSetPageSize, canPlotStyle, useBSM, false, false, false, false, packLayers)
		{
		}

        public OpenLayoutDialog(string title, IMultiLayoutDoc doc, bool canSetPageSize, bool canPlotStyle, bool useBSM, 
            bool expandLayout, bool joinLines, bool importOffLayers, bool importFrozenLayers, bool packLayers)
		{
			mDoc = doc;
            mDecimalPlaces = Core.Scene.Document.LengthConverter.DecimalPlaces;
			InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            SetIcons();
			this.Text = title;
			mCanSetPageSize = canSetPageSize;
			mCanPlotStyle = canPlotStyle;
			mUseBlockSubstitutionMap = useBSM;
            mExpandLayout = expandLayout;
            mCTBFileDic = new Dictionary<string,int>();
			mCTBIndexDic = new Dictionary<int,string>();
			mDefaultStrokeDic = new Dictionary<string,IAppearanceStyle>();
			mStyleMapChooser.OnDefaultDirectoryChanged += new EventHandler(StyleMapChooserOnDefaultDirectoryChanged);
			mStyleMapChooser.DefaultDirectory = GetMapDefaultDirectory("StyleMapFile");
			if(useBSM)
			{
				mBlockMapChooser.OnDefaultDirectoryChanged += new EventHandler(BlockMapChooserOnDefaultDirectoryChanged);
				mBlockMapChooser.DefaultDirectory = GetMapDefaultDirectory("BlockSubMapFile");
			}
            SetDoc(doc);
			SizeF pagesize = Core.Scene.Document.PageSize;
			if(pagesize.Width >= pagesize.Height)
				mOrientation = Orientation.Landscape;
			else
				mOrientation = Orientation.Portrait;
			FillPlotStyleTable();
			FillDefaultStrokes();
			FillUnits();
			FillLayoutsPaletteTree();
            mJoinSuccessiveLines.Checked = joinLines;
            mOffLayerCheckBox.Checked = importOffLayers;
            mFrozenLayerCheckBox.Checked = importFrozenLayers;
            mPackLayersCheckbox.Checked = packLayers;
            if (!IsCollapsed)
                IsCollapsed = true;
		}

		#region -- Designer --
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel mMainTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel mNorthTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel mSouthTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel mWestTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel mEastTableLayoutPanel;
		private System.Windows.Forms.FlowLayoutPanel mButtonFlowLayoutPanel;
		private System.Windows.Forms.Button mRightArrowbutton;
		private LANDEFEN.UI.CustomControls.V12Button mCancelButton;
		private LANDEFEN.UI.CustomControls.V12Button mOKButton;
		private HLROptionPanel mHLROptionPanel;
		private System.Windows.Forms.GroupBox mMapGroupBox;
		private System.Windows.Forms.GroupBox mImportOptionsGroupBox;
		private LANDEFEN.UI.CustomControls.V12CheckBox mOffLayerCheckBox;
		private LANDEFEN.UI.CustomControls.V12CheckBox mFrozenLayerCheckBox;
		private LANDEFEN.UI.CustomControls.V12CheckBox mJoinSuccessiveLines;
		private System.Windows.Forms.GroupBox mStyleGroupBox;
		private LANDEFEN.UI.CustomControls.CommonComboBox mDefaultStrokeComboBox;
		private LANDEFEN.UI.CustomControls.CommonComboBox mPlotStyleComboBox;
		private System.Windows.Forms.Label mDefaultStrokeLabel;
		private System.Windows.Forms.Label mPlotStyleLable;
		private System.Windows.Forms.Label mLayoutLabel;
		private System.Windows.Forms.GroupBox mPreviewPanel;
		private LayoutPaletteTree mLayoutsPaletteTree;
		private System.Windows.Forms.Label mTipLabel;
		private System.Windows.Forms.GroupBox mCanvasSizeGroupBox;
		private System.Windows.Forms.Button mTrashButton;
		private System.Windows.Forms.Button mPortraitButton;
		private System.Windows.Forms.Button mLandscapeButton;
		private System.Windows.Forms.Label mOrientationLabel;
		private LANDEFEN.UI.CustomControls.CommonComboBox mCanvasSizeComboBox;
		private System.Windows.Forms.GroupBox mUnitGroupBox;
		private LANDEFEN.UI.CustomControls.CommonComboBox mUnitComboBox;
		private System.Windows.Forms.Label mUnitLabel;
		private System.Windows.Forms.ToolTip mTip;
		private System.Windows.Forms.TableLayoutPanel mChooserTableLayoutPanel;
		private MapFileChooser mStyleMapChooser;
		private MapFileChooser mBlockMapChooser;
		private System.Windows.Forms.PictureBox mPreviewBox;
		private System.Windows.Forms.FlowLayoutPanel mPreviewInfoPanel;
		private System.Windows.Forms.Label mLayoutNameLabel;
		private System.Windows.Forms.Label mPageSizeLabel;
		private System.Windows.Forms.Label mViewportNameLabel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox mPackLayersCheckbox;
		private System.Windows.Forms.Label label1;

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenLayoutDialog));
			this.mMainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mNorthTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mEastTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mImportOptionsGroupBox = new System.Windows.Forms.GroupBox();
			this.mOffLayerCheckBox = new LANDEFEN.UI.CustomControls.V12CheckBox();
			this.mFrozenLayerCheckBox = new LANDEFEN.UI.CustomControls.V12CheckBox();
			this.mJoinSuccessiveLines = new LANDEFEN.UI.CustomControls.V12CheckBox();
			this.mHLROptionPanel = new HLROptionPanel();
			this.mMapGroupBox = new System.Windows.Forms.GroupBox();
			this.mChooserTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mStyleMapChooser = new MapFileChooser();
			this.mBlockMapChooser = new MapFileChooser();
			this.mWestTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mCanvasSizeGroupBox = new System.Windows.Forms.GroupBox();
			this.mTrashButton = new System.Windows.Forms.Button();
			this.mPortraitButton = new System.Windows.Forms.Button();
			this.mLandscapeButton = new System.Windows.Forms.Button();
			this.mOrientationLabel = new System.Windows.Forms.Label();
			this.mCanvasSizeComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
			this.mStyleGroupBox = new System.Windows.Forms.GroupBox();
			this.mDefaultStrokeComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
			this.mPlotStyleComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
			this.mDefaultStrokeLabel = new System.Windows.Forms.Label();
			this.mPlotStyleLable = new System.Windows.Forms.Label();
			this.mLayoutLabel = new System.Windows.Forms.Label();
			this.mUnitGroupBox = new System.Windows.Forms.GroupBox();
			this.mUnitComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
			this.mUnitLabel = new System.Windows.Forms.Label();
			this.mPreviewPanel = new System.Windows.Forms.GroupBox();
			this.mPreviewInfoPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.mLayoutNameLabel = new System.Windows.Forms.Label();
			this.mViewportNameLabel = new System.Windows.Forms.Label();
			this.mPageSizeLabel = new System.Windows.Forms.Label();
			this.mPreviewBox = new System.Windows.Forms.PictureBox();
			this.mLayoutsPaletteTree = new LayoutPaletteTree();
			this.mTipLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mPackLayersCheckbox = new System.Windows.Forms.CheckBox();
			this.mSouthTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mButtonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.mRightArrowbutton = new System.Windows.Forms.Button();
			this.mCancelButton = new LANDEFEN.UI.CustomControls.V12Button();
			this.mOKButton = new LANDEFEN.UI.CustomControls.V12Button();
			this.mTip = new System.Windows.Forms.ToolTip(this.components);
			this.mMainTableLayoutPanel.SuspendLayout();
			this.mNorthTableLayoutPanel.SuspendLayout();
			this.mEastTableLayoutPanel.SuspendLayout();
			this.mImportOptionsGroupBox.SuspendLayout();
			this.mMapGroupBox.SuspendLayout();
			this.mChooserTableLayoutPanel.SuspendLayout();
			this.mWestTableLayoutPanel.SuspendLayout();
			this.mCanvasSizeGroupBox.SuspendLayout();
			this.mStyleGroupBox.SuspendLayout();
			this.mUnitGroupBox.SuspendLayout();
			this.mPreviewPanel.SuspendLayout();
			this.mPreviewInfoPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).BeginInit();
			this.mLayoutsPaletteTree.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.mSouthTableLayoutPanel.SuspendLayout();
			this.mButtonFlowLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mMainTableLayoutPanel
			// 
			resources.ApplyResources(this.mMainTableLayoutPanel, "mMainTableLayoutPanel");
			this.mMainTableLayoutPanel.Controls.Add(this.mNorthTableLayoutPanel, 0, 0);
			this.mMainTableLayoutPanel.Controls.Add(this.mSouthTableLayoutPanel, 0, 1);
			this.mMainTableLayoutPanel.Name = "mMainTableLayoutPanel";
			// 
			// mNorthTableLayoutPanel
			// 
			resources.ApplyResources(this.mNorthTableLayoutPanel, "mNorthTableLayoutPanel");
			this.mNorthTableLayoutPanel.Controls.Add(this.mEastTableLayoutPanel, 1, 0);
			this.mNorthTableLayoutPanel.Controls.Add(this.mWestTableLayoutPanel, 0, 0);
			this.mNorthTableLayoutPanel.Name = "mNorthTableLayoutPanel";
			// 
			// mEastTableLayoutPanel
			// 
			resources.ApplyResources(this.mEastTableLayoutPanel, "mEastTableLayoutPanel");
			this.mEastTableLayoutPanel.Controls.Add(this.mImportOptionsGroupBox, 0, 2);
			this.mEastTableLayoutPanel.Controls.Add(this.mHLROptionPanel, 0, 1);
			this.mEastTableLayoutPanel.Controls.Add(this.mMapGroupBox, 0, 0);
			this.mEastTableLayoutPanel.Name = "mEastTableLayoutPanel";
			// 
			// mImportOptionsGroupBox
			// 
			resources.ApplyResources(this.mImportOptionsGroupBox, "mImportOptionsGroupBox");
			this.mImportOptionsGroupBox.Controls.Add(this.mOffLayerCheckBox);
			this.mImportOptionsGroupBox.Controls.Add(this.mFrozenLayerCheckBox);
			this.mImportOptionsGroupBox.Controls.Add(this.mJoinSuccessiveLines);
			this.mImportOptionsGroupBox.MinimumSize = new System.Drawing.Size(0, 81);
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
			// mHLROptionPanel
			// 
			resources.ApplyResources(this.mHLROptionPanel, "mHLROptionPanel");
			this.mHLROptionPanel.DisplayContourLines = false;
			this.mHLROptionPanel.Name = "mHLROptionPanel";
			this.mHLROptionPanel.NumberOfLines = 0;
			this.mHLROptionPanel.RemoveHiddenLines = false;
			this.mHLROptionPanel.ShowIntersectingEdges = false;
			this.mHLROptionPanel.TabStop = false;
			// 
			// mMapGroupBox
			// 
			resources.ApplyResources(this.mMapGroupBox, "mMapGroupBox");
			this.mMapGroupBox.Controls.Add(this.mChooserTableLayoutPanel);
			this.mMapGroupBox.Name = "mMapGroupBox";
			this.mMapGroupBox.TabStop = false;
			// 
			// mChooserTableLayoutPanel
			// 
			resources.ApplyResources(this.mChooserTableLayoutPanel, "mChooserTableLayoutPanel");
			this.mChooserTableLayoutPanel.Controls.Add(this.mStyleMapChooser, 0, 0);
			this.mChooserTableLayoutPanel.Controls.Add(this.mBlockMapChooser, 0, 1);
			this.mChooserTableLayoutPanel.Name = "mChooserTableLayoutPanel";
			// 
			// mStyleMapChooser
			// 
			this.mStyleMapChooser.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
			this.mStyleMapChooser.DefaultDirectory = null;
			this.mStyleMapChooser.FileanameComboBoxMargin = new System.Windows.Forms.Padding(2, 0, 2, 2);
			this.mStyleMapChooser.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mStyleMapChooser.GradientBackground = false;
			resources.ApplyResources(this.mStyleMapChooser, "mStyleMapChooser");
			this.mStyleMapChooser.LocationHint = new System.Drawing.Point(-1, -1);
			this.mStyleMapChooser.LocationHintX = -1;
			this.mStyleMapChooser.LocationHintY = -1;
			this.mStyleMapChooser.MapFileName = null;
			this.mStyleMapChooser.MarginBottom = 1;
			this.mStyleMapChooser.MarginLeft = 2;
			this.mStyleMapChooser.MarginRight = 2;
			this.mStyleMapChooser.MarginTop = 2;
			this.mStyleMapChooser.Name = "mStyleMapChooser";
			this.mStyleMapChooser.ShowControl = true;
			this.mStyleMapChooser.ShowMapMsg = true;
			this.mStyleMapChooser.ShowPreview = true;
			this.mStyleMapChooser.SizeHint = new System.Drawing.Size(0, 0);
			this.mStyleMapChooser.SizeHintHeight = 0;
			this.mStyleMapChooser.SizeHintWidth = 0;
			this.mStyleMapChooser.TablePanelLocation = new System.Drawing.Point(2, 2);
			this.mStyleMapChooser.TablePanelMargin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			// 
			// mBlockMapChooser
			// 
			this.mBlockMapChooser.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
			this.mBlockMapChooser.DefaultDirectory = null;
			this.mBlockMapChooser.FileanameComboBoxMargin = new System.Windows.Forms.Padding(2, 0, 2, 2);
			this.mBlockMapChooser.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mBlockMapChooser.GradientBackground = false;
			resources.ApplyResources(this.mBlockMapChooser, "mBlockMapChooser");
			this.mBlockMapChooser.LocationHint = new System.Drawing.Point(-1, -1);
			this.mBlockMapChooser.LocationHintX = -1;
			this.mBlockMapChooser.LocationHintY = -1;
			this.mBlockMapChooser.MapFileName = null;
			this.mBlockMapChooser.MarginBottom = 0;
			this.mBlockMapChooser.MarginLeft = 2;
			this.mBlockMapChooser.MarginRight = 2;
			this.mBlockMapChooser.MarginTop = 2;
			this.mBlockMapChooser.Name = "mBlockMapChooser";
			this.mBlockMapChooser.ShowControl = true;
			this.mBlockMapChooser.ShowMapMsg = true;
			this.mBlockMapChooser.ShowPreview = true;
			this.mBlockMapChooser.SizeHint = new System.Drawing.Size(0, 0);
			this.mBlockMapChooser.SizeHintHeight = 0;
			this.mBlockMapChooser.SizeHintWidth = 0;
			this.mBlockMapChooser.TablePanelLocation = new System.Drawing.Point(2, 2);
			this.mBlockMapChooser.TablePanelMargin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			// 
			// mWestTableLayoutPanel
			// 
			resources.ApplyResources(this.mWestTableLayoutPanel, "mWestTableLayoutPanel");
			this.mWestTableLayoutPanel.Controls.Add(this.mCanvasSizeGroupBox, 0, 4);
			this.mWestTableLayoutPanel.Controls.Add(this.mStyleGroupBox, 0, 2);
			this.mWestTableLayoutPanel.Controls.Add(this.mLayoutLabel, 0, 0);
			this.mWestTableLayoutPanel.Controls.Add(this.mUnitGroupBox, 0, 3);
			this.mWestTableLayoutPanel.Controls.Add(this.mPreviewPanel, 1, 1);
			this.mWestTableLayoutPanel.Controls.Add(this.mLayoutsPaletteTree, 0, 1);
			this.mWestTableLayoutPanel.Controls.Add(this.groupBox1, 0, 5);
			this.mWestTableLayoutPanel.Name = "mWestTableLayoutPanel";
			// 
			// mCanvasSizeGroupBox
			// 
			this.mWestTableLayoutPanel.SetColumnSpan(this.mCanvasSizeGroupBox, 2);
			this.mCanvasSizeGroupBox.Controls.Add(this.mTrashButton);
			this.mCanvasSizeGroupBox.Controls.Add(this.mPortraitButton);
			this.mCanvasSizeGroupBox.Controls.Add(this.mLandscapeButton);
			this.mCanvasSizeGroupBox.Controls.Add(this.mOrientationLabel);
			this.mCanvasSizeGroupBox.Controls.Add(this.mCanvasSizeComboBox);
			resources.ApplyResources(this.mCanvasSizeGroupBox, "mCanvasSizeGroupBox");
			this.mCanvasSizeGroupBox.Name = "mCanvasSizeGroupBox";
			this.mCanvasSizeGroupBox.TabStop = false;
			// 
			// mTrashButton
			// 
			this.mTrashButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(235, 235, 241);
			this.mTrashButton.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.mTrashButton, "mTrashButton");
			this.mTrashButton.Name = "mTrashButton";
			this.mTrashButton.UseVisualStyleBackColor = true;
			this.mTrashButton.Click += new System.EventHandler(this.mTrashButton_Click);
			// 
			// mPortraitButton
			// 
			this.mPortraitButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(235, 235, 235);
			this.mPortraitButton.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.mPortraitButton, "mPortraitButton");
			this.mPortraitButton.Name = "mPortraitButton";
			this.mPortraitButton.UseVisualStyleBackColor = true;
			this.mPortraitButton.Click += new System.EventHandler(this.mPortraitButton_Click);
			// 
			// mLandscapeButton
			// 
			this.mLandscapeButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
			resources.ApplyResources(this.mLandscapeButton, "mLandscapeButton");
			this.mLandscapeButton.ForeColor = System.Drawing.Color.Black;
			this.mLandscapeButton.Name = "mLandscapeButton";
			this.mLandscapeButton.UseVisualStyleBackColor = true;
			this.mLandscapeButton.Click += new System.EventHandler(this.mLandscapeButton_Click);
			// 
			// mOrientationLabel
			// 
			resources.ApplyResources(this.mOrientationLabel, "mOrientationLabel");
			this.mOrientationLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mOrientationLabel.Name = "mOrientationLabel";
			// 
			// mCanvasSizeComboBox
			// 
			this.mCanvasSizeComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.mCanvasSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mCanvasSizeComboBox.EllipsisCharacter = true;
			this.mCanvasSizeComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.mCanvasSizeComboBox, "mCanvasSizeComboBox");
			this.mCanvasSizeComboBox.LocationHint = new System.Drawing.Point(-1, -1);
			this.mCanvasSizeComboBox.LocationHintX = -1;
			this.mCanvasSizeComboBox.LocationHintY = -1;
			this.mCanvasSizeComboBox.MarginBottom = 1;
			this.mCanvasSizeComboBox.MarginLeft = 2;
			this.mCanvasSizeComboBox.MarginRight = 2;
			this.mCanvasSizeComboBox.MarginTop = 2;
			this.mCanvasSizeComboBox.Name = "mCanvasSizeComboBox";
			this.mCanvasSizeComboBox.OwnToolTip = true;
			this.mCanvasSizeComboBox.SelectedCommonItem = null;
			this.mCanvasSizeComboBox.ShowControl = true;
			this.mCanvasSizeComboBox.ShowImage = true;
			this.mCanvasSizeComboBox.ShowText = true;
			this.mCanvasSizeComboBox.SizeHint = new System.Drawing.Size(0, 0);
			this.mCanvasSizeComboBox.SizeHintHeight = 0;
			this.mCanvasSizeComboBox.SizeHintWidth = 0;
			this.mCanvasSizeComboBox.SelectionChangeCommitted += new System.EventHandler(this.mCanvasSizeComboBox_SelectionChangeCommitted);
			// 
			// mStyleGroupBox
			// 
			this.mWestTableLayoutPanel.SetColumnSpan(this.mStyleGroupBox, 2);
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
			this.mDefaultStrokeComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.mDefaultStrokeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mDefaultStrokeComboBox.EllipsisCharacter = true;
			this.mDefaultStrokeComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.mDefaultStrokeComboBox, "mDefaultStrokeComboBox");
			this.mDefaultStrokeComboBox.LocationHint = new System.Drawing.Point(-1, -1);
			this.mDefaultStrokeComboBox.LocationHintX = -1;
			this.mDefaultStrokeComboBox.LocationHintY = -1;
			this.mDefaultStrokeComboBox.MarginBottom = 1;
			this.mDefaultStrokeComboBox.MarginLeft = 2;
			this.mDefaultStrokeComboBox.MarginRight = 2;
			this.mDefaultStrokeComboBox.MarginTop = 2;
			this.mDefaultStrokeComboBox.Name = "mDefaultStrokeComboBox";
			this.mDefaultStrokeComboBox.OwnToolTip = true;
			this.mDefaultStrokeComboBox.SelectedCommonItem = null;
			this.mDefaultStrokeComboBox.ShowControl = true;
			this.mDefaultStrokeComboBox.ShowImage = true;
			this.mDefaultStrokeComboBox.ShowText = true;
			this.mDefaultStrokeComboBox.SizeHint = new System.Drawing.Size(0, 0);
			this.mDefaultStrokeComboBox.SizeHintHeight = 0;
			this.mDefaultStrokeComboBox.SizeHintWidth = 0;
			this.mDefaultStrokeComboBox.SelectionChangeCommitted += new System.EventHandler(this.mDefaultStrokeComboBox_SelectionChangeCommitted);
			// 
			// mPlotStyleComboBox
			// 
			this.mPlotStyleComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.mPlotStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mPlotStyleComboBox.EllipsisCharacter = true;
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
			this.mPlotStyleComboBox.SelectionChangeCommitted += new System.EventHandler(this.mPlotStyleComboBox_SelectionChangeCommitted);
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
			// mLayoutLabel
			// 
			resources.ApplyResources(this.mLayoutLabel, "mLayoutLabel");
			this.mLayoutLabel.Name = "mLayoutLabel";
			// 
			// mUnitGroupBox
			// 
			this.mWestTableLayoutPanel.SetColumnSpan(this.mUnitGroupBox, 2);
			this.mUnitGroupBox.Controls.Add(this.mUnitComboBox);
			this.mUnitGroupBox.Controls.Add(this.mUnitLabel);
			resources.ApplyResources(this.mUnitGroupBox, "mUnitGroupBox");
			this.mUnitGroupBox.Name = "mUnitGroupBox";
			this.mUnitGroupBox.TabStop = false;
			// 
			// mUnitComboBox
			// 
			this.mUnitComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.mUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mUnitComboBox.EllipsisCharacter = true;
			this.mUnitComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.mUnitComboBox, "mUnitComboBox");
			this.mUnitComboBox.LocationHint = new System.Drawing.Point(-1, -1);
			this.mUnitComboBox.LocationHintX = -1;
			this.mUnitComboBox.LocationHintY = -1;
			this.mUnitComboBox.MarginBottom = 1;
			this.mUnitComboBox.MarginLeft = 2;
			this.mUnitComboBox.MarginRight = 2;
			this.mUnitComboBox.MarginTop = 2;
			this.mUnitComboBox.Name = "mUnitComboBox";
			this.mUnitComboBox.OwnToolTip = true;
			this.mUnitComboBox.SelectedCommonItem = null;
			this.mUnitComboBox.ShowControl = true;
			this.mUnitComboBox.ShowImage = true;
			this.mUnitComboBox.ShowText = true;
			this.mUnitComboBox.SizeHint = new System.Drawing.Size(0, 0);
			this.mUnitComboBox.SizeHintHeight = 0;
			this.mUnitComboBox.SizeHintWidth = 0;
			// 
			// mUnitLabel
			// 
			resources.ApplyResources(this.mUnitLabel, "mUnitLabel");
			this.mUnitLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mUnitLabel.Name = "mUnitLabel";
			// 
			// mPreviewPanel
			// 
			this.mPreviewPanel.Controls.Add(this.mPreviewInfoPanel);
			this.mPreviewPanel.Controls.Add(this.mPreviewBox);
			resources.ApplyResources(this.mPreviewPanel, "mPreviewPanel");
			this.mPreviewPanel.Name = "mPreviewPanel";
			this.mPreviewPanel.TabStop = false;
			// 
			// mPreviewInfoPanel
			// 
			this.mPreviewInfoPanel.Controls.Add(this.mLayoutNameLabel);
			this.mPreviewInfoPanel.Controls.Add(this.mViewportNameLabel);
			this.mPreviewInfoPanel.Controls.Add(this.mPageSizeLabel);
			resources.ApplyResources(this.mPreviewInfoPanel, "mPreviewInfoPanel");
			this.mPreviewInfoPanel.Name = "mPreviewInfoPanel";
			// 
			// mLayoutNameLabel
			// 
			this.mLayoutNameLabel.AutoEllipsis = true;
			resources.ApplyResources(this.mLayoutNameLabel, "mLayoutNameLabel");
			this.mLayoutNameLabel.MaximumSize = new System.Drawing.Size(88, 24);
			this.mLayoutNameLabel.MinimumSize = new System.Drawing.Size(88, 0);
			this.mLayoutNameLabel.Name = "mLayoutNameLabel";
			// 
			// mViewportNameLabel
			// 
			this.mViewportNameLabel.AutoEllipsis = true;
			resources.ApplyResources(this.mViewportNameLabel, "mViewportNameLabel");
			this.mViewportNameLabel.ForeColor = System.Drawing.Color.FromArgb(93, 93, 93);
			this.mViewportNameLabel.MaximumSize = new System.Drawing.Size(88, 24);
			this.mViewportNameLabel.MinimumSize = new System.Drawing.Size(88, 0);
			this.mViewportNameLabel.Name = "mViewportNameLabel";
			// 
			// mPageSizeLabel
			// 
			resources.ApplyResources(this.mPageSizeLabel, "mPageSizeLabel");
			this.mPageSizeLabel.AutoEllipsis = true;
			this.mPageSizeLabel.MaximumSize = new System.Drawing.Size(88, 0);
			this.mPageSizeLabel.MinimumSize = new System.Drawing.Size(88, 14);
			this.mPageSizeLabel.Name = "mPageSizeLabel";
			// 
			// mPreviewBox
			// 
			resources.ApplyResources(this.mPreviewBox, "mPreviewBox");
			this.mPreviewBox.Name = "mPreviewBox";
			this.mPreviewBox.TabStop = false;
			// 
			// mLayoutsPaletteTree
			// 
			this.mLayoutsPaletteTree.Animation = true;
			this.mLayoutsPaletteTree.BackColor = System.Drawing.Color.White;
			this.mLayoutsPaletteTree.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
			this.mLayoutsPaletteTree.BorderWidth = 1f;
			this.mLayoutsPaletteTree.CaptureItemByLetter = false;
			this.mLayoutsPaletteTree.CollapseButtonSize = 13;
			this.mLayoutsPaletteTree.Controls.Add(this.mTipLabel);
			this.mLayoutsPaletteTree.CurrentHit = null;
			this.mLayoutsPaletteTree.DefaultItemActiveBorderColor = System.Drawing.Color.FromArgb(255, 153, 0);
			this.mLayoutsPaletteTree.DefaultItemBackColor = System.Drawing.Color.White;
			this.mLayoutsPaletteTree.DefaultItemForeColor = System.Drawing.Color.Black;
			this.mLayoutsPaletteTree.DefaultItemSelectedBackColor = System.Drawing.Color.FromArgb(255, 229, 191);
			this.mLayoutsPaletteTree.DefaultItemSelectedForeColor = System.Drawing.Color.Black;
			this.mLayoutsPaletteTree.DividersColor = System.Drawing.Color.White;
			this.mLayoutsPaletteTree.FreezePainting = false;
			this.mLayoutsPaletteTree.KeySupport = true;
			this.mLayoutsPaletteTree.LastSelected = null;
			this.mLayoutsPaletteTree.LeftMargin = 0;
			this.mLayoutsPaletteTree.LevelOffset = 10;
			resources.ApplyResources(this.mLayoutsPaletteTree, "mLayoutsPaletteTree");
			this.mLayoutsPaletteTree.MinColumnWidth = 100;
			this.mLayoutsPaletteTree.Name = "mLayoutsPaletteTree";
			this.mLayoutsPaletteTree.OwnToolTip = false;
			this.mLayoutsPaletteTree.RightMargin = 0;
			this.mLayoutsPaletteTree.ScrollBarOnRight = true;
			this.mLayoutsPaletteTree.SelectedItem = null;
			this.mLayoutsPaletteTree.ShowBorder = true;
			this.mLayoutsPaletteTree.ShowSplitter = false;
			this.mLayoutsPaletteTree.ShowTreeLines = false;
			this.mLayoutsPaletteTree.SplitterLocation = 0.5f;
			this.mLayoutsPaletteTree.TabStop = true;
			this.mLayoutsPaletteTree.ToolTip = null;
			this.mLayoutsPaletteTree.TreeLineIndentOffset = 25;
			this.mLayoutsPaletteTree.UseSolidSelectionFill = false;
			this.mLayoutsPaletteTree.MouseLeave += new System.EventHandler(this.mLayoutsPaletteTree_MouseLeave);
			this.mLayoutsPaletteTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mLayoutsPaletteTree_MouseMove);
			this.mLayoutsPaletteTree.SelectedItemChanged += new System.EventHandler(this.mLayoutsPaletteTree_SelectedItemChanged);
			this.mLayoutsPaletteTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.mLayoutsPaletteTree_MouseDoubleClick);
			// 
			// mTipLabel
			// 
			resources.ApplyResources(this.mTipLabel, "mTipLabel");
			this.mTipLabel.BackColor = System.Drawing.Color.White;
			this.mTipLabel.Name = "mTipLabel";
			// 
			// groupBox1
			// 
			this.mWestTableLayoutPanel.SetColumnSpan(this.groupBox1, 2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.mPackLayersCheckbox);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// mPackLayersCheckbox
			// 
			resources.ApplyResources(this.mPackLayersCheckbox, "mPackLayersCheckbox");
			this.mPackLayersCheckbox.Name = "mPackLayersCheckbox";
			this.mPackLayersCheckbox.UseVisualStyleBackColor = true;
			// 
			// mSouthTableLayoutPanel
			// 
			resources.ApplyResources(this.mSouthTableLayoutPanel, "mSouthTableLayoutPanel");
			this.mSouthTableLayoutPanel.Controls.Add(this.mButtonFlowLayoutPanel, 1, 0);
			this.mSouthTableLayoutPanel.Name = "mSouthTableLayoutPanel";
			// 
			// mButtonFlowLayoutPanel
			// 
			resources.ApplyResources(this.mButtonFlowLayoutPanel, "mButtonFlowLayoutPanel");
			this.mButtonFlowLayoutPanel.Controls.Add(this.mRightArrowbutton);
			this.mButtonFlowLayoutPanel.Controls.Add(this.mCancelButton);
			this.mButtonFlowLayoutPanel.Controls.Add(this.mOKButton);
			this.mButtonFlowLayoutPanel.Name = "mButtonFlowLayoutPanel";
			// 
			// mRightArrowbutton
			// 
			resources.ApplyResources(this.mRightArrowbutton, "mRightArrowbutton");
			this.mRightArrowbutton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(235, 235, 235);
			this.mRightArrowbutton.FlatAppearance.BorderSize = 0;
			this.mRightArrowbutton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(235, 235, 235);
			this.mRightArrowbutton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(235, 235, 235);
			this.mRightArrowbutton.Name = "mRightArrowbutton";
			this.mRightArrowbutton.UseVisualStyleBackColor = true;
			this.mRightArrowbutton.MouseLeave += new System.EventHandler(this.mRightArrowbutton_MouseLeave);
			this.mRightArrowbutton.Click += new System.EventHandler(this.mRightArrowbutton_Click);
			this.mRightArrowbutton.MouseHover += new System.EventHandler(this.mRightArrowbutton_MouseHover);
			// 
			// mCancelButton
			// 
			resources.ApplyResources(this.mCancelButton, "mCancelButton");
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.LocationHint = new System.Drawing.Point(-1, -1);
			this.mCancelButton.LocationHintX = -1;
			this.mCancelButton.LocationHintY = -1;
			this.mCancelButton.MarginBottom = 0;
			this.mCancelButton.MarginLeft = 0;
			this.mCancelButton.MarginRight = 0;
			this.mCancelButton.MarginTop = 0;
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.ShowControl = true;
			this.mCancelButton.SizeHint = new System.Drawing.Size(0, 0);
			this.mCancelButton.SizeHintHeight = 0;
			this.mCancelButton.SizeHintWidth = 0;
			this.mCancelButton.Text = StringTable.CancelButtonText;
			this.mCancelButton.UseVisualStyleBackColor = true;
			// 
			// mOKButton
			// 
			resources.ApplyResources(this.mOKButton, "mOKButton");
			this.mOKButton.LocationHint = new System.Drawing.Point(-1, -1);
			this.mOKButton.LocationHintX = -1;
			this.mOKButton.LocationHintY = -1;
			this.mOKButton.MarginBottom = 0;
			this.mOKButton.MarginLeft = 0;
			this.mOKButton.MarginRight = 0;
			this.mOKButton.MarginTop = 0;
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.ShowControl = true;
			this.mOKButton.SizeHint = new System.Drawing.Size(0, 0);
			this.mOKButton.SizeHintHeight = 0;
			this.mOKButton.SizeHintWidth = 0;
			this.mOKButton.Text = StringTable.OKButtonText;
			this.mOKButton.UseVisualStyleBackColor = true;
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// OpenLayoutDialog
			// 
			this.AcceptButton = this.mOKButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mCancelButton;
			this.Controls.Add(this.mMainTableLayoutPanel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpenLayoutDialog";
			this.ShowIcon = false;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OpenLayoutDialog_Paint);
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.HelpButtonClickedHandler);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HelpRequestedHandler);
			this.Load += new System.EventHandler(this.OpenLayoutDialog_Load);
			this.mMainTableLayoutPanel.ResumeLayout(false);
			this.mMainTableLayoutPanel.PerformLayout();
			this.mNorthTableLayoutPanel.ResumeLayout(false);
			this.mNorthTableLayoutPanel.PerformLayout();
			this.mEastTableLayoutPanel.ResumeLayout(false);
			this.mEastTableLayoutPanel.PerformLayout();
			this.mImportOptionsGroupBox.ResumeLayout(false);
			this.mImportOptionsGroupBox.PerformLayout();
			this.mMapGroupBox.ResumeLayout(false);
			this.mMapGroupBox.PerformLayout();
			this.mChooserTableLayoutPanel.ResumeLayout(false);
			this.mWestTableLayoutPanel.ResumeLayout(false);
			this.mWestTableLayoutPanel.PerformLayout();
			this.mCanvasSizeGroupBox.ResumeLayout(false);
			this.mCanvasSizeGroupBox.PerformLayout();
			this.mStyleGroupBox.ResumeLayout(false);
			this.mStyleGroupBox.PerformLayout();
			this.mUnitGroupBox.ResumeLayout(false);
			this.mUnitGroupBox.PerformLayout();
			this.mPreviewPanel.ResumeLayout(false);
			this.mPreviewInfoPanel.ResumeLayout(false);
			this.mPreviewInfoPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).EndInit();
			this.mLayoutsPaletteTree.ResumeLayout(false);
			this.mLayoutsPaletteTree.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.mSouthTableLayoutPanel.ResumeLayout(false);
			this.mSouthTableLayoutPanel.PerformLayout();
			this.mButtonFlowLayoutPanel.ResumeLayout(false);
			this.mButtonFlowLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        #region -- Icon --
        private void SetIcons() 
        {
            try
            {
                if (mTrash == null)
                    mTrash = new V12Icon("trash.PNG", 0, 24, 24).Bitmap;
                if (mLandscape == null)
                    mLandscape = new V12Icon("landscape.PNG", 0, 16, 16).Bitmap;
                if (mPortrait == null)
                    mPortrait = new V12Icon("portrait.PNG", 0, 16, 16).Bitmap;
                if (mExpand == null)
                    mExpand = new V12Icon("collapse_tabs.PNG", 0, 24, 24).Bitmap;
                if (mExpandHigh == null)
                    mExpandHigh = new V12Icon("Show_High_24.png", 0, 24, 24).Bitmap;
                if (mCollapse == null)
                    mCollapse = new V12Icon("expand_tabs.PNG", 0, 24, 24).Bitmap;
                if (mCollapseHigh == null)
                    mCollapseHigh = new V12Icon("Hide_High_24.png", 0, 24, 24).Bitmap;
                this.Icon = CustomControlDefaults.Manager.TopLevelForm.Icon;
                mTrashButton.Image = mTrash;
                mLandscapeButton.Image = mLandscape;
                mPortraitButton.Image = mPortrait;
                mRightArrowbutton.Image = mExpand;
            }
            catch { }
        }
        #endregion

        #region -- Doc -- 
        private void SetDoc(IMultiLayoutDoc doc)
		{
            mLayouts = doc.Layouts;

			try
			{
                mEastTableLayoutPanel.SuspendLayout();
                mMapGroupBox.SuspendLayout();
                int height = mStyleMapChooser.Height;
                mStyleMapChooser.ShowPreview = mBlockMapChooser.ShowPreview = !doc.Allow3DImport;
				mMapGroupBox.ResumeLayout(true);
				if (!doc.Allow3DImport)
				{
					mEastTableLayoutPanel.Controls.Remove(mHLROptionPanel);
				}
                else
                {
                    mHLROptionPanel.DisplayContourLines = true;
                    mHLROptionPanel.NumberOfLines = doc.NumberOfIsoLines;
                }
                mEastTableLayoutPanel.ResumeLayout(true);

                mPreviewBox.Location = new Point((mPreviewPanel.Width - mPreviewBox.Width) / 2, mPreviewInfoPanel.Location.Y - mPreviewBox.Height - mPreviewBox.Margin.Bottom - mPreviewInfoPanel.Margin.Top);
                mPreviewPanel.Controls.Add(mPreviewBox);
			}
			catch (Exception)
			{
                if (mPreviewBox != null && !mPreviewBox.IsDisposed)
                {
                    mPreviewBox.Dispose();
                }
                mPreviewBox = null;
			}

			if(!mUseBlockSubstitutionMap)
			{
				mBlockMapChooser.Visible = false;
			}
			mRightArrowbutton.Enabled = mNeedMappingOptions;
			this.ActiveControl = mLayoutsPaletteTree;
		}
		#endregion

		#region -- Help --
		private void ShowHelpTopic()
		{
			string ID = string.Empty;
			if(this.Text == StringTable.OpenLayoutsTitle)
			{
				ID = "OpenLayoutsDialog";
			}
			else if(this.Text == StringTable.ImportLayoutsTitle)
			{
				ID = "ImportLayoutsDialog";
			}
			else if(this.Text == StringTable.OpenLayoutAndViewportsTitle)
			{
				ID = "OpenLayoutAndViewportsDialog";
			}
			else if(this.Text == StringTable.ImportLayoutAndViewportsTitle)
			{
				ID = "ImportLayoutAndViewportsDialog";
			}
			
			Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] {ID});
		}
		#endregion
		
		#region -- Dialog --
		public bool JoinLines
		{
			get
			{
                return mJoinSuccessiveLines.Checked;
			}
		}

        public bool ImportOffLayers
        {
            get
            {
                return mOffLayerCheckBox.Checked;
            }
        }

        public bool ImportFrozenLayers
        {
            get
            {
                return mFrozenLayerCheckBox.Checked;
            }
        }

        public AUnitsConverter DrawingUnit
        {
            get
            {
                return (mUnitComboBox.SelectedItem as CommonTextItem).Tag as AUnitsConverter;
            }
        }

		public bool PackLayers
		{
            get
            {
                return mPackLayersCheckbox.Checked;
            }
		}

        public bool IsCollapsed
        {
            get { return mIsCollapsed; }
            set
            {
                if (mIsCollapsed == value)
                    return;
                if (value) 
                {
                    CollapseDialog();
                }
                else
                    ExpandDialog();
                mIsCollapsed = value;
            }
        }

        private void ExpandDialog()
        {
            if (mNeedMappingOptions)
            {
                this.SuspendLayout();
                mEastTableLayoutPanel.SuspendLayout();
                mMapGroupBox.Width = mImportOptionsGroupBox.Width =  mHLROptionPanel.Width;
                mMapGroupBox.Height = mChooserTableLayoutPanel.Height + mChooserTableLayoutPanel.Location.Y + mChooserTableLayoutPanel.Margin.Bottom;
                int importOptionsHeight = mUnitGroupBox.Location.Y + mUnitGroupBox.Height + mWestTableLayoutPanel.Margin.Top - (mMapGroupBox.Height + mMapGroupBox.Margin.Vertical + mImportOptionsGroupBox.Margin.Top + mEastTableLayoutPanel.Margin.Top);
                if (mDoc.Allow3DImport)
                    importOptionsHeight -= mHLROptionPanel.Height + mHLROptionPanel.Margin.Vertical;
                mImportOptionsGroupBox.Height = Math.Max(importOptionsHeight, mImportOptionsGroupBox.MinimumSize.Height);
                mEastTableLayoutPanel.Visible = true;
                mRightArrowbutton.Image = mCollapse;
                mEastTableLayoutPanel.ResumeLayout(true);
                this.ResumeLayout(true);
            }
        }

        private void CollapseDialog() 
        {
            if (mNeedMappingOptions)
            {
                mEastTableLayoutPanel.Visible = false;
                mRightArrowbutton.Image = mExpand;
            }
        }

        public bool NeedMappingOptions
        {
            get { return mNeedMappingOptions; }
            set { mNeedMappingOptions = value; }
        }
		#endregion

		#region -- Selected Layout Or Viewport --
		public IViewportInfo SelectedViewport
		{
			get
			{
				return mSelectedViewport;
			}
			set
			{
				mSelectedViewport = value;
			}
		}
		public ILayoutInfo SelectedLayout
		{
			get
			{
				return mSelectedLayout;
			}
			set
			{
				mSelectedLayout = value;
			}
		}
		#endregion

		#region -- Layout Options --

		public SizeF LayoutSize
		{
			get
			{
                SizeF defaultSize = new SizeF(11, 8.5f);                
                if (mSelectedLayout.PageSize != SizeF.Empty)
                    defaultSize = mSelectedLayout.PageSize;
				else if (mCanvasSizeComboBox.SelectedIndex != -1)
				{
                    if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
                    {
                        mCanvasSizeComboBox.SelectedIndex = 0;
                    }
                    defaultSize = new SizeF(Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasWidth, Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasHeight);
				}
				return defaultSize;
			}
		}

		public string CanvasName
		{
			get
			{
				if (mSelectedLayout.PageSize.IsEmpty && mCanvasSizeComboBox.SelectedIndex >= 0 && mCanvasSizeComboBox.SelectedIndex < mCanvasSizeComboBox.Items.Count - 1)
				{
					return Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasName;
				}
				else
					return null;
			}
		}

		public PageSizeUnits PageSizeUnit
		{
			get
            {
                PageSizeUnits unit = PageSizeUnits.Inches;
                if (SelectedLayout.PageSize != SizeF.Empty)
                    unit = mSelectedLayout.PageSizeUnit;
                else if (mCanvasSizeComboBox.SelectedIndex != -1)
                {
                    if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
                    {
                        mCanvasSizeComboBox.SelectedIndex = 0;
                    }

                    unit = Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasUnit;
                }
				return unit;
			}
		}

		#endregion

		#region -- Options --

		public string PlotStyleFileName
		{
			get
			{
				if(mPlotStyleFileName != null && File.Exists(mPlotStyleFileName))
				{
					return mPlotStyleFileName;
				}
				return null;
			}
			set
			{
				if(value != null && File.Exists(value))
				{
					mPlotStyleFileName = value;
				}
			}
		}

		public IAppearanceStyle DefaultStroke
		{
			get
			{
				return mDefaultStroke;
			}
			set
			{
				mDefaultStroke = value;
			}
		}

		public string StyleMapFile
		{
			get
			{
				if(mNeedMappingOptions && mPlotStyleFileName == null && mStyleMapChooser.MapFileName != null && File.Exists(mStyleMapChooser.MapFileName))
				{
					return mStyleMapChooser.MapFileName;
				}
				return null;
			}
			set
			{
				if(mNeedMappingOptions && mPlotStyleFileName == null && value != null && File.Exists(value))
				{
					mStyleMapChooser.MapFileName = value;
				}
			}
		}

		public string BlockSubstitutionMapFile
		{
			get
			{
				if(mNeedMappingOptions && mPlotStyleFileName == null && mBlockMapChooser.MapFileName != null && File.Exists(mBlockMapChooser.MapFileName))
				{
					return mBlockMapChooser.MapFileName;
				}
				return null;
			}
			set
			{
				if(mNeedMappingOptions && mPlotStyleFileName == null && value != null && File.Exists(value))
				{
					mBlockMapChooser.MapFileName = value;
				}
			}
		}

		public bool RemoveHiddenLines
		{
			get
			{
				return mHLROptionPanel.RemoveHiddenLines;
			}
			set
			{
				mHLROptionPanel.RemoveHiddenLines = value;
			}
		}

		public bool ShowIntersectingEdges
		{
			get
			{
				return mHLROptionPanel.ShowIntersectingEdges;
			}
			set
			{
				mHLROptionPanel.ShowIntersectingEdges = value;
			}
		}

		public bool DisplayContourLines
		{
			get
			{
				return mHLROptionPanel.DisplayContourLines;
			}
			set
			{
				mHLROptionPanel.DisplayContourLines = value;
			}
		}

		public int NumberOfLines
		{
			get
			{
				return mHLROptionPanel.NumberOfLines;
			}
			set
			{
				mHLROptionPanel.NumberOfLines = value;
			}
		}

		#endregion
		
		private void SelectPlotStyle(string styleSheet)
		{

			if(styleSheet == null || styleSheet == string.Empty)
			{
				mPlotStyleComboBox.SelectedIndex = 0;
				mPlotStyleFileName = null;
				return;
			}

			try
			{
				if(GetPlotStyleSheetDir() != null && Directory.Exists(GetPlotStyleSheetDir()))
				{
					string[] fileList = Directory.GetFiles(GetPlotStyleSheetDir());
					foreach(string f in fileList)
					{
						if(f.Substring(f.LastIndexOf(".") + 1).ToLower() == "ctb")
						{
							string fileString = Path.GetFileName(f);
							if(fileString == styleSheet)
							{
								if(!mCTBFileDic.ContainsKey(f))
								{
									CommonComboBoxItem cmbItem = new CommonComboBoxItem(fileString);
									mPlotStyleComboBox.Items.Insert(mPlotStyleComboBox.Items.Count - 1, cmbItem);
									mCTBFileDic.Add(f, mCTBIndexDic.Count);
									mCTBIndexDic.Add(mCTBIndexDic.Count, f);
								}
								mPlotStyleComboBox.SelectedIndex = mCTBFileDic[f];
								mPlotStyleFileName = mCTBIndexDic[mPlotStyleComboBox.SelectedIndex];
								return;
							}
						}
					}
				}

				foreach(string s in mCTBFileDic.Keys)
				{
					if(styleSheet == Path.GetFileName(s))
					{
						mPlotStyleComboBox.SelectedIndex = mCTBFileDic[s];
						mPlotStyleFileName = mCTBIndexDic[mPlotStyleComboBox.SelectedIndex];
						return;
					}
				}

				string temp = styleSheet + " (" + StringTable.FileMissingString + ")";

				if(!mCTBFileDic.ContainsKey(temp))
				{
					CommonComboBoxItem cmbItem = new CommonComboBoxItem(temp);
					mPlotStyleComboBox.Items.Insert(mPlotStyleComboBox.Items.Count - 1, cmbItem);
					mCTBFileDic.Add(temp, mCTBIndexDic.Count);
					mCTBIndexDic.Add(mCTBIndexDic.Count, null);
				}
				mPlotStyleComboBox.SelectedIndex = mCTBFileDic[temp];
				mPlotStyleFileName = null;
			}
			catch
			{
				mPlotStyleComboBox.SelectedIndex = 0;
				mPlotStyleFileName = null;
			}
		}

		private void FillLayoutsPaletteTree()
		{
			bool expandTree = false;
			mLayoutLabel.Text = StringTable.LayoutNameLabelText;
			foreach (ILayoutInfo layout in mLayouts)
			{
				if (layout.Expandable && mExpandLayout && layout.Viewports != null)
				{
					expandTree = true;
					mLayoutLabel.Text = StringTable.LayoutViewportLabelText;
					break;
				}
			}
			for (int i = 0; i < mLayouts.Count; i++)
			{
				ILayoutInfo layout = mLayouts[i];
				LayoutPaletteTreeItem item = new LayoutPaletteTreeItem();
				if (expandTree)
				{
					item.ExpandTree = true;
				}
				if (string.IsNullOrEmpty(layout.Name))
				{
					item.Text = "[" + (i + 1) + "]" + " (" + StringTable.NullStr + ")";
				}
				else
				{
					item.Text = layout.Name;
				}
				item.Tag = layout;

				if (layout.Expandable && mExpandLayout && layout.Viewports != null)
				{
					for (int j = 0; j < layout.Viewports.Count; j++)
					{
						IViewportInfo info = layout.Viewports[j];
						LayoutPaletteTreeItem subItem = new LayoutPaletteTreeItem();
						subItem.ExpandTree = true;
						if (string.IsNullOrEmpty(info.Name))
						{
							subItem.Text = "[" + (j + 1) + "]" + " (" + StringTable.NullStr + ")";
						}
						else
						{
							subItem.Text = info.Name;
						}
						subItem.Tag = info;
						item.Children.Add(subItem);
					}
				}
				else
				{
					if (layout.PageSize.IsEmpty)
					{
						if (mLayouts.Count > 1 && mLayoutsPaletteTree.RootItem.Children.Count > 0)
						{
							if (!layout.Expandable || layout.Viewports == null)
							{
								SeparatorItem separatorItem = new SeparatorItem();
								mLayoutsPaletteTree.RootItem.Children.Add(separatorItem);
							}
						}
						FillCanvasSize(layout.PageSizeUnit);
					}
				}
				mLayoutsPaletteTree.RootItem.Children.Add(item);
			}
			for (int i = 0; i < mLayoutsPaletteTree.RootItem.Children.Count; i++)
			{
				if (((LayoutPaletteTreeItem)mLayoutsPaletteTree.RootItem.Children[0]).CanSelect)
				{
					mLayoutsPaletteTree.SelectedItem = (LayoutPaletteTreeItem)mLayoutsPaletteTree.RootItem.Children[i];
					break;
				}
			}
		}

		private void FillPlotStyleTable()
		{
			mPlotStyleComboBox.Items.Add(mNoneSelectionItem);
			
			if(!mCanPlotStyle)
			{
				mPlotStyleComboBox.Enabled = false;
				return;
			}
			mCTBIndexDic.Add(0, null);

			if(GetDefaultCTBDirectory() == null)
			{
				mPlotStyleComboBox.SelectedIndex = 0;
			}
			else
			{
				AddPlotStyleFiles(GetDefaultCTBDirectory(), mDoc.PlotStyleType);
			}
			mPlotStyleComboBox.Items.Add(mBrowseSeletctionItem);
			
			foreach (ILayoutInfo layoutInfo in mLayouts)
			{
				SelectPlotStyle(layoutInfo.StyleSheet);
			}
			mPlotStyleComboBox_SelectionChangeCommitted(this, new EventArgs());
		}
		private const string kMapDefaultDirectory = "DefaultMapFileDirectory";
		
		private string GetMapDefaultDirectory(string stringId)
		{
			if(Core.DefaultsManager.HasDefault(kMapDefaultDirectory, typeof(string), stringId))
			{
				string s = (string)Core.DefaultsManager.GetDefault(kMapDefaultDirectory, typeof(string), stringId);
				if(Directory.Exists(s))
				{
					return s;
				}
			}
			return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		private const string kCTBDefaultDirectory = "DefaultCTBFileDirectory";
		private const string kDefaultCTBFileName = "DefaultCTBFileName";
		private string GetDefaultCTBDirectory()
		{
			string directory = null;
			if(Core.DefaultsManager.HasDefault(kCTBDefaultDirectory, typeof(string)))
			{
				directory = (string)Core.DefaultsManager.GetDefault(kCTBDefaultDirectory, typeof(string));
			}
			else
			{
				directory = GetPlotStyleSheetDir();
			}

			if(directory != null && Directory.Exists(directory))
			{
				return directory;
			}
			return null;
		}

		private string GetPlotStyleSheetDir()
		{
			string plotStyleSheetDir = null;
			try
			{
				RegistryKey HKCU = Registry.CurrentUser;
				RegistryKey reg = HKCU.OpenSubKey("Software\\Autodesk\\AutoCAD");


				if(reg != null)
				{
					float maxVersion = 0;
					string maxVersionString = null;
					foreach(string version in reg.GetSubKeyNames())
					{
                        if (version.Substring(0, 1) == "R" && Single.Parse(version.Substring(1).Trim()) > maxVersion)
						{
	                        maxVersion = Single.Parse(version.Substring(1).Trim());
							maxVersionString = version;
						}
                    }
                    RegistryKey reg1 = reg.OpenSubKey(maxVersionString);
 
					if(reg1 != null)
					{
						plotStyleSheetDir = FindPlotStyleSheet(reg1);
					}
				}
			}
			catch(Exception)
			{
				return null;
			}
			return plotStyleSheetDir;
		}
		private string FindPlotStyleSheet(RegistryKey registryKey)
		{
			string plotStyleSheet = null;
			try
			{
				plotStyleSheet = (string)registryKey.GetValue("PrinterStyleSheetDir", null);
				if(plotStyleSheet == null)
				{
					foreach(string strTemp in registryKey.GetSubKeyNames())
					{
						RegistryKey regTemp = registryKey.OpenSubKey(strTemp);
						if(regTemp != null)
						{
							plotStyleSheet = (string)regTemp.GetValue("PrinterStyleSheetDir", null);
							if(plotStyleSheet == null)
							{
								plotStyleSheet = FindPlotStyleSheet(regTemp);
							}
							else
							{
								return plotStyleSheet;
							}
						}
						if(plotStyleSheet != null)
						{
							return plotStyleSheet;
						}
					}
				}
			}
			catch(Exception)
			{
				return null;
			}
			return plotStyleSheet;
		}

		private void AddPlotStyleFiles(string path, PlotStyleType plotStyleType)
		{
			string extension = null;
			switch(plotStyleType)
			{
				case PlotStyleType.ColorDependent:
					extension = ".ctb";					
					break;
				case PlotStyleType.Named:
					extension = ".stb";
					break;
				default:
					return;
			}

			try
			{
				string[] fileNameArray = Directory.GetFiles(path);
				foreach(string file in fileNameArray)
				{
					if(Path.GetExtension(file).ToLower() == extension)
					{
						string fileName = Path.GetFileName(file);	
						CommonComboBoxItem commonComboBoxItem = new CommonComboBoxItem(fileName);
						mPlotStyleComboBox.Items.Add(commonComboBoxItem);
						mCTBFileDic.Add(file, mPlotStyleComboBox.Items.IndexOf(commonComboBoxItem));
						mCTBIndexDic.Add(mPlotStyleComboBox.Items.IndexOf(commonComboBoxItem), file);
					}
				}
			}
			catch(Exception)
			{
			}
		}

		private void FillDefaultStrokes()
		{
			mDefaultStrokeComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.NoneSelection));
			StyleManager.MakeCollection(Core.Scene.Document, AppearanceStyleCollectionIDs.Strokes);
			List<IAppearanceStyle> availableStrokeStyles = GetFilteredStrokeElements();
			if(availableStrokeStyles != null)
			{
				foreach(IAppearanceStyle styleNode in availableStrokeStyles)
				{
					mDefaultStrokeComboBox.CommonItems.Add(new CommonComboBoxItem(styleNode.Name));
					mDefaultStrokeDic.Add(styleNode.Name, styleNode);
				}
			}

			string defaultName = string.Empty;
			if(Core.DefaultsManager.HasDefault(kDefaultStrokeNameString, typeof(string)))
			{
				defaultName = (string)Core.DefaultsManager.GetDefault(kDefaultStrokeNameString, typeof(string));
				if(string.IsNullOrEmpty(defaultName))
				{
					defaultName = StringTable.NoneSelection;
				}
			}
			if(string.IsNullOrEmpty(defaultName) && mDefaultStrokeDic.ContainsKey("Black line stroke"))
			{
				defaultName = "Black line stroke";
			}
		    if(!string.IsNullOrEmpty(defaultName) && (mDefaultStrokeDic.ContainsKey(defaultName) || GetIndexByName(defaultName) != -1))
			{
				mDefaultStrokeComboBox.SelectedIndex = GetIndexByName(defaultName);
			}
			else
			{
				mDefaultStrokeComboBox.SelectedIndex = 0;
			}
			mDefaultStrokeComboBox_SelectionChangeCommitted(this, new EventArgs());					
		}
        public const string kDefaultStrokeNameString = "DefaultStrokeName";
		private int GetIndexByName(string name)
		{
			for(int i = mDefaultStrokeComboBox.CommonItems.Count -1; i >= 0; i--)
			{
				if(mDefaultStrokeComboBox.CommonItems[i].Text == name)
				{
					return i;
				}
			}
			return -1;
		}

		private void AutoSelectUnit()
		{
			if(mUnitComboBox == null || mUnitComboBox.Items.Count < 1)
				return;
			AUnitsConverter selectedLayoutUnit = mSelectedLayout.LengthUnitConverter;
			if(selectedLayoutUnit == null)
			{
				mUnitComboBox.SelectedIndex = 0;
				return;
			}
			for(int i = 0; i < mUnitComboBox.Items.Count; i++)
			{
				AUnitsConverter converter = (mUnitComboBox.Items[i] as CommonTextItem).Tag as AUnitsConverter;
				if(converter.GetType().ToString() == selectedLayoutUnit.GetType().ToString())
				{
					mUnitComboBox.SelectedIndex = i;
					return;
				}
			}
		}


		private void FillUnits()
		{
			ArrayList lengthConverters = Core.UnitsManager.GetConverters(Units.kLength);
			foreach(AUnitsConverter converter in lengthConverters)
			{
                if (converter == Core.UnitsManager.PicasConverter ||
                    converter == Core.UnitsManager.PointsConverter)
                    continue;
				mUnitComboBox.CommonItems.Add(new CommonTextItem(converter.Name, converter));
                if (converter == Core.UnitsManager.InchesConverter)
                    mUnitComboBox.SelectedIndex = mUnitComboBox.Items.Count -  1;
			}			
			
		}

		private void FillCanvasSize(PageSizeUnits pageSizeUnit)
		{
			mCanvasSizeComboBox.Items.Clear();
			AUnitsConverter pageUnit = null;
			PageSizeUnits unit = PageSizeUnits.Inches;
			switch(pageSizeUnit)
			{
				case PageSizeUnits.Millimeters:	
				case PageSizeUnits.Meter:	
					pageUnit = Core.UnitsManager.MillimetersConverter;
					unit = PageSizeUnits.Millimeters;
					break;
				case PageSizeUnits.Inches:
				default:
					pageUnit = Core.UnitsManager.InchesConverter;
					unit = PageSizeUnits.Inches;
					break;
			}
            if (Canvas.CanvasList.Count > 0 && Canvas.CanvasList[0].CanvasUnit != unit)
            {
                Canvas.CanvasList.Clear();
            }
			if(Canvas.CanvasList.Count == 0)
			{
				foreach(CanvasSize cs in CanvasDefaults.AvailableCanvasSizes)
				{
					float width = pageUnit.ConvertTo(cs.Width);
					float height = pageUnit.ConvertTo(cs.Height);
					if(mOrientation == Orientation.Landscape && width < height
						|| mOrientation == Orientation.Portrait && width > height)
					{
						float temp = width;
						width = height;
						height = temp;
					}
					CanvasInfo canvasInfo = new CanvasInfo(cs.Name, width, height, unit);
					Canvas.CanvasList.Add(canvasInfo);
				}
			}
			int canvasIndex = -1;
			if(!string.IsNullOrEmpty(Core.Scene.Document.CanvasName))
			{
				canvasIndex = FindCanvasSize(Core.Scene.Document.CanvasName);
			}
			if(canvasIndex < 0)
			{
				//custom
				SizeF canvasSizeF  = Core.Scene.Document.PageSize;
				if(mOrientation == Orientation.Landscape && canvasSizeF.Width < canvasSizeF.Height
					|| mOrientation == Orientation.Portrait && canvasSizeF.Width > canvasSizeF.Height)
				{
					canvasSizeF = new SizeF(canvasSizeF.Height, canvasSizeF.Width);
				}
				canvasIndex = AddCustomCanvasSize(pageUnit.ConvertTo(canvasSizeF.Width), 
												  pageUnit.ConvertTo(canvasSizeF.Height), 
												  unit);
			}

			UpdateCanvasSize();
			mCanvasSizeComboBox.SelectedIndex = canvasIndex;
			mCanvasSizeComboBox_SelectionChangeCommitted(this, new EventArgs());
			return;
		}

		private void CheckSelection()
		{
			if (mSelectedLayout.PageSize.IsEmpty && mSelectedLayout.SetPageSize && mCanSetPageSize)
			{
				if(!mCanvasSizeGroupBox.Visible)
				{
					mCanvasSizeGroupBox.Visible = true;
				}
                switch (mOrientation)
				{                
					case Orientation.Landscape:
                        mLandscapeButton.PerformClick();
                        break;
					case Orientation.Portrait:
                        mPortraitButton.PerformClick();
						break;
				}
			}
			else
			{
				mCanvasSizeGroupBox.Visible = false;
			}
		}

		private void DisplayPagesize(IPreviewable previewable)
		{
			
			if(previewable == null) return;
			ILayoutInfo info = mSelectedLayout;
			string unit = string.Empty;
			switch(PageSizeUnit)
			{
				case PageSizeUnits.Inches:
					unit = Core.UnitsManager.InchesConverter.AbbreviativeName;
					break;
				case PageSizeUnits.Millimeters:
					unit = Core.UnitsManager.MillimetersConverter.AbbreviativeName;
					break;
				case PageSizeUnits.Meter:
					unit = Core.UnitsManager.MetersConverter.AbbreviativeName;
					break;
				case PageSizeUnits.Pixels:
					unit = StringTable.PixelUnitAbbrName;
					break;
			}
			mPreviewInfoPanel.SuspendLayout();
			mLayoutNameLabel.Text = info.Name;
			if (previewable is IViewportInfo)
			{
				mViewportNameLabel.Visible = true;
				mViewportNameLabel.Text = previewable.Name;
			}
			else
			{
				mViewportNameLabel.Visible = false;
				mViewportNameLabel.Text = null;
			}
            SizeF pageSize = info.PageSize;
            if (pageSize.IsEmpty)
                pageSize = LayoutSize;
			string width = System.Math.Round(pageSize.Width, mDecimalPlaces).ToString() + unit;
			string height = System.Math.Round(pageSize.Height, mDecimalPlaces).ToString() + unit;
			mPageSizeLabel.Text = width + " x " + height + "\n" + StringTable.UnitsString + DrawingUnit.Name;
			if(mViewportNameLabel.Visible)
			{
				mPageSizeLabel.Height = mPreviewPanel.ClientSize.Height - mPreviewInfoPanel.Location.Y - mViewportNameLabel.Height - mViewportNameLabel.Location.Y-20;
			}
			else
			{
				mPageSizeLabel.Height = mPreviewPanel.ClientSize.Height - mPreviewInfoPanel.Location.Y - mLayoutNameLabel.Height - mLayoutNameLabel.Location.Y-20;
			}
			mPreviewInfoPanel.ResumeLayout(true);
		}

		private void UpdateCanvasSize()
		{
			mCanvasSizeComboBox.Items.Clear();
			foreach(CanvasInfo info in Canvas.CanvasList)
			{
				if((mOrientation == Orientation.Landscape && info.CanvasWidth < info.CanvasHeight) ||
				    mOrientation == Orientation.Portrait && info.CanvasWidth > info.CanvasHeight )
				{
					float tempSize = info.CanvasWidth;
					info.CanvasWidth = info.CanvasHeight;
					info.CanvasHeight = tempSize;
				}
				string width = System.Math.Round(info.CanvasWidth, mDecimalPlaces).ToString();
				string height = System.Math.Round(info.CanvasHeight, mDecimalPlaces).ToString();
				mCanvasSizeComboBox.CommonItems.Add(new CommonComboBoxItem(info.CanvasName 
					+ " (" + width + " x " + height + " " + info.CanvasUnitName + ")"));
			}
			mCanvasSizeComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.CustomSelection));
		}

		private int FindCanvasSize(float width, float height, PageSizeUnits unit)
		{
			for (int i = 0; i < Canvas.CanvasList.Count; ++i)
			{
                if (System.Math.Round(width, mDecimalPlaces) == System.Math.Round(Canvas.CanvasList[i].CanvasWidth, mDecimalPlaces) &&
                    System.Math.Round(height, mDecimalPlaces) == System.Math.Round(Canvas.CanvasList[i].CanvasHeight, mDecimalPlaces) &&
					unit == Canvas.CanvasList[i].CanvasUnit)
				{
					return i;
				}
			}
			return -1;
		}

		private int FindCanvasSize(string canvasName)
		{
			for (int i = 0; i < Canvas.CanvasList.Count; ++i)
			{
				if (Canvas.CanvasList[i].CanvasName == canvasName)
				{
					return i;
				}
			}
			return -1;
		}
	
		private int AddCustomCanvasSize(float width, float height, PageSizeUnits unit)
		{
			int index = FindCanvasSize(width, height, unit);
			if(index > -1)
			{
			    return index;
			}

			int temp = 1;
			for(int i = 0; i < Canvas.NameCount.Count; i++)
			{
				if(temp == Canvas.NameCount[i])
				{
					temp ++;
				}
				else
				{
					if((i - 1) < 0)
					{
						temp = 1;
						break;
					}  
					temp = Canvas.NameCount[i - 1] + 1;
					break;			
				}
			}

			if(Canvas.NameCount.Count != 0)
			{
				if(temp == Canvas.NameCount[Canvas.NameCount.Count-1])
				{
					temp ++;
				}
			}

			Canvas.NameCount.Add(temp);
			Canvas.NameCount.Sort();
			string newCanvasName = StringTable.CustomCanvasName + temp.ToString();
			CanvasInfo info = new CanvasInfo(newCanvasName, width, height, unit);
			Canvas.CanvasList.Add(info);
			return Canvas.CanvasList.Count - 1;
		}

		private void SetCustomCanvas()
		{
			SizeF pageSize;
            PageSizeUnits unit;
            if (mSelectedLayout.PageSize != SizeF.Empty)
            {
                pageSize = LayoutSize;
                unit = mSelectedLayout.PageSizeUnit;
            }
            else
            {
                pageSize = new SizeF(Canvas.CanvasList[mSelectedCanvasSizeIndex].CanvasWidth, Canvas.CanvasList[mSelectedCanvasSizeIndex].CanvasHeight);
                unit = Canvas.CanvasList[mSelectedCanvasSizeIndex].CanvasUnit;
            }
			CustomCanvasSize customCanvasSize = new CustomCanvasSize(mOrientation,pageSize, unit);
			if(customCanvasSize.ShowDialog() == DialogResult.OK)
			{
				int newCanvasIndex = AddCustomCanvasSize(customCanvasSize.CanvasWidth, customCanvasSize.CanvasHeight, customCanvasSize.CanvasUnit);
				if(newCanvasIndex > -1 && newCanvasIndex < mCanvasSizeComboBox.Items.Count - 1)
				{
					mCanvasSizeComboBox.SelectedIndex = newCanvasIndex;
					DisplayPagesize(SelectedLayout);
				}
				else
				{
					mCanvasSizeComboBox.CommonItems.Insert(mCanvasSizeComboBox.Items.Count - 1, 
						new CommonComboBoxItem(Canvas.CanvasList[newCanvasIndex].CanvasName 
						+ " (" + System.Math.Round(customCanvasSize.CanvasWidth, mDecimalPlaces).ToString() + " x " + System.Math.Round(customCanvasSize.CanvasHeight, mDecimalPlaces).ToString() 
						+ " " + customCanvasSize.CanvasUnit.ToString() + ")"));
					mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mCanvasSizeComboBox.Items.Count - 2];
					DisplayPagesize(SelectedLayout);
					mTrashButton.Visible = true;
				}
			}
			else
			{
				mTrashButton.Visible = mSelectedCanvasSizeIndex >= CanvasDefaults.AvailableCanvasSizes.Count;
				mCanvasSizeComboBox.SelectedIndex = mSelectedCanvasSizeIndex;
			}
		}

		#region -- UIEvent --
		private void mRightArrowbutton_Click(object sender, EventArgs e)
		{
            IsCollapsed = !IsCollapsed;
		}

		private void mRightArrowbutton_MouseHover(object sender, EventArgs e)
		{
            if (IsCollapsed)
				mRightArrowbutton.Image = mExpandHigh;
			else
				mRightArrowbutton.Image = mCollapseHigh;
		}

		private void mRightArrowbutton_MouseLeave(object sender, EventArgs e)
		{
            if (IsCollapsed)
				mRightArrowbutton.Image = mExpand;
			else
				mRightArrowbutton.Image = mCollapse;
		}

		private void BlockMapChooserOnDefaultDirectoryChanged(object sender, EventArgs e)
		{
			Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "BlockSubMapFile", mBlockMapChooser.DefaultDirectory);
		}
		private void StyleMapChooserOnDefaultDirectoryChanged(object sender, EventArgs e)
		{
			Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "StyleMapFile", mStyleMapChooser.DefaultDirectory);
		}

		private void OpenLayoutDialog_Paint(object sender, PaintEventArgs e)
		{
			Rectangle rectangle;
			Point point = mLayoutsPaletteTree.Location;
			rectangle = new Rectangle(point.X - 2, 
                mLayoutsPaletteTree.Location.Y - 2, mLayoutsPaletteTree.Size.Width + 3, 
                mLayoutsPaletteTree.Size.Height + 3);
			e.Graphics.DrawRectangle(new Pen(Color.FromArgb(127,157, 185)), rectangle);
		}

		private void mLayoutsPaletteTree_SelectedItemChanged(object sender, EventArgs e)
		{
			LayoutPaletteTreeItem t = mLayoutsPaletteTree.SelectedItem;
			if(t == null) return;
			if(t.Parent == mLayoutsPaletteTree.RootItem)
			{
                ILayoutInfo currLayout = t.Tag as ILayoutInfo;
                if (currLayout == null || (object)SelectedLayout == currLayout && SelectedViewport == null)
                    return;
				mSelectedLayout = t.Tag as ILayoutInfo;
				mSelectedViewport = null;
                RemoveHiddenLines = mSelectedLayout.UseHLR;
                if (RemoveHiddenLines)
                {
                    mHLROptionPanel.ShowIntersectingEdges = true;
                    mHLROptionPanel.DisplayContourLines = false;
                }
				CheckSelection();
				mPreviewPanel.Visible = true;
				if(mPreviewBox != null)
				{
					mPreviewBox.Image = ((IPreviewable)t.Tag).Preview;
				}
			}
			else
			{
				if(mSelectedViewport == (IViewportInfo)t.Tag)
					return;
				mSelectedViewport = t.Tag as IViewportInfo;
				mSelectedLayout = t.Parent.Tag as ILayoutInfo;
				RemoveHiddenLines = mSelectedViewport.UseHLR;
                CheckSelection();
			}	
			AutoSelectUnit();
			DisplayPagesize(((IPreviewable)t.Tag));
            if (mPlotStyleComboBox.Enabled && mPlotStyleComboBox.Items.Count > 0)
				SelectPlotStyle(mSelectedLayout.StyleSheet);
			if(mPreviewBox != null)
			{
				mPreviewBox.Image = ((IPreviewable)t.Tag).Preview;
			}
		}

		private void mLayoutsPaletteTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			LayoutPaletteTreeItem i = (LayoutPaletteTreeItem)mLayoutsPaletteTree.RootItem.FindItem(e, mLayoutsPaletteTree.ScrollOffset, 0);
			if(i != null)
			{
				mOKButton.PerformClick();
			}
		}

		private Point mLastCursorPosition = Point.Empty;

    	private void mLayoutsPaletteTree_MouseLeave(object sender, EventArgs e)
		{
            if (mTip != null)
		    {
		        mTip.Hide(this);
		        mTip.Active = false;
		    }
		}

		private void mLayoutsPaletteTree_MouseMove(object sender, MouseEventArgs e)
		{
            Point cursorPosition = Cursor.Position;
            if (cursorPosition == mLastCursorPosition)
                return;
            mLastCursorPosition = cursorPosition;
			LayoutPaletteTreeItem t = (LayoutPaletteTreeItem)mLayoutsPaletteTree.RootItem.FindItem(e, mLayoutsPaletteTree.ScrollOffset, 0);
			if(t != null && t.Tag != null)
			{
				IPreviewable layoutOrViewportInfo = t.Tag as IPreviewable;
				if(layoutOrViewportInfo != null)
				{
					string tipStr = layoutOrViewportInfo.Name;
					mTipLabel.Text = tipStr;
					if(mTipLabel.Width > t.TextWidth)
					{
						if(mTip == null)
						{
							mTip = new ToolTip();
							V12ToolTip.InitializeToolTipStyle(mTip);
						}
						mTip.Active = true;
						int tipX;
						if(!t.ExpandTree)
						{
							tipX = kTipLeftMargin;
						}
						else
						{
							tipX = kTipLeftMargin + kTipMargin + t.ItemLevel * kLevelOffset;
						}
						Point mousePressPoint = new Point(e.X, e.Y - mLayoutsPaletteTree.ScrollOffset);
						Rectangle rectangle = (Rectangle)t.Rect;
						if(rectangle.Contains(mousePressPoint))
						{
							int tipY = t.Rect.Location.Y + mLayoutsPaletteTree.ScrollOffset + t.Height;
							mTip.Show(tipStr, mLayoutsPaletteTree, new Point(tipX, tipY), 5000);
							
						}
					}
					else
					{
                        if (mTip != null)
                        {
                            mTip.Hide(this);
                            mTip.Active = false;
                        }
					}
				}
			}
		}

		private void mLandscapeButton_Click(object sender, EventArgs e)
		{
			mLandscapeButton.FlatAppearance.BorderColor = Color.FromArgb(127,157, 185);
			mLandscapeButton.FlatAppearance.BorderSize = 1;
			mPortraitButton.FlatAppearance.BorderColor = BackColor;
			mPortraitButton.FlatAppearance.BorderSize = 0;
			if(mOrientation == Orientation.Landscape)
				return;
			mOrientation = Orientation.Landscape;
			UpdateCanvasSize();
            if (mSelectedCanvasSizeIndex == mCanvasSizeComboBox.Items.Count - 1)
            {
                mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
            }
            else
                mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mSelectedCanvasSizeIndex];
            DisplayPagesize(mSelectedLayout);
		}

		private void mTrashButton_Click(object sender, EventArgs e)
		{
			if(mCanvasSizeComboBox.SelectedIndex < CanvasDefaults.AvailableCanvasSizes.Count || 
                mCanvasSizeComboBox.SelectedIndex == Canvas.CanvasList.Count)
				return;
			if(V12MessageBox.Show(StringTable.DeleteCanvasSizeWarning, StringTable.WarningMessageTitle, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning)==DialogResult.Yes)
			{
				Canvas.CanvasList.Remove(Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex]);
				int nameNub = int.Parse(mCanvasSizeComboBox.SelectedItem.ToString().Substring(7, 1));
				Canvas.NameCount.Remove(nameNub);

				mCanvasSizeComboBox.CommonItems.Remove(mCanvasSizeComboBox.SelectedCommonItem);
				mCanvasSizeComboBox.SelectedCommonItem = mCanvasSizeComboBox.CommonItems[0];
				mTrashButton.Visible = false;
			}
		}

		private void mOKButton_Click(object sender, EventArgs e)
		{
			if(SelectedLayout != null)
			{
			    SizeF layoutSize = LayoutSize;
				Core.DefaultsManager.SetDefault("CanvasUnit", typeof(PageSizeUnits), PageSizeUnit);
				string defaultStrokeName = string.Empty;
				if(DefaultStroke != null)
				{
					defaultStrokeName = DefaultStroke.Name;
				}
				Core.DefaultsManager.SetDefault(kDefaultStrokeNameString, typeof(string), defaultStrokeName);
				DialogResult = DialogResult.OK;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
		}

        private void mCanvasSizeComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{		
			if(mCanvasSizeComboBox.SelectedIndex < CanvasDefaults.AvailableCanvasSizes.Count)
			{
				mTrashButton.Visible = false;
			}
			else
			{
				mTrashButton.Visible = true;
			}
			
			if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
			{
				mTrashButton.Visible = false;
				SetCustomCanvas();
			}
			else
			{
				DisplayPagesize(SelectedLayout);
			}
            mSelectedCanvasSizeIndex = mCanvasSizeComboBox.SelectedIndex;
		}

		private void mPortraitButton_Click(object sender, EventArgs e)
		{
			mPortraitButton.FlatAppearance.BorderColor = Color.FromArgb(127,157, 185);
			mPortraitButton.FlatAppearance.BorderSize = 1;
			mLandscapeButton.FlatAppearance.BorderColor = BackColor;
			mLandscapeButton.FlatAppearance.BorderSize = 0;
			if(mOrientation == Orientation.Portrait)
				return;
			mOrientation = Orientation.Portrait;
			UpdateCanvasSize();
            if (mSelectedCanvasSizeIndex == mCanvasSizeComboBox.Items.Count - 1)
            {
                mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
            }
            else
                mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mSelectedCanvasSizeIndex];
            DisplayPagesize(mSelectedLayout);
		}

		private void mDefaultStrokeComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if(mDefaultStrokeComboBox.SelectedIndex == 0)
			{
				mDefaultStroke = null;
			}
			else
			{		
				mDefaultStroke = mDefaultStrokeDic[mDefaultStrokeComboBox.SelectedCommonItem.Text];
			}
		}

		private void mPlotStyleComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			int browseIndex = mPlotStyleComboBox.Items.IndexOf(mBrowseSeletctionItem);
			if(browseIndex >= 0 && mPlotStyleComboBox.SelectedIndex == browseIndex)
			{
                var openFileDialog = new LANDEFEN.UI.UILib.FileDialog.OpenFileDialog();
				openFileDialog.RestoreDirectory = true;
				string directory = GetDefaultCTBDirectory();
				if(directory != null)
				{
					openFileDialog.InitialDirectory = directory;
				}
                string filter = null;
				switch(mDoc.PlotStyleType)
				{
					case PlotStyleType.ColorDependent:
                        filter = StringTable.CTBFileFilter + " (*.ctb)|*.ctb";
						break;
					case PlotStyleType.Named:
                        filter = StringTable.STBFileFilter + " (*.stb)|*.stb";
						break;
					default:
						return;
				}

				openFileDialog.Filter = filter;
				if(openFileDialog.ShowDialog() == DialogResult.OK)
				{
					string fileName = openFileDialog.FileName;
					string directoryName = Path.GetDirectoryName(fileName);
					Core.DefaultsManager.SetDefault(kCTBDefaultDirectory, typeof(string), directoryName);
					if(!mCTBFileDic.ContainsKey(fileName))
					{
						string temp = Path.GetFileName(fileName);
						CommonComboBoxItem cmbItem = new CommonComboBoxItem(temp);
						mPlotStyleComboBox.Items.Insert(mPlotStyleComboBox.Items.Count - 1, cmbItem);
						mCTBFileDic.Add(fileName, mCTBIndexDic.Count);
						mCTBIndexDic.Add(mCTBIndexDic.Count, fileName);
					}
					mPlotStyleComboBox.SelectedIndex = mCTBFileDic[fileName];
				}
				else
				{
					if(mPlotStyleFileName != null)
					{
						mPlotStyleComboBox.SelectedIndex = mCTBFileDic[mPlotStyleFileName];
					}
					else
					{
						mPlotStyleComboBox.SelectedIndex = 0;
					}
				}
			}
			mPlotStyleFileName = mCTBIndexDic[mPlotStyleComboBox.SelectedIndex];
		}

		#endregion

		#region -- Icon --
		private Image mTrash = null;
		private Image mLandscape = null;
		private Image mPortrait = null;
		private Image mExpand = null;
		private Image mExpandHigh = null;
		private Image mCollapse = null;
		private Image mCollapseHigh = null;
		#endregion

        public static List<IAppearanceStyle> GetFilteredStrokeElements()
        {
            var document = Core.Scene.Document;
            if (document == null)
                return null;
            IAppearanceStyleCollection strokeCollection = StyleManager.MakeCollection(document, AppearanceStyleCollectionIDs.Strokes);
            if (strokeCollection == null)
                return null;
            List<IAppearanceStyle> availableStrokeStyles = new List<IAppearanceStyle>();
            CountPipelineConnections countUsedByFills = new CountPipelineConnections();
            foreach (IAppearanceStyle styleNode in strokeCollection)
            {
                countUsedByFills.mNumStrokesAndFills = 0;
                AppearanceTraverserForward.Traverse((IPipelineConnections)styleNode, countUsedByFills);
                if (countUsedByFills.mNumStrokesAndFills <= 1)
                    availableStrokeStyles.Add(styleNode);
            }

            foreach (string styleName in StylesInImpressionToolbar)
            {
                int index = availableStrokeStyles.FindIndex(delegate(IAppearanceStyle node) { return node.Name == styleName; });
                if (index > -1)
                {
                    IAppearanceStyle styleNode = availableStrokeStyles[index];
                    availableStrokeStyles.RemoveAt(index);
                    availableStrokeStyles.Insert(0, styleNode);
                }
            }

            return availableStrokeStyles;
        }

        private static List<string> StylesInImpressionToolbar
        {
            get
            {
                if (msStylesInImpressionToolbar == null)
                {
                    msStylesInImpressionToolbar = new List<string>();
                    msStylesInImpressionToolbar.Add("Wiggle pen stroke");
                    msStylesInImpressionToolbar.Add("Heavy wiggle pen stroke");
                    msStylesInImpressionToolbar.Add("Soft pencil stroke");
                    msStylesInImpressionToolbar.Add("Hard pencil stroke");
                    msStylesInImpressionToolbar.Add("Brown pencil stroke");
                    msStylesInImpressionToolbar.Add("Wiggle pencil stroke");
                    msStylesInImpressionToolbar.Add("Heavy wiggle pencil stroke");
                }
                return msStylesInImpressionToolbar;
            }
        }
        private static List<string> msStylesInImpressionToolbar;

        private class CountPipelineConnections : AppearanceVisitor
        {
            public int mNumStrokesAndFills;

            public override TraversalAction PreVisitConnection(IPipelineConnections p, int connection)
            {
                PipelineConnection conn = p.Connections[connection];
                if (conn.ForDisplay || conn.Connection == null)
                    return TraversalAction.Continue;
                if (conn.Connection.ClassDesc.Category.ID == StyleManager.EffectsCategory)
                    return TraversalAction.Continue;
                else if (conn.Connection.ClassDesc.Category.ID == StyleManager.StrokesCategory)
                    mNumStrokesAndFills++;
                else if (conn.Connection.ClassDesc.Category.ID == StyleManager.FillsCategory)
                    mNumStrokesAndFills++;
                return TraversalAction.Continue;
            }
        }

        private void OpenLayoutDialog_Load(object sender, EventArgs e)
        {
            CheckSelection();
        }

        private void HelpButtonClickedHandler(object sender, CancelEventArgs e)
        {
            ShowHelpTopic();
        }

        private void HelpRequestedHandler(object sender, HelpEventArgs hlpevent)
        {
            ShowHelpTopic();
            hlpevent.Handled = true;
        }

        private bool mUseBlockSubstitutionMap = true;
        private CommonComboBoxItem mNoneSelectionItem = new CommonComboBoxItem(StringTable.NoneSelection);
        private CommonComboBoxItem mBrowseSeletctionItem = new CommonComboBoxItem(StringTable.BrowseSelection);
        private int mDecimalPlaces = 2;
        private IMultiLayoutDoc mDoc = null;
        private IViewportInfo mSelectedViewport = null;
        private ILayoutInfo mSelectedLayout = null;
        private PreviewInfoCollection<ILayoutInfo> mLayouts = null;
        private Orientation mOrientation;
        private bool mCanSetPageSize = false;
        private bool mExpandLayout = false;
        private int mSelectedCanvasSizeIndex = 0;
        private Dictionary<string, int> mCTBFileDic = null;
        private Dictionary<int, string> mCTBIndexDic = null;
        private Dictionary<string, IAppearanceStyle> mDefaultStrokeDic = null;
        private bool mCanPlotStyle = false;
        private string mPlotStyleFileName = null;
        private IAppearanceStyle mDefaultStroke = null;
        
		private bool mIsCollapsed = false;

		private bool mNeedMappingOptions = true;


	}
		#endregion
	
}

/*
 * A DWG import wizard page that lets the user pick a canvas size and orientation for opening the
 * model space, then stores that choice in the shared wizard context. Init fills the size combo box
 * from the static Canvas.CanvasList, rebuilding that list from CanvasDefaults when it is empty or
 * in a different unit, and selects the document's canvas by name or by a custom entry made from
 * its page size. Combo index i matches CanvasList[i], and the last combo item is the Custom entry,
 * which opens a dialog. Orientation clicks and combo commits refresh the summary panel and
 * mContext.SelectedCanvasInfo; Prepare also sets the selected layout and clears the viewport. Use
 * the context constructor before Init or Prepare, since both rely on mSummaryPanel.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.UILib.OpenImportDialog;

#endregion

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
	public class OpenModelSpaceControl : UserControl
	{
		#region Private Variables

		/// <summary>
		/// Shared wizard state: MultiLayoutDoc is read from it, and the chosen layout, canvas and
		/// viewport are written back to it.
		/// </summary>
		private DWGImportWizardContext mContext;
		/// <summary>
		/// First layout flagged IsModelSpace, or null. When it is set and has a non-empty PageSize,
		/// that size and unit override the combo selection.
		/// </summary>
		private ILayoutInfo mModelSpace;
		private SummaryPanel mSummaryPanel;

		private Orientation mOrientation;
		/// <summary>
		/// Last committed combo index. It restores the selection after the custom dialog is
		/// cancelled or the list is rebuilt for a new orientation.
		/// </summary>
		private int mSelectedCanvasSizeIndex;
		/// <summary>
		/// Digits used to round sizes when comparing and labelling them. It stays 2 until
		/// Initialize reads it from the document's length converter.
		/// </summary>
		private int mDecimalPlaces = 2;
		#endregion

		/// <summary>
		/// Shared bitmaps, used both on the orientation buttons and as the summary image.
		/// </summary>
		private static readonly Image msLandscape = (new V12Icon("IW-Landscape_Pane_16.png", 0,
			16, 14)).Bitmap;

		private static readonly Image msPortrait = (new V12Icon("IW-Portrait_Pane_16.png", 0, 12,
			16)).Bitmap;
		private SimpleTextEntry mModelSpaceSummaryEntry;
		private TextImageEntry mCanvasSummaryEntry;

		#region Constructors

		/// <summary>
		///
		///     Constructor
		///
		/// </summary>
		public OpenModelSpaceControl()
		{
			// The parameterless path leaves mContext and mSummaryPanel null, so Init and Prepare
			// cannot run on an instance built this way alone.
			InitializeComponent();
			WireEvent();
		}

		/// <summary>
		///
		///     Constructor with DWGImportWizardContext
		///
		/// </summary>
		/// <param name="context"></param>
		/// <param name="summary"></param>
		public OpenModelSpaceControl(DWGImportWizardContext context, SummaryPanel summary)
			: this()
		{
			mContext = context;
			// GetModelSpace reads mContext, so it has to follow the assignment above.
			mModelSpace = GetModelSpace();
			mSummaryPanel = summary;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// 	Prepare DWGImport for finish
		/// </summary>
		public void Prepare()
		{
			// AddSummaryEntries clears the panel and creates fresh entries that UpdateSummaryPanel
			// then fills. If nothing is selected in the combo, the entries stay empty.
			AddSummaryEntries();
			mSummaryPanel.SuspendLayout();
			UpdateSummaryPanel();
			mSummaryPanel.ResumeLayout();
			// CanvasInfo builds a new object from LayoutSize, PageSizeUnit and CanvasName.
			mContext.SelectedLayout = GetModelSpace();
			mContext.SelectedCanvasInfo = CanvasInfo;
			mContext.SelectedViewport = null;
		}

		/// <summary>
		///     Reset the page
		/// </summary>
		public void Reset()
		{
			Init();
		}

		/// <summary>
		///     Reinitialize the page
		/// </summary>
		public void Init()
		{
			// Initialize must come before FillCanvasSizeComboBox, because filling uses
			// mOrientation for swapping and mDecimalPlaces for rounding and labels.
			AddSummaryEntries();
			Initialize();
			// fill in page size combobox
			FillCanvasSizeComboBox();
		}
		#endregion

		private void AddSummaryEntries()
		{
			mSummaryPanel.SuspendLayout();
			mSummaryPanel.Clear();
			mModelSpaceSummaryEntry = mSummaryPanel.AddSingleLineText();
			mCanvasSummaryEntry = mSummaryPanel.AddTextImage();
			mSummaryPanel.ResumeLayout();
		}

		#region Private/Protected

		// get the original model space page size
		private SizeF LayoutSize
		{
			get
			{
				// Falls back to 11 x 8.5 when there is neither a model space page size nor a combo
				// selection.
				SizeF lSize = new SizeF(11, 8.5f);
				if (mModelSpace != null && mModelSpace.PageSize != SizeF.Empty)
				{
					lSize = mModelSpace.PageSize;
				}
				else if (mCanvasSizeComboBox.SelectedIndex != -1)
				{
					// Reading this property can change the UI. If the Custom slot is selected, the
					// combo is moved to index 0 before the size is read.
					if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
					{
						mCanvasSizeComboBox.SelectedIndex = 0;
					}

					lSize = new SizeF(Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasWidth,
						Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasHeight);
				}

				return lSize;
			}
		}

		// Gets the original model space page size unit
		private PageSizeUnits PageSizeUnit
		{
			get
			{
				PageSizeUnits lUnit = PageSizeUnits.Inches;
				if (mModelSpace != null && mModelSpace.PageSize != SizeF.Empty)
				{
					lUnit = mModelSpace.PageSizeUnit;
				}
				else if (mCanvasSizeComboBox.SelectedIndex != -1)
				{
					// Same side effect as LayoutSize: a selected Custom slot is reset to index 0.
					if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
					{
						mCanvasSizeComboBox.SelectedIndex = 0;
					}

					lUnit = Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasUnit;
				}

				return lUnit;
			}
		}

		// Gets the name of the selected canvas size
		private string CanvasName
		{
			get
			{
				// Returns null when the model space supplies the page size, when nothing is
				// selected, or when the Custom slot is selected.
				if ((mModelSpace == null || mModelSpace.PageSize.IsEmpty) && mCanvasSizeComboBox.SelectedIndex >= 0 &&
					mCanvasSizeComboBox.SelectedIndex < mCanvasSizeComboBox.Items.Count - 1)
				{
					return Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasName;
				}

				return null;
			}
		}

		// Gets selected CanvasInfo
		private CanvasInfo CanvasInfo
		{
			get
			{
				return new CanvasInfo(CanvasName, LayoutSize.Width, LayoutSize.Height, PageSizeUnit);
			}
		}

		// Get the model space        
		private ILayoutInfo GetModelSpace()
		{
			ILayoutInfo lLayout = null;

			// Stops at the first layout flagged as model space.
			foreach (ILayoutInfo lLayoutInfo in mContext.MultiLayoutDoc.Layouts)
			{
				if (lLayoutInfo.IsModelSpace)
				{
					lLayout = lLayoutInfo;
					break;
				}
			}
			return lLayout;
		}

		private void Initialize()
		{
			// decimal points
			mDecimalPlaces = Core.Scene.Document.LengthConverter.DecimalPlaces;
			// Set orientation
			SizeF lOrient = Core.Scene.Document.PageSize;

			// A square page counts as landscape.
			if (lOrient.Width >= lOrient.Height)
			{
				mOrientation = Orientation.Landscape;
			}
			else
			{
				mOrientation = Orientation.Portrait;
			}


			switch (mOrientation)
			{
				case Orientation.Landscape:
					mLandscapeButton.Toggle = true;
					mPortraitButton.Toggle = false;
					break;
				case Orientation.Portrait:
					mPortraitButton.Toggle = true;
					mLandscapeButton.Toggle = false;
					break;
				default:
					break;
			}

			mPortraitButton.Image = msPortrait;
			V12ToolTip.AttachTipToControl(mPortraitButton, UILib.StringTable.GetString("PortraitString"));
			mLandscapeButton.Image = msLandscape;
			V12ToolTip.AttachTipToControl(mLandscapeButton, UILib.StringTable.GetString("LandscapeString"));
		}

		private void FillCanvasSizeComboBox()
		{
			mCanvasSizeComboBox.Items.Clear();
			// converter
			AUnitsConverter lConverter;

			// get converter and unit
			PageSizeUnits lUnit;
			// Meter is folded into millimetres, and every other unit falls back to inches. Only
			// these two units ever end up in the list built here.
			switch (mModelSpace != null ? mModelSpace.PageSizeUnit : PageSizeUnits.Inches)
			{
				case PageSizeUnits.Millimeters:
				case PageSizeUnits.Meter:
					lConverter = Core.UnitsManager.MillimetersConverter;
					lUnit = PageSizeUnits.Millimeters;
					break;
				default:
				case PageSizeUnits.Inches:
					lConverter = Core.UnitsManager.InchesConverter;
					lUnit = PageSizeUnits.Inches;
					break;
			}

			// if unit mismatch remove all canvas possiblities
			if (Canvas.CanvasList.Count > 0 && Canvas.CanvasList[0].CanvasUnit != lUnit)
			{
				// Clearing removes earlier custom sizes as well, while Canvas.NameCount is left as
				// it is.
				Canvas.CanvasList.Clear();
			}

			// Fill in if empty
			if (Canvas.CanvasList.Count == 0)
			{
				// Each default is converted and then swapped to match the orientation. For
				// example, in landscape an 8.5 x 11 entry becomes 11 x 8.5.
				foreach (CanvasSize lCSize in CanvasDefaults.AvailableCanvasSizes)
				{
					float lWidth = lConverter.ConvertTo(lCSize.Width);
					float lHeight = lConverter.ConvertTo(lCSize.Height);

					// change size according to orientation
					if ((mOrientation == Orientation.Landscape && lWidth < lHeight)
						|| (mOrientation == Orientation.Portrait && lWidth > lHeight))
					{
						float tmp = lWidth;
						lWidth = lHeight;
						lHeight = tmp;
					}

					// temp canvasinfo
					CanvasInfo lCanvasInfo = new CanvasInfo(lCSize.Name, lWidth, lHeight, lUnit);
					// add to canvas possibilities list
					Canvas.CanvasList.Add(lCanvasInfo);
				}
			}
			// find existing canvas in the list
			int i = -1;

			// find name
			if (!String.IsNullOrEmpty(Core.Scene.Document.CanvasName))
			{
				// A name match takes priority. Only if none is found is a size-based custom entry
				// looked up or added.
				i = FindCanvasSize(Core.Scene.Document.CanvasName);
			}

			// if not found, create one
			if (i < 0)
			{
				// get orignal size
				SizeF lSize = Core.Scene.Document.PageSize;

				// adjust orientation
				if ((mOrientation == Orientation.Landscape && lSize.Width < lSize.Height)
					|| (mOrientation == Orientation.Portrait && lSize.Width > lSize.Height))
				{
					// Swaps the page size to the current orientation before converting, so the
					// custom entry matches the rebuilt list.
					lSize = new SizeF(lSize.Height, lSize.Width); //swap
				}


				// add in the canvas list
				i = AddCustomCanvasSize(
					lConverter.ConvertTo(lSize.Width),
					lConverter.ConvertTo(lSize.Height),
					lUnit);
			}

			// update canvas combobox
			UpdateCanvasSize();

			// Set to Selected index
			mCanvasSizeComboBox.SelectedIndex = i;
			// Remembered so that later cancels and orientation changes can return to this entry.
			mSelectedCanvasSizeIndex = i;
		}

		private void WireEvent()
		{
			mCanvasSizeComboBox.SelectionChangeCommitted
					+= CanvasSizeComboBoxSelectionChangeCommitted;
			mLandscapeButton.Click += LandscapeButtonClick;
			mPortraitButton.Click += PortraitButtonClick;
		}

		private void PortraitButtonClick(object sender, EventArgs e)
		{
			// The early return skips a needless rebuild when the orientation is unchanged.
			if (mOrientation == Orientation.Portrait)
				return;

			// The orientation is set first because UpdateCanvasSize swaps each stored size to
			// match it. The remembered index is then reselected, or index 0 if it points at the
			// Custom slot. Setting SelectedItem from code does not raise SelectionChangeCommitted,
			// so the custom dialog cannot open here.
			mOrientation = Orientation.Portrait;

			// update CanvasSize
			UpdateCanvasSize();

			// set itembox
			if (mSelectedCanvasSizeIndex == mCanvasSizeComboBox.Items.Count - 1)
				mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
			else
				mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mSelectedCanvasSizeIndex];
			// set toggle
			mPortraitButton.Toggle = true;
			mLandscapeButton.Toggle = false;


			// update summary panel
			UpdateSummaryPanel();

			//  update selected canvas from context
			mContext.SelectedCanvasInfo = CanvasInfo;
		}

		private void LandscapeButtonClick(object sender, EventArgs e)
		{
			if (mOrientation == Orientation.Landscape)
				return;

			// Mirror of PortraitButtonClick for landscape.
			mOrientation = Orientation.Landscape;

			// update CanvasSize
			UpdateCanvasSize();

			// set itembox
			if (mSelectedCanvasSizeIndex == mCanvasSizeComboBox.Items.Count - 1)
				mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[0];
			else
				mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mSelectedCanvasSizeIndex];

			// set toggle
			mLandscapeButton.Toggle = true;
			mPortraitButton.Toggle = false;

			// update summary panel
			UpdateSummaryPanel();

			//  update selected canvas from context
			mContext.SelectedCanvasInfo = CanvasInfo;
		}

		private void CanvasSizeComboBoxSelectionChangeCommitted(object sender, EventArgs e)
		{
			// if selected on last index that is user defined custom, invoke the dialog
			if (mCanvasSizeComboBox.SelectedIndex == mCanvasSizeComboBox.Items.Count - 1)
			{
				// SetCustomCanvas leaves the combo on the new or matching size, or back on the
				// previous index if the dialog is cancelled. The index read next reflects that
				// result.
				SetCustomCanvas();
			}

			mSelectedCanvasSizeIndex = mCanvasSizeComboBox.SelectedIndex;


			// update summary panel
			UpdateSummaryPanel();

			//  update selected canvas from context
			mContext.SelectedCanvasInfo = CanvasInfo;
		}

		// returns index of the Canvas list
		private int FindCanvasSize(float width, float height, PageSizeUnits unit)
		{
			for (int i = 0; i < Canvas.CanvasList.Count; i++)
			{
				// Sizes match after rounding to mDecimalPlaces. With 2 places, 8.499 and 8.5 both
				// round to 8.5 and are treated as equal.
				if (Math.Round(width, mDecimalPlaces) == Math.Round(Canvas.CanvasList[i].CanvasWidth, mDecimalPlaces)
					&& Math.Round(height, mDecimalPlaces) == Math.Round(Canvas.CanvasList[i].CanvasHeight, mDecimalPlaces)
					&& unit == Canvas.CanvasList[i].CanvasUnit)
				{
					return i;
				}
			}
			return -1;
		}

		// returns index of the Canvas list
		private int FindCanvasSize(string canvasName)
		{
			for (int i = 0; i < Canvas.CanvasList.Count; i++)
			{
				// Exact, case-sensitive string comparison. The first match wins.
				if (Canvas.CanvasList[i].CanvasName == canvasName)
				{
					return i;
				}
			}
			return -1;
		}

		// Add custom canvas size
		private int AddCustomCanvasSize(float width, float height, PageSizeUnits unit)
		{
			// return index
			int i = FindCanvasSize(width, height, unit);
			// An existing size with the same rounded dimensions and unit is reused, and no new
			// name number is consumed.
			if (i > -1)
			{
				return i;
			}

			// get count
			int lCount = 1;
			int x;
			// Scans the sorted NameCount for the lowest free number. With [1,2,4], 1 and 2 match,
			// then 4 differs from 3, so lCount = NameCount[1]+1 = 3. An empty list gives 1, and
			// [1,2,3] gives 4.
			for (x = 0; x < Canvas.NameCount.Count; x++)
			{
				if (lCount == Canvas.NameCount[x])
				{
					lCount++;
				}
				else
				{
					if (x - 1 < 0)
					{
						lCount = 1;
						break;
					}
					lCount = Canvas.NameCount[x - 1] + 1;
					break;
				}
			}
			if (Canvas.NameCount.Count != 0
				&& lCount == Canvas.NameCount[Canvas.NameCount.Count - 1])
			{
				lCount++;
			}

			// add new count name and sort it
			Canvas.NameCount.Add(lCount);
			// Kept sorted because the gap search above assumes ascending order.
			Canvas.NameCount.Sort();

			// create canvas name
			string lName = StringTable.CustomCanvasName + lCount.ToString();

			// add new entry in the canvas size
			CanvasInfo lCanvasInfo = new CanvasInfo(lName, width, height, unit);
			Canvas.CanvasList.Add(lCanvasInfo);
			// The entry is appended, so its index lands on the Custom slot's current position.
			// Callers rely on this to tell a new entry from an existing one.
			int lNewIndex = Canvas.CanvasList.Count - 1;

			// return last valid index
			return lNewIndex;
		}

		private void UpdateCanvasSize()
		{
			mCanvasSizeComboBox.Items.Clear();

			// update each canvas size
			foreach (CanvasInfo lCSInfo in Canvas.CanvasList)
			{
				// change size according to orientation
				if ((mOrientation == Orientation.Landscape && lCSInfo.CanvasWidth < lCSInfo.CanvasHeight)
					|| (mOrientation == Orientation.Portrait && lCSInfo.CanvasWidth > lCSInfo.CanvasHeight))
				{
					//swap
					float tmp = lCSInfo.CanvasWidth;
					// CanvasInfo is a class here, since the foreach variable's members are
					// assigned. The swap therefore changes the shared entries in the static list
					// and lasts beyond this control.
					lCSInfo.CanvasWidth = lCSInfo.CanvasHeight;
					lCSInfo.CanvasHeight = tmp;
				}

				string lLabel = String.Format(
					StringTable.CanvasSizeString,
					lCSInfo.CanvasName,
					Math.Round(lCSInfo.CanvasWidth, mDecimalPlaces).ToString(),
					Math.Round(lCSInfo.CanvasHeight, mDecimalPlaces).ToString(),
					lCSInfo.CanvasUnitName);

				// Items are appended in CanvasList order, which keeps combo index i aligned with
				// CanvasList[i].
				mCanvasSizeComboBox.CommonItems.Add(new CommonComboBoxItem(lLabel));
			}
			// add Custom
			mCanvasSizeComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.CustomSelection));
		}

		private void SetCustomCanvas()
		{
			// get original settings
			SizeF lLayoutSize = (mModelSpace != null && mModelSpace.PageSize != SizeF.Empty)
				? LayoutSize : new SizeF(Canvas.CanvasList[mSelectedCanvasSizeIndex].CanvasWidth,
				Canvas.CanvasList[mSelectedCanvasSizeIndex].CanvasHeight);
			// The dialog starts from the model space size and unit when available, otherwise from
			// the last committed canvas.
			PageSizeUnits lOrigUnit = (mModelSpace != null && mModelSpace.PageSize != SizeF.Empty)
				? mModelSpace.PageSizeUnit : Canvas.CanvasList[mSelectedCanvasSizeIndex].CanvasUnit;

			// custom dialog
			CustomCanvasSize lDialog = new CustomCanvasSize(mOrientation, lLayoutSize, lOrigUnit);


			// On OK, an index below the Custom slot is an existing entry and is simply selected. A
			// new entry gets a label inserted just before Custom, so the combo stays aligned with
			// CanvasList and the new item lands at Count - 2.
			if (lDialog.ShowDialog() == DialogResult.OK)
			{
				// add canvas size and get the index
				int i = AddCustomCanvasSize(lDialog.CanvasWidth, lDialog.CanvasHeight,
					lDialog.CanvasUnit);

				// selected index
				if (i > -1 && i < mCanvasSizeComboBox.Items.Count - 1)
				{
					mCanvasSizeComboBox.SelectedIndex = i;
				}
				// add new item
				else
				{
					// add new item in the comboselect
					string lLabel = String.Format(
						StringTable.CanvasSizeString,
						Canvas.CanvasList[i].CanvasName,
						Math.Round(lDialog.CanvasWidth, mDecimalPlaces).ToString(),
						Math.Round(lDialog.CanvasHeight, mDecimalPlaces).ToString(),
						CanvasInfo.GetCanvasUnitName(lDialog.CanvasUnit));

					// insert before the last item which is Custom
					mCanvasSizeComboBox.CommonItems.Insert(mCanvasSizeComboBox.Items.Count - 1,
						new CommonComboBoxItem(lLabel));

					// set index
					mCanvasSizeComboBox.SelectedItem = mCanvasSizeComboBox.Items[mCanvasSizeComboBox.Items.Count - 2];
				}
			}
			else
			{
				// A cancel moves the combo off the Custom slot and back to the previous choice.
				mCanvasSizeComboBox.SelectedIndex = mSelectedCanvasSizeIndex;
			}
		}

		// update summary panel
		private void UpdateSummaryPanel()
		{
			// With no selection, the summary entries are left untouched.
			if (mCanvasSizeComboBox.SelectedIndex == -1)
				return;

			mModelSpaceSummaryEntry.Text = String.Format(StringTable.OpenString,
				StringTable.ModelSpace);

			string lText;
			Image lImage;
			GetCanvasSummary(out lText, out lImage);
			mCanvasSummaryEntry.SetTextImage(lText, lImage);
		}

		// Get page setup summary strings and images
		private void GetCanvasSummary(out string text, out Image image)
		{
			// The combo index is used directly as an index into CanvasList, relying on the two
			// staying aligned.
			text = String.Format(StringTable.CanvasString,
				Canvas.CanvasList[mCanvasSizeComboBox.SelectedIndex].CanvasName);
			image = (mOrientation == Orientation.Landscape) ? msLandscape : msPortrait;
		}
		#endregion

		#region Dispose/InitializeComponent

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				mContext = null;
				mSummaryPanel = null;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
				typeof(OpenModelSpaceControl));
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.mCanvasSizeLabel = new System.Windows.Forms.Label();
			this.mCanvasSizeComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
			this.mOrientationLabel = new System.Windows.Forms.Label();
			this.mLandscapeButton = new LANDEFEN.UI.CustomControls.OrientationButton();
			this.mPortraitButton = new LANDEFEN.UI.CustomControls.OrientationButton();
			this.SuspendLayout();
			// 
			// mDescriptionLabel
			// 
			resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			// 
			// mCanvasSizeLabel
			// 
			resources.ApplyResources(this.mCanvasSizeLabel, "mCanvasSizeLabel");
			this.mCanvasSizeLabel.Name = "mCanvasSizeLabel";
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
			// 
			// mOrientationLabel
			// 
			resources.ApplyResources(this.mOrientationLabel, "mOrientationLabel");
			this.mOrientationLabel.Name = "mOrientationLabel";
			// 
			// mLandscapeButton
			// 
			this.mLandscapeButton.FlatAppearance.BorderSize = 0;
			this.mLandscapeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.mLandscapeButton, "mLandscapeButton");
			this.mLandscapeButton.Image = null;
			this.mLandscapeButton.Name = "mLandscapeButton";
			this.mLandscapeButton.Toggle = false;
			this.mLandscapeButton.UseVisualStyleBackColor = true;
			// 
			// mPortraitButton
			// 
			this.mPortraitButton.FlatAppearance.BorderSize = 0;
			this.mPortraitButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.mPortraitButton, "mPortraitButton");
			this.mPortraitButton.Image = null;
			this.mPortraitButton.Name = "mPortraitButton";
			this.mPortraitButton.Toggle = false;
			this.mPortraitButton.UseVisualStyleBackColor = true;
			// 
			// OpenModelSpaceControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.mPortraitButton);
			this.Controls.Add(this.mLandscapeButton);
			this.Controls.Add(this.mOrientationLabel);
			this.Controls.Add(this.mCanvasSizeComboBox);
			this.Controls.Add(this.mCanvasSizeLabel);
			this.Controls.Add(this.mDescriptionLabel);
			this.Name = "OpenModelSpaceControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label mDescriptionLabel;
		private System.Windows.Forms.Label mCanvasSizeLabel;
		private LANDEFEN.UI.CustomControls.CommonComboBox mCanvasSizeComboBox;
		private System.Windows.Forms.Label mOrientationLabel;
		private LANDEFEN.UI.CustomControls.OrientationButton mLandscapeButton;
		private LANDEFEN.UI.CustomControls.OrientationButton mPortraitButton;
		#endregion
	}
}

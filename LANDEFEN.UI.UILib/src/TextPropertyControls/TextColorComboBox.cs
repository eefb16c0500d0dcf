/*
 * A drop-down list of text colours built from static tables shared by every instance: a list and a
 * name dictionary hold ByLayer, seven predefined colours, any custom colours and a trailing
 * TextColor.Empty entry that opens a ColorForm. Choosing an ordinary item sends it out through
 * OnUpdateDataEvent, while choosing the trailing entry runs the colour dialog, which pushes live
 * previews inside an undo block that is cancelled when the dialog closes. mPreSelectedItem
 * remembers the last committed item, so a dismissed drop-down or a cancelled dialog can restore
 * it. A context menu renames, edits or deletes custom colours, and a timer shows a tooltip for
 * item names too wide to fit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.GeomTypes.Text;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ColorUILib;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
	public class TextColorComboBox : AComboBox
	{
		/// <summary>
		/// The seven fixed colours. Its Count plus the leading ByLayer entry gives the first custom
		/// index: 7 + 1 = 8.
		/// </summary>
		private static readonly List<ColorEntry> msPredefinedColors;

		/// <summary>
		/// The colour swatch drawn at the left of each item; its width also shifts the text and is
		/// added to the measured item length.
		/// </summary>
		private Size kColorBox = new Size(10, 15);
		/// <summary>
		/// Bounds and index of the last item drawn highlighted or selected, read by the tooltip
		/// timer; index -1 means none yet.
		/// </summary>
		private HotLightInfo mHotLightInfo;
		private System.Windows.Forms.ToolTip mToolTip;
		/// <summary>
		/// The last committed item, restored when the list closes without a commit or when the
		/// colour dialog is cancelled.
		/// </summary>
		private IComboBoxItem mPreSelectedItem;
		/// <summary>
		/// Set when the trailing entry has just opened the colour dialog, so a second commit on it
		/// restores the previous item instead of opening the dialog again; any key, mouse-down or
		/// wheel input clears it.
		/// </summary>
		private bool mIsLastSelected;
		/// <summary>
		/// mIsSelectedChanged records a selection change made while the list was open, and
		/// mHasCommitted records that the dialog path already handled the choice, so
		/// OnDropDownClosed does not revert it.
		/// </summary>
		private bool mHasCommitted;
		private bool mIsSelectedChanged;
		/// <summary>
		/// While true, SetSelectedItem returns early, so calls made during a preview or during the
		/// undo cancel leave the list unchanged.
		/// </summary>
		private bool mColorChangePreview;
		private System.Windows.Forms.Timer mToolTipTimer;
		private MenuItem mRenameMenuItem, mEditMenuItem, mDeleteMenuItem, mNewMenuItem;
		/// <summary>
		/// Display name for each colour. ColorComboBoxItem.ToString reads from it, so every listed
		/// colour needs an entry.
		/// </summary>
		private static Dictionary<TextColor, string> msColorNameMappingDic;
		/// <summary>
		/// Ordered master list that each new instance copies into its items: ByLayer, then the
		/// predefined colours, then custom colours, with TextColor.Empty last.
		/// </summary>
		private static List<TextColor> msAllTextColorList;

		/// <summary>
		/// Builds the starting order: ByLayer at 0, the seven predefined colours at 1 to 7 and
		/// TextColor.Empty at 8, with a name for each in the dictionary.
		/// </summary>
		static TextColorComboBox()
		{
			msPredefinedColors = new List<ColorEntry>();
			msAllTextColorList = new List<TextColor>();

			msColorNameMappingDic = new Dictionary<TextColor, string>();

			msAllTextColorList.Add(TextColor.ByLayerColor);
			msColorNameMappingDic.Add(TextColor.ByLayerColor, StringTable.ByLayerColorName);

			TextColorComboBox.InitPredefinedColors();

			TextColor textColor;
			foreach (ColorEntry entry in TextColorComboBox.msPredefinedColors)
			{
				textColor = new TextColor(entry.Color);
				msAllTextColorList.Add(textColor);
				msColorNameMappingDic.Add(textColor, entry.Name);
			}

			msAllTextColorList.Add(TextColor.Empty);
			msColorNameMappingDic.Add(TextColor.Empty, StringTable.OthersText);
		}

		private static void InitPredefinedColors()
		{
			// Clearing first keeps a repeated call from adding the entries twice.
			msPredefinedColors.Clear();
			msPredefinedColors.Add(new ColorEntry(Color.Black, StringTable.BlackColorName));
			msPredefinedColors.Add(new ColorEntry(Color.White, StringTable.WhiteColorName));
			msPredefinedColors.Add(new ColorEntry(Color.Yellow, StringTable.YellowColorName));
			msPredefinedColors.Add(new ColorEntry(Color.Cyan, StringTable.CyanColorName));
			msPredefinedColors.Add(new ColorEntry(Color.Magenta, StringTable.MagentaColorName));
			msPredefinedColors.Add(new ColorEntry(Color.Blue, StringTable.BlueColorName));
			msPredefinedColors.Add(new ColorEntry(Color.Red, StringTable.RedColorName));
		}

		public TextColorComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;

			// The menu is built once per instance; the popup handler decides each time it opens
			// which items are enabled.
			ContextMenu = CreateContextMenu();
			ContextMenu.Popup += new EventHandler(ContextMenuPopupHandler);

			mStringFormat.Trimming = StringTrimming.EllipsisCharacter;

			// Items are copied from the shared list when the box is built; later changes to that
			// list are not pushed into boxes that already exist.
			BeginUpdate();
			#region Add color items
			foreach (TextColor color in msAllTextColorList)
			{
				this.Add(new ColorComboBoxItem(color));
			}
			#endregion Add color items
			EndUpdate();

			// The timer is set up and then stopped; OnDropDown starts it, and OnDropDownClosed or
			// OnMouseLeave stops it.
			mToolTipTimer = new System.Windows.Forms.Timer();
			mToolTipTimer.Enabled = true;
			mToolTipTimer.Interval = V12ToolTip.StandardDelay;
			mToolTipTimer.Tick += new EventHandler(ToolTipTimerTickHandler);
			mToolTipTimer.Stop();

			this.mToolTip = new System.Windows.Forms.ToolTip();
			V12ToolTip.InitializeToolTipStyle(this.mToolTip);

			mHotLightInfo = new HotLightInfo(Rectangle.Empty, -1);
		}

		#region Context menu

		private ContextMenu CreateContextMenu()
		{
			ContextMenu contextMenu = new ContextMenu();

			mRenameMenuItem = new V12MenuItem(StringTable.RenameTextColor, new EventHandler(RenameTextColorHandler));
			contextMenu.MenuItems.Add(mRenameMenuItem);
			mEditMenuItem = new V12MenuItem(StringTable.EditTextColor, new EventHandler(EditTextColorHandler));
			contextMenu.MenuItems.Add(mEditMenuItem);
			mDeleteMenuItem = new V12MenuItem(StringTable.DeleteTextColor, new EventHandler(DeleteTextColorHandler));
			contextMenu.MenuItems.Add(mDeleteMenuItem);
			contextMenu.MenuItems.Add(new V12MenuItem("-"));
			mNewMenuItem = new V12MenuItem(StringTable.CreateTextColor, new EventHandler(CreateTextColorHandler));
			contextMenu.MenuItems.Add(mNewMenuItem);

			return contextMenu;
		}

		// we don't want to Rename, Edit or Delete "ByLayer" and the predefined colors.
		private void ContextMenuPopupHandler(object sender, EventArgs e)
		{
			// With seven predefined colours, any index below 8 (ByLayer or a predefined colour)
			// disables rename, edit and delete.
			if (SelectedIComboBoxItem == null || this.SelectedIndex < msPredefinedColors.Count + 1)
			{
				this.mRenameMenuItem.Enabled = false;
				this.mEditMenuItem.Enabled = false;
				this.mDeleteMenuItem.Enabled = false;
			}
			else
			{
				this.mRenameMenuItem.Enabled = true;
				this.mEditMenuItem.Enabled = true;
				this.mDeleteMenuItem.Enabled = true;
			}
		}

		private void RenameTextColorHandler(object sender, EventArgs e)
		{
			// The dictionary lookup expects a selected item whose colour has a name entry; the
			// popup handler enables this menu item only past the predefined indexes.
			TextColor textColor = SelectedIComboBoxItem.Tag as TextColor;
			string colorName = msColorNameMappingDic[textColor];
			using (RenameTextColorDialog dialog = new RenameTextColorDialog(colorName, this))
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					// The new name goes into the shared dictionary, which
					// ColorComboBoxItem.ToString reads, so a redraw is enough to show it.
					msColorNameMappingDic[textColor] = dialog.TextColorName;
					this.Invalidate();		//invoke OnDrawItem() to redraw
				}
			}
		}

		private void EditTextColorHandler(object sender, EventArgs e)
		{
			TextColor originalTextColor = SelectedIComboBoxItem.Tag as TextColor;
			// CreateNewColor returns null when the dialog is cancelled, which leaves the list
			// untouched.
			TextColor newTextColor = CreateNewColor(originalTextColor.Color);

			if (newTextColor != null)
			{
				string colorName = msColorNameMappingDic[originalTextColor];
				// The replacement keeps the old name and position: the colour is swapped in the
				// shared list and dictionary, and a new item is inserted at the old item's index.
				int index = this.Items.IndexOf(SelectedIComboBoxItem);
				this.Remove(SelectedIComboBoxItem);
				ColorComboBoxItem item = new ColorComboBoxItem(newTextColor);
				RemoveTextColor(originalTextColor);
				InsertTextColor(index, newTextColor, colorName);
				this.Insert(index, item);
				SelectedIComboBoxItem = item;
				// Recording the new item as committed keeps a later drop-down close from restoring
				// the removed one.
				this.mPreSelectedItem = SelectedIComboBoxItem;

				OnUpdateDataEvent(SelectedIComboBoxItem.Tag);
			}
		}

		private void DeleteTextColorHandler(object sender, EventArgs e)
		{
			DeleteSelectedItem();
		}

		private void DeleteSelectedItem()
		{
			if (SelectedIComboBoxItem == null)
			{
				return;
			}
			TextColor textColor = SelectedIComboBoxItem.Tag as TextColor;
			msAllTextColorList.Remove(textColor);
			this.Remove(SelectedIComboBoxItem);
			// After a deletion the selection falls back to index 1, the first predefined colour,
			// which is then sent out as the current colour.
			SelectedIComboBoxItem = Items[1] as IComboBoxItem;
			mPreSelectedItem = SelectedIComboBoxItem;

			OnUpdateDataEvent(SelectedIComboBoxItem.Tag);
		}

		private void CreateTextColorHandler(object sender, EventArgs e)
		{
			InvokeColorForm();
		}

		private static void RemoveTextColor(TextColor color)
		{
			msAllTextColorList.Remove(color);
			msColorNameMappingDic.Remove(color);
		}

		//only called when create new color or edit this color
		private static void InsertTextColor(int index, TextColor color, string name)
		{
			msAllTextColorList.Insert(index, color);
			// If the colour already has a name, for example when an edited colour equals one
			// already listed, the name is replaced instead of added, so Add cannot throw on a
			// duplicate key.
			if (msColorNameMappingDic.ContainsKey(color))
			{
				msColorNameMappingDic[color] = name;
			}
			else
			{
				msColorNameMappingDic.Add(color, name);
			}
		}

		private static string GetCustomColorName(TextColor color)
		{
			string name;
			if (!msColorNameMappingDic.TryGetValue(color, out name))
			{
				// Nine entries are fixed (ByLayer, seven colours, TextColor.Empty), so index =
				// Count - 9 + 1. With no custom colours Count is 9 and the first suffix is 1; the
				// loop then raises the suffix until no existing name matches.
				int index = msAllTextColorList.Count - (msPredefinedColors.Count + 2) + 1;
				name = StringTable.CustomColorName + index;
				while (msColorNameMappingDic.ContainsValue(name))
				{
					index++;
					name = StringTable.CustomColorName + index;
				}
			}
			return name;
		}
		#endregion Context menu

		//show the tooltip
		private void ToolTipTimerTickHandler(Object sender, EventArgs e)
		{
			// There is nothing to show while disposing or before any item has been highlighted.
			if (this.Disposing || mHotLightInfo.Index < 0)
			{
				return;
			}

			mToolTip.Hide(this);

			// The highlighted bounds are shifted down by the box's Height before they are compared
			// with the cursor in client coordinates.
			Rectangle r = new Rectangle(mHotLightInfo.Bounds.X, mHotLightInfo.Bounds.Y + Height,
				mHotLightInfo.Bounds.Width, mHotLightInfo.Bounds.Height);

			if (r.Contains(PointToClient(Cursor.Position)))
			{
				IComboBoxItem comboBoxItem = this[mHotLightInfo.Index];
				int titleWidth = (int)AComboBox.msGraphics.MeasureString(comboBoxItem.Text, Font).Width;
				// The tooltip appears only when the name is wider than the space beside the
				// swatch; for example, a 120-pixel item leaves 110 pixels for text.
				if (titleWidth > mHotLightInfo.Bounds.Width - kColorBox.Width)
				{
					mToolTip.Show(comboBoxItem.Text, this, new Point(r.X + kColorBox.Width, r.Y));
				}
			}
		}

		private void InvokeColorForm()
		{
			// The dialog starts from black unless there is a current colour that is not ByLayer.
			Color original = Color.Black;
			if (TextPropertiesHandler.CurrentColor != null && !TextPropertiesHandler.CurrentColor.ByLayer)
			{
				original = TextPropertiesHandler.CurrentColor.Color;
			}
			TextColor newColor = CreateNewColor(original);
			if (newColor != null)
			{
				SetSelectedItem(newColor);
				OnUpdateDataEvent(newColor);
			}
		}

		private TextColor CreateNewColor(Color initial)
		{
			TextColor newColor = null;
			using (ColorForm form = new ColorForm())
			{
				ColorForm.Document.OriginalColor = new FColor(initial);
				ColorForm.Document.CurrentColor = new FColor(initial);
				AComboBox.msLeaving = true;
				form.PreviewInCanvasEnabled = true;
				form.ColorChanged += new EventHandler(ColorFormColorChanged);
				form.PreviewOptionChanged += new EventHandler(ColorFormPreviewOptionChanged);
				Color currentColor = initial;
				// The previews are taken back when the form closes, so they leave no undo steps
				// that would bring a preview colour back into the list later.
				LANDEFEN.CoreApi.Core.UndoManager.Begin();
				DialogResult result = form.ShowForm();
				form.ColorChanged -= new EventHandler(ColorFormColorChanged);
				form.PreviewOptionChanged -= new EventHandler(ColorFormPreviewOptionChanged);
				// The flag is held true around the cancel, so selection updates it triggers are
				// ignored by SetSelectedItem.
				mColorChangePreview = true;
				LANDEFEN.CoreApi.Core.UndoManager.Cancel();
				mColorChangePreview = false;

				// Only OK yields a colour, and it is built from the form's final colour.
				if (result == DialogResult.OK)
				{
					currentColor = form.CurrentColor.SystemColor;
					newColor = new TextColor(currentColor);
				}
				else
				{
					// On cancel the list goes back to the previous selection, and no colour is
					// returned.
					SelectedIComboBoxItem = mPreSelectedItem;
				}

				AComboBox.msLeaving = false;
			}
			return newColor;
		}

		private void ColorFormPreviewOptionChanged(object sender, EventArgs e)
		{
			ColorForm form = (ColorForm)sender;
			TextColor newPreview;
			FColor original = form.OriginalColor;
			newPreview = new TextColor(original.SystemColor);
			// With canvas preview off, the original colour is sent, which takes back any preview
			// already shown; with it on, the current colour is sent.
			if (form.PreviewInCanvas)
			{
				newPreview = new TextColor(form.CurrentColor.SystemColor);
			}
			mColorChangePreview = true;
			OnUpdateDataEvent(newPreview);
			mColorChangePreview = false;
		}

		private void ColorFormColorChanged(object sender, EventArgs e)
		{
			ColorForm form = (ColorForm)sender;
			// Colour edits reach the canvas only while canvas preview is on.
			if (form.PreviewInCanvas)
			{
				TextColor newPreview = new TextColor(form.CurrentColor.SystemColor);
				mColorChangePreview = true;
				OnUpdateDataEvent(newPreview);
				mColorChangePreview = false;
			}
		}

		/// <summary>
		/// Set the SelectedItem.
		/// If the attribute color component isn't contained in MComboBox, then add it.
		/// </summary>
		/// <param name="color"></param>
		public void SetSelectedItem(TextColor color)
		{
			if (color == null)
			{
				SelectedIComboBoxItem = null;
				return;
			}

			// This keeps preview colours from ever becoming list items.
			if (mColorChangePreview)
			{
				return;
			}

			IComboBoxItem item = null;
			foreach (IComboBoxItem boxItem in this)
			{
				if (color == boxItem.Tag as TextColor)
				{
					item = boxItem;
					break;
				}
			}

			if (item == null)
			{
				// An unknown colour becomes a custom entry placed just before the trailing entry,
				// in both the shared list and this box. With 9 items it goes to index 8, and the
				// trailing entry moves to 9.
				TextColorComboBox.InsertTextColor(this.Count - 1, color, GetCustomColorName(color));
				item = new ColorComboBoxItem(color);
				this.Insert(this.Count - 1, item);
			}

			SelectedIComboBoxItem = item;
			mPreSelectedItem = item;
		}

		#region Overrides
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			mToolTipTimer.Start();
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed(e);
			this.mToolTipTimer.Stop();
			this.mToolTip.Hide(this);

			// A selection moved while the list was open is committed now; otherwise the previous
			// committed item is restored, unless the dialog path already handled the choice.
			if (this.mIsSelectedChanged)
			{
				ResponseSelecting();
			}
			else if (mHasCommitted == false)
			{
				this.SelectedIComboBoxItem = mPreSelectedItem;
			}
			// Both flags are reset so the next drop-down starts clean.
			this.mIsSelectedChanged = false;
			mHasCommitted = false;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.mToolTipTimer.Stop();
			this.mToolTip.Hide(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.mToolTipTimer.Tick -= new System.EventHandler(ToolTipTimerTickHandler);
				// Removes the handlers that the constructor added.
				this.ContextMenu.Popup -= new System.EventHandler(ContextMenuPopupHandler);
			}
			base.Dispose(disposing);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			// Changes made while the list is open are only recorded here; OnDropDownClosed commits
			// them.
			if (this.DroppedDown)
			{
				mIsSelectedChanged = true;
			}
		}

		protected override void OnSelectionChangeCommitted(EventArgs e)
		{
			base.OnSelectionChangeCommitted(e);
			ResponseSelecting();
		}

		private void ResponseSelecting()
		{
			// The last item is the trailing entry, which opens the colour dialog instead of
			// committing a colour.
			if (this.SelectedIndex == this.Count - 1)
			{
				// A second commit on that entry in a row, with no key, click or wheel input
				// between, restores the previous item instead of reopening the dialog.
				if (mIsLastSelected)
				{
					this.SelectedIComboBoxItem = mPreSelectedItem;
					return;
				}
				mIsLastSelected = true;
				// Marking the commit keeps OnDropDownClosed from reverting the selection.
				this.mHasCommitted = true;
				InvokeColorForm();
			}
			else
			{
				// Any other item becomes the committed selection and is sent out as the chosen
				// colour.
				mPreSelectedItem = SelectedIComboBoxItem;
				mIsLastSelected = false;
				OnUpdateDataEvent(SelectedIComboBoxItem.Tag);
			}
		}

		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			// Keyboard, click and wheel input clear the flag, so the trailing entry can open the
			// dialog again.
			mIsLastSelected = false;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			mIsLastSelected = false;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			mIsLastSelected = false;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			// Nothing is drawn for index -1 or for an index past the last item.
			if (e.Index == -1 || e.Index > Items.Count - 1)
			{
				return;
			}

			e.DrawBackground();
			e.DrawFocusRectangle();
			System.Drawing.Graphics g = e.Graphics;
			Rectangle rect = e.Bounds;

			IComboBoxItem entry = this[e.Index];
			Color c = ((TextColor)entry.Tag).Color;

			// Entries whose Color is empty get no swatch, and their text starts at the left edge
			// instead of after the 10-pixel box.
			if (!c.IsEmpty)
			{
				using (SolidBrush brush = new SolidBrush(c))
				{
					Rectangle cRect = new Rectangle(e.Bounds.X, e.Bounds.Y,
													kColorBox.Width, kColorBox.Height);

					g.FillRectangle(brush, cRect);
				}

				rect.X += kColorBox.Width;
				rect.Width -= kColorBox.Width;
			}

			// Highlighted or selected items use the back-colour brush, and their bounds and index
			// are stored for the tooltip timer.
			if ((e.State & (DrawItemState.HotLight | DrawItemState.Selected)) != 0)
			{
				g.DrawString(entry.Text, e.Font, mBackColorBrush, rect, mStringFormat);
				mHotLightInfo.Bounds = e.Bounds;
				mHotLightInfo.Index = e.Index;
			}
			else
			{
				g.DrawString(entry.Text, e.Font, mForeColorBrush, rect, mStringFormat);
			}
		}

		protected override string ToolTip
		{
			get { return StringTable.TextColorComboBoxToolTip; }
		}
		#endregion Overrided methods
		#region Override logic methods
		/// <summary>
		/// Override this method will affect the result of base's GetMaxTextLength()
		/// </summary>
		/// <remarks>
		/// The base returns the length of the longest item in the Items list,
		/// measured in pixels.
		/// </remarks>
		protected override int GetMaxItemLength()
		{
			// Adding the swatch width makes the measured length cover both swatch and text.
			return kColorBox.Width + base.GetMaxItemLength();
		}

		protected override float GetMaxTextLength(System.Drawing.Graphics g)
		{
			//When the Color.MediumSpringGreen(which is the longest text) is not in the list,
			//the base.GetMaxTextLength() may return a value which is smaller than tiny text width,
			//so here just check it
			float tempTinyWidth = g.MeasureString(Color.MediumSpringGreen.Name, this.Font).Width;
			float tempLongestWidth = base.GetMaxTextLength(g);
			// The larger of the two widths is returned, so the text length is never taken as
			// narrower than that colour name.
			return tempLongestWidth > tempTinyWidth ? tempLongestWidth : tempTinyWidth;
		}

		#endregion Override logic methods

		#region Nested structure

		/// <summary>
		/// Pairs a predefined colour with its display name for the static constructor.
		/// </summary>
		private struct ColorEntry
		{
			public Color Color;
			public string Name;

			public ColorEntry(Color color, string name)
			{
				Color = color;
				Name = name;
			}
		}

		private struct HotLightInfo
		{
			public Rectangle Bounds;
			public int Index;

			public HotLightInfo(Rectangle rect, int index)
			{
				Bounds = rect;
				Index = index;
			}
		}

		/// <summary>
		/// Wraps one TextColor. Its text is looked up in the shared dictionary on every call, so
		/// renames show without rebuilding items, and a colour missing from the dictionary makes
		/// ToString throw KeyNotFoundException.
		/// </summary>
		private class ColorComboBoxItem : IComboBoxItem
		{
			private TextColor mTag;

			public ColorComboBoxItem(TextColor color)
			{
				mTag = color;
			}

			public override string ToString()
			{
				return msColorNameMappingDic[mTag];
			}

			#region IComboBoxItem Members

			public string Text
			{
				get { return ToString(); }
			}

			public object Tag
			{
				get { return mTag; }
			}

			#endregion
		}

		#endregion //Nested structure
	}
}

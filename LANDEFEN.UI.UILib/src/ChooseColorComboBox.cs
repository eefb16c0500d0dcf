/*
 * Shows a drop-down list of colors whose entries are the ColorItems held in mItems, followed by
 * one final "Others" entry, and stores that list through Core.DefaultsManager under the id given
 * to the constructor. Changes to mItems reach the combo box only through ItemsBindingListChanged,
 * which inserts appended items just before "Others" and removes deleted ones, so both lists keep
 * the same order and indexes. Picking "Others" opens a ColorForm and adds the chosen color as a
 * custom entry, dropping the oldest custom entry once MaxCustomColorCount is exceeded.
 * RemoveColor, ResetCustomColor and SetCustomColor each end by calling SaveDefaults, and
 * LoadDefaults rebuilds the list when the control is created.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ColorUILib;
using LANDEFEN.MathLib;

using Core = LANDEFEN.CoreApi.Core;

namespace LANDEFEN.UI.UILib
{
    #region ChooseColorComboBox delegates

    /// <summary>
    /// Signature of SelectedColorChanged; the ColorEventArgs carries the FColor of the entry
    /// selected when the event is raised.
    /// </summary>
    public delegate void SelectedColorChangedEventHandler(object sender, ColorEventArgs e);

    #endregion

    /// <summary>
    /// this is the combo box to use in an application
    /// setup to manage a list of colors
    /// </summary>
    public class ChooseColorComboBox : CommonComboBox
    {
        #region Events

        /// <summary>
        /// Raised after the user commits a selection, including after the "Others" dialog closes,
        /// and after RemoveColor; setting SelectedColor or calling ResetCustomColor does not raise
        /// it.
        /// </summary>
        public event SelectedColorChangedEventHandler SelectedColorChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Number of leading entries in mItems treated as defaults; SetCustomColor uses it as the
        /// index of the oldest custom entry, so changing it moves that boundary.
        /// </summary>
        public int DefaultColorCount
        {
            get { return mDefaultColorCount; }
            set { mDefaultColorCount = value; }
        }

        /// <summary>
        /// The maximum number of custom colors; it can't be set to 0.
        /// </summary>
        public int MaxCustomColorCount
        {
            get { return mMaxCustomColorCount; }
            set 
            {
                // Only zero is rejected; a negative value passes and makes SetCustomColor skip
                // trimming, so custom colors then grow without limit.
                if (value == 0)
                {
                    throw new Exception("MaxCustomColorCount can't be set to 0");    
                }
                mMaxCustomColorCount = value; 
            }
        }

        /// <summary>
        /// Callers that add or remove through this list also update the combo box via
        /// ItemsBindingListChanged, but such changes are not saved until one of the saving methods
        /// runs.
        /// </summary>
        public IBindingList<ColorItem> ColorItems
        {
            get { return mItems; }
        }

        /// <summary>
        /// the selected color holder.
        /// </summary>
        public FColor SelectedColor
        {
            get
            {
                // The last combo entry is "Others", which has no color; if it is selected,
                // selection falls back to the last real color before the cast below.
                if (this.SelectedIndex == this.Items.Count - 1)
                {
                    this.SelectedIndex = mLastSelectedColorIndex;
                }

                return ((ColorItem)this.SelectedCommonItem).FColor;
            }
            set
            {              
                int index = -1;

                // Looks for an existing entry with the same SystemColor; the first match wins, so
                // duplicates resolve to the lower index.
                for (int i = 0; i < ColorItems.Count; i++)
				{
                    if (mItems[i].FColor.SystemColor == value.SystemColor)
                    {
                        index = i;
                        break;
                    }					
				}

                if (index != -1)
                {
                    this.SelectedIndex = index;
                    mLastSelectedColorIndex = SelectedIndex;
                    return;
                }
				
                // No entry matches, so the value is added as a new custom entry named after its
                // color book name, or with a null name when it has no color book info.
                string colorBookName = null;

                if (value.ColorBookInfo != null)
                {
                    colorBookName = value.ColorBookInfo.ColorName;
                }

                SetCustomColor(value, colorBookName);
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Holds the combo entries minus the trailing "Others" entry, so an index into mItems is
        /// the same index in the combo box.
        /// </summary>
        private BindingList<ColorItem> mItems;

        private int mDefaultColorCount;

        /// <summary>
        /// Index restored when the "Others" dialog is cancelled or when SelectedColor is read while
        /// "Others" is selected.
        /// </summary>
        private int mLastSelectedColorIndex;

        /// <summary>
        /// Lower part of the key under which SaveDefaults and LoadDefaults store the list.
        /// </summary>
        private string mID = string.Empty;

        private int mMaxCustomColorCount = 1;

        #endregion

        #region Constructor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="id">the lower section name in the config file</param>
        /// <param name="defaultItems">the list of default color items</param>
        public ChooseColorComboBox(string id, List<ColorItem> defaultItems)
        {
            if (defaultItems == null)
            {
                throw new ArgumentNullException("Default Items should not be null");
            }

            // Added before any color, so every appended ColorItem is inserted ahead of it and
            // "Others" stays last.
            this.Items.Add(new CommonComboBoxItem(StringTable.GetString("OthersString")));
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            
            mItems = new BindingList<ColorItem>();
            // Subscribed before LoadDefaults so that loaded items also appear in the combo box.
            mItems.BindingListChanged += ItemsBindingListChanged;

            mID = id;

            // Counted from the supplied list even when LoadDefaults restores a saved list instead.
            mDefaultColorCount = defaultItems.Count;

            LoadDefaults(defaultItems);

            // Hooked only after loading, and SelectionChangeCommitted fires only for user
            // selections, so the setup above raises no SelectedColorChanged.
            this.SelectionChangeCommitted += ChooseColorComboBoxSelectionChangeCommitted;
        }

        #endregion

        #region Functions    

        public void RemoveColor(int index)
        {
            // The index refers to mItems, so "Others" can never be removed through it.
            if (index < 0 || index >= mItems.Count)
            {
                throw new ArgumentException("index out of range");
            }

            // At least one color must remain so that a real entry can still be selected.
            if (mItems.Count == 1)
            {
                throw new ArgumentException("There is only one color left, you can't delete this last color.");
            }

            mItems.RemoveAt(index);

            SaveDefaults();

            // Selects the entry before the removed one, e.g. removing index 3 selects 2, while
            // removing index 0 selects the new first entry.
            if (index > 0)
            {
                this.SelectedIndex = index - 1;
            }
            else
            {
                this.SelectedIndex = 0;
            }

            mLastSelectedColorIndex = SelectedIndex;
            OnSelectedColorChanged(new ColorEventArgs(((ColorItem)this.SelectedCommonItem).FColor));
        }

        public void ResetCustomColor()
        {
            // Clears the colours the user added, leaving the defaults and "Others", selects the
            // first default and saves the list.
            foreach (ColorItem item in new List<ColorItem>(mItems))
            {
                // The loop runs over a copy, so removing from mItems here does not change the
                // sequence being iterated.
                if (!item.IsDefault)
                {
                    mItems.Remove(item);
                }
            }
            this.SelectedIndex = 0;
            mLastSelectedColorIndex = SelectedIndex;
            SaveDefaults();
        }

        private void ChooseColorComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (this.SelectedIndex == this.Items.Count - 1)
            {
                // On OK the color is read from the static ColorForm.Document, not from the
                // colorForm instance.
                ColorForm colorForm = new ColorForm();
                if (colorForm.ShowForm() == DialogResult.OK)
                {                    
                    SetCustomColor(ColorForm.Document.CurrentColor, ColorForm.Document.CurrentColor.ColorBookInfo.ColorName);
                }
                else
                {
                    // Cancelled: go back to the previous real color so "Others" does not stay
                    // selected.
                    this.SelectedIndex = mLastSelectedColorIndex;
                }
            }

            // Reached by both dialog outcomes and by ordinary picks, so the event reports whatever
            // entry is now selected.
            mLastSelectedColorIndex = SelectedIndex;
            OnSelectedColorChanged(new ColorEventArgs(((ColorItem)this.SelectedCommonItem).FColor));
        }

        private void SetCustomColor(FColor color, string name)
        {
            // Appending fires ItemsBindingListChanged, which places the new entry just before
            // "Others".
            ColorItems.Add(new ColorItem(color, name));

            // Drops the oldest custom entry, which sits right after the defaults; e.g. with 5
            // defaults and a maximum of 1, a second custom color makes 7 items, 7 > 6, so
            // mItems[5] is removed.
            if (ColorItems.Count > mDefaultColorCount + mMaxCustomColorCount && mMaxCustomColorCount > 0)
            {
                ColorItems.Remove(mItems[mDefaultColorCount]);
            }

            // Count - 2 is the entry just before "Others", which is the color just added.
            this.SelectedIndex = this.Items.Count - 2;
            SaveDefaults();
        }

        private void OnSelectedColorChanged(ColorEventArgs e)
        {
            if (SelectedColorChanged != null)
            {
                SelectedColorChanged(this, e);
            }
        }

        private void ItemsBindingListChanged(object sender, BindingListChangedEventArgs<ColorItem> args)
        {
            // Appended items are inserted one by one before the last entry, keeping their order
            // and leaving "Others" last.
            if (args.ListChangeType == BindingListChangeTypes.Appended)
            {
                foreach (ColorItem item in args.AffectedItems)
                {
                    this.Items.Insert(this.Items.Count - 1, item);
                }
            }

            // Removed items are matched by the same ColorItem objects that were inserted into
            // Items.
            if (args.ListChangeType == BindingListChangeTypes.Removed)
            {
                foreach (ColorItem item in args.AffectedItems)
                {
                    this.Items.Remove(item);
                }
            }
        }

        private void SaveDefaults()
        {
            // Writes five '|'-terminated fields per item: ARGB integer, text, IsDefault, color
            // book name and color name; missing color book info gives empty fields.
            StringBuilder sb = new StringBuilder();

            foreach (ColorItem colorItem in ColorItems)
            {
                sb.Append(colorItem.FColor.SystemColor.ToArgb());
                sb.Append("|");
                sb.Append(colorItem.Text);
                sb.Append("|");
                sb.Append(colorItem.IsDefault.ToString());
                sb.Append("|");

                
                string bookName = string.Empty;
                string colorName = string.Empty;

                if (colorItem.FColor.ColorBookInfo != null)
                {
                    if (colorItem.FColor.ColorBookInfo.ColorBook != null && colorItem.FColor.ColorBookInfo.ColorBook != string.Empty)
                    {
                        bookName = colorItem.FColor.ColorBookInfo.ColorBook;
                    }

                    if (colorItem.FColor.ColorBookInfo.ColorName != null && colorItem.FColor.ColorBookInfo.ColorName != string.Empty)
                    {
                        colorName = colorItem.FColor.ColorBookInfo.ColorName;
                    }
                }

                sb.Append(bookName);
                sb.Append("|");
                sb.Append(colorName);
                sb.Append("|");
            }
            // Drops the final separator, e.g. a single default item named Red with Color.Red
            // (ToArgb -65536) and no book info becomes "-65536|Red|True||".
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            // Stored under "Default Color Items", this control's runtime type and mID, the same
            // key LoadDefaults reads.
            Core.DefaultsManager.SetDefault("Default Color Items", this.GetType(), mID, sb.ToString());
        }

        private void LoadDefaults(List<ColorItem> defaultItems)
        {
            string defaultString = (string)Core.DefaultsManager.GetDefault("Default Color Items", this.GetType(), mID);
            // Nothing saved yet: the supplied list is used, with every item marked as a default.
            if (defaultString == null || defaultString == string.Empty)
            {
                if (defaultItems != null)
                {
                    foreach (ColorItem ci in defaultItems)
                    {
                        ci.IsDefault = true;
                    }

                    mItems.AddRange(defaultItems);
                }
            }
            else
            {
                // Five fields make one item; integer division ignores an incomplete trailing
                // group, e.g. 11 fields yield 2 items.
                string[] strings = defaultString.Split('|');

                for (int i = 0; i < strings.Length / 5; i++)
                {
                    FColor tempColor = new FColor(Color.FromArgb(System.Convert.ToInt32(strings[i * 5])));
                    tempColor.SetColorBookInfo(strings[i * 5 + 3], strings[i * 5 + 4]);
                    // Adding through ColorItems fires ItemsBindingListChanged, so each restored
                    // item enters the combo box; the defaultItems argument is not used on this
                    // path.
                    ColorItems.Add(new ColorItem(tempColor, strings[i * 5 + 1], Boolean.Parse(strings[i * 5 + 2])));
                }
            }
        }

        #endregion
    }
}

#region ***** Using *****
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.FileDialog;
using System.IO;

#endregion

namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class ColorBooksControl : UserControl
    {
        private const int kFunctionItemCount = 4;

        //DefaultNewColorBookName
        private static readonly string msDefaultNewColorBookName = LANDEFEN.UI.UILib.ColorUILib.StringTable.DefaultNewColorBookName;

        //CreateNewColorBook
        private static readonly string msCreateNewColorBook = LANDEFEN.UI.UILib.ColorUILib.StringTable.CreateNewColorBook;

        //RenameCurrentBook
        private static readonly string msRenameCurrentBook = LANDEFEN.UI.UILib.ColorUILib.StringTable.RenameCurrentBook;

        //DeleteColorBookButton
        private static readonly string msDeleteColorBook = LANDEFEN.UI.UILib.ColorUILib.StringTable.DeleteColorBook;

        //ImportColorBookButton
        private static readonly string msImportColorBook = LANDEFEN.UI.UILib.ColorUILib.StringTable.ImportColorBook;

        //ExportColorBookButton
        private static readonly string msExportColorBook = LANDEFEN.UI.UILib.ColorUILib.StringTable.ExportColorBook;

        //ImportColorBookDialogTitle
        private static readonly string msImportDialogTitle = LANDEFEN.UI.UILib.ColorUILib.StringTable.ImportDialogTitle;

        //ExportColorBookDialogTitle
        private static readonly string msExportDialogTitle = LANDEFEN.UI.UILib.ColorUILib.StringTable.ExportDialogTitle;

        //DeleteColorBookDialogTitle
        private static readonly string msDeleteColorBookTitle = LANDEFEN.UI.UILib.ColorUILib.StringTable.DeleteColorBookTitle;

        //DuplicateUserDefinedBookWarning
        private static readonly string msDuplicateUserDefinedBookWarning = LANDEFEN.UI.UILib.ColorUILib.StringTable.DuplicateUserDefinedBookWarning;

        //DuplcatePredefinedBookWarning
        private static readonly string msDuplcatePredefinedBookWarning = LANDEFEN.UI.UILib.ColorUILib.StringTable.DuplcatePredefinedBookWarning;

        //EmptyColorNameWarning
        private static readonly string msEmptyColorNameWarning = LANDEFEN.UI.UILib.ColorUILib.StringTable.EmptyColorNameWarning;

        //DuplicateColorNameWarning
        private static readonly string msDuplicateColorNameWarning = LANDEFEN.UI.UILib.ColorUILib.StringTable.DuplicateColorNameWarning;

        //WarningTitle
        private static readonly string msWarningTitle = LANDEFEN.UI.UILib.ColorUILib.StringTable.WarningTitle;


        /// <summary>
        /// Raised with true when an entry of a user defined book is picked, which is when the name
        /// box and trash button become usable, and with false when the selection moves to a new
        /// book or page, or when the last entry is deleted.
        /// </summary>
        public delegate void BookStyleChangedEventHandler(Boolean e);
        public event BookStyleChangedEventHandler BookStyleChanged;


        #region ***** Fields *****

        /// <summary>
        /// Current book, page and entry shown by the control; the selection handlers, the match and
        /// search routines and the edit methods all read and overwrite them.
        /// </summary>
        private ColorBook mCurrentColorBook;
        private ColorPage mCurrentColorPage;
        private ColorEntry mCurrentColorEntry;
        /// <summary>
        /// Index of the current entry, as the swatch list reports it or as the match and search
        /// routines compute it; -1 means no entry is picked yet.
        /// </summary>
        private int mCurrentColorEntryIndex = -1;
        /// <summary>
        /// Page index of the current selection; -1 stands for an empty user defined book with no
        /// page to show.
        /// </summary>
        private int mCurrentColorPageIndex = -1;

        /// <summary>
        /// Shared color document taken from ColorForm when the control is built; the book lists,
        /// the RGB values and the color book names all live there.
        /// </summary>
        private ColorDocument mColorDocument;
        /// <summary>
        /// Clones of the user defined books, taken once on the first read of UserDefinedColorBooks;
        /// CancelColorChange puts these clones back into the document.
        /// </summary>
        private List<ColorBook> mCopyofUserColorBooks = new List<ColorBook>();

        //Use for delete color book event
        private RenameUserDefinedColorBookDialog mRenameUserDefinedColorBookDialog;
        /// <summary>
        /// Dialog used by DeleteColorBook; a new instance is made for each delete.
        /// </summary>
        private DeleteColorBookDialog mDeleteColorBookDialog;
        //the list of predefined color books
        private List<ColorBook> mPredefinedColorBooks;

        //the list of user defined color books
        private List<ColorBook> mUserdefinedColorBooks;

        /// <summary>
        /// Set from outside through IsSliderButtonEditing; GetNewColorValue writes incoming colors
        /// into the book only while this is true.
        /// </summary>
        private bool mIsSliderButtonEditing;
        #endregion

        #region mfn ColorBooksControl constructor

        /// <summary>
        /// Hooks the document's color changes and the name box's focus loss; Dispose removes both
        /// handlers again, and the other control events are wired in InitializeComponent.
        /// </summary>
        public ColorBooksControl()
        {
            InitializeComponent();

            // ColorForm.Document has to exist already, since it is read here and its ColorChanged
            // event is subscribed at once.
            mColorDocument = ColorForm.Document;
            mColorDocument.ColorChanged += new ColorDocument.ColorChangedEventHandler(GetNewColorValue);
            mColorEntryNameTextBox.LostFocus += new EventHandler(LostFocusOnColorNameBox);
        }
        #endregion

        #region mfn Initialize
        /// <summary>
        /// Must run before the combo box is used, because the constructor only builds the child
        /// controls and leaves the combo box without items.
        /// </summary>
        internal void Initialize()
        {
            mTrashButton.LoadIcon("FinalIcons\\230_delete_16.png", 16, 16);
            // Clearing first keeps a second call from adding every book and command twice.
            mColorComboBox.ClearItems();
            InitItems();
        }
        #endregion 

        #region CurrentPageChanged
        /// <summary>
        /// This handle for colorBookSwtaches when the the current color page index changed.
        /// In this event, the range slider's value will change latter.
        /// The latter operation will cause the colorbookswatches's event. In the
        ///	event handler, the skin must be choosed again.
        /// </summary>
        private void CurrentPageChanged(Boolean updown)
        {
            // Arrow key handler of the swatch list: true moves forward one page and false moves
            // back one page. A predefined book can go forward up to its last page. A user defined
            // book can go forward only while the swatch window still fits, for example with 10
            // pages and 6 swatches per view the start index may go from 3 to 4 (3+6=9<10) but not
            // from 4 to 5 (4+6=10).
            if(updown)
            {
                if(!mCurrentColorBook.IsUserDefined 
                    && mCurrentColorPageIndex < mCurrentColorBook.ColorPages.Count-1)
                    mColorBookRangeSlider.CurrentColorPageIndex = mCurrentColorPageIndex + 1;
                else
                    if (mCurrentColorBook.IsUserDefined
                    && mCurrentColorPageIndex + mColorBookSwatchesList.NumOfPerPage < mCurrentColorBook.ColorPages.Count)
                    mColorBookRangeSlider.CurrentColorPageIndex = mCurrentColorPageIndex + 1;
            }
            else
            {
                // Going back stops at page 0, so the index never drops to -1 from the keyboard.
                if(mColorBookRangeSlider.CurrentColorPageIndex >0)
                mColorBookRangeSlider.CurrentColorPageIndex = mCurrentColorPageIndex - 1;
            }
        }
        #endregion 

        #region CloneBooksList
        //Clone the list of color books
        private List<ColorBook> CloneBooksList(List<ColorBook> colorBooks)
        {
            // Each book is replaced by the result of its own Clone, so the returned list never
            // shares its list instance with the input.
            List<ColorBook> cloneList = new List<ColorBook>();
            foreach (ColorBook cBook in colorBooks)
            {
                cloneList.Add(cBook.Clone() as ColorBook);
            }
            return cloneList;
        }
        #endregion 

        #region mfn IsSliderButtonEditing
        /// <summary>
        /// mIsSliderButtonEditing is used to forbid the operation when mouse down the slider button.
        /// </summary>
        public bool IsSliderButtonEditing { set { mIsSliderButtonEditing = value; } }

        #endregion

        #region CancelColorChange
        /// <summary>
        /// Reset the color book values while cancel the
        /// color panel operation.
        /// </summary>
        public void CancelColorChange()
        {
            // The document's list is emptied and refilled rather than swapped, so anything holding
            // that same list instance sees the restored books. If UserDefinedColorBooks has not
            // been read yet, the snapshot is still empty and the document's list ends up empty.
            mColorDocument.UserDefinedColorBooks.Clear();
            foreach (ColorBook colorBook in mCopyofUserColorBooks)
            {
                mColorDocument.UserDefinedColorBooks.Add(colorBook);
            }
        }
        #endregion 

        #region ShowMatchColorResult
        /// <summary>
        /// Match the new color
        /// </summary>
        public void ShowMatchColorResult()
        {
            // Matches on the document's current RGB; alpha plays no part.
            Color color = Color.FromArgb(mColorDocument.Red, mColorDocument.Green, mColorDocument.Blue);
            // MatchColor sets the current book and the page and entry indices to an exact match
            // or, failing that, to the closest entry.
            MatchColor(color);
            int colorPageIndex = mCurrentColorPageIndex;
            // A user defined book scrolls by single pages, so the matched page is turned into a
            // window start index that keeps the window inside the book.
            if (mCurrentColorBook.IsUserDefined)
            {
                if (mCurrentColorBook.ColorPages.Count <= mColorBookSwatchesList.NumOfPerPage)
                {
                    // The whole book fits in one view, so the window starts at page 0.
                    colorPageIndex = 0;
                }
                else if (colorPageIndex + mColorBookSwatchesList.NumOfPerPage > mCurrentColorBook.ColorPages.Count - 1)
                {
                    // Pulls the window back so that it ends on the last page; for example with 10
                    // pages, 6 per view and a matched page of 7, the check is 7+6=13>9 and the
                    // start becomes 10-6=4.
                    colorPageIndex = mCurrentColorBook.ColorPages.Count - mColorBookSwatchesList.NumOfPerPage;
                }
            }

            // The book is selected before the slider index is written, so the page index set here
            // is the last one applied.
            mColorComboBox.SetSelectedIndex(GetCurrentBookIndex(mCurrentColorBook));
            mColorBookRangeSlider.CurrentColorPageIndex = colorPageIndex;
            mColorBookSwatchesList.Reset();
        }
        #endregion 

        #region ShowSearchColorEntryResult
        /// <summary>
        /// Show the search color entry result
        /// </summary>
        public void ShowSearchColorEntryResult()
        {
            // Looks up the entry by the book name, color name and RGB stored on the document's
            // original color.
            FColor orignalColor = mColorDocument.OriginalColor;
            int colorPageIndex, currentEntryIndex;
           
            // When no entry matches, the book info is removed from both the current and the
            // original colors and the first combo box item is selected.
            if (!SearchColorEntry(orignalColor))
            {
                FColor currentColor = mColorDocument.CurrentColor;
                currentColor.ClearColorBookInfo();
                mColorDocument.OriginalColor.ClearColorBookInfo();
                mColorComboBox.SetSelectedIndex(0);
                return;
            }

            // For a predefined book these are the absolute page and entry indices that
            // SearchColorEntry found.
            colorPageIndex = mCurrentColorPageIndex;
            currentEntryIndex = mCurrentColorEntryIndex;

            if (mCurrentColorBook.IsUserDefined)
            {
                // The book fits in one view: the found page index is itself the swatch offset and
                // the window starts at 0.
                if (mCurrentColorBook.ColorPages.Count <= mColorBookSwatchesList.NumOfPerPage)
                {
                    currentEntryIndex = colorPageIndex;
                    colorPageIndex = 0;
                }
                else if (colorPageIndex + mColorBookSwatchesList.NumOfPerPage> mCurrentColorBook.ColorPages.Count - 1)
                {
                    // Window pinned to the end of the book; for example 10 pages, 6 per view and
                    // page 7 found: the offset is 6-(10-7)=3 and the start is 10-6=4, and 4+3 gets
                    // back to page 7.
                    currentEntryIndex = mColorBookSwatchesList.NumOfPerPage - (mCurrentColorBook.ColorPages.Count - colorPageIndex);
                    colorPageIndex = mCurrentColorBook.ColorPages.Count - mColorBookSwatchesList.NumOfPerPage;
                }
            }
            // The book is selected first, then the page and then the swatch entry, so the entry
            // index is the last value set.
            mColorComboBox.SetSelectedIndex(GetCurrentBookIndex(mCurrentColorBook));
            mColorBookRangeSlider.CurrentColorPageIndex = colorPageIndex;
            mColorBookSwatchesList.CurrentColorEntryIndex = currentEntryIndex;
        }
        #endregion 

        #region ReorderColorEntryHandle
        /// <summary>
        /// After the swatch list reorders entries, the slider is reset so that it reflects the new
        /// page order.
        /// </summary>
        private void ReorderColorEntryHandle(ColorBook book)
        {
            mColorBookRangeSlider.Reset();
        }
        #endregion 

        #region SelectColorBookHandler
        /// <summary>
        /// If current selected color book is predefined, then just do the readonly setting
        /// Because it will cost a lot of times to initialize a ColorPage instance, here we
        /// check if the selected book's ColorPage was initialized. 
        /// If it was not, load it from disk and refersh the ComboBox
        /// </summary>
        /// <param name="selectedColorBook">selected color book</param>
        private void SelectColorBookHandler(ColorBook selectedColorBook)
        {
            // A new book starts with no entry picked, so listeners are told that editing is off
            // and the name box and trash button are disabled.
            if (BookStyleChanged != null)
            {
                BookStyleChanged(false);
            }
            mColorEntryNameTextBox.Enabled = false;
            mTrashButton.Enabled = false;

            //if current color book is user defined and it's empty
            if (selectedColorBook.IsUserDefined)
            {
                // An empty user defined book gets page index -1, while every other book starts at
                // page 0.
                if (selectedColorBook.ColorPages.Count == 0)
                {
                    SelectNullUserDefinedColorBookHandler(selectedColorBook);
                }
                else
                {
                    SelectUnnullUserDefinedColorBookHandler(selectedColorBook);
                }
            }
            else
            {
                //if current color book is predefined
                SelectPredefinedColorBookHandler(selectedColorBook);
            }
            // The book has to be given to the slider and swatch list before the page index,
            // because the index is only meaningful within that book.
            mColorBookRangeSlider.CurrentColorBook = mCurrentColorBook;
            mColorBookSwatchesList.CurrentColorBook = mCurrentColorBook;
            mColorBookRangeSlider.CurrentColorPageIndex = mCurrentColorPageIndex;
        }
        #endregion 

        #region SelectCommandHandler
        /// <summary>
        /// Handle the selecting event for color book's functions
        /// </summary>
        /// <param name="name">selected book</param>
        public void SelectCommandHandler(string name)
        {
            // Commands are told apart by their display strings, the same strings AddCommandItems
            // uses to build the command items.
            if (name == ColorBooksControl.msCreateNewColorBook)
            {
                // Captures and reapplies the current page and swatch before the modal dialog
                // opens.
                SetColorInfoBack();
                if (CreateNewColorBook())
                {
                    // User defined items come right after the predefined ones, so the new book,
                    // added last, sits at predefined count plus user count minus 1; with 3
                    // predefined and 2 user books that is index 4.
                    mColorComboBox.SetSelectedIndex(mColorComboBox.PredefinedBookItems.Count + mColorComboBox.UserDefinedBookItems.Count - 1);
                }
            }
            else if (name == ColorBooksControl.msRenameCurrentBook)
            {
                RenameColorBook();
            }
            else if (name == ColorBooksControl.msDeleteColorBook)
            {
                DeleteColorBook();
            }
            else if (name == ColorBooksControl.msImportColorBook)
            {
                ImportColorBook();
            }
            else if (name == ColorBooksControl.msExportColorBook)
            {
                ExportColorBook();
            }
        }
        #endregion

        #region mPredefinedColorBooks
        /// <summary>
        /// get predefined color books from ColorDocument
        /// </summary>
        private List<ColorBook> PredefinedColorBooks
        {
            // Read from the document once and then cached for the life of the control.
            get
            {
                if (mPredefinedColorBooks == null)
                    mPredefinedColorBooks = mColorDocument.PredefinedColorBooks;
                return mPredefinedColorBooks;
            }
        }
        #endregion 

        #region mUserdefinedColorBooks
        /// <summary>
        ///  get user defined color books from ColorDocument
        /// </summary>
        private List<ColorBook> UserDefinedColorBooks
        {
            get
            {
                // The first read both caches the document's list and takes the clone snapshot that
                // CancelColorChange restores; later reads skip both steps.
                if (mUserdefinedColorBooks == null)
                {
                    mUserdefinedColorBooks = mColorDocument.UserDefinedColorBooks;
                     mCopyofUserColorBooks = CloneBooksList(mUserdefinedColorBooks);
                }
                return mUserdefinedColorBooks;
            }
        }
        #endregion 

        #region mfn InitItems
        private void InitItems()
        {
            // The counts are set before the items are added.
            mColorComboBox.PredefinedCount = PredefinedColorBooks.Count;
            mColorComboBox.UserCount = UserDefinedColorBooks.Count;

            // Predefined items go in first and user defined items after them, which is the order
            // that the index arithmetic in SelectCommandHandler and InsertColorBook depends on.
            foreach (ColorBook cBook in PredefinedColorBooks)
            {
                ColorBookItem item = new ColorBookItem(cBook);
                mColorComboBox.PredefinedBookItems.Add(item);
            }

            foreach (ColorBook cBook in UserDefinedColorBooks)
            {
                ColorBookItem item = new ColorBookItem(cBook);
                mColorComboBox.UserDefinedBookItems.Add(item);
            }
            // Command items are added after all the book items, so they follow the books in the
            // combo box.
            AddCommandItems();
        }

        /// <summary>
        /// The commands are listed as create, rename, delete, import and export, which is not the
        /// order the local variables are declared in.
        /// </summary>
        private void AddCommandItems()
        {
            CommandItem createColorBookCommand = new CommandItem(msCreateNewColorBook);
            CommandItem renameCurrentBookCommand = new CommandItem(msRenameCurrentBook);
            CommandItem importCommand = new CommandItem(msImportColorBook);
            CommandItem exportCommand = new CommandItem(msExportColorBook);
            CommandItem deleteCommand = new CommandItem(msDeleteColorBook);

            mColorComboBox.CommandItemList.Add(createColorBookCommand);
            mColorComboBox.CommandItemList.Add(renameCurrentBookCommand);
            mColorComboBox.CommandItemList.Add(deleteCommand);
            mColorComboBox.CommandItemList.Add(importCommand);
            mColorComboBox.CommandItemList.Add(exportCommand);
        }
        #endregion 

        #region mfn SelectPredefinedColorBookHandler
        /// <summary>
        /// Predefined the selected predefined color book in the ComboBox
        /// </summary>
        /// <param name="currentColorBook">selected predefined color book</param>
        private void SelectPredefinedColorBookHandler(ColorBook currentColorBook)
        {
            // A predefined book with no pages has not been loaded yet, so it is loaded here on
            // first selection.
            if (currentColorBook.ColorPages.Count == 0)
            {
                // The book's position in the predefined list matches its combo item position,
                // because predefined items come first.
                int index = PredefinedColorBooks.IndexOf(currentColorBook);
                mCurrentColorBook = mColorDocument.LoadFullBook(currentColorBook);
                ColorBookItem item = new ColorBookItem(mCurrentColorBook);

                // The combo item is replaced by one that wraps the loaded book, and that same slot
                // is selected again so that the combo box points at the loaded book.
                mColorComboBox.PredefinedBookItems.RemoveAt(index);
                mColorComboBox.PredefinedBookItems.Insert(index, item);

                mColorComboBox.SetSelectedIndex(index);
            }
            else
            {
                mCurrentColorBook = currentColorBook;
            }

            // Predefined books always open at their first page, whether or not they had to be
            // loaded.
            mCurrentColorPageIndex = 0;
        }
        #endregion 

        #region mfn SelectUnnullUserDefinedColorBookHandler
        /// <summary>
        /// If current selected color book is user-defined and not empty, it becomes
        /// the current color book starting at the first page.
        /// </summary>
        /// <param name="currentColorBook">selected user defined color book</param>
        private void SelectUnnullUserDefinedColorBookHandler(ColorBook currentColorBook)
        {
            mCurrentColorBook = currentColorBook;
            mCurrentColorPageIndex = 0;
        }
        #endregion 

        #region mfn SelectNullUserDefinedColorBookHandler
        /// <summary>
        /// If current selected user defined color book is empty, it becomes
        /// the current color book without a current page.
        /// </summary>
        /// <param name="currentColorBook">selected user defined color book</param>
        private void SelectNullUserDefinedColorBookHandler(ColorBook currentColorBook)
        {
            mCurrentColorBook = currentColorBook;
            mCurrentColorPageIndex = -1;
        }
        #endregion 

        #region mfn GetCurrentBookIndex
        /// <summary>
        /// Use the colorBook to get the corresponding index
        /// </summary>
        /// <param name="colorBook">color book to be match to get index</param>
        /// <returns>corresponding index</returns>
        private int GetCurrentBookIndex(ColorBook colorBook)
        {
            // Books are compared by reference, so a book that only has the same name is not found;
            // the result is -1 for a null or missing book and for command items.
            for (int i = 0; i < this.mColorComboBox.Items.Count; i++)
            {
                if (mColorComboBox.Items[i] is ColorBookItem
                    && ((ColorBookItem)mColorComboBox.Items[i]).SelectColorBook == colorBook)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion 

        #region mfn AddColorToColorBook
        /// <summary>
        /// Adding current color entry to color book
        /// </summary>
        /// <param name="colorBook">color book to be add</param>
        /// <param name="colorEntry">color entry to be add</param>
        public void AddColorToColorBook(ColorBook colorBook, ColorEntry colorEntry)
        {
            // The page index from before the change is restored at the end, so adding a color does
            // not move the slider.
            int currentColorPageIndex = mCurrentColorPageIndex;
            int currentColorBookIndex = -1;
            // In user defined books a new color gets a page of its own, with that page colored by
            // the value, and then a single entry on it.
            colorBook.AddColorPagesItem(colorEntry.Value); //add color value to this new page             
            // The passed entry's Name is overwritten with a generated name that is not used
            // anywhere in the book.
            colorEntry.Name = GenerateNewColorName(colorBook);
            colorBook.ColorPages[colorBook.ColorPages.Count - 1].AddColorEntriesItem(colorEntry.Name, colorEntry.Value);

            // The current book is selected again, even when the color went into a different book,
            // so the current book stays in view.
            currentColorBookIndex = GetCurrentBookIndex(mCurrentColorBook);
            mColorComboBox.SetSelectedIndex(currentColorBookIndex);
            // If the current book was empty (page index -1) and received the color, the slider
            // moves to page 0 so that the new swatch can be seen.
            if (colorBook == mCurrentColorBook && currentColorPageIndex == -1)
                currentColorPageIndex = 0;
            mColorBookRangeSlider.CurrentColorPageIndex = currentColorPageIndex;
        }
        #endregion 

        #region mfn GenerateNewColorName
        /// <summary>
        /// Collects every entry name in the book, then tries the localized new color format string
        /// with 1, 2, 3 and so on and returns the first result not in the list. For example, if the
        /// format with 1 and 2 is taken, the name made with 3 comes back. The loop ends because the
        /// book holds only so many names.
        /// </summary>
        private string GenerateNewColorName(ColorBook colorBook)
        {
            string newColorName = string.Empty;
            List<string> nameList = new List<string>();
            foreach (ColorPage page in colorBook.ColorPages)
            {
                foreach (ColorEntry entry in page.ColorEntries)
                {
                    nameList.Add(entry.Name);
                }
            }
            nameList.Sort(new ColorEntryNameComparer());
            for (int i = 1; ; i++)
            {
                newColorName = string.Format(
                    LANDEFEN.UI.UILib.ColorUILib.StringTable.NewColorNameFormatString,
                    i);
                if (!nameList.Contains(newColorName))
                {
                    return newColorName;
                }
            }
            
        }
        /// <summary>
        /// Uses string.Compare, which is case sensitive and culture sensitive.
        /// </summary>
        private class ColorEntryNameComparer : IComparer<string>
        {
            #region IComparer<string> Members

            public int Compare(string x, string y)
            {
                return string.Compare(x, y);
            }

            #endregion
        }
        #endregion 

        #region mfn MatchItem
        /// <summary>
        /// Walks the combo items until it reaches the item for the book or the first item that is
        /// not a book item, such as a command. With 3 predefined and 2 user books and no match, the
        /// walk stops at the first command at index 5, which is not below 5, so the result is -1.
        /// </summary>
        private int MatchItem(ColorBook colorBook)
        {
            int i = 0;
            while (mColorComboBox.Items[i] is ColorBookItem
                && ((ColorBookItem)mColorComboBox.Items[i]).SelectColorBook != colorBook)
            {
                i++;
            }
            if (i < UserDefinedColorBooks.Count + PredefinedColorBooks.Count)
                return i;
            else return -1;
        }
        #endregion 

        #region mfn CreateNewColorBook
        /// <summary>
        /// create a new color book and add it to the colorComboBox
        /// </summary>
        public bool CreateNewColorBook()
        {
            // The dialog takes the name and an optional template book to start from.
            CreateNewColorBookDialog dlg = new CreateNewColorBookDialog();
            //add color book item to the combo box inside clear items
            dlg.AddColorBookItem();
            dlg.ShowDialog(this);

            if (dlg.IsOKButton)
            {
                String colorBookName = dlg.NewColorBookName; //add item to colorbooks
                // Without a template the new book is user defined and has no pages.
                ColorBook oldColorBook,colorBook = new ColorBook(colorBookName, true);
                if (dlg.CurrentSelection != null)
                {
                    if (!dlg.CurrentSelection.IsUserDefined)  //for predefined
                    {
                        // A predefined template that has not been loaded yet is loaded first so
                        // that its entries can be copied.
                        if (dlg.CurrentSelection.ColorPages.Count == 0)
                        {
                            oldColorBook = ColorForm.Document.LoadFullBook(dlg.CurrentSelection);
                        }
                        else
                        {
                            oldColorBook = dlg.CurrentSelection;
                        }
                        // The template is converted to one entry per page, and its name is then
                        // replaced with the name the user typed.
                        colorBook = ChangeColorBookFormat(oldColorBook);
                        colorBook.Name = colorBookName;
                    }
                    else
                    {
                        // A user defined template's pages are copied into the new book.
                        colorBook.ColorPages = (dlg.CurrentSelection.Clone() as ColorBook).ColorPages;
                    }

                }

                // Added to the end of the user defined list, which is why SelectCommandHandler
                // then selects the last user book.
                ColorForm.Document.UserDefinedColorBooks.Add(colorBook);

                // The combo box is rebuilt from the lists so that the new book gets an item.
                mColorComboBox.ClearItems();
                InitItems();
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion 

        #region mfn RenameColorBook
        /// <summary>
        /// Renames the current color book.
        /// If this color book is predefined, a warning is shown instead.
        /// If this color book is user defined, a dialog asks for the new color book
        /// name. If the current color belongs to the renamed book, its color book
        /// information is updated to the new name.
        /// </summary>
        private void RenameColorBook()
        {
            // Captures and reapplies the current page and swatch before the modal dialog opens.
            SetColorInfoBack();
            //if selected color book is user defined color book
            if (mCurrentColorBook.IsUserDefined)
            {
                mRenameUserDefinedColorBookDialog = new RenameUserDefinedColorBookDialog();
                //the original name is the current color book name
                mRenameUserDefinedColorBookDialog.SetOriginalName(mCurrentColorBook.Name);
                mRenameUserDefinedColorBookDialog.ShowDialog(this);

                //if user press OK button
                if (mRenameUserDefinedColorBookDialog.IsOKButton)
                {
                    //use the selection index to find the corresponding color book
                    ColorBook renameColorBook;
                    string previousName = mCurrentColorBook.Name;
                    //the new color book name
                    string newName = mRenameUserDefinedColorBookDialog.NewColorBookName;

                    // The book is found in the user defined list by reference, so the object
                    // renamed here is mCurrentColorBook itself.
                    renameColorBook = UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)];

                    renameColorBook.Name = newName;

                    // Only when the current color was taken from this book, compared by its old
                    // name, are the document's book and color names and the color's book info
                    // rewritten to the new book name.
                    if (this.mColorDocument.CurrentColor.ColorBookInfo.ColorBook == previousName)
                    {
                        SetBookInfo();
                        this.mColorDocument.CurrentColor.SetColorBookInfo(
                            mCurrentColorBook.Name,
                            mCurrentColorEntry.Name);
                    }
                }
            }
            else
            {
                // Predefined books cannot be renamed, so only a warning is shown.
                V12MessageBox.Show(
                    LANDEFEN.UI.UILib.ColorUILib.StringTable.RenamePredefinedBookWarning,
                    null,
                    MessageBoxButtons.OK, "RenamePredefinedColorBook");
            }
        }
        #endregion 

        #region mfn DeleteColorBook
        /// <summary>
        /// Deletes a user defined color book chosen in a dialog. Predefined color books
        /// can not be removed from the color books list. After the book is removed, the
        /// combo box is filled again and the selection is moved to the matching item.
        /// If the current color belongs to the deleted book, its color book information
        /// is cleared.
        /// </summary>
        private void DeleteColorBook()
        {
            // The page and entry indices are saved before the dialog opens so that the view of a
            // book that survives the delete can be put back.
            int index = -1;
            int colorPageIndex = mCurrentColorPageIndex;
            int currentEntryIndex = mCurrentColorEntryIndex;
            SetColorInfoBack();
            mDeleteColorBookDialog = new DeleteColorBookDialog();
            mDeleteColorBookDialog.CurrentSelection = mCurrentColorBook;
            mDeleteColorBookDialog.AddUserDefinedColorBook();
            // Combo index of the current book before anything is removed; the selection after the
            // delete is worked out from it.
            index = GetCurrentBookIndex(mCurrentColorBook);
            mDeleteColorBookDialog.ShowDialog(this);

            // A count of zero means there are no user defined books to delete, so nothing happens.
            if (mDeleteColorBookDialog.IsOKButton && UserDefinedColorBooks.Count != 0)
            {
                string deletedName = mDeleteColorBookDialog.CurrentSelection.Name;

                //select index is for the last color book in the tree, after remove a color book from the top
                //of the tree, the select index should be reduced one, so that it match the one in the tree.
                int deletedBookIndex = GetCurrentBookIndex(mDeleteColorBookDialog.CurrentSelection);

                UserDefinedColorBooks.Remove(mDeleteColorBookDialog.CurrentSelection);

                mColorComboBox.ClearItems();
                InitItems();		

                // The current book was deleted: if it was not the last book, the same index now
                // holds the next book; if it was the last, the previous index is used. For
                // example, with 3 predefined books and user books at 3, 4 and 5, deleting the book
                // at 5 gives 5<5 false and selects 4, while deleting the book at 4 gives 4<5 and
                // selects 4, now the former 5.
                if (mCurrentColorBook == mDeleteColorBookDialog.CurrentSelection)
                {
                    if (deletedBookIndex < PredefinedColorBooks.Count + UserDefinedColorBooks.Count)
                    {
                        mColorComboBox.SetSelectedIndex(index);
                    }
                    else
                    {
                        this.mColorComboBox.SetSelectedIndex(index - 1);
                    }
                }
                else
                {
                    // Another book was deleted: if it sat above the current one, every later item
                    // moved up one place, so the current index drops by one; for example, current
                    // at 5 and deleted at 3 selects 4.
                    if (deletedBookIndex < index)
                    {
                        this.mColorComboBox.SetSelectedIndex(index - 1);
                    }
                    else
                        this.mColorComboBox.SetSelectedIndex(index);
                    // The surviving current book gets back the page and swatch that were showing
                    // before the delete.
                    mColorBookRangeSlider.CurrentColorPageIndex = colorPageIndex;
                    mColorBookSwatchesList.CurrentColorEntryIndex = currentEntryIndex;
                }
                FColor currentColor = this.mColorDocument.CurrentColor;
                // A current color that came from the deleted book loses its book info, both on the
                // document and on the color.
                if(currentColor.ColorBookInfo.ColorBook==deletedName)
                {
                    mColorDocument.BookName = null;
                    mColorDocument.ColorName = null;
                    mColorDocument.CurrentColor.ClearColorBookInfo();
                }
            }
        }
        #endregion 

        #region mfn ImportColorBook
        /// <summary>
        /// Open a dialog. The user can select the wanted .cbk file. And then open it to get
        /// the ColorBook data. If a user defined color book with the same name is already in
        /// the list, a warning asks if it should be replaced by the loaded one. If the name
        /// is used by a predefined book, a warning asks to rename the imported book. At last,
        /// the color book is inserted into the list and selected in the combobox.
        /// </summary>
        private void ImportColorBook()
        {
            // The custom file dialog is disposed by the using block when import ends on any path.
            using (LANDEFEN.UI.UILib.FileDialog.OpenFileDialog dlg = new LANDEFEN.UI.UILib.FileDialog.OpenFileDialog())
            {
                //get selected file's path and extension
                SetColorInfoBack();
                dlg.HelpTopicID = "ImportColorBookDialog";
                dlg.Title = msImportDialogTitle;
                dlg.Filter = LANDEFEN.UI.UILib.ColorUILib.StringTable.CBKFileFilter+" (*.cbk)|*.cbk";
                dlg.ReadOnlyFileActions = ReadOnlyFileActions.ShowWarning;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    string fileName = dlg.FileName;
                    try
                    {
                        #region
                        // Load failures that raise ArgumentException go to the catch below; other
                        // exceptions are not caught here.
                        ColorBook colorBook = ColorBook.Load(fileName);
                        //satisfied the following conditions can be imported
                        //if there is already a color book with the file's name, then show a dialog and user
                        //selects to replace this one or not. if it is not replaced, nothing occurs.
                        //otherwise, the current color book directly replace the original one.
                        int bookIndex = FindBookIndex(UserDefinedColorBooks, colorBook.Name);
                        // Names are compared exactly; a user defined book with the same name is
                        // replaced in place only if the user answers Yes.
                        if (bookIndex != -1)
                        {
                            DialogResult result = V12MessageBox.Show(
                                    msDuplicateUserDefinedBookWarning,
                                    msWarningTitle,
                                    MessageBoxButtons.YesNo);
                            if (result == DialogResult.No)
                            {
                                return;
                            }
                            else
                            {
                                // The old book is removed and the new one is put at the same
                                // index, so the book list keeps its order.
                                UserDefinedColorBooks.RemoveAt(bookIndex);
                                InsertColorBook(colorBook, bookIndex);
                                return;
                            }
                        }
                        else
                        {
                            //if the name of this color book is same as a predefined color book,
                            //there is a warning that operation is prohibited and ask for change the imported
                            //color book's name or not. if not, return; if yes, call rename dialog and set the new name
                            bookIndex = FindBookIndex(PredefinedColorBooks, colorBook.Name);
                            // A predefined book with the same name cannot be replaced, so on Yes
                            // the user picks a new name for the imported book.
                            if (bookIndex != -1)
                            {
                                DialogResult result = V12MessageBox.Show(
                                    msDuplcatePredefinedBookWarning,
                                    msWarningTitle,
                                    MessageBoxButtons.YesNo);
                                if (result == DialogResult.No)
                                {
                                    return;
                                }
                                else
                                {
                                    RenameUserDefinedColorBookDialog renameDlg = new RenameUserDefinedColorBookDialog();
                                    //set the name temporarily
                                    renameDlg.SetOriginalName(colorBook.Name);
                                    renameDlg.ShowDialog(this);
                                    if (!renameDlg.IsOKButton)
                                    {
                                        return;
                                    }
                                    // The name from the rename dialog is used as entered and is
                                    // not checked against the lists again.
                                    colorBook.Name = renameDlg.NewColorBookName;
                                    InsertColorBook(colorBook, UserDefinedColorBooks.Count);
                                    return;
                                }
                            }
                            else
                            {
                                // A book with a new name is appended after the existing user
                                // defined books.
                                InsertColorBook(colorBook, UserDefinedColorBooks.Count);
                                return;
                            }
                        }
                        #endregion
                        
                    }
                    catch (ArgumentException)
                    {
                        V12MessageBox.Show(
                            LANDEFEN.UI.UILib.ColorUILib.StringTable.OpenColorBookFailedMessage,
                            LANDEFEN.UI.UILib.ColorUILib.StringTable.OpenColorBookFailedMsgTitle,
                             MessageBoxButtons.OK);
                    }
                }
            }
        }
        /// <summary>
        /// Inserts into the user defined list, rebuilds the combo box and selects the new item,
        /// whose combo index is the predefined count plus the list index; for example, 3 predefined
        /// books and an insert at 1 give index 4.
        /// </summary>
        private void InsertColorBook(ColorBook book,int index)
        {
            UserDefinedColorBooks.Insert(index, book);
            mColorComboBox.ClearItems();
            InitItems();
            int selectIndex = PredefinedColorBooks.Count + index;
            mColorComboBox.SetSelectedIndex(selectIndex);
        }

        /// <summary>
        /// Finds the index of the color book in the given list by its name
        /// </summary>
        /// <param name="bookList">the list of color books</param>
        /// <param name="bookName">the name of the color book</param>
        /// <returns></returns>
        private int FindBookIndex(List<ColorBook> bookList, string bookName)
        {
            // Returns the first book whose name equals the given name exactly (ordinal and case
            // sensitive), or -1.
            for (int i = 0; i < bookList.Count; i++)
            {
                if (bookList[i].Name == bookName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Check if the new color book's name is duplicate with any color book already
        /// in the color books list. if yes, return true, otherwise false.
        /// </summary>
        /// <param name="name">the new color book's name</param>
        /// <returns>Boolean:if there is with the same name in the color books list return true, otherwise false.</returns>
        private Boolean CheckDuplicateName(string name)
        {
            foreach (ColorBook cBook in PredefinedColorBooks)
            {
                if (cBook.Name == name)
                {
                    return true;
                }
            }
            foreach (ColorBook ucBook in UserDefinedColorBooks)
            {
                if (ucBook.Name == name)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion 

        #region mfn ExportColorBook
        /// <summary>
        /// Exports the current color book to the selected location with the selected filename and
        /// extension.
        /// </summary>
        private void ExportColorBook()
        {
            // The custom save dialog is disposed by the using block.
            using (LANDEFEN.UI.UILib.FileDialog.SaveFileDialog dlg = new LANDEFEN.UI.UILib.FileDialog.SaveFileDialog())
            {
                // Captures and reapplies the current page and swatch before the modal dialog
                // opens.
                SetColorInfoBack();
                dlg.HelpTopicID = "ExportColorBookDialog";
                dlg.Title = msExportDialogTitle;
                dlg.Filter = LANDEFEN.UI.UILib.ColorUILib.StringTable.CBKFileFilter+" (*.cbk)|*.cbk";

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {

                    // Every book, predefined ones included, is written as a user defined copy with
                    // one entry per page.
                    ColorBook copyBook = ChangeColorBookFormat(mCurrentColorBook);
                    //get file's name and file's path
                    string destDir = System.IO.Path.GetDirectoryName(dlg.FileName);
                    string fileName = System.IO.Path.GetFileName(dlg.FileName);
                    try
                    {
                        copyBook.Save(destDir, fileName);
                    }
                    catch (IOException e)
                    {
                        // Only IOException is caught, and its message is shown in an error box.
                        V12MessageBox.Show(e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        #endregion 

        #region mfn SetColorInfoBack
        /// <summary>
        /// Becaue in the time of trigger event of module dialog doesn't change the color info.
        /// we defore the find operation we are saved the current info, after trigger event of
        /// module dialog we set these infomation to current control
        /// </summary>
        private void SetColorInfoBack()
        {
            // The page and swatch indices are read before the book is selected again, because
            // selecting a book runs through SelectColorBookHandler, which resets the page to 0 or
            // -1; the saved values are written back afterwards.
            int colorIndex = mColorBookRangeSlider.CurrentColorPageIndex;
            int entryIndex = mColorBookSwatchesList.CurrentColorEntryIndex;
            int index = -1;
            index = GetCurrentBookIndex(mCurrentColorBook);
            mColorComboBox.SetSelectedIndex(index);
            mColorBookRangeSlider.CurrentColorPageIndex = colorIndex;
            mColorBookSwatchesList.CurrentColorEntryIndex = entryIndex;
        }
        #endregion

        #region mfn ChangeColorBookFormat
        /// <summary>
        /// Builds a user defined book with the same name in which every entry of the source becomes
        /// its own page, with the page colored by the entry's value, keeping page and entry order.
        /// For example, 2 pages of 3 entries become 6 pages with one entry each. The source book is
        /// left unchanged.
        /// </summary>
        private ColorBook ChangeColorBookFormat(ColorBook predefinedBook)
        {
            ColorBook copyBook = new ColorBook(predefinedBook.Name, true);
            for (int i = 0; i < predefinedBook.ColorPages.Count; i++)
            {
                for (int j = 0; j < predefinedBook[i].ColorEntries.Count; j++)
                {
                    string name;
                    FColor value;

                    name = predefinedBook[i][j].Name;
                    value = predefinedBook[i][j].Value;
                    copyBook.AddColorPagesItem(value);
                    copyBook[copyBook.ColorPages.Count - 1].AddColorEntriesItem(name, value);
                }
            }
            return copyBook;
        }
        #endregion

        #region mfn GetNewColorValue
        /// <summary>
        /// Event handler for new color update of the Parent color.
        /// While a slider button is being edited in a user defined color book,
        /// the selected color entry takes the new color.
        /// </summary>
        /// <param name="e">Color Changed event arguments</param>
        private void GetNewColorValue(ColorChangedEventArgs e)
        {
            // Alpha is dropped; the entry gets an opaque color built from the event's RGB.
            FColor colorValue =new FColor (Color.FromArgb(e.R, e.G, e.B));
            // Incoming colors change a book only while a slider button is being edited and the
            // current book is user defined.
            if (mIsSliderButtonEditing)
            {
                if (mCurrentColorBook.IsUserDefined == true)
                {

                    // When the book fits in one view the swatch index is the page index; otherwise
                    // the page is the slider start plus the swatch offset, for example 4+2 gives
                    // page 6.
                    if (mCurrentColorBook.ColorPages.Count <= mColorBookSwatchesList.NumOfPerPage)
                    {
                        // Both the single entry on the page and the page's own color are set, so
                        // the swatch and the stored entry agree.
                        UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)]
                           [mColorBookSwatchesList.CurrentColorEntryIndex]
                           [0].Value = colorValue;
                        UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)]
                            [mColorBookSwatchesList.CurrentColorEntryIndex].PageColor = colorValue;
                    }
                    else
                    {
                        UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)]
                           [mColorBookRangeSlider.CurrentColorPageIndex + mColorBookSwatchesList.CurrentColorEntryIndex]
                           [0].Value = colorValue;
                        UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)]
                            [mColorBookRangeSlider.CurrentColorPageIndex + mColorBookSwatchesList.CurrentColorEntryIndex].PageColor = colorValue;
                    }

                    // The current book and page are looked up again and both controls are reset so
                    // that they repaint with the edited color.
                    mCurrentColorBook = UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)];
                    mCurrentColorPage = mCurrentColorBook[mColorBookRangeSlider.CurrentColorPageIndex];
                    mColorBookRangeSlider.Reset();
                    mColorBookSwatchesList.Reset();
                }
            }
        }
        #endregion 

        #region LostFocusOnColorNameBox
        /// <summary>
        /// When focus lost from the Name TextBox, change the color entry name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LostFocusOnColorNameBox(object sender, System.EventArgs e)
        {
            ChangeColorEntryName();
        }
        #endregion

        #region PreviewKeyDownOnColorNameBox
        /// <summary>
        /// For Enter and Esc key pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewKeyDownOnColorNameBox(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Marking the key as an input key lets the text box receive Enter and Escape
                // itself; Enter commits the typed name.
                case System.Windows.Forms.Keys.Enter:
                    e.IsInputKey = true;
                    ChangeColorEntryName();
                    break;
                case System.Windows.Forms.Keys.Escape:
                    // Escape drops the edit and puts back the current entry's name.
                    e.IsInputKey = true;
                    mColorEntryNameTextBox.Text = mCurrentColorEntry.Name;
                    break;
            }
        }
        #endregion 

        #region ChangeColorEntryName
        /// <summary>
        /// Renames the entry of the selected swatch in a user defined book. The name must pass
        /// CheckColorName, and the page is found the same way as in GetNewColorValue.
        /// </summary>
        private void ChangeColorEntryName()
        {
            int entryIndex;
            ColorEntry colorEntry;
            string newName = mColorEntryNameTextBox.Text;

            if (mCurrentColorBook.IsUserDefined && CheckColorName(newName))
            {
                if (mCurrentColorBook.ColorPages.Count <= mColorBookSwatchesList.NumOfPerPage)
                {
                    entryIndex = mColorBookSwatchesList.CurrentColorEntryIndex;
                }
                else
                {
                    entryIndex = mColorBookRangeSlider.CurrentColorPageIndex + mColorBookSwatchesList.CurrentColorEntryIndex;
                }
                // A user defined page holds one entry, so entry 0 of the page is the one renamed.
                colorEntry = UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)][entryIndex][0];
                colorEntry.Name = newName;

                mCurrentColorBook = UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)];
                mCurrentColorPage = mCurrentColorBook[mColorBookRangeSlider.CurrentColorPageIndex];
               // The swatch list gets back the stored entry index so the same swatch stays
               // selected after the rename.
               mColorBookSwatchesList.CurrentColorEntryIndex=mCurrentColorEntryIndex;
            }
        }

        /// <summary>
        /// Rejects blank or whitespace names and names already used by another entry of the current
        /// book. On rejection the box gets back the old name, a warning is shown and false is
        /// returned. An entry whose name equals the current entry's name is skipped, so keeping the
        /// name unchanged passes.
        /// </summary>
        private Boolean CheckColorName(string name)
        {
            string currentColorEntryName = mCurrentColorEntry.Name;

            if (name.Trim() == string.Empty)
            {
                mColorEntryNameTextBox.Text = currentColorEntryName;
                V12MessageBox.Show(msEmptyColorNameWarning, msWarningTitle);
                return false;
            }
            foreach (ColorPage cPage in mCurrentColorBook.ColorPages)
            {
                foreach (ColorEntry colorEntry in cPage.ColorEntries)
                {
                    if (colorEntry.Name == name && colorEntry.Name!=mCurrentColorEntry.Name)
                    {
                        mColorEntryNameTextBox.Text = currentColorEntryName;
                        V12MessageBox.Show(msDuplicateColorNameWarning, msWarningTitle);
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion

        #region SelectedColorPageChangedEventHandler
        /// <summary>
        /// In the range slider, if page changed changed to a new page, here in function can set the
        /// corresponding page and record the page index.
        /// </summary>
        /// <param name="currentColorPageIndex">index of the new page</param>
        private void SelectedColorPageChangedEventHandler(int currentColorPageIndex)
        {
            // A negative index means the book has no page to show, so the current page is left as
            // it was.
            if (currentColorPageIndex >= 0)
            {
                mCurrentColorPage = mCurrentColorBook[currentColorPageIndex];
            }
            mColorEntryNameTextBox.Enabled = false;
            mTrashButton.Enabled = false;
            // While the swatch list has focus, no false is sent to listeners.
            if (BookStyleChanged != null && !mColorBookSwatchesList.Focused)
            {
                BookStyleChanged(false);
            }
            // The new page goes to the swatch list and its entry selection is cleared, so no
            // swatch stays picked after a page change.
            mCurrentColorPageIndex = currentColorPageIndex;
            mColorBookSwatchesList.CurrentColorPageIndex = mCurrentColorPageIndex;
            mColorBookSwatchesList.CurrentColorEntryIndex = -1;


        }
        #endregion

        #region MatchColor
        /// <summary>
        /// Searching the color book with the coresponding color that user want.
        /// </summary>
        /// <param name="color">color to be matched</param>
        private void MatchColor(Color color)
        {
            // Searches every book for an entry with exactly the given RGB, and failing that for
            // the entry with the smallest sum of absolute channel differences. The largest such
            // sum is 3*255=765, so a start value of 1000 lets the first entry always become the
            // first candidate.
            int pageIndex = 0;
            int entryIndex = 0;

            ColorBook matchedBook = null;
            // those var are for the matched color
            int matchedPageIndex = 0;
            int matchedEntryIndex = 0;

            int min = 1000;
            // loop the whole color books
            ColorBook book;
            // Any predefined book that has not been loaded is loaded first, and its combo item is
            // replaced so that the combo box wraps the loaded book.
            for (int j = 0; j < PredefinedColorBooks.Count; j++)
            {
                book = PredefinedColorBooks[j];
                if (book.ColorPages.Count == 0)
                {
                    ColorBook newbook = mColorDocument.LoadFullBook(book);
                    ColorBookItem newitem = new ColorBookItem(newbook);

                    int index = MatchItem(book);

                    mColorComboBox.PredefinedBookItems.RemoveAt(index);
                    mColorComboBox.PredefinedBookItems.Insert(index, newitem);    
                }
            }
            foreach (ColorBook book2 in PredefinedColorBooks)
            {
                // Page and entry counters start at 0 and are increased before use, so the stored
                // indices subtract 1 to make them 0-based.
                pageIndex = 0;
                foreach (ColorPage page in book2.ColorPages)
                {
                    pageIndex++;
                    entryIndex = 0;
                    foreach (ColorEntry entry in page.ColorEntries)
                    {
                        entryIndex++;
                        int redValue = Math.Abs(color.R - entry.Value.SystemColor.R);
                        int greenValue = Math.Abs(color.G - entry.Value.SystemColor.G);
                        int blueValue = Math.Abs(color.B - entry.Value.SystemColor.B);

                        // An exact match ends the search at once and sets the book, page and entry
                        // together.
                        if (redValue == 0 && greenValue == 0 && blueValue == 0)
                        {
                            mCurrentColorBook = book2;
                            mCurrentColorPage = page;
                            mCurrentColorPageIndex = pageIndex - 1;
                            mCurrentColorEntry = entry;
                            mCurrentColorEntryIndex = entryIndex - 1;
                            return;
                        }

                        // For example, target (10,20,30) against entry (12,18,30) gives 2+2+0=4; a
                        // strictly smaller sum is needed to take over, so on a tie the earlier
                        // entry wins.
                        int sum = redValue + greenValue + blueValue;

                        // save the closest value
                        if (sum < min)
                        {
                            min = sum;
                            matchedBook = book2;
                            matchedPageIndex = pageIndex - 1;
                            matchedEntryIndex = entryIndex - 1;
                        }
                    }
                }
            }
            // User defined books are scanned after all predefined ones, so on equal distance a
            // predefined entry wins.
            foreach (ColorBook book3 in UserDefinedColorBooks)
            {
                pageIndex = 0;

                foreach (ColorPage page in book3.ColorPages)
                {
                    pageIndex++;
                    foreach (ColorEntry entry in page.ColorEntries)
                    {
                        int redValue = Math.Abs(color.R - entry.Value.SystemColor.R);
                        int greenValue = Math.Abs(color.G - entry.Value.SystemColor.G);
                        int blueValue = Math.Abs(color.B - entry.Value.SystemColor.B);

                        if (redValue == 0 && greenValue == 0 && blueValue == 0)
                        {
                            mCurrentColorBook = book3;
                            mCurrentColorPage = page;
                            mCurrentColorEntry = entry;
                            mCurrentColorPageIndex = pageIndex - 1;
                            mCurrentColorEntryIndex = entryIndex;

                            return;
                        }
                        int sum = redValue + greenValue + blueValue;

                        // save the closest value
                        if (sum < min)
                        {
                            min = sum;
                            matchedBook = book3;
                            matchedPageIndex = pageIndex - 1;
                            // User defined pages hold one entry, so the closest match there is
                            // recorded as entry 0 of its page.
                            matchedEntryIndex = 0;	// here there is no subtraction for Index++
                        }
                    }
                }
            }
            // Without an exact match only the book and the two indices are set; mCurrentColorPage
            // and mCurrentColorEntry keep their earlier values, and the book is null when there
            // are no entries at all.
            mCurrentColorBook = matchedBook;
            mCurrentColorPageIndex = matchedPageIndex;
            mCurrentColorEntryIndex = matchedEntryIndex;
        }
        #endregion

        #region SearchColorEntry
        /// <summary>
        /// Find the color entry in the color books
        /// </summary>
        /// <param name="targetColor">color with its color book information</param>
        private bool SearchColorEntry(FColor targetColor)
        {
            // An entry counts as found only if the book name, color name and all three RGB
            // channels are equal; proximity plays no part here.
            string colorBookName = targetColor.ColorBookInfo.ColorBook;
            string colorName = targetColor.ColorBookInfo.ColorName;
            System.Drawing.Color color = targetColor.SystemColor;
            int redValue=color.R;
            int greenValue=color.G;
            int blueValue=color.B;
            
            ColorBook matchedBook = null;

            int pageIndex = 0;
            int entryIndex = 0;

            foreach (ColorBook cBook in PredefinedColorBooks)
            {
                pageIndex = 0;
                // Only books whose name equals the stored book name are searched.
                if (cBook.Name == colorBookName)
                {
                    // A predefined book that has not been loaded is loaded, its combo item
                    // replaced, and the loaded copy searched.
                    if (cBook.ColorPages.Count == 0)
                    {
                        ColorBook newbook = mColorDocument.LoadFullBook(cBook);
                        ColorBookItem newitem = new ColorBookItem(newbook);

                        int index = MatchItem(cBook);

                        mColorComboBox.PredefinedBookItems.RemoveAt(index);
                        mColorComboBox.PredefinedBookItems.Insert(index, newitem);
                        matchedBook = newbook;
                    }
                    else
                    {
                        matchedBook = cBook;
                    }
                    foreach (ColorPage page in matchedBook.ColorPages)
                    {
                        entryIndex = 0;
                        foreach (ColorEntry entry in page.ColorEntries)
                        {
                            int redValuecompare = entry.Value.SystemColor.R;
                            int greenValuecompare = entry.Value.SystemColor.G;
                            int blueValuecompare = entry.Value.SystemColor.B;
                            if (colorName == entry.Name && redValue == redValuecompare && greenValue == greenValuecompare && blueValue == blueValuecompare)
                            {
                                mCurrentColorBook = matchedBook;
                                mCurrentColorPage = page;
                                // Both indices here are 0-based positions within the matched
                                // predefined book.
                                mCurrentColorPageIndex = pageIndex;
                                mCurrentColorEntry = entry;
                                mCurrentColorEntryIndex = entryIndex;
                                return true;
                            }
                            entryIndex++;
                        }
                        pageIndex++;
                    }
                }
            }
            foreach (ColorBook cBook in UserDefinedColorBooks)
            {
                pageIndex = 0;
                if (cBook.Name == colorBookName)
                {
                    foreach (ColorPage page in cBook.ColorPages)
                    {
                        foreach (ColorEntry entry in page.ColorEntries)
                        {
                            int redValuecompare = entry.Value.SystemColor.R;
                            int greenValuecompare = entry.Value.SystemColor.G;
                            int blueValuecompare = entry.Value.SystemColor.B;

                            if (colorName == entry.Name && redValue == redValuecompare && greenValue == greenValuecompare && blueValue == blueValuecompare)
                            {
                                mCurrentColorBook = cBook;
                                mCurrentColorPage = page;
                                mCurrentColorPageIndex = pageIndex;
                                mCurrentColorEntry = entry;
                                // A user defined page holds one entry, so the entry index is 0 and
                                // the page index says which color it is.
                                mCurrentColorEntryIndex = 0;
                                return true;
                            }
                        }
                        pageIndex++;
                    }
                }
            }
            return false;
        }
        #endregion

        #region mfn SetBookInfo
        /// <summary>
        /// Copies the current book and entry names into the document; mCurrentColorEntry has to be
        /// set before this is called.
        /// </summary>
        private void SetBookInfo()
        {
            this.mColorDocument.BookName = mCurrentColorBook.Name;
            this.mColorDocument.ColorName = mCurrentColorEntry.Name;
        }
        #endregion 

        #region PickerPosChangedEventHandler
        /// <summary>
        /// After click on a new color entry, this color will be set into the color file and
        /// viewport, and the name of color book and name of color entry are put into the textboxes.
        /// </summary>
        /// <param name="currentColorEntry">the selected color entry</param>
        private void PickerPosChangedEventHandler(ColorEntry currentColorEntry)
        {
            // The swatch list's index is stored even when the entry is null, so clearing the
            // selection also clears the stored index.
            mCurrentColorEntryIndex = mColorBookSwatchesList.CurrentColorEntryIndex;
            if (currentColorEntry != null)
            {
                mCurrentColorEntry = currentColorEntry;
                Color systemColor = currentColorEntry.Value.SystemColor;
                // Writing the RGB to the document raises its ColorChanged event, which reaches
                // GetNewColorValue; that handler only changes the book while a slider button is
                // being edited.
                mColorDocument.SetRGB(
                    systemColor.R,
                    systemColor.G,
                    systemColor.B);

                SetBookInfo();

                mColorEntryNameTextBox.Text = currentColorEntry.Name;

                // Only user defined entries can be renamed or deleted, so only they enable the
                // name box and trash button and report true.
                if (mCurrentColorBook.IsUserDefined)
                {
                    mColorEntryNameTextBox.Enabled = true;
                    mTrashButton.Enabled = true;
                    if (BookStyleChanged != null)
                        BookStyleChanged(true);
                }

            }
            
        }

        #endregion

        # region TrashIconClick
        /// <summary>
        /// Deletes the selected entry when the trash button is clicked.
        /// </summary>
        private void TrashIconClick(object sender, EventArgs e)
        {
            DeleteColorEntry();
        }
        #endregion 

        #region DeleteColorEntry
        /// <summary>
        /// Works out the absolute page of the selected swatch, deletes that page, then moves the
        /// slider and swatch selection so they still point inside the smaller book. If the book
        /// fits in one view the swatch index is the page. If the window sits at the end of the
        /// book, the page is count minus the number per view plus the swatch; for example 10 pages,
        /// 6 per view, slider 4 and swatch 5 give 10-6+5=9. Otherwise it is slider plus swatch.
        /// </summary>
        private void DeleteColorEntry()
        {
            int entryIndex;
            // The entry index from before the delete, used to restore the selection when the
            // deleted swatch was not the last one.
            int entryIndexSave = mCurrentColorEntryIndex;
            ColorPage colorpage;
            if (mCurrentColorBook.ColorPages.Count <= mColorBookSwatchesList.NumOfPerPage)
            {
                entryIndex = mColorBookSwatchesList.CurrentColorEntryIndex;
            }
            else
            {
                if (mColorBookRangeSlider.CurrentColorPageIndex + mColorBookSwatchesList.NumOfPerPage >= mCurrentColorBook.ColorPages.Count)
                {
                    entryIndex = mCurrentColorBook.ColorPages.Count - mColorBookSwatchesList.NumOfPerPage + mColorBookSwatchesList.CurrentColorEntryIndex;
                }
                else
                {
                    entryIndex = mColorBookRangeSlider.CurrentColorPageIndex + mColorBookSwatchesList.CurrentColorEntryIndex;
                }
            }
            colorpage = mCurrentColorBook[entryIndex];


            // The page is deleted through the user defined list entry, which is the same object as
            // mCurrentColorBook, so the count checks below already see the smaller book.
            UserDefinedColorBooks[UserDefinedColorBooks.IndexOf(mCurrentColorBook)].DeleteColorPage(colorpage);
            // With at least one full view left, the slider stays where it is if the window still
            // fits and moves back one otherwise; for example, 10 pages become 9 with the slider at
            // 4, and since 4<=9-6 is false it moves to 3.
            if (mCurrentColorBook.ColorPages.Count >= mColorBookSwatchesList.NumOfPerPage)
            {
                if (mColorBookRangeSlider.CurrentColorPageIndex <= mCurrentColorBook.ColorPages.Count - mColorBookSwatchesList.NumOfPerPage)
                {
                    mColorBookRangeSlider.CurrentColorPageIndex = mColorBookRangeSlider.CurrentColorPageIndex;
                }
                else
                {
                    mColorBookRangeSlider.CurrentColorPageIndex = mColorBookRangeSlider.CurrentColorPageIndex - 1;
                }
            }
            else if (mCurrentColorBook.ColorPages.Count < mColorBookSwatchesList.NumOfPerPage && mCurrentColorBook.ColorPages.Count > 0)
            {
                mColorBookRangeSlider.CurrentColorPageIndex = 0;
            }

            if (mCurrentColorBook.ColorPages.Count >= mColorBookSwatchesList.NumOfPerPage)
            {
                // If the deleted page was the last one, the selection moves to the last visible
                // swatch; otherwise the saved entry index is restored.
                if (entryIndex == mCurrentColorBook.ColorPages.Count)
                {
                    mColorBookSwatchesList.CurrentColorEntryIndex = mColorBookSwatchesList.NumOfPerPage - 1;
                }
                else
                {
                    mColorBookSwatchesList.CurrentColorEntryIndex = entryIndexSave;
                }

            }
            else if (mCurrentColorBook.ColorPages.Count < mColorBookSwatchesList.NumOfPerPage && mCurrentColorBook.ColorPages.Count > 0)
            {
                if (entryIndex == mCurrentColorBook.ColorPages.Count)
                {
                    mColorBookSwatchesList.CurrentColorEntryIndex = mCurrentColorBook.ColorPages.Count-1;
                }
                else
                {
                    mColorBookSwatchesList.CurrentColorEntryIndex = entryIndexSave;
                }

            }
            else
            {
                // The book is now empty: the slider and swatch list are set to no page, the name
                // box is cleared and disabled, and listeners are told that editing is off.
                mColorBookRangeSlider.CurrentColorPageIndex = -1;
                mColorBookSwatchesList.CurrentColorPageIndex = -1;
                mColorEntryNameTextBox.Text = string.Empty;
                mColorEntryNameTextBox.Enabled = false;
                mTrashButton.Enabled = false;
                BookStyleChanged(false);
            }

        }
        #endregion 

        #region mfn TrashButtonDragDrop
        /// <summary>
        /// A swatch dropped on the trash button is deleted the same way as with a click.
        /// </summary>
        private void TrashButtonDragDrop(object sender, DragEventArgs e)
        {
            DeleteColorEntry();
        }
        #endregion 

        #region DragOver
        private void TrashButtonDragOver(object sender, DragEventArgs e)
        {
            // Without the Move effect the trash button would not accept the drop, and
            // TrashButtonDragDrop would never run.
            e.Effect = DragDropEffects.Move;
        }
        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Every handler wired in the constructor and in InitializeComponent is removed here,
            // except the trash button's drag handlers.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                this.mColorBookRangeSlider.SelectChangedHandle -= SelectedColorPageChangedEventHandler;
                this.mColorBookSwatchesList.CurrentEntryChangedHandle -= PickerPosChangedEventHandler;

                // The document outlives the control, so its ColorChanged handler has to be removed
                // or it would keep calling into the disposed control.
                ColorForm.Document.ColorChanged -= new ColorDocument.ColorChangedEventHandler(GetNewColorValue);
                this.mColorComboBox.SelectedColorBookChanged -= SelectColorBookHandler;
                this.mColorComboBox.CommandClicked -= SelectCommandHandler;

                  mTrashButton.Click -= this.TrashIconClick;
                this.mColorBookSwatchesList.ReorderedHandle -= ReorderColorEntryHandle;
                this.mColorBookSwatchesList.ArrowKeyPressed -= this.CurrentPageChanged;

                mColorEntryNameTextBox.PreviewKeyDown -= PreviewKeyDownOnColorNameBox;
                mColorEntryNameTextBox.LostFocus -= LostFocusOnColorNameBox;



            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorBooksControl));
            this.mColorBookLabel = new System.Windows.Forms.Label();
            this.mColorComboBox = new ColorBookComboBox();
            this.mColorBookRangeSlider = new ColorBookRangeSlider();
            this.mColorBookSwatchesList = new ColorBookSwatchesList();
            this.mTrashButton = new ToolButton();
            this.mColorEntryNameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mColorBookLabel
            // 
            resources.ApplyResources(this.mColorBookLabel, "mColorBookLabel");
            this.mColorBookLabel.Name = "mColorBookLabel";
            // 
            // mColorComboBox
            // 
            this.mColorComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.mColorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mColorComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mColorComboBox, "mColorComboBox");
            this.mColorComboBox.Name = "mColorComboBox";
            this.mColorComboBox.PredefinedCount = 0;
            this.mColorComboBox.UserCount = 0;
            this.mColorComboBox.CommandClicked += SelectCommandHandler;
            this.mColorComboBox.SelectedColorBookChanged += SelectColorBookHandler;
            // 
            // mColorBookRangeSlider
            // 
            resources.ApplyResources(this.mColorBookRangeSlider, "mColorBookRangeSlider");
            this.mColorBookRangeSlider.Name = "mColorBookRangeSlider";
            this.mColorBookRangeSlider.TabStop = false;
            this.mColorBookRangeSlider.SelectChangedHandle += SelectedColorPageChangedEventHandler;
            // 
            // mColorBookSwatchesList
            // 
            this.mColorBookSwatchesList.AllowDrop = true;
            resources.ApplyResources(this.mColorBookSwatchesList, "mColorBookSwatchesList");
            this.mColorBookSwatchesList.Name = "mColorBookSwatchesList";
            this.mColorBookSwatchesList.TabStop = false;
            this.mColorBookSwatchesList.ArrowKeyPressed += this.CurrentPageChanged;
            this.mColorBookSwatchesList.CurrentEntryChangedHandle += PickerPosChangedEventHandler;
            this.mColorBookSwatchesList.ReorderedHandle += ReorderColorEntryHandle;
            // 
            // mTrashButton

            this.mTrashButton.AllowDrop = true;
            this.mTrashButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.mTrashButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mTrashButton, "mTrashButton");
            this.mTrashButton.Name = "mTrashButton";
            this.mTrashButton.UseVisualStyleBackColor = true;
            this.mTrashButton.DragOver += this.TrashButtonDragOver;
            this.mTrashButton.Click += TrashIconClick;
            this.mTrashButton.DragDrop += this.TrashButtonDragDrop;
            // 
            // mColorEntryNameTextBox
            // 
            resources.ApplyResources(this.mColorEntryNameTextBox, "mColorEntryNameTextBox");
            this.mColorEntryNameTextBox.Name = "mColorEntryNameTextBox";

            this.mColorEntryNameTextBox.PreviewKeyDown += PreviewKeyDownOnColorNameBox;

            // 
            // ColorBooksControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mColorEntryNameTextBox);
            this.Controls.Add(this.mTrashButton);
            this.Controls.Add(this.mColorBookSwatchesList);
            this.Controls.Add(this.mColorBookRangeSlider);
            this.Controls.Add(this.mColorComboBox);
            this.Controls.Add(this.mColorBookLabel);
            this.Name = "ColorBooksControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region data members

        private System.ComponentModel.IContainer components;
        private Label mColorBookLabel;
        /// <summary>
        /// Combo box listing the predefined books, then the user defined books, then the command
        /// items; the selection arithmetic relies on this order.
        /// </summary>
        private ColorBookComboBox mColorComboBox;
        /// <summary>
        /// Slider whose index is the current page, or for user defined books the first page of the
        /// visible swatch window.
        /// </summary>
        private ColorBookRangeSlider mColorBookRangeSlider;
        /// <summary>
        /// Swatch list showing the entries of the current page, or NumOfPerPage one-entry pages of
        /// a user defined book; its CurrentColorEntryIndex is an offset within that view.
        /// </summary>
        private ColorBookSwatchesList mColorBookSwatchesList;
        private ToolButton mTrashButton;
        private TextBox mColorEntryNameTextBox;
        #endregion

    }
}

/*
 * Defines a three-level color catalogue: a book holds pages, and each page has its own color and
 * holds named color entries. Each level can be written through the IOProvider-based save and load
 * methods, which store fields and child lists under fixed string keys. Each level can also go
 * through XmlSerializer, which ColorBook.Load and ColorBook.Save use to read and write a whole
 * book as an XML file. In XML, page and entry colors appear as integer Red, Green and Blue
 * attributes that convert to and from the 0 to 1 channels of FColor. Save serializes a clone of
 * the book, so renaming the copy leaves the live book's name alone.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.MathLib;
using System.Reflection;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// A named, ordered list of color pages, flagged as user-defined or not.
    /// </summary>
    public class ColorBook : IOSupport, ICloneable
    {
        /// <summary>
        /// Keys under which SaveObjectData writes and LoadObjectData reads each field; both methods
        /// must use the same key for a field or loading will not find it.
        /// </summary>
        private const string kName = "BookName";
        private const string kIsUserDefinedName = "IsUserDefined";
        private const string kColorPagesName = "ColorPages";

        private string mName;
        private bool mIsUserDefined;
        private List<ColorPage> mColorPages;

        /// <summary>
        /// Parameterless constructor used by XmlSerializer, which fills Name and ColorPages
        /// afterwards; the list is created here so deserialization and AddColorPagesItem have a
        /// list to append to.
        /// </summary>
        public ColorBook()
        {
            mColorPages = new List<ColorPage>();
        }

        public ColorBook(string bookName, bool isUserDefined)
        {
            mName = bookName;
            mIsUserDefined = isUserDefined;
            mColorPages = new List<ColorPage>();
        }
        
        public bool IsUserDefined
        {
            get { return mIsUserDefined; }
            set { mIsUserDefined = value; }
        }

        /// <summary>
        /// Written as an attribute of the book element; Save replaces it with the file name on the
        /// copy it writes.
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Each page is written as a repeated ColorPage element directly inside the book element,
        /// with no wrapping list element.
        /// </summary>
        [XmlElement("ColorPage", typeof(ColorPage))]
        public List<ColorPage> ColorPages
        {
            get { return mColorPages; }
            set { mColorPages = value; }
        }

        #region Add, Modify, Delete

        /// <summary>
        /// Appends a new page with the given color and no entries at the end of the list.
        /// </summary>
        public void AddColorPagesItem(FColor pageColor)
        {
            ColorPage newColorPage = new ColorPage(pageColor);
            if (newColorPage != null)
            {
                mColorPages.Add(newColorPage);
            }
        }

        /// <summary>
        /// Indexes the page list directly, so an index outside 0 to Count - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ColorPage this[int index]
        {
            get { return mColorPages[index]; }
            set { ColorPages[index] = value; }
        }

        /// <summary>
        /// Clears the page's entries before detaching it, so any other reference to the same page
        /// object sees an empty page afterwards; if the page is not in this book, only the clearing
        /// happens and Remove simply returns false.
        /// </summary>
        public void DeleteColorPage(ColorPage colorPage)
        {
            colorPage.ColorEntries.RemoveRange(0, colorPage.ColorEntries.Count);
            ColorPages.Remove(colorPage);
        }

        #endregion

        #region IOSupport Members

        /// <summary>
        /// Stores the pages as an ArrayList copy of the list, under the same key that
        /// LoadObjectData reads back.
        /// </summary>
        public void SaveObjectData(IOProvider info)
        {
            Core.TypeManager.CallBaseMethod(this, MethodInfo.GetCurrentMethod(), info);
            info.AddString(kName, mName);
            info.AddBoolean(kIsUserDefinedName, mIsUserDefined);

            System.Collections.ArrayList list = new System.Collections.ArrayList(mColorPages);
            info.AddObject(kColorPagesName, list);
        }

        public void LoadObjectData(IOProvider info)
        {
            Core.TypeManager.CallBaseMethod(this, MethodInfo.GetCurrentMethod(), info);

            mName = info.GetString(kName);
            mIsUserDefined = info.GetBoolean(kIsUserDefinedName);

            // Each loaded page is appended, so pages already in the list stay in front of the
            // loaded ones.
            System.Collections.ArrayList list = (System.Collections.ArrayList)info.GetObject(kColorPagesName, typeof(System.Collections.ArrayList));
            foreach (ColorPage colorPage in list)
            {
                mColorPages.Add(colorPage);
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Builds a new book with the same name and flag and a Clone of each page in order, so
        /// adding or removing pages on the copy leaves this book's list unchanged.
        /// </summary>
        public object Clone()
        {
            ColorBook clone = new ColorBook(mName, mIsUserDefined);
            foreach (ColorPage colorPage in this.ColorPages)
            {
                clone.ColorPages.Add(colorPage.Clone() as ColorPage);
            }
            return clone;
        }

        #endregion

        /// <summary>
        /// Reads a whole book from an XML file. The reader refuses DTDs and has no resolver, so no
        /// external content is fetched while parsing. Any failure, from opening the file to
        /// deserializing, is reported as an ArgumentException, and a null result becomes an empty
        /// book.
        /// </summary>
        public static ColorBook Load(string filePath)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ColorBook));
            ColorBook colorBook = null;
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(fs, settings))
                    {
                        colorBook = (ColorBook)serializer.Deserialize(reader);
                    }
                }
            }
            catch
            {
                throw new ArgumentException("Load Color Book Failed");
            }

            if (colorBook == null)
            {
                colorBook = new ColorBook();
            }

            return colorBook;
        }

        /// <summary>
        /// Writes a clone of this book to directoryPath combined with fileName, creating the
        /// directory first if needed. The clone's Name is set to fileName, so the file records it
        /// while this book keeps its own name. FileMode.Create replaces an existing file, and any
        /// failure while writing becomes an IOException whose message includes the path.
        /// </summary>
        public void Save(string directoryPath, string fileName)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
            string filePath = Path.Combine(directoryPath, fileName);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            ColorBook colorBook = (ColorBook)this.Clone();
            colorBook.Name = fileName;
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    serializer.Serialize(fs, colorBook);
                }
            }
            catch
            {
                string msg = String.Format(StringTable.SaveColorBookFailedMessage, filePath);
                throw new IOException(msg);
            }
        }
    }

    /// <summary>
    /// A page with its own color and an ordered list of named color entries.
    /// </summary>
    public class ColorPage : IOSupport
    {
        /// <summary>
        /// Scale between the 0 to 255 integers written to XML and the 0 to 1 floats held by FColor.
        /// </summary>
        private const float kMaximumRGBValue = 255.0f;
        private const string kPageColorName = "PageColor";
        private const string kEntryListName = "ColorEntries";

        private FColor mPageColor;
        private List<ColorEntry> mColorEntries;

        /// <summary>
        /// Parameterless constructor for XmlSerializer; the page color starts from Color.Empty and
        /// is then filled channel by channel through Red, Green and Blue.
        /// </summary>
        public ColorPage()
        {
            mPageColor = new FColor(System.Drawing.Color.Empty);
            mColorEntries = new List<ColorEntry>();
        }

        public ColorPage(FColor pageColor)
        {
            mPageColor = pageColor;
            mColorEntries = new List<ColorEntry>();
        }

        [XmlIgnore]
        public FColor PageColor
        {
            get { return mPageColor; }
            set { mPageColor = value; }
        }

        [XmlElement("ColorEntry", typeof(ColorEntry))]
        public List<ColorEntry> ColorEntries
        {
            get { return mColorEntries; }
            set { mColorEntries = value; }
        }

        /// <summary>
        /// Reads the byte channel of the color and writes back a 0 to 1 fraction; for example, an
        /// attribute value of 51 becomes 51 / 255 = 0.2.
        /// </summary>
        [XmlAttribute]
        public int Red
        {
            get { return mPageColor.SystemColor.R; }
            set {mPageColor.R = ((float)value) / kMaximumRGBValue;}
        }

        [XmlAttribute]
        public int Green
        {
            get { return mPageColor.SystemColor.G; }
            set { mPageColor.G = ((float)value) / kMaximumRGBValue; }
        }

        [XmlAttribute]
        public int Blue
        {
            get { return mPageColor.SystemColor.B; }
            set { mPageColor.B = ((float)value) / kMaximumRGBValue; }
        }

        #region Add, Modify, Delete

        /// <summary>
        /// Appends a new entry with the given name and color at the end of the page.
        /// </summary>
        public void AddColorEntriesItem(string entryName, FColor colorValue)
        {
            ColorEntry newColorEntry = new ColorEntry(entryName, colorValue);
            if (newColorEntry != null)
            {
                mColorEntries.Add(newColorEntry);
            }
        }

        public ColorEntry this[int index]
        {
            get { return mColorEntries[index]; }
            set { ColorEntries[index] = value; }
        }

        /// <summary>
        /// Removes the first matching entry; does nothing if it is not on the page.
        /// </summary>
        public void DeleteColorEntry(ColorEntry colorEntry)
        {
            ColorEntries.Remove(colorEntry);
        }

        #endregion

        #region IOSupport Members

        /// <summary>
        /// Unlike the XML path, this stores the page color as a whole FColor object rather than as
        /// three integers.
        /// </summary>
        public void SaveObjectData(IOProvider info)
        {
            Core.TypeManager.CallBaseMethod(this, MethodInfo.GetCurrentMethod(), info);
            info.AddObject(kPageColorName, mPageColor);
            System.Collections.ArrayList list = new System.Collections.ArrayList(mColorEntries);
            info.AddObject(kEntryListName, list);
        }

        public void LoadObjectData(IOProvider info)
        {
            Core.TypeManager.CallBaseMethod(this, MethodInfo.GetCurrentMethod(), info);
            mPageColor = (FColor)info.GetObject(kPageColorName, typeof(FColor));

            System.Collections.ArrayList list = (System.Collections.ArrayList)info.GetObject(kEntryListName, typeof(System.Collections.ArrayList));
            // Loaded entries are appended after any already on the page.
            foreach (ColorEntry entry in list)
            {
                mColorEntries.Add(entry);
            }
        }

        #endregion
        #region ICloneable Members

        /// <summary>
        /// Copies each entry through ColorEntry.Clone, in order; the new page receives the page
        /// color as PageColor returns it.
        /// </summary>
        public object Clone()
        {
            ColorPage clone = new ColorPage(this.PageColor);
            foreach (ColorEntry entry in this.ColorEntries)
            {
                clone.ColorEntries.Add(entry.Clone() as ColorEntry);
            }

            return clone;
        }

        #endregion
    }

    /// <summary>
    /// A named color at the bottom of the book hierarchy; it can also be serialized as an XML root
    /// element on its own.
    /// </summary>
    [XmlRoot]
    public class ColorEntry : IOSupport, ICloneable
    {
        private const float kMaximumRGBValue = 255.0f;
        private const string kEntryName = "EntryName";
        private const string kEntryValueName = "EntryValue";

        private string mName;
        private FColor mValue;

        /// <summary>
        /// Parameterless form for XmlSerializer: no name, color from Color.Empty, with channels
        /// then set through Red, Green and Blue.
        /// </summary>
        public ColorEntry() : this(null, new FColor(System.Drawing.Color.Empty)) { }
        public ColorEntry(string entryName, FColor colorValue)
        {
            mName = entryName;
            mValue = colorValue;
        }

        [XmlAttribute]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [XmlIgnore]
        public FColor Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        /// <summary>
        /// Same byte-to-fraction mapping as on ColorPage: 255 gives 1.0 and 0 gives 0.0.
        /// </summary>
        [XmlAttribute]
        public int Red
        {
            get { return mValue.SystemColor.R; }
            set { mValue.R = ((float)value) / kMaximumRGBValue; }
        }

        [XmlAttribute]
        public int Green
        {
            get { return mValue.SystemColor.G; }
            set { mValue.G = ((float)value) / kMaximumRGBValue; }
        }

        [XmlAttribute]
        public int Blue
        {
            get { return mValue.SystemColor.B; }
            set { mValue.B = ((float)value) / kMaximumRGBValue; }
        }

        #region IOSupport Members

        /// <summary>
        /// Writes only the name and the color, under the keys LoadObjectData reads back in the same
        /// pairing.
        /// </summary>
        public void SaveObjectData(IOProvider info)
        {
            info.AddString(kEntryName, mName);
            info.AddObject(kEntryValueName, mValue);
        }

        public void LoadObjectData(IOProvider info)
        {
            mName = info.GetString(kEntryName);
            mValue = (FColor)info.GetObject(kEntryValueName, typeof(FColor));
        }

        #endregion
        #region ICloneable Members

        /// <summary>
        /// Returns a new entry holding the same name and color value.
        /// </summary>
        public object Clone()
        {
            return new ColorEntry(mName, mValue);
        }

        #endregion
    }
}

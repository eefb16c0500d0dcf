/*
 * Loads color books from XML, which can come from byte arrays embedded as resources, a stream, a
 * file path or an already parsed XmlDocument; every path ends in ColorBookReader.ReadDocument.
 * Books loaded from resources are cached per ColorLibraryBook value in a static dictionary, and
 * the latest load for a value replaces any earlier entry. Name lookups search that cache first. If
 * that fails, they load each enum value's book header-only to compare names, then load again in
 * full when asked. The bFullRead flag passes through to the reader, and a cached book with no
 * ColorPages counts as header-only.
 */
using System;
using System.Xml;
using System.IO;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
  class ColorLibrary
  {
    /// <summary>
    /// Private so the class cannot be instantiated; every member is static.
    /// </summary>
    private ColorLibrary()
    {
    }

    #region Load color library from binary resource

    /// <summary>
    /// Maps the enum value to its embedded resource, parses it and caches the result. Values
    /// without a case throw ArgumentException before anything is read. A null result, from a null
    /// resource or from an XmlException while parsing, is returned without touching the cache.
    /// </summary>
    public static ColorBook LoadColorLibraryBook(ColorLibraryBook bookType, bool bFullRead)
    {
      ColorBook thisBook = null;
      Stream stream = null;
      byte[] arResourceData = null;

      switch (bookType)
      {
        case ColorLibraryBook.Pantone_Color_Bridge_CMYK_EC:
          arResourceData = Resource.Pantone_Color_Bridge_CMYK_EC;
          break;
        case ColorLibraryBook.Pantone_Color_Bridge_CMYK_PC:
          arResourceData = Resource.Pantone_Color_Bridge_CMYK_PC;
          break;
        case ColorLibraryBook.Pantone_Color_Bridge_Uncoated:
          arResourceData = Resource.Pantone_Color_Bridge_Uncoated;
          break;
        case ColorLibraryBook.Pantone_Metallics_coated:
          arResourceData = Resource.Pantone_Metallics_coated;
          break;
        case ColorLibraryBook.Pantone_Paints__Int:
          arResourceData = Resource.Pantone_Paints___Int;
          break;
        case ColorLibraryBook.Pantone_Pastels_coated:
          arResourceData = Resource.Pantone_Pastels_coated;
          break;
        case ColorLibraryBook.Pantone_Pastels_uncoated:
          arResourceData = Resource.Pantone_Pastels_uncoated;
          break;
        case ColorLibraryBook.Pantone_Process_coated:
          arResourceData = Resource.Pantone_Process_coated;
          break;
        case ColorLibraryBook.Pantone_Process_coated_EURO:
          arResourceData = Resource.Pantone_Process_coated_EURO;
          break;
        case ColorLibraryBook.Pantone_Process_uncoated:
          arResourceData = Resource.Pantone_Process_uncoated;
          break;
        case ColorLibraryBook.Pantone_Process_uncoated_EURO:
          arResourceData = Resource.Pantone_Process_uncoated_EURO;
          break;
        case ColorLibraryBook.Pantone_Solid_Colors_coated:
          arResourceData = Resource.Pantone_Solid_Colors_coated;
          break;
        case ColorLibraryBook.Pantone_Solid_Colors_matte:
          arResourceData = Resource.Pantone_Solid_Colors_matte;
          break;
        case ColorLibraryBook.Pantone_Solid_Colors_uncoated:
          arResourceData = Resource.Pantone_Solid_Colors_uncoated;
          break;

        case ColorLibraryBook.RAL_CLASSIC:
          arResourceData = Resource.RAL_CLASSIC;
          break;
        case ColorLibraryBook.RAL_DESIGN:
          arResourceData = Resource.RAL_DESIGN;
          break;

        default:
          throw new ArgumentException("Not yet implemented");
      }

      if (arResourceData != null)
      {
        // The byte array is wrapped in a MemoryStream so one stream-based parser serves both
        // embedded data and external streams.
        stream = new MemoryStream(arResourceData);
        thisBook = LoadColorBookFromStream(stream, bFullRead);
        stream.Close();
      }
      // save the color library
      if (thisBook != null)
      {
        // An existing entry is overwritten, so a header-only load replaces a full book cached
        // earlier for the same value.
        if (!msLoadedColorLibraryMap.ContainsKey(bookType))
        {
          msLoadedColorLibraryMap.Add(bookType, thisBook);
        }
        else
        {
          msLoadedColorLibraryMap[bookType] = thisBook;
        }
      }
      return thisBook;
    }

    #endregion Load default color library from file

    #region Load color library from file name

    /// <summary>
    /// Finds a book by its Name rather than its enum value; thisBook stays null when no book's name
    /// matches.
    /// </summary>
    public static ColorBook LoadColorBookFromName(string bookName, bool bFullRead)
    {
      ColorBook thisBook = null;
      ColorBook currentBook = null;
      bool bFound = false;

      // First try to load from cached books
      foreach (System.Collections.Generic.KeyValuePair<ColorLibraryBook, ColorBook> kv in msLoadedColorLibraryMap)
      {
        currentBook = kv.Value;
        if (currentBook != null && currentBook.Name == bookName)
        {
          bFound = true;
          // A cached book with pages already holds the full content, and a header-only request
          // accepts any cached copy. Otherwise the book is loaded again in full, which also
          // replaces its cache entry.
          if ((currentBook.ColorPages.Count > 0) || !bFullRead)
          {
            // The full book was already loaded - return it
            thisBook = currentBook;
          }
          else // need to reload full book
          {
            // need to re-read file
            thisBook = LoadColorLibraryBook(kv.Key, bFullRead);
          }
          // Leaving the loop right away means the dictionary is not enumerated further after the
          // reload above may have written to it.
          break;
        }
      }

      if (!bFound)  // lets try the book with tags read in
      {
        // second look for tags
        foreach (ColorLibraryBook book in Enum.GetValues(typeof(ColorLibraryBook)))
        {
          // Each candidate is parsed header-only just to compare names, and a match wanted in full
          // is parsed a second time. Every load here also goes into the cache, so later name
          // lookups are answered by the first loop.
          ColorBook titleBook = LoadColorLibraryBook(book, false);
          if (titleBook.Name == bookName)
          {
            if (bFullRead)
            {
              thisBook = LoadColorLibraryBook(book, bFullRead);
              break;
            }
            else
            {
              thisBook = titleBook;
              break;
            }
          }
        }
      }

      return thisBook;
    }

    #endregion Load color library from file name

    #region Load color library from xml stream data // Original load

    public static ColorBook LoadColorBookFromStream(Stream stream, bool bFullRead)
    {
      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources referenced by the XML, such as a DTD, are not fetched
      // during Load.
      doc.XmlResolver = null;
      try
      {
        doc.Load(stream); // Load the document.
      }
      catch (XmlException)
      {
        // Only malformed XML yields null here; other exceptions, such as stream read errors,
        // propagate to the caller.
        return null;
      }

      return LoadColorBookFromDoc(doc, bFullRead);
    }

    #endregion Load color library from xml stream data

    #region Load color library from xml file // Original load

    public static ColorBook LoadColorBookFromFile(string fileName, bool bFullRead)
    {
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      try
      {
        // A missing file or an I/O error raises an exception other than XmlException, which is not
        // caught here.
        doc.Load(fileName); // Load the document.
      }
      catch (XmlException)
      {
        return null;
      }

      return LoadColorBookFromDoc(doc, bFullRead);
    }

    #endregion Load color library from xml file

    #region Load color library from xml document

    public static ColorBook LoadColorBookFromDoc(XmlDocument doc, bool bFullRead)
    {
      ColorBookReader reader = new ColorBookReader();
      return reader.ReadDocument(doc, bFullRead);
    }

    #endregion Load color library from xml document

    /// <summary>
    /// Shared cache of books loaded from resources, keyed by enum value; LoadColorLibraryBook fills
    /// it and LoadColorBookFromName searches it.
    /// </summary>
    private static System.Collections.Generic.Dictionary<ColorLibraryBook, ColorBook> msLoadedColorLibraryMap =
      new System.Collections.Generic.Dictionary<ColorLibraryBook, ColorBook>();
  } // ColorLibrary
}

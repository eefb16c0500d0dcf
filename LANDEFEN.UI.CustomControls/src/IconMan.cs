/*
 * Loads bitmaps from the Resources folder under the application base directory and cuts them into
 * ImageLists. Both results are cached per file name in static Hashtables, so each file is read and
 * sliced once per process. GetImageList goes through GetBitmap, so a missing file surfaces as
 * AppReinstallException from either entry point.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;            // because of Image
using System.Drawing.Imaging;    // because of PixelFormat
using System.Windows.Forms;

using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.CustomControls
{
  public sealed class IconMan
  {
    /// <summary>
    /// Keyed by file name alone: a later call with the same file but a different width or height
    /// gets the list cached at the first call's size.
    /// </summary>
    private static Hashtable msImageListCache = new Hashtable();
    private static Hashtable msBitmapCache = new Hashtable();

    public static ImageList GetImageList(string file)
    {
      return GetImageList(file, 25, 19);
    }

    public static ImageList GetImageList(string file, int width, int height)
    {
      ImageList result = (ImageList) msImageListCache[file];
      if (result == null)
      {
        System.Drawing.Bitmap bitmap = GetBitmap(file);

        result = new ImageList();
        result.ImageSize = new Size(width, height);
        // AddStrip slices the bitmap horizontally into ImageSize tiles; e.g. a 100×19 strip at
        // 25×19 yields four images.
        result.Images.AddStrip(bitmap);

        PixelFormat localFormat = bitmap.PixelFormat;
        // 32bpp ARGB images already carry alpha, so only other formats get a colour key.
        if ( localFormat != PixelFormat.Format32bppArgb )
        {
          // assume unsigned GIF and use first pixel to signify transparency
          result.TransparentColor = bitmap.GetPixel(0,0);
        }

        msImageListCache[file] = result;
      }

      return result;
    }

    public static System.Drawing.Bitmap GetBitmap(string file)
    {
      System.Drawing.Bitmap result = (System.Drawing.Bitmap) msBitmapCache[file];
      if (result == null)
      {
        string fileName = System.AppDomain.CurrentDomain.BaseDirectory + @"Resources\" + file;
        FileInfo fi = new FileInfo(fileName);

        if (!fi.Exists)
        {
          throw new AppReinstallException("Missing icon file: " + file);
        }
        else
        {
          // The decoded image is cast to Bitmap, so a file that decodes to a Metafile throws
          // InvalidCastException here.
          result = (System.Drawing.Bitmap) Image.FromStream(File.OpenRead(fileName), true);
          msBitmapCache[file] = result;
        }
      }

      return result;
    }
  }
}

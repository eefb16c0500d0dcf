/*
 * Loads a Windows cursor from a file in the Resources folder under the application base directory.
 * It throws AppReinstallException when the file is absent or when Win32.LoadCursorFromFile returns
 * a zero handle; otherwise it wraps the handle in a Cursor.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.Kernel.V12Interfaces;
using System.IO;

namespace LANDEFEN.UI.CustomControls
{
  public class CursorFactory
  {
    static public Cursor Create(string filename)
    {
      IntPtr cursorHandle;
      Cursor cursor = null;

      string path = AppDomain.CurrentDomain.BaseDirectory + @"Resources\" + filename;
      FileInfo fi = new FileInfo(path);

      if (!fi.Exists)
      {
        throw new AppReinstallException("Missing cursor file: " + filename);
      }

      cursorHandle = Win32.LoadCursorFromFile(path);

      if (!IntPtr.Zero.Equals(cursorHandle))
      {
        cursor = new Cursor(cursorHandle);
      }
      else
      {
        throw new AppReinstallException("Could not create cursor from file: " + filename);
      }

      return cursor;
    }
  }
}

namespace LANDEFEN.UI.UILib.FileDialog
{
   using System;

   using static LANDEFEN.UI.CustomControls.Win32;


   /// <summary>
   /// Include Object Event Arguments
   /// </summary>
   public class FileBrowserIncludeObjectEventArgs : EventArgs
   {
      /// <summary>
      /// Include object
      /// </summary>
      private bool mIncludeObject;

      /// <summary>
      /// ShellIDList
      /// </summary>
      private ShellIDList mShellIDList;

      /// <summary>
      /// Shell attributes
      /// </summary>
      private SFGAOF mAttributes;

      /// <summary>
      /// Filename
      /// </summary>
      private string mFilename;

      /// <summary>
      /// Gets or sets IncludeObject property
      /// </summary>
      public bool IncludeObject
      {
         // Handlers of the include event set this to false to leave the object out; it starts as
         // true.
         get
         {
            return mIncludeObject;
         }
         set
         {
            mIncludeObject = value;
         }
      }


      /// <summary>
      /// Gets ShellIDList property
      /// </summary>
      public ShellIDList IdList
      {
         get
         {
            return mShellIDList;
         }
      }

      /// <summary>
      /// Gets Shell attributes
      /// </summary>
      public SFGAOF Attributes
      {
         get
         {
            return mAttributes;
         }
      }

      /// <summary>
      /// Gets Filename
      /// </summary>
      public string Filename
      {
         get
         {
            return mFilename;
         }
      }


      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="shellIDList">Shell ID list</param>
      /// <param name="filename">filename</param>
      /// <param name="attributes">Shell attributes</param>
      public FileBrowserIncludeObjectEventArgs(ShellIDList shellIDList,
                                               string filename,
                                               SFGAOF attributes)
      {
         mFilename = filename;
         mShellIDList = shellIDList;
         // The object is included unless a handler clears IncludeObject, so handlers only need to
         // act to exclude.
         mIncludeObject = true;
         mAttributes = attributes;
      }
   }
}

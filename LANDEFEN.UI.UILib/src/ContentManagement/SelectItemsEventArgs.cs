namespace LANDEFEN.UI.UILib.ContentManagement
{
   using System;

   /// <summary>
   /// EventArgs for the SelectStyleItems and SelectBlockItems events
   /// </summary>
   /// <typeparam name="T">Type of items</typeparam>
   public class SelectItemsEventArgs<T> : EventArgs
   {
      private string mPageID;
      private SelectionType mSelectionType;
      private T[] mSelection;

      /// <summary>
      /// Construct an EventArgs object
      /// </summary>
      /// <param name="pageID">PageID as EnumGuid string</param>
      /// <param name="selectionType">Selection type</param>
      /// <param name="selection">array of items to select</param>
      public SelectItemsEventArgs(string pageID, SelectionType selectionType, T[] selection)
      {
         mPageID = pageID;
         mSelectionType = selectionType;
         mSelection = selection;
      }

      /// <summary>
      /// Gets the page id.
      /// </summary>
      public string PageID
      {
         get
         {
            return mPageID;
         }
      }

      /// <summary>
      /// Gets the selection type.
      /// </summary>
      public SelectionType SelectionType
      {
         get
         {
            return mSelectionType;
         }
      }

      /// <summary>
      /// Gets the items to select.
      /// </summary>
      public T[] Selection
      {
         get
         {
            return mSelection;
         }
      }
   }
}

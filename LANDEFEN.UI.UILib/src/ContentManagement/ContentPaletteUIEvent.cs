namespace LANDEFEN.UI.UILib.ContentManagement
{
   using System;

   using LANDEFEN.UI.CustomControls;

   /// <summary>
   /// ContentPaletteUIEvent
   /// </summary>
   public static class ContentPaletteUIEvent
   {
      /// <summary>
      /// Set Active page event
      /// </summary>
      public const string SetActivePage = "LANDEFEN.UIEvents.ContentPalette.SetActivePage";

      /// <summary>
      /// Select Style items event
      /// </summary>
      public const string SelectStyleItems = "LANDEFEN.UIEvents.ContentPalette.SelectStyleItems";

      /// <summary>
      /// Select block items event
      /// </summary>
      public const string SelectBlockItems = "LANDEFEN.UIEvents.ContentPalette.SelectBlockItems";

      /// <summary>
      /// Activate Palette UI event
      /// </summary>
      public const string ActivateUI = "LANDEFEN.UIEvents.ContentPalette.ActivateUI";

      /// <summary>
      /// List view item clicked event
      /// </summary>
      public const string ListViewItemClicked = "LANDEFEN.UIEvents.ContentPalette.ListViewItemClicked";

      /// <summary>
      /// Trigger Set ActivePage event.
      /// </summary>      
      /// <param name="pageID">new page id to set the palette to</param>     
      public static void TriggerSetActivePage(string pageID)
      {
         // The sender passed is always null; handlers must take everything they need from the
         // event args.
         UIEventsManager.TriggerEvent(SetActivePage, null, new SetActivePageEventArgs(pageID));
      }

      /// <summary>
      /// Trigger SelectStyleItems event
      /// </summary>
      /// <typeparam name="T">Type of items</typeparam>
      /// <param name="pageID">PageID as EnumGuid string</param>
      /// <param name="selectionType">Selection type</param>
      /// <param name="selection">array of items to select</param>
      public static void TriggerSelectStyleItems<T>(string pageID, SelectionType selectionType, params T[] selection)
      {
         // This overload always switches the palette page before selecting.
         TriggerSelectStyleItems(pageID, selectionType, false, selection);
      }

      /// <summary>
      /// Trigger SelectStyleItems event
      /// </summary>
      /// <typeparam name="T">Type of items</typeparam>
      /// <param name="pageID">PageID as EnumGuid string</param>
      /// <param name="selectionType">Selection type</param>
      /// <param name="dontSwitchPage">if the palette should switch the page</param>
      /// <param name="selection">array of items to select</param>
      public static void TriggerSelectStyleItems<T>(string pageID, SelectionType selectionType, bool dontSwitchPage, params T[] selection)
      {
         // Unless told not to, the palette is first switched to the target page, so the selection
         // event arrives after the page is active.
         if (!dontSwitchPage)
         {
            TriggerSetActivePage(pageID);
         }
         UIEventsManager.TriggerEvent(SelectStyleItems, null, new SelectItemsEventArgs<T>(pageID, selectionType, selection));
      }


      /// <summary>
      /// Trigger SelectBlockitems event
      /// </summary>
      /// <typeparam name="T">Type of items</typeparam>      
      /// <param name="pageID">PageID as EnumGuid string</param>
      /// <param name="selectionType">Selection type</param>
      /// <param name="selection">array of items to select</param>      
      public static void TriggerSelectBlockItems<T>(string pageID, SelectionType selectionType, params T[] selection)
      {
         // This overload always switches the palette page before selecting.
         TriggerSelectBlockItems(pageID, selectionType, false, selection);
      }


      /// <summary>
      /// Trigger SelectBlockitems event
      /// </summary>
      /// <typeparam name="T">Type of items</typeparam>      
      /// <param name="pageID">PageID as EnumGuid string</param>
      /// <param name="selectionType">Selection type</param>
      /// <param name="dontSwitchPage">if the palette should switch the page</param>
      /// <param name="selection">array of items to select</param>      
      public static void TriggerSelectBlockItems<T>(string pageID, SelectionType selectionType, bool dontSwitchPage, params T[] selection)
      {
         // The page switch is raised as a separate event before the selection event, in that
         // order.
         if (!dontSwitchPage)
         {
            TriggerSetActivePage(pageID);
         }
         UIEventsManager.TriggerEvent(SelectBlockItems, null, new SelectItemsEventArgs<T>(pageID, selectionType, selection));
      }

      /// <summary>
      /// Trigger ActiveUI event
      /// </summary>
      /// <param name="palette">Content Palette</param>
      /// <param name="part">Palette part</param>
      public static void TriggerActivateUI(ContentPalette palette, ContentPaletteUIPart part)
      {
         // Raises ActivateUI with a null sender; the palette and the part are carried in the args.
         UIEventsManager.TriggerEvent(ActivateUI, null, new ActivateUIEventArgs(palette, part));
      }
   }

   /// <summary>
   /// EventArgs for the ActivateUI event
   /// </summary>
   public class ActivateUIEventArgs : EventArgs
   {
      ContentPaletteUIPart mPart;
      ContentPalette mPalette;

      /// <summary>
      /// Construct an EventArgs object
      /// </summary>      
      public ActivateUIEventArgs(ContentPalette palette, ContentPaletteUIPart part)
      {
         mPalette = palette;
         mPart = part;
      }

      /// <summary>
      /// Palette
      /// </summary>
      public ContentPalette Palette
      {
         get
         {
            return mPalette;
         }
      }

      /// <summary>
      /// UI part
      /// </summary>
      public ContentPaletteUIPart ActivateUI
      {
         // The property is named ActivateUI, like the event, but it returns the palette part.
         get
         {
            return mPart;
         }
      }
   }

   /// <summary>
   /// EventArgs for the SetActivePageEvent
   /// </summary>
   public class SetActivePageEventArgs : EventArgs
   {
      private string mPageID;

      /// <summary>
      /// Construct an EventArgs object
      /// </summary>
      /// <param name="pageID">page id</param>
      public SetActivePageEventArgs(string pageID)
      {
         mPageID = pageID;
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
   }
}

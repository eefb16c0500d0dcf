/*
 * Provides the dialogs that create style and block search filters and register them with the
 * active document's filter managers, plus collections and change notices for style and block
 * metadata. Each dialog supplies its own UI part through CreateDialogUI. Once the base OK handling
 * leaves a SearchFilter, the dialog adds it at the requested position or at the end and asks the
 * content palette to show that filter's page. MetadataCollection wraps a BindingList, forwards its
 * change event and records an undo entry before sorting. The style and block subclasses override
 * adding and removing to place entries by kind, tracking where each kind's run ends through index
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LANDEFEN.UI.UILib.ContentManagement;
using LANDEFEN.UI.CustomControls;

using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace LANDEFEN.UI.UILib.ContentManagement
{
  public sealed class StyleSearchFilterDialog : NewSearchFilterDialog
  {
    const string kKeepNewFilterInStylesPalette = "KeepNewFilterInStylesPalette";
    const string kIncludeBlockStyles = "IncludeBlockStyles";

    /// <summary>
    /// Set by CreateDialogUI so the OK handler reads the block-style checkbox from the same UI
    /// instance.
    /// </summary>
    private StyleSearchFilterDialogImp mDialogImp;
    /// <summary>
    /// -1 means the new filter is appended; any other value is the manager position it is inserted
    /// at.
    /// </summary>
    private int mInsertIndex = -1;

    /// <summary>
    /// Category, title, checkbox text and help topic are set here, before the insert-index
    /// constructor assigns its field.
    /// </summary>
    public StyleSearchFilterDialog()
      : base()
    {
      this.Category = SearchFilterCreatorCategory.Styles.ToString();
      this.Text = StringTable.GetString("NewStyleSearchFilterDialogTitle");
      this.CheckBoxText = StringTable.GetString("KeepStyleSearchFilter");
      this.HelpTopicID = "SearchStylesDialog";
    }

    public StyleSearchFilterDialog(int insertIndex) : this()
    {
      mInsertIndex = insertIndex;
    }

    internal override NewSearchFilterDialogImp CreateDialogUI()
    {
      return mDialogImp = new StyleSearchFilterDialogImp();
    }

    protected override void OKButtonClickedEventHandler(object sender, EventArgs e)
    {
      // The base handler runs first, and the checkbox state is copied and the filter registered
      // only when it leaves a SearchFilter. The cast throws InvalidCastException if that filter is
      // not a StyleSearchFilter.
      base.OKButtonClickedEventHandler(sender, e);
      if (SearchFilter != null)
      {
        ((StyleSearchFilter)SearchFilter).IncludeBlockStyles = mDialogImp.IncludeBlockStyles;
        AddNewSearchFilter(mInsertIndex, SearchFilter);
      }
    }

    /// <summary>
    /// Registers the filter in the active document's style filter manager, then triggers the event
    /// that makes the content palette show that filter's page.
    /// </summary>
    private static void AddNewSearchFilter(int insertIndex, SearchFilter filter)
    {
      SearchFilterManager manager = SearchFilterManager.GetStyleSearchFilterManager(Core.ActiveUIContext.Document);

      // remove filters with same name to prevent multiple filters with same name
      int index = FindSameNameSearchFilter(manager, filter.Name);
      // A different filter with the same name is removed, and if no position was requested the new
      // filter takes the removed one's slot. Example: with [A, B, C], a new unequal B and
      // insertIndex -1, index 1 is removed and the new filter is inserted at 1, giving [A, B', C].
      if (index != -1 && !manager[index].Equals(filter))
      {
        manager.RemoveAt(index);
        if (insertIndex == -1)
          insertIndex = index;
      }

      if (insertIndex == -1)
        manager.Add(filter);
      else
        manager.Insert(insertIndex, filter);

      UIEventsManager.TriggerEvent("LANDEFEN.UIEvents.ContentPalette.SetActivePage", null, new SetActivePageEventArgs(
        ContentPalettePageID.GetStyleSearchFilterPageID(filter.Name)));
    }

    /// <summary>
    /// Linear scan with ordinal string equality; returns the first matching index, or -1 when none
    /// matches.
    /// </summary>
    private static int FindSameNameSearchFilter(SearchFilterManager manager, string name)
    {
      for (int i = 0; i < manager.Count; ++i)
      {
        if (manager[i].Name == name)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// UI part for style filters that shows a block-style checkbox whose state is kept as a stored
    /// default.
    /// </summary>
    class StyleSearchFilterDialogImp : NewSearchFilterDialogImp
    {
      const string kIncludeBlockStyles = "IncludeBlockStyles";

      public StyleSearchFilterDialogImp()
      {
        mIncludeBlockStyleCheckBox.Visible = true;

        // The checkbox starts from the default stored under this key and type, with false passed
        // as the fallback value.
        IncludeBlockStyles = (bool)Core.DefaultsManager.GetDefault(kIncludeBlockStyles, GetType(), false);
      }

      internal bool IncludeBlockStyles
      {
        get
        {
          return mIncludeBlockStyleCheckBox.Checked;
        }

        set
        {
          mIncludeBlockStyleCheckBox.Checked = value;
        }
      }

      protected override void OnFormClosed(FormClosedEventArgs e)
      {
        base.OnFormClosed(e);

        // Only an OK close saves the checkbox state, so cancelling leaves the stored default
        // unchanged.
        if (DialogResult == DialogResult.OK)
        {
          Core.DefaultsManager.SetDefault(kIncludeBlockStyles, GetType(), IncludeBlockStyles);
        }
      }
    }
  }

  /// <summary>
  /// Block counterpart of the style dialog; unlike that dialog, it does not remove an existing
  /// filter with the same name.
  /// </summary>
  public sealed class BlockSearchFilterDialog : NewSearchFilterDialog
  {
    private int mInsertIndex = -1;

    public BlockSearchFilterDialog()
      : base()
    {
      this.Category = SearchFilterCreatorCategory.Blockes.ToString();
      this.Text = StringTable.GetString("NewBlockSearchFilterDialogTitle");
      this.CheckBoxText = StringTable.GetString("KeepBlockSearchFilter");
      this.HelpTopicID = "SearchBlocksDialog";
    }

    public BlockSearchFilterDialog(int insertIndex) : this()
    {
      mInsertIndex = insertIndex;
    }

    protected override void OKButtonClickedEventHandler(object sender, EventArgs e)
    {
      base.OKButtonClickedEventHandler(sender, e);
      if (SearchFilter != null)
        AddNewSearchFilter(mInsertIndex, SearchFilter);
    }

    internal override NewSearchFilterDialogImp CreateDialogUI()
    {
      return new BlockSearchFilterDialogImp();
    }

    /// <summary>
    /// Adds to the active document's block filter manager at the given position, or at the end for
    /// -1, then triggers the palette event for the filter's page.
    /// </summary>
    private static void AddNewSearchFilter(int insertIndex, SearchFilter filter)
    {
      SearchFilterManager manager = SearchFilterManager.GetBlockSearchFilterManager(Core.ActiveUIContext.Document);
      if (insertIndex == -1)
        manager.Add(filter);
      else
        manager.Insert(insertIndex, filter);

      UIEventsManager.TriggerEvent("LANDEFEN.UIEvents.ContentPalette.SetActivePage", null, new SetActivePageEventArgs(
        ContentPalettePageID.GetBlockSearchFilterPageID(filter.Name)));
    }

    class BlockSearchFilterDialogImp : NewSearchFilterDialogImp
    {
    }
  }

  /// <summary>
  /// Enumerable wrapper around a BindingList. Insert and InsertRange are protected so only
  /// subclasses choose positions, while public adds go through the overridable Add and AddRange.
  /// </summary>
  public class MetadataCollection<TMetadata> : System.Collections.Generic.IEnumerable<TMetadata>
  {
    public MetadataCollection()
    {
      mMetadataList = new BindingList<TMetadata>();
    }

    public int Count
    {
      get { return mMetadataList.Count; }
    }

    public TMetadata this[int index]
    {
      get { return mMetadataList[index]; }
      set { mMetadataList[index] = value; }
    }

    /// <summary>
    /// Handlers attach directly to the inner list, so they receive that list's own change
    /// notifications.
    /// </summary>
    public event BindingListChangedEventHandler<TMetadata> MetaDataCollectionChanged
    {
      add { mMetadataList.BindingListChanged += value; }
      remove { mMetadataList.BindingListChanged -= value; }
    }

    #region IEnumerable<TMetadata> Members

    public System.Collections.Generic.IEnumerator<TMetadata> GetEnumerator()
    {
      return mMetadataList.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return mMetadataList.GetEnumerator();
    }

    #endregion IEnumerable

    public virtual void Add(TMetadata data)
    {
      mMetadataList.Add(data);
    }

    public virtual void AddRange(System.Collections.Generic.IEnumerable<TMetadata> enumerable)
    {
      mMetadataList.AddRange(enumerable);
    }

    public virtual void Clear()
    {
      mMetadataList.Clear();
    }

    public int IndexOf(TMetadata data)
    {
      return mMetadataList.IndexOf(data);
    }

    /// <summary>
    /// Bounds are checked here so an invalid index fails with ArgumentOutOfRangeException before
    /// the list is touched.
    /// </summary>
    public virtual void RemoveAt(int index)
    {
      if (index < 0 || index >= mMetadataList.Count)
        throw new ArgumentOutOfRangeException("index");
      mMetadataList.RemoveAt(index);
    }

    public virtual void RemoveRange(System.Collections.Generic.IEnumerable<TMetadata> enumerable)
    {
      ThrowHelper.CheckArgumentNull(enumerable, "enumerable");
      mMetadataList.RemoveRange(enumerable);
    }

    /// <summary>
    /// The restore object is created before sorting so that it snapshots the order undo must bring
    /// back.
    /// </summary>
    public virtual void Sort(System.Collections.Generic.IComparer<TMetadata> comparer)
    {
      if (Core.UndoManager.IsRecording)
        Core.UndoManager.Put(new SortRestoreObject(mMetadataList));
      mMetadataList.Sort(comparer);
    }

    protected void Insert(int index, TMetadata data)
    {
      mMetadataList.Insert(index, data);
    }

    protected void InsertRange(int index, System.Collections.Generic.IEnumerable<TMetadata> enumerable)
    {
      mMetadataList.InsertRange(index, enumerable);
    }

    /// <summary>
    /// Undo entry that swaps the list between two orders: each Restore or Redo reorders the list to
    /// the stored snapshot and then stores the order it replaced. Example: after [C, A, B] is
    /// sorted to [A, B, C], Restore stores [A, B, C] and reorders to [C, A, B]; Redo then stores
    /// [C, A, B] and reorders back to [A, B, C].
    /// </summary>
    private class SortRestoreObject : RestoreObject
    {
      private BindingList<TMetadata> mList;
      private List<TMetadata> mOldList;

      public SortRestoreObject(BindingList<TMetadata> list)
      {
        ThrowHelper.CheckArgumentNull(list, "list");
        mList = list;
        mOldList = new List<TMetadata>(mList);
      }

      public override void Redo()
      {
        Restore();
      }

      public override void Restore()
      {
        // The current order is captured before sorting so that the next call can return to it.
        List<TMetadata> oldList = new List<TMetadata>(mList);

        mList.Sort(new SortRestoreComparer(mOldList));

        mOldList = oldList;
      }

      private class SortRestoreComparer : IComparer<TMetadata>
      {
        private List<TMetadata> mMetadataList;

        public SortRestoreComparer(List<TMetadata> list)
        {
          mMetadataList = list;
        }

        #region IComparer<TMetadata> Members

        /// <summary>
        /// Orders items by their position in the snapshot. IndexOf is a linear search, so each
        /// comparison costs time in proportion to the list length. An item missing from the
        /// snapshot gets -1 and sorts first. Both indexes lie between -1 and Count - 1, so the
        /// subtraction cannot overflow.
        /// </summary>
        public int Compare(TMetadata x, TMetadata y)
        {
          int ix = mMetadataList.IndexOf(x);
          int iy = mMetadataList.IndexOf(y);
          return ix - iy;
        }

        #endregion
      }
    }

    private BindingList<TMetadata> mMetadataList;
  }

  /// <summary>
  /// Style metadata list that puts internal styles without a StyleBlock after the last such entry
  /// and external styles after the last external entry, tracked by two index fields. Internal
  /// styles with a StyleBlock are appended through the base.
  /// </summary>
  public class StyleMetadataCollection : MetadataCollection<IStyleMetadata>
  {
    internal StyleMetadataCollection()
    {
    }

    public override void Add(IStyleMetadata data)
    {
      if (data.InternalStyle)
      {
        if (data.StyleBlock == null)
        {
          AddToIndex(mLastInternalStyleIndex + 1, data);
          // Inserting into the internal run moves the external run one place right when that run
          // lies after it. Example: with [I, E] and fields 0 and 1, a new internal style goes in
          // at 1, giving [I, I2, E], and the fields become 1 and 2.
          if (mLastExternalStyleIndex > mLastInternalStyleIndex)
            ++mLastExternalStyleIndex;
          ++mLastInternalStyleIndex;
        }
        else
        {
          base.Add(data);
        }
      }
      else
      {
        AddToIndex(mLastExternalStyleIndex + 1, data);
        ++mLastExternalStyleIndex;
      }
    }

    public override void AddRange(System.Collections.Generic.IEnumerable<IStyleMetadata> enumerable)
    {
      List<IStyleMetadata> internalStyleList, externalStyleList, blockStyleList;
      SeperateStyles(enumerable, out internalStyleList, out externalStyleList, out blockStyleList);

      // Internal styles are added first so the external target below uses the already shifted
      // mLastExternalStyleIndex. Example: with [I, E], fields 0 and 1, new internal I2 and new
      // external E2, I2 goes in at 1 and the fields become 1 and 2. E2 then targets 3, which
      // equals Count, so it is appended, giving [I, I2, E, E2].
      if (internalStyleList.Count > 0)
      {
        AddRangeToIndex(mLastInternalStyleIndex + 1, internalStyleList);
        if (mLastExternalStyleIndex > mLastInternalStyleIndex)
          mLastExternalStyleIndex += internalStyleList.Count;
        mLastInternalStyleIndex += internalStyleList.Count;
      }
      if (externalStyleList.Count > 0)
      {
        AddRangeToIndex(mLastExternalStyleIndex + 1, externalStyleList);
        mLastExternalStyleIndex += externalStyleList.Count;
      }
      if (blockStyleList.Count > 0)
      {
        base.AddRange(blockStyleList);
      }
    }

    public override void RemoveAt(int index)
    {
      base.RemoveAt(index);
      // correct LastInternalStyle/LastExternalStyle Index
      if (index <= mLastInternalStyleIndex)
      {
        --mLastInternalStyleIndex;
      }

      // This test uses the already decremented internal index, so removing an internal entry also
      // pulls the external end back by one. Example: with [I0, I1, E2, E3] and fields 1 and 3,
      // RemoveAt(1) leaves 0 and 2. Indexes past both runs change neither field.
      if (index > mLastInternalStyleIndex && index <= mLastExternalStyleIndex)
      {
        --mLastExternalStyleIndex;
      }
    }

    public override void RemoveRange(System.Collections.Generic.IEnumerable<IStyleMetadata> enumerable)
    {
      List<IStyleMetadata> internalStyleList, externalStyleList, blockStyleList;
      SeperateStyles(enumerable, out internalStyleList, out externalStyleList, out blockStyleList);

      // Each group's field is lowered by the size of that group.
      if (internalStyleList.Count > 0)
      {
        base.RemoveRange(internalStyleList);
        mLastInternalStyleIndex -= internalStyleList.Count;
      }
      if (externalStyleList.Count > 0)
      {
        base.RemoveRange(externalStyleList);
        mLastExternalStyleIndex -= externalStyleList.Count;
      }
      if (blockStyleList.Count > 0)
      {
        base.RemoveRange(blockStyleList);
      }
    }

    private void AddRangeToIndex(int insertIndex, System.Collections.Generic.IEnumerable<IStyleMetadata> enumerable)
    {
      // A target past the end is clamped to Count. If it equals Count, the items are
      // appended. For example, with Count 3 and target 5,
      // they are appended.
      insertIndex = Math.Min(insertIndex, Count);
      if (insertIndex == Count)
        base.AddRange(enumerable);
      else
        InsertRange(insertIndex, enumerable);
    }

    /// <summary>
    /// Clamps the target to Count - 1. On an empty collection that gives -1, and the item is
    /// appended; otherwise it is inserted at the clamped index, so Count 4 with target 1 inserts at
    /// 1.
    /// </summary>
    private void AddToIndex(int insertIndex, IStyleMetadata data)
    {
      insertIndex = Math.Min(insertIndex, Count - 1);
      if (insertIndex < 0)
        base.Add(data);
      else
        Insert(insertIndex, data);
    }

    /// <summary>
    /// Puts each entry in one of three lists: internal without a StyleBlock, external, or internal
    /// with a StyleBlock. Input order is kept within each list.
    /// </summary>
    private void SeperateStyles(System.Collections.Generic.IEnumerable<IStyleMetadata> enumerable,
      out System.Collections.Generic.List<IStyleMetadata> internalStyleList,
      out System.Collections.Generic.List<IStyleMetadata> externalStyleList,
      out System.Collections.Generic.List<IStyleMetadata> blockStyleList)
    {
      internalStyleList = new List<IStyleMetadata>();
      externalStyleList = new List<IStyleMetadata>();
      blockStyleList = new List<IStyleMetadata>();

      foreach (IStyleMetadata s in enumerable)
      {
        if (s.InternalStyle)
        {
          if (s.StyleBlock == null)
            internalStyleList.Add(s);
          else
            blockStyleList.Add(s);
        }
        else
        {
          externalStyleList.Add(s);
        }
      }
    }

    /// <summary>
    /// Index of the last internal non-block style and of the last external style; both start at -1
    /// while no entry of that kind has been placed.
    /// </summary>
    int mLastInternalStyleIndex = -1;
    int mLastExternalStyleIndex = -1;
  }

  /// <summary>
  /// Block metadata list that places internal blocks after the last internal entry, tracked by
  /// mLastInternalBlockIndex, and appends external blocks.
  /// </summary>
  public class BlockMetadataCollection : MetadataCollection<IBlockMetadata>
  {
    internal BlockMetadataCollection()
    {
    }

    public override void Add(IBlockMetadata data)
    {
      if (data.InternalBlock)
      {
        // Example: with [I, X] and the field at 0, a new internal block targets 1 and is inserted
        // there, giving [I, I2, X] and a field of 1.
        AddToIndex(mLastInternalBlockIndex + 1, data);
        ++mLastInternalBlockIndex;
      }
      else
      {
        base.Add(data);
      }
    }

    public override void AddRange(System.Collections.Generic.IEnumerable<IBlockMetadata> enumerable)
    {
      List<IBlockMetadata> internalList, externalList;
      SeperateByInternalBlock(enumerable, out internalList, out externalList);

      if (internalList.Count > 0)
      {
        AddRangeToIndex(mLastInternalBlockIndex + 1, internalList);
        mLastInternalBlockIndex += internalList.Count;
      }

      if (externalList.Count > 0)
      {
        base.AddRange(externalList);
      }
    }

    public override void RemoveAt(int index)
    {
      base.RemoveAt(index);
      // correct LastInternalBlock Index
      if (index <= mLastInternalBlockIndex)
      {
        // Removing inside the internal run shortens it; removing after the run leaves the field
        // unchanged.
        --mLastInternalBlockIndex;
      }
    }

    public override void RemoveRange(System.Collections.Generic.IEnumerable<IBlockMetadata> enumerable)
    {
      List<IBlockMetadata> internalList, externalList;
      SeperateByInternalBlock(enumerable, out internalList, out externalList);

      if (internalList.Count > 0)
      {
        base.RemoveRange(internalList);
        mLastInternalBlockIndex -= internalList.Count;
      }
      if (externalList.Count > 0)
      {
        base.RemoveRange(externalList);
      }
    }

    private void AddRangeToIndex(int insertIndex, System.Collections.Generic.IEnumerable<IBlockMetadata> enumerable)
    {
      insertIndex = Math.Min(insertIndex, Count);
      if (insertIndex == Count)
        base.AddRange(enumerable);
      else
        InsertRange(insertIndex, enumerable);
    }

    private void AddToIndex(int insertIndex, IBlockMetadata data)
    {
      insertIndex = Math.Min(insertIndex, Count - 1);
      if (insertIndex < 0)
        base.Add(data);
      else
        Insert(insertIndex, data);
    }

    /// <summary>
    /// Splits entries by InternalBlock and keeps input order within each list.
    /// </summary>
    private void SeperateByInternalBlock(System.Collections.Generic.IEnumerable<IBlockMetadata> enumerable,
      out System.Collections.Generic.List<IBlockMetadata> internalList,
      out System.Collections.Generic.List<IBlockMetadata> externalList)
    {
      internalList = new List<IBlockMetadata>();
      externalList = new List<IBlockMetadata>();

      foreach (IBlockMetadata s in enumerable)
      {
        if (s.InternalBlock)
          internalList.Add(s);
        else
          externalList.Add(s);
      }
    }

    int mLastInternalBlockIndex = -1;
  }

  /// <summary>
  /// Pairs a DataSourceChangeType with the metadata objects it affected; no member changes either
  /// one after construction.
  /// </summary>
  public class DataSourceChangeNotification<TMetadata>
  {
    public DataSourceChangeNotification() { }

    public DataSourceChangeNotification(DataSourceChangeType changeType, System.Collections.Generic.IEnumerable<TMetadata> affectedObjects)
    {
      ThrowHelper.CheckArgumentNull(affectedObjects, "affectedObjects");
      mChangeType = changeType;
      // The objects are copied, so later changes to the caller's sequence do not alter this
      // notification.
      mAffectObjects = new List<TMetadata>(affectedObjects);
    }

    /// <summary>
    /// The cast binds the call to the IEnumerable overload; passed as an array, it would resolve to
    /// this same constructor.
    /// </summary>
    public DataSourceChangeNotification(DataSourceChangeType changeType, params TMetadata[] affectedObjects):
      this(changeType, (System.Collections.Generic.IEnumerable<TMetadata>)affectedObjects) { }

    public DataSourceChangeType ChangeType
    {
      get { return mChangeType; }
    }

    public ReadOnlyCollection<TMetadata> AffectObjects
    {
      // Each call returns a new read-only wrapper over the internal list, so callers cannot modify
      // the list through it.
      get { return mAffectObjects.AsReadOnly(); }
    }

    private DataSourceChangeType mChangeType;
    private List<TMetadata> mAffectObjects;
  }

  /// <summary>
  /// Specializes the notification for IStyleMetadata; each constructor forwards to the base
  /// constructor with the same arguments.
  /// </summary>
  public class StyleDataSourceChangeNotification : DataSourceChangeNotification<IStyleMetadata>
  {
    public StyleDataSourceChangeNotification() { }
    public StyleDataSourceChangeNotification(DataSourceChangeType changeType, System.Collections.Generic.IEnumerable<IStyleMetadata> affectedObjects)
      : base(changeType, affectedObjects) { }
    public StyleDataSourceChangeNotification(DataSourceChangeType changeType, params IStyleMetadata[] affectedObjects)
      : base(changeType, affectedObjects) { }
  }

  /// <summary>
  /// Specializes the notification for IBlockMetadata; each constructor forwards to the base
  /// constructor with the same arguments.
  /// </summary>
  public class BlockDataSourceChangeNotification : DataSourceChangeNotification<IBlockMetadata>
  {
    public BlockDataSourceChangeNotification() { }
    public BlockDataSourceChangeNotification(DataSourceChangeType changeType, System.Collections.Generic.IEnumerable<IBlockMetadata> affectedObjects)
      : base(changeType, affectedObjects) { }
    public BlockDataSourceChangeNotification(DataSourceChangeType changeType, params IBlockMetadata[] affectedObjects)
      : base(changeType, affectedObjects) { }
  }
}

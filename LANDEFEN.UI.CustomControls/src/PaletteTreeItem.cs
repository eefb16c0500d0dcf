/*
 * Represents one row of a custom-drawn tree control. Each row holds text, style bits, colors and
 * an ordered child list, and it is also its own child collection through the explicit
 * IPaletteTreeIndexer members that Children returns. ComputeRects walks the open rows from top to
 * bottom, gives each a rectangle in unscrolled coordinates, and advances one shared y offset; rows
 * under the item the tree is animating open are clipped. OnPaintBackground and OnPaint, the hit
 * tests, and the keyboard navigation walk that same open subtree and add Tree.ScrollOffset to the
 * rectangles. Most members use Tree without a null check, so they expect the item to sit under a
 * tree, which is found through the parent chain.
 */
namespace LANDEFEN.UI.CustomControls {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	
	public class PaletteTreeItem : IPaletteTreeIndexer, IEnumerable<PaletteTreeItem> {
		
		private const int kItemBorder = 1;
		/// <summary>
		/// Horizontal gap between the row's left edge and the triangle button, before level
		/// indentation is added.
		/// </summary>
		private const int kCollapseButtonMargin = 10;
		/// <summary>
		/// Fraction of the button size used as the triangle's depth, rounded; for size 11 that is
		/// (int)(11*0.6+0.5) = 7 pixels.
		/// </summary>
		private const float kTriangleHeight = 0.6f;
		
		/// <summary>
		/// When set and LightText is off, DrawText paints the text in mMarkerColor.
		/// </summary>
		bool mMarkedText;
		/// <summary>
		/// Created on first use by Events and disposed in Dispose.
		/// </summary>
		EventHandlerList mEventList;
		string mText;
		object mTag;
		/// <summary>
		/// Bit set of ItemFlags, read and written only through GetFlag and SetFlag.
		/// </summary>
		ItemFlags mFlags;
		/// <summary>
		/// Null until the first Add, Insert, enumeration or ClearChildren, so readers check it for
		/// null.
		/// </summary>
		IList<PaletteTreeItem> mChildren;
		/// <summary>
		/// Layout rectangle in unscrolled tree coordinates, set by ComputeRects; painting and hit
		/// tests offset it by the scroll offset, and skipped items get Rectangle.Empty.
		/// </summary>
		Rectangle mRect;
		/// <summary>
		/// Set by the parent when this item is added, inserted or assigned; Tree resolves through
		/// this chain.
		/// </summary>
		PaletteTreeItem mParent;
		int mTextOffset;
		/// <summary>
		/// Depth below the parent chain; multiplied by Tree.LevelOffset for indentation of text and
		/// button.
		/// </summary>
		int mLevel;
		int mRightTextMargin;
		/// <summary>
		/// A skipped item gets an empty rectangle, adds no height, is not painted, and FindItem on
		/// it returns null.
		/// </summary>
		bool mSkip;
		string mToolTipText;
		/// <summary>
		/// Created on the first mouse enter when the tree owns its tooltip, then reused; each tick
		/// stops it, so it fires once per start.
		/// </summary>
		Timer mToolTipTimer;
		/// <summary>
		/// Shared by every item and loaded lazily by PlusIcon and MinusIcon.
		/// </summary>
		static V12Icon msPlusIcon;
		static V12Icon msMinusIcon;
		
		/// <summary>
		/// Only read by TreeLinePosition when this item is the tree's root item.
		/// </summary>
		public int TreeLineOffset {
			get {
				return mTreeLineOffset;
			}
			set {
				mTreeLineOffset = value;
			}
		}
		
		public bool Skip {
			get {
				return mSkip;
			}
			set {
				mSkip = value;
			}
		}
		
		/// <summary>
		/// Layout entry point: starts with clipping off, and the recursion turns it on below the
		/// tree's open item.
		/// </summary>
		internal void ComputeRects(ref int yOffset, int width) {
			ComputeRects(ref yOffset, width, false, 0);
		}
		
		public bool Underline {
			get {
				return GetFlag(ItemFlags.Underline);
			}
			set {
				SetFlag(ItemFlags.Underline, value);
			}
		}
		
		public bool Italics {
			get {
				return GetFlag(ItemFlags.Italics);
			}
			set {
				SetFlag(ItemFlags.Italics, value);
			}
		}
		
		public bool Bold {
			get {
				return GetFlag(ItemFlags.Bold);
			}
			set {
				SetFlag(ItemFlags.Bold, value);
			}
		}
		
		public bool LightText {
			get {
				return GetFlag(ItemFlags.LightText);
			}
			set {
				SetFlag(ItemFlags.LightText, value);
			}
		}
		
		public bool UserFlag {
			get {
				return GetFlag(ItemFlags.UserFlag);
			}
			set {
				SetFlag(ItemFlags.UserFlag, value);
			}
		}
		
		
		/// <summary>
		/// Takes priority over the selection fill in OnPaintBackground.
		/// </summary>
		public bool SubtleHighlight {
			get {
				return GetFlag(ItemFlags.SubtleHighlight);
			}
			set {
				SetFlag(ItemFlags.SubtleHighlight, value);
				this.Invalidate(false);
			}
		}
		
		public bool MarkedText {
			get {
				return mMarkedText;
			}
			set {
				mMarkedText = value;
				this.Invalidate(false);
			}
		}
		
		public Color MarkerColor {
			get {
				return mMarkerColor;
			}
			set {
				mMarkerColor = value;
				this.Invalidate(false);
			}
		}
		
		/// <summary>
		/// When set, closing this item leaves selected descendants selected.
		/// </summary>
		public bool KeepSelectionOnClose {
			get {
				return GetFlag(ItemFlags.KeepSelectionOnClose);
			}
			set {
				SetFlag(ItemFlags.KeepSelectionOnClose, value);
			}
		}
		
		/// <summary>
		/// Write-only; the text is shown by ToolTipTimerTick.
		/// </summary>
		public string ToolTipText {
			set {
				mToolTipText = value;
			}
		}
		
		/// <summary>
		/// Deselects all descendants depth-first, but not this item. The loop re-reads mChildren on
		/// every pass, so it stops if the list becomes null while the Selected setter raises
		/// events.
		/// </summary>
		internal void ClearSelectionInChildren() {
			if (mChildren == null) return;
			for (int i = 0; (mChildren != null) && (i < mChildren.Count); ++i) {
				PaletteTreeItem item = mChildren[i];
				if (item != null) {
					if (item.Selected) {
						item.Selected = false;
					}
					item.ClearSelectionInChildren();
				}
			}
		}
		
		/// <summary>
		/// Like ClearSelectionInChildren, but skipItem is neither deselected nor descended into, so
		/// selected descendants of skipItem stay selected as well.
		/// </summary>
		internal void ClearSelectionExcept(PaletteTreeItem skipItem) {
			if (mChildren == null) return;
			for (int i = 0; (mChildren != null) && (i < mChildren.Count); ++i) {
				PaletteTreeItem item = mChildren[i];
				if ((item != null) && (item != skipItem)) {
					if (item.Selected) {
						item.Selected = false;
					}
					item.ClearSelectionExcept(skipItem);
				}
			}
		}
		
		/// <summary>
		/// Clears Indicated on every descendant; each change repaints only that row.
		/// </summary>
		internal void ClearIndications() {
			if (mChildren == null) return;
			for (int i = 0; i < mChildren.Count; ++i) {
				PaletteTreeItem item = mChildren[i];
				if (item != null) {
					if (item.Indicated) {
						item.Indicated = false;
					}
					item.ClearIndications();
				}
			}
		}

		internal void ClearSubtleHighlights() {
			if (mChildren == null) return;
			for (int i = 0; i < mChildren.Count; ++i) {
				PaletteTreeItem item = mChildren[i];
				if (item != null) {
					if (item.SubtleHighlight) {
						item.SubtleHighlight = false;
					}
					item.ClearSubtleHighlights();
				}
			}
		}
		
		/// <summary>
		/// Walks the ancestors up to, but not including, the tree's root item; a top-level item
		/// therefore returns false.
		/// </summary>
		public bool IsParentSelected() {
			for (PaletteTreeItem p = this; (p.Parent != null) && (p.Parent != p.Tree.RootItem); p = p.Parent) {
				if (p.Parent.Selected) return true;
			}
			return false;
		}
		
		/// <summary>
		/// True when every ancestor below the root is open, which means ComputeRects lays this item
		/// out.
		/// </summary>
		public bool IsParentOpened() {
			for (PaletteTreeItem p = this; (p.Parent != null) && (p.Parent != p.Tree.RootItem); p = p.Parent) {
				if (!p.Parent.Open) return false;
			}
			return true;
		}
		
		/// <summary>
		/// Clears Active on every descendant depth-first.
		/// </summary>
		internal void ClearActive() {
			if (mChildren == null) return;
			for (int i = 0; i < mChildren.Count; ++i) {
				PaletteTreeItem item = mChildren[i];
				if (item != null) {
					if (item.Active) {
						item.Active = false;
					}
					item.ClearActive();
				}
			}
		}
		
		/// <summary>
		/// Linear search by reference through the Children indexer; returns -1 when the item is
		/// absent or the list was never created, because Count is then 0.
		/// </summary>
		public int IndexOf(PaletteTreeItem item) {
			for (int i = 0; i < Children.Count; ++i) {
				if (Children[i] == item) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Lays out this item and its open subtree and advances yOffset by each full mHeight. For
		/// example, yOffset 100 and height 36 give a rectangle top of 100 and leave yOffset at 136.
		/// Under the tree's open item, each row is cut off at endClip. With startClip 136,
		/// ChildrenHeight 108 and an animation offset of 72, endClip is 172: a child at 136 keeps
		/// 36, and children at 172 or 208 get height 0.
		/// </summary>
		private void ComputeRects(ref int yOffset, int width, bool clipRects, int startClip) {
			if (!mSkip) {
				// When this is the tree's animation item, this row and every row laid out after it
				// move up by the current animation offset.
				if (this == Tree.mAnimItem) {
					yOffset -= Tree.mCurAnimOffset;
				}
				int height = mHeight;
				if (clipRects) {
					int endClip = startClip + Tree.mOpenItem.ChildrenHeight - Tree.mCurAnimOffset;
					if (yOffset + mHeight > endClip) {
						height = endClip - yOffset;
						if (height < 0) {
							height = 0;
						}
					}
				}
				mRect = new Rectangle(Tree.ClientLeft, yOffset, width, height);
				yOffset += mHeight;
				// Children are also laid out while this is the tree's open item, even before the
				// Open flag is set.
				if ((Open && (mChildren != null)) || (Tree.mOpenItem == this)) {
					if (Tree.mOpenItem == this) {
						// The clip bound starts at this row's bottom and is passed down, so nested
						// descendants clip against the same bound.
						clipRects = true;
						startClip = mRect.Bottom;
					}
					for (int i = 0; i < mChildren.Count; ++i) {
						mChildren[i].ComputeRects(ref yOffset, width, clipRects, startClip);
					}
				}
			} else {
				// A skipped item does not advance yOffset, and its children are not laid out
				// again.
				mRect = Rectangle.Empty;
			}
		}
		
		/// <summary>
		/// True when the row's top and bottom, shifted by Tree.ScrollOffset, both lie within
		/// 0..Tree.Height.
		/// </summary>
		public bool IsCompletelyVisible {
			get {
				Rectangle r = Rect;
				if ((r.Top + Tree.ScrollOffset) >= 0) {
					return (Rect.Bottom + Tree.ScrollOffset) <= Tree.Height;
				} else {
					return false;
				}
			}
		}
		
		public void MakeVisible() {
			MakeVisibleInternal(true);
		}
		
		public void MakeVisible(bool withAnimation) {
			MakeVisibleInternal(withAnimation);
		}
		
		/// <summary>
		/// Recomputes the layout first so that IsCompletelyVisible sees current rectangles. The
		/// walk up the ancestors opens each closed ancestor except the outermost one, which is
		/// opened through the tree (animated or not). For a chain A (closed) &gt; B (closed) &gt; C
		/// (open) &gt; this, B is opened directly and A goes to DoAnimation. The tree scrolls to
		/// this item only when no ancestor was closed.
		/// </summary>
		private void MakeVisibleInternal(bool withAnimation) {
			Tree.ComputeRects();
			if (IsCompletelyVisible) return;
			PaletteTreeItem pPrevClosed = null;
			for (PaletteTreeItem p = Parent; (p != null) && (p != Tree.RootItem); p = p.Parent) {
				if (!p.Open) {
					if (pPrevClosed != null) {
						pPrevClosed.Open = true;
					}
					pPrevClosed = p;
				}
			}
			if (pPrevClosed != null) {
				if (withAnimation) {
					Tree.DoAnimation(pPrevClosed);
				} else {
					Tree.OpenItem(pPrevClosed);
				}
			}
			if (pPrevClosed == null) {
				Tree.MakeVisible(this, withAnimation);
			}
		}
		
		/// <summary>
		/// Disposes children before clearing the list and then drops it, so a later enumeration
		/// creates a new empty list. The item is not detached from its parent.
		/// </summary>
		public virtual void Dispose() {
			if (mChildren != null) {
				for (int i = 0; i < mChildren.Count; ++i) {
					mChildren[i].Dispose();
				}
				mChildren.Clear();
			}
			mChildren = null;
			if (mEventList != null) {
				mEventList.Dispose();
			}
		}

		/// <summary>
		/// For example, left 0, margin 20, level 2 and a LevelOffset of 16 give 52; TextPosition
		/// also adds mTextOffset.
		/// </summary>
		public int IndentLevel {
			get {
				return mRect.Left + mTextMargin + mLevel*Tree.LevelOffset;
			}
		}
		
		public int RightTextMargin {
			get {
				return mRightTextMargin;
			}
			set {
				mRightTextMargin = value;
			}
		}
		
		/// <summary>
		/// Recursive sum of the full heights of unskipped descendants that ComputeRects would lay
		/// out; it ignores clipping, and ComputeRects uses it for the clip bound.
		/// </summary>
		public int ChildrenHeight {
			get {
				int height = 0;
				if ((Open && (mChildren != null)) || (Tree.mOpenItem == this)) {
					for (int i = 0; i < mChildren.Count; ++i) {
						if (!mChildren[i].Skip) {
							height += mChildren[i].Height;
							height += mChildren[i].ChildrenHeight;
						}
					}
				}
				return height;
			}
		}
		
		public bool HasAnyChildren {
			get {
				return (mChildren != null) && (mChildren.Count > 0);
			}
		}
		
		/// <summary>
		/// Next sibling, or when this is the last child, the parent's NextItem, climbing as far as
		/// needed. It never descends into children, so pre-order walkers step into Children[0]
		/// themselves. It returns null past the last top-level item.
		/// </summary>
		public PaletteTreeItem NextItem {
			get {
				if ((mParent == null) || (mParent.mChildren == null)) return null;
				for (int i = 0; i < mParent.mChildren.Count; ++i) {
					if (mParent.mChildren[i] == this) {
						if (i < (mParent.mChildren.Count-1)) {
							return mParent.mChildren[i+1];
						} else {
							return mParent.NextItem;
						}
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// Previous sibling, or the parent for a first child; it does not descend into the previous
		/// sibling's subtree.
		/// </summary>
		public PaletteTreeItem ForeItem {
			get {
				if ((mParent == null) || (mParent.mChildren == null)) return null;
				for (int i = 0; i < mParent.mChildren.Count; ++i) {
					if (mParent.mChildren[i] == this) {
						if (i > 0) {
							return mParent.mChildren[i-1];
						} else {
							return mParent;
						}
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// Keeps taking NextItem until the item's immediate parent is open; only that one parent is
		/// checked.
		/// </summary>
		public PaletteTreeItem NextVisibleItem {
			get {
				PaletteTreeItem next = this;
				do {
					next = next.NextItem;
					if ((next != null) && next.Parent.Open) return next;
				} while (next != null);
				return null;
			}
		}
		
		private bool GetFlag(ItemFlags flag) {
			return (mFlags & flag) != 0;
		}
		
		/// <summary>
		/// Changes only the bit; the property setters decide whether to repaint.
		/// </summary>
		private void SetFlag(ItemFlags flag, bool val) {
			if (val) {
				mFlags |= flag;
			} else {
				mFlags &= ~flag;
			}
		}
		
		/// <summary>
		/// Set to the parent's level plus one by Add, Insert and the indexer; descendants of an
		/// inserted subtree keep the levels they already had.
		/// </summary>
		protected int Level {
			get {
				return mLevel;
			}
			set {
				mLevel = value;
			}
		}
		
		public int TextMargin {
			get {
				return mTextMargin;
			}
			set {
				mTextMargin = value;
				this.Invalidate(false);
			}
		}

		public virtual string Text {
			get {
				return mText;
			}
			set {
				mText = value;
				this.Invalidate(false);
			}
		}
		
		public int TextOffset {
			get {
				return mTextOffset;
			}
			set {
				mTextOffset = value;
				this.Invalidate(false);
			}
		}
		
		/// <summary>
		/// The setter neither repaints nor relays out; callers must trigger layout themselves.
		/// </summary>
		public int Height {
			get {
				return mHeight;
			}
			set {
				mHeight = value;
			}
		}
		
		public object Tag {
			get {
				return mTag;
			}
			set {
				mTag = value;
			}
		}
		
		/// <summary>
		/// Acts only on a real change. On closing, unless KeepSelectionOnClose is set, descendants
		/// are deselected with the tree's mIgnoreSelChange raised for the whole batch.
		/// OnOpenChanged is then forwarded to the tree.
		/// </summary>
		public bool Open {
			get {
				return GetFlag(ItemFlags.Open);
			}
			set {
				if (value != GetFlag(ItemFlags.Open)) {
					SetFlag(ItemFlags.Open, value);
					if (!GetFlag(ItemFlags.KeepSelectionOnClose) && !value && (mChildren != null)) {
						Tree.mIgnoreSelChange = true;
						ClearSelectionInChildren();
						Tree.mIgnoreSelChange = false;
					}
					OnOpenChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Repaints only when the value actually changes; ClearActive relies on this.
		/// </summary>
		public bool Active {
			get {
				return GetFlag(ItemFlags.Active);
			}
			set {
				if (value != GetFlag(ItemFlags.Active)) {
					SetFlag(ItemFlags.Active, value);
					this.Invalidate(false);
				}
			}
		}
		
		public bool Indicated {
			get {
				return GetFlag(ItemFlags.Indicated);
			}
			set {
				if (value != GetFlag(ItemFlags.Indicated)) {
					SetFlag(ItemFlags.Indicated, value);
					this.Invalidate(false);
				}
			}
		}
		
		/// <summary>
		/// On a real change, an attached item repaints, notifies the tree and, when selected,
		/// becomes Tree.LastSelected. OnSelectedChanged runs even when the item is detached.
		/// </summary>
		public bool Selected {
			get {
				return GetFlag(ItemFlags.Selected);
			}
			set {
				if (value != GetFlag(ItemFlags.Selected)) {
					SetFlag(ItemFlags.Selected, value);
					if (Tree != null) {
						this.Invalidate(false);
						Tree.OnSelectionChanged(EventArgs.Empty);
						if (value) {
							Tree.LastSelected = this;
						}
					}
					OnSelectedChanged(EventArgs.Empty);
				}
			}
		}
		
		protected virtual void OnSelectedChanged(EventArgs e) {
		}

		/// <summary>
		/// The item is its own child collection, so the explicit interface members are reachable
		/// only through this property or a cast.
		/// </summary>
		public IPaletteTreeIndexer Children {
			get {
				return this;
			}
		}
		
		/// <summary>
		/// Key under which ChildrenChanged handlers are stored in the EventHandlerList.
		/// </summary>
		private static readonly object msChildrenChangedEventObject = new object();	
		
		public event EventHandler<ChildrenChangedEventArgs> ChildrenChanged {
			add {
				Events.AddHandler(msChildrenChangedEventObject, value);
			}
			remove {
				Events.RemoveHandler(msChildrenChangedEventObject, value);
			}
		}
		
		/// <summary>
		/// Add and Insert seed this with the tree's default item color when the parent is attached.
		/// </summary>
		public Color ForeColor {
			get {
				if (Selected) {
					if ((Tree != null) && (mForeColor == Tree.DefaultItemSelectedForeColor)) {
						return Tree.DefaultItemSelectedForeColor;
					} else {
						return mForeColor;
					}
				}
				if ((Tree != null) && (mForeColor == Tree.DefaultItemForeColor)) {
					return Tree.DefaultItemForeColor;
				}
				return mForeColor;
			}
			set {
				mForeColor = value;
				this.Invalidate(false);
			}
		}
		
		public Color BackColor {
			get {
				if (Selected) {
					if ((Tree != null) && (mBackColor == Tree.DefaultItemSelectedBackColor)) {
						return Tree.DefaultItemSelectedBackColor;
					} else {
						return mBackColor;
					}
				}
				if ((Tree != null) && (mBackColor == Tree.DefaultItemBackColor)) {
					return Tree.DefaultItemBackColor;
				}
				return mBackColor;
			}
			set {
				mBackColor = value;
				this.Invalidate(false);
			}
		}
		
		public Rectangle Rect {
			get {
				return mRect;
			}
			internal set {
				mRect = value;
			}
		}
		
		/// <summary>
		/// Child-list changes pass true; style and text changes pass false.
		/// </summary>
		public void Invalidate(bool hieghtChange) {
			if (Tree != null) {
				Tree.Invalidate(this, hieghtChange);
			}
		}
		
		public PaletteTreeItem Parent {
			get {
				return mParent;
			}
		}
		
		/// <summary>
		/// Assigning a different item disposes the one it replaces; assigning the same item only
		/// re-parents it. The tree's selection is invalidated first.
		/// </summary>
		PaletteTreeItem IPaletteTreeIndexer.this[int i] {
			get {
				return mChildren[i];
			}
			set {
				Tree.InvalidateSelection();
				if (mChildren[i] != value) {
					mChildren[i].Dispose();
				}
				mChildren[i] = value;
				value.Level = Level + 1;
				value.mParent = this;
				Invalidate(true);
			}
		}
		
		int IPaletteTreeIndexer.Count {
			get {
				return (mChildren != null) ? mChildren.Count : 0;
			}
		}
	
		/// <summary>
		/// Creates the list on first use. The tree's default colors are applied only when this
		/// parent is attached, so items added under a detached parent keep their own colors.
		/// Duplicates are not checked. Relayout and ChildrenChanged follow.
		/// </summary>
		void IPaletteTreeIndexer.Add(PaletteTreeItem item) {
			if (mChildren == null) {
				mChildren = new List<PaletteTreeItem>();
			}
			if (Tree != null) {
				item.ForeColor = Tree.DefaultItemForeColor;
				item.BackColor = Tree.DefaultItemBackColor;
			}
			mChildren.Add(item);
			item.Level = Level + 1;
			item.mParent = this;
			Invalidate(true);
			OnChildrenChanged(new ChildrenChangedEventArgs());
		}
		
		void IPaletteTreeIndexer.Insert(int index, PaletteTreeItem item) {
			if (mChildren == null) {
				mChildren = new List<PaletteTreeItem>();
			}
			if (Tree != null) {
				item.ForeColor = Tree.DefaultItemForeColor;
				item.BackColor = Tree.DefaultItemBackColor;
			}
			mChildren.Insert(index, item);
			item.Level = Level + 1;
			item.mParent = this;
			Invalidate(true);
			OnChildrenChanged(new ChildrenChangedEventArgs());
		}
		
		/// <summary>
		/// The item is disposed before removal, even when List.Remove finds nothing to remove.
		/// </summary>
		void IPaletteTreeIndexer.Remove(PaletteTreeItem item) {
			Tree.InvalidateSelection();
			item.Dispose();
			mChildren.Remove(item);
			Invalidate(true);
			OnChildrenChanged(new ChildrenChangedEventArgs());
		}
		
		void IPaletteTreeIndexer.RemoveAt(int index) {
			Tree.InvalidateSelection();
			mChildren[index].Dispose();
			mChildren.RemoveAt(index);
			Invalidate(true);
			OnChildrenChanged(new ChildrenChangedEventArgs());
		}
		
		bool IPaletteTreeIndexer.Contains(PaletteTreeItem item) {
			if (mChildren == null) {
				return false;
			} else {
				return mChildren.Contains(item);
			}
		}
		
		/// <summary>
		/// Stops and drops the tree's mTimer before disposing the children; unlike ClearChildren,
		/// this raises ChildrenChanged.
		/// </summary>
		void IPaletteTreeIndexer.Clear() {
			if (Tree.mTimer != null) {
				Tree.mTimer.Stop();
				Tree.mTimer = null;
			}
			ClearChildren();
			OnChildrenChanged(new ChildrenChangedEventArgs());
		}
		
		/// <summary>
		/// A null item or a missing list gives -1.
		/// </summary>
		int IPaletteTreeIndexer.IndexOf(PaletteTreeItem item) {
			if ((item == null) || (mChildren == null)) {
				return -1;
			} else {
				return mChildren.IndexOf(item);
			}
		}
		
		/// <summary>
		/// Creates an empty list so that a leaf can be enumerated. The enumerator runs over the
		/// live list, so changing the children during a foreach throws.
		/// </summary>
		public IEnumerator<PaletteTreeItem> GetEnumerator() {
			if (mChildren == null) {
				mChildren = new List<PaletteTreeItem>();
			}
			return mChildren.GetEnumerator();
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			if (mChildren == null) {
				mChildren = new List<PaletteTreeItem>();
			}
			return mChildren.GetEnumerator();
		}
		
		/// <summary>
		/// Disposes each child and then empties the list, and requests a relayout; no
		/// ChildrenChanged is raised here.
		/// </summary>
		internal virtual void ClearChildren() {
			if (mChildren == null) {
				mChildren = new List<PaletteTreeItem>();
			} else {
				for (int i = 0; i < mChildren.Count; ++i) {
					mChildren[i].Dispose();
				}
				mChildren.Clear();
			}
			Invalidate(true);
		}
		
		/// <summary>
		/// True when item is a descendant of this at any depth; the walk up stops at the root item
		/// type, and item itself does not count.
		/// </summary>
		private bool HasChild(PaletteTreeItem item) {
			for (; (item.Parent != null) && !(item is PaletteTreeItemRoot); item = item.Parent) {
				if (item.Parent == this) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Resolved through the parent chain on every call; a parentless item has no tree unless a
		/// subclass overrides this.
		/// </summary>
		public virtual PaletteTree Tree {
			get {
				if (mParent != null) {
					return mParent.Tree;
				} else {
					return null;
				}
			}
		}
		
		protected EventHandlerList Events {
			get {
				return (mEventList ?? (mEventList = new EventHandlerList()));
			}
		}
		
		/// <summary>
		/// Handlers are looked up under msChildrenChangedEventObject; nothing runs when none are
		/// registered.
		/// </summary>
		protected void OnChildrenChanged(ChildrenChangedEventArgs e) {
			EventHandler<ChildrenChangedEventArgs> handler = (EventHandler<ChildrenChangedEventArgs>) Events[msChildrenChangedEventObject];
			if (handler != null) {
				handler(this, e);
			}
		}

		
		/// <summary>
		/// While the tree animates its open item, descendants of that item whose bottom falls below
		/// the animation item's top are not drawn. A ceiling of 0 counts as "no animation", so an
		/// animation item at top 0 turns the check off.
		/// </summary>
		protected bool NeedDrawForAnimation() {
			int animationCeil = 0;
			if ((Tree.mOpenItem != null) && (Tree.mOpenItem.HasChild(this)) && (Tree.mAnimItem != null)) {
				animationCeil = Tree.mAnimItem.mRect.Top;
			}
			if ((animationCeil != 0) && (mRect.Bottom > animationCeil)) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Draws an outline only when solid selection fill is off. The rectangle is inset by 1 and
		/// shrunk by 3; for example, 200x36 at (0,100) becomes (1,101,197,33).
		/// </summary>
		private void DrawSelectionIndication(PaintEventArgs e) {
			if (Tree.UseSolidSelectionFill) return;
			if (Selected || Indicated) {
				Rectangle rect = mRect;
				rect.Offset(new Point(0, Tree.ScrollOffset));
				Rectangle selectionRect = new Rectangle(rect.Left+1, rect.Top+1, rect.Width-3, rect.Height-3);
				
				GraphicsPath selectionRectPath = GraphicsHelper.CreateRoundRectangle(selectionRect, 1.0f);
				Pen selectionPen;
				if (Selected) {
					selectionPen = new Pen(Color.FromArgb(155, 200, 235), 1.0f);
				} else {
					selectionPen = new Pen(Color.FromArgb(160, 183, 238), 1.0f);
				}
				e.Graphics.DrawPath(selectionPen, selectionRectPath);
				selectionRectPath.Dispose();
				selectionPen.Dispose();
			}
		}
		
		private void DrawFocusIndication(PaintEventArgs e) {
			if (!Tree.DrawFocusIndicator) return;
			if (Tree.Focused && Selected) {
				Rectangle rFocus = new Rectangle(mRect.Left + 2, mRect.Top + 2, mRect.Width - 4, mRect.Height - 4);
				ControlPaint.DrawFocusRectangle(e.Graphics, rFocus);
			}
		}
		
		/// <summary>
		/// Draws text, button, selection outline and focus rectangle, in that order. It then
		/// recurses into open, unskipped children and resets the clip after each one, because every
		/// child sets its own clip.
		/// </summary>
		protected internal virtual void OnPaint(PaintEventArgs pe) {
			if (!NeedDrawForAnimation()) {
				return;
			}
			if (Tree == null) return;
			pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			pe.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			SetClipRect(pe.Graphics, Tree.ScrollOffset);
			DrawText(pe);
			DrawTreeButton(pe);
			DrawSelectionIndication(pe);
			DrawFocusIndication(pe);
			if ((Open && (mChildren != null)) || (this == Tree.mOpenItem)) {
				for (int i = 0; i < mChildren.Count; ++i) {
					if ((mChildren[i] != null) && !mChildren[i].Skip) {
						mChildren[i].OnPaint(pe);
						SetClipRect(pe.Graphics, Tree.ScrollOffset);
					}
				}
			}
		}
		
		/// <summary>
		/// Replaces, rather than intersects, the current clip with this row shifted by yOffset.
		/// </summary>
		public void SetClipRect(Graphics g, int yOffset) {
			Rectangle clipRect = new Rectangle(mRect.Left, mRect.Top + yOffset, mRect.Width, mRect.Height);
			g.SetClip(clipRect);
		}
		
		/// <summary>
		/// SplitterLocation is a fraction of the row width; for example, 0.4 of 250 gives a clip
		/// 100 wide. When the splitter is hidden, the clip stays as it was.
		/// </summary>
		protected void SetSplitterLeftClipRect(Graphics g, int yOffset) {
			if (!Tree.ShowSplitter) return;
			int splitterLocation = (int) (Tree.SplitterLocation * mRect.Width);
			Rectangle clipRect = new Rectangle(mRect.Left, mRect.Top + yOffset, splitterLocation, mRect.Height);
			g.SetClip(clipRect);
		}
		
		public virtual int TextPosition {
			get {
				int left = mRect.Left + mTextMargin + mTextOffset + mLevel*Tree.LevelOffset;
				return left;
			}
		}
		
		public virtual bool EditItemNameOnF2Down() {
			return false;
		}
		
		public int TreeLinePosition {
			get {
				if (this == Tree.RootItem) {
					return Tree.ClientLeft + mTreeLineOffset;
				} else {
					return TextPosition - 22;
				}
			}
		}
		
		public int TreeBranchRight {
			get {
				return TreeLinePosition - 15;
			}
		}
		
		/// <summary>
		/// A derived font is built only when a style flag is set and is the only font disposed.
		/// Brush priority is LightText gray, then the marker color, then ForeColor. The text does
		/// not wrap and is trimmed with an ellipsis to maxWidth.
		/// </summary>
		protected virtual void DrawText(PaintEventArgs pe) {
			Font itemFont = Tree.Font;
			if (Underline || Italics || Bold) {
				FontStyle fs = itemFont.Style;
				if (Underline) {
					fs |= FontStyle.Underline;
				}
				if (Bold) {
					fs |= FontStyle.Bold;
				}
				if (Italics) {
					fs |= FontStyle.Italic;
				}
				itemFont = new Font(itemFont, fs);
			}
			pe.Graphics.TextRenderingHint = V12Control.TextRenderingHint;
			Brush textBrush;
			if (LightText) {
				textBrush = new SolidBrush(Color.Gray);
			} else if (MarkedText) {
				textBrush = new SolidBrush(mMarkerColor);
			} else {
				textBrush = new SolidBrush(ForeColor);
			}
			Rectangle rect = new Rectangle(mRect.Left, mRect.Top, mRect.Width, mHeight);
			int maxWidth;
			int textPos = TextPosition;
			int splitterLocation;
			if (Tree.ShowSplitter) {
				splitterLocation = mRect.Left + (int) (Tree.SplitterLocation * rect.Width);
				// With the splitter shown, the text ends at the splitter minus RightMargin and is
				// clipped to the left pane.
				maxWidth = splitterLocation - textPos - Tree.RightMargin;
				SetSplitterLeftClipRect(pe.Graphics, Tree.ScrollOffset);
			} else {
				// For example, a row ending at 300 with textPos 52 and RightMargin 10 allows
				// 300-52-14-10 = 224.
				maxWidth = rect.Right - textPos - 14 - Tree.RightMargin;
			}
			
			SizeF szText = new SizeF(maxWidth, rect.Height);
			StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
			stringFormat.Alignment = StringAlignment.Near;
			stringFormat.Trimming = StringTrimming.EllipsisCharacter;
			
			SizeF textSize = pe.Graphics.MeasureString(Text, itemFont, szText, stringFormat);
			// Vertically centered: top 100, height 36 and text height 16 give 100+18-8 = 110 plus
			// the scroll offset.
			RectangleF rText = new RectangleF(textPos, rect.Top + rect.Height / 2 - textSize.Height / 2 + Tree.ScrollOffset, textSize.Width, textSize.Height);
			pe.Graphics.DrawString(Text, itemFont, textBrush, rText, stringFormat);
			if (Tree.ShowSplitter) {
				SetClipRect(pe.Graphics, Tree.ScrollOffset);
			}
			textBrush.Dispose();
			if (itemFont != Tree.Font) {
				itemFont.Dispose();
			}
		}
		
		/// <summary>
		/// Uses the same geometry as DrawTreeButton, HitTreeButton and InvalidateTreeButton,
		/// already shifted by the scroll offset.
		/// </summary>
		public Rectangle TreeButtonRect {
			get {
				int top = Tree.ScrollOffset + mRect.Top + (mHeight / 2) - (mCollapseButtonSize / 2);
				int left = mRect.Left + kCollapseButtonMargin + mLevel * Tree.LevelOffset;
				return new Rectangle(left, top, mCollapseButtonSize, mCollapseButtonSize);
			}
		}
		
		/// <summary>
		/// Leaves get no button. With tree lines shown, a plus or minus bitmap is drawn instead.
		/// Otherwise a triangle is drawn whose fill lightens while the cursor is over it, tested by
		/// building a synthetic MouseEventArgs from the current cursor position.
		/// </summary>
		private void DrawTreeButton(PaintEventArgs pe) {
			if (!HasAnyChildren) return;
			if (Tree != null) {
				// Refreshes the size from the tree on each draw; hit tests before the first draw
				// use the default of 11.
				mCollapseButtonSize = Tree.CollapseButtonSize;
			}
			if (Tree.ShowTreeLines) {
				DrawCollapseButton(pe);
				return;
			}
			SetSplitterLeftClipRect(pe.Graphics, Tree.ScrollOffset);
			Rectangle rect = new Rectangle(mRect.Left, mRect.Top, mRect.Width, mHeight);
			Point pt = Tree.PointToClient(Cursor.Position);
			bool hitTreeButton = HitTreeButton(new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
			Color c = hitTreeButton ? Color.LightGray : Color.FromArgb(129, 138, 144);
			Brush insideBrush = new SolidBrush(c);
			Pen penContour = new Pen(Color.FromArgb(190, 187, 183), 1.5f);
			
			int treeButtonTop = Tree.ScrollOffset + rect.Top + (rect.Height / 2) - (mCollapseButtonSize / 2);
			int treeButtonLeft = mRect.Left + kCollapseButtonMargin + mLevel * Tree.LevelOffset;
			// The closed triangle points right and the open one points down. For size 11 at (L,T),
			// the closed points are (L,T), (L,T+11) and (L+7,T+5).
			if (!Open) {
				Point p1 = new Point(treeButtonLeft, treeButtonTop);
				Point p2 = new Point(treeButtonLeft, treeButtonTop + mCollapseButtonSize);
				Point p3 = new Point(treeButtonLeft + (int)(mCollapseButtonSize * kTriangleHeight + 0.5f), treeButtonTop + mCollapseButtonSize / 2);
				Point[] points = {p1, p2, p3, p1};
				pe.Graphics.FillPolygon(insideBrush, points);
				pe.Graphics.DrawPolygon(penContour, points);
			} else {
				Point p1 = new Point(treeButtonLeft, treeButtonTop);
				Point p2 = new Point(treeButtonLeft + mCollapseButtonSize, treeButtonTop);
				Point p3 = new Point(treeButtonLeft + mCollapseButtonSize / 2, treeButtonTop + (int)(mCollapseButtonSize * kTriangleHeight + 0.5f));
				Point[] points = {p1, p2, p3, p1};
				pe.Graphics.FillPolygon(insideBrush, points);
				pe.Graphics.DrawPolygon(penContour, points);
			}
			insideBrush.Dispose();
			penContour.Dispose();
			if (Tree.ShowSplitter) {
				SetClipRect(pe.Graphics, Tree.ScrollOffset);
			}
		}
		
		private static V12Icon PlusIcon {
			get {
				if (msPlusIcon == null) {
					msPlusIcon = new V12Icon("PaletteTreePlus.png", 0, 9, 9);
				}
				return msPlusIcon;
			}
		}
		
		private static V12Icon MinusIcon {
			get {
				if (msMinusIcon == null) {
					msMinusIcon = new V12Icon("PaletteTreeMinus.png", 0, 9, 9);
				}
				return msMinusIcon;
			}
		}
		
		/// <summary>
		/// Centered horizontally between the parent's tree line and this row's TreeBranchRight, and
		/// vertically on the row; it needs Parent to be set.
		/// </summary>
		private Rectangle CollapseButtonRect {
			get {
				int left = (Parent.TreeLinePosition + TreeBranchRight) / 2 - PlusIcon.Bitmap.Width / 2 + 1;
				int top = (Rect.Top + Rect.Bottom) / 2 - PlusIcon.Bitmap.Width / 2 + Tree.ScrollOffset;
				return new Rectangle(left, top, PlusIcon.Bitmap.Width, PlusIcon.Bitmap.Height);
			}
		}
		
		
		private void DrawCollapseButton(PaintEventArgs e) {
			Rectangle rect = CollapseButtonRect;
			if (Open) {
				e.Graphics.DrawImage(MinusIcon.Bitmap, rect.X, rect.Y);
			} else {
				e.Graphics.DrawImage(PlusIcon.Bitmap, rect.X, rect.Y);
			}
		}
		
		/// <summary>
		/// Searches depth-first through open children and returns the first one whose button is
		/// under the pointer; null when this item is closed or a leaf.
		/// </summary>
		internal PaletteTreeItem FindCollapseButton(MouseEventArgs e) {
			if (!HasAnyChildren || !Open) return null;
			for (int i = 0; i < mChildren.Count; ++i) {
				PaletteTreeItem curItem = mChildren[i];
				if (curItem.HitTreeButton(e)) {
					return curItem;
				} else if (curItem.Open) {
					PaletteTreeItem item = curItem.FindCollapseButton(e);
					if (item != null) {
						return item;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns null rather than an empty list when nothing matches.
		/// </summary>
		public List<PaletteTreeItem> FindAllItems(MouseEventArgs e, int epsilon) {
			List<PaletteTreeItem> items = null;
			FindAllItems(e, epsilon, ref items);
			return items;
		}
		
		/// <summary>
		/// Every row inflated by epsilon on all sides is tested, so neighboring rows can match
		/// together; the walk descends only into open children.
		/// </summary>
		private void FindAllItems(MouseEventArgs e, int epsilon, ref List<PaletteTreeItem> items) {
			if (mChildren == null) return;
			for (int i = 0; i < mChildren.Count; ++i) {
				PaletteTreeItem curItem = mChildren[i];
				Rectangle r = curItem.Rect;
				r.Offset(new Point(0, Tree.ScrollOffset));
				r.Inflate(epsilon, epsilon);
				if (r.Contains(new Point(e.X, e.Y))) {
					if (items == null) {
						items = new List<PaletteTreeItem>();
					}
					items.Add(curItem);
				}
				if (curItem.Open) {
					curItem.FindAllItems(e, epsilon, ref items);
				}
			}
		}
		
		/// <summary>
		/// Returns the first match depth-first, or null when this item is skipped. The offset of
		/// -LeftMargin combined with inflating by LeftMargin reaches 2*LeftMargin to the left; with
		/// LeftMargin 5, x 0 and width 100, X from -10 up to (but excluding) 100 hits.
		/// </summary>
		public PaletteTreeItem FindItem(MouseEventArgs e, int yOffset, int epsilon = 0) {
			if ((mChildren == null) || Skip) return null;
			for (int i = 0; i < mChildren.Count; ++i) {
				PaletteTreeItem curItem = mChildren[i];
				Rectangle r = curItem.Rect;
				r.Offset(new Point(-Tree.LeftMargin, yOffset));
				r.Inflate(epsilon + Tree.LeftMargin, epsilon);
				if (r.Contains(new Point(e.X, e.Y))) {
					return curItem;
				}
				if (curItem.Open) {
					PaletteTreeItem item = curItem.FindItem(e, yOffset, epsilon);
					if (item != null) {
						return item;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Repaints only the triangle's square rather than the whole row.
		/// </summary>
		internal void InvalidateTreeButton(int yOffset) {
			int top = yOffset + mRect.Top + (mRect.Height / 2) - (mCollapseButtonSize / 2);
			int left = mRect.Left + kCollapseButtonMargin + mLevel * Tree.LevelOffset;
			Rectangle r = new Rectangle(left, top, mCollapseButtonSize, mCollapseButtonSize);
			Tree.Invalidate(r);
		}
		
		/// <summary>
		/// The triangle test includes both edges, so the hit square is one pixel larger than the
		/// button; tree-lines mode uses the bitmap rectangle.
		/// </summary>
		public bool HitTreeButton(MouseEventArgs e) {
			if (!HasAnyChildren) return false;
			if (Tree.ShowTreeLines) {
				Rectangle r = CollapseButtonRect;
				return r.Contains(new Point(e.X, e.Y));
			} else {
				int top = Tree.ScrollOffset + mRect.Top + (mRect.Height / 2) - (mCollapseButtonSize / 2);
				int left = mRect.Left + kCollapseButtonMargin + mLevel * Tree.LevelOffset;
				return (e.X >= left) && (e.X <= left + mCollapseButtonSize) && (e.Y >= top) && (e.Y <= top + mCollapseButtonSize);
			}
		}
		
		/// <summary>
		/// Fill priority is subtle highlight, then selection (solid gray or the
		/// "SelectionColorBlend" gradient), then BackColor. A one-pixel divider is drawn at the
		/// bottom of the inset row, plus a vertical splitter line when enabled. Open children are
		/// recursed into, and each returns early if skipped.
		/// </summary>
		protected internal virtual void OnPaintBackground(PaintEventArgs e) {
			if (Skip) return;
			if (!NeedDrawForAnimation()) {
				return;
			}
			Rectangle rect = new Rectangle(mRect.Left+1, mRect.Top+1, mRect.Width-2, mRect.Height-2);
			rect.Offset(new Point(0, Tree.ScrollOffset));
			GraphicsPath p = GraphicsHelper.CreateRoundRectangle(rect, 1.0f);
			Brush surface;
			if ((mFlags & ItemFlags.SubtleHighlight) != 0) {
				surface = new SolidBrush(Color.FromArgb(220, 230, 254));
			} else if (Selected && (mRect != Rectangle.Empty)) {
				Point p1 = new Point(0, rect.Top);
				Point p2 = new Point(0, rect.Bottom);
				if (Tree.UseSolidSelectionFill) {
					surface = new SolidBrush(Color.FromArgb(225, 225, 225));
				} else {
					ColorBlend cb = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
					// Both end colors are replaced by the blend, which runs vertically from the
					// row's top to its bottom.
					surface = new LinearGradientBrush(p1, p2, Color.White, Color.White);
					((LinearGradientBrush) surface).InterpolationColors = cb;
				}
			} else {
				surface = new SolidBrush(BackColor);
			}
			SetClipRect(e.Graphics, Tree.ScrollOffset);
			e.Graphics.FillPath(surface, p);
			surface.Dispose();
			surface = new SolidBrush(Tree.DividersColor);
			Rectangle divderRect = new Rectangle(rect.Left, rect.Top + rect.Height - 1, rect.Width, 1);
			e.Graphics.FillRectangle(surface, divderRect);
			surface.Dispose();
			if (Tree.ShowSplitter) {
				Pen pen = new Pen(Tree.DividersColor, 1.0f);
				int splitterPos = mRect.Left + (int)(rect.Width * Tree.SplitterLocation);
				Point p1 = new Point(splitterPos, rect.Top);
				Point p2 = new Point(splitterPos, rect.Bottom);
				e.Graphics.DrawLine(pen, p1, p2);
				pen.Dispose();
			}
			if ((Open && (mChildren != null)) || (this == Tree.mOpenItem)) {
				for (int i = 0; i < mChildren.Count; ++i) {
					mChildren[i].OnPaintBackground(e);
				}
			}
		}
		
		protected virtual void OnOpenChanged(EventArgs e) {
			if (Tree != null) {
				Tree.OnOpenChanged(e, this);
			}
		}
		
		protected internal virtual void OnMouseSlowDoubleClick(MouseEventArgs e) {
		}

		protected internal virtual void OnMouseDown(MouseEventArgs e) {
			HideToolTip();
		}
		
		protected internal virtual void OnMouseUp(MouseEventArgs e) {
		}

		protected internal virtual void OnMouseDoubleClick(MouseEventArgs e) {
		}
		
		protected internal virtual void OnMouseMove(MouseEventArgs e) {
		}

		protected internal virtual void OnMouseLeave(EventArgs e) {
			HideToolTip();
		}
		
		/// <summary>
		/// Starts the delay after which ToolTipTimerTick shows the text for 5000 ms.
		/// </summary>
		protected internal virtual void OnMouseEnter(EventArgs e) {
			StartToolTipTimer();
		}
		
		protected void HideToolTip() {
			if (Tree.OwnToolTip) {
				if (mToolTipTimer != null) {
					mToolTipTimer.Stop();
				}
				if (Tree.ToolTip != null) {
					Tree.ToolTip.Hide();
				}
			}
		}
		
		private void StartToolTipTimer() {
			if (Tree.OwnToolTip) {
				if (mToolTipTimer == null) {
					mToolTipTimer = new Timer();
					mToolTipTimer.Enabled = true;
					mToolTipTimer.Interval = V12ToolTip.StandardDelay;
					mToolTipTimer.Tick += new EventHandler(ToolTipTimerTick);
				}
				mToolTipTimer.Start();
			}
		}
		
		/// <summary>
		/// Stopping first shows the tooltip once per enter. Nothing is shown while the tree is
		/// disposing, and the tree's shared tooltip is created on first need.
		/// </summary>
		private void ToolTipTimerTick(object sender, EventArgs e) {
			mToolTipTimer.Stop();
			if (!Tree.Disposing) {
				if (Tree.ToolTip == null) {
					Tree.ToolTip = new V12ToolTip();
				}
				Tree.ToolTip.Show(mToolTipText, 5000);
			}
		}
		
		/// <summary>
		/// The previous selection is taken before the new item is selected, and every other item is
		/// then deselected, so both are briefly selected and each change notifies the tree.
		/// </summary>
		protected void SetNewSelection(PaletteTreeItem selectedItem) {
			List<PaletteTreeItem> prevSelectedItems = Tree.GetSelection();
			selectedItem.Selected = true;
			Tree.LastSelected = selectedItem;
			foreach (PaletteTreeItem prevItem in prevSelectedItems) {
				if (selectedItem != prevItem) {
					prevItem.Selected = false;
				}
			}
		}
		
		/// <summary>
		/// Works from Tree.LastSelected, not this item. It moves to the previous sibling or the
		/// parent, and into an open previous sibling's last child, one level only. The Parent check
		/// stops it from descending into the parent that ForeItem returned.
		/// </summary>
		protected internal virtual void OnUpkeyDown() {
			PaletteTreeItem newItem = Tree.LastSelected.ForeItem;
			if ((newItem != null) && !(newItem is PaletteTreeItemRoot)) {
				if (newItem.Open && (newItem.Children != null) && (newItem.Children.Count > 0) && (newItem != Tree.LastSelected.Parent)) {
					newItem = newItem.Children[newItem.Children.Count-1];
				}
				SetNewSelection(newItem);
			}
		}
		
		/// <summary>
		/// Moves in pre-order: to the first child when open, otherwise to NextItem, which may climb
		/// to an ancestor's sibling.
		/// </summary>
		protected internal virtual void OnDownKeyDown() {
			PaletteTreeItem newItem = null;
			if ((Open && Children != null) && Children.Count > 0) {
				newItem = Children[0];
			} else {
				newItem = NextItem;
			}
			
			if (newItem != null) {
				SetNewSelection(newItem);
			}
		}
		
		/// <summary>
		/// An open item with children hands Tree.LastSelected to DoAnimation; otherwise the parent
		/// is selected unless it is the root item.
		/// </summary>
		protected internal virtual void OnLeftKeyDown() {
			if (Open && (Children != null) && Children.Count > 0) {
				Tree.DoAnimation(Tree.LastSelected);
			} else	if (!Open || (Children == null) || (Children.Count < 1)) {
				PaletteTreeItem foreItem = Parent;
				if ((foreItem != null) && !(foreItem is PaletteTreeItemRoot)) {
					SetNewSelection(foreItem);
				}
			}
		}
		
		/// <summary>
		/// An open item selects its first child; a closed item with children hands
		/// Tree.LastSelected to DoAnimation.
		/// </summary>
		protected internal virtual void OnRightKeyDown() {
			if (Open && (Children != null) && Children.Count > 0) {
				PaletteTreeItem newItem = Children[0];
				if (newItem != null) {
					SetNewSelection(newItem);
				}
			} else if (!Open && ((Children != null) && Children.Count > 0)) {
				Tree.DoAnimation(Tree.LastSelected);
			}
		}
		
		/// <summary>
		/// Two passes, each in pre-order that enters the children of open items. The first pass
		/// runs from after this item to the end. The second wraps from the first top-level item up
		/// to, but not including, this item. A match needs an open immediate parent and a first
		/// letter equal ignoring case, so 'b' matches "Brush".
		/// </summary>
		protected internal void CaptureItembyLetter(char letter) {
			PaletteTreeItem newItem = this;
			while (newItem != null) {
				if (newItem.Open && newItem.HasAnyChildren) {
					newItem = newItem.Children[0];
				} else {
					newItem = newItem.NextItem;
				}
				if ((newItem != null) &&
				    (newItem.Parent != null) && newItem.Parent.Open &&
				    !string.IsNullOrEmpty(newItem.Text) && (char.ToUpper(newItem.Text[0]) == char.ToUpper(letter))) {
					SetNewSelection(newItem);
					return;
				}
			}
			newItem = null;
			if (Tree.RootItem.HasAnyChildren) {
				newItem = Tree.RootItem.Children[0];
			}
			while (newItem != null) {
				if (newItem == this) {
					break;
				}
				if ((newItem.Parent != null) && newItem.Parent.Open &&
				    !string.IsNullOrEmpty(newItem.Text) &&  (char.ToUpper(newItem.Text[0]) == char.ToUpper(letter))) {
					SetNewSelection(newItem);
					return;
				}
				if (newItem.Open && newItem.HasAnyChildren) {
					newItem = newItem.Children[0];
				} else {
					newItem = newItem.NextItem;
				}
			}
		}

		/// <summary>
		/// Collects selected items in pre-order, including those inside closed subtrees.
		/// </summary>
		internal void GetSelection(List<PaletteTreeItem> list) {
			if (Selected) {
				list.Add(this);
			}
			if (mChildren != null) {
				for (int i = 0; i < mChildren.Count; ++i) {
					mChildren[i].GetSelection(list);
				}
			}
		}
		
		public PaletteTreeItem() {
		}
		
		Color mMarkerColor = Color.Red;
		/// <summary>
		/// Default row height in pixels; ComputeRects advances the layout by this.
		/// </summary>
		int mHeight = 36;
		Color mForeColor = Color.Black;
		Color mBackColor = Color.White;
		int mTextMargin = 20;
		int mTreeLineOffset = 15;
		int mCollapseButtonSize = 11;
		
		/// <summary>
		/// Position among the parent's children by reference, or -1 when the item has no parent.
		/// </summary>
		public int Index {
			get {
				if (Parent == null) {
					return -1;
				}
				for (int i = 0; i < Parent.Children.Count; ++i) {
					if (Parent.Children[i] == this) {
						return i;
					}
				}
				return -1;
			}
		}
		
		/// <summary>
		/// Each value is a distinct bit, so any combination fits in mFlags.
		/// </summary>
		[Flags]
		private enum ItemFlags {
			Open = 0x1,
			Selected = 0x2,
			Active = 0x4,
			Underline = 0x8,
			SubtleHighlight = 0x10,
			UserFlag = 0x20,
			Italics = 0x40,
			Bold = 0x80,
			LightText = 0x100,
			Indicated = 0x200,
			KeepSelectionOnClose = 0x400,
		}
	}
}

/*
 * Shows the style of the current selection on a toolbar and lets the user assign a different one.
 * A combo box lists a by-layer item, a by-insert-layer item in the block editor, and one item per
 * document or block style. A painted panel takes the combo's place when the selection is empty or
 * holds no plain entity; it then shows the kind of entity selected, or the active layer's style.
 * Context, selection, layer-style, style-collection and rename events all lead to
 * UpdateSelectedStyle, some of them through a deferred event. Committing a combo choice applies
 * the style inside one undo step. Subscriptions are made in the constructor and on context
 * changes, and Dispose releases them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.Thumbnails;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ToolBar
{
    /// <summary>
    /// Hosts two children at the same spot: mComboBox, shown while the selection holds a plain
    /// entity, and mDisablePanel, shown otherwise. ChangeComboBoxVisible always sets them to
    /// opposite visibility.
    /// </summary>
    public class StyleDropDownPanel : UserControl
    {
        #region definition
        /// <summary>
        /// Bit flags for the kinds of entity in a selection, built by CheckEntitiesType. The
        /// OnlyContains names share the bit values of the plain flags, so OnlyContainsBlock equals
        /// ContainsBlock. The "only" meaning comes from switch statements that compare the whole
        /// value: ContainsBlock | ContainsNormalEntity matches no case here.
        /// </summary>
        [Flags]
        enum SelectionTypes
        {
            NoEntity = 0,
            ContainsNormalEntity = 1 << 0,
            ContainsBlock = 1 << 1,
            ContainsText = 1 << 2,
            ContainsImageEntity = 1 << 3,
            OnlyContainsBlock = ContainsBlock,
            OnlyContainsText = ContainsText,
            OnlyContainsNormalEntity = ContainsNormalEntity,
            OnlyContainsBlockAndText = ContainsBlock | ContainsText,
            OnlyContainsBlockAndImage = ContainsBlock | ContainsImageEntity,
            OnlyContainsTextAndImage = ContainsText | ContainsImageEntity,
            OnlyContainsTextAndImageAndBlock = ContainsBlock | ContainsText | ContainsImageEntity
        }

        /// <summary>
        /// Turns style changes into per-layer notifications. It listens to the saved and unsaved
        /// style collections of one document and raises LayerStyleChanged for each Layer that
        /// references a changed style. LinkDocument moves the listeners when the document changes.
        /// </summary>
        class LayerStyleWatch : IDisposable
        {
            public delegate void LayerStyleChangedHandler(object sender, LayerStyleChangedEventArgs e);
            public class LayerStyleChangedEventArgs : EventArgs
            {
                private Layer mLayer;
                public Layer Layer
                {
                    get { return mLayer; }
                }
                public LayerStyleChangedEventArgs(Layer layer)
                {
                    mLayer = layer;
                }
            }
            public event LayerStyleChangedHandler LayerStyleChanged;

            private IAppearanceStyleCollection mDocumentStyles;
            private IAppearanceStyleCollection mUnsavedStyles;

            private Document mDocument;

            /// <summary>
            /// Subscribes at once; a null document subscribes to nothing.
            /// </summary>
            public LayerStyleWatch(Document doc)
            {
                mDocument = doc;
                WireEvents();
            }

            /// <summary>
            /// Detaches from the old document's collections before attaching to the new one, so
            /// handlers never pile up. Passing null only detaches.
            /// </summary>
            public void LinkDocument(Document doc)
            {
                UnwireEvents();
                mDocument = doc;
                WireEvents();
            }

            /// <summary>
            /// Only Changed notifications are forwarded, because the panel handles insertions and
            /// removals through its own collection monitor. A style referenced by two layers raises
            /// the event twice, once per layer. Objects that are not layers are ignored.
            /// </summary>
            private void StylesChanged(
                object sender,
                AppearanceCollectionChangeEventArgs args)
            {
                if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.Changed)
                {
                    foreach (var styleObj in args.StylesAndObjects)
                    {
                        // get all objects references this style, and find their corresponding layers
                        foreach (var obj in styleObj.Objects)
                        {
                            if (obj is Layer)
                            {
                                if (LayerStyleChanged != null)
                                {
                                    LayerStyleChanged(this, new LayerStyleChangedEventArgs((Layer)obj));
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// With no document both collection fields stay null, so the later UnwireEvents has
            /// nothing to detach.
            /// </summary>
            private void WireEvents()
            {
                if (mDocument == null)
                    return;

                mDocumentStyles = StyleManager.MakeCollection(mDocument, AppearanceStyleCollectionIDs.DocumentStyles);
                mDocumentStyles.Changed += StylesChanged;

                mUnsavedStyles = StyleManager.MakeCollection(mDocument, AppearanceStyleCollectionIDs.UnsavedDocumentStyles);
                mUnsavedStyles.Changed += StylesChanged;
            }

            /// <summary>
            /// Nulls each field after detaching, so a second call, such as Dispose after
            /// LinkDocument(null), detaches nothing twice.
            /// </summary>
            private void UnwireEvents()
            {
                if (mDocument == null)
                    return;

                if (mDocumentStyles != null)
                {
                    mDocumentStyles.Changed -= StylesChanged;
                    mDocumentStyles = null;
                }

                if (mUnsavedStyles != null)
                {
                    mUnsavedStyles.Changed -= StylesChanged;
                    mUnsavedStyles = null;
                }
            }

            public void Dispose()
            {
                UnwireEvents();
            }
        }

        /// <summary>
        /// Combo item for one appearance style. Its text is the style name; its image is a 24x24
        /// thumbnail fetched lazily from the document's thumbnail manager. A thumbnail arrival or a
        /// rename raises the static StyleComboBoxItemChanged and repaints the drop-down list.
        /// Dispose detaches the static rename handler and releases the thumbnail callback.
        /// </summary>
        private class StyleComboBoxItem : ICommonComboBoxItem, IDisposable
        {
            const int kThumbnailWidth = 24;
            const int kThumbnailHeight = 24;

            public class StyleItemEventArgs : EventArgs
            {
                private IAppearanceStyle mStyle;
                private StyleComboBoxItem mItem;
                public IAppearanceStyle Style
                {
                    get { return mStyle; }
                }
                public StyleComboBoxItem Item
                {
                    get { return mItem; }
                }
                public StyleItemEventArgs(IAppearanceStyle style, StyleComboBoxItem item)
                {
                    mStyle = style;
                    mItem = item;
                }
            }

            private IThumbnailManager mThumbMgr;
            /// <summary>
            /// Static, so every subscriber hears about every item; handlers compare e.Item to find
            /// the ones they display. The sender is always null.
            /// </summary>
            public static event EventHandler<StyleItemEventArgs> StyleComboBoxItemChanged;
            /// <summary>
            /// Kept in a field so that the delegate instance handed to GetThumbnail is the same one
            /// later passed to ReleaseThumbnail.
            /// </summary>
            private ThumbnailChanged mThumbnialChanged;
            private Image mThumbnailCache;
            private string mText;
            private IAppearanceStyle mStyle;
            private ComboBox mComboBox;
            public StyleComboBoxItem(ComboBox comboBox, IAppearanceStyle styleNode)
            {
                mComboBox = comboBox;
                mStyle = styleNode;
                mText = styleNode.Name;
                mThumbnailCache = null;
                mThumbnialChanged = OnStyleThumbnailChanged;

                // A static event subscription keeps this item referenced until Dispose removes it.
                AProcNode.ProcNodeRenameEvent += OnProcNodeRenameEvent;
            }

            public override string ToString()
            {
                return mText;
            }

            public IAppearanceStyle Style
            {
                get { return mStyle; }
            }

            /// <summary>
            /// Looks the manager up by name among the document's custom objects; a null document
            /// yields null.
            /// </summary>
            private IThumbnailManager GetThumbnailManager(Document doc)
            {
                if (doc == null)
                    return null;

                return (IThumbnailManager)doc.CustomObjects.FindObject("LANDEFEN.ThumbnailManager");
            }

            /// <summary>
            /// The manager is resolved once from the active context's document and then cached. If
            /// none is found, the thumbnail stays null and the next read of Image tries again. The
            /// style is rendered against the null default object, and mThumbnialChanged receives
            /// any bitmap delivered later.
            /// </summary>
            private void RenderThumbnail()
            {
                if (mThumbMgr == null)
                    mThumbMgr = GetThumbnailManager(Core.ActiveUIContext.Document);

                if (mThumbMgr != null && mStyle != null)
                {
                    mThumbnailCache = mThumbMgr.GetThumbnail(mStyle, kThumbnailWidth, kThumbnailHeight,
                        mThumbMgr.GetObject(DefaultObjects.NullObject), //no entity render as current entity for display
                        mThumbnialChanged);
                }
            }

            public Image Image
            {
                get
                {
                    // A null cache triggers rendering on the first read, so Image can still return
                    // null when no manager or thumbnail is available.
                    if (mThumbnailCache == null)
                        RenderThumbnail();

                    return mThumbnailCache;
                }
                set
                {
                    // Only a different reference raises the change event; assigning the same image
                    // again is ignored.
                    if (mThumbnailCache != value)
                    {
                        mThumbnailCache = value;
                        if (StyleComboBoxItemChanged != null)
                        {
                            OnStyleComboBoxItemChanged(new StyleItemEventArgs(mStyle, this));
                        }
                    }
                }
            }

            public string Text
            {
                get
                {
                    return mText;
                }
                set
                {
                    // A real rename raises StyleComboBoxItemChanged so that the panels and list
                    // showing this item repaint.
                    if (mText != value)
                    {
                        mText = value;
                        OnStyleComboBoxItemChanged(new StyleItemEventArgs(mStyle, this));
                    }
                }
            }

            private void OnStyleComboBoxItemChanged(StyleItemEventArgs e)
            {
                if (StyleComboBoxItemChanged != null)
                {
                    StyleComboBoxItemChanged(null, e);
                }
            }

            /// <summary>
            /// Invoke runs the image swap and list repaint synchronously on the thread that owns
            /// the top-level form, whichever thread raised the callback. Setting Image raises the
            /// static change event there as well.
            /// </summary>
            private void OnStyleThumbnailChanged(object sender, ThumbnailChangedEventArgs e)
            {
                App.TopLevelForm.Invoke(
                    new MethodInvoker(
                        delegate()
                        {
                            Image = e.NewBitmap;
                            Invalidate();
                        }
                       )
                    );
            }

            /// <summary>
            /// Repaints only the drop-down list window, whose handle GetComboBoxInfo reports in
            /// hwndList. cbSize has to hold the structure size before that call. Does nothing until
            /// the combo's handle exists.
            /// </summary>
            private void Invalidate()
            {
                if (mComboBox != null && mComboBox.IsHandleCreated)
                {
                    Win32.ComboBoxInfo info = new Win32.ComboBoxInfo();
                    info.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(info);
                    if (Win32.GetComboBoxInfo(mComboBox.Handle, ref info))
                    {
                        Win32.InvalidateRect(info.hwndList, IntPtr.Zero, (int)Win32.BOOL.False);
                    }
                }
            }

            /// <summary>
            /// The rename event is static and fires for any renamed node. Only a rename of this
            /// item's own style updates the text, which then raises StyleComboBoxItemChanged.
            /// </summary>
            private void OnProcNodeRenameEvent(object sender, EventArgs e)
            {
                IAppearanceStyle style = sender as IAppearanceStyle;
                if (style != null && style == mStyle)
                    Text = style.Name;
            }
            public void Dispose()
            {
                if (mStyle != null)
                {
                    AProcNode.ProcNodeRenameEvent -= OnProcNodeRenameEvent;
                }

                // Releasing with the delegate given to GetThumbnail stops further callbacks to
                // this item. Clearing mThumbMgr makes a repeated Dispose skip this step.
                if (mThumbMgr != null)
                {
                    mThumbMgr.ReleaseThumbnail(mThumbnialChanged);
                    mThumbMgr = null;
                }
            }
        }

        /// <summary>
        /// Read-only panel drawn in place of the combo box. It paints a grey bordered box with an
        /// item's image and greyed text, and shows the full text in a tooltip when it does not fit.
        /// </summary>
        class DisablePanel : Panel
        {
            private const int kMarginX = 3;
            private const int kMarginY = 3;
            private const int kDuration = 2000;

            private ICommonComboBoxItem mItem;
            /// <summary>
            /// Records whether this panel holds a subscription to the static item event, so the
            /// setter and Dispose detach only when one exists.
            /// </summary>
            private bool mRegisterStyleItemEvent;

            private bool mShowTooltip;
            private V12ToolTip mToolTip;

            public ICommonComboBoxItem Item
            {
                get { return mItem; }
                set
                {
                    // It subscribes to the static style-item event only for style items, and
                    // unsubscribes when switching to a plain item. Setting a style item twice
                    // keeps a single subscription.
                    if (value is StyleComboBoxItem)
                    {
                        mRegisterStyleItemEvent = true;
                        StyleComboBoxItem.StyleComboBoxItemChanged -= StyleComboBoxItemStyleComboBoxItemChanged;
                        StyleComboBoxItem.StyleComboBoxItemChanged += StyleComboBoxItemStyleComboBoxItemChanged;
                    }
                    else if (mRegisterStyleItemEvent)
                    {
                        mRegisterStyleItemEvent = false;
                        StyleComboBoxItem.StyleComboBoxItemChanged -= StyleComboBoxItemStyleComboBoxItemChanged;
                    }

                    // mItem must be set before UpdateShowToolTipFlag, which measures the new
                    // item's text and image. Invalidate followed by Update repaints at once
                    // instead of at the next idle paint.
                    mItem = value;
                    UpdateShowToolTipFlag();
                    Invalidate();
                    Update();
                }
            }

            /// <summary>
            /// One tooltip per hover: mToolTip stays set until the mouse leaves, so further moves
            /// neither create nor show another.
            /// </summary>
            protected override void  OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);

                if (mShowTooltip && mToolTip == null)
                {
                    mToolTip = new V12ToolTip();
                    Point tipLocation = this.PointToClient(System.Windows.Forms.Cursor.Position);
                    mToolTip.Show(mItem.Text, kDuration);
                }
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);

                // Hides and drops the tooltip so that the next hover can create a new one.
                if (mToolTip != null && mToolTip.Active)
                {
                    mToolTip.Hide();
                    mToolTip = null;
                }
            }

            /// <summary>
            /// Reacts only while a style item is shown, and only to changes of that exact item. For
            /// example, a thumbnail arriving changes the image width and so whether the text still
            /// fits.
            /// </summary>
            private void  StyleComboBoxItemStyleComboBoxItemChanged(object sender, StyleComboBoxItem.StyleItemEventArgs e)
            {
                if (!(mItem is StyleComboBoxItem))
                    return;

                if (mItem == e.Item)
                {
                    UpdateShowToolTipFlag();
                    Invalidate();
                }
            }

            /// <summary>
            /// The tooltip is enabled when the measured text width plus the fitted image width
            /// exceeds the panel width. Example: panel 100, text 80 and image 24 give 104 &gt; 100,
            /// so the tooltip shows. The image rect uses the same 3-pixel margins as OnPaint.
            /// </summary>
            private void UpdateShowToolTipFlag()
            {
                Size size = System.Windows.Forms.TextRenderer.MeasureText(mItem.Text, Font);

                int itemWidth, itemHeight;
                Rectangle rect = new Rectangle(kMarginX, kMarginY, Width - kMarginX * 2,
                    Height - kMarginY * 2);
                GraphicsHelper.AutoFitItemImage(mItem.Image, rect, out itemWidth, out itemHeight);
                
                mShowTooltip = size.Width + itemWidth > Width;
            }

            public DisablePanel(ICommonComboBoxItem item)
            {
                // Goes through the Item setter, so a style item passed here is subscribed as well.
                Item = item;
            }

            protected override void Dispose(bool disposing)
            {
                // The static event would otherwise keep referencing a disposed panel.
                if (disposing && mRegisterStyleItemEvent)
                {
                    mRegisterStyleItemEvent = false;
                    StyleComboBoxItem.StyleComboBoxItemChanged -= StyleComboBoxItemStyleComboBoxItemChanged;
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Fills with the system control colour and draws a dark border one pixel inside the
            /// right and bottom edges. Then the image is fitted into the inner rect, and the
            /// greyed, single-line, ellipsised text is drawn in the width that remains.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                Graphics g = e.Graphics;
                Brush backBrush = SystemBrushes.Control;
                g.FillRectangle(
                    backBrush,
                    this.ClientRectangle);
                Pen borderPen = SystemPens.ControlDark;
                g.DrawRectangle(borderPen,
                    new Rectangle(0, 0, Width - 1, Height - 1));

                // Draw inner contents
                Rectangle innerContentRect = new Rectangle(kMarginX, kMarginY, Width - kMarginX * 2,
                    Height - kMarginY * 2);
                if (mItem.Image != null)
                {
                    int width;
                    int height;
                    //图片大小
                    GraphicsHelper.AutoFitItemImage(mItem.Image, innerContentRect, out width, out height);
                    g.DrawImage(mItem.Image,
                        new Rectangle(innerContentRect.Left, innerContentRect.Top, width, height),
                        0, 0, mItem.Image.Width, mItem.Image.Height,
                        GraphicsUnit.Pixel);

                    // The text area begins right after the image and gives up that width.
                    innerContentRect.X += width;
                    innerContentRect.Width -= width;
                }

                // Justify the text in the combo box to make the text appear in the center of the combo box (vertically)
                innerContentRect.Y = 0;
                //此处是为了奇偶性高度相差一个单位，导致排版不整齐
                innerContentRect.Height = (Height >> 1) << 1;
                // The text box spans the panel's full height, rounded down to even, and centres
                // the text vertically. Example: Height 21 gives (21 >> 1) << 1 = 20.
                TextRenderer.DrawText(g, mItem.Text, Font, innerContentRect, SystemColors.GrayText,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.VerticalCenter);
            }
        }
        #endregion

        #region data members
        private const int kThumbnailWidth = 24;
        private const int kThumbnailHeight = 24;
        private const int kPictureBoxWidth = 18;
        private const int kPictureBoxHeight = 18;
        private const int kPictureBoxTopMargin = 2;
        private const int kPictureBoxLeftMargin = 10;

        private System.ComponentModel.IContainer components;
        private CommonComboBox mComboBox;
        private DisablePanel mDisablePanel;

        private LayerStyleWatch mLayerWatch;

        //unique item
        private ICommonComboBoxItem mSpecialItem;
        /// <summary>
        /// mByLayerItem is first in the list after FillStyles. SwitchByLayerItem replaces it when a
        /// container opens, so its caption matches the editor. mVariesItem is in the list only
        /// while the selected plain entities have differing styles.
        /// </summary>
        private CommonComboBoxItem mByLayerItem;
        private CommonComboBoxItem mByInsertLayerItem;
        private CommonComboBoxItem mVariesItem;

        //images information
        private static V12Icon msByLayerIcon = new V12Icon("layer.png", 0, kThumbnailWidth, kThumbnailHeight);
        private static V12Icon msByInsertLayerIcon = new V12Icon("ByInsertLayer_24.png", 0, kThumbnailWidth, kThumbnailHeight);
        private static V12Icon msBlockIcon = new V12Icon("//FinalIcons/224_block_16.png", 0, 16, 16);
        private static V12Icon msTextIcon = new V12Icon("text_small.png", 0, 24, 24);
        private static V12Icon msImageIcon = new V12Icon("Image_48a.png", 0, 48, 48);

        // event
        private LANDEFEN.CoreApi.DeferredEvent mUpdateSelectedItemEvent;
        /// <summary>
        /// Reports insertions and removals in the style collections to
        /// DocumentStyleCollectionChangedHandler.
        /// </summary>
        private DocumentStyleCollectionMonitor mStyleCollectionChangeMonitor;
        /// <summary>
        /// The context whose layer and selection events are currently subscribed. Keeping it lets
        /// the handlers be detached from that exact context after Core.ActiveUIContext has moved
        /// on.
        /// </summary>
        private LANDEFEN.CoreApi.AUIContext mEventRegisteredContext;
        /// <summary>
        /// Watches the selected entities for style changes during undo and redo. The callback
        /// delegate is stored beside it and is rebuilt with each selection.
        /// </summary>
        private DependencyNotifier mEntiesStyleChangeNotifier;
        private DependencyCallback mEntityStyleChangeNotifierCallback;

        //freeze painting
        private int mPaintFrozen;
        #endregion

        /// <summary>
        /// Sets up an owner-drawn drop-down-list combo whose layout comes from resources. Only
        /// SelectionChangeCommitted is wired; it fires on user choices, so selections made in code
        /// by UpdateSelectedStyle never apply a style.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleDropDownPanel));
            this.mComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.SuspendLayout();
            // 
            // mComboBox
            // 
            this.mComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBox.EllipsisCharacter = true;
            this.mComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mComboBox, "mComboBox");
            this.mComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mComboBox.LocationHintX = -1;
            this.mComboBox.LocationHintY = -1;
            this.mComboBox.MarginBottom = 1;
            this.mComboBox.MarginLeft = 2;
            this.mComboBox.MarginRight = 2;
            this.mComboBox.MarginTop = 2;
            this.mComboBox.Name = "mComboBox";
            this.mComboBox.OwnToolTip = true;
            this.mComboBox.SelectedCommonItem = null;
            this.mComboBox.ShowControl = true;
            this.mComboBox.ShowImage = true;
            this.mComboBox.ShowText = true;
            this.mComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mComboBox.SizeHintHeight = 0;
            this.mComboBox.SizeHintWidth = 0;
            this.mComboBox.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxSelectionChangeCommitted);
            // 
            // StyleDropDownPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mComboBox);
            this.Name = "StyleDropDownPanel";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Order matters: InitControls creates the fixed items and the panel that InitData fills
        /// and toggles, and events are attached last, once the data is in place.
        /// </summary>
        public StyleDropDownPanel()
        {
            InitializeComponent();
            InitControls();
            InitData();
            InitEvent();
        }

        private void InitControls()
        {
            // Layer and layer-style changes invoke this event instead of calling
            // UpdateSelectedStyle directly; it forwards to UpdateSelectedItem.
            mUpdateSelectedItemEvent = new LANDEFEN.CoreApi.DeferredEvent();
            mUpdateSelectedItemEvent.Interval = 20;
            mUpdateSelectedItemEvent.Add(new EventHandler(UpdateSelectedItem));

            // mSpecialItem is the reusable item the panel shows for a caption and icon that is not
            // a combo entry.
            mSpecialItem = new CommonComboBoxItem(StringTable.ByLayerText);
            mSpecialItem.Image = msByLayerIcon.Bitmap;

            mByLayerItem = new CommonComboBoxItem(StringTable.ByLayerText);
            mByLayerItem.Image = msByLayerIcon.Bitmap;
            mByLayerItem.Tag = StringTable.ByLayerText;

            mByInsertLayerItem = new CommonComboBoxItem(StringTable.ByInsertLayerText);
            mByInsertLayerItem.Image = msByInsertLayerIcon.Bitmap;
            mByInsertLayerItem.Tag = StringTable.ByInsertLayerText;

            mVariesItem = new CommonComboBoxItem(StringTable.VariesText);

            // The panel starts with the by-layer caption and icon. It takes the combo's preferred
            // size and location so that the two overlap exactly.
            mDisablePanel = new DisablePanel(mSpecialItem);
            mDisablePanel.Size = mComboBox.PreferredSize;
            mDisablePanel.Location = mComboBox.Location;

            // The panel itself also listens to the static item event, to repaint the open list
            // when any item's thumbnail or text changes.
            StyleComboBoxItem.StyleComboBoxItemChanged += StyleComboBoxItemStyleComboBoxItemChanged;

            this.Controls.Add(mDisablePanel);

            //set visible
            ChangeComboBoxVisible(false);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Re-copies the combo's preferred size, which depends on the font, so the panel keeps
            // covering the same area.
            mDisablePanel.Size = mComboBox.PreferredSize;
        }

        /// <summary>
        /// Repaints the list window, erasing its background, whenever any style item changes.
        /// Skipped before the handle exists or when no list window is reported.
        /// </summary>
        private void StyleComboBoxItemStyleComboBoxItemChanged(object sender, StyleComboBoxItem.StyleItemEventArgs e)
        {
            if (!mComboBox.IsHandleCreated)
                return;

            Win32.ComboBoxInfo info = new Win32.ComboBoxInfo();
            Win32.GetComboBoxInfo(mComboBox.Handle, ref info);
            if (info.hwndList != IntPtr.Zero)
                Win32.InvalidateRect(info.hwndList, IntPtr.Zero, (int)Win32.BOOL.True);
        }

        /// <summary>
        /// Painting is frozen around the swap so that both visibility changes appear in one redraw.
        /// Freezes nest, and only the outermost release turns redraw back on. The panel is
        /// invalidated afterwards when shown, because its item may have changed while it was
        /// hidden.
        /// </summary>
        private void ChangeComboBoxVisible(bool enable)
        {
            FreezePainting = true;
            mComboBox.Visible = enable;
            mDisablePanel.Visible = !enable;
            FreezePainting = false;

            if (mDisablePanel.Visible)
                mDisablePanel.Invalidate();
        }

        /// <summary>
        /// Style items are disposed before the list is cleared, which detaches their static rename
        /// handlers and thumbnail callbacks. Every event attached in InitControls, InitEvent and on
        /// context changes is detached here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                StyleComboBoxItem.StyleComboBoxItemChanged -= StyleComboBoxItemStyleComboBoxItemChanged;
                if (mUpdateSelectedItemEvent != null)
                {
                    mUpdateSelectedItemEvent.ClearAccumulatedEvents();
                }

                if (mComboBox != null && !mComboBox.IsDisposed)
                {
                    foreach (object item in mComboBox.CommonItems)
                    {
                        if (item is StyleComboBoxItem)
                            ((StyleComboBoxItem)item).Dispose();
                    }
                    mComboBox.Items.Clear();
                    mComboBox.Dispose();
                }

                if (mLayerWatch != null)
                {
                    mLayerWatch.LayerStyleChanged -= LayerWatchLayerStyleChanged;
                    mLayerWatch.Dispose();
                }

                if (mStyleCollectionChangeMonitor != null)
                {
                    mStyleCollectionChangeMonitor.StyleCollectionChanged -= DocumentStyleCollectionChangedHandler;
                    mStyleCollectionChangeMonitor.Dispose();
                }

                Core.UIContextManager.UIContextChangedEvent -= UIContextManagerUIContextChangedEvent;

                if (mEventRegisteredContext != null)
                {
                    mEventRegisteredContext.ActiveLayerChanged -= ActiveUIContextActiveLayerChanged;
                    mEventRegisteredContext.SelectionSet.SelectionChangedEvent -= SelectionSetSelectionChangedEvent;
                }

                AProcNode.ProcNodeRenameEvent -= AProcNode_ProcNodeRenameEvent;

                //if use control, do not dispose it, it will be handled by form.
#region FreeConboxIemControl
                if (mSpecialItem != null)
                {
                    mSpecialItem = null;
                }
                if (mByLayerItem != null)
                {
                    mByLayerItem = null;
                }
#endregion
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Chooses the style source by editor: the document's saved styles in model space, the open
        /// block's styles in the block editor. For any other editor, styles stays null and
        /// FillStyles keeps the current items; the selection display is refreshed in every case.
        /// </summary>
        private void InitData()
        {
            IEnumerable styles = null;
            if (Core.ActiveUIContext.EditorType == UIContextEditorType.ModelSpace)
            {
                styles = StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles);
            }
            else if (Core.ActiveUIContext.EditorType == UIContextEditorType.BlockEditor)
            {
                styles = StyleManager.GetBlockStyles((BlockDefinition)Core.ActiveUIContext.ActiveContainer, true);
            }
            FillStyles(styles);

            UpdateSelectedStyle();
        }

        private void InitEvent()
        {
            if(Core.ActiveUIContext != null)
                Core.UIContextManager.UIContextChangedEvent += UIContextManagerUIContextChangedEvent;

            //Register the appearance change event.
            mStyleCollectionChangeMonitor = new DocumentStyleCollectionMonitor();
            mStyleCollectionChangeMonitor.StyleCollectionChanged += DocumentStyleCollectionChangedHandler;

            // The layer watch is created even without an active context; it then watches nothing
            // until LinkDocument receives a document.
            Document doc = Core.ActiveUIContext == null ? null : Core.ActiveUIContext.Document;
            mLayerWatch = new LayerStyleWatch(doc);
            mLayerWatch.LayerStyleChanged += LayerWatchLayerStyleChanged;

            if (Core.ActiveUIContext != null)
            {
                Core.ActiveUIContext.ActiveLayerChanged += ActiveUIContextActiveLayerChanged;
                Core.ActiveUIContext.SelectionSet.SelectionChangedEvent += SelectionSetSelectionChangedEvent;
                // Remembered so that the handlers can later be removed from this context even
                // after the active context changes.
                mEventRegisteredContext = Core.ActiveUIContext;
            }

            // Static rename subscription, removed in Dispose.
            AProcNode.ProcNodeRenameEvent += AProcNode_ProcNodeRenameEvent;
        }

        /// <summary>
        /// Routes insertions and removals by the sender collection's ID: unsaved styles go to the
        /// block-editor path and saved document styles to the model-space path. Other change types
        /// and other collections are ignored.
        /// </summary>
        private void DocumentStyleCollectionChangedHandler(object sender, AppearanceCollectionChangeEventArgs args)
        {
            // Only handle insertion and removal
            if (args == null || (args.Type != AppearanceCollectionChangeEventArgs.ChangeType.Insertion
                && args.Type != AppearanceCollectionChangeEventArgs.ChangeType.Removal))
            {
                return;
            }

            IAppearanceStyleCollection collection = sender as IAppearanceStyleCollection;
            if (collection == null)
            {
                return;
            }

            if (collection.ID == AppearanceStyleCollectionIDs.UnsavedDocumentStyles)
            {
                HandleUnSavedStylesCollectionChanged(args);
            }
            else if (collection.ID == AppearanceStyleCollectionIDs.DocumentStyles)
            {
                HanleSavedStylesCollectionChanged(args);
            }
        }

        /// <summary>
        /// Saved document styles are the ones with no owning block, so only styles whose StyleBlock
        /// is null are added or removed.
        /// </summary>
        private void HanleSavedStylesCollectionChanged(AppearanceCollectionChangeEventArgs args)
        {
            List<IAppearanceStyle> styles = GetAffectedStylesInStyleCollectionChange(null, args);

            if (styles.Count == 0)
            {
                return;
            }

            if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.Insertion)
            {
                AddStyleComboBoxItems(styles);
            }
            else if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.Removal)
            {
                RemoveStyleComboBoxItem(styles);
            }
        }

        /// <summary>
        /// Changes to the unsaved collection matter only in the block editor, and only for styles
        /// that belong to the block currently open there.
        /// </summary>
        private void HandleUnSavedStylesCollectionChanged(AppearanceCollectionChangeEventArgs args)
        {
            if (Core.ActiveUIContext.EditorType != UIContextEditorType.BlockEditor)
            {
                return;
            }

            BlockDefinition block = Core.ActiveUIContext.ActiveContainer as BlockDefinition;

            if (block == null)
            {
                return;
            }

            List<IAppearanceStyle> styles = GetAffectedStylesInStyleCollectionChange(block, args);

            if (styles.Count == 0)
            {
                return;
            }

            if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.Insertion)
            {
                AddStyleComboBoxItems(styles);
            }
            else if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.Removal)
            {
                RemoveStyleComboBoxItem(styles);
            }
        }

        /// <summary>
        /// Keeps, in event order, the styles whose StyleBlock is the given block; a null block
        /// selects styles with no block. Returns an empty list when nothing matches.
        /// </summary>
        private List<IAppearanceStyle> GetAffectedStylesInStyleCollectionChange(BlockDefinition block, AppearanceCollectionChangeEventArgs args)
        {
            List<IAppearanceStyle> affectedStyles = new List<IAppearanceStyle>();
            for (int i = 0; i < args.StylesAndObjects.Length; i++)
            {
                if (args.StylesAndObjects[i].Style.StyleBlock == block)
                {
                    affectedStyles.Add(args.StylesAndObjects[i].Style);
                }
            }
            return affectedStyles;
        }

        /// <summary>
        /// By-insert-layer styles are skipped because the fixed item represents them. A match at
        /// index 0, where FillStyles puts the by-layer item, or outside the list is skipped too.
        /// Items are collected first and removed inside BeginUpdate/EndUpdate, so the list repaints
        /// once.
        /// </summary>
        private void RemoveStyleComboBoxItem(IEnumerable<IAppearanceStyle> styles)
        {
            List<StyleComboBoxItem> itemToRemove = new List<StyleComboBoxItem>();
            foreach (IAppearanceStyle style in styles)
            {
                if (style.IsByInsertLayerStyle)
                {
                    continue;
                }

                int itemIndex = GetItemIndexByStyle(style);

                if (itemIndex <= 0 || itemIndex >= mComboBox.CommonItems.Count)
                {
                    continue;
                }

                StyleComboBoxItem item = mComboBox.CommonItems[itemIndex] as StyleComboBoxItem;
                if (item == null)
                {
                    continue;
                }

                itemToRemove.Add(item);
            }

            mComboBox.BeginUpdate();
            foreach (StyleComboBoxItem item in itemToRemove)
            {
                mComboBox.CommonItems.Remove(item);
            }
            mComboBox.EndUpdate();
        }

        /// <summary>
        /// When the varies item is last, each new item is inserted at its index, which keeps varies
        /// last; otherwise new items are appended. Example: [ByLayer, A, Varies] plus B and C gives
        /// [ByLayer, A, B, Varies] and then [ByLayer, A, C, B, Varies], so inserted items end up in
        /// reverse order.
        /// </summary>
        private void AddStyleComboBoxItems(IEnumerable<IAppearanceStyle> styles)
        {
            List<StyleComboBoxItem> itemToAdd = new List<StyleComboBoxItem>();
            foreach (IAppearanceStyle style in styles)
            {
                if (style.IsByInsertLayerStyle)
                {
                    continue;
                }

                StyleComboBoxItem item = new StyleComboBoxItem(mComboBox, style);
                itemToAdd.Add(item);
            }
            mComboBox.BeginUpdate();
            // find varies item index, make sure it is always at the last index
            int insertIndex = mComboBox.CommonItems.Count - 1;
            if (insertIndex >= 0 && mComboBox.CommonItems[insertIndex] == mVariesItem)
            {
                foreach (StyleComboBoxItem newAddedItem in itemToAdd)
                {
                    mComboBox.CommonItems.Insert(insertIndex, newAddedItem);
                }
            }
            else
            {
                mComboBox.CommonItems.AddRange(itemToAdd.ToArray());
            }
            mComboBox.EndUpdate();
        }

        /// <summary>
        /// Goes through the deferred event rather than updating immediately.
        /// </summary>
        private void ActiveUIContextActiveLayerChanged(object sender, EventArgs e)
        {
            // Update syle drop down list
            mUpdateSelectedItemEvent.Invoke(sender, EventArgs.Empty);
        }

        #region combbox item event handlers
        /// <summary>
        /// Renames in another document are ignored. When some combo item holds the renamed style,
        /// the combo is repainted once so the closed box shows the name, which that item's own
        /// rename handler updates.
        /// </summary>
        private void AProcNode_ProcNodeRenameEvent(object sender, EventArgs e)
        {
            IAppearanceStyle style = sender as IAppearanceStyle;

            // not visible, no need to refresh view.
            if (style == null || style.Document != Core.ActiveUIContext.Document)
            {
                return;
            }

            // refresh view
            StyleComboBoxItem item;
            foreach (ICommonComboBoxItem citem in mComboBox.Items)
            {
                item = citem as StyleComboBoxItem;
                if (item == null)
                {
                    continue;
                }

                if (item.Style == style)
                {
                    mComboBox.Invalidate();
                    break;
                }
            }
        }
        #endregion

        #region Context change
        // when context change, need to registerevents and remove old events
        private void UIContextManagerUIContextChangedEvent(object source, UIContextChangedEventArgs e)
        {
            // DocumentActivated reloads the styles. ContextActivated and ContainerOpened move the
            // layer and selection handlers to the new context, swap the by-layer item for the
            // editor type, and reload. In every case the layer watch is relinked to the new
            // context's document, or to none.
            switch (e.Reason)
            {
                case UIContextChangedReason.DocumentActivated:
                    if (e.NewUIContext != null
                        && e.NewUIContext.Document != null)
                    {
                        InitData();
                    }
                    break;

                case UIContextChangedReason.ContextActivated:
                case UIContextChangedReason.ContainerOpened:
                    // Detaches only from the context that actually holds the subscriptions.
                    if (e.PreviousUIContext == mEventRegisteredContext)
                    {
                        e.PreviousUIContext.ActiveLayerChanged -= ActiveUIContextActiveLayerChanged;
                        e.PreviousUIContext.SelectionSet.SelectionChangedEvent -= SelectionSetSelectionChangedEvent;
                        mEventRegisteredContext = null;
                    }

                    // Requiring mEventRegisteredContext to be null keeps the handlers on at most
                    // one context at a time.
                    if (e.NewUIContext != null
                                && e.NewUIContext.Document != null
                                && mEventRegisteredContext == null)
                    {
                        e.NewUIContext.ActiveLayerChanged += ActiveUIContextActiveLayerChanged;
                        e.NewUIContext.SelectionSet.SelectionChangedEvent += SelectionSetSelectionChangedEvent;
                        mEventRegisteredContext = e.NewUIContext;

                        // Must run before InitData, because FillStyles adds whichever mByLayerItem
                        // is current at that moment.
                        SwitchByLayerItem(Core.ActiveUIContext.EditorType);
                        InitData();
                    }
                    break;
            }

            Document doc = e.NewUIContext != null ? e.NewUIContext.Document : null;
            mLayerWatch.LinkDocument(doc);
        }
        #endregion

        #region update selectionset
        /// <summary>
        /// Only Changed and SelectionCleared trigger a refresh. A change also rebuilds the style
        /// notifier over the new selection; a clear leaves the notifier as it is.
        /// </summary>
        private void SelectionSetSelectionChangedEvent(AEntityNode entity, SceneSelectionChangedEventArgs msg)
        {
            if (msg.Message == SceneSelectionChangedMessage.Changed || msg.Message == SceneSelectionChangedMessage.SelectionCleared)
            {
                if (msg.Message == SceneSelectionChangedMessage.Changed)
                {
                    RemoveNotifiers();
                    RegisterNotifiers();
                }
                UpdateSelectedStyle();
            }
        }

        private void RegisterNotifiers()
        {
            // An empty selection registers nothing, leaving the notifier and callback fields
            // unchanged.
            if (Core.ActiveUIContext.SelectionSet.Count == 0)
                return;

            mEntityStyleChangeNotifierCallback = new DependencyCallback(StyleChangeNotifyProc);
            mEntiesStyleChangeNotifier = DependencyNotifier.MakeNotifier(mEntityStyleChangeNotifierCallback,
                Core.ActiveUIContext.SelectionSet);
        }

        private void RemoveNotifiers()
        {
            if (mEntiesStyleChangeNotifier == null)
                return;
            mEntiesStyleChangeNotifier.Dispose();
            mEntiesStyleChangeNotifier = null;
            mEntityStyleChangeNotifierCallback = null;
        }

        /// <summary>
        /// A hack here. Style is not a simply property, it can only be assigned by SetStyle().
        /// This notifier may caused performance issue.
        /// </summary>
        private NotificationResult StyleChangeNotifyProc(ref NotificationPackage np)
        {
            // Acts only on notifications that arrive during undo or redo. A field change there
            // schedules UpdateSelectedStyle as a post-notify callback, so the refresh runs after
            // the notification pass. Continue is returned in every case, so propagation is never
            // stopped.
            if (!Core.UndoManager.IsInUndoOrRedo)
                return NotificationResult.Continue;

            ENNotifyPackage data = np as ENNotifyPackage;
            if (data != null && data.Message == Notification.kOnFieldChanged)
            {
                ADependencyNode.RegisterPostNotifyCallback(StyleChangePostNotifyCallback);
            }
            return NotificationResult.Continue;
        }

        private void StyleChangePostNotifyCallback(object sender, EventArgs e)
        {
            UpdateSelectedStyle();
        }

        /// <summary>
        /// Returns the common style of the plain entities, skipping text, block references and
        /// images. It returns null when two styles differ (the Varies case) and also when there are
        /// no plain entities. Styles are compared by reference; example: A, A, B returns null at
        /// the third entity.
        /// </summary>
        private IAppearanceStyle GetSelectionStyle()
        {
            IAppearanceStyle firstStyle = null;
            foreach (AEntityNode entity in Core.ActiveUIContext.SelectionSet)
            {
                if (entity is TextEntity || entity is BlockRef || entity.IsImage)
                    continue;

                if (entity.Style != firstStyle && firstStyle != null)
                {
                    //Varies
                    return null;
                }
                firstStyle = entity.Style;
            }
            return firstStyle;
        }
        #endregion

        #region update UI
        /// <summary>
        /// Gets or sets a value indicating whether freezePainting.
        /// </summary>
        /// <value><c>true</c> if freezePainting; otherwise, <c>false</c>.</value>
        private bool FreezePainting
        {
            // Freeze counter. The first true sends WM_SETREDRAW 0, and each later true only
            // increments. Each false decrements, and the last one re-enables redraw and
            // invalidates the children too. true is ignored without a handle or while invisible,
            // and false at zero is ignored. Example: true, true, false, false turns redraw off at
            // the first call and back on at the fourth.
            get { return mPaintFrozen > 0; }

            set
            {
                if (value && IsHandleCreated && Visible)
                {
                    if (mPaintFrozen++ == 0)
                        Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 0, 0);
                }
                else if (!value)
                {
                    if (mPaintFrozen == 0)
                        return;

                    if (--mPaintFrozen == 0)
                    {
                        Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 1, 0);
                        Invalidate(true);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the selected entities contain blocks, text, images or plain entities
        /// </summary>
        /// <param name="areAllByLayer">Set when the plain entities all follow their layer's style</param>
        /// <returns>The combination of the contained entity kinds</returns>
        private SelectionTypes CheckEntitiesType(out bool areAllByLayer)
        {
            areAllByLayer = false;
            SelectionTypes type = SelectionTypes.NoEntity;
            if (Core.ActiveUIContext.SelectionSet.Count > 0)
            {
                foreach (AEntityNode entity in Core.ActiveUIContext.SelectionSet)
                {
                    // Type checks run in order, so an entity that is both a block reference and an
                    // image counts as a block.
                    if (entity is BlockRef)
                    {
                        type |= SelectionTypes.ContainsBlock;
                    }
                    else if (entity is TextEntity)
                    {
                        type |= SelectionTypes.ContainsText;
                    }
                    else if (entity.IsImage)
                    {
                        type |= SelectionTypes.ContainsImageEntity;
                    }
                    else
                    {
                        // The first plain entity decides areAllByLayer, and later ones can only
                        // clear it. It ends true only when no plain entity has an internal style.
                        // Example: null, null, S gives false; S, null also gives false.
                        if ((type & SelectionTypes.ContainsNormalEntity) == 0)
                        {
                            //first visit
                            type |= SelectionTypes.ContainsNormalEntity;
                            if (entity.InternalStyle == null)
                            {
                                areAllByLayer = true;
                            }
                        }
                        else
                        {
                            if (entity.InternalStyle != null)
                                areAllByLayer = false;
                        }
                    }
                }
            }
            return type;
        }
        #endregion

        #region combo box event
        /// <summary>
        /// Applies the user's choice. Nothing happens when the selection is empty or the varies
        /// item is chosen. By-layer asks a style action whether to continue, by-insert-layer
        /// creates that style for the open block, and a style item uses its own style. If the
        /// action declines, the combo is reset to the selection's real style.
        /// </summary>
        private void ComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            bool isByLayer = (mComboBox.SelectedCommonItem == mByLayerItem);
            bool isByInsertLayer = (mComboBox.SelectedCommonItem == mByInsertLayerItem);
            bool isStyle = (isByLayer || isByInsertLayer ||
                mComboBox.SelectedCommonItem is StyleComboBoxItem);
            if (Core.ActiveUIContext.SelectionSet.Count == 0 || !isStyle)
            {
                return;
            }

            IAppearanceStyle style = null;
            bool committ = true;

            if (isByLayer)
            {
                committ = (bool)Core.ActionManager["Action.Styles.QueryContinueToApplyStyleByLayer"].
                    Invoke(null, new object[] { "ChangeStyleOnToolBar" });
            }
            else
            {
                if (isByInsertLayer)
                {
                    style = StyleManager.CreateByInsertLayerStyle((BlockDefinition)Core.ActiveUIContext.ActiveContainer
                        , Core.ActiveUIContext.Document);
                }
                else
                {
                    style = ((StyleComboBoxItem)mComboBox.SelectedCommonItem).Style;
                }

                committ = (bool)Core.ActionManager["Action.Styles.QueryContinueToApplyStyle"].
                    Invoke(null, new object[] { style, "ChangeStyleOnToolBar" });
            }
            //if the style is invalid, recover the change
            if (!committ)
            {
                UpdateSelectedStyle();
                return;
            }

            // Both branches run inside one undo step named "Style Change". By-layer sets each
            // entity's style to its own layer's style, so entities on different layers get
            // different styles; other choices assign one style to the whole selection.
            Core.UndoManager.Begin();
            if (isByLayer)
            {
                foreach (AEntityNode entity in Core.ActiveUIContext.SelectionSet)
                {
                    entity.SetStyle(entity.Layer.Style);
                }
                Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
            }
            else
            {
                Core.ActiveUIContext.SelectionSet.AssignStyle(style);
            }
            Core.UndoManager.Accept("Style Change");
        }
        #endregion

        /// <summary>
        /// Target of the deferred event.
        /// </summary>
        private void UpdateSelectedItem(object sender, EventArgs e)
        {
            UpdateSelectedStyle();
        }

        /// <summary>
        /// Handles the LayerStyleChanged event of the LayerWatch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="StyleDropDownPanel.LayerStyleWatch.LayerStyleChangedEventArgs"/> instance containing the event data.</param>
        void LayerWatchLayerStyleChanged(object sender, LayerStyleWatch.LayerStyleChangedEventArgs e)
        {
            // Refreshes only when the change matters. A change on the active layer matters when
            // nothing is selected, because the panel then shows that layer's style. Otherwise a
            // refresh happens only when some selected Entity sits on the changed layer.
            Layer activeLayer = null;
            if(Core.ActiveUIContext != null)
                activeLayer = Core.ActiveUIContext.ActiveLayer;
            if (activeLayer == e.Layer)
            {
                if (Core.ActiveUIContext.SelectionSet.Count == 0)
                {
                    mUpdateSelectedItemEvent.Invoke(this, EventArgs.Empty);
                    return;
                }
            }

            bool containsEntityOnLayerStyleChange = false;
            foreach (AEntityNode entity in Core.ActiveUIContext.SelectionSet)
            {
                if (entity is Entity && entity.Layer == e.Layer)
                {
                    containsEntityOnLayerStyleChange = true;
                    break;
                }
            }

            if (containsEntityOnLayerStyleChange)
            {
                mUpdateSelectedItemEvent.Invoke(this, EventArgs.Empty);

            }
        }

        /// <summary>
        /// A null source leaves the items untouched. Style items are disposed before clearing so
        /// their static handlers detach; the fixed items are reused. The list becomes ByLayer, then
        /// ByInsertLayer in the block editor only, then one item per style except the document's
        /// default style and by-insert-layer styles.
        /// </summary>
        private void FillStyles(IEnumerable styles)
        {
            if (styles == null)
                return;

            // clear style items
            foreach (object item in mComboBox.CommonItems)
            {
                if (item != mByLayerItem
                    && item != mByInsertLayerItem
                    && item != mVariesItem)
                {
                    if (item is IDisposable)
                    {
                        ((IDisposable)item).Dispose();
                    }
                }
            }
            // Clearing also drops the varies item; UpdateSelectedStyle adds it back when needed.
            mComboBox.Items.Clear();

            // Add ByLayer Item
            mComboBox.Items.Add(mByLayerItem);
            // Add ByInsertLayer Item
            if (Core.ActiveUIContext.EditorType == UIContextEditorType.BlockEditor)
            {
                mComboBox.Items.Add(mByInsertLayerItem);
            }

            foreach (IAppearanceStyle style in styles)
            {
                if (style == StyleManager.GetDefaultStyle(Core.ActiveUIContext.Document) || style.IsByInsertLayerStyle)
                {
                    continue;
                }
                StyleComboBoxItem item = new StyleComboBoxItem(mComboBox, style);
                mComboBox.CommonItems.Add(item);
            }
        }

        private void UpdateDisabledPanel(string text, Image image)
        {
            // A new item is created only when mSpecialItem is missing or not a CommonComboBoxItem;
            // otherwise the same object is updated. The Item setter still re-measures the tooltip
            // and repaints.
            if (mSpecialItem == null || !(mSpecialItem is CommonComboBoxItem))
            {
                mSpecialItem = new CommonComboBoxItem();
            }

            mSpecialItem.Text = text;
            mSpecialItem.Image = image;
            mDisablePanel.Item = mSpecialItem;
        }

        private void UpdateDisabledPanel(ICommonComboBoxItem item)
        {
            // Shows an existing combo item, for example a StyleComboBoxItem, whose later thumbnail
            // updates reach the panel through the static event.
            mDisablePanel.Item = item;
        }

        private void UpdateSelectedStyle()
        {
            // With nothing selected, the panel shows the combo item holding the active layer's
            // style. If that style has no item, the panel keeps its previous item.
            if (Core.ActiveUIContext.SelectionSet.Count == 0)
            {
                if(Core.ActiveUIContext != null && Core.ActiveUIContext.ActiveLayer != null)
                {
                    IAppearanceStyle layerStyle = Core.ActiveUIContext.ActiveLayer.Style;
                    int itemIndex = GetItemIndexByStyle(layerStyle);
                    if (itemIndex != -1)
                    {
                        UpdateDisabledPanel(mComboBox.CommonItems[itemIndex]);
                    }
                }
                
                ChangeComboBoxVisible(false);
                return;
            }

            bool areAllByLayer = false;
            SelectionTypes type = CheckEntitiesType(out areAllByLayer);

            // Each test compares the whole value, so it matches only a selection made entirely of
            // that one kind.
            if (type == SelectionTypes.ContainsBlock)
            {
                UpdateDisabledPanel(StringTable.BlockStylesText, msBlockIcon.Bitmap);
            }
            if (type == SelectionTypes.ContainsText)
            {
                UpdateDisabledPanel(StringTable.TextText, msTextIcon.Bitmap);
            }
            if (type == SelectionTypes.ContainsImageEntity)
            {
                UpdateDisabledPanel(StringTable.ImageText, msImageIcon.Bitmap);
            }
            switch (type)
            {
                case SelectionTypes.ContainsBlock:
                case SelectionTypes.ContainsText:
                case SelectionTypes.ContainsImageEntity:
                    ChangeComboBoxVisible(false);
                    break;
            }

            // Two or more non-plain kinds without a plain entity show a Varies caption with no
            // image.
            switch (type)
            {
                case SelectionTypes.OnlyContainsBlockAndText:
                case SelectionTypes.OnlyContainsBlockAndImage:
                case SelectionTypes.OnlyContainsTextAndImage:
                case SelectionTypes.OnlyContainsTextAndImageAndBlock:
                    UpdateDisabledPanel(StringTable.VariesText, null);
                    ChangeComboBoxVisible(false);
                    break;
            }

            // Any plain entity brings the combo back; for example, a block plus a line shows the
            // combo. It selects ByLayer when no plain entity has an internal style, otherwise the
            // common style or Varies.
            if ((type & SelectionTypes.ContainsNormalEntity) != 0)
            {
                ChangeComboBoxVisible(true);
                if (areAllByLayer)
                {
                    UpdateSelectedStyle(mByLayerItem);
                }
                else
                {
                    IAppearanceStyle style = GetSelectionStyle();
                    UpdateSelectedStyle(style);
                }
            }
        }

        private void UpdateSelectedStyle(ICommonComboBoxItem item)
        {
            // The varies item is removed whenever another item is selected, so it stays in the
            // list only while it is the selection.
            if(item != mVariesItem)
                mComboBox.Items.Remove(mVariesItem);
            mComboBox.SelectedCommonItem = item;
        }

        private void UpdateSelectedStyle(IAppearanceStyle value)
        {
            // A null style means the plain entities differ: the varies item is appended at the end
            // if absent and then selected. For a known style, varies is removed and that item
            // selected; a style with no item leaves the selection unchanged.
            if (value == null)
            {
                //Varies
                if (!mComboBox.Items.Contains(mVariesItem))
                    mComboBox.Items.Add(mVariesItem);
                mComboBox.SelectedCommonItem = mVariesItem;
            }
            else
            {
                mComboBox.Items.Remove(mVariesItem);
                int itemIndex = GetItemIndexByStyle(value);
                if (itemIndex != -1)
                {
                    mComboBox.SelectedIndex = itemIndex;
                }
            }
        }

        /// <summary>
        /// Linear search. A by-insert-layer style maps to the fixed mByInsertLayerItem, and any
        /// other style maps to the StyleComboBoxItem holding that exact reference. A null style or
        /// no match returns -1.
        /// </summary>
        private int GetItemIndexByStyle(IAppearanceStyle style)
        {
            int itemIndex = -1;
            if (mComboBox != null)
            {
                for (int i = 0; i < mComboBox.CommonItems.Count; i++ )
                {
                    if (style != null)
                    {
                        if (style.IsByInsertLayerStyle && mComboBox.Items[i] == mByInsertLayerItem)
                        {
                            itemIndex = i;
                            break;
                        }
                        else
                        {
                            StyleComboBoxItem item = mComboBox.Items[i] as StyleComboBoxItem;
                            if (item != null && item.Style == style)
                            {
                                itemIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
            
            return itemIndex;
        }

        /// <summary>
        /// Builds a new by-layer item captioned for the editor type; other editor types keep the
        /// current item. The old item stays in the list until FillStyles next clears it, which the
        /// context handler's InitData call does whenever it finds a style source.
        /// </summary>
        private void SwitchByLayerItem(UIContextEditorType editorType)
        {
            switch (editorType)
            {
                case UIContextEditorType.BlockEditor:
                    {
                        mByLayerItem = new CommonComboBoxItem(StringTable.ByBlockLayerText);
                        mByLayerItem.Image = msByLayerIcon.Bitmap;
                        mByLayerItem.Tag = StringTable.ByBlockLayerText;
                        break;
                    }
                case UIContextEditorType.ModelSpace:
                    {
                        mByLayerItem = new CommonComboBoxItem(StringTable.ByLayerText);
                        mByLayerItem.Image = msByLayerIcon.Bitmap;
                        mByLayerItem.Tag = StringTable.ByLayerText;
                        break;
                    }
                default:
                    break;
            }
        }
    }
}

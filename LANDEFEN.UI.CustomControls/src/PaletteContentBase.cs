/*
 * Base panel for palette content that stores the content's size limits, rolled-up state and
 * title-bar compaction, copies the compaction flags into a shared PaletteStateInfo, and reports
 * each effective change through one PalettePropertyChanged event whose argument names the
 * property. The size-limit and Text setters compare with the current value first, so assigning the
 * same value raises nothing. Rolling up calls StartCompactStateChange first, so subclasses can
 * read InCompactStateChanging while the handlers run, and SetRollupNoAnim also calls
 * EndCompactStateChange afterwards. Close, right-click menu and size-changing notifications are
 * kept in the control's Events list under static keys, and many virtual members return fixed
 * defaults for subclasses to override.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class PaletteContentBase : AutoLayoutPanel
    {
        /// <summary>
        /// Static keys into the inherited Events list. Because they are static, every instance uses
        /// the same key object for a given event, and handler storage exists only once something
        /// subscribes.
        /// </summary>
        private static readonly object msCloseButtonClickedEventObject = new object();
        private static readonly object msPalettePropertyChangeEventObject = new object();
        private static readonly object msShowRightClickMenuEventObject = new object();
        private static readonly object msSizeChangingEventObject = new object();

        /// <summary>
        /// Layout state shared with the host of the palette. Its Compacted and
        /// TitleBarContentCompacted values are kept equal to this panel's own flags, and
        /// InMasterGroup is read from it.
        /// </summary>
        private PaletteStateInfo mStateInfo;
        private Control mTopLevelContainer;

        private int mCompactContentHeight;

        private int mMinimumWidth;
        private int mMinimumHeight;

        private int mMaximumWidth;
        private int mMaximumHeight;

        private bool mRolledUp;

        /// <summary>
        /// True between StartCompactStateChange and EndCompactStateChange. Subclasses read it
        /// through InCompactStateChanging.
        /// </summary>
        private bool mInCompactStateChanging;

        private bool mTitleBarContentCompacted;
        /// <summary>
        /// Added to the screen's width and height in DefaultMaximumWidth and DefaultMaximumHeight.
        /// </summary>
        private const int kExtendSize = 12;

        public PaletteContentBase(AutoLayoutPanelStyle style)
            : base(style)
        {
            // The state info captures Location and size as they are at construction, before any
            // host has laid the panel out.
            mStateInfo = new PaletteStateInfo(this.Location, this.Width, this.Height);
            
            mCompactContentHeight = 0;
            // The maximums start at the bounds of the screen found by Screen.FromControl plus
            // kExtendSize. For example, a 1920 by 1080 screen gives 1932 by 1092. The minimums
            // start at zero.
            mMaximumWidth = this.DefaultMaximumWidth;
            mMaximumHeight = this.DefaultMaximumHeight;

            mMinimumWidth = 0;
            mMinimumHeight = 0;
        }


        public PaletteStateInfo StateInfo
        {
            get
            {
                return mStateInfo;
            }
            set
            {
                mStateInfo = value;
            }
        }

        public Control TopLevelContainer
        {
            get
            {
                return mTopLevelContainer;
            }
            set
            {
                mTopLevelContainer = value;
            }
        }


        public int MinimumWidth
        {
            get
            {
                return mMinimumWidth;
            }
            set
            {
                // Only an actual change raises the MinimumWidth notification. The value is stored
                // as given, with no comparison to MaximumWidth.
                if (value != mMinimumWidth)
                {
                    mMinimumWidth = value;
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.MinimumWidth));
                }
            }
        }

        public int MinimumHeight
        {
            get
            {
                return mMinimumHeight;
            }
            set
            {
                if (mMinimumHeight != value)
                {
                    mMinimumHeight = value;
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.MinimumHeight));
                }
            }
        }

        public int MaximumWidth
        {
            get
            {
                return mMaximumWidth;
            }
            set
            {
                if (mMaximumWidth != value)
                {
                    mMaximumWidth = value;
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.MaximumWidth));
                }
            }
        }

        public int MaximumHeight
        {
            get
            {
                return mMaximumHeight;
            }
            set
            {
                if (mMaximumHeight != value)
                {
                    mMaximumHeight = value;
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.MaximumHeight));
                }
            }
        }
        public int CompactContentHeight
        {
            get
            {
                return mCompactContentHeight;
            }
            set
            {
                if (mCompactContentHeight != value)
                {
                    mCompactContentHeight = value;
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.CompactContentHeight));
                }
            }
        }

        public virtual bool RolledUp
        {
            get
            {
                return mRolledUp;
            }
            set
            {
                // The whole setter does nothing when CanCompacted is false, so a subclass that
                // overrides it to return false can never be rolled up this way. The compact-state
                // flag is set before the fields change, so handlers of the RolledUp notification
                // see InCompactStateChanging as true. This setter leaves the flag set until a
                // later EndCompactStateChange call.
                if (this.CanCompacted && mRolledUp != value)
                {
                    this.StartCompactStateChange();

                    mRolledUp = value;
                    mStateInfo.Compacted = value;
                    
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.RolledUp));
                }
            }
        }


        // Sets the rolled up state without triggering the rollup animation,
        // e.g. before the content is constructed during deserialization.
        public virtual void SetRollupNoAnim(bool val)
        {
            // Unlike RolledUp, this skips the CanCompacted check and raises RolledUpNoAnim instead
            // of RolledUp, so listeners can tell the two apart. The compact-state change is opened
            // before the notification and closed after it.
            if (val == mRolledUp)
                return;

            this.StartCompactStateChange();

            mRolledUp = val;
            mStateInfo.Compacted = val;

            OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.RolledUpNoAnim));

            this.EndCompactStateChange();
        }

        public virtual bool CanCompacted
        {
            get
            {
                return true;
            }
        }
        public virtual bool HasInfoButton
        {
            get
            {
                return true;
            }
        }
        public virtual bool HasCloseButton
        {
            get
            {
                // Content that belongs to a master group reports no close button of its own.
                return !this.InMasterGroup;
            }
        }
        public virtual bool CanTitleBarContentCompacted
        {
            get
            {
                return true;
            }
        }

        public virtual IPaletteTitleBarContent TitleBarContent
        {
            get
            {
                return null;
            }
        }

        public virtual bool TitleBarContentCompacted
        {
            get
            {
                return mTitleBarContentCompacted;
            }
            set
            {
                // Stores the flag with no change check and raises no PalettePropertyChanged
                // notification. The base TitleBarContent is null, so the value is forwarded to
                // title-bar content only in subclasses that supply one.
                mTitleBarContentCompacted = value;
                mStateInfo.TitleBarContentCompacted = value;

                if (this.TitleBarContent != null)
                {
                    this.TitleBarContent.Compacted = value;
                }
            }
        }

        public virtual string TitleBarCompactButtonToolTip
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual bool ShowIcon
        {
            get
            {
                return false;
            }
        }

        public virtual V12Icon Icon
        {
            get
            {
                return null;
            }
        }

        public virtual string CompactStateShortcutString
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Browsable(true) keeps Text visible in the designer's property grid. The setter raises a
        /// Text notification only when the string actually differs.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    OnPalettePropertyChanged(new PalettePropertyChangeEventArgs(PalettePropertyChangeType.Text));
                }
            }
        }
 
        public bool InMasterGroup
        {
            get
            {
                return mStateInfo.InMasterGroup;
            }
        }
        public virtual string HelpTopicID
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual bool ChangeHeightOnlyInResizing
        {
            get
            {
                return false;
            }
        }


        public virtual void SetMonitorSide(GraphicsHelper.MonitorSide monitorSide)
        {
        }

        public event EventHandler<PalettePropertyChangeEventArgs> PalettePropertyChanged
        {
            add
            {
                this.Events.AddHandler(msPalettePropertyChangeEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msPalettePropertyChangeEventObject, value);
            }
        }

        protected virtual void OnPalettePropertyChanged(PalettePropertyChangeEventArgs e)
        {
            // Reads the combined delegate for this key from the Events list at raise time. With no
            // subscribers it is null and nothing is called.
            EventHandler<PalettePropertyChangeEventArgs> handler =
                (EventHandler<PalettePropertyChangeEventArgs>)this.Events[msPalettePropertyChangeEventObject];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler PaletteCloseButtonClicked
        {
            add
            {
                this.Events.AddHandler(msCloseButtonClickedEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msCloseButtonClickedEventObject, value);
            }
        }

        protected virtual void OnPaletteCloseButtonClicked(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[msCloseButtonClickedEventObject];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<ShowContextMenuEventArgs> ShowRightClickMenu
        {
            add
            {
                this.Events.AddHandler(msShowRightClickMenuEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msShowRightClickMenuEventObject, value);
            }
        }

        protected virtual void OnShowRightClickMenu(ShowContextMenuEventArgs e)
        {
            EventHandler<ShowContextMenuEventArgs> handler =
                (EventHandler<ShowContextMenuEventArgs>)this.Events[msShowRightClickMenuEventObject];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<SizeChangingEventArgs> SizeChanging
        {
            add
            {
                this.Events.AddHandler(msSizeChangingEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msSizeChangingEventObject, value);
            }
        }

        protected virtual void OnSizeChanging(SizeChangingEventArgs e)
        {
            EventHandler<SizeChangingEventArgs> handler =
                (EventHandler<SizeChangingEventArgs>)this.Events[msSizeChangingEventObject];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void InvokePaletteClosed()
        {
            // Raises PaletteCloseButtonClicked as if the close button had been pressed. It does
            // not remove or hide the panel itself.
            OnPaletteCloseButtonClicked(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the control's HelpRequested event with the current screen cursor position as the
        /// mouse position.
        /// </summary>
        public void InvodeHelpRequested()
        {
            // simulate left mouse click help
            OnHelpRequested(new HelpEventArgs(Cursor.Position));   
        }


        public void ShowContextMenu(Control control, Point p)
        {
            // Only raises ShowRightClickMenu with the target control and point. Showing a menu is
            // left to the subscribers.
            OnShowRightClickMenu(new ShowContextMenuEventArgs(control, p));
        }

        public virtual void StartCompactStateChange()
        {
            mInCompactStateChanging = true;
        }

        public virtual void EndCompactStateChange()
        {
            mInCompactStateChanging = false;
        }

        public virtual bool UseDefaultRightClickMenu
        {
            get
            {
                return true;
            }
        }

        public virtual ContextMenu RightClickMenu
        {
            get
            {
                return null;
            }
        }

        protected int DefaultMaximumWidth
        {
            get
            {
                // Evaluated on each read, so the result follows whichever screen currently holds
                // most of this control.
                Screen screen = Screen.FromControl(this);
                return screen.Bounds.Width + kExtendSize;
            }
        }

        protected int DefaultMaximumHeight
        {
            get
            {
                Screen screen = Screen.FromControl(this);
                return screen.Bounds.Height + kExtendSize;
            }
        }

        /// <summary>
        /// Read-only view for subclasses of the flag set by StartCompactStateChange and cleared by
        /// EndCompactStateChange.
        /// </summary>
        protected bool InCompactStateChanging
        {
            get
            {
                return mInCompactStateChanging;
            }
        }
    }
}

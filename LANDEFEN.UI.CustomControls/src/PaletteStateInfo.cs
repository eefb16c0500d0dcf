/*
 * Holds the saved layout state of one palette: open and compact flags, docking state, group and
 * proportion values, position, content sizes, stacking order and opacity. Every constructor
 * overload leads into the fifteen-argument one, which fills omitted values with defaults and
 * clamps its inputs. The setters for proportions, sizes and opacity apply the same clamps as the
 * constructor, so those fields stay in range however they are written. InMasterGroup, ContentType
 * and SupportBlockEditor have no setters and keep their constructed values.
 */
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class PaletteStateInfo
    {
        /// <summary>
        /// Lower bound for the Opacity setter, so a palette can't be made fully transparent;
        /// setting 0.1 stores 0.4.
        /// </summary>
        private const double kMinimumOpacity = 0.4;

        private bool mOpened;
        private bool mCompacted;

        private DockState mDockState;
        private int mGroupID;
        private float mGroupProportion;
        private int mID;
        private float mProportion;
        private bool mInMasterGroup;

        private int mContentWidth;
        private int mContentHeight;
        private int mUndockedContentWidth;
        private int mUndockedContentHeight;
 

        private Point mLocation;

        private Point mDefaultLocation;

        /// <summary>
        /// No constructor sets this, so it starts at 0 until ZOrder is assigned.
        /// </summary>
        private int mZOrder;

        private double mOpacity;

        /// <summary>
        /// Like TitleBarContentCompacted below, no constructor sets this, so it starts false.
        /// </summary>
        private bool mUndockedCompactState;

        private ContentType mContentType;
        private bool mSupportBlockEditor;

        private bool mTitleBarContentCompacted;

        /// <summary>
        /// Copies the source through the full constructor. ZOrder, Opacity, UndockedCompactState
        /// and TitleBarContentCompacted are therefore not copied and start at their defaults, and
        /// DefaultLocation becomes the source's current Location, not its DefaultLocation.
        /// </summary>
        public PaletteStateInfo(PaletteStateInfo stateInfo)
            : this(stateInfo.Opened, stateInfo.Compacted, stateInfo.InMasterGroup, stateInfo.DockState,
            stateInfo.GroupID, stateInfo.GroupProportion, stateInfo.ID, stateInfo.Proportion,
            stateInfo.Location, stateInfo.ContentWidth, stateInfo.ContentHeight,
            stateInfo.UndockedContentWidth, stateInfo.UndockedContentHeight, stateInfo.ContentType, stateInfo.SupportBlockEditor)
        {
        }

        /// <summary>
        /// Defaults to palette content with block-editor support enabled.
        /// </summary>
        public PaletteStateInfo(Point location, int contentWidth, int contentHeight)
            : this(location, contentWidth, contentHeight, ContentType.Palette, true)
        {
        }

        public PaletteStateInfo(Point location, int contentWidth, int contentHeight, ContentType contentType)
            : this(location, contentWidth, contentHeight, contentType, true)
        {
        }

        /// <summary>
        /// Fills in a closed, uncompacted, undocked state outside the master group, with group and
        /// ID 0, both proportions 1.0, and undocked sizes equal to the given content sizes.
        /// </summary>
        public PaletteStateInfo(Point location, int contentWidth, int contentHeight, ContentType contentType, bool supportBlockEditor)
            : this(false, false, false, DockState.Undocked, 0, 1.0f, 0, 1.0f,
            location, contentWidth, contentHeight, 
            contentWidth, contentHeight, contentType, supportBlockEditor)
        {
        }

        /// <summary>
        /// Takes the full state except content type and block-editor support, which default to
        /// palette and true.
        /// </summary>
        public PaletteStateInfo(bool opened, bool compacted, bool inMasterGroup, DockState dockState,
            int groupID, float groupProportion, int id, float proportion, Point location, 
            int contentWidth, int contentHeight, int undockedContentWidth, int undockedContentHeight)
            : this(opened, compacted, inMasterGroup, dockState,
            groupID, groupProportion, id, proportion, location,
            contentWidth, contentHeight, undockedContentWidth, undockedContentHeight, ContentType.Palette, true)
        {
        }

        public PaletteStateInfo(bool opened, bool compacted, bool inMasterGroup, DockState dockState,
            int groupID, float groupProportion, int id, float proportion, Point location, 
            int contentWidth, int contentHeight, int undockedContentWidth, int undockedContentHeight,
            ContentType contentType, bool supportBlockEditor)
        {
            mOpened = opened;
            mCompacted = compacted;
            mInMasterGroup = inMasterGroup;
            mDockState = dockState;
            mGroupID = groupID;
            // Clamps to the range 0 to 1: 1.5 becomes 1.0 and -0.2 becomes 0.0. Proportion below
            // is clamped the same way.
            mGroupProportion = System.Math.Max(0.0f, System.Math.Min(groupProportion, 1.0f));
            mID = id;
            mProportion = System.Math.Max(0.0f, System.Math.Min(proportion, 1.0f));
            mLocation = location;
            // DefaultLocation starts equal to Location, and later changes to Location leave it as
            // it was.
            mDefaultLocation = location;
            // Negative sizes become 0; a width of -5 is stored as 0. The three sizes that follow
            // are clamped the same way.
            mContentWidth = System.Math.Max(0, contentWidth);
            mContentHeight = System.Math.Max(0, contentHeight);
            mUndockedContentWidth = System.Math.Max(0, undockedContentWidth);
            mUndockedContentHeight = System.Math.Max(0, undockedContentHeight);
            // Set directly to full opacity; only later writes through the setter are clamped.
            mOpacity = 1.0;
            mContentType = contentType;
            mSupportBlockEditor = supportBlockEditor;
        }

        public bool Opened
        {
            get { return mOpened; }
            set { mOpened = value; }
        }

        public bool Compacted
        {
            get { return mCompacted; }
            set { mCompacted = value; }
        }

        /// <summary>
        /// Read-only after construction, as are ContentType and SupportBlockEditor.
        /// </summary>
        public bool InMasterGroup
        {
            get { return mInMasterGroup; }
        }

        public ContentType ContentType
        {
            get { return mContentType; }
        }

        public bool SupportBlockEditor
        {
            get { return mSupportBlockEditor; }
        }

        public DockState DockState
        {
            get { return mDockState; }
            set { mDockState = value; }
        }

        public int GroupID
        {
            get { return mGroupID; }
            set { mGroupID = value; }
        }

        public float GroupProportion
        {
            get { return mGroupProportion; }
            // Uses the same clamp as the constructor, so writing 2.0 stores 1.0.
            set { mGroupProportion = System.Math.Max(0.0f, System.Math.Min(value, 1.0f)); }
        }

        public int ID
        {
            get { return mID; }
            set { mID = value; }
        }

        public float Proportion
        {
            get { return mProportion; }
            set { mProportion = System.Math.Max(0.0f, System.Math.Min(value, 1.0f)); }
        }

        public int ContentWidth
        {
            get { return mContentWidth; }
            set { mContentWidth = System.Math.Max(value, 0); }
        }

        public int ContentHeight
        {
            get { return mContentHeight; }
            set { mContentHeight = System.Math.Max(value, 0); }
        }

        public int UndockedContentWidth
        {
            get { return mUndockedContentWidth; }
            set { mUndockedContentWidth = System.Math.Max(value, 0); }
        }

        public int UndockedContentHeight
        {
            get { return mUndockedContentHeight; }
            set { mUndockedContentHeight = System.Math.Max(value, 0); }
        }

        public Point Location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }

        public Point DefaultLocation
        {
            get { return mDefaultLocation; }
            set { mDefaultLocation = value; }
        }

        public int ZOrder
        {
            get { return mZOrder; }
            set { mZOrder = value; }
        }

        public double Opacity
        {
            get { return mOpacity; }
            // Clamps into the range 0.4 to 1.0: writing 0.0 stores 0.4 and writing 1.3 stores 1.0.
            set { mOpacity = System.Math.Max(kMinimumOpacity, System.Math.Min(value, 1.0)); }
        }

        public bool UndockedCompactState
        {
            get { return mUndockedCompactState; }
            set { mUndockedCompactState = value; }
        }

        public bool TitleBarContentCompacted
        {
            get { return mTitleBarContentCompacted; }
            set { mTitleBarContentCompacted = value; }
        }
    }
}

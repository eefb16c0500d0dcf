/*
 * Concrete view-mode descriptors, each pairing a layout for the whole list with a renderer for
 * each item of a given CommonListView. Each one returns a fixed ID string and a display name taken
 * from StringTable. Each one builds new UI objects on every call to its two factory methods. Only
 * the multi-column descriptor keeps state: a column count, which it pushes into the layout it
 * built last.
 */
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    /// <summary>
    /// Icons with no text, laid out in a horizontal flow.
    /// </summary>
    public class IconOnlyModeDesc : AViewModeDesc
    {
        public override string ID
        {
            get
            {
                return "Icon only FlowLayout";
            }
        }

        public override string UIName
        {
            get
            {
                return StringTable.IconOnlyMode;
            }
        }

        public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
        {
            return new HorizontalFlowUI(parent);
        }

        public override AItemViewUI GetItemViewUI(CommonListView parent)
        {
            return new IconOnlyItemUI(parent);
        }
    }

    /// <summary>
    /// Icons with text below them, in the same horizontal flow layout as the icon-only mode.
    /// </summary>
    public class IconTextModeDesc: AViewModeDesc
    {
        public override string ID
        {
            get
            {
                return "Icon Text Flow";
            }
        }

        public override string UIName
        {
            get
            {
                return StringTable.IconTextMode;
            }
        }

        public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
        {
            return new HorizontalFlowUI(parent);
        }

        public override AItemViewUI GetItemViewUI(CommonListView parent)
        {
            return new TextBelowIconItemUI(parent);
        }
    }

    /// <summary>
    /// Icons with text below them, laid out in a single row.
    /// </summary>
    public class OneRowIconTextModeDesc: AViewModeDesc
    {
        public override string ID
        {
            get
            {
                return "Icon Text ViewMode";
            }
        }
        public override string UIName
        {
            get
            {
                return StringTable.OneRowIconTextMode;
            }
        }

        public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
        {
            return new OneRowUI(parent);
        }

        public override AItemViewUI GetItemViewUI(CommonListView parent)
        {
            return new TextBelowIconItemUI(parent);
        }
    }

    public class OneColumnIconTextModeDesc: AViewModeDesc
    {
        public override string ID
        {
            get
            {
                return "Icon Text ViewMode";
            }
        }

        public override string UIName
        {
            get
            {
                return StringTable.OneColumnIconTextMode;
            }
        }

        public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
        {
            OneColumnUI lv = new OneColumnUI( parent);
            // Turns separators off on the new single-column layout before returning it, so this
            // mode draws no separator lines between items.
            lv.DrawSeparator = false;
            return lv;
        }

        public override AItemViewUI GetItemViewUI(CommonListView parent)
        {
            return new TextBesideIconItemUI(parent);
        }
    }

    /// <summary>
    /// Icons with no text in a single row; it uses the same layout as OneRowIconTextModeDesc but a
    /// different item renderer.
    /// </summary>
    public class IconOnlyOneRowDesc : AViewModeDesc
    {
        public override string ID
        {
            get
            {
                return "IconOnly OneRow";
            }
        }

        public override string UIName
        {
            get
            {
                return StringTable.IconOnlyOneRowMode;
            }
        }

        public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
        {
            return new OneRowUI( parent);
        }

        public override AItemViewUI GetItemViewUI(CommonListView parent)
        {
            return new IconOnlyItemUI( parent);
        }
    }

    /// <summary>
    /// Icons with text beside them in a grid whose column count can change after the layout is
    /// built.
    /// </summary>
    public class MultiColumnIconTextModeDesc : AViewModeDesc
    {
        /// <summary>
        /// The layout built by the latest GetCommListViewUI call; it stays null until that method
        /// runs.
        /// </summary>
        private MultiColumnUI mListViewUI;
        /// <summary>
        /// Starts at 1 and is the count given to every layout this descriptor builds.
        /// </summary>
        private int mColumnCount = 1;
        public int ColumnCount
        {
            get
            {
                return mColumnCount;
            }
            set
            {
                // The value is always stored. It reaches a live layout only if one was built. For
                // example, setting 3 before any layout exists only stores 3; the next
                // GetCommListViewUI then builds a layout with 3 columns. Setting 2 afterwards
                // pushes 2 into that layout.
                mColumnCount = value;
                if (mListViewUI != null)
                {
                    mListViewUI.ColumnCount = value;
                }
            }
        }
        public override string ID
        {
            get
            {
                return "MultiColumn View Mode";
            }
        }

        public override string UIName
        {
            get
            {
                return StringTable.MultiColumnIconTextMode;
            }
        }

        public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
        {
            // Each call replaces the kept reference, so later ColumnCount changes reach only the
            // newest layout, not ones built earlier.
            mListViewUI = new MultiColumnUI(parent);
            mListViewUI.ColumnCount = mColumnCount;
            return mListViewUI;
        }

        public override AItemViewUI GetItemViewUI(CommonListView parent)
        {
            return new TextBesideIconItemUI(parent);
        }
    }
}

/*
 * Hosts a ListTreeView of scene layers with four columns: layer name, performance cost, object
 * count and packed state. On first load outside design mode it builds those columns, taking each
 * width from DefaultsManager when one is stored and saving it back whenever the column is resized.
 * FindLayerListTreeViewItem maps a scene container to its tree item. Figures are matched among the
 * top-level nodes by Tag, while layer groups and layers first climb their Container chain to the
 * enclosing Figure, locate that figure's item, then search its descendants depth first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi.SceneGraph;
using static LANDEFEN.CoreApi.Core;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    /// <summary>
    /// Summary description for LayersListTreeView.
    /// </summary>
    public class LayersListTreeView : System.Windows.Forms.UserControl
    {
        #region Private Constants
        /// <summary>
        /// DefaultsManager category under which the column widths are stored; changing it leaves
        /// earlier stored widths unread.
        /// </summary>
        private const string kCategory = "PerformanceTuningDialogLayersListTreeView";
        #endregion

        #region Private Members
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Each item's Tag holds the scene object it shows, and the Find methods match against it
        /// by reference.
        /// </summary>
        private ListTreeView mListTreeView;
        #endregion

        #region Override Implements
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }		
		#endregion

        #region Codes Created By Windows Form Designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersListTreeView));
            this.mListTreeView = new LANDEFEN.UI.CustomControls.ListTreeView();
            this.SuspendLayout();
            // 
            // mListTreeView
            // 
            this.mListTreeView.BackColor = System.Drawing.Color.White;
            this.mListTreeView.BorderColor = System.Drawing.SystemColors.Control;
            this.mListTreeView.CanSort = false;
            this.mListTreeView.CollapseButtonSize = 10;
            this.mListTreeView.DefaultItemBackColor = System.Drawing.SystemColors.Window;
            this.mListTreeView.DefaultItemForeColor = System.Drawing.Color.Black;
            this.mListTreeView.DefaultItemSelectedBackColor = System.Drawing.Color.FromArgb(((System.Byte)(251)), ((System.Byte)(228)), ((System.Byte)(184)));
            this.mListTreeView.DefaultItemSelectedForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.mListTreeView, "mListTreeView");
            this.mListTreeView.HeaderHeight = 20;
            this.mListTreeView.MinColumnWidth = 15;
            this.mListTreeView.Name = "mListTreeView";
            this.mListTreeView.NoFirstColumnMargin = false;
            this.mListTreeView.ShowBorder = false;
            this.mListTreeView.SortIconColor = System.Drawing.Color.Gray;
            this.mListTreeView.SubItemMargin = 0;
            // 
            // LayersListTreeView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mListTreeView);
            this.Name = "LayersListTreeView";
            this.ResumeLayout(false);

        }
        #endregion

        #region Public Functions And Properties
        public LayersListTreeView()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Columns are created only at run time, so in the designer the control appears without
        /// them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            if (!this.DesignMode)
            {
                InitializeLayersListTreeView();
            }
        }

        /// <summary>
        /// Top-level nodes of the tree; callers fill the tree through this, and FindFigureItem
        /// searches only this level.
        /// </summary>
        public IPaletteTreeIndexer TreeNodes
        {
            get => mListTreeView.Nodes;
        }

        /// <summary>
        /// A null container throws. Any container that is not a Figure, LayerGroup or Layer, or
        /// that has no matching item, yields null.
        /// </summary>
        public LayersListTreeViewItem FindLayerListTreeViewItem(AttributedNodeContainer container)
        {
            ThrowHelper.CheckArgumentNull(container, "container");
            return FindLayerListTreeViewItemImp(TreeNodes, container);
        }
        #endregion

        #region Private Functions And Properties
        private LayersListTreeViewItem FindLayerListTreeViewItemImp(IPaletteTreeIndexer treeNodes, AttributedNodeContainer container)
        {
            Figure figure = container as Figure;
            if (null != figure)
            {
                return FindFigureItem(treeNodes, figure);
            }

            LayerGroup group = container as LayerGroup;
            if (null != group)
            {
                return FindGroupItem(treeNodes, group);
            }

            Layer layer = container as Layer;
            if (null != layer)
            {
                return FindLayerItem(treeNodes, layer);
            }
            return null;
        }

        /// <summary>
        /// Scans only the given level, not descendants, so a figure whose item sits below another
        /// item is not found. A match that is not a LayersListTreeViewItem also gives null through
        /// the as cast.
        /// </summary>
        private LayersListTreeViewItem FindFigureItem(IPaletteTreeIndexer treeNodes, Figure figure)
        {
            for (int i = 0;i < treeNodes.Count; ++i)
            {
                if (treeNodes[i].Tag == figure)
                {
                    return treeNodes[i] as LayersListTreeViewItem;
                }
            }
            return null;
        }

        /// <summary>
        /// The group must have a Figure somewhere above it. Searching only under that figure's item
        /// keeps the lookup inside the right figure.
        /// </summary>
        private LayersListTreeViewItem FindGroupItem(IPaletteTreeIndexer treeNodes, LayerGroup group)
        {
            Figure figure = FindFigure(group);
            if (null == figure)
            {
                return null;
            }

            LayersListTreeViewItem figureItem = FindFigureItem(treeNodes, figure);
            if (null == figureItem)
            {
                return null;
            }

            return FindChildrenItem(figureItem, group);
        }

        private LayersListTreeViewItem FindLayerItem(IPaletteTreeIndexer treeNodes, Layer layer)
        {
            Figure figure = FindFigure(layer);
            if (null == figure)
            {
                return null;
            }

            LayersListTreeViewItem figureItem = FindFigureItem(treeNodes, figure);
            if (null == figureItem)
            {
                return null;
            }

            return FindChildrenItem(figureItem, layer);
        }

        /// <summary>
        /// Depth-first pre-order search: each child's Tag is compared before its own subtree is
        /// searched, then the next sibling is tried. Every child is expected to be a
        /// LayersListTreeViewItem, because item is dereferenced with no null check.
        /// </summary>
        private LayersListTreeViewItem FindChildrenItem(LayersListTreeViewItem parentItem, AttributedNodeContainer container)
        {
            for (int i = 0;i < parentItem.Children.Count; ++i)
            {
                LayersListTreeViewItem item = parentItem.Children[i] as LayersListTreeViewItem;
                if (item.Tag == container)
                {
                    return item;
                }

                item = FindChildrenItem(item, container);
                if (null != item)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts from the parent, so the container itself is never returned even if it is a
        /// Figure. For example, Layer to LayerGroup to Figure returns the Figure after two steps; a
        /// chain that reaches null without a Figure returns null.
        /// </summary>
        private Figure FindFigure(ANodeContainer container)
        {
            if (null == container)
            {
                return null;
            }

            Figure figure = container.Container as Figure;
            if (null != figure)
            {
                return figure;
            }
            return FindFigure(container.Container);
        }

        /// <summary>
        /// The column count check keeps repeated loads from adding the columns twice. These
        /// settings overwrite the designer's values, for example ShowBorder and MinColumnWidth.
        /// </summary>
        private void InitializeLayersListTreeView()
        {
            if (mListTreeView.Columns.Count < 1)
            {
                mListTreeView.CanSort = false;
                mListTreeView.HeaderHeight = 20;
                mListTreeView.ShowBorder = true;

                mListTreeView.MinColumnWidth = 40;

                Column firstColumn = new Column();
                firstColumn.Text = StringTable.GetString("LayerText");
                firstColumn.TextAlign = ContentAlignment.MiddleLeft;

                // -1 means no stored width, so the column falls back to its built-in width, here
                // 120.
                int width = GetColumnWidthFromDefault(firstColumn, 0);
                firstColumn.Width = width == -1 ? 120 : width;
                firstColumn.SizeChanged += new EventHandler(ColumnSizeChangedHandler);

                Column secondColumn = new Column();
                secondColumn.Text = StringTable.GetString("PerformanceCostString");
                secondColumn.TextAlign = ContentAlignment.MiddleLeft;

                width = GetColumnWidthFromDefault(secondColumn, 1);
                secondColumn.Width = width == -1 ? 100 : width;
                secondColumn.SizeChanged +=  new EventHandler(ColumnSizeChangedHandler);

                Column thirdColumn = new Column();
                thirdColumn.Text = StringTable.GetString("ObjectsCountString");
                thirdColumn.TextAlign = ContentAlignment.MiddleLeft;

                width = GetColumnWidthFromDefault(thirdColumn, 2);
                thirdColumn.Width = width==-1 ? 80 : width;
                thirdColumn.SizeChanged +=  new EventHandler(ColumnSizeChangedHandler);

                Column fourthColumn = new Column();
                fourthColumn.TextAlign = ContentAlignment.MiddleLeft;
                fourthColumn.Text = StringTable.GetString("PackedStateString");
                fourthColumn.AutoEllipsis = true;

                width = GetColumnWidthFromDefault(fourthColumn, 3);
                fourthColumn.Width = width==-1 ? 120 : width;
                fourthColumn.SizeChanged +=  new EventHandler(ColumnSizeChangedHandler);

                mListTreeView.Columns.AddRange(new Column[] {firstColumn, secondColumn, thirdColumn, fourthColumn});
            }
        }

        /// <summary>
        /// The index comes from the column's position in Columns, so it rebuilds the same key used
        /// on load and each column keeps its own width.
        /// </summary>
        private void ColumnSizeChangedHandler(object sender, EventArgs e)
        {
            Column column = sender as Column;
            int index = mListTreeView.Columns.IndexOf(column);

            SetColumnWidthToDefault(column, index);
        }

        private int GetColumnWidthFromDefault(Column column, int index)
        {
            // The key joins the localized header text with the position, for example header text
            // "Layer" at index 0 gives "Layer0". Under another language the key differs, so stored
            // widths do not carry over.
            string key = column.Text + index.ToString();
            if (DefaultsManager.HasDefault(kCategory, typeof(Column), key))
            {
                // The stored value is expected to be a boxed int, as written by
                // SetColumnWidthToDefault.
                return (int) DefaultsManager.GetDefault(kCategory, typeof(Column), key);
            }
            return -1;
        }

        private void SetColumnWidthToDefault(Column column, int index)
        {
            string key = column.Text + index.ToString();
            DefaultsManager.SetDefault(kCategory, typeof(Column), key, column.Width);
        }
        #endregion
	} // end class
} // end namespace

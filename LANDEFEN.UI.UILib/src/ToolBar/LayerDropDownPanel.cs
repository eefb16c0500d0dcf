/*
 * Shows the layer of the current selection in a combo box, or the active layer when nothing is
 * selected, together with gray side text for the owning figure's name and scale or for the edited
 * block's name. Nothing is wired until Core starts up. After that, UI context changes move the
 * selection and active-layer subscriptions to the new context, and the drop-down list is rebuilt
 * by walking the scene graph with TreeSceneVisitor. The shown layer is kept in mLayerInTextBox and
 * watched through a dependency notifier, so changes to it, its figure or the figure's view
 * transform refresh the text. Committing a choice either makes that layer active or moves the
 * selection onto it as one undo step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ToolBar
{
    public class LayerDropDownPanel : UserControl
    {
        /// <summary>
        /// These ratios split the usable text width: 40% for the layer name and 30% each for the
        /// view name and the scale. For example, a 200 px text area gives 80, 60 and 60 px.
        /// </summary>
        private const float kLayerNameMaxWidthRatio = 0.4f;
        private const float kViewNameMaxWidthRatio = 0.3f;
        private const float kViewScaleMaxWidthRatio = 0.3f;
        private const int kItemHeight = 16;
        private const int kDropDownHeight = 160;

        #region Static 

        /// <summary>
        /// These icons are static, so every panel instance shares the same bitmaps.
        /// </summary>
        private static V12Icon msLayerIcon = new V12Icon("layer.png", 0, 24, 24);
        private static V12Icon msFigureIcon = new V12Icon(@"view_24.png", 0, 24, 24);
        private static V12Icon msCheckIcon = new V12Icon("check.png", 0, 16, 16);
        private static V12Icon msBlockIcon = new V12Icon(@"FinalIcons\224_block_24.png", 0, 24, 24);

        #endregion

        #region UI Private

        /// <summary>
        /// Holds the layer whose name is shown and watched. It is null when the selected entities
        /// lie on different layers, and it changes only when UpdateText is called with record set
        /// to true.
        /// </summary>
        private Layer mLayerInTextBox = null;
        /// <summary>
        /// Created lazily in UpdateNotifier. Target 0 is the layer, and targets 1 and 2 are its
        /// figure and the figure's view transform when the layer belongs to a figure.
        /// </summary>
        private DependencyNotifier mLayerDependency = null;
        /// <summary>
        /// Set both by TreeSceneVisitor and by ComboBoxSelectedIndexChanged.
        /// </summary>
        protected TreeListBoxItem mLastSelectedItem = null;
        /// <summary>
        /// Records the context whose ActiveLayerChanged and SelectionChangedEvent this panel is
        /// subscribed to, so they can be removed on context exit and in Dispose.
        /// </summary>
        private AUIContext mEventRegisteredContext = null;

        #endregion

        #region UI

        private IContainer components = null;
        private TreeListBoxComboBox mComboBox;
        private PictureBox mIconPictureBox;

        #endregion
        /// <summary>
        /// Holds the two gray side strings: index 0 is the figure or block name and index 1 is the
        /// figure scale.
        /// </summary>
        private StringInfo[] mStringInfos = new StringInfo[2];

        public LayerDropDownPanel()
        {
            InitializeComponent();
            SetStyle(ControlStyles.Selectable, true);

            mIconPictureBox.Image = msLayerIcon.Bitmap;
            mComboBox.DropDown += new EventHandler(ComboBoxDropDown);
            mComboBox.ListBox.ItemHeight = kItemHeight;
            mComboBox.DropDownWidth = mComboBox.Width;
            mComboBox.DropDownHeight = kDropDownHeight;
            mComboBox.SelectedIndexChanged += new EventHandler(ComboBoxSelectedIndexChanged);
            mComboBox.SelectionChangeCommitted += new EventHandler(ComboBoxSelectionChangeCommitted);
            // The usable text width leaves out the combo box margins and its drop button, and it
            // is then divided by the three ratios above.
            int textBoxWidth = mComboBox.Width - mComboBox.Margin.Horizontal - mComboBox.ButtonBound.Width;
            mComboBox.TextWidth = (int)(textBoxWidth * kLayerNameMaxWidthRatio);
            mStringInfos[0].Width = (int)(textBoxWidth * kViewNameMaxWidthRatio);
            mStringInfos[1].Width = (int)(textBoxWidth * kViewScaleMaxWidthRatio);
            mStringInfos[0].Color = Color.Gray;
            mStringInfos[1].Color = Color.Gray;

            // Text and context events are set up only in CoreStartupEvent, which removes itself
            // after its first call.
            Core.StartupEvent += new StartupEventHandler(CoreStartupEvent);
        }

        private void InitEvent()
        {
            // Records the active context even when it is null, in which case the later null check
            // skips subscribing to it.
            mEventRegisteredContext = Core.ActiveUIContext;
            Core.UIContextManager.UIContextChangedEvent += new UIContextChangedHandler(UIContextManagerUIContextChangedEvent);
            if (Core.ActiveUIContext != null)
            {
                Core.ActiveUIContext.ActiveLayerChanged += new EventHandler(ActiveLayerChangedEvent);
                Core.ActiveUIContext.SelectionSet.SelectionChangedEvent += new SelectionChangedHandler(SelectionSetSelectionChangedEvent);
            }
        }

        private void CoreStartupEvent(object source, EventArgs args)
        {
            UpdateText(true);
            InitEvent();
            // A new delegate can remove the handler because delegates compare equal by target and
            // method.
            Core.StartupEvent -= new StartupEventHandler(CoreStartupEvent);
        }

        private void UIContextManagerUIContextChangedEvent(object source, UIContextChangedEventArgs e)
        {
            // SetCurrent only refreshes the list and the text and leaves the subscriptions as they
            // are.
            if (e.Reason == UIContextChangedReason.SetCurrent)
            {
                if (e.NewUIContext != null && e.NewUIContext.Document != null)
                {
                    DoUpdate();
                    UpdateText(true);
                }
            }
            else if (e.Reason == UIContextChangedReason.ExitContext || e.Reason == UIContextChangedReason.EnterContext)
            {
                // Unsubscribes only from the context this panel actually registered with. Clearing
                // mEventRegisteredContext then lets the next block subscribe to the new context.
                if (e.PreviousUIContext != null && e.PreviousUIContext != null && e.PreviousUIContext == mEventRegisteredContext)
                {
                    e.PreviousUIContext.SelectionSet.SelectionChangedEvent -= new SelectionChangedHandler(SelectionSetSelectionChangedEvent);
                    e.PreviousUIContext.ActiveLayerChanged -= new EventHandler(ActiveLayerChangedEvent);
                    // Block metadata events are hooked only when the context's active container is
                    // a BlockDefinition, so that renaming the block refreshes the side text.
                    BlockDefinition db = e.PreviousUIContext.ActiveContainer as BlockDefinition;
                    if (db != null)
                    {
                        db.MetadataChanged -= new BlockMetadataChangedHandler(BlockMetadataChanged);
                    }
                    mEventRegisteredContext = null;
                }
                // Subscribes only when no context is registered. If the previous context was not
                // the registered one, the old subscriptions stay and the new context gets none.
                if (e.NewUIContext != null && e.NewUIContext != null && mEventRegisteredContext == null)
                {
                    e.NewUIContext.SelectionSet.SelectionChangedEvent += new SelectionChangedHandler(SelectionSetSelectionChangedEvent);
                    e.NewUIContext.ActiveLayerChanged += new EventHandler(ActiveLayerChangedEvent);
                    mEventRegisteredContext = e.NewUIContext;
                    BlockDefinition db = e.NewUIContext.ActiveContainer as BlockDefinition;
                    if (db != null)
                    {
                        db.MetadataChanged += new BlockMetadataChangedHandler(BlockMetadataChanged);
                    }
                    DoUpdate();
                    UpdateText(true);
                }
            }
        }

        private void BlockMetadataChanged(object sender, BlockMetadataChangedArgs args)
        {
            // Only name changes matter here, and passing false keeps the watched layer unchanged.
            if (args.Type == BlockMetadataChangedArgs.ChangeType.Name)
            {
                UpdateText(false);
            }
        }

        private void ActiveLayerChangedEvent(object source, EventArgs e)
        {
            UpdateText(true);
        }

        /// <summary>
        /// Retargets the existing notifier instead of recreating it. Slot 0 is always the layer,
        /// and Targets.Count is 3 when the layer has a figure and 1 otherwise. For example,
        /// switching from a figure's layer to a block layer nulls slots 1 and 2 and then shrinks
        /// the count to 1.
        /// </summary>
        private void UpdateNotifier(Layer layer)
        {
            if (layer == null)
            {
                return;
            }
            Figure figure = Document.FindFigure(layer);
            if (mLayerDependency == null)
            {
                mLayerDependency = DependencyNotifier.MakeNotifier(layer, new DependencyCallback(LayerChanged));
                mLayerDependency.Targets.Count = figure == null ? 1 : 3;
                if (figure != null)
                {
                    mLayerDependency.Targets[1] = figure;
                    mLayerDependency.Targets[2] = figure.ViewTransform;
                }
            }
            else
            {
                // Existing slots are replaced through SetWeakDependency, while newly grown slots
                // are assigned directly.
                mLayerDependency.SetWeakDependency(0, layer, false);
                if (figure != null)
                {
                    if (mLayerDependency.Targets.Count == 1)
                    {
                        mLayerDependency.Targets.Count = 3;
                        mLayerDependency.Targets[1] = figure;
                        mLayerDependency.Targets[2] = figure.ViewTransform;
                    }
                    else
                    {
                        mLayerDependency.SetWeakDependency(1, figure, false);
                        mLayerDependency.SetWeakDependency(2, figure.ViewTransform, false);
                    }
                }
                else
                {
                    if (mLayerDependency.Targets.Count == 3)
                    {
                        mLayerDependency.Targets[1] = null;
                        mLayerDependency.Targets[2] = null;
                    }
                    mLayerDependency.Targets.Count = 1;
                }
            }
        }

        private NotificationResult LayerChanged(ref NotificationPackage package)
        {
            // Acts only on the single message code checked here, and only while a layer is shown.
            // The originator must be the shown layer, its figure or that figure's view transform.
            if (mLayerInTextBox != null && package.Message == -2147483647)
            {
                Figure figure = Document.FindFigure(mLayerInTextBox);
                if (package.Originator == mLayerInTextBox || (figure != null && (package.Originator == figure || package.Originator == figure.ViewTransform)))
                {
                    // The text refresh is registered as a post-notify callback instead of being
                    // run during notification.
                    ADependencyNode.RegisterPostNotifyCallback(new EventHandler(PostNotifyCallBackLayerChanged));
                }
            }
            // Always lets notification continue to other dependents.
            return NotificationResult.ContinueNotification;
        }

        private void PostNotifyCallBackLayerChanged(object sender, EventArgs args)
        {
            // Skips the refresh while the control has not been created.
            if (Created)
            {
                UpdateText(false);
            }
        }

        private void SelectionSetSelectionChangedEvent(AEntityNode entity, SceneSelectionChangedEventArgs msg)
        {
            // Only clearing the selection refreshes the text; other selection messages are ignored
            // here.
            if (msg.Message == SceneSelectionChangedMessage.SelectionSetCleared)
            {
                UpdateText(true);
            }
        }

        private void ComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            TreeListBoxItem item = mComboBox.SelectedItem as TreeListBoxItem;
            Layer layer = item.Tag as Layer;
            // Does nothing without an active context that has an active layer.
            if (Core.ActiveUIContext == null || Core.ActiveUIContext.ActiveLayer == null)
            {
                return;
            }

            // With nothing selected, the chosen layer becomes the active layer. With a selection,
            // the entities are moved instead and the active layer stays as it was.
            if (Core.ActiveUIContext.SelectionSet.Count == 0)
            {
                Core.ActiveUIContext.ActiveLayer = layer;
            }

            // Passing true makes the notifier follow the chosen layer.
            UpdateText(layer, true);
            if (Core.ActiveUIContext.SelectionSet.Count > 0)
            {
                SendToLayer(layer);
            }
        }

        /// <summary>
        /// Runs inside one undo step. It clears the selection, moves each selected node (or its
        /// outermost group) onto the layer, re-selects the nodes in draw order, and then adjusts
        /// clipping on the moved entities.
        /// </summary>
        private void SendToLayer(Layer layer)
        {
            Figure figure = Document.FindFigure(layer);
            List<AEntityNode> layerAEntity = new List<AEntityNode>();
            List<AEntityNode> selList = GetSelectionInDrawOrder();
            GroupAEntityNodesVisitor visitor = new GroupAEntityNodesVisitor(layerAEntity);
            Core.UndoManager.Begin();
            Core.ActiveUIContext.SelectionSet.Clear();
            for (int i = 0; i < selList.Count; i++)
            {
                AEntityNode node = selList[i];
                Group selGroup = null;
                // Walks up the chain of containers while they are Groups, so selGroup ends as the
                // outermost group. For example, a node in G1 inside G2 inside a layer yields G2.
                for (ANodeContainer con = node.Container; con is Group; con = con.Container)
                {
                    selGroup = con as Group;
                }
                // Once a group has been moved by an earlier selected member, its container is the
                // target layer, so later members of that group skip this branch.
                if (selGroup != null && selGroup.Container != layer)
                {
                    layer.AddItem(selGroup);
                    // Collects every entity and block reference inside the moved group for the
                    // clipping pass below.
                    ForwardTraverser.Traverse(selGroup, visitor);
                }
                else
                {
                    if (node.Layer != layer)
                    {
                        layer.AddItem(node);
                        layerAEntity.Add(node);
                    }
                }
                // Every node is re-selected, including nodes that were not moved.
                Core.ActiveUIContext.SelectionSet.AddEntity(node);
            }


            foreach (AEntityNode node in layerAEntity)
            {
                // Clipping is turned off for moved nodes that are still clipped and whose figure,
                // as found by Document.FindFigure, differs from the target layer's figure.
                if (node.IsClipped && figure != null && figure != Document.FindFigure(node))
                {
                    node.IsClipped = false;
                }
            }
            // Selection listeners are notified once after all additions, and then Accept closes
            // the undo step opened by Begin.
            Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
            Core.UndoManager.Accept(@"Send to layer");
        }

        /// <summary>
        /// Walks the whole document so that the list follows traversal order rather than the order
        /// in which items were selected.
        /// </summary>
        private List<AEntityNode> GetSelectionInDrawOrder()
        {
            List<AEntityNode> list = new List<AEntityNode>();
            DrawOrderVisitor visitor = new DrawOrderVisitor(list);
            ForwardTraverser.Traverse(Core.Scene.Document, visitor);
            return list;
        }


        #region Visitor

        private class DrawOrderVisitor : SceneGraphVisitor
        {
            private List<AEntityNode> mSelList = null;

            public DrawOrderVisitor(List<AEntityNode> selList)
            {
                mSelList = selList;
                // Presizes the list to the number of selected items.
                mSelList.Capacity = Core.ActiveUIContext.SelectionSet.Count;
            }

            public override TraversalAction VisitEntity(Entity entity)
            {
                if (entity.Selected)
                {
                    mSelList.Add(entity);
                }
                // Returning Go keeps descending, so selected children of unselected nodes are
                // still found.
                return TraversalAction.Go;
            }

            public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
            {
                if (blockRef.Selected)
                {
                    mSelList.Add(blockRef);
                }
                return TraversalAction.Go;
            }
        }

        private class GroupAEntityNodesVisitor : SceneGraphVisitor
        {

            private List<AEntityNode> mNodesList;

            public GroupAEntityNodesVisitor(List<AEntityNode> list)
            {
                mNodesList = list;
            }

            public override TraversalAction VisitEntity(Entity entity)
            {
                mNodesList.Add(entity);
                // SkipBranch records the entity without descending, so nested content is not
                // listed twice.
                return TraversalAction.SkipBranch;
            }

            public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
            {
                mNodesList.Add(blockRef);
                return TraversalAction.SkipBranch;
            }

        }

        /// <summary>
        /// Rebuilds the drop-down list. Figures and block definitions get level 0 rows, and layers
        /// get level 1 rows with a check mark on the active layer. The row of the recorded layer is
        /// selected.
        /// </summary>
        private class TreeSceneVisitor : SceneGraphVisitor
        {
            private TreeListBoxComboBox mTree = null;
            private Layer mSelectedLayer = null;
            private LayerDropDownPanel mParnet = null;

            public TreeSceneVisitor(TreeListBoxComboBox tree, Layer layer, LayerDropDownPanel parent)
            {
                mTree = tree;
                // Item tags are cleared before Clear so the old items drop their references to
                // scene nodes.
                foreach (TreeComboBoxItem item in mTree.Items)
                {
                    item.Tag = null;
                }
                mTree.Items.Clear();
                mSelectedLayer = layer;
                mParnet = parent;
                // In the block editor, the active container gets its own row before the traversal
                // starts.
                if (Core.ActiveUIContext != null && Core.ActiveUIContext.EditorType == UIContextEditorType.Block)
                {
                    PreVisit(Core.ActiveUIContext.ActiveContainer);
                }
            }

            private void PreVisit(INode node)
            {
                TreeListBoxItem item = null;
                if (node is Figure)
                {
                    Figure figure = node as Figure;
                    item = new TreeListBoxItem(0, msFigureIcon.Bitmap, string.Format(StringTable.ListBoxItemTextFormatString, node.Name, LayerDropDownPanel.FigureScaleString(figure)), node, false);
                    mTree.Items.Add(item);
                }

                if (node is BlockDefinition)
                {
                    item = new TreeListBoxItem(0, msBlockIcon.Bitmap, node.Name, node, false);
                    mTree.Items.Add(item);
                }

                if (node is Layer)
                {
                    // Only layer rows use level 1 and pass true as the last argument.
                    item = new TreeListBoxItem(1, msLayerIcon.Bitmap, node.Name, node, true);
                    mTree.Items.Add(item);
                    if (mSelectedLayer == node)
                    {
                        mTree.SelectedItem = item;
                        // The selected row is also stored in the parent's mLastSelectedItem.
                        mParnet.mLastSelectedItem = item;
                    }
                    if (Core.ActiveUIContext != null && Core.ActiveUIContext.ActiveLayer != null)
                    {
                        bool checkLayer = (node == Core.ActiveUIContext.ActiveLayer);
                        item.StateImage = checkLayer ? msCheckIcon.Bitmap : null;
                    }
                }
            }

            private void PostVisit()
            {
            }


            public override TraversalAction PreVisitFigure(Figure figure)
            {
                PreVisit(figure);

                // Go lets the traversal reach the layers under each figure.
                return TraversalAction.Go;
            }

            public override TraversalAction PostVisitFigure(Figure figure)
            {
                PostVisit();

                return TraversalAction.Go;
            }

            public override TraversalAction PreVisitLayer(Layer layer)
            {
                PreVisit(layer);

                return TraversalAction.Go;
            }

            public override TraversalAction PostVisitLayer(Layer layer)
            {
                PostVisit();

                return TraversalAction.Go;
            }
        }

        #endregion

        /// <summary>
        /// Picks which layer to show. With no selection it is the active layer, with one item it is
        /// that item's layer, and with several it is their common layer, or null to show "varies".
        /// The three count checks are mutually exclusive.
        /// </summary>
        private void UpdateText(bool record)
        {
            if (Core.ActiveUIContext == null || Core.ActiveUIContext.Document == null || Core.ActiveUIContext.Document.ActiveLayer == null)
            {
                return;
            }

            if (Core.ActiveUIContext.SelectionSet.Count == 0)
            {
                UpdateText(Core.ActiveUIContext.ActiveLayer, record);
            }

            if (Core.ActiveUIContext.SelectionSet.Count == 1)
            {
                Layer layer = Core.ActiveUIContext.SelectionSet[0].Layer;
                UpdateText(layer, record);
            }

            if (Core.ActiveUIContext.SelectionSet.Count > 1)
            {
                Layer layer = CheckSameLayer();
                UpdateText(layer, record);
            }
        }

        /// <summary>
        /// Requires at least one selected item. It returns the first item's layer when all items
        /// share it and null otherwise; for example, layers A, A, B give null.
        /// </summary>
        private Layer CheckSameLayer()
        {
            Layer layer = Core.ActiveUIContext.SelectionSet[0].Layer;
            for (int i = 1; i < Core.ActiveUIContext.SelectionSet.Count; i++)
            {
                if (layer != Core.ActiveUIContext.SelectionSet[i].Layer)
                {
                    return null;
                }
            }
            return layer;
        }

        /// <summary>
        /// Sets the side text to the figure's name and scale, or in the block editor to the
        /// container's name with an empty scale. In any other case the previous side strings stay
        /// in place.
        /// </summary>
        private void UpdateText(Layer layer, bool record)
        {
            if (null != layer)
            {
                mComboBox.Text = layer.Name;
                Figure figure = Document.FindFigure(layer);
                if (figure != null)
                {
                    mStringInfos[0].Text = figure.Name;
                    mStringInfos[1].Text = FigureScaleString(figure);
                    mComboBox.StringInfoList = mStringInfos;
                }
                else if (Core.ActiveUIContext != null && Core.ActiveUIContext.EditorType == UIContextEditorType.Block)
                {
                    mStringInfos[0].Text = Core.ActiveUIContext.ActiveContainer.Name;
                    mStringInfos[1].Text = string.Empty;
                    mComboBox.StringInfoList = mStringInfos;
                }

                if (Core.ActiveUIContext != null && Core.ActiveUIContext.ActiveLayer != null)
                {
                    bool checkLayer = (layer == Core.ActiveUIContext.ActiveLayer);
                    // The check image marks the shown layer as the active one.
                    mComboBox.Image = checkLayer ? msCheckIcon.Bitmap : null;
                }
                if (record)
                {
                    // Only recorded updates retarget the notifier; refreshes that pass false keep
                    // watching the same layer.
                    mLayerInTextBox = layer;
                    UpdateNotifier(mLayerInTextBox);
                }
            }
            else
            {
                // The notifier keeps its old targets here, but with mLayerInTextBox null,
                // LayerChanged ignores their messages.
                mComboBox.Text = StringTable.VariesText;
                mComboBox.SelectedIndex = -1;
                mComboBox.Image = null;
                mComboBox.StringInfoList = null;
                if (record)
                {
                    mLayerInTextBox = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the active context's root node and selects mLayerInTextBox, so
        /// the list is current whenever it drops down or the context changes.
        /// </summary>
        private void DoUpdate()
        {
            TreeSceneVisitor visitor = new TreeSceneVisitor(mComboBox, mLayerInTextBox, this);
            ForwardTraverser.Traverse(Core.ActiveUIContext.RootNode, visitor);
        }

        private void ComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            TreeListBoxItem item = mComboBox.SelectedItem as TreeListBoxItem;
            mLastSelectedItem = item;
            // A null item is still stored as the last selected item.
            if (item == null)
            {
                return;
            }
            // Updates the text without recording it; only the commit handler records the chosen
            // layer.
            UpdateText(item.Tag as Layer, false);
        }

        private void ComboBoxDropDown(object sender, EventArgs e)
        {
            DoUpdate();
        }

        /// <summary>
        /// Converts the figure's viewport scale to its display string, and returns empty for a null
        /// figure.
        /// </summary>
        private static string FigureScaleString(Figure figure)
        {
            if (figure != null)
            {
                ViewportScale scale = new ViewportScale(figure.ViewTransform.ViewportScale);
                return scale.UIValue;
            }
            return string.Empty;
        }

        #region UI

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handlers that tie this panel to the context manager and the
                // registered context, and detaches the layer notifier.
                Core.UIContextManager.UIContextChangedEvent -= new UIContextChangedHandler(UIContextManagerUIContextChangedEvent);
                if (mEventRegisteredContext != null)
                {
                    mEventRegisteredContext.ActiveLayerChanged -= new EventHandler(ActiveLayerChangedEvent);
                    mEventRegisteredContext.SelectionSet.SelectionChangedEvent -= SelectionSetSelectionChangedEvent;
                    mEventRegisteredContext = null;
                }

                if (mLayerDependency != null)
                {
                    mLayerDependency.DeleteAllDependenciesFromMe();
                    mLayerDependency = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }

            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the icon and the combo box from designer resources. The constructor then
        /// overrides the drop-down width, height and item height.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(LayerDropDownPanel));
            mIconPictureBox = new PictureBox();
            mComboBox = new TreeListBoxComboBox();
            ((ISupportInitialize)mIconPictureBox).BeginInit();
            this.SuspendLayout();
            manager.ApplyResources(this.mIconPictureBox, "mIconPictureBox");
            this.mIconPictureBox.Name = "mIconPictureBox";
            this.mIconPictureBox.TabStop = false;
            this.mComboBox.BackColor = Color.White;
            this.mComboBox.ContentSize = new Size(100, 100);
            this.mComboBox.DropDownAutoSize = true;
            this.mComboBox.DropDownHeight = 100;
            this.mComboBox.DropDownInDefaultLocation = true;
            this.mComboBox.DropDownLocation = new Point(0, 0);
            this.mComboBox.DropDownWidth = 100;
            this.mComboBox.Image = null;
            manager.ApplyResources(this.mComboBox, "mComboBox");
            this.mComboBox.Name = "mComboBox";
            this.mComboBox.SelectedIndex = -1;
            this.mComboBox.SelectedItem = null;
            this.mComboBox.StringInfoList = null;
            this.mComboBox.TextWidth = -1;
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.mComboBox);
            this.Controls.Add(this.mIconPictureBox);
            this.Name = "LayerDropDownPanel";
            ((ISupportInitialize)mIconPictureBox).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

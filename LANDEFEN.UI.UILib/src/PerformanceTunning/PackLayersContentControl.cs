using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    /// <summary>
    /// The content for pack layer configuration control
    /// </summary>
    public class PackLayersContentControl : UserControl, IPerformanceImprovement
    {
        //map the layer to it's Performance listItem
        #region Member
        // Supports the document state mechanism, for reduce unnecessary code.
        private static Hashtable msDocumentState = new Hashtable();

        // Delay of the deferred document changed event.
        private const int DocumentChangedDeferredInterval = 100;

        // Default range of the performance ruler.
        private const int kDefaultRulerMaxValue = 100;
        private const int kDefaultRulerMinValue = 0;

        // Indices of the pack all combobox items.
        private const int PackSelectionIndex = 0;
        private const int PackAllLayersIndex = 1;
        private const int PacklayersFromCADIndex = 2;
        private const int PackAllLockedLayersIndex = 3;

        // Objects count of the document when all layers are packed.
        private int mDocumentAllPackedObjectsCount;

        // Objects count of the document when no layer is packed.
        private int mDocumentNonePackObjectsCount;

        // Current objects count of the document.
        private int mDocumentCurrentObjectsCount;

        // Expected performance improvement.
        private float mImprovement;

        // Containers whose packed state has changed.
        private List<AttributedNodeContainer> mChangedNodeContainresList;

        // Notifier for the packed state of the containers.
        private DependencyNotifier mPackChangedNotifier;

        // Notifier for the document.
        private DependencyNotifier mDocumentChangeNotifier;

        // Deferred event for document changes.
        private DeferredEvent mDocumentChangedDeferredEvent;

        // Deferred event for pack changes.
        private DeferredEvent mPackChangedDeferredEvent;

        private IContainer components;
        private RichTextLabel mSecondSectionLabel;
        private LayersListTreeView mLayersListTreeView;
        private PerformanceRuler mPerformanceRuler;
        private Button mPackButton;
        private Label mFirstSectionLabel;
        private Label mTitleLabel;
        private Label mPackAllLabel;
        private ImageList mImageList;
        private CommonComboBox mPackAllComboBox;
        #endregion
        /// <summary>
        /// Construction
        /// </summary>
        public PackLayersContentControl()
        {
            InitializeComponent();
            InitializePackAllComboBox();
            InitializeControlsFont();

            mPackChangedDeferredEvent = new DeferredEvent();
            mPackChangedDeferredEvent.Add(new EventHandler(UpdateUI));

            mChangedNodeContainresList = new List<AttributedNodeContainer>();
            Core.UIContextManager.UIContextChangedEvent += UIContextManagerUIContextChangedEventHandler;

            mDocumentChangedDeferredEvent = new DeferredEvent();
            mDocumentChangedDeferredEvent.Interval = DocumentChangedDeferredInterval;
            mDocumentChangedDeferredEvent.Add(new EventHandler(DeferredDocumentChangedHandler));

            // Overrides the designer range so the meter always spans 0 to 100, which
            // CalculatedPerformanceMeterLength scales to.
            mPerformanceRuler.MaximumValue = kDefaultRulerMaxValue;
            mPerformanceRuler.MinimumValue = kDefaultRulerMinValue;
        }

        /// <summary>
        /// Initialize the control's font
        /// </summary>
        private void InitializeControlsFont()
        {
            // Initialize the controls' font.
            Font titleFont = App.GetUIFont(App.DefaultUIFont.Size, FontStyle.Bold);
            mTitleLabel.Font = titleFont;
        }

        /// <summary>
        /// Initialize the pack all combobox item strings, inclue package, select, all layers ...
        /// </summary>
        private void InitializePackAllComboBox()
        {
            mPackAllComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.GetString("SelectString")));
            mPackAllComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.GetString("PackAllLayersString")));
            mPackAllComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.GetString("PackLayersFromCADString")));
            mPackAllComboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.GetString("PackAllLockedLayersString")));
            mPackAllComboBox.SelectedIndex = 0;
        }
        
        #region Initialize
        
        // Main UI thread

        /// <summary>
        /// Handle the load event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Handle the inherit event.
            base.OnLoad(e);

            // In the not design runtime.
            if (!DesignMode)
            {
                // Skipped in the designer, where there is no application context to read a
                // document from.
                UpdatePackLayerControl();
            }
        }
        #endregion

        #region IPerformanceImprovement Implement

        /// <summary>
        ///  The performance change notification
        /// </summary>
        public event EventHandler PerformanceImprovementChanged;

        /// <summary>
        /// Get the expected perfromance improvement after pack all layers
        /// </summary>
        /// <value>between 0 and 1.0f</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float PerformanceImprovement
        {
            get
            {
                return mImprovement;
            }
            set
            {
                if (mImprovement != value)
                {
                    // Raised only on a real change, with null event args.
                    mImprovement = value;
                    if (PerformanceImprovementChanged != null)
                    {
                        PerformanceImprovementChanged(this, null);
                    }
                }
            }
        }
        #endregion

        #region Event Handle

        /// <summary>
        /// UI Context notification process function, this function will be called when the current document is changed
        /// </summary>
        private void UIContextManagerUIContextChangedEventHandler(object sender, UIContextChangedEventArgs e)
        {
            switch (e.Reason)
            {
                case UIContextChangedReason.DocumentChanged:
                    // With no document, all per-document state is dropped, including the document
                    // notifier, so a new one is made for the next document.
                    if (Core.ActiveUIContext.Document == null)
                    {
                        msDocumentState.Clear();
                        ReleaseDocumentChangeNotifier();
                        ReleasePackChangeNotifier();
                        ClearLayersListTreeView();
                    }
                    else
                    {
                        // The notifier is made once and stays tied to the first document it saw.
                        // Later document switches only queue a deferred rebuild.
                        if (mDocumentChangeNotifier == null)
                        {
                            // Listen to document change when window is opened.
                            mDocumentChangeNotifier = DependencyNotifier.MakeNotifier(Core.ActiveUIContext.Document,
                                DocumentChangedNotifyProc);
                        }
                        // Deferred, so several context changes within
                        // DocumentChangedDeferredInterval milliseconds cause a single rebuild.
                        mDocumentChangedDeferredEvent.Invoke(this, EventArgs.Empty);
                    }
                    break;
            }
        }

        private NotificationResult DocumentChangedNotifyProc(ref NotificationPackage np)
        {
            if (np.Message == DependencyNotificationMessages.PostOpenDocument)
            {
                mDocumentChangedDeferredEvent.Invoke(this, new EventArgs());
            }
            return NotificationResult.ContinueProcessingPackage;
        }

        private void DeferredDocumentChangedHandler(object sender, EventArgs e)
        {
            // The deferred timer can fire after the control is disposed; rebuilding then would
            // touch released controls.
            if (!IsDisposed)
            {
                UpdatePackLayerControl();
            }
        }

        /// <summary>
        /// Update the whole controls
        /// </summary>
        private void UpdatePackLayerControl()
        {
            // Reset the notifier
            ReleasePackChangeNotifier();

            /// Clear the layer list
            ClearLayersListTreeView();

            // Initialize the entire data.
            InitializeData();
        }

        /// <summary>
        /// Get the DocumentState of specified seed node, for supporting update istItem usage.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal PaletteTreeItem GetDocumentState(INode node)
        {
            return (PaletteTreeItem)msDocumentState[node];
        }

        /// <summary>
        /// Bind the DocumentState with specified seed node.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="listItem"></param>
        internal void SetDocumentState(INode node, PaletteTreeItem listItem)
        {
            msDocumentState[node] = listItem;
        }
        #endregion

        #region Message Handler
        
        /// <summary>
        /// Initialize the whole data from document state.
        /// </summary>
        private void InitializeData()
        {
            Document doc = Core.ActiveUIContext.Document;
            // Exception handle operation.
            if (doc == null)
            {
                return;
            }
            // Initialize the layerslist tree view.
            TreeVisitor layerListVisitor = new TreeVisitor(this, mLayersListTreeView.TreeNodes);
            ForwardTraverser.Traverse(doc, layerListVisitor);

            // Create notifier to monitor the nodes' Packed state.
            MakeNotifier(layerListVisitor.ContainerNodes);

            //Initialize the global pack count values.
            mDocumentAllPackedObjectsCount = layerListVisitor.DocumentObjectsCountOnPackedState;
            mDocumentNonePackObjectsCount = layerListVisitor.DocumenCountOnUnPackedState;
            mDocumentCurrentObjectsCount = layerListVisitor.DocumenCurrentObjectsCount;

            // Calculate the Performance improvement
            // ps. if there is no pack object, the improvement will be 0.
            CalculatePerformanceImprovementPotential();

            // Initialize the performance ruler items.
            InitializePerformanceRuler();
        }

        /// <summary>
        /// Initialize the performance ruler items.
        /// </summary>
        private void InitializePerformanceRuler()
        {
            //Set the current value.
            UpdatePerformanceRulerCurrentValue();

            // Set the minimum value which represent non pack of objects.
            if (mDocumentNonePackObjectsCount == 1)
            {
                mPerformanceRuler.MinimumValueTipString = String.Format(StringTable.GetString("NonePackedObjectTip"), mDocumentNonePackObjectsCount.ToString("N0"));
            }
            else
            {
                mPerformanceRuler.MinimumValueTipString = String.Format(StringTable.GetString("NonePackedObjectsTip"), mDocumentNonePackObjectsCount.ToString("N0"));
            }

            //Set the maximum value which represent all pack of objects. 
            if (mDocumentAllPackedObjectsCount == 1)
            {
                mPerformanceRuler.MaximumValueTipString = String.Format(StringTable.GetString("AllPackedObjectTip"), mDocumentAllPackedObjectsCount.ToString("N0"));
            }
            else
            {
                mPerformanceRuler.MaximumValueTipString = String.Format(StringTable.GetString("AllPackedObjectsTip"), mDocumentAllPackedObjectsCount.ToString("N0"));
            }
        }

        /// <summary>
        /// Update the performance ruler's current value item.
        /// </summary>
        private void UpdatePerformanceRulerCurrentValue()
        {
            CalculatedPerformanceMeterLength();
            if (mDocumentCurrentObjectsCount == 1)
            {
                mPerformanceRuler.CurrentValueTipString = String.Format(StringTable.GetString("CurrentObjectTip"), mDocumentCurrentObjectsCount.ToString("N0"));
            }
            else
            {
                mPerformanceRuler.CurrentValueTipString = String.Format(StringTable.GetString("CurrentObjectsTip"), mDocumentCurrentObjectsCount.ToString("N0"));
            }
        }

        /// <summary>
        /// Calculate the expected performance improvement.
        /// </summary>
        private void CalculatePerformanceImprovementPotential()
        {
            // The all-packed check comes first, so when the packed and unpacked totals are equal
            // (for example an empty document, all zero) the improvement is 0, not 1.
            if (mDocumentCurrentObjectsCount == mDocumentAllPackedObjectsCount)
            {
                // When all of the layers are packed.
                PerformanceImprovement = 0.0f;
            }
            else if (mDocumentCurrentObjectsCount == mDocumentNonePackObjectsCount)
            {
                // When non of the layers are packed.
                PerformanceImprovement = 1;
            }
            else
            {
                // Share of the remaining gain, from 0 when fully packed to 1 when nothing is
                // packed. Example: current 150, all packed 50, unpacked 200 gives
                // (150-50)/(200-50) = 0.67. The two equality checks above keep this from dividing
                // by zero when the packed and unpacked totals are the same.
                PerformanceImprovement = (float)(mDocumentCurrentObjectsCount - mDocumentAllPackedObjectsCount) / (float)(mDocumentNonePackObjectsCount - mDocumentAllPackedObjectsCount);
            }
        }

        /// <summary>
        /// Calculate the performance meter length by current status of the document.
        /// </summary>
        private void CalculatedPerformanceMeterLength()
        {
            // When non of the layers are packed.
            if (mDocumentCurrentObjectsCount == mDocumentNonePackObjectsCount)
            {
                mPerformanceRuler.CurrentValue = mPerformanceRuler.MinimumValue;
            }
            else if (mDocumentCurrentObjectsCount == mDocumentAllPackedObjectsCount)
            {
                // When all of the layers are packed.
                mPerformanceRuler.CurrentValue = mPerformanceRuler.MaximumValue;
            }
            else
            {
                // Ruler position is the share of unpacked objects removed, measured against the
                // unpacked total only, not against the packed-to-unpacked span used for
                // PerformanceImprovement. Example: unpacked 200, now 150, all packed 50 gives
                // ratio 0.25 and a value of 25 on a 0..100 ruler, while the improvement is 0.67.
                // An unpacked total of zero never reaches here, because the current count then
                // equals it and the first branch is taken.
                float ratio = (float)(mDocumentNonePackObjectsCount - mDocumentCurrentObjectsCount) / (float)mDocumentNonePackObjectsCount;
                mPerformanceRuler.CurrentValue = (int)(ratio * (mPerformanceRuler.MaximumValue - mPerformanceRuler.MinimumValue)); ;
            }
        }

        /// <summary>
        /// Make the notifier for monitoring nodes' packed flag
        /// </summary>
        /// <param name="containerList"></param>
        private void MakeNotifier(List<AttributedNodeContainer> containerList)
        {
            mPackChangedNotifier = DependencyNotifier.MakeNotifier(DependencyChanged, containerList.ToArray());
        }

        /// <summary>
        ///Packed attribute changed notify the message to handle notifier process.
        /// </summary>
        /// <param name="np"></param>
        /// <returns></returns>
        private NotificationResult DependencyChanged(ref NotificationPackage np)
        {
            AttributeNotification notification = np as AttributeNotification;
            // Only changes to the Packed attribute matter. Each container is queued once per
            // batch, and the refresh runs after the notification pass ends, so many changes in one
            // undo step give one refresh.
            if (notification != null && notification.Attribute == AttributeNotification.AttributeType.Packed)
            {
                if (!mChangedNodeContainresList.Contains(notification.Container))
                {
                    // Add to changed layer list.
                    mChangedNodeContainresList.Add(notification.Container);
                    // Do post callback to refresh all of the ListItems.
                    ADependencyNode.RegisterPostNotifyCallback(LayerPackChangePostCallback);
                }
            }
            return NotificationResult.ContinueProcessingPackage;
        }

        /// <summary>
        /// Layer pack attribute changed handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerPackChangePostCallback(Object sender, EventArgs e)
        {
            mPackChangedDeferredEvent.Invoke(sender, e);
        }
        
        /// <summary>
        /// Update layer list view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateUI(Object sender, EventArgs e)
        {
            // Notifications may arrive off the UI thread. The four steps are posted in this order,
            // because each one uses the result of the one before: item counts, then the document
            // total, then the improvement, then the meter.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateLayerListTreeView));
                BeginInvoke(new MethodInvoker(UpdateDocumentCurrentObjectsCount));
                BeginInvoke(new MethodInvoker(CalculatePerformanceImprovementPotential));
                BeginInvoke(new MethodInvoker(UpdatePerformanceRulerCurrentValue));
            }
            else
            {
                UpdateLayerListTreeView();
                UpdateDocumentCurrentObjectsCount();
                CalculatePerformanceImprovementPotential();
                UpdatePerformanceRulerCurrentValue();
            }
        }
        #endregion

        #region Release Notifier

        /// <summary>
        /// Release the document change notifier, for render change.
        /// </summary>
        private void ReleaseDocumentChangeNotifier()
        {
            if (mDocumentChangeNotifier != null)
            {
                mDocumentChangeNotifier.Dispose();
                mDocumentChangeNotifier = null;
            }
        }

        /// <summary>
        /// Release the pack change notifier, for pack change.
        /// </summary>
        private void ReleasePackChangeNotifier()
        {
            if (mPackChangedNotifier != null)
            {
                mPackChangedNotifier.Dispose();
                mPackChangedNotifier = null;
            }
            if (mChangedNodeContainresList != null)
            {
                mChangedNodeContainresList.Clear();
            }
        }

        /// <summary>
        /// Clear the list tree view items.
        /// </summary>
        private void ClearLayersListTreeView()
        {
            if (mLayersListTreeView != null)
            {
                mLayersListTreeView.TreeNodes.Clear();
            }
        }
        #endregion

        #region ListTreeView Refresh

        /// <summary>
        /// Help method to update list item when layer change is notifyed.
        /// </summary>
        private void UpdateLayerListTreeView()
        {
            for (int i = 0; i < mChangedNodeContainresList.Count; i++)
            {
                AttributedNodeContainer container = mChangedNodeContainresList[i];
                if (container != null)
                {
                    LayersListTreeViewItem item = mLayersListTreeView.FindLayerListTreeViewItem(container);

                    if (item != null)
                    {
                        // the pack state for this layer is changed, need re-calculate the pack/nonpack objects, re-render the sublist items.
                        // if the tag object not the layer, this node is not the real layer.
                        if (item.Tag is Figure || item.Tag is LayerGroup)
                        {
                            item.LayerCurrentObjectsCount = 0;
                        }
                        else
                        {
                            // Only the current count changes when packing is toggled, so the
                            // packed estimate is skipped.
                            EntityVisitor countCurrentObjectsCountsVisitor = new EntityVisitor(false);
                            ForwardTraverser.Traverse(container, countCurrentObjectsCountsVisitor);
                            item.LayerCurrentObjectsCount = countCurrentObjectsCountsVisitor.CurrentObjectsCount;
                        }
                    }
                }
            }
            // Cleared after the refresh so the next notification batch can queue these containers
            // again.
            mChangedNodeContainresList.Clear();
        }

        /// <summary>
        /// Help method to update the pack/nonpack object list and globals values.
        /// </summary>
        private void UpdateDocumentCurrentObjectsCount()
        {
            mDocumentCurrentObjectsCount = GetCurrentObjectsCountFromLayers();
        }

        /// <summary>
        /// Help method to get current objectscount from tow level list items.
        /// </summary>
        /// <returns></returns>
        private int GetCurrentObjectsCountFromLayers()
        {
            // Initialize the entire data.
            IPaletteTreeIndexer treeItems = mLayersListTreeView.TreeNodes;
            if (treeItems.Count == 0)
            {
                return 0;
            }
            else
            {
                int count = 0;
                // Loop all layer items.
                for (int i = 0; i < treeItems.Count; i++)
                {
                    count += GetLayerCurrentObjectsCount(treeItems[i]);
                }
                return count;
            }
        }

        /// <summary>
        /// Get pack layer objects counts.
        /// </summary>
        /// <returns></returns>
        private int GetLayerCurrentObjectsCount(PaletteTreeItem item)
        {
            LayersListTreeViewItem layerItem = item as LayersListTreeViewItem;
            if (layerItem == null)
            {
                return 0;
            }
            else
            {
                int count = 0;
                for (int i = 0; i < layerItem.Children.Count; i++)
                {
                    count += GetLayerCurrentObjectsCount(layerItem.Children[i]);
                }
                count += layerItem.LayerCurrentObjectsCount;
                return count;
            }
        }
        #endregion

        #region Pack layers
        /// <summary>
        /// Pack all combobox selection 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PackAllComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Set the button's enable status.
            if (mPackAllComboBox.SelectedIndex == PackSelectionIndex)
            {
                mPackButton.Enabled = false;
            }
            else
            {
                mPackButton.Enabled = true;
            }
        }

        
        /// <summary>
        /// Visit target
        /// </summary>
        enum VisitTarget
        {
            None,
            AllLayers,
            CADLayers,
            LockedLayers
        }

        /// <summary>
        /// Pack all button click event handle function, for process pack all operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PackButton_Click(object sender, EventArgs e)
        {
            VisitTarget target = VisitTarget.None;
            switch (mPackAllComboBox.SelectedIndex)
            {
                case PackAllLayersIndex:
                    target = VisitTarget.AllLayers;
                    break;
                case PacklayersFromCADIndex:
                    target = VisitTarget.CADLayers;
                    break;
                case PackAllLockedLayersIndex:
                    target = VisitTarget.LockedLayers;
                    break;
                // The prompt or an unknown index does nothing and makes no undo step.
                case PackSelectionIndex:
                default:
                    return;
            }
            // Add undo group here.
            LayerVisitor visitor = new LayerVisitor(target);
            // All Packed changes in the walk form one undo step. Each change also fires the pack
            // notifier, which refreshes the panel after notification ends.
            Core.UndoManager.Begin();
            ForwardTraverser.Traverse(Core.ActiveUIContext.Document, visitor);
            Core.UndoManager.Accept("Pack All Layers");
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Release the notifiers, the event subscription and the components.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Notifiers and the static UI-context subscription are released only on this branch.
            // Without it the static event would keep this control alive and keep calling it.
            if (disposing && (components != null))
            {
                components.Dispose();
                ReleasePackChangeNotifier();
                ReleaseDocumentChangeNotifier();
                Core.UIContextManager.UIContextChangedEvent -= UIContextManagerUIContextChangedEventHandler;
                ClearLayersListTreeView();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackLayersContentControl));
            this.mSecondSectionLabel = new RichTextLabel();
            this.mImageList = new System.Windows.Forms.ImageList(this.components);
            this.mPerformanceRuler = new PerformanceRuler();
            this.mPackButton = new System.Windows.Forms.Button();
            this.mFirstSectionLabel = new System.Windows.Forms.Label();
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mPackAllLabel = new System.Windows.Forms.Label();
            this.mLayersListTreeView = new LayersListTreeView();
            this.mPackAllComboBox = new CommonComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.mPerformanceRuler)).BeginInit();
            this.SuspendLayout();
            // 
            // mSecondSectionLabel
            // 
            this.mSecondSectionLabel.BackColor = System.Drawing.SystemColors.Window;
            this.mSecondSectionLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.mSecondSectionLabel, "mSecondSectionLabel");
            this.mSecondSectionLabel.ImageList = this.mImageList;
            this.mSecondSectionLabel.Name = "mSecondSectionLabel";
            this.mSecondSectionLabel.ReadOnly = true;
            // 
            // mImageList
            // 
            this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
            this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.mImageList.Images.SetKeyName(0, "Layer_Packed_Import_16.png");
            // 
            // mPerformanceRuler
            // 
            this.mPerformanceRuler.CurrentValue = 0;
            this.mPerformanceRuler.CurrentValueTipString = "{0} objects";
            resources.ApplyResources(this.mPerformanceRuler, "mPerformanceRuler");
            this.mPerformanceRuler.MaximumValue = 100;
            this.mPerformanceRuler.MaximumValueTipString = "All packed Faster performance {0} objects";
            this.mPerformanceRuler.MeterColor = System.Drawing.Color.FromArgb(208, 208, 208);
            this.mPerformanceRuler.MinimumValue = 0;
            this.mPerformanceRuler.MinimumValueTipString = "None packed Slower performance {0} objects";
            this.mPerformanceRuler.Name = "mPerformanceRuler";
            this.mPerformanceRuler.ShowCurrentValueTip = true;
            this.mPerformanceRuler.ShowMaximumValueTip = true;
            this.mPerformanceRuler.ShowMeterTitle = true;
            this.mPerformanceRuler.ShowMinimumValueTip = true;
            this.mPerformanceRuler.TabStop = false;
            // 
            // mPackButton
            // 
            resources.ApplyResources(this.mPackButton, "mPackButton");
            this.mPackButton.Name = "mPackButton";
            this.mPackButton.UseVisualStyleBackColor = true;
            this.mPackButton.Click += new System.EventHandler(this.PackButton_Click);
            // 
            // mFirstSectionLabel
            // 
            resources.ApplyResources(this.mFirstSectionLabel, "mFirstSectionLabel");
            this.mFirstSectionLabel.Name = "mFirstSectionLabel";
            // 
            // mTitleLabel
            // 
            resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
            this.mTitleLabel.Name = "mTitleLabel";
            // 
            // mPackAllLabel
            // 
            resources.ApplyResources(this.mPackAllLabel, "mPackAllLabel");
            this.mPackAllLabel.Name = "mPackAllLabel";
            // 
            // mLayersListTreeView
            // 
            resources.ApplyResources(this.mLayersListTreeView, "mLayersListTreeView");
            this.mLayersListTreeView.Name = "mLayersListTreeView";
            this.mLayersListTreeView.TabStop = false;
            // 
            // mPackAllComboBox
            // 
            this.mPackAllComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mPackAllComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mPackAllComboBox.EllipsisCharacter = true;
            this.mPackAllComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mPackAllComboBox, "mPackAllComboBox");
            this.mPackAllComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mPackAllComboBox.LocationHintX = -1;
            this.mPackAllComboBox.LocationHintY = -1;
            this.mPackAllComboBox.MarginBottom = 1;
            this.mPackAllComboBox.MarginLeft = 2;
            this.mPackAllComboBox.MarginRight = 2;
            this.mPackAllComboBox.MarginTop = 2;
            this.mPackAllComboBox.Name = "mPackAllComboBox";
            this.mPackAllComboBox.OwnToolTip = true;
            this.mPackAllComboBox.SelectedCommonItem = null;
            this.mPackAllComboBox.ShowControl = true;
            this.mPackAllComboBox.ShowImage = true;
            this.mPackAllComboBox.ShowText = true;
            this.mPackAllComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mPackAllComboBox.SizeHintHeight = 0;
            this.mPackAllComboBox.SizeHintWidth = 0;
            this.mPackAllComboBox.SelectionChangeCommitted += new System.EventHandler(this.PackAllComboBox_SelectionChangeCommitted);
            // 
            // PackLayersContentControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mPackAllComboBox);
            this.Controls.Add(this.mPackAllLabel);
            this.Controls.Add(this.mTitleLabel);
            this.Controls.Add(this.mFirstSectionLabel);
            this.Controls.Add(this.mPackButton);
            this.Controls.Add(this.mPerformanceRuler);
            this.Controls.Add(this.mLayersListTreeView);
            this.Controls.Add(this.mSecondSectionLabel);
            this.Name = "PackLayersContentControl";
            ((System.ComponentModel.ISupportInitialize)(this.mPerformanceRuler)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Visitor
        /// <summary>
        /// Build three layers list item.
        /// </summary>
        private class TreeVisitor : SceneGraphVisitor
        {
            #region Constructor

            /// <summary>
            /// Construction
            /// </summary>
            /// <param name="container"></param>
            /// <param name="treeNodes"></param>
            public TreeVisitor(PackLayersContentControl container, IPaletteTreeIndexer treeNodes)
                : base()
            {
                mTreeNodes = treeNodes;

                mPackLayerContentControl = container;

                mContainersList = new List<AttributedNodeContainer>();
                // Reset the shared maximum before counting, or a previous document's largest layer
                // would still set the scale.
                LayersListTreeViewItem.MaximumObjectsCount = 0;
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Get the all of container nodes got visited.
            /// </summary>
            public List<AttributedNodeContainer> ContainerNodes
            {
                get
                {
                    return mContainersList;
                }
            }

            /// <summary>
            /// Get the total pack objects counts on the document.
            /// </summary>
            public int DocumentObjectsCountOnPackedState
            {
                get { return mObjectsCountOnPackedState; }
            }

            /// <summary>
            /// Get the total nonpack objects counts on the document.
            /// </summary>
            public int DocumenCountOnUnPackedState
            {
                get { return mObjectsCountOnUnpackedState; }
            }

            /// <summary>
            /// Get the current objects counts of document.
            /// </summary>
            public int DocumenCurrentObjectsCount
            {
                get { return mCurrentObjects; }
            }
            #endregion

            #region Create List Items

            /// <summary>
            /// Create the item for the layer.
            /// </summary>
            /// <param name="layer"></param>
            /// <returns></returns>
            private LayersListTreeViewItem CreateLayerItem(Layer layer)
            {
                LayersListTreeViewItem layerItem = new LayersListTreeViewItem();
                layerItem.Text = layer.Name;
                layerItem.Tag = layer;
                layerItem.TextOffset = kTextOffset;

                LayersListTreeViewPerformanceCostSubItem performanceSubItem = new LayersListTreeViewPerformanceCostSubItem();
                performanceSubItem.Parent = layerItem;
                layerItem.SubItems.Add(performanceSubItem);

                LayersListTreeViewObjectsSubItem objectsSubItem = new LayersListTreeViewObjectsSubItem();
                objectsSubItem.Parent = layerItem;
                layerItem.SubItems.Add(objectsSubItem);

                LayersListTreeViewPackSubItem packSubItem = new LayersListTreeViewPackSubItem(layer.Packed);
                packSubItem.Parent = layerItem;
                layerItem.SubItems.Add(packSubItem);

                return layerItem;
            }

            /// <summary>
            /// Create the layer group and figures items.
            /// </summary>
            /// <param name="container"></param>
            /// <returns></returns>
            private LayersListTreeViewItem CreateContainerItem(AttributedNodeContainer container)
            {
                LayersListTreeViewItem container_item = new LayersListTreeViewItem();
                container_item.Text = container.Name;
                container_item.Tag = container;
                // Reuses the open or closed state from the item built for this container in an
                // earlier rebuild. The new item then replaces it, so the state carries across
                // refreshes. New containers start open.
                PaletteTreeItem listItem = mPackLayerContentControl.GetDocumentState(container);
                // Keep the previous state.
                if (listItem != null)
                {
                    container_item.Open = listItem.Open;
                }
                else
                {
                    container_item.Open = true;
                }
                // record the state for specified container.
                mPackLayerContentControl.SetDocumentState(container, container_item);
                ListPaletteSubItem emptyItem = new ListPaletteSubItem();
                emptyItem.ShowIcon = false;
                emptyItem.ShowText = false;

                LayersListTreeViewPackSubItem packSubItem = new LayersListTreeViewPackSubItem(container.Packed);
                packSubItem.Parent = container_item;
                // Groups and figures have no cost or object count, so the first two columns hold a
                // blank sub item. The same instance fills both, and the pack column comes third to
                // line up with layer rows.
                container_item.SubItems.AddRange(new ListPaletteSubItem[] { emptyItem, emptyItem, packSubItem });

                return container_item;
            }
            #endregion

            #region Override Methods

            /// <summary>
            /// Override method to do some thing when visiting a figure
            /// </summary>
            /// <param name="figure"></param>
            /// <returns></returns>
            public override TraversalAction PreVisitFigure(Figure figure)
            {
                // Figures are top-level rows. mItem is the parent for groups and layers that
                // follow, so a group or layer visited outside a figure would find mItem null.
                LayersListTreeViewItem item = CreateContainerItem(figure);
                // Add the item into top level childern.
                mTreeNodes.Add(item);
                mItem = item;
                mItem.Tree.Animation = false;
                // Add to the array for process the pack attributed change handler used.
                mContainersList.Add(figure);
                return TraversalAction.Continue;
            }

            /// <summary>
            /// Override method to do some thing when traversal a figure
            /// </summary>
            /// <param name="figure"></param>
            /// <returns></returns>
            public override TraversalAction PostVisitFigure(Figure figure)
            {
                mItem = null;
                return TraversalAction.Continue;
            }

            /// <summary>
            /// Create the item for the layer group and add it under the current item.
            /// </summary>
            /// <param name="group"></param>
            /// <returns></returns>
            public override TraversalAction PreVisitLayerGroup(LayerGroup group)
            {
                LayersListTreeViewItem item = CreateContainerItem(group);
                mItem.Children.Add(item);
                mItem = item;
                // Add to the array for process the pack attributed change handler used.
                mContainersList.Add(group);
                return TraversalAction.Continue;
            }

            /// <summary>
            /// Restore the current item to the parent item.
            /// </summary>
            /// <param name="group"></param>
            /// <returns></returns>
            public override TraversalAction PostVisitLayerGroup(LayerGroup group)
            {
                // Going back to the parent relies on the group item having been added to the
                // current item's Children, which sets Parent.
                mItem = (LayersListTreeViewItem)mItem.Parent;
                return TraversalAction.Continue;
            }

            /// <summary>
            /// Get the number of objects in all layers, include nonpacked and Packed, and update the item's performance cost subitem show
            /// </summary>
            /// <param name="layer"></param>
            /// <returns></returns>
            public override TraversalAction PreVisitLayer(Layer layer)
            {
                LayersListTreeViewItem item = CreateLayerItem(layer);
                mItem.Children.Add(item);

                if (layer == Core.ActiveUIContext.Document.ActiveLayer)
                {
                    // if this layer is the activelayer, set it get selected.
                    item.Selected = true;
                }
                // Add to the array for process the pack attributed change handler used.
                mContainersList.Add(layer);
                // Count oobjects in the level 0 backup the values to the tree item.
                EntityVisitor countObjectsVisitor = new EntityVisitor();
                ForwardTraverser.Traverse(layer, countObjectsVisitor);
                mObjectsCountOnPackedState += countObjectsVisitor.ObjectsCountOnPackedState;
                mCurrentObjects += countObjectsVisitor.CurrentObjectsCount;
                // Count objects in the level 1.
                int packedObjectsCount = (layer as AttributedNodeContainer).GetUnpackedObjectsCount();
                mObjectsCountOnUnpackedState += packedObjectsCount;
                item.LayerCurrentObjectsCount = countObjectsVisitor.CurrentObjectsCount;
                item.LayerObjectsCountOnPackState = countObjectsVisitor.ObjectsCountOnPackedState;
                item.LayerObjectsCountOnUnPackedState = packedObjectsCount;
                // Update the objects counts.
                if (LayersListTreeViewItem.MaximumObjectsCount < packedObjectsCount)
                {
                    LayersListTreeViewItem.MaximumObjectsCount = packedObjectsCount;
                }
                // Entities under the layer are handled by the count walk above, so the main
                // traversal does not descend.
                return TraversalAction.SkipChildren;
            }
            #endregion

            #region Member

            /// <summary>
            /// Pack text item.
            /// </summary>
            const int kTextOffset = 8;

            //total packed object count
            int mObjectsCountOnPackedState = 0;

            //total unpacked object count
            int mObjectsCountOnUnpackedState = 0;

            // Counting current objects.
            int mCurrentObjects = 0;

            //tree view item
            IPaletteTreeIndexer mTreeNodes = null;

            //layer item
            LayersListTreeViewItem mItem = null;
            
            // Containers needing Packed state monitor.
            private List<AttributedNodeContainer> mContainersList = null;

            // document state helper.
            private PackLayersContentControl mPackLayerContentControl = null;
            #endregion
        }

        /// <summary>
        /// Counts the entities under a node. CurrentObjectsCount counts one per entity or block
        /// reference. ObjectsCountOnPackedState estimates the count after batching and is only kept
        /// when packed counting is enabled. Every instance holds batching state, so use a new one
        /// for each traversal.
        /// </summary>
        internal class EntityVisitor : SceneGraphVisitor
        {
            #region Constructor

            public EntityVisitor()
                : base()
            {
                mObjectsCountOnPackedState = 0;
                mCurrentObjects = 0;
                mNeedCountObjectsOnPackedState = true;
            }

            /// <summary>
            /// Pass false to count only current objects. This skips the batching comparison, and
            /// ObjectsCountOnPackedState then stays 0.
            /// </summary>
            public EntityVisitor(bool needCountObjectsOnPackedState)
                : this()
            {
                mNeedCountObjectsOnPackedState = needCountObjectsOnPackedState;
            }
            #endregion
            #region Public Method

            /// <summary>
            /// Count the objects in the document
            /// </summary>
            /// <param name="blockRef"></param>
            /// <returns></returns>
            public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
            {
                mCurrentObjects++;
                if (mNeedCountObjectsOnPackedState)
                {
                    // A block reference always counts as its own packed object and breaks the
                    // current run of batchable entities.
                    mObjectsCountOnPackedState++;
                    // Block reference reset the last entity value to null.
                    mLastEntity = null;
                }
                // Children of a block reference are not counted: the reference is one object in
                // both counts.
                return TraversalAction.SkipChildren;
            }

            /// <summary>
            /// Count the objects in the document
            /// </summary>
            /// <param name="entity"></param>
            /// <returns></returns>
            public override TraversalAction VisitEntity(Entity entity)
            {
                mCurrentObjects++;
                if (mNeedCountObjectsOnPackedState)
                {
                    mObjectsCountOnPackedState += CountObjectsOnPackedState(entity);
                }
                return TraversalAction.SkipChildren;
            }

            /// <summary>
            /// Algorithm for objects count on Packed mode.
            /// </summary>
            /// <returns></returns>
            private int CountObjectsOnPackedState(Entity entity)
            {
                int count = 0;
                // Check the entity is hole.
                bool returnVal = IsTextOrImage(entity);
                if (returnVal)
                {
                    count++;
                }
                else if (mLastEntity == null)
                {
                    count++;
                }
                else
                {
                    // Check the batchable condition between 2 curves. 
                    CommonProperties lastProperties = new CommonProperties(mLastEntity.Container, mLastEntity.Style,
                        mLastEntity.Transform, mLastEntity.StyleScale, mLastEntity.RefreshState, mLastEntity.ViewMask,
                        mLastEntity.IsMasked, mLastEntity.IsClipped);
                    CommonProperties currentProperties = new CommonProperties(entity.Container, entity.Style,
                        entity.Transform, entity.StyleScale, entity.RefreshState, entity.ViewMask,
                        entity.IsMasked, entity.IsClipped);
                    // Two neighbouring entities fall into one packed object only when container,
                    // style, evaluated scale, style scale, refresh state, view mask, masking and
                    // clipping all match. Each mismatch starts another packed object.
                    if (!lastProperties.Equals(currentProperties))
                    {
                        count++;
                    }
                }
                // Text and images end a run: the next entity starts a new batch instead of being
                // compared with them. Any other entity becomes the reference for the next
                // comparison.
                mLastEntity = returnVal ? null : entity;
                return count;
            }

            /// <summary>
            /// Heelp method to check text or image.
            /// </summary>
            /// <param name="node"></param>
            /// <returns></returns>
            private bool IsTextOrImage(Entity node)
            {
                //text always be allocated in seperated vbo
                if (node is TextEntity)
                {
                    return true;
                }
                return node.IsImage;
            }

            /// <summary>
            /// Get objects count on Packed mode.
            /// </summary>
            public int ObjectsCountOnPackedState
            {
                get { return mObjectsCountOnPackedState; }
            }

            /// <summary>
            /// Get the current objects on both Packed/non packed mode
            /// </summary>
            public int CurrentObjectsCount
            {
                get { return mCurrentObjects; }
            }

            /// <summary>
            /// Record the common popertyies of nodes for judging it can be batched.
            /// </summary>
            private class CommonProperties
            {
                #region Constructor
                public CommonProperties(ANodeContainer container, IAppearanceStyle style, Matrix3 tm,
                float styleScale, RefreshStates refreshState, IViewMask mask, bool isMasked,
                bool isClipped)
                {
                    mContainer = container;
                    mStyle = style;
                    // The transform and style scale are reduced to an evaluated scale, so entities
                    // with different transforms but the same effective scale can still batch.
                    mScale = AEntityNode.CalculateScale(tm, styleScale, out mStyleScale);
                    mRefreshState = refreshState;
                    mMask = mask;
                    mIsMasked = isMasked;
                    mIsClipped = isClipped;
                }
                #endregion
                #region Public Method

                /// <summary>
                /// override the object's equals method.
                /// </summary>
                /// <param name="obj"></param>
                /// <returns></returns>
                public override bool Equals(object obj)
                {
                    CommonProperties other = (obj as CommonProperties);

                    return (other != null
                        && (mContainer == other.mContainer)
                        && (mStyle == other.mStyle)
                        && (mScale == other.mScale)
                        && (mStyleScale == other.mStyleScale)
                        && (mRefreshState == other.mRefreshState)
                        && (mMask == other.mMask)
                        && (mIsMasked == other.mIsMasked)
                        && (mIsClipped == other.mIsClipped));
                }

                /// <summary>
                /// override the object's hashcode method.
                /// </summary>
                /// <returns></returns>
                public override int GetHashCode()
                {
                    // Uses only the fields Equals compares, so equal instances hash the same. Null
                    // references are left out of the mix.
                    int hash = HashUtil.MixCodes(mScale.GetHashCode(), HashUtil.MixCodes(mStyleScale.GetHashCode(), mRefreshState.GetHashCode()));
                    if (mContainer != null)
                    {
                        hash = HashUtil.MixCodes(mContainer.GetHashCode(), hash);
                    }
                    if (mStyle != null)
                    {
                        hash = HashUtil.MixCodes(mStyle.GetHashCode(), hash);
                    }
                    if (mMask != null)
                    {
                        hash = HashUtil.MixCodes(mMask.GetHashCode(), hash);
                    }
                    hash = HashUtil.MixCodes(mIsMasked.GetHashCode(), hash);
                    hash = HashUtil.MixCodes(mIsClipped.GetHashCode(), hash);
                    return hash;
                }
                #endregion
                #region Member

                //container
                private ANodeContainer mContainer = null;
                //style
                private IAppearanceStyle mStyle = null;
                //scale
                private EvalScale mScale;
                // style scale
                private float mStyleScale;
                //refresh state
                private RefreshStates mRefreshState = RefreshStates.Clean;
                //mask
                private IViewMask mMask = null;
                // if masked node
                private bool mIsMasked = false;
                // if clipped node
                private bool mIsClipped = false;
                #endregion
            }
            #endregion

            #region Member

            /// <summary>
            /// Objects count on packed state.
            /// </summary>
            private int mObjectsCountOnPackedState;

            /// <summary>
            /// Current objects count.
            /// </summary>
            private int mCurrentObjects;

            /// <summary>
            /// Objects on packed needs be counted?
            /// </summary>
            private bool mNeedCountObjectsOnPackedState;

            /// <summary>
            /// Last entity is for discrete operation.
            /// </summary>
            private Entity mLastEntity;

            #endregion
        }

        /// <summary>
        /// Visitor for Pack/Unpack all layers.
        /// </summary>
        private class LayerVisitor : SceneGraphVisitor
        {
            #region Constructor

            /// <summary>
            /// Constructor with target for visit
            /// </summary>
            /// <param name="target"></param>
            public LayerVisitor(VisitTarget target) : base()
            {
                mTarget = target;
            }
            #endregion

            #region Public Methods

            /// <summary>
            /// Do pack operation on the layer by the target.
            /// </summary>
            /// <param name="layer"></param>
            /// <returns></returns>
            public override TraversalAction PreVisitLayer(Layer layer)
            {
                switch (mTarget)
                {
                    case VisitTarget.AllLayers:
                        (layer as AttributedNodeContainer).Packed = true;
                        break;
                    case VisitTarget.CADLayers:
                        // Layers with CAD info are the ones taken as imported.
                        if (layer.CadInfo != null)
                        {
                            (layer as AttributedNodeContainer).Packed = true;
                        }
                        break;
                    case VisitTarget.LockedLayers:
                        // Locked layers are packed, and unlocked layers are left as they are. No
                        // option here unpacks a layer.
                        if ((layer as AttributedNodeContainer).Locked)
                        {
                            (layer as AttributedNodeContainer).Packed = true;
                        }
                        break;
                }
                // A layer cant be nested in a dwg layer.
                return TraversalAction.SkipChildren;
            }

            #endregion
            #region Member
            // target 
            private VisitTarget mTarget;
            #endregion
        }

        #endregion
    }
}

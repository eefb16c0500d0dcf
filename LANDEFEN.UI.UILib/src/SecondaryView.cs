/*
 * Implements the docked secondary view, a row panel that holds ViewFrames side by side with
 * ViewSplitters between them, together with the descriptor that creates it. AddCustomControl
 * either replaces every frame or appends a splitter and a new frame, depending on the Control key
 * or the static TileFrames switch. Both paths end in SetFlagsAndSizes, which shares the free width
 * among frames without a fixed width and links each splitter to its neighbours. A ViewFrame is a
 * column panel with an optional toolbar above one view control. Its ChangeView deactivates and
 * disposes the old view, creates or adopts the new one and refreshes the toolbar.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Descriptor for the container itself: its creation height is fixed at 300, and it creates
    /// neither a floater action nor a secondary view action of its own.
    /// </summary>
    class SecondaryViewClassDesc : ACustomControlClassDesc
    {
        public SecondaryViewClassDesc()
        {
            Name = "Secondary View";
            ActionCategoryID = "Category.Actions.Debug";
            ActionID = "Action.CustomControls.SecondaryView";
            ActionDescription = "Secondary View Container";
            FixedWidth = false;
            FixedCreationHeight = true;
            Dockable = true;
            Floatable = false;
            CreateFloaterAction = false;
            CreateSecondaryViewAction = false;
            Height = 300;
        }

        public override Control GetCustomControl()
        {
            return new SecondaryView();
        }

        public override ClassDesc ClassDesc
        {
            get { return msCD; }
        }

        /// <summary>
        /// Single shared instance returned by the ClassDesc property.
        /// </summary>
        public static SecondaryViewClassDesc msCD = new SecondaryViewClassDesc(); 
    }

    public class SecondaryView : AutoLayoutPanel, IViewChangeNotification
    {
        public SecondaryView()
            : base(AutoLayoutPanelStyle.Row)
        {
        }

        /// <summary>
        /// Called by ViewFrame.ChangeView when this panel becomes a frame's view. It publishes the
        /// panel as App.SecondaryView and raises the status action event.
        /// </summary>
        public void Activate()
        {
            App.SecondaryView = this;
            Core.ActionManager.TriggerActionEvent("SecondaryViewStatusChanged");
        }

        /// <summary>
        /// Counterpart to Activate, called by ChangeView before the hosting frame disposes this
        /// panel. It clears the application-wide reference and raises the same event.
        /// </summary>
        public void Deactivate()
        {
            App.SecondaryView = null;
            Core.ActionManager.TriggerActionEvent("SecondaryViewStatusChanged");
        }

        /// <summary>
        /// Static, so the setting applies to every SecondaryView instance at once.
        /// </summary>
        public static bool TileFrames
        {
            get { return msTileFames; }
            set { msTileFames = value; }
        }

        public void AddCustomControl(ACustomControlClassDesc cd)
        {
            // Holding Ctrl, or having TileFrames on, tiles the new view beside the existing ones;
            // otherwise the new view replaces them all.
            if((Control.ModifierKeys & Keys.Control) != 0 || msTileFames)
            {
                InsertFrame(cd);
            }
            else
            {
                ReplaceAllFrames(cd);
            }            
        }

        private void DisposeAllControls()
        {
            // Works on a copy because disposing a child removes it from its parent's Controls,
            // which would change the collection during enumeration.
            Control[] tmpControls = new Control[Controls.Count];
            Controls.CopyTo(tmpControls, 0);
            foreach (Control control in tmpControls)
            {
                control.Dispose();
            }
        }

        private void ReplaceAllFrames(ACustomControlClassDesc cd)
        {
            // Painting stays frozen while the old children are torn down and the single new frame
            // is built and sized, and it is released only at the end.
            FreezePainting = true;
            DisposeAllControls();
            Controls.Clear();
            // Built docked and with a close button. ChangeView is passed null, so the frame
            // creates the view from cd.
            ViewFrame frame = new ViewFrame(cd, true, true);
            AddControlLeftRightTopBottom(frame);
            frame.ChangeView(cd, null);
            ViewManager.RegisterView(frame);
            SetFlagsAndSizes();
            FreezePainting = false;
        }

        private void InsertFrame(ACustomControlClassDesc cd)
        {
            // With no frame present there is nothing to separate, so the first view goes in
            // without a splitter.
            if(Controls.Count == 0)
            {
                ReplaceAllFrames(cd);
                return;
            }

            // The splitter is appended before the new frame, so children alternate frame,
            // splitter, frame. The splitter linking in SetFlagsAndSizes and InitSplitters reads
            // the neighbours on both sides by index.
            ViewSplitter splitter = new ViewSplitter();
            CustomControlsManager.RegisterInstance(splitter, ViewSplitterClassDesc.msCD);
            AddControlLeftTopBottom(splitter, ViewSplitter.SplitterWidth);

            ViewFrame frame = new ViewFrame(cd, true, true);
            AddControlLeftRightTopBottom(frame);
            frame.ChangeView(cd, null);
            ViewManager.RegisterView(frame);
            SetFlagsAndSizes();
        }

        /// <summary>
        /// Works in two passes. The first sums the widths of fixed-width frames and counts the
        /// others. The second gives each child fresh anchors and a width hint, links splitters, and
        /// then runs layout.
        /// </summary>
        public void SetFlagsAndSizes()
        {
            int dynamicViewCount = 0;
            int sepCount = 0;
            int fixedWidth = 0;

            ViewFrame vf;
            foreach(IAutoLayoutControl control in Controls)
            {
                vf = control as ViewFrame;
                if (vf != null)
                {
                    if (vf.ClassDesc.FixedCreationWidth)
                    {
                        fixedWidth += vf.ClassDesc.Width;
                    }
                    else
                    {
                        ++dynamicViewCount;
                    }
                }                
            }

            int width = 0;
            if (dynamicViewCount != 0)
            {
                // Example: a panel 1000 wide with one fixed frame of Width 300 and two other
                // frames gives (1000 - 300) / 2 = 350 for each of the two. With no dynamic frame,
                // width stays 0.
                width = (this.Width - fixedWidth - sepCount * ViewSplitter.SplitterWidth) / dynamicViewCount;
            }

            int controlOrder = 0;
            ViewSplitter splitter;
            foreach (IAutoLayoutControl control in Controls)
            {
                // Anchors are rebuilt on every pass, so a child that is no longer last loses the
                // right anchor it had before.
                ClearAllFlags(control);

                bool last = controlOrder == Controls.Count - 1;

                vf = control as ViewFrame;

                // Every child is anchored left, top and bottom; the right anchor is added below
                // only for the last child, and only when its width is not fixed.
                control.SetFlag(AutoLayoutControlFlags.AnchorLeft | AutoLayoutControlFlags.AnchorTop | AutoLayoutControlFlags.AnchorBottom);

                if (last && vf.ClassDesc != null && !vf.ClassDesc.FixedCreationWidth)
                {
                    control.SetFlag(AutoLayoutControlFlags.AnchorRight);
                }
                
                if (vf != null)
                {                    
                    if(vf.ClassDesc != null && vf.ClassDesc.FixedCreationWidth)
                    {
                        control.SizeHintWidth = vf.ClassDesc.Width;
                    }
                    else
                    {                        
                        control.SizeHintWidth = width;
                    }
                }
                else
                {
                    // A non-frame child gets the splitter width. A splitter is then linked to the
                    // children just before and after it, which relies on the frame, splitter,
                    // frame order.
                    control.SizeHintWidth = ViewSplitter.SplitterWidth;
                    splitter = control as ViewSplitter;
                    if (splitter != null)
                    {
                        splitter.LeftSide = (ViewFrame)Controls[controlOrder - 1];
                        splitter.RightSide = (ViewFrame)Controls[controlOrder + 1];
                    }
                }

                ++controlOrder;
            }

            PerformLayout();
        }

        /// <summary>
        /// Re-links every splitter to its neighbouring frames by the same index rule as
        /// SetFlagsAndSizes, without touching sizes or anchors.
        /// </summary>
        public void InitSplitters()
        {
            int controlOrder = 0;

            ViewSplitter splitter;
            foreach (IAutoLayoutControl control in Controls)
            {
                splitter = control as ViewSplitter;
                if (splitter != null)
                {
                    splitter.LeftSide = (ViewFrame)Controls[controlOrder - 1];
                    splitter.RightSide = (ViewFrame)Controls[controlOrder + 1];
                }
                ++controlOrder;
            }
        }

        /// <summary>
        /// Clears each anchor one by one so that SetFlagsAndSizes can reapply only the ones that
        /// still hold.
        /// </summary>
        private void ClearAllFlags(IAutoLayoutControl cont)
        {
            cont.ClearFlag(AutoLayoutControlFlags.AnchorLeft);
            cont.ClearFlag(AutoLayoutControlFlags.AnchorRight);
            cont.ClearFlag(AutoLayoutControlFlags.AnchorTop);
            cont.ClearFlag(AutoLayoutControlFlags.AnchorBottom);
        }

        /// <summary>
        /// Disposing the frame also removes it from Controls, so the checks below see the shortened
        /// list. A splitter left at either end is disposed, and so is the first of two adjacent
        /// splitters. Example: removing the middle frame of F S F S F leaves F S S F, and the loop
        /// disposes the first S, which gives F S F.
        /// </summary>
        public void RemoveFrame(ViewFrame frame)
        {
            // A lone frame is disposed without a resize, and the panel is left empty.
            if(Controls.Count == 1)
            {
                frame.Dispose();
                return;
            }

            frame.Dispose();

            if(IsSplitter(Controls[0]))
            {
                Controls[0].Dispose();
            }

            if(IsSplitter(Controls[Controls.Count-1]))
            {
                Controls[Controls.Count-1].Dispose();
            }

            for(int c=0; c<Controls.Count-2; ++c)
            {
                if(IsSplitter(Controls[c]) && IsSplitter(Controls[c+1]))
                {
                    Controls[c].Dispose();
                    break;
                }
            }

            SetFlagsAndSizes();
        }

        private bool IsSplitter(Control cont)
        {
            ViewSplitter vs = cont as ViewSplitter;
            return vs != null;
        }

        /// <summary>
        /// Backing field for the static TileFrames property.
        /// </summary>
        private static bool msTileFames;
    }

    /// <summary>
    /// Column panel with a toolbar row on top, unless the descriptor sets NoToolbar, and the
    /// current view control filling the rest.
    /// </summary>
    public class ViewFrame : AutoLayoutPanel
    {
        public ViewFrame(ACustomControlClassDesc cd, bool docked, bool includeCloseButton)
            : base(AutoLayoutPanelStyle.Column)
        {
            OffsetTop = 2;
            OffsetLeft = 0;
            mClassDesc = cd;

            if(mClassDesc != null && !mClassDesc.NoToolbar)
            {
                mViewToolbar = new ViewFrameToolbar(this, docked, includeCloseButton);
                AddControlLeftRightTop(mViewToolbar, UIInfo.RowHeight(1));
            }
        }

        public bool IsFloatingView
        {
            // Any frame whose parent is not a SecondaryView counts as floating, including a frame
            // on a CustomControlForm and a frame with no parent yet.
            get { return !(Parent is SecondaryView); }
        }

        /// <summary>
        /// Order matters here. The old view is deactivated before it is disposed, and the new view
        /// is activated before it is added and before the toolbar is refreshed. Passing cont adopts
        /// an existing control, while null makes the descriptor create one, which is then
        /// registered with CustomControlsManager.
        /// </summary>
        public Control ChangeView(ACustomControlClassDesc cd, Control cont)
        {
            if (mView != null)
            {
                IViewChangeNotification vcn = mView as IViewChangeNotification;
                if (vcn != null)
                {
                    vcn.Deactivate();
                }

                // Disposing fires DisposeHandler, which unhooks the handler and also clears mView.
                mView.Dispose();
            }

            mView = null;

            mClassDesc = cd;
            if (mClassDesc != null)
            {
                if (cont == null)
                {
                    cont = cd.GetCustomControl();
                    CustomControlsManager.RegisterInstance(cont, cd);
                }

                mView = cont;

                IViewChangeNotification vcn = mView as IViewChangeNotification;
                if (vcn != null)
                {
                    vcn.Activate();
                }

                // Keeps mView from pointing at a control that was disposed elsewhere, for example
                // with its hosting form.
                mView.Disposed += new EventHandler(DisposeHandler);

                AddControlLeftRightTopBottom(cont);

                if(mViewToolbar != null)
                {
                    // SetCurrentView keeps OnOptionChanged from calling ChangeView again while the
                    // switcher is synced to the new view.
                    if(mViewToolbar.ViewListButton != null)
                    {
                        mViewToolbar.ViewListButton.SetCurrentView(cd);
                    }

                    // The previous view's tools are removed first. A view that implements
                    // ICustomControlToolbarProvider then adds its own, with toolbar layout
                    // suspended during the batch.
                    mViewToolbar.ClearCustomTools();
                    ICustomControlToolbarProvider ctp = cont as ICustomControlToolbarProvider;
                    if(ctp!=null)
                    {
                        mViewToolbar.SuspendLayout();
                        ctp.PopulateToolbar(mViewToolbar);
                        mViewToolbar.ResumeLayout();
                    }
                }                
            }

            // When the frame sits directly on a CustomControlForm, the window title follows the
            // new view.
            CustomControlForm dialog = Parent as CustomControlForm;
            if(dialog != null)
            {
                dialog.Text = cd.DialogTitle;
            }
            
            return mView;
        }

        public ACustomControlClassDesc ClassDesc
        {
            get { return mClassDesc; }
        }

        public Control View
        {
            get { return mView; }
        }

        /// <summary>
        /// Unhooks itself and forgets the view once it is disposed, whether ViewFrame or some other
        /// code disposed it.
        /// </summary>
        private void DisposeHandler(object sender, EventArgs args)
        {
            mView.Disposed -= new EventHandler(DisposeHandler);
            mView = null;
        }

        public ViewFrameToolbar ViewToolbar
        {
            get { return mViewToolbar; }
        }

        private Control mView;
        private ACustomControlClassDesc mClassDesc;

        private ViewFrameToolbar mViewToolbar;
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace LANDEFEN.UI.CustomControls
{
	public class DockPanel : TableLayoutPanel, IDockPanel 
    {
        #region Fields and Constructors

        private const string kCategory = "Palettes";
        private const string kLocationXString = "LocationX";
        private const string kLocationYString = "LocationY";
        private const string kWidthString = "Width";
        private const string kHeightString = "Height";

        // When it is true, we will put the open/close palette command 
        // into mOpenSuspendedPalettes or mCloseSuspendedPalettes instead of
        // executing it directly.
        private bool mPaletteVisibilityChangeSuspended;
        private List<PaletteContentBase> mOpenSuspendedPalettes = new List<PaletteContentBase>();
        private List<PaletteContentBase> mCloseSuspendedPalettes = new List<PaletteContentBase>();

        // List of opened docked frames.
        private List<DockedFrame> mOpenedFrames;
        // List of opened float form. It include float palette and float pane.
        private List<FloatPaletteForm> mOpenedPaletteForms = new List<FloatPaletteForm>();

        private bool mIsHidingPalettes;
        private DragHandler mDragHandler;
        private PaletteContainerExtender mContainerExtender;
        private DockPane mLeftDockPane;
        private DockPane mRightDockPane;

        public DockPanel()
        {
            InitializeComponent();

            // The drag handler must exist before RegisterDefaultDockProviders runs, and both dock
            // panes are created in InitializeComponent above, so this constructor order matters.
            mDragHandler = new DragHandler(this);
            mContainerExtender = new PaletteContainerExtender(this);
            // Every frame and float form made by the factories is tracked here through these
            // events, including ones created by drag operations outside this class.
            mContainerExtender.DockedFrameFactory.FrameCreated += DockedFrameCreated;
            mContainerExtender.FloatPaletteFormFactory.PaletteFormCreated += FloatPaletteFormCreated;
            mOpenedFrames = new List<DockedFrame>();

            // Registers the two dock panes and the work area as drop targets; it relies on
            // mLeftDockPane and mRightDockPane having been set by InitializeComponent.
            RegisterDefaultDockProviders();
        }

        #endregion

        #region Properties

        public DragHandler DragHandler
        {
            get { return mDragHandler; }
        }

        public PaletteContainerExtender PaletteContainerExtender
        {
            get { return mContainerExtender; }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Returns one more than the highest ID among open frames in the given state, or 0 when
        /// none match. For example, left frames with IDs 0 and 3 give 4. IDs are only unique within
        /// one dock state.
        /// </summary>
        public int GenerateDockedFrameID(DockState state)
        {
            int max = -1;
            foreach (DockedFrame frame in mOpenedFrames)
            {
                if (frame.ID > max && frame.CurrentDockState == state)
                {
                    max = frame.ID;
                }
            }

            return max + 1;
        }

        public DockPane GetDockPane(DockState state)
        {
            DockPane retPane = null;

            if (state == DockState.WindowLeft)
            {
                retPane = mLeftDockPane;
            }
            else if (state == DockState.WindowRight)
            {
                retPane = mRightDockPane;
            }

            return retPane;
        }

        #endregion

        #region IDockPanel Members

        /// <summary>
        /// Open a palette based on its content.
        /// It will get some information about the palette, such as the
        /// way it should be open.
        /// However, if visible status is suspended (PaletteVisibilityChangeSuspended
        /// is true), this method will not open the palette directly.
        /// Instead, it will put the palette content into the queue to be opened.
        /// The actual palette will not be opened until visible status is resumed.
        /// </summary>
        /// <param name="paletteContent">Content of the palette</param>
        public void OpenPalette(PaletteContentBase paletteContent)
        {
            // Null content is rejected here, even while opening is suspended, so the queue never
            // holds null.
            ThrowHelper.CheckArgumentNull(paletteContent, "PaletteContent");

            if (mPaletteVisibilityChangeSuspended)
            {
                // Actural operation is suspended, put it in to a queue
                if (!mCloseSuspendedPalettes.Contains(paletteContent))
                {
                    mOpenSuspendedPalettes.Add(paletteContent);
                }
            }
            else
            {
                // Dock states not listed here are silently ignored, unlike OpenPalettes, which
                // throws for them.
                switch (paletteContent.StateInfo.DockState)
                {
                    case DockState.WindowLeft:
                    case DockState.WindowRight:
                        OpenWindowDockedPalette(paletteContent);
                        break;

                    case DockState.PaletteGroup:
                        OpenGroupDockedPalette(paletteContent);
                        break;

                    case DockState.Undocked:
                        OpenUndockedPalette(paletteContent);
                        break;
                }
            }
        }

        /// <summary>
        /// Open some palettes directly to improve speed.
        /// Different from the OpenPalette method, This method will ignore
        /// the PaletteVisibilityChangeSuspended field.
        /// </summary>
        /// <param name="paletteContents"></param>
        public void OpenPalettes(IEnumerable<PaletteContentBase> paletteContents)
        {
            List<PaletteContentBase> undockedPalettes = new List<PaletteContentBase>();
            List<PaletteContentBase> groupDockedPalettes = new List<PaletteContentBase>();
            List<PaletteContentBase> leftDockedPalettes = new List<PaletteContentBase>();
            List<PaletteContentBase> rightDockedPalettes = new List<PaletteContentBase>();
            
            // first, we will classify palette contents so that we will know how to open
            // open them later.
            foreach (PaletteContentBase content in paletteContents)
            {
                switch (content.StateInfo.DockState)
                {
                    case DockState.Undocked:
                        undockedPalettes.Add(content);
                        break;

                    case DockState.PaletteGroup:
                        groupDockedPalettes.Add(content);
                        break;

                    case DockState.WindowLeft:
                        leftDockedPalettes.Add(content);
                        break;

                    case DockState.WindowRight:
                        rightDockedPalettes.Add(content);
                        break;

                    default:
                        // An unknown dock state aborts the whole batch before any form or frame is
                        // created.
                        throw new ArgumentException("Unknown palette dock state!");
                }
            }
            //
            // now, decide the way of open each palette
            //

            // create float forms for undocked palettes
            List<FloatPaletteForm> floatForms = new List<FloatPaletteForm>();
            // Float forms are only created in this loop and are opened later, after sorting, so
            // their z-order can be restored.
            foreach (PaletteContentBase palette in undockedPalettes)
            {
                // Create palette form and put palette into it
                FloatPaletteForm form = CreatePaletteForm(palette);
                floatForms.Add(form);
            }

            // create frame and float forms for group docked palettes
            if (groupDockedPalettes.Count > 0)
            {
                // OpenDockedFrames empties groupDockedPalettes as it builds one frame for each
                // group ID.
                List<DockedFrame> frames = OpenDockedFrames(groupDockedPalettes);
                foreach (DockedFrame frame in frames)
                {
                    // create floating form and put frame into it
                    FloatPaletteForm form = CreatePaletteForm(frame);
                    floatForms.Add(form);
                }
                frames.Clear();
            }

            // open all float forms based on its z order
            floatForms.Sort(new PaletteFormZOrderComparer());
            foreach (FloatPaletteForm form in floatForms)
            {
                form.Open(true);
            }

            // open window docked palette content
            if (leftDockedPalettes.Count > 0)
            {
                // OpenDockedFrames consumes the list passed in, and all frames for one side are
                // handed to the pane together.
                List<DockedFrame> frames = OpenDockedFrames(leftDockedPalettes);
                OpenWindowDockedFrames(frames);
                frames.Clear();
            }
            if (rightDockedPalettes.Count > 0)
            {
                List<DockedFrame> frames = OpenDockedFrames(rightDockedPalettes);
                OpenWindowDockedFrames(frames);
                frames.Clear();
            }
        }

        public void ClosePalette(PaletteContentBase paletteContent)
        {
            // Null content is rejected here, even while closing is suspended, so the queue never
            // holds null.
            ThrowHelper.CheckArgumentNull(paletteContent, "PaletteContent");

            if (mPaletteVisibilityChangeSuspended)
            {
                // Actural operation is suspended, put it in to a queue
                if (!mOpenSuspendedPalettes.Contains(paletteContent))
                {
                    mCloseSuspendedPalettes.Add(paletteContent);
                }
            }
            else
            {
                switch (paletteContent.StateInfo.DockState)
                {
                    case DockState.WindowLeft:
                    case DockState.WindowRight:
                        CloseWindowDockedPalette(paletteContent);
                        break;

                    case DockState.PaletteGroup:
                        CloseGroupDockedPalette(paletteContent);
                        break;

                    case DockState.Undocked:
                        CloseUndockedPalette(paletteContent);
                        break;
                }
            }
        }

        /// <summary>
        /// Undocked palettes are closed one by one. Grouped and window-docked palettes are closed
        /// by group, so a frame whose palettes all close is closed as a whole.
        /// </summary>
        public void ClosePalettes(IEnumerable<PaletteContentBase> paletteContents)
        {
            List<PaletteContentBase> undockedPalettes = new List<PaletteContentBase>();
            List<PaletteContentBase> dockedPalettes = new List<PaletteContentBase>();

            int palettesCount = 0;
            foreach (PaletteContentBase palette in paletteContents)
            {
                // The sequence may be lazy, so it is counted while it is being enumerated rather
                // than beforehand.
                palettesCount++;
                switch (palette.StateInfo.DockState)
                {
                    case DockState.Undocked:
                        undockedPalettes.Add(palette);
                        break;

                    case DockState.PaletteGroup:
                    case DockState.WindowLeft:
                    case DockState.WindowRight:
                        dockedPalettes.Add(palette);
                        break;
                    //no default
                }
            }

            // Nothing is closed for an empty input. Contents whose dock state is not listed are
            // dropped without an error.
            if (palettesCount == 0)
            {
                return;
            }

            CloseUndockedPalettes(undockedPalettes);
            CloseDockedPalettes(dockedPalettes);
        }

        public bool Hidden
        {
            get { return mIsHidingPalettes; }
        }

        /// <summary>
        /// Returns Undocked both when there is no master group and when the master group floats, so
        /// callers cannot tell these two cases apart.
        /// </summary>
        public DockState GetMasterGroupDockState()
        {
            DockedFrame frame = GetMasterGroup();
            
            return (frame == null) ?  DockState.Undocked : frame.CurrentDockState;
        }

        /// <summary>
        /// Nothing happens when there is no master group or when it is already visible. A master
        /// group in the PaletteGroup state is not handled by this switch.
        /// </summary>
        public void ShowMasterGroup()
        {
            DockedFrame frame = GetMasterGroup();
            if (frame != null)
            {
                if (frame.Hidden)
                {
                    switch (frame.CurrentDockState)
                    {
                        case DockState.Undocked:
                            {
                                // The master group's TopLevelContainer is assumed to be a
                                // FloatPaletteForm when the frame is undocked; otherwise this cast
                                // throws.
                                FloatPaletteForm form = (FloatPaletteForm)frame.TopLevelContainer;
                                form.Open(false);
                            }
                            break;

                        case DockState.WindowLeft:
                            mLeftDockPane.ShowFrames();
                            break;

                        case DockState.WindowRight:
                            mRightDockPane.ShowFrames();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Passing true hides every non-toolbar floating form and both dock panes. Passing false
        /// restores them, lowest remembered z-order first.
        /// </summary>
        public void CleanScreen(bool hide)
        {
            // The flag is set before any form is hidden or shown, so Hidden already reports the
            // new state while forms are changing visibility.
            mIsHidingPalettes = hide;

            if (hide)
            {
                // the process to hide all form is little more complex, since we want make the
                // operation is not too ugle. Something like call Show() or Hide() make the
                // z-order of some form change. If we change these windows in a wrong order, then
                // after hide/show operation, the z-order of windows might be change. So we
                // remember the z-order of each floating form first and restore the forms in
                // that order when they are shown again.
                foreach (FloatPaletteForm form in mOpenedPaletteForms)
                {
                    // Z-orders are recorded for every form before any form is hidden, because
                    // hiding a form would change the order of the rest.
                    form.InitialZOrder = Win32.GetFormZOrder(form);
                }
                // hide all floating forms that are not toolbars
                foreach (FloatPaletteForm form in mOpenedPaletteForms)
                {
                    if (!form.ForToolbar)
                    {
                        // Toolbar forms stay visible when the screen is cleaned.
                        form.Hide();
                    }
                }
                // Hide the frames of the left and right dock panes
                mLeftDockPane.HideFrames();
                mRightDockPane.HideFrames();
            }
            else
            {
                // This sort is in place and reorders mOpenedPaletteForms itself.
                mOpenedPaletteForms.Sort(new PaletteFormZOrderComparer());
                foreach (FloatPaletteForm form in mOpenedPaletteForms)
                {
                    // Display form that is not displayed
                    if (!form.Visible)
                    {
                        // Only hidden forms are reopened, so toolbars and forms that were never
                        // hidden keep their position.
                        form.Open(false);
                    }
                }
                mLeftDockPane.ShowFrames();
                mRightDockPane.ShowFrames();
            }
        }

        /// <summary>
        /// While suspended, OpenPalette and ClosePalette only queue their requests. OpenPalettes
        /// and ClosePalettes still act at once.
        /// </summary>
        public void SuspendPaletteVisibilityChange()
        {
            mPaletteVisibilityChangeSuspended = true;
        }

        public void ResumePaletteVisibilityChange()
        {
            // Calling this when not suspended does nothing. Queued opens run before queued closes.
            if (mPaletteVisibilityChangeSuspended)
            {
                // OpenPalettes and ClosePalettes are called on the queues themselves. The docked
                // branches remove items from the lists passed in, so the queues may already be
                // partly emptied before they are cleared below.
                OpenPalettes(mOpenSuspendedPalettes);
                ClosePalettes(mCloseSuspendedPalettes);

                // The flag is cleared only after both queues are processed. If either call throws,
                // the panel stays suspended and keeps the remaining queued items.
                mPaletteVisibilityChangeSuspended = false;
                mOpenSuspendedPalettes.Clear();
                mCloseSuspendedPalettes.Clear();
            }
        }

        public bool PaletteVisibilityChangeSuspended
        {
            get { return mPaletteVisibilityChangeSuspended; }
        }
       
        #endregion

        #region Private methods
        private void RegisterDefaultDockProviders()
        {
            mDragHandler.RegisterProvider(mLeftDockPane);
            mDragHandler.RegisterProvider(mRightDockPane);

            WorkAreaDockProvider provider = new WorkAreaDockProvider();
            mDragHandler.RegisterProvider(provider);
        }

        /// <summary>
        /// Returns the first open frame marked as the master group, or null when there is none.
        /// </summary>
        private DockedFrame GetMasterGroup()
        {
            foreach (DockedFrame frame in mOpenedFrames)
            {
                if (frame.IsMasterGroup)
                {
                    return frame;
                }
            }
            
            return null;
        }

        #region Configuration of DockedFrameFactory

        /// <summary>
        /// The master group is a drag source but never a drop target, so other palettes cannot be
        /// dropped into it.
        /// </summary>
        private void DockedFrameCreated(FrameCreatedEventArgs e)
        {
            DockedFrame newFrame = e.NewFrame;
            AddDockedFrame(e.NewFrame);
            mDragHandler.RegisterDragSource(newFrame);
            if (!newFrame.IsMasterGroup)
            {
                mDragHandler.RegisterProvider(newFrame);
            }
        }

        private void AddDockedFrame(DockedFrame frame)
        {
            ThrowHelper.CheckArgumentNull(frame, "frame");
            
            mOpenedFrames.Add(frame);
            // These handlers are removed again in RemoveDockedFrame, which runs when the frame is
            // disposed.
            frame.Disposed += FrameDisposed;
            frame.PaletteRemoved += FramePaletteRemoved;
            frame.EndDrag += FrameEndDrag;
        }

        #region EventHandlers of DockedFrame

        private void FrameDisposed(object sender, EventArgs e)
        {
            // The master-group check must match the one made at registration, so the provider is
            // only unregistered when it was registered.
            DockedFrame frame = (DockedFrame)sender;

            // upregister drag receiver
            if (!frame.IsMasterGroup)
            {
                mDragHandler.UnRegisterProvider(frame);
            }
            // unregister drag source
            mDragHandler.UnRegisterDragSource(frame);

            RemoveDockedFrame(frame);
        }

        /// <summary>
        /// To ensure that at least two palettes are in a group, we will
        /// create a floating palette before the last palette is moved out.
        /// From the view of user, it is simillar to dragging out the palette.
        /// </summary>
        /// <param name="sender">DockedFrame</param>
        /// <param name="e">EventArgs</param>
        private void FrameEndDrag(object sender, EventArgs e)
        {
            DockedFrame frame = (DockedFrame)sender;
            EnsurePaletteCountInGroup(frame);
        }

        /// <summary>
        /// A group must never be left holding a single palette. When only one remains, it is moved
        /// out into its own floating form at the group form's location and z-order, and it keeps
        /// the group's hidden state.
        /// </summary>
        private void EnsurePaletteCountInGroup(DockedFrame frame)
        {
           
            // if only one palette is left, we create a view for it
            if (frame.OnePaletteInGroup)
            {
                DockPalette palette = frame.GetPalette(0);
                // This assumes the frame sits in a floating form. A docked frame left with one
                // palette would make this cast throw.
                FloatPaletteForm originForm = (FloatPaletteForm)frame.TopLevelContainer;

                // we temporarily save frame state, pallete has state too
                Point originLocation = originForm.Location;
                bool hidden = frame.Hidden;
                int zindex = originForm.InitialZOrder;

                // the code order is important. We must firstly remove palette,
                // then change its state and add it to the view (if we call AddPalette
                // earlier, it will remove palette from the DockedFrame automatically).
                frame.RemovePalette(palette);

                // Create a floating form for the palette. Remember, after palette is added
                // into the new view, it will disappear in the orginal view.
                FloatPaletteForm form = mContainerExtender.FloatPaletteFormFactory.CreatePaletteForm();
                palette.CurrentDockState = DockState.Undocked;

                // A lone floating palette takes ID 0 and the full proportion of 1.0, because it
                // fills its form.
                palette.ID = 0;
                palette.Proportion = 1.0f;

                form.Location = originLocation;
                form.ContentPanel = palette;
                form.InitialZOrder = zindex;

                // if the floating frame is shown before, we open it
                if (!hidden)
                {
                    form.Open(false);
                }
                else
                {
                    // The new form is hidden rather than left unopened, which keeps it consistent
                    // with the hidden group it came from.
                    form.Hide();
                }
            }
        }

        private void FramePaletteRemoved(object sender, EventArgs e)
        {
            DockedFrame frame = (DockedFrame)sender;

            // The count rule is applied first. Moving out the last palette can leave the frame
            // empty, and the frame is then closed below.
            EnsurePaletteCountInGroup(frame);

            // if all palettes are gone, we will close the frame
            if (frame.PaletteCount == 0)
            {
                if (frame.CurrentDockState == DockState.Undocked)
                {
                    FloatPaletteForm form = (FloatPaletteForm)frame.TopLevelContainer;
                    // Closing the float form takes the frame with it. Docked frames are removed
                    // from their pane and disposed here instead.
                    form.Close(false);
                }
                else if (frame.CurrentDockState == DockState.WindowLeft)
                {
                    mLeftDockPane.RemoveDockedFrame(frame);
                    frame.Dispose();
                }
                else if (frame.CurrentDockState == DockState.WindowRight)
                {
                    mRightDockPane.RemoveDockedFrame(frame);
                    frame.Dispose();
                }
            }
        }

        #endregion

        private void RemoveDockedFrame(DockedFrame frame)
        {
            ThrowHelper.CheckArgumentNull(frame, "frame");

            mOpenedFrames.Remove(frame);
            frame.Disposed -= FrameDisposed;
            frame.PaletteRemoved -= FramePaletteRemoved;
            frame.EndDrag -= FrameEndDrag;
        }

        #endregion

        #region EventHandlers of FloatPaletteFormFactory

        /// <summary>
        /// Each new non-toolbar form pushes the toolbar forms back to the top, so toolbars are
        /// never covered by a palette.
        /// </summary>
        private void FloatPaletteFormCreated(PaletteFormCreatedEventArgs e)
        {
            FloatPaletteForm newForm = e.NewForm;
            mOpenedPaletteForms.Add(newForm);
            if (!newForm.ForToolbar)
            {
                BringToolbarFront();
            }
            newForm.Activated += FormActivated;
            newForm.Disposed += FormDisposed;
        }

        private void FormActivated(object sender, EventArgs e)
        {
            FloatPaletteForm form = (FloatPaletteForm)sender;
            if (!form.ForToolbar)
            {
                BringToolbarFront();
            }
        }

        /// <summary>
        /// Disposed is not unsubscribed here, so the form must not raise it twice.
        /// </summary>
        private void FormDisposed(object sender, EventArgs e)
        {
            FloatPaletteForm form = (FloatPaletteForm)sender;
            form.Activated -= FormActivated;
            mOpenedPaletteForms.Remove(form);
        }

        private void BringToolbarFront()
        {
            foreach (FloatPaletteForm form in mOpenedPaletteForms)
            {
                if (form.ForToolbar)
                {
                    // bring toolbar float palette to front by resetting its position in its owner's
                    // floating window list
                    Win32.SetWindowPos(form.Handle, Win32.HWND.TOP, 
                                       form.Left, form.Top, form.Width, form.Height, 
                                       Win32.SWP.NOACTIVATE);
                }
            }
        }

        #endregion

        #region Methods of Opening, Closing Palette

        private FloatPaletteForm CreatePaletteForm(PaletteContentBase paletteContent)
        {
            // Create docked palette and put palette into it
            DockPalette palette = mContainerExtender.DockPaletteFactory.CreateDockPalette(paletteContent);
            // Create palette form and put palette into it
            FloatPaletteForm form = mContainerExtender.FloatPaletteFormFactory.CreatePaletteForm();
            form.Location = paletteContent.StateInfo.Location;
            form.ContentPanel = palette;

            // The form is placed at its saved location first and then adjusted, so the adjustment
            // can see bounds that lie off screen.
            AdjustFloatWindowLocation(form, paletteContent.StateInfo.DefaultLocation);

            return form;
        }

        private FloatPaletteForm CreatePaletteForm(DockedFrame frame)
        {
            // Create palette form and put frame into it
            FloatPaletteForm form = mContainerExtender.FloatPaletteFormFactory.CreatePaletteForm();
            form.Location = frame.UndockedWindowLocation;
            form.ContentPanel = frame;

            //Get the default location 
            Point defaultLocation = form.Location;
            foreach (DockPalette palette in frame.GetPalettes())
            {
                if (palette.Contents != null)
                {
                    defaultLocation = palette.Contents.StateInfo.DefaultLocation;
                    break;
                }
            }

            AdjustFloatWindowLocation(form, defaultLocation);

            return form;
        }

        private void OpenWindowDockedFrames(List<DockedFrame> frames)
        {
            if (frames.Count > 0)
            {
                // All frames in the list are assumed to share the first frame's dock state. A list
                // holding only other states is ignored.
                DockState dockState = frames[0].CurrentDockState;
                if (dockState == DockState.WindowLeft)
                {
                    mLeftDockPane.SetInitFrames(frames);
                }
                else if (dockState == DockState.WindowRight)
                {
                    mRightDockPane.SetInitFrames(frames);
                }
            }
        }

        /// <summary>
        /// Each pass takes the first remaining content and every content sharing its GroupID, opens
        /// one frame for them, then removes them. For example, group IDs [2,5,2] give frames for
        /// {2,2} and {5}. The input list ends up empty.
        /// </summary>
        private List<DockedFrame> OpenDockedFrames(List<PaletteContentBase> paletteContents)
        {
            List<DockedFrame> frames = new List<DockedFrame>();
            List<PaletteContentBase> palettes = new List<PaletteContentBase>();

            while (paletteContents.Count > 0)
            {
                foreach (PaletteContentBase content in paletteContents)
                {
                    if (palettes.Count == 0)
                    {
                        palettes.Add(content);
                    }
                    else
                    {
                        if (content.StateInfo.GroupID == palettes[0].StateInfo.GroupID)
                        {
                            palettes.Add(content);
                        }
                    }
                }

                DockedFrame frame = OpenDockedFrame(palettes);
                if (frame != null)
                {
                    frames.Add(frame);
                }
                foreach (PaletteContentBase palette in palettes)
                {
                    // Removal waits until enumeration has finished, because changing a List while
                    // foreach runs over it would throw.
                    paletteContents.Remove(palette);
                }
                palettes.Clear();
            }

            return frames;
        }

        /// <summary>
        /// Builds one frame from contents that share a group, using the first content's group ID,
        /// proportion and state. PaletteGroup is mapped to Undocked because grouped palettes live
        /// in floating frames. Returns null for an empty group.
        /// </summary>
        private DockedFrame OpenDockedFrame(List<PaletteContentBase> contentGroup)
        {
            DockedFrame frame = null;

            if (contentGroup.Count > 0)
            {
                // first we should find a appropriate docked frame to hold the palette
                int groupId = contentGroup[0].StateInfo.GroupID;

                float groupProportion = contentGroup[0].StateInfo.GroupProportion;

                DockState groupDockState = contentGroup[0].StateInfo.DockState;
                if (groupDockState == DockState.PaletteGroup)
                {
                    groupDockState = DockState.Undocked;
                }

                // create a new palettes to hold the content
                List<DockPalette> palettes = new List<DockPalette>();

                bool inMasterGroup = false;
                
                foreach (PaletteContentBase paletteContent in contentGroup)
                {
                    // create docked palette
                    DockPalette palette = mContainerExtender.DockPaletteFactory.CreateDockPalette(paletteContent);
                    palettes.Add(palette);

                    // if one of the palettes belongs to master group
                    // set inMasterGroup to true
                    if (paletteContent.InMasterGroup && !inMasterGroup)
                    {
                        inMasterGroup = true;
                    }
                }
                // create a docked frame if needed
                frame = mContainerExtender.DockedFrameFactory.CreateDockedFrame(groupDockState,
                                                                               groupId,
                                                                               groupProportion,
                                                                               inMasterGroup);
                // size updating is switched on while the initial palettes are added
                frame.UpdateSizeInPalettesChanging = true;

                frame.SetInitialPalettes(palettes);

                // if the state is undocked, there must be other palettes in the frame.
                // all its parent palette state will be updated automatically.
                frame.UpdateSizeInPalettesChanging = (groupDockState != DockState.Undocked);
            }

            return frame;
        }

        private void CloseUndockedPalettes(List<PaletteContentBase> paletteContents)
        {
            foreach (PaletteContentBase palette in paletteContents)
            {
                CloseUndockedPalette(palette);
            }
        }

        /// <summary>
        /// Each pass gathers contents with the first one's dock state and GroupID. A frame closes
        /// as a whole only when every one of its palettes is in the group; otherwise just those
        /// palettes are removed. Whole frames are closed after grouping finishes, and the input
        /// list ends up empty.
        /// </summary>
        private void CloseDockedPalettes(List<PaletteContentBase> paletteContents)
        {
            List<DockedFrame> masterGroupFrames = new List<DockedFrame>();
            List<DockedFrame> leftFrames = new List<DockedFrame>();
            List<DockedFrame> rightFrames = new List<DockedFrame>();

            List<PaletteContentBase> contentGroup = new List<PaletteContentBase>();
            while (paletteContents.Count > 0)
            {
                foreach (PaletteContentBase palette in paletteContents)
                {
                    // the first palette of the list starts a new group
                    if (contentGroup.Count == 0)
                    {
                        contentGroup.Add(palette);
                    }
                    else
                    {
                        if (palette.StateInfo.DockState == contentGroup[0].StateInfo.DockState &&
                            palette.StateInfo.GroupID == contentGroup[0].StateInfo.GroupID)
                        {
                            contentGroup.Add(palette);
                        }
                    }
                }

                // remove palette contents belong to the group
                foreach (PaletteContentBase palette in contentGroup)
                {
                    paletteContents.Remove(palette);
                }

                // try to remove the whole frame or part of its palettes
                DockedFrame frame = GetDockedFrame(contentGroup[0]);
                if (frame.PaletteCount == contentGroup.Count)
                {
                    // A frame closed whole from the PaletteGroup state reports Undocked here,
                    // because grouped frames are created undocked.
                    if (frame.CurrentDockState == DockState.Undocked)
                    {
                        masterGroupFrames.Add(frame);
                    }
                    else if (frame.CurrentDockState == DockState.WindowLeft)
                    {
                        leftFrames.Add(frame);
                    }
                    else if (frame.CurrentDockState == DockState.WindowRight)
                    {
                        rightFrames.Add(frame);
                    }
                }
                else
                {
                    frame.RemovePalettes(contentGroup);
                }
                contentGroup.Clear();
            }
            
            ClosePaletteGroups(masterGroupFrames);
            CloseLeftDockedFrames(leftFrames);
            CloseRightDockedFrames(rightFrames);
        }

        /// <summary>
        /// For grouped palettes the frame is the ContentPanel of the float form. For window-docked
        /// palettes the top-level container is the frame itself. Any other state yields null.
        /// </summary>
        private DockedFrame GetDockedFrame(PaletteContentBase paletteContent)
        {
            ThrowHelper.CheckArgumentNull(paletteContent, "paletteContent");

            DockedFrame frame = null;

            if (paletteContent.StateInfo.DockState == DockState.PaletteGroup)
            {
                FloatPaletteForm innerFloatPaletteForm = paletteContent.TopLevelContainer as FloatPaletteForm;
                if (innerFloatPaletteForm != null)
                {
                    frame = innerFloatPaletteForm.ContentPanel as DockedFrame;
                }
            }
            else if (paletteContent.StateInfo.DockState == DockState.WindowLeft ||
                     paletteContent.StateInfo.DockState == DockState.WindowRight)
            {
                frame = paletteContent.TopLevelContainer as DockedFrame;
            }

            return frame;
        }

        private void ClosePaletteGroups(List<DockedFrame> frames)
        {
            foreach (DockedFrame frame in frames)
            {
                if (frame.CurrentDockState == DockState.Undocked)
                {
                    FloatPaletteForm form = frame.FindForm() as FloatPaletteForm;
                    if (form != null)
                    {
                        form.Close(true);
                    }
                }
            }
        }

        private void CloseLeftDockedFrames(List<DockedFrame> frames)
        {
            mLeftDockPane.RemoveDockedFrames(frames);
            foreach (DockedFrame frame in frames)
            {
                frame.Dispose();
            }
        }

        private void CloseRightDockedFrames(List<DockedFrame> frames)
        {
            mRightDockPane.RemoveDockedFrames(frames);
            foreach (DockedFrame frame in frames)
            {
                frame.Dispose();
            }
        }

        private void OpenUndockedPalette(PaletteContentBase paletteContent)
        {
            // Create palette form and put palette into it
            FloatPaletteForm form = CreatePaletteForm(paletteContent);
            form.Open(true);
        }

        private void OpenGroupDockedPalette(PaletteContentBase paletteContent)
        {
            PaletteStateInfo info = paletteContent.StateInfo;

            // Create docked palette and put palette into it
            DockPalette palette = mContainerExtender.DockPaletteFactory.CreateDockPalette(paletteContent);
            // Get docked frame which is not created at client side

            DockedFrame frame = GetDockedFrame(DockState.Undocked, info.GroupID);

            // if no docked frame is found, create a docked frame and a float palette form
            FloatPaletteForm form = null;
            // A group's first palette creates both the frame and its float form, and the palettes
            // that follow join that frame by GroupID.
            if (frame == null)
            {
                frame = mContainerExtender.DockedFrameFactory.CreateDockedFrame(DockState.Undocked, info.GroupID, info.GroupProportion, info.InMasterGroup);
                form = mContainerExtender.FloatPaletteFormFactory.CreatePaletteForm();
                form.Location = paletteContent.StateInfo.Location;
                form.ContentPanel = frame;
                AdjustFloatWindowLocation(form, paletteContent.StateInfo.DefaultLocation);
                form.Open(true);
                // NOTE: I think here should call a BringToFront() to ensure that the form
                // is activated and bring to front, but it will cause the focus to be
                // activated, which bring the main frame to front and hide other
                // earlier opened floating form. Here we will bypass them.
            }
            frame.AddPalette(palette, info.Proportion);
        }

        private void OpenWindowDockedPalette(PaletteContentBase paletteContent)
        {
            DockPane pane = null;
            PaletteStateInfo info = paletteContent.StateInfo;
            if (info.DockState == DockState.WindowLeft)
            {
                pane = mLeftDockPane;
            }
            else if (info.DockState == DockState.WindowRight)
            {
                pane = mRightDockPane;
            }

            // Create docked palette and put palette into it
            DockPalette palette = mContainerExtender.DockPaletteFactory.CreateDockPalette(paletteContent);

            // Get docked frame which is not created at client side
            DockedFrame frame = GetDockedFrame(info.DockState, info.GroupID);
            bool createdFromOldData = true;
            // If no docked frame is found, create a new docked frame
            if (frame == null)
            {
                createdFromOldData = false;

                // The new frame is always created with WindowLeft, even when the pane is the right
                // one.
                frame = mContainerExtender.DockedFrameFactory.CreateDockedFrame(DockState.WindowLeft, info.GroupID, info.GroupProportion, info.InMasterGroup);
            }

            frame.AddPalette(palette, info.Proportion);

            // only a newly created docked frame is added to the pane
            if (!createdFromOldData)
            {
                pane.AddDockedFrame(frame, info.GroupProportion);
            }
        }

        private void CloseUndockedPalette(PaletteContentBase paletteContent)
        {
            FloatPaletteForm form = paletteContent.TopLevelContainer as FloatPaletteForm;
            if (form != null)
            {
                form.Close(true);
            }
        }

        private void CloseGroupDockedPalette(PaletteContentBase paletteContent)
        {
            FloatPaletteForm form = paletteContent.TopLevelContainer as FloatPaletteForm;
            if (form != null)
            {
                DockedFrame frame = form.ContentPanel as DockedFrame;
                if (frame != null)
                {
                    DockPalette palette = frame.GetPalette(paletteContent);
                    frame.RemovePalette(palette);
                    palette.Dispose();
                }
            }
        }

        private void CloseWindowDockedPalette(PaletteContentBase paletteContent)
        {
            DockedFrame frame = paletteContent.TopLevelContainer as DockedFrame;
            if (frame != null)
            {
                DockPalette palette = frame.GetPalette(paletteContent);
                frame.RemovePalette(palette);
                palette.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// A negative id never matches a frame, so callers get null and a new frame is created.
        /// </summary>
        private DockedFrame GetDockedFrame(DockState dockState, int id)
        {
            DockedFrame ret = null;

            if (id >= 0)
            {
                foreach (DockedFrame frame in mOpenedFrames)
                {
                    if (id == frame.ID && dockState == frame.CurrentDockState)
                    {
                        ret = frame;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// An off-screen form moves to its default location when that location is on screen.
        /// Otherwise it is clamped only when the work area differs from the one saved last session.
        /// Bottom and right are clamped before top and left, so a form larger than the screen ends
        /// up aligned to the top-left.
        /// </summary>
        private void AdjustFloatWindowLocation(FloatPaletteForm form, Point defaultLocation)
        {
            Rectangle screenRect = GraphicsHelper.GetWorkingArea();
            Rectangle rect = form.DesktopBounds;
            
            // when the form is not onscreen but the default location is, use default location
            if (!screenRect.IntersectsWith(rect) && screenRect.Contains(defaultLocation))
            {
                form.Location = defaultLocation;
                return;
            }

            // Because working area is shared by all users, so it is possible for user A to set the
            // SharedInfo before he quit the application, and then user may run the application, and
            // we will get wrong SharedInfo. For this reason, we need to compare user's screen working
            // area with SharedInfo's binding property. When they are not equal, we think it is wrong.
            Rectangle previousScreenInfo = GetPreviousWorkingAreaInfo();
            if (screenRect != previousScreenInfo)
            {
                // off range in bottom or right
                Point newFormCoord = form.Location;
                if (rect.Bottom > screenRect.Bottom)
                {
                    // For example, with a work area bottom of 1040 and a form height of 300, Y
                    // becomes 740.
                    newFormCoord.Y = screenRect.Bottom - rect.Height;
                }

                if (rect.Right > screenRect.Right)
                {
                    newFormCoord.X = screenRect.Right - rect.Width;
                }
                // off range in top or left
                if (newFormCoord.Y < screenRect.Top)
                {
                    newFormCoord.Y = screenRect.Top;
                }
                if (newFormCoord.X < screenRect.Left)
                {
                    newFormCoord.X = screenRect.Left;
                }

                if (newFormCoord != form.Location)
                {
                    form.Location = newFormCoord;
                }
            }
        }

        /// <summary>
        /// Falls back to the current work area when nothing is stored or reading fails with an
        /// IOException, so a missing record counts as an unchanged screen.
        /// </summary>
        private Rectangle GetPreviousWorkingAreaInfo()
        {
            Rectangle screenRect = GraphicsHelper.GetWorkingArea();
            Type type = GetType();
            int x = screenRect.X;
            int y = screenRect.Y;
            int width = screenRect.Width;
            int height = screenRect.Height;
            try
            {
                x = (int)CustomControlDefaults.GetDefault(kCategory, type, kLocationXString, screenRect.X);
                y = (int)CustomControlDefaults.GetDefault(kCategory, type, kLocationYString, screenRect.Y);
                width = (int)CustomControlDefaults.GetDefault(kCategory, type, kWidthString, screenRect.Width);
                height = (int)CustomControlDefaults.GetDefault(kCategory, type, kHeightString, screenRect.Height);
            }
            catch (IOException)
            {
                // don't care
            }
            return new Rectangle(x, y, width, height);
        }

        private void SaveWorkingAreaInfo()
        {
            Rectangle screenRect = GraphicsHelper.GetWorkingArea();
            Type type = GetType();
            try
            {
                CustomControlDefaults.SetDefault(kCategory, type, kLocationXString, screenRect.X);
                CustomControlDefaults.SetDefault(kCategory, type, kLocationYString, screenRect.Y);
                CustomControlDefaults.SetDefault(kCategory, type, kWidthString, screenRect.Width);
                CustomControlDefaults.SetDefault(kCategory, type, kHeightString, screenRect.Height);
            }
            catch (IOException)
            {
                // don't care
            }
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // The work area is saved while disposing, so the next session compares against the
                // screen this session used.
                SaveWorkingAreaInfo();
                mContainerExtender.DockedFrameFactory.FrameCreated -= DockedFrameCreated;
                mContainerExtender.FloatPaletteFormFactory.PaletteFormCreated -= FloatPaletteFormCreated;
                mDragHandler.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Code of VS.NET Designer

        private class PaletteFormZOrderComparer : IComparer<FloatPaletteForm>
        {
            #region IComparer<FloatPaletteForm> Members

            public int Compare(FloatPaletteForm x, FloatPaletteForm y)
            {
                // The subtraction cannot overflow for z-order values of normal size. Lower
                // InitialZOrder values sort first.
                return (x.InitialZOrder - y.InitialZOrder);
            }
            #endregion
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DockPanel));
            mLeftDockPane = new DockPane();
            mRightDockPane = new DockPane();
            SuspendLayout();
            // 
            // mLeftDockPane
            // 
            resources.ApplyResources(mLeftDockPane, "mLeftDockPane");
            mLeftDockPane.Name = "mLeftDockPane";
            mLeftDockPane.CurrentDockState = DockState.WindowLeft;
            // 
            // mRightDockPane
            // 
            resources.ApplyResources(mRightDockPane, "mRightDockPane");
            mRightDockPane.Name = "mRightDockPane";
            mRightDockPane.CurrentDockState = DockState.WindowRight;
            // 
            // DockPanel
            // 
            resources.ApplyResources(this, "$this");
            ColumnStyles.Add(new ColumnStyle());
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            ColumnStyles.Add(new ColumnStyle());
            Controls.Add(mLeftDockPane, 0, 1);
            Controls.Add(mRightDockPane, 2, 1);
            GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            RowStyles.Add(new RowStyle());
            RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            RowStyles.Add(new RowStyle());
            RowStyles.Add(new RowStyle());
            ResumeLayout(false);

        }
        #endregion Code of VS.NET Designer
    }
}

/*
 * Builds the docking pieces a DockPanel needs through three swappable factories. The extender
 * holds the panel. Each factory property creates a default factory bound to that panel the first
 * time it is read, unless a caller has assigned one. The default frame factory checks its
 * arguments, fills in a DockedFrame and raises FrameCreated with the new frame wrapped in
 * FrameCreatedEventArgs. The default form factory makes a manually placed floating form owned by
 * the panel's form and raises PaletteFormCreated the same way. The default palette factory
 * registers each DockPalette with the panel's drag handler and unregisters it when the palette is
 * disposed.
 */
using System;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {
  public class FrameCreatedEventArgs : EventArgs {
    DockedFrame mNewFrame;

    public FrameCreatedEventArgs(DockedFrame frame) {
      mNewFrame = frame;
    }

    public DockedFrame NewFrame {
      get {
        return mNewFrame;
      }
    }
  }

  public class PaletteFormCreatedEventArgs : EventArgs {
    FloatPaletteForm mNewForm;

    public PaletteFormCreatedEventArgs(FloatPaletteForm form) {
      mNewForm = form;
    }

    public FloatPaletteForm NewForm {
      get {
        return mNewForm;
      }
    }
  }

  public class PaletteContainerExtender {

    private DockPanel mDockPanel;

    /// <summary>
    /// Each factory field stays null until its getter first runs or a caller assigns one. Assigning
    /// null makes the next get build a fresh default for the same panel.
    /// </summary>
    private IFloatPaletteFormFactory mFloatPaletteFormFactory = null;
    private IDockedFrameFactory mDockedFrameFactory = null;
    private IDockPaletteFactory mDockPaletteFactory = null;

    public PaletteContainerExtender(DockPanel dockPanel) {
      // A panel is required because every default factory is built from it.
      ThrowHelper.CheckArgumentNull(dockPanel,"dockPanel");
      mDockPanel = dockPanel;
    }

    public IDockedFrameFactory DockedFrameFactory {
      get {
        if(mDockedFrameFactory == null)
          mDockedFrameFactory = new DefaultDockedFrameFactory(mDockPanel);
        return mDockedFrameFactory;
      }
      set {
        mDockedFrameFactory = value;
      }
    }

    public IFloatPaletteFormFactory FloatPaletteFormFactory {
      get {
        if(mFloatPaletteFormFactory == null)
          mFloatPaletteFormFactory = new DefaultFloatPaletteFormFactory(mDockPanel);
        return mFloatPaletteFormFactory;
      }
      set {
        mFloatPaletteFormFactory = value;
      }
    }

    public IDockPaletteFactory DockPaletteFactory {
      get {
        if(mDockPaletteFactory == null)
          mDockPaletteFactory = new DefaultDockPaletteFactory(mDockPanel);
        return mDockPaletteFactory;
      }
      set {
        mDockPaletteFactory = value;
      }
    }

    private class DefaultDockedFrameFactory : IDockedFrameFactory {

      private DockPanel mDockPanel;

      public DefaultDockedFrameFactory(DockPanel dockPanel) {
        ThrowHelper.CheckArgumentNull(dockPanel,"dockPanel");
        mDockPanel = dockPanel;
      }

      /// <summary>
      /// The ID comes from the panel for this dock state. The chain of overloads then supplies
      /// proportion 1.0 and a non-master frame.
      /// </summary>
      public DockedFrame CreateDockedFrame(DockState dockState) {
        int frameID = mDockPanel.GenerateDockedFrameID(dockState);
        return CreateDockedFrame(dockState,frameID);
      }

      public DockedFrame CreateDockedFrame(DockState dockState,int id) {
        return CreateDockedFrame(dockState,id,1.0f);
      }

      public DockedFrame CreateDockedFrame(DockState dockState,int id,float proportion) {
        return CreateDockedFrame(dockState,id,proportion,false);
      }

      /// <summary>
      /// Rules enforced before anything is built: PaletteGroup is not a valid dock state, the ID
      /// must be 0 or more, and the proportion must lie in 0..1 inclusive. For example, 0.5 and 1.0
      /// pass, while -0.1 and 1.2 throw ArgumentException.
      /// </summary>
      public DockedFrame CreateDockedFrame(DockState dockState,int id,float proportion,bool isMasterGroup) {
        if(dockState == DockState.PaletteGroup)
          throw (new ArgumentException("Docked frame's dock state can't be set to PaletteGroup.","dockState"));
        if(id < 0)
          throw (new ArgumentException("Docked frame's ID can't be set to a value less than 0.","id"));
        if(proportion < 0.0f || proportion > 1.0f)
          throw (new ArgumentException("Docked frame's proportion can't be set to a value less than 0 or larger than 1.","proportion"));

        DockedFrame frame = new DockedFrame(isMasterGroup);
        // Only frames created in the Undocked state get this flag set to true.
        frame.UpdateSizeInPalettesChanging = (dockState == DockState.Undocked);
        frame.CurrentDockState = dockState;
        frame.ID = id;
        frame.Proportion = proportion;

        // The event fires after every property has been set, so handlers see the frame as it will
        // be returned.
        OnFrameCreated(frame);
        return frame;
      }

      public event FrameCreatedEventHandler FrameCreated;

      private void OnFrameCreated(DockedFrame frame) {
        FrameCreatedEventArgs e = new FrameCreatedEventArgs(frame);
        // Handlers receive only the event args, with no sender; the new frame is reached through
        // NewFrame.
        if(FrameCreated != null)
          FrameCreated(e);
      }
    }

    private class DefaultFloatPaletteFormFactory : IFloatPaletteFormFactory {
      private DockPanel mDockPanel;

      public DefaultFloatPaletteFormFactory(DockPanel dockPanel) {
        ThrowHelper.CheckArgumentNull(dockPanel,"dockPanel");
        mDockPanel = dockPanel;
      }

      public FloatPaletteForm CreatePaletteForm() {
        FloatPaletteForm form = new FloatPaletteForm();
        // The floating form is owned by the form that holds the dock panel. If the panel is not on
        // a form, FindForm returns null and the form has no owner.
        form.Owner = mDockPanel.FindForm();
        // Manual start position makes the form open at whatever Location it is given, rather than
        // at a position Windows chooses.
        form.StartPosition = FormStartPosition.Manual;
        OnPaletteFormCreated(form);
        return form;
      }

      public event PaletteFormCreatedEventHandler PaletteFormCreated;

      private void OnPaletteFormCreated(FloatPaletteForm form) {
        PaletteFormCreatedEventArgs e = new PaletteFormCreatedEventArgs(form);
        if(PaletteFormCreated != null)
          PaletteFormCreated(e);
      }
    }

    private class DefaultDockPaletteFactory : IDockPaletteFactory {
      DockPanel mDockPanel;

      public DefaultDockPaletteFactory(DockPanel dockPanel) {
        ThrowHelper.CheckArgumentNull(dockPanel,"dockPanel");
        mDockPanel = dockPanel;
      }

      public DockPalette CreateDockPalette(PaletteContentBase content) {
        DockPalette palette = new DockPalette(content);
        // The palette starts in the dock state recorded in its content's state info.
        palette.CurrentDockState = content.StateInfo.DockState;
        // The palette is registered both as a drag source and as a provider. The Disposed handler
        // below removes both registrations, so the drag handler does not keep a disposed palette.
        mDockPanel.DragHandler.RegisterDragSource(palette);
        mDockPanel.DragHandler.RegisterProvider(palette);
        palette.Disposed += new EventHandler(PaletteDisposed);
        return palette;
      }

      void PaletteDisposed(object sender,EventArgs e) {
        // The cast holds because this handler is attached only to palettes this factory creates.
        DockPalette palette = (DockPalette) sender;
        mDockPanel.DragHandler.UnRegisterDragSource(palette);
        mDockPanel.DragHandler.UnRegisterProvider(palette);
      }
    }
  }
}

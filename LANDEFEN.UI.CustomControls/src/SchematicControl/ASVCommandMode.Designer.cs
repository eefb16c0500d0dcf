using System.Windows.Forms;
using System;

namespace LANDEFEN.UI.CustomControls.SchematicControl {
  /// <summary>
  /// This represents the a schematic mode of operation
  /// </summary>
  public abstract class ASVCommandMode {
    SchematicControl mSv;
    PushButton mModeButton;

    public ASVCommandMode(SchematicControl control) {
      mSv = control;
    }

    #region subclass interface
    /// <summary>
    /// Sub classed modes should implement these methods
    /// to handle mouse movements.
    /// </summary>
    public abstract void OnMouseDown(object sender, MouseEventArgs e);
    public abstract void OnMouseUp(object sender, MouseEventArgs e);
    public abstract void OnMouseMove(object sender, MouseEventArgs e);

    /// <summary>
    /// All modes must implement this method to handle mouse
    /// commands while in active state. In particular this
    /// routine needs to handle custom cursors for any tool.
    /// </summary>
    public virtual void OnMouseFreeMove(object sender, MouseEventArgs e) {
    }                  

    /// <summary>
    /// This method will be called whenver this mode is put into
    /// effect. Subclasses should override to properly implement mode changes
    /// </summary>
    public virtual void EnterMode() {}

    /// <summary>
    /// This method will be called whenver this mode is left.
    /// Subclasses should override to properly implement mode changes
    /// </summary>
    public virtual void ExitMode() {}

    /// <summary>
    /// Whether the view should be redrawn when this mode is entered or left.
    /// Subclasses may override; the default is false.
    /// </summary>
    public virtual bool RedrawOnEnterExit {
      get { return false; }
    }
    #endregion

    /// <summary>
    /// Attach a PushButton instance to this command mode.
    /// This button will automatically become in charge of selecting / de-selecting
    /// this command mode. Making buttons work in a notebook style mode of operation
    /// </summary>
    public void AttachButton(PushButton button) {
      mModeButton = button;
      mModeButton.Click += new EventHandler(ClickEvent);
    }

    /// <summary>
    /// This is the clickEvent from button used by any command mode.
    /// The code here will automatically set the schematic view to the
    /// specified command mode when the button is clicked.
    /// </summary>
    void ClickEvent(object sender, EventArgs args) {
      if (!mModeButton.Checked) {
        mSv.LeftCommandMode = this;
      }
    }

    /// <summary>
    /// The schematic object calls this routine to prepare
    /// for a change of mode.
    /// </summary>
    internal void Enter() {
      EnterMode();
      if (mModeButton != null) {
        mModeButton.Checked = true;
      }
    }

    /// <summary>
    /// The schematic object calls this routine to prepare
    /// to exit a mode.
    /// </summary>
    internal void Exit() {
      ExitMode();
      if (mModeButton != null) {
        mModeButton.Checked = false;
      }
    }

    protected SchematicControl SchematicControl {
      get { return mSv; }
    }
  }
}

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls {
	/// <summary>Provides the base functionality for flyout windows.</summary>
	public class FlyoutPanelBase : V12Form, IFlyoutWindow {
		#region Constructors -----------------------

		/// <summary>Initializes a new instance of FlyoutPanelBase..</summary>
		/// <param name="owner">The control that shows the flyout window.</param>
		public FlyoutPanelBase(Control owner) {
			// The owner is required because EnsureWireOwnerForm later calls FindForm on it to hook
			// the owning form's messages.
			ThrowHelper.CheckArgumentNull(owner, "owner");

			mOwner = owner;
			// The hook window is created once here and reused; it is attached on each show and
			// released on each hide.
			mOwnerFormNativeWindow = new OwnerFormNativeWindow(this);

			// The size is controlled explicitly, not by auto-sizing.
			this.AutoSize = false;

			// Disable all sorts of system buttons.
			MinimizeBox = false;
			MaximizeBox = false;
			HelpButton = false;

			// No title bar text.
			this.Text = string.Empty;

			// Revert to minimum size.
			this.MinimumSize = new Size(1, 1);

			// Set form properties.
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			// With no border the form has no system frame, so the footer grip and the window
			// region supply the resizing and the shape.
			FormBorderStyle = FormBorderStyle.None;

			// To avoid paint-glitched.
			this.Padding = new Padding(0);
			// ResizeRedraw repaints the whole form on every resize, so the footer and border drawn
			// in background painting do not leave stale strips.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}
		#endregion

		#region Properties -------------------------

		/// <summary>Gets or sets the content of this window.</summary>
		/// <value>The control shown inside the flyout panel, or null if there is none.</value>
		/// <remarks>
		/// The actual design of the flyout panel is:
		/// <code>
		/// |---------------------|
		/// | Content             |
		/// |---------------------|
		/// | Footer              |
		/// |---------------------|
		/// </code>
		/// In code wise, the content is a control inside the flyout panel's display area.
		/// </remarks>
		public Control Content {
			get {
				// The content is by rule the first child control, and SetContent clears all
				// children before adding, so at most one control is expected here.
				if (Controls.Count == 0) {
					return null;
				}
				return Controls[0];
			}
			set {
				SetContent(value);
			}
		}
		/// <summary>Raised when the content has changed.</summary>
		public event EventHandler ContentChanged;

		/// <summary>Gets/sets whether the flyout tooltip is pinned or not.</summary>
		public bool IsPinned {
			get {
				return mPinned;
			}
			set {
				if (mPinned != value) {
					mPinned = value;
					OnPinned(EventArgs.Empty);
				}
			}
		}
		/// <summary>Raised when the pin status has changed.</summary>
		public event EventHandler Pinned {
			add {
				this.Events.AddHandler(msPinnedEventObject, value);
			}
			remove {
				this.Events.RemoveHandler(msPinnedEventObject, value);
			}
		}
		#endregion

		#region Internal methods -------------------

		/// <summary>Shows the flyout panel and launch it from the owner control.</summary>
		/// <param name="owner">The control to activate a flyout window.</param>
		/// <remarks>
		/// Normally called by owner control, i.e developer
		/// </remarks>
		public void ShowFlyout(Control owner) {
			// Refresh our location.
			Location = mLocation;

			// Check
			if (!Visible) {
				// The owner form is hooked only when going from hidden to shown, so repeated
				// ShowFlyout calls on a visible panel do not reassign the native handle.
				EnsureWireOwnerForm();
			}
			// Show on top of its owner and prevent stealing input focus.
			Win32.ShowNoActivate(this, owner);
		}
		/// <summary>Hides this flyout panel and restores the focus to its previous control.</summary>
		/// <remarks>
		/// Normally called by this flyout panel when a deactivation occurs.
		/// </remarks>
		public void HideFlyout() {
			// If the flyout panel holds the focus, activate the owner form so that
			// the flyout panel will lose its focus.
			if (Owner != null && ContainsFocus) {
				// Activating the owner first moves focus out of this window before it is hidden,
				// so focus is not left on a hidden form.
				Owner.Activate();
			}
			// Hide the flyout window
			this.Hide();

			// Release our support-ref to original owner control.
			Owner = null;

			// Unhook our window procedure...
			EnsureUnwireOwnerForm();
		}
		/// <summary>Calculates the size of this flyout panel.</summary>
		/// <returns>A new size calculated by this flyout panel.</returns>
		public Size CalcSize() {
			// Forcing layout first makes the returned Size reflect the current content and padding
			// rather than a pending state.
			PerformLayout();
			return Size;
		}
		/// <summary>Sets the location (in screen coordinate) of this flyout pane.</summary>
		/// <param name="ptScreen">The location to be set, in screen coordinates.</param>
		public void SetLocation(Point ptScreen) {
			// The location is only stored here; it is applied on the next ShowFlyout, so calling
			// this on a visible panel does not move it.
			mLocation = ptScreen;
		}
		#endregion

		#region Protected methods ------------------

		/// <summary>Gets/sets a boolean value indicating whether painting is frozen (i.e. blocked) or not.</summary>
		/// <value>True if painting is blocked; otherwise false.</value>
		protected bool FreezePainting {
			get {
				return mPaintFrozen > 0;
			}
			set {
				// Freezing is counted, so nested freezes need matching unfreezes. Only the first
				// freeze sends WM_SETREDRAW off, and only while a visible handle exists; otherwise
				// the count is not raised.
				if (value && IsHandleCreated && Visible)
					if (mPaintFrozen++ == 0) {
						Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 0, 0);
					}

				if (!value) {
					// Unfreezing an unfrozen panel is ignored, so the counter never goes below
					// zero.
					if (mPaintFrozen == 0) {
						return;
					}

					if (--mPaintFrozen == 0) {
						// Redraw is turned back on only when the last freeze is released, and then
						// the form and its children are invalidated so the skipped painting
						// happens.
						Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 1, 0);
						Invalidate(true);
					}
				}
			}
		}

		/// <summary>Raises the content changed event.</summary>
		/// <param name="args">An EventArgs object with event data.</param>
		/// <remarks>
		/// <para>The default implementation of this method will simply raise this event.</para>
		/// </remarks>
		protected virtual void OnContentChanged(EventArgs args) {
			if (ContentChanged != null) {
				ContentChanged(this, args);
			}
		}

		/// <summary>Gets a value indicating whether the window is always shown without activation.</summary>
		protected override bool ShowWithoutActivation {
			get {
				return true;
			}
		}
		#endregion

		#region Private methods --------------------

		/// <summary>Sets the specified control as the content of the flyout panel.</summary>
		/// <param name="content">The control to show, or null to clear the content.</param>
		private void SetContent(Control content) {
			// Preset size...
			if (content != null) {
				// The client size is set before the control is added so the form already fits the
				// content plus padding; e.g. content 200x100 with padding 2,2,2,13 gives a client
				// size of 204x115.
				ClientSize = new Size(
					content.Size.Width + Padding.Left + Padding.Right,
					content.Size.Height + Padding.Top + Padding.Bottom);
			}
            FreezePainting = true;
			SuspendLayout();
			// Clearing removes the previous content without disposing it, so the caller keeps
			// ownership of the old control.
			Controls.Clear();

			// Add into the context.
			if (content != null) {
				content.SuspendLayout();
				content.Margin = new Padding(0);
				this.Controls.Add(content);
				content.ResumeLayout();

				// ContentChanged is raised only when a control was added; clearing to null raises
				// nothing.
				OnContentChanged(EventArgs.Empty);
			}

			// Done.
			ResumeLayout(true);
            FreezePainting = false;
		}
		/// <summary>OnLayout override.</summary>
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);

			// Let our content stay allways fills us with our padding...
			if (Content != null) {
				// Layout stretches the content to fill the client area inside the padding, so the
				// footer padding stays uncovered.
				Content.Location = new Point(Padding.Left, Padding.Top);
				Content.Size = new Size(
					ClientSize.Width - Padding.Left - Padding.Right,
					ClientSize.Height - Padding.Top - Padding.Bottom);
			}
		}

		/// <summary>Raises the Pinned event.</summary>
		/// <param name="e">An EventArgs object with event data.</param>
		protected virtual void OnPinned(EventArgs e) {
			EventHandler pinned = Events[msPinnedEventObject] as EventHandler;
			if (pinned != null) {
				pinned.Invoke(this, e);
			}
		}
		/// <summary>OnClosing override.</summary>
		protected override void OnClosing(CancelEventArgs e) {

			// Dismiss!
			HideFlyout();
			// A user close is cancelled and turned into a hide, so the instance survives and can
			// be shown again.
			e.Cancel = true;

			base.OnClosing(e);
		}
		/// <summary>OnFormClosing override.</summary>
		protected override void OnFormClosing(FormClosingEventArgs e) {
			// Only a user close is kept as a hide; owner close, application exit and shutdown
			// let the form close.
			if (e.CloseReason != CloseReason.UserClosing) {
				e.Cancel = false;
			}
			base.OnFormClosing(e);
		}

		#region Owner-flyout-panel tie/untie stuff...
		/// <summary>Wire our owner for minimize/restore events...</summary>
		private void EnsureWireOwnerForm() {
			Form ownerform = mOwner.FindForm();
			// If the owner form has no handle yet, nothing is hooked and the panel will not follow
			// minimize or restore.
			if (ownerform != null && ownerform.IsHandleCreated) {
				mOwnerFormNativeWindow.AssignHandle(ownerform.Handle);
			}
		}
		/// <summary>Unwire our event registration...</summary>
		private void EnsureUnwireOwnerForm() {
			mOwnerFormNativeWindow.ReleaseHandle();
		}

		/// <summary>This is our native window procedure for owner, that enables our 
		/// flyout window to be hidden and shown again together with its owner form.</summary>
		private void OwnerWndProc(ref Message m) {
			// WM_SHOWWINDOW with an lParam status tells an owned window that its owner is being
			// hidden or shown again.
			if (m.Msg == kWmShowWindow) {
				if (IsMinimizeCommand(ref m)) {
					MinimizeWindow();
				}
				if (IsRestoreCommand(ref m)) {
					RestoreWindow();
				}
			}
		}
		/// <summary>Gets whether the owner form is being shown again.</summary>
		private bool IsRestoreCommand(ref Message m) {
			return m.LParam.ToInt32() == kSwParentOpening;
		}

		/// <summary>Gets whether the owner form is being minimized.</summary>
		private bool IsMinimizeCommand(ref Message m) {
			return m.LParam.ToInt32() == kSwParentClosing;
		}
		/// <summary>To handle form restore, we show ourselves back again.</summary>
		private void RestoreWindow() {
			if (IsHandleCreated) {
				// SW_SHOWNORMAL also activates the window, unlike the no-activate show used by
				// ShowFlyout.
				Win32.ShowWindow(Handle, kSwShowNormal);
			}
		}

		/// <summary>To handle form minimized, we hide ourselves.</summary>
		private void MinimizeWindow() {
			if (IsHandleCreated) {
				Win32.ShowWindow(Handle, Win32.SW_HIDE);
			}
		}
		#endregion

		#endregion


		#region Helper classes ---------------------

		/// <summary>Provides an extended window for our owner form.</summary>
		private class OwnerFormNativeWindow : NativeWindow {
			private FlyoutPanelBase mFlyout;
			public OwnerFormNativeWindow(FlyoutPanelBase flyout) {
				mFlyout = flyout;
			}
			protected override void WndProc(ref Message m) {
				// Messages are only observed here; they always continue to the owner form's own
				// procedure.
				mFlyout.OwnerWndProc(ref m);
				base.WndProc(ref m);
			}
		}
		#endregion

		#region Fields -----------------------------

		/// <summary>Stores the events object for the Pinned event...</summary>
		private static readonly object msPinnedEventObject = new object();

		/// <summary>The WM_SHOWWINDOW window message.</summary>
		private const int kWmShowWindow = 0x0018;
		/// <summary>WM_SHOWWINDOW status: the owner window is being minimized.</summary>
		private const int kSwParentClosing = 1;
		/// <summary>WM_SHOWWINDOW status: the owner window is being restored.</summary>
		private const int kSwParentOpening = 3;
		/// <summary>ShowWindow command that activates and displays the window.</summary>
		private const int kSwShowNormal = 1;

		int mPaintFrozen = 0;

		Point mLocation;

		/// <summary>Stores our owner control.</summary>
		private Control mOwner;
		/// <summary>Stores the boolean flag about pinning status.</summary>
		private bool mPinned = false;
		/// <summary>Stores the native window hooked to the form that owns the flyout panel.</summary>
		private OwnerFormNativeWindow mOwnerFormNativeWindow;

		#endregion
	}
}

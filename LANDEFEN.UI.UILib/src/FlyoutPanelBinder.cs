using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
  // File created during 12.0 dev

  /// <summary>
  /// Controls the interaction between the presentation and logic layers of the flyout panel
  /// </summary>
  public class FlyoutPanelBinder : AFlyoutBinderBase
  {
    /// <summary>
    /// Creates a new instance of the FlyoutPanelBinder contolling the given flyout panel
    /// </summary>
    /// <param name="owner">The owner</param>
    /// <param name="flyoutPanel">The flyout panel</param>
    public FlyoutPanelBinder(IFlyoutOwner owner, FlyoutPanelBase flyoutPanel) : base(owner, flyoutPanel)
    {
      // The pan mode is matched by full type name because its type cannot be referenced here;
      // IsPanTool compares against this string while walking base types.
      this.mPanBaseModeType = "LANDEFEN.PlugIns.CaltetroUI.Tools.Pan.PanBaseMode";
      // create the message filter used to dismiss the flyout panel
      mDismissFilter = new FlyoutDismissMessageFilter(owner.GetOwnerControl(), flyoutPanel);
      //...and add it
        Application.AddMessageFilter(mDismissFilter);

      // handle modality changes
      Application.EnterThreadModal += Application_EnterThreadModal;
      // Every subscription made here is undone in Dispose; these are static events, so a missed
      // unsubscribe keeps this binder alive and still reacting after disposal.
      Application.LeaveThreadModal += Application_LeaveThreadModal;

      // handle tool changes
      LANDEFEN.ToolAPI.ATool.ActiveToolChanged += ATool_ActiveToolChanged;
      
      
      // handle the flyout being made visible
      FlyoutPanel.VisibleChanged += flyoutPanel_VisibleChanged;
      // handle the flyout being activated
      FlyoutPanel.Activated += flyoutPanel_Activated;

      // Pinned only acts on a change, so this call does nothing if the filter already auto-closes
      // on leave; it does not force a PinnedChanged event.
      Pinned = false;
    }


    /// <summary>
    /// Property that gets or sets whether the flyout panel is pinned
    /// </summary>
    public bool Pinned
    {
      get
      {
        // Pinned is stored only as the filter's auto-close flag, inverted, so the filter and this
        // property can never disagree.
        return !mDismissFilter.AutoCloseOnMouseLeave;
      }

      set
      {        
        // The panel flag and the event are touched only on a real change, so setting the same
        // value twice raises PinnedChanged once.
        if( mDismissFilter.AutoCloseOnMouseLeave != ( !value ) )
        {
          // invert the logic
          mDismissFilter.AutoCloseOnMouseLeave = !value;
          // The panel's own flag is kept in step so the mouse move handler can test
          // FlyoutPanel.IsPinned without going through the filter.
          FlyoutPanel.IsPinned = value;
          OnPinnedChanged( EventArgs.Empty );
        }
      }
    }
    
    /// <summary>
		/// Event which is fires when the pinned state has changed
		/// </summary>
		public event EventHandler PinnedChanged
		{
			add { Events.AddHandler(msPinnedEventObject ,value); }
			remove { Events.RemoveHandler(msPinnedEventObject ,value); }
		}

    /// <summary>
		/// Property that gets the flyout panel as a strongly typed value
		/// </summary>
    // used both internally and by the unit tests
    protected FlyoutPanelBase FlyoutPanel
    {
      get
      {
        return (FlyoutPanelBase)this.FlyoutContainer;
      }
    }


    /// <summary>
    /// Handler for when the thread exits modal state to prevent the flyout window from auto closing when the modality is restored
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    private void Application_LeaveThreadModal(object sender, System.EventArgs e)
    {
      // allow auto closing
      mDismissFilter.Enabled = true;
    }

    /// <summary>
    /// Handler for when the thread goes modal to turn of the auto dismissing when modal. 
    /// Prevents the flyout from closing when the user moves the mouse over other elements of the UI while a dialog is displayed.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    private void Application_EnterThreadModal(object sender, System.EventArgs e)
    {
      // turn off auto closing because command dialogs are not associated with a tool
      mDismissFilter.Enabled = false;
    }


    /// <summary>
		/// Displays the flyout
		/// </summary>
		/// <param name="tool">The tool that the flyout is associated with</param>
    /// <param name="autoClose">Flag indicating whether to automatically close the flyout</param>
    public void ShowFlyout( ToolInfo tool, bool autoClose )
    {
      // The tool is recorded even when null, so a later delayed show for an older tool fails the
      // tool == mCurrentToolInfo check and is dropped.
      mCurrentToolInfo = tool;

      // make sure the filter knows about the new tool
      mDismissFilter.SetCurrentTool( tool );

      if( mCurrentToolInfo != null )
      {
        ShowFlyoutInternal( mCurrentToolInfo );
        // ShowFlyoutInternal always unpins first, so pinning must come after it; in the other
        // order an autoClose of false would be undone.
        Pinned = !autoClose;
      }
    }

    /// <summary>
    /// IDisposable dispose method. Clean up the flyout panel here as well.
    /// </summary>
    /// <param name="disposing">Flag indicating whether this is called by Dispose()</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // The filter is disposed before it is removed from the application's filter list; both
        // happen only when disposing is true, never from a finalizer.
        mDismissFilter.Dispose();
        // ...unsubscribe handlers
        FlyoutPanel.VisibleChanged -= flyoutPanel_VisibleChanged;
        FlyoutPanel.Activated -= flyoutPanel_Activated;

        ATool.ActiveToolChanged -= ATool_ActiveToolChanged;

        Application.RemoveMessageFilter( mDismissFilter );        
        Application.EnterThreadModal -= Application_EnterThreadModal;
        Application.LeaveThreadModal -= Application_LeaveThreadModal;
      }

      base.Dispose( disposing );

      // Set after base cleanup so a timer tick still queued on the message loop sees it and
      // returns without showing the panel.
      this.mDisposed = true;
    }

    /// <summary>
    /// Method that fires the PinnedChanged event
    /// </summary>
    /// <param name="e">The event arguments</param>
    protected virtual void OnPinnedChanged( EventArgs e )
    {
      // Handlers live in the shared Events list under a static key, so one key object serves every
      // instance.
      EventHandler eh = Events[msPinnedEventObject] as EventHandler;
      if( eh != null )
      {
        eh( this, e );
      }
    }
    
    /// <summary>
    /// Event handler for the mouse moving over the flyout owner. Hides/shows the flyout panel depending on what tool is under the mouse
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">The mouse event arguments</param>
    /// 
    // have to override because in our case we do not want to dismiss the flyout until it loses
    // focus
    protected override void FlyoutOwnerMouseMoveHandler( object sender, MouseEventArgs e )
    {
      // Ensure we only get one mouse move message per mouse move. 
      // We seem to be receiving extra mouse moves sporattically which dont actually movethe mouse cursor.
      if( mLastCursorPosition == Cursor.Position )
      {
        // Repeated moves at the same cursor position are ignored so that an unmoved mouse never
        // restarts the popup delay.
        return;
      }
      mLastCursorPosition = Cursor.Position;

      Form activeForm = Form.ActiveForm;
      // Moves are ignored while the active form is not the top-level form or owned by it, so
      // another window never opens a flyout. Mono under X takes the active form from the window
      // manager, so with none there is no active form at all.
      if( activeForm != null && !IsOurForm( activeForm ) ) 
      {
        return;
      }

      // Find the tool that was displayed where the mouse passed over:
      ToolInfo toolUnderMouse = FlyoutOwner.QueryTool( e );
      // Only a change of tool under the mouse does anything; staying over the same button leaves
      // the timer and the visible panel as they are.
      if( mCurrentToolInfo != toolUnderMouse )
      {
        Control flyoutOwnerControl = this.FlyoutOwner.GetOwnerControl();
        // Workaround for Artf524605
        // If the flyout panel is visible, then we're moving from one toolbar button to another; and the
        // flyout panel is currently pinned (visible due to a click); it means the user click on another
        // tool to show new flyout. To allow mouse wheel scroll works on flyout panel then, we need remove
        // focus from the panel.
        if ( flyoutOwnerControl != null  && !flyoutOwnerControl.IsDisposed && FlyoutPanel.Visible && FlyoutPanel.IsPinned )
        {
          // Focus is taken back from a pinned, visible panel when moving to another button so that
          // mouse wheel scrolling reaches the new flyout.
          flyoutOwnerControl.Focus();
        }

        // Any pending show for the previous tool is cancelled before the next one is scheduled, so
        // at most one timer is ever live.
        StopTimer();

        // set the current tool here as we remove messages afterwards
        mDismissFilter.SetCurrentTool( toolUnderMouse );

        int timeout = kInitialPopupDelay;

        mCurrentToolInfo = toolUnderMouse;

        // A null tool means the mouse is over empty space: nothing is scheduled, and the current
        // tool becomes null.
        if( mCurrentToolInfo != null )
        {
          DelayedShowFlyoutInternal( mCurrentToolInfo, timeout );
        }
        return;
      }      
    }
    
    private bool IsOurForm( Form form )
    {
      // find the top most form in thsi chain
      while( form != null && form != App.TopLevelForm )
      {
        // Walks the Owner chain up; a form owned, at any depth, by the top-level form counts as
        // ours. A chain that ends without it yields null and false.
        form = form.Owner;
      }

      return form == App.TopLevelForm;
    }

    /// <summary>
    /// Hides the flyout panel when the mouse leaves the MainToolWindow client area
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    protected override void FlyoutOwnerMouseLeaveHandler( Object sender, System.EventArgs e )
    {
      // The timer is stopped before the base handler so a pending delayed show cannot open the
      // panel after the mouse has left.
      StopTimer();
      
      base.FlyoutOwnerMouseLeaveHandler( sender, e );
      
      // Clearing the tool makes a tick that is already queued fail its tool comparison, and makes
      // re-entering the same button count as a change.
      mCurrentToolInfo = null;
    }

    /// <summary>
    /// Show the flyout panel associated with the specified tool
    /// </summary>
    /// <param name="tool">The tool</param>
    private void ShowFlyoutInternal( ToolInfo tool )
    {
        // Fill the flyout panel with the tool flyout
      FlyoutOwner.FillFlyout( tool, FlyoutContainer );
      
      // because we don't know the active viewport while constructing the message filter, make sure everything is updated here
      mDismissFilter.SetViewport( App.ActiveViewport );

      // make sure it's unpinned so it gets hidden when we want it hidden
      Pinned = false;

      // Show the flyout panel
      FlyoutPanelShowHelper.ShowFlyoutPanel( FlyoutOwner.GetOwnerControl(), FlyoutPanel, FlyoutOwner.GetFlyoutAnchorStyle( tool ) );
    }

    /// <summary>
    /// Show the flyout panel associated with the specified tool after the specified delay
    /// </summary>
    /// <param name="tool">The tool</param>
    /// <param name="delay">The delay in milliseconds</param>
    private void DelayedShowFlyoutInternal( ToolInfo tool, int delay )
    {
      Timer timer = new Timer();
      timer.Interval = delay;
      timer.Tick += new EventHandler( DelayShowFlyoutTimerTickHandler );
      // The tool is tagged on the timer so the tick can tell whether the mouse is still over the
      // tool it was started for.
      timer.Tag = mCurrentToolInfo;
      timer.Start();
      mTimer = timer;
    }

    /// <summary>
    /// Stop the popup flyout timer
    /// </summary>
    private void StopTimer()
    {
      if( mTimer != null )
      {
        mTimer.Stop();
        // The timer is only stopped and released, not disposed, and its Tick handler stays
        // attached.
        mTimer = null;
      }
    }

    /// <summary>
    /// Event handler for the popup flyout timer
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void DelayShowFlyoutTimerTickHandler( object sender, EventArgs e )
    {
      // The timer stops first so a show happens once per schedule, even when the tick turns out to
      // be stale.
      StopTimer();

      if( mDisposed )
      {
        return;
      }

      Timer timer = (Timer)sender;
      ToolInfo tool = timer.Tag as ToolInfo;
      if( tool == null )
      {
        return;
      }

      // Reference comparison: if the mouse moved to another tool or left during the delay, nothing
      // is shown.
      if( tool == mCurrentToolInfo )
      {
        ShowFlyoutInternal( tool );
      }
    }

    /// <summary>
    /// Event handler for the mouse wheel over the flyout owner. Hides/shows the flyout panel depending on what tool is under the mouse
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">The mouse event arguments</param>
    /// 
    // have to override because in our case we do not want to dismiss the flyout until it loses
    // focus
    protected override void FlyoutOwnerMouseWheelHandler( object sender, MouseEventArgs e )
    {
      // make sure this happens on a tick, because we may veyr well be inside a setactivexxx
      // that gets called in response to the mouse wheel, and if that is the case, the whole app
      // locks up indefinitely.
      FlyoutOwner.GetOwnerControl().BeginInvoke( (MethodInvoker)( () => { FlyoutOwnerMouseMoveHandler( sender, e ); } ) );
    }

    /// <summary>
    /// Handler for when the active tool changed so that we look for a pan tool and setup the sticky keys
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    private void ATool_ActiveToolChanged( object sender, ActiveToolChangedEventArgs e )
    {
      // Shortcut keys are kept only for pan tools; any other tool clears them, and a null new tool
      // leaves them unchanged.
      if( mDismissFilter != null && e.NewTool != null )
      {
        if( IsPanTool( e.NewTool ) )
        {
          // get the action id
          String actionID = ( (ActionProviderClassDesc)e.NewTool.ClassDesc ).ActionID;
          if( !String.IsNullOrEmpty( actionID ) )
          {
            // An empty action id leaves the previous StickyKeys in place rather than clearing
            // them.
            mDismissFilter.StickyKeys = GetShortcutKeysForAction( actionID );
          }
        }
        else
        {
          mDismissFilter.StickyKeys = null;
        }
      }
    }

    /// <summary>
    /// Handler for when the flyout becomes visible to make everything else pinned
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    private void flyoutPanel_VisibleChanged( object sender, EventArgs e )
    {
      if( this.FlyoutPanel.Visible )
      {
        // A newly shown panel always starts unpinned; it becomes pinned only when it is activated.
        this.Pinned = false;
      }
    }

    /// <summary>
    /// Handler for when the flyout becomes active to make it pinned
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    private void flyoutPanel_Activated( object sender, EventArgs e )
    {
      this.Pinned = true;
    }

    private bool IsPanTool( ATool tool )
    {
      // we search through the inheritance hierarchy as our pan modes and corner pan modes don't
      // subclass from a common entity apart from CommandMode
      bool isPanTool = false;
      Type ourType = tool.CommandMode.GetType();
      // Stops at Object, so the whole chain of CommandMode types is searched; pan modes share no
      // closer common base type.
      while( ourType != typeof( System.Object ) )
      {
        // type not available for comparison via typeof()
        if( ourType.ToString() == this.mPanBaseModeType )
        {
          isPanTool = true;
          break;
        }

        ourType = ourType.BaseType;
      }

      return isPanTool;
    }
    
    private Keys[] GetShortcutKeysForAction( String actionName )
    {
      List<Keys> keys = new List<Keys>();
      AActionItem action = Core.ActionManager[ actionName ];
      if( action != null )
      {
        foreach( WeakReference reference in action.ActionUIControls )
        {
          // Controls are held by weak reference; collected targets and non-shortcut controls are
          // skipped, so the result may be empty but never null.
          AShortcut shortcut = reference.Target as AShortcut;
          if( shortcut != null )
          {
            keys.Add( shortcut.Key );
          }
        }
      }

      return keys.ToArray();
    }
    
    
    // Events
		private static readonly object msPinnedEventObject = new object();
		
    // Delay until a flyout window "knocks on your door", in milliseconds
    const int kInitialPopupDelay = 100;

    // Last known cursor position
    System.Drawing.Point mLastCursorPosition;

    // Initial popup delay timer
    Timer mTimer = null;

    // Whether the view has been disposed
    bool mDisposed = false;

    // Tool currently under the mouse
    ToolInfo mCurrentToolInfo = null;

    // message filter which handles how messages are filtered against our flyout instance
    FlyoutDismissMessageFilter mDismissFilter;

    // Type of the pan command mode
    private String mPanBaseModeType;
	}
}

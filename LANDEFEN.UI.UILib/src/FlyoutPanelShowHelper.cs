using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
  // file created during 12.0 dev

  /// <summary>
  /// Helper class for placing FlyoutPanel windows
  /// </summary>
  public class FlyoutPanelShowHelper
  {
    #region Public methods
    /// <summary>
    /// Shows the given flyout panel at the specified location
    /// </summary>
    /// <param name="owner">The owner</param>
    /// <param name="panel">The panel to be increased</param>
    /// <param name="anchorStyle">The anchor style</param>
    public static void ShowFlyoutPanel( Control owner, FlyoutPanelBase panel, FlyoutPanelAnchorStyle anchorStyle )
    {
      if( owner == null || panel == null )
      {
        return;
      }

      // set the resize position
      FlyoutPanel extendablePanel = panel as FlyoutPanel;
      if( extendablePanel != null )
      {
        // Only the FlyoutPanel subclass has a footer and grip, so any other FlyoutPanelBase skips
        // this step.
        SetFlyoutPanelFooterAndGripLocation( extendablePanel, anchorStyle.AnchorDirection );
      }

      // force the size of the panel to show according to its size and anchor style
      Point location = CalculatePanelLocation( panel, anchorStyle );
      // The location is worked out from the panel's current size, so any resize must happen before
      // this call.
      panel.SetLocation( location );
      // and show it
      panel.ShowFlyout( owner );
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The working area that the control should be confined within.
    /// </summary>
    /// This takes into account multiple monitors
    public static Rectangle WorkingArea {
      get 
      {
        Rectangle primaryScreen = System.Windows.Forms.SystemInformation.WorkingArea;
        int top = primaryScreen.Top;
        int bottom = primaryScreen.Bottom;
        int left = primaryScreen.Left;
        int right = primaryScreen.Right;
      
        Rectangle virtualScreen = System.Windows.Forms.SystemInformation.VirtualScreen;

        // With more than one monitor the area becomes the bounding box of every working area,
        // which may take in gaps no monitor covers.
        if( virtualScreen != System.Windows.Forms.Screen.PrimaryScreen.Bounds ) {
          // we are in a dual monitor environment:
          foreach( System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens ) {
            // Example: a 1920 wide primary at 0 and a second monitor to its left at -1280 give
            // left -1280, right 1920, width 3200.
            left = Math.Min(screen.WorkingArea.Left , left);
            right = Math.Max(screen.WorkingArea.Right , right);
            top = Math.Min(screen.WorkingArea.Top , top);
            bottom = Math.Max(screen.WorkingArea.Bottom , bottom);
          }
          // now create the merged working area
          primaryScreen = new Rectangle(left , top , right - left , bottom - top);
        }
        return primaryScreen;
      }
    }
    
    /// <summary>
    /// Set the location of then sizing grips and where the footer is located depending on the anchor position
    /// </summary>
    /// <param name="panel">The panel</param>
    /// <param name="direction">The anchor direction</param>
    private static void SetFlyoutPanelFooterAndGripLocation( FlyoutPanel panel, AnchorDirection direction )
    {
      // An unknown direction leaves the footer and grip as they were.
      switch( direction )
      {
        case AnchorDirection.NorthEast:
          panel.FooterInBottom = false;
          panel.GripOnLeft = false;
          break;

        case AnchorDirection.NorthWest:
          panel.FooterInBottom = false;
          panel.GripOnLeft = true;
          break;

        case AnchorDirection.SouthWest:
          panel.FooterInBottom = true;
          panel.GripOnLeft = true;
          break;

        case AnchorDirection.SouthEast:
          panel.FooterInBottom = true;
          panel.GripOnLeft = false;
          break;
      }
    }

    /// <summary>
    /// Calculates the point at which to display the panel
    /// </summary>
    /// <param name="panel">The panel to be increased</param>
    /// <param name="anchorStyle">The direction with respect to the anchor point of the panel</param>
    /// <returns>the point at which to then display the panel</returns>
    private static Point CalculatePanelLocation( Control panel, FlyoutPanelAnchorStyle anchorStyle )
    {
      // The direction says which corner of the panel touches the anchor: for UpLeft the panel's
      // bottom-right corner sits on the anchor.
      Point anchor = anchorStyle.AnchorPoint;
      Point location = Point.Empty;
      Rectangle workingArea = FlyoutPanelShowHelper.WorkingArea;

      switch( anchorStyle.AnchorDirection )
      {
        case AnchorDirection.NorthEast:
          {
            // Example: anchor Y 500 and height 200 put the top at 300, so the bottom edge touches
            // the anchor.
            int y = anchor.Y - panel.Height;
            location = new Point( anchor.X, y );
          }
          break;

        case AnchorDirection.NorthWest:
          {
            int x = anchor.X - panel.Width;
            int y = anchor.Y - panel.Height;
            location = new Point( x,y );
          }
          break;

        case AnchorDirection.SouthWest:
          {
            int x = anchor.X - panel.Width;
            location = new Point( x, anchor.Y );
          }
          break;

        case AnchorDirection.SouthEast:
          {
            location = anchor;
          }
          break;
      }

      // adjust to keep on screen
      if( location.Y < workingArea.Top )
      {
        location.Y = workingArea.Top;
      }
      // Checked after the top clamp, so a panel taller than the working area ends up with its
      // bottom aligned and its top off screen.
      if( location.Y + panel.Height > workingArea.Bottom )
      {
        location.Y = workingArea.Bottom - panel.Height;
      }

      return location;
    }

    /// <summary>
    /// Resizes the panel to have a size within the given bounds
    /// </summary>
    /// <param name="panel">The panel to be increased</param>
    /// <param name="style">The point to use for maximum extent</param>
    /// <param name="position">The position about which to calculate the extent of the screen</param>
    private static void Resize( Control panel, FlyoutPanelAnchorStyle style, Point position )
    {
      // Every size is clipped against the anchor on the side the panel opens toward and against
      // the working area on the other side.
      Point anchor = style.AnchorPoint;
      Rectangle workingArea = FlyoutPanelShowHelper.WorkingArea;

      // to prevent flicker during resize, we call suspend layout AFTER setVisibiltyCore and updateLayoutSize have been called so that
      // any layout initialization is done via suspend/resume layout
      panel.SuspendLayout();
      switch( style.AnchorDirection )
      {
        case AnchorDirection.NorthEast:
          {
            // clip any width needed to ensure all is visible
            if( workingArea.Right - position.X < panel.Width )
            {
              // Example: right edge 1920 and position X 1700 limit the width to 220; a position
              // past the edge gives a negative width.
              panel.Width = workingArea.Right - position.X;
            }

            // clip any height needed to ensure all is visible
            if( anchor.Y - position.Y < panel.Height )
            {
              panel.Height = anchor.Y - position.Y;
            }
          }
          break;

        case AnchorDirection.NorthWest:
          {
            // clip any width needed to ensure all is visible
            if( anchor.X - position.X < panel.Width )
            {
              panel.Width = anchor.X - position.X;
            }

            // clip any height needed to ensure all is visible
            if( anchor.Y - position.Y < panel.Height )
            {
              panel.Height = anchor.Y - position.Y;
            }
          }
          break;

        case AnchorDirection.SouthWest:
          {
            // clip any width needed to ensure all is visible
            if( anchor.X - position.X < panel.Width )
            {
              panel.Width = anchor.X - position.X;
            }

            // clip any height needed to ensure all is visible
            if( workingArea.Bottom - position.Y < panel.Height )
            {
              panel.Height = workingArea.Bottom - position.Y;
            }
          }
          break;

        case AnchorDirection.SouthEast:
          {
            // clip any width needed to ensure all is visible
            if( workingArea.Right - position.X < panel.Width )
            {
              panel.Width = workingArea.Right - position.X;
            }

            // clip any height needed to ensure all is visible
            if( workingArea.Bottom - position.Y < panel.Height )
            {
              panel.Height = workingArea.Bottom - position.Y;
            }
          }
          break;
      }
      panel.ResumeLayout();
    }
    #endregion
  }
}

/*
 * Builds the strip at the top of a ViewFrame from an optional view switcher, an optional close
 * button and any tools the current view adds. Close either disposes a floating frame's parent or
 * asks the SecondaryView to remove the frame. Dragging a docked frame's strip more than 30 pixels
 * up or down opens a half-transparent preview form that follows the mouse. On release it becomes a
 * CustomControlForm that takes over the view, and the frame is then removed from the
 * SecondaryView. A right click cancels the drag.
 */
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    public class ViewFrameToolbar : AutoLayoutPanel
    {
        public ViewFrameToolbar(ViewFrame vf, bool docked, bool includeCloseButton)
            : base(AutoLayoutPanelStyle.Row)
        {
            OffsetLeft = 2;
            // The switcher appears when the frame has no descriptor, or when the frame is docked
            // and the descriptor allows switching; undocked frames with a descriptor get none.
            if(vf.ClassDesc == null || !(vf.ClassDesc.NoViewSwitcher || docked==false) )
            {
                mViewListButton = new ViewListButton(vf);
                Append(mViewListButton, UIInfo.ColumnWidth(4));
            }
            mViewFrame = vf;

            if (includeCloseButton)
            {
                mCloseButton = new PushButton();
                mCloseButton.Text = "X";
                mCloseButton.Click += new System.EventHandler(CloseHandler);
                AddControlRightTop(mCloseButton, UIInfo.ColumnWidth(1), UIInfo.RowHeight(1));
            }           
        }

        private void CloseHandler(object sender, System.EventArgs args)
        {
            // A floating frame disposes its whole parent, which is the form when the frame sits on
            // a CustomControlForm, taking the frame and view with it.
            if(mViewFrame.IsFloatingView)
            {
                mViewFrame.Parent.Dispose();
                return;
            }

            SecondaryView sv = mViewFrame.Parent as SecondaryView;
            if(sv != null)
            {
                sv.RemoveFrame(mViewFrame);
            }
        }

        public ViewFrame ViewFrame
        {
            get { return mViewFrame; }
        }

        public ViewListButton ViewListButton
        {
            get { return mViewListButton; }
        }

        /// <summary>
        /// Removes every child except the close button and the view switcher. The children are
        /// collected first because removing them while iterating Controls would change the
        /// collection.
        /// </summary>
        internal void ClearCustomTools()
        {
            System.Collections.ArrayList killList = new System.Collections.ArrayList();
            foreach(Control cont in this.Controls)
            {
                if(cont != mCloseButton && cont != mViewListButton)
                {
                    killList.Add(cont);
                }
            }

            foreach(Control cont in killList)
            {
                this.Controls.Remove(cont);
                cont.Dispose();
            }
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
        {
            // Only frames docked in a SecondaryView can be dragged out.
            if(mViewFrame.IsFloatingView)
                return;

            // A right click during a drag releases capture, ends the pending drag and discards the
            // preview.
            if((args.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                if(mFormPreview == null)
                {
                    return;
                }

                Capture = false;
                mStartDrag = false;
                mFormPreview.Dispose();
                mFormPreview = null;
                return;
            }

            // Records the press in screen coordinates and captures the mouse, so move events keep
            // arriving after the pointer leaves the strip.
            mStartPos = PointToScreen( new Point(args.X, args.Y) );
            mStartDrag = true;
            Capture = true;
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs args)
        {
            mStartDrag = false;
            Capture = true;

            // Order matters: the view is handed to the new dialog through SetControl before
            // RemoveFrame disposes this frame.
            if(mFormPreview != null)
            {
                // make dialog and show it
                CustomControlForm dialog = new CustomControlForm();
                dialog.StartPosition = FormStartPosition.Manual;
                dialog.Size = mFormPreview.Size;
                dialog.Location = mFormPreview.Location;
                dialog.SetControl(mViewFrame.View, mViewFrame.ClassDesc);

                ((SecondaryView)mViewFrame.Parent).RemoveFrame(mViewFrame);

                mFormPreview.Dispose();
                mFormPreview = null;

                dialog.Show();
            }
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs args)
        {        
            if(mStartDrag)
            {
                Point cur = PointToScreen( new Point(args.X, args.Y) );
                // Only vertical movement counts. Once it exceeds 30 pixels from the press, the
                // preview opens at the frame's screen position and size.
                if(System.Math.Abs(cur.Y - mStartPos.Y) > 30)
                {
                    mStartDrag = false;
                    mFormPreview = new Form();
                    mFormPreview.StartPosition = FormStartPosition.Manual;
                    mFormPreview.Owner = (Form)TopLevelControl;
                    mFormPreview.Size = mViewFrame.Size;
                    Point pos = mViewFrame.Parent.PointToScreen(mViewFrame.Location);
                    mFormPreview.Location = pos;
                    mFormPreview.Text = mViewFrame.ClassDesc.Name;
                    mFormPreview.Opacity = .5;
                    mFormPreview.ShowInTaskbar = false;
                    mFormPreview.Show();

                    // Resets the reference point so that later moves are measured from here.
                    mStartPos = cur;
                    return;
                }
            }
            if(mFormPreview != null)
            {
                Point pos = PointToScreen( new Point(args.X, args.Y) );
                // The preview moves by the change since the last event, so it keeps its offset
                // from the mouse.
                int deltaX = pos.X - mStartPos.X;
                int deltaY = pos.Y - mStartPos.Y;
                if(deltaX != 0 || deltaY != 0)
                {
                    mFormPreview.Location = new Point(mFormPreview.Location.X + deltaX, mFormPreview.Location.Y + deltaY);
                    mStartPos = pos;
                }
            }
        }

        private Point mStartPos;
        /// <summary>
        /// True from the press until the preview appears or the button is released.
        /// </summary>
        private bool mStartDrag;

        private ViewFrame mViewFrame;
        private ViewListButton mViewListButton;        
        private Form mFormPreview;
        private PushButton mCloseButton;
    }
}

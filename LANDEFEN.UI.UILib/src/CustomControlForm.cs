/*
 * Hosts custom controls in owned floating windows and keeps a global map from each hosted view
 * control to the ViewFrame that wraps it. A CustomControlForm either builds its frame at once from
 * a class descriptor or, through the parameterless constructor, waits for SetControl to wrap an
 * existing control. Both paths add the frame to the form, call ChangeView and then RegisterView.
 * RegisterView stores the view in a static Hashtable and removes it when the view is disposed, and
 * GetViewToolbar and GetViewFrame look frames up by view control.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
    public class CustomControlForm : SmartForm
    {
        /// <summary>
        /// Used for a form that receives its view later through SetControl, so mViewFrame stays
        /// null until then.
        /// </summary>
        public CustomControlForm() : base(false)
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
            Owner = App.TopLevelForm;
            Icon = App.TopLevelForm.Icon;
            Opacity = 1.0;
        }

        /// <summary>
        /// Builds the window from the descriptor alone: ChangeView is passed null, so the frame
        /// creates the view control itself.
        /// </summary>
        public CustomControlForm(ACustomControlClassDesc cd)
        {
            SuspendLayout();

            // allow resizing; do not allow maximize
            if(cd.SmallBorder)
            {
                FormBorderStyle = FormBorderStyle.SizableToolWindow;
            }

            Name = cd.ActionID;
            Text = cd.DialogTitle;

            Opacity = 1.0;

            mViewFrame = new ViewFrame(cd, false, false);

            this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
			this.ClientSize = new System.Drawing.Size(1048, 662);
            Owner = App.TopLevelForm;
            Icon = App.TopLevelForm.Icon;

            // A fixed creation dimension replaces that side of Size, and the free side takes the
            // client size. Example: FixedCreationWidth only, with Width 400, gives a form Size of
            // 400 by 662.
            if(cd.FixedCreationWidth && cd.FixedCreationHeight)
            {
                Size = new System.Drawing.Size(cd.Width, cd.Height);
            }
            else if(cd.FixedCreationWidth)
            {
                this.Size = new System.Drawing.Size(cd.Width, ClientSize.Height);
            }
            else if(cd.FixedCreationHeight)
            {
                this.Size = new System.Drawing.Size(ClientSize.Width, cd.Height);
            }
            mViewFrame.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
            mViewFrame.Location = new System.Drawing.Point(0,0);
            Controls.Add(mViewFrame);
            mViewFrame.ChangeView(cd, null);
            ViewManager.RegisterView(mViewFrame);

            // Set after the form's size is settled so that the frame fills the client area; the
            // four-way anchor keeps it filling the form on resize.
            mViewFrame.Size = ClientSize;

            ResumeLayout();
        }

        /// <summary>
        /// Creates the frame, with a close button, only on the first call. Later calls reuse it,
        /// and ChangeView disposes the previous view before showing cont.
        /// </summary>
        public void SetControl(Control cont, ACustomControlClassDesc cd)
        {
            if(mViewFrame == null)
            {
                mViewFrame = new ViewFrame(cd, false, true);

                mViewFrame.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
                mViewFrame.Location = new System.Drawing.Point(0,0);
                Controls.Add(mViewFrame);
                mViewFrame.Size = ClientSize;
            }

            Name = cd.ActionID;
            Text = cd.DialogTitle;

            mViewFrame.ChangeView(cd, cont);
            ViewManager.RegisterView(mViewFrame);
        }

        public ViewFrame ViewFrame
        {
            get { return mViewFrame; }
        }

        private ViewFrame mViewFrame;
    }

    /// <summary>
    /// Static registry shared by every frame, keyed by the view control rather than by the frame.
    /// </summary>
    public class ViewManager
    {
        public static void RegisterView(ViewFrame frame)
        {
            // Frames without a view are not recorded. Registering the same view again overwrites
            // its entry and attaches another Disposed handler.
            if(frame.View != null)
            {
                msViews[frame.View] = frame;
                frame.View.Disposed += new EventHandler(DisposeHandler);
            }
        }

        private static void DisposeHandler(object sender, EventArgs args)
        {
            msViews.Remove(sender);
        }

        /// <summary>
        /// Returns null when the control maps to no frame or the frame has no toolbar, because
        /// Hashtable indexing yields null for a missing key.
        /// </summary>
        public static ViewFrameToolbar GetViewToolbar(Control cont)
        {
            ViewFrame vf = msViews[cont] as ViewFrame;
            if(vf != null)
            {
                return vf.ViewToolbar;
            }

            return null;
        }

        public static ViewFrame GetViewFrame(Control cont)
        {
            // A missing key gives null here rather than throwing.
            return (ViewFrame)msViews[cont];
        }

        private static System.Collections.Hashtable msViews = new System.Collections.Hashtable();
    }
}

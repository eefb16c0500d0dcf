/*
 * Wraps one control of the split layout for the layout editor. It records the control's bounds in
 * the view's client coordinates and shrinks them by nesting level into an outline, then paints
 * that outline and hover feedback according to the form's current editing state. HitTest must run
 * before Paint or Split, because it stores the mouse point and the border, inside and orientation
 * flags those methods read. Split either wraps a leaf in a new SplittableView that holds it and a
 * numbered empty label, or inserts such a label into an existing view beside the child under the
 * mouse. DeleteControl removes the control and repairs its parent's rubber child or toolbar state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    using LANDEFEN.AppApi;

	class ControlDesc
	{
        /// <summary>
        /// Per-level inset step in pixels for nested outlines; half of it, 4, is the width of the
        /// hit band on each side of an outline edge and the inset of the toolbar-mode frame.
        /// </summary>
        const int kLineWidth = 8;
        /// <summary>
        /// Outlines shorter than this get no diagonal, and Paint stops choosing the split
        /// orientation from the mouse position for them.
        /// </summary>
        const int kMinHeght = 30;
        /// <summary>
        /// Shared across all instances; each new empty label takes the current value and then
        /// increments it, so the first label is suffixed 1.
        /// </summary>
        static int msEmptyCount = 1;
        /// <summary>
        /// Control bounds in the view's client coordinates, grown by the control's margins when it
        /// implements IAutoLayoutControl.
        /// </summary>
        Rectangle mRect;
        Rectangle mDrawRect;

        Control mControl;
        /// <summary>
        /// Nesting depth; only used to cycle the default outline color.
        /// </summary>
        int mLevel;

        /// <summary>
        /// Per-side level counts; each unit moves that side of the drawn outline inward by
        /// kLineWidth.
        /// </summary>
        int mLeftLevel;
        int mRightLevel;
        int mTopLevel;
        int mBottomLevel;

        /// <summary>
        /// Set by HitTest when the mouse lies in the band around any outline edge.
        /// </summary>
        bool mHitBorder;
        /// <summary>
        /// True for a left or right edge hit, or, inside a leaf, when the mouse is above the
        /// top-left to bottom-right diagonal; a true value splits along a horizontal line at the
        /// mouse Y.
        /// </summary>
        bool mHitLeftOrRight;
        bool mIsLeaf;
        bool mHitInside;
        /// <summary>
        /// Last point passed to HitTest, compared against mRect and mDrawRect, so in the same view
        /// coordinates.
        /// </summary>
        int mMouseX;
        int mMouseY;

        SplittableView mView;
        CUIForm.LayoutPanel mLayoutPanel;
        

        /// <summary>
        /// The control must already have a parent, since its location is mapped through that
        /// parent. Example: a control that maps to (10,20) in the view, sized 100x50 with margins
        /// of 2 on every side, gives mRect (8,18,104,54).
        /// </summary>
        public ControlDesc(Control cont, SplittableView sv, CUIForm.LayoutPanel layoutPanel, int leftLevel, int rightLevel, int topLevel, int bottomLevel, int level)
        {
            mView = sv;
            mControl = cont;
            mLayoutPanel = layoutPanel;
            Point p = LocalToView(cont.Location);
            Size s = cont.Size;

            IAutoLayoutControl alc = cont as IAutoLayoutControl;
            if (alc != null)
            {
                p.X -= alc.MarginLeft;
                p.Y -= alc.MarginTop;
                s.Width += alc.MarginLeft + alc.MarginRight;
                s.Height += alc.MarginTop + alc.MarginBottom;
            }


            mRect = new Rectangle(p, s);
            mLevel = level;
            mLeftLevel = leftLevel;
            mRightLevel = rightLevel;
            mTopLevel = topLevel;
            mBottomLevel = bottomLevel;

            ComputeDrawRect();
        }

        void ComputeDrawRect()
        {
            int offset = 4;

            // Left and top move in by 4 plus 8 per level, and width and height shrink by 8 per
            // level on both sides plus 8; e.g. mRect (0,0,100,60) with leftLevel 1 and all other
            // levels 0 gives (12,4,84,52), leaving a 4-pixel inset on the right.
            mDrawRect = new Rectangle(mRect.Left + offset + (mLeftLevel * kLineWidth), mRect.Top + offset + (mTopLevel * kLineWidth), mRect.Width - (mLeftLevel + mRightLevel + 1) * kLineWidth, mRect.Height - (mTopLevel + mBottomLevel + 1) * kLineWidth);
        }

        /// <summary>
        /// States are checked in the order Populate, Delete or Move, Rubber; any other state falls
        /// back to cycling red, green and blue by mLevel, and a negative level gives white because
        /// the C# remainder keeps the sign.
        /// </summary>
        private Color GetColor()
        {
            if (CUIForm.Form.State == CUIState.Populate)
            {
                if (mControl is RowToolbar || mControl is ColumnToolbar)
                    return Color.FromArgb(255, 128, 128);
                else
                    return Color.FromArgb(128, 255, 128);
            }

            if (CUIForm.Form.State == CUIState.Delete || CUIForm.Form.State == CUIState.Move)
            {
                if (mControl is ActionItemButton)
                    return Color.FromArgb(255, 128, 128);
                else
                    return Color.FromArgb(128, 255, 128);
            }

            if (CUIForm.Form.State == CUIState.Rubber)
            {
                if (IsRubber())
                    return Color.FromArgb(255, 0, 255);
                else
                    return Color.FromArgb(50, 200, 50);
            }

            switch (mLevel % 3)
            {
                case 0: return Color.FromArgb(255, 128, 128);
                case 1: return Color.FromArgb(128, 255, 128);
                case 2: return Color.FromArgb(128, 128, 255);
                default: return Color.FromArgb(255, 255, 255);
            }
        }

        /// <summary>
        /// Scales each channel by 1.75 and clamps at 255, e.g. 128 becomes 224 and 200 becomes 255;
        /// the returned color is opaque.
        /// </summary>
        private Color Brighten(Color col)
        {
            float factor = 1.75f;
            int r = (int)(col.R * factor);
            int g = (int)(col.G * factor);
            int b = (int)(col.B * factor);
            if (r > 255) r = 255;
            if (g > 255) g = 255;
            if (b > 255) b = 255;

            return System.Drawing.Color.FromArgb(r, g, b);
        }


        /// <summary>
        /// Expects HitTest to have run for the current mouse point. A true hit suppresses the
        /// inside-of-leaf preview, leaving only a preview from this outline's own border hit.
        /// </summary>
        public void Paint(PaintEventArgs pea, bool hit, bool dragging)
        {
            if (CUIForm.Form.State == CUIState.Populate || CUIForm.Form.State == CUIState.Delete || CUIForm.Form.State == CUIState.Move)
            {
                PaintForToolbarMode(pea, hit, dragging);
                return;
            }


            Color col = GetColor();
            if (mHitBorder)
                col = Brighten(col);
            // The 6-pixel frame is drawn on mDrawRect and brightened while the mouse is on its
            // border.
            Pen p = new Pen(col, 6);
            pea.Graphics.DrawRectangle(p, mDrawRect);
            p.Dispose();

            int offset = kLineWidth / 2;
                       
            // Leaves tall enough get a thin diagonal from top-left to bottom-right; the
            // orientation test below uses the same diagonal.
            p = new Pen(GetColor(), 2);
            if (mIsLeaf && mDrawRect.Height >= kMinHeght)
            {
                pea.Graphics.DrawLine(p, mDrawRect.Left, mDrawRect.Top, mDrawRect.Right, mDrawRect.Bottom);
            }

            // A dashed split preview appears in Split state either on a border hit or when the
            // mouse is inside a leaf and no hit was reported.
            bool showLine = (mHitBorder && CUIForm.Form.State == CUIState.Split);
            if (!hit && mHitInside && mIsLeaf)
            {
                showLine = CUIForm.Form.State == CUIState.Split;
                // While dragging, the orientation from the last paint without a drag is kept.
                if (!dragging)
                {
                    if (mDrawRect.Height < kMinHeght)
                    {
                        mHitLeftOrRight = false;
                    }
                    else
                    {
                        // Compares the mouse slope with the rectangle's diagonal: x/y above
                        // width/height means the point lies above the diagonal. Example: rect
                        // 200x100 with the mouse at (150,30) gives 5.0 > 2.0, so true; at (50,80)
                        // it gives 0.625, so false.
                        int x = mMouseX - mDrawRect.Left;
                        int y = mMouseY - mDrawRect.Top;
                        int rw = mDrawRect.Right - mDrawRect.Left;
                        int rh = mDrawRect.Bottom - mDrawRect.Top;
                        float ratio0 = (float)(x) / (float)(y);
                        float ratio1 = (float)(rw) / (float)(rh);
                        mHitLeftOrRight = ratio0 > ratio1;
                    }
                }
            }

            if (showLine)
            {
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                int x0;
                int y0;
                int x1;
                int y1;

                // True draws a horizontal line across the outline at the mouse Y, otherwise a
                // vertical line at the mouse X; the moving coordinate is clamped to the outline
                // and the fixed ends are inset by 4.
                if (mHitLeftOrRight)
                {
                    x0 = mDrawRect.Left + offset;
                    y0 = mMouseY;
                    if (y0 < mDrawRect.Top)
                        y0 = mDrawRect.Top;
                    if (y0 > mDrawRect.Bottom)
                        y0 = mDrawRect.Bottom;
                    x1 = mDrawRect.Right - offset;
                    y1 = y0;
                }
                else
                {
                    x0 = mMouseX;
                    if (x0 < mDrawRect.Left)
                        x0 = mDrawRect.Left;
                    if (x0 > mDrawRect.Right)
                        x0 = mDrawRect.Right;
                    y0 = mDrawRect.Top + offset;
                    x1 = x0;
                    y1 = mDrawRect.Bottom - offset;
                }
                pea.Graphics.DrawLine(p, x0, y0, x1, y1);
            }
            p.Dispose();
        }

        /// <summary>
        /// True when this control is the child at its AutoLayoutPanel parent's RubberIndex; with
        /// any other parent it is false.
        /// </summary>
        bool IsRubber()
        {
            AutoLayoutPanel parent = mControl.Parent as AutoLayoutPanel;
            if (parent == null)
                return false;
            int index = parent.RubberIndex;
            return (parent.Controls[index] == mControl);
        }

        /// <summary>
        /// Makes this control the rubber child of its AutoLayoutPanel parent; nothing happens for
        /// other parents.
        /// </summary>
        public void SetRubberWindow()
        {
            AutoLayoutPanel parent = mControl.Parent as AutoLayoutPanel;
            if (parent == null)
                return;

            parent.SetRubberControl(mControl as IAutoLayoutControl);
        }

        /// <summary>
        /// Filters which outlines show in the Populate, Delete and Move states, then draws a frame
        /// inset by 4 from mRect and, under the mouse, a filled inner rectangle.
        /// </summary>
        public void PaintForToolbarMode(PaintEventArgs pea, bool hit, bool dragging)
        {
            // Outside Move, only leaves are drawn, except that Delete also draws row and column
            // toolbars that are not leaves.
            if (CUIForm.Form.State != CUIState.Move)
                if (!mIsLeaf)
                    if (!(CUIForm.Form.State == CUIState.Delete && (mControl is RowToolbar || mControl is ColumnToolbar)))
                        return;

            // In Move only action buttons and row or column toolbars qualify, and while an action
            // is being dragged only the toolbars do.
            if (CUIForm.Form.State == CUIState.Move)
                if (!(mControl is ActionItemButton || mControl is ColumnToolbar || mControl is RowToolbar))
                    return;

            if (CUIForm.Form.DraggingAction)
            {
                if (!(mControl is ColumnToolbar || mControl is RowToolbar))
                    return;
            }

            Color col = GetColor();
            if (mHitInside)
                col = Brighten(col);
            Pen p = new Pen(col, 6);
            int offset = kLineWidth / 2;
            Rectangle r = new Rectangle(mRect.Left + offset, mRect.Top + offset, mRect.Width - kLineWidth, mRect.Height - kLineWidth);
            pea.Graphics.DrawRectangle(p, r);
            p.Dispose();

            // The fill goes on a hovered leaf, or on a hovered non-leaf when no leaf is hit, which
            // never applies in Move; it is dark gray in Populate and red otherwise.
            if (mHitInside)
            {
                if (IsLeaf || (!LeafHit() && CUIForm.Form.State != CUIState.Move))
                {
                    Color col2 = (CUIForm.Form.State == CUIState.Populate) ? Color.DarkGray : Color.Red;
                    Brush brush = new SolidBrush(col2);
                    Rectangle r2 = new Rectangle(mRect.Left + kLineWidth, mRect.Top + kLineWidth, mRect.Width - kLineWidth * 2, mRect.Height - kLineWidth * 2);
                    pea.Graphics.FillRectangle(brush, r2);
                    brush.Dispose();
                }
            }
        }

        /// <summary>
        /// Whether any leaf is under the mouse is decided by the layout panel, not by this outline.
        /// </summary>
        bool LeafHit()
        {
            return mLayoutPanel.LeafHit();
        }

        /// <summary>
        /// Records the mouse point, then sets the border, orientation and inside flags; it returns
        /// only whether a border was hit. When dragging outside Move it returns false before
        /// touching the flags, so their previous values remain.
        /// </summary>
        public bool HitTest(int x, int y, bool dragging)
        {
            mMouseX = x;
            mMouseY = y;

            if (dragging && CUIForm.Form.State != CUIState.Move)
                return false;

            // Each edge owns a band 8 pixels wide centred on it; e.g. with mDrawRect.Left at 12, x
            // from 8 to 16 hits the left edge.
            int radius = kLineWidth / 2;

            mHitBorder = false;
            int left1 = mDrawRect.Left - radius;
            int left2 = mDrawRect.Left + radius;

            int right1 = mDrawRect.Right - radius;
            int right2 = mDrawRect.Right + radius;

            int top1 = mDrawRect.Top - radius;
            int top2 = mDrawRect.Top + radius;

            int bottom1 = mDrawRect.Bottom - radius;
            int bottom2 = mDrawRect.Bottom + radius;


            // Left and right edges are tested first, so a corner counts as a left or right hit and
            // sets the horizontal split orientation.
            if (x >= left1 && x <= left2 && y >= top1 && y <= bottom2)
            {
                mHitBorder = true;
                mHitLeftOrRight = true;
            }
            else if (x >= right1 && x <= right2 && y >= top1 && y <= bottom2)
            {
                mHitBorder = true;
                mHitLeftOrRight = true;
            }
            else if (y >= top1 && y <= top2 && x >= left1 && x <= right2)
            {
                mHitBorder = true;
                mHitLeftOrRight = false;
            }
            else if (y >= bottom1 && y <= bottom2 && x >= left1 && x <= right2)
            {
                mHitBorder = true;
                mHitLeftOrRight = false;
            }

            // Toolbar modes treat the whole mRect as inside; other states use only the area
            // between the inner limits of the border bands, inclusive.
            if (CUIForm.Form.State == CUIState.Populate || CUIForm.Form.State == CUIState.Delete || CUIForm.Form.State == CUIState.Move)
                mHitInside = mRect.Contains(x, y);
            else
                mHitInside = (x >= left2) && (x <= right1) && (y >= top2) && (y <= bottom1);

            return mHitBorder;
        }

        /// <summary>
        /// Dispatches by IsLeaf; both paths read the mouse point and orientation stored by HitTest,
        /// and either may show a dialog and return without changing anything.
        /// </summary>
        public void Split(ControlDesc pickedControl)
        {
            if (IsLeaf)
                SplitLeaf(pickedControl);
            else
                SplitView(pickedControl);
        }

        /// <summary>
        /// Linear search of the parent's children; the result is -1 when the control is not among
        /// them. Requires a parent.
        /// </summary>
        int GetIndex()
        {
            for (int i = 0; i < mControl.Parent.Controls.Count; i++)
            {
                if (mControl.Parent.Controls[i] == mControl)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Clears the four anchors only; Break is left as it is.
        /// </summary>
        void ClearFlags(IAutoLayoutControl alc)
        {
            alc.ClearFlag(AutoLayoutControlFlags.AnchorLeft);
            alc.ClearFlag(AutoLayoutControlFlags.AnchorRight);
            alc.ClearFlag(AutoLayoutControlFlags.AnchorTop);
            alc.ClearFlag(AutoLayoutControlFlags.AnchorBottom);
        }

        /// <summary>
        /// Replaces the view's anchors with the control's and adds Break if the control has it, so
        /// the view is anchored as the control was.
        /// </summary>
        void CopyFlags(IAutoLayoutControl alc, SplittableView sv)
        {
            ClearFlags(sv);
            if (alc.TestFlag(AutoLayoutControlFlags.AnchorLeft))
                sv.SetFlag(AutoLayoutControlFlags.AnchorLeft);
            if (alc.TestFlag(AutoLayoutControlFlags.AnchorRight))
                sv.SetFlag(AutoLayoutControlFlags.AnchorRight);
            if (alc.TestFlag(AutoLayoutControlFlags.AnchorTop))
                sv.SetFlag(AutoLayoutControlFlags.AnchorTop);
            if (alc.TestFlag(AutoLayoutControlFlags.AnchorBottom))
                sv.SetFlag(AutoLayoutControlFlags.AnchorBottom);
            if (alc.TestFlag(AutoLayoutControlFlags.Break))
                sv.SetFlag(AutoLayoutControlFlags.Break);
        }

        /// <summary>
        /// Replaces this control in its parent by a new SplittableView that contains the control
        /// and a new numbered empty label, split at the mouse position.
        /// </summary>
        void SplitLeaf(ControlDesc pickedControl)
        {
            bool cancel = false;
            // Asked first so that Cancel leaves the layout untouched.
            bool left = GetSplitSide(ref cancel, pickedControl);
            if (cancel)
                return;

            AutoLayoutPanelStyle style = mHitLeftOrRight ? AutoLayoutPanelStyle.Column : AutoLayoutPanelStyle.Row;
            SplittableView alp = new SplittableView(style);
            CustomControlsManager.RegisterInstance(alp, SplittableViewClassDesc.msCD);

            // The child index is read before removal so the new view can be put back at the same
            // position.
            int index = GetIndex();

            IAutoLayoutControl alc = mControl as IAutoLayoutControl;
            CopyFlags(alc, alp);
            alp.SizeHint = alc.SizeHint;
            alp.LocationHint = alc.LocationHint;

            Control parent = mControl.Parent;
            parent.Controls.Remove(mControl);

            // The control is added again below through one of the view's Add methods, so its old
            // anchors are dropped first.
            ClearFlags(alc);

            V12Label empty = EmptyControlClassDesc.msCD.GetCustomControl() as V12Label;
            CustomControlsManager.RegisterInstance(empty, EmptyControlClassDesc.msCD);
            // The label text is the localized empty text plus the shared counter.
            empty.Text = StringTable.GetString("CUI_Empty") + (msEmptyCount++);
            empty.TextAlign = ContentAlignment.MiddleCenter;
            empty.BorderStyle = BorderStyle.FixedSingle;

            alp.SuspendLayout();


            // The first child, which is the control when left is true and otherwise the empty
            // label, takes a size equal to the mouse offset from mRect along the split axis; e.g.
            // mRect.Top 100 and mouse Y 160 gives 60. The other child is added anchored on all
            // four sides.
            if (mHitLeftOrRight)
            {
                int overlap = mMouseY - mRect.Top;
                alp.AddControlLeftRightTop(left ? mControl : empty as Control, overlap);
            }
            else
            {
                int overlap = mMouseX - mRect.Left;
                alp.AddControlLeftTopBottom(left ? mControl : empty as Control, overlap);
            }

            alp.AddControlLeftRightTopBottom(left ? empty : mControl);
            // Sized to the parent's client area before insertion, then moved to the old child
            // index.
            alp.Size = parent.ClientSize;
            parent.Controls.Add(alp);
            parent.Controls.SetChildIndex(alp, index);
            // When the parent is not a SplittableView, the whole form layout is reinitialized.
            if (!(parent is SplittableView))
                CUIForm.Form.ReInit();

            alp.ResumeLayout();
        }

        /// <summary>
        /// Identifies empty labels by label text starting with the literal Empty; any other control
        /// is not empty.
        /// </summary>
        bool IsEmpty
        {
            get
            {
                V12Label vl = mControl as V12Label;
                if (vl == null)
                    return false;
                return vl.Text.StartsWith("Empty");
            }
        }

        /// <summary>
        /// Returns true to keep the existing control first, on the left or top, and false to put
        /// the new empty label first. If the picked outline is an empty label it returns true
        /// without asking; otherwise Yes gives true, No gives false, and Cancel sets cancel and
        /// returns false.
        /// </summary>
        bool GetSplitSide(ref bool cancel, ControlDesc pickedControl)
        {
            if (pickedControl.IsEmpty)
                return true;

            string msg;
            if (mHitLeftOrRight)
                msg = StringTable.GetString("CUI_Spilt1");
            else
                msg = StringTable.GetString("CUI_Split2");

            string title = StringTable.GetString("CUI_SplitTitle");
            DialogResult result = V12MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
            {
                cancel = true;
                return false;
            }
            return result == DialogResult.Yes ? true : false;
        }

        /// <summary>
        /// If the hit border style is different from the view's style, the control is split as a leaf.
        /// Otherwise an empty control is inserted next to the control under the mouse.
        /// </summary>
        /// <param name="pickedControl"></param>
        void SplitView(ControlDesc pickedControl)
        {
            // A border orientation that does not match the view's own style wraps the whole view
            // through SplitLeaf instead of adding a sibling.
            AutoLayoutPanelStyle style = mHitLeftOrRight ? AutoLayoutPanelStyle.Column : AutoLayoutPanelStyle.Row;
            SplittableView sv = (SplittableView)mControl;
            if (style != sv.Style)
            {
                SplitLeaf(pickedControl);
                return;
            }

            Point prev;
            IAutoLayoutControl alc;
            // The child under the mouse is found before asking, so a miss returns without a
            // dialog.
            int index = FindInsertionIndex(out prev, out alc);
            if (index == -1)
                return;

            bool cancel = false;
            bool left = GetSplitSide(ref cancel, pickedControl);
            if (cancel)
                return;

            V12Label empty = EmptyControlClassDesc.msCD.GetCustomControl() as V12Label;
            CustomControlsManager.RegisterInstance(empty, EmptyControlClassDesc.msCD);

            empty.Text = StringTable.GetString("CUI_Empty") + (msEmptyCount++);
            empty.TextAlign = ContentAlignment.MiddleCenter;
            empty.BorderStyle = BorderStyle.FixedSingle;

            sv.SuspendLayout();
            int rubberIndex = sv.RubberIndex;
            bool useRubberIndex = false;

            if (sv.Style == AutoLayoutPanelStyle.Row)
            {
                // hint is the mouse distance from the child's left edge and hint1 the rest of its
                // width hint; e.g. child left 50, width hint 200 and mouse X 120 give 70 and 130.
                // Outside the rubber case, the child keeps hint when left is true, and the label
                // takes the other part on the child's anchored side.
                int hint = mMouseX - prev.X;
                int hint1 = alc.SizeHintWidth - hint;

                if (index == rubberIndex && left)
                {
                    // Remove the rubber flag, set the flags to left, top and bottom then we become the rubber guy
                    ClearFlags(alc);
                    alc.SetFlag(AutoLayoutControlFlags.AnchorLeft | AutoLayoutControlFlags.AnchorTop | AutoLayoutControlFlags.AnchorBottom);
                    alc.SizeHintWidth = hint;
                }
                else
                {
                    alc.SizeHintWidth = left ? hint : hint1;
                }

                // When the label takes the rubber child's place, it is added filling all sides and
                // keeps its added position, so the reordering below is skipped.
                if (index == rubberIndex && left)
                {
                    sv.AddControlLeftRightTopBottom(empty);
                    useRubberIndex = true;
                }
                else if (alc.TestFlag(AutoLayoutControlFlags.AnchorLeft))
                {
                    sv.AddControlLeftTopBottom(empty, left ? hint1 : hint);
                }
                else
                {
                    sv.AddControlRightTopBottom(empty, left ? hint1 : hint);
                }
            }
            else
            {
                // Same as the Row case, using heights and the mouse Y.
                int hint = mMouseY - prev.Y;
                int hint1 = alc.SizeHintHeight - hint;
                if (index == rubberIndex && left)
                {
                    // Remove the rubber flag, set the flags to left, right and top then we become the rubber guy
                    ClearFlags(alc);
                    alc.SetFlag(AutoLayoutControlFlags.AnchorLeft | AutoLayoutControlFlags.AnchorRight | AutoLayoutControlFlags.AnchorTop);
                    alc.SizeHintHeight = hint;
                }
                else
                {
                    alc.SizeHintHeight = left ? hint : hint1;
                }

                if (index == rubberIndex && left)
                {
                    sv.AddControlLeftRightTopBottom(empty);
                    useRubberIndex = true;
                }
                else if (alc.TestFlag(AutoLayoutControlFlags.AnchorTop))
                {
                    sv.AddControlLeftRightTop(empty, left ? hint1 : hint);
                }
                else
                {
                    sv.AddControlLeftRightBottom(empty, left ? hint1 : hint);
                }
            }
            // The label is moved next to the split child; whether it goes before or after depends
            // on left and on whether the child carries the view's FirstFlag.
            if (!useRubberIndex)
            {
                if (alc.TestFlag(sv.FirstFlag))
                    sv.Controls.SetChildIndex(empty, left ? index + 1 : index);
                else
                    sv.Controls.SetChildIndex(empty, !left ? index + 1 : index);
            }
            sv.ResumeLayout();
        }

        /// <summary>
        /// Walks this view's children in collection order, maps each child's top-left and
        /// bottom-right corners into view coordinates, and returns the position of the first child
        /// whose span holds the mouse along the axis: X for Row, Y otherwise. The span includes its
        /// start and excludes its end, so a child mapped from 40 to 90 misses a mouse at 90. On a
        /// miss the result is -1, contToSplit is null and prev is this control's origin.
        /// </summary>
        int FindInsertionIndex(out Point prev, out IAutoLayoutControl contToSplit)
        {
            contToSplit = null;
            prev = LocalToView2(new Point(0, 0));

            SplittableView parent = (SplittableView)mControl;
            int count = 0;

            foreach (Control cont in parent.Controls)
            {
                Point p = cont.Location;
                Point p0 = new Point(p.X, cont.Location.Y);
                Point ptA = LocalToView2(p0);

                p0 = new Point(p.X + cont.Size.Width, cont.Location.Y + cont.Size.Height);
                Point ptD = LocalToView2(p0);

                if (parent.Style == AutoLayoutPanelStyle.Row)
                {
                    if (mMouseX < ptD.X && mMouseX >= ptA.X)
                    {
                        contToSplit = cont as IAutoLayoutControl;
                        prev = ptA;
                        return count;
                    }
                }
                else
                {
                    if (mMouseY < ptD.Y && mMouseY >= ptA.Y)
                    {
                        contToSplit = cont as IAutoLayoutControl;
                        prev = ptA;
                        return count;
                    }
                }
                count++;
            }

            return -1;
        }

        /// <summary>
        /// Removes this control from its AutoLayoutPanel parent; with any other parent nothing
        /// happens. The rubber index and the child index are read before removal, since removal
        /// shifts later children.
        /// </summary>
        public void DeleteControl()
        {
            AutoLayoutPanel parent = mControl.Parent as AutoLayoutPanel;

            if (parent == null)
                return;

            DesktopManager.DeactivateDesktop(mControl);

            int rubberIndex = parent.RubberIndex;
            int index = parent.Controls.GetChildIndex(mControl);
            parent.SuspendLayout();
            parent.Controls.Remove(mControl);

            // When the removed child was the rubber one in a SplittableView, the layout panel
            // picks a new rubber child.
            if (index == rubberIndex && parent is SplittableView)
                CUIForm.LayoutPanel.SetLargestToRubber((SplittableView)parent, null, true);

            // Toolbars are told the removed position, and the main menu is refreshed.
            if (parent is ToolbarBase)
            {
                ((ToolbarBase)parent).ButtonRemoved(index);
                App.UpdateMainMenu();
            }

            parent.ResumeLayout();
        }

        /// <summary>
        /// Maps a point in the parent's client coordinates, such as the control's Location, into
        /// the view's client coordinates through screen space; requires a parent.
        /// </summary>
        Point LocalToView(Point p)
        {
            Point p0 = mControl.Parent.PointToScreen(p);
            return mView.PointToClient(p0);
        }

        /// <summary>
        /// Maps a point in this control's own client coordinates into the view's; when the control
        /// is the view itself, the point is returned unchanged.
        /// </summary>
        Point LocalToView2(Point p)
        {
            if (mControl == mView)
                return p;

            Point p0 = mControl.PointToScreen(p);
            return mView.PointToClient(p0);
        }

        /// <summary>
        /// mIsLeaf changes only through this setter; it chooses between SplitLeaf and SplitView and
        /// decides which outlines draw in toolbar modes.
        /// </summary>
        public bool IsLeaf
        {
            get
            {
                return mIsLeaf;
            }
            set
            {
                mIsLeaf = value;
            }
        }

        public bool HitInside
        {
            get
            {
                return mHitInside;
            }
        }

        public bool HitBorder
        {
            get
            {
                return mHitBorder;
            }
        }

        /// <summary>
        /// Exposes the shared label counter so callers can read or reset the numbering.
        /// </summary>
        public static int EmptyCount
        {
            get
            {
                return msEmptyCount;
            }
            set
            {
                msEmptyCount = value;
            }
        }

        public Control Control
        {
            get
            {
                return mControl;
            }
        }

        /// <summary>
        /// Can be set to force the split orientation before Split runs.
        /// </summary>
        public bool HitLeftOrRight
        {
            get
            {
                return mHitLeftOrRight;
            }
            set
            {
                mHitLeftOrRight = value;
            }
        }
    }
}

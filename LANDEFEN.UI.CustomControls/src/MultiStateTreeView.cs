/*
 * Owner-drawn tree view whose check boxes show checked, unchecked, partial and grey images. Rows
 * are laid out as an optional title row, root rows and one level of child rows, joined by dotted
 * lines. OnDrawNode stores each node's drawn location and dispatches by level to the draw
 * routines, which share GetPlusMinusRect and GetCheckBoxRect so that drawing and hit testing
 * agree. OnMouseClick reuses the stored location to test for a check box hit. ChangeNodeState then
 * pushes the new state down to every descendant and recomputes each ancestor from its children,
 * raising BeforeCheck and AfterCheck for each node it sets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.Properties;

namespace LANDEFEN.UI.CustomControls
{
	public class MultiStateTreeView : System.Windows.Forms.TreeView
	{
		#region constructors ---------------------------------------------

		/// <summary>
		/// ItemHeight is fixed at 20 here, and every vertical centring below subtracts an image or
		/// text height from it; e.g. text 15 pixels tall sits at Top + (20 - 15)/2 = Top + 2.
		/// </summary>
		public MultiStateTreeView() : base()
		{
			InitializeComponent();

			// Initialize the color bitmaps
			InitializeStateImageList();

			// Set the tree view draw mode
			DrawMode			= TreeViewDrawMode.OwnerDrawAll;
			ItemHeight			= 20;
			CheckBoxes			= true;
			BorderStyle			= BorderStyle.None;
		}

		#endregion
		// ------------------------------------------------------------------


		#region public members -------------------------------------------

		public int MarginLeft {
			// Horizontal offset, 10 by default, added to each row's left edge before the title
			// image or plus/minus box is placed. The setter only stores the value and does not
			// repaint.
			get {
				return mMarginLeft;
			}
			set {
				mMarginLeft		= value;
			}
		}

		public string TitleNodeName {
			get {
				return mTitleNodeName;
			}
			set {
				// Each non-null assignment appends a new root node, and IsTitleNode recognises
				// only the first root. The title must therefore be set before any other root node
				// is added, and setting it again adds another node.
				mTitleNodeName = value;
				if (mTitleNodeName != null) {
					MultiStateTreeNode node = new MultiStateTreeNode(mTitleNodeName);
					Nodes.Add(node);
				}
			}
		}

		public bool ShowTitleNodeImage {
			get {
				return mShowTitleNodeImage;
			}
			set {
				mShowTitleNodeImage = value;
			}
		}

		public Image TitleNodeImage {
			get {
				return mTitleNodeImage;
			}
			set {
				mTitleNodeImage = value;
			}
		}


		/// <summary>
		/// These members forward straight to the base properties. Browsable(false) keeps them out
		/// of the designer's property grid.
		/// </summary>
		[Browsable(false)]
		new public bool CheckBoxes {	// so that this cannot be changed
			get	{return base.CheckBoxes;}
			set	{base.CheckBoxes = value;}
		}

		[Browsable(false)]
		new public int ImageIndex { // so that this cannot be changed
			get {return base.ImageIndex;}
			set {base.ImageIndex = value;}
		}

		[Browsable(false)]
		new public ImageList ImageList { // so that this cannot be changed
			get {return base.ImageList;}
			set {base.ImageList = value;}
		}
		
		[Browsable(false)]
		new public int SelectedImageIndex { // so that this cannot be changed
			get {return base.SelectedImageIndex;}
			set {base.SelectedImageIndex = value;}
		}
	
		[Browsable(false)]
		new public ImageList StateImageList {	// so that this cannot be changed
			get	{return base.StateImageList;}
			set	{base.StateImageList = value;}
		}
	
		#endregion
		// ------------------------------------------------------------------

			
			
		#region protected members ----------------------------------------

		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			// Only MultiStateTreeNode instances are painted; under OwnerDrawAll, any other node
			// leaves its row blank.
			MultiStateTreeNode node		= e.Node as MultiStateTreeNode;
			if (node == null ||
				node.IsVisible == false)
			{
				return;
			}
			
			// Store the drawn location to be used later.
			node.NodeDrawnLocation = e.Bounds.Location;

			// Process 3 cases.
			if (node.IsTitleNode)
			{
				// Nodes at level two or deeper match none of these three cases and are left
				// unpainted.
				DrawTitleNode(e.Graphics, e.Bounds);
			}
			else if (node.IsZeroLevelNode)
			{
				DrawZeroLevelNode(e.Graphics, node, e.Bounds);
			}
			else if (node.IsOneLevelNode)
			{
				DrawOneLevelNode(e.Graphics, node, e.Bounds);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			// Only a left click inside the computed check box of a root or first-level row changes
			// state. The base handler runs in every case, so MouseClick still fires.
			if (e.Button == MouseButtons.Left)
			{
				MultiStateTreeNode node = GetNodeAt(e.Location) as MultiStateTreeNode;
				if (node != null)
				{
					if (node.IsZeroLevelNode || node.IsOneLevelNode)
					{
						// Rebuilds the same rectangles the painter used, from the location stored
						// in OnDrawNode, so the clickable area matches what was drawn.
						Rectangle plusMinusRect = GetPlusMinusRect(node.NodeDrawnLocation);
						Rectangle checkBoxRect  = GetCheckBoxRect(node, plusMinusRect);
						if (checkBoxRect.Contains(e.Location))
						{
							ChangeNodeState(node);
						}
					}
				}
			}
			base.OnMouseClick(e);
		}
		#endregion
		// ------------------------------------------------------------------


		#region private members ------------------------------------------

		// Set these consts for convenience
		private const int			kSpaceBtwnPlusMinusAndCheckBox	= 10;
		private const int			kSpaceBtwnCheckBoxAndNodeImage	= 3;	
		private const int			kSpaceBtwnNodeImageAndNodeText	= 3;	
		private const int			kSpaceBtwnCheckBoxAndNodeText	= 7;

		private int					mMarginLeft						= 10;
		/// <summary>
		/// Taken from the embedded plus icon, so the plus/minus box follows that image's size
		/// rather than the font.
		/// </summary>
		private readonly Size		mPlusMinusSize					= Resources.icon_plus.Size;
		private string				mTitleNodeName;
		private bool				mShowTitleNodeImage;
		private Image				mTitleNodeImage;
		
		private IContainer components = null;
	


		/// <summary>
		/// The order of the images fixes the mapping used by every (int)CheckState lookup: 0
		/// partial, 1 unchecked, 2 checked, 3 grey. The CheckState enum's numeric values must line
		/// up with that order. All images are scaled to the checked icon's size.
		/// </summary>
		private void InitializeStateImageList() {
			StateImageList = new ImageList();
			StateImageList.ImageSize = Resources.icon_checked.Size;
			StateImageList.Images.Add(Resources.icon_checked_partial);
			StateImageList.Images.Add(Resources.icon_unchecked);
			StateImageList.Images.Add(Resources.icon_checked);
            StateImageList.Images.Add(Resources.icon_checked_gray);
		}
	
		/// <summary>
		/// Draws the optional title image at the left margin and a dotted line from its bottom edge
		/// down to the row's bottom, then the title text. GetPlusMinusRect centres root plus/minus
		/// boxes on the same column, so the line runs on into the rows below.
		/// </summary>
		private void DrawTitleNode(Graphics graphics, Rectangle bounds)
		{
			int startX, startY;
			if (mShowTitleNodeImage && mTitleNodeImage != null)
			{
				startX = bounds.Left + mMarginLeft;
				startY = bounds.Top  + (ItemHeight - mTitleNodeImage.Height)/2;
				Rectangle rect = new Rectangle(new Point(startX, startY), mTitleNodeImage.Size);
				graphics.DrawImage(mTitleNodeImage, rect);
				
				// x is the image's centre column and y its bottom edge when centred in the row.
				// E.g. with ItemHeight 20 and an image 16 high, the image top is Top + 2 and the
				// line starts at Top + 18.
				int x = startX + mTitleNodeImage.Width/2;
				int y = bounds.Top + (ItemHeight + mTitleNodeImage.Height)/2;
				Point startPoint = new Point(x, y);
				Point endPoint = new Point(x, bounds.Bottom);
				DrawLine(graphics, startPoint, endPoint);

				startX = startX + mTitleNodeImage.Width + kSpaceBtwnNodeImageAndNodeText;
			}
			else
			{
				startX = bounds.Left + mMarginLeft;
			}

            SizeF	size = graphics.MeasureString(mTitleNodeName, Font);
			startY = bounds.Top + ((ItemHeight - (int)size.Height)/2);
			DrawNodeText(graphics, mTitleNodeName, Brushes.Black, new Point(startX, startY));
		}



		/// <summary>
		/// Lays out a root row from left to right: plus/minus (only when the node has children), a
		/// horizontal connector, the state check box, the optional node image and the text. It then
		/// adds vertical connectors above, down to the next sibling and, when expanded, down toward
		/// the children.
		/// </summary>
		private void DrawZeroLevelNode(Graphics graphics, MultiStateTreeNode node, Rectangle bounds)
		{
			// Draw plus or minus element.
			Rectangle		plusMinusRect	= GetPlusMinusRect(bounds.Location);
			
			int x, y;
			if (node.Nodes.Count > 0)
			{
				// Draw plus or minus sign
				if (node.IsExpanded)
				{
					DrawPlusMinus(graphics, plusMinusRect, false);
				}
				else
				{
					DrawPlusMinus(graphics, plusMinusRect, true);
				}

				// With a box, the connector starts at its right edge. Without one, it starts at
				// the box's centre, where the vertical line also turns.
				x = plusMinusRect.Right; // half space. 
			}
			else
			{
				x = plusMinusRect.Left + plusMinusRect.Width/2; // half space. 
			}
			// Draw line from left
			y = plusMinusRect.Top + mPlusMinusSize.Height/2;

			Point		startPoint	= new Point(x, y);
			Rectangle	checkBoxRect= GetCheckBoxRect(node, plusMinusRect);
			Point		endPoint	= new Point(checkBoxRect.Left - 2, y);  // small padding.
			DrawLine(graphics, startPoint, endPoint);

			// Draw check box for the node.
			DrawImage(graphics, StateImageList.Images[(int)node.CheckState], checkBoxRect.Location);

			// Draw optional node image.
			Point nextItemDrawLocation;
			if (ImageList != null && ImageList.Images.Count > 0)
			{
				nextItemDrawLocation	= new Point(checkBoxRect.Right + kSpaceBtwnCheckBoxAndNodeImage, bounds.Top + (ItemHeight - ImageList.ImageSize.Height)/2);
				// Image 1 marks an invalid node but is used only when the list holds at least two
				// images; otherwise image 0 is drawn whatever Valid is.
				if (ImageList.Images.Count > 1 && node.Valid == false)
				{
					// Draw the alternative image.
					DrawImage(graphics, ImageList.Images[1], nextItemDrawLocation);
				}
				else
				{
					DrawImage(graphics, ImageList.Images[0], nextItemDrawLocation);
				}
				x = nextItemDrawLocation.X + ImageList.ImageSize.Width + kSpaceBtwnNodeImageAndNodeText;
			}
			else
			{
				x = checkBoxRect.Right  + kSpaceBtwnCheckBoxAndNodeText;
			}


			// Draw node text.
            SizeF	size = graphics.MeasureString(node.Text, Font);
			y = bounds.Top + ((ItemHeight - (int)size.Height)/2);
			Point textLocation = new Point(x, y);
			DrawNodeText(graphics, node.Text, Brushes.Black, textLocation);

			
			// Draw line from top
			x = plusMinusRect.Left + plusMinusRect.Width/2;
			y = bounds.Top;
			startPoint	= new Point(x, y);
			// With children, the top line stops at the plus/minus box. Without children, it runs
			// to the centre and meets the horizontal connector, forming an elbow.
			if (node.Nodes.Count > 0)
			{
				// Draw downward only from minus/plus
				y = plusMinusRect.Top;
			}
			else
			{
				// Draw downward half
				y = plusMinusRect.Top + plusMinusRect.Height/2;
			}
			endPoint = new Point(x, y);
			DrawLine(graphics, startPoint, endPoint);



            // Draw line to the next node.
			if (node.NextNode != null)
			{
				if (node.Nodes.Count > 0)
				{
					// Start from minus/plus
					y = plusMinusRect.Bottom;
				}
				else
				{
					// Draw downward half
					y = plusMinusRect.Top + plusMinusRect.Height/2;
				}
				startPoint	= new Point(x, y);
                endPoint	= new Point(x, bounds.Bottom);
				DrawLine(graphics, startPoint, endPoint);
			}
			
			
			
			// Draw line to child nodes.
			if (node.IsExpanded)
			{
				// This x is the centre of the node image, or of the check box when there are no
				// images. DrawOneLevelNode starts its connectors at the same x, because a child's
				// check box begins where this row's text begins. E.g. check box right edge 40 and
				// image width 16: image at 43, text at 62, line at 62 - 3 - 8 = 51 = 43 + 8.
				if (ImageList != null && ImageList.Images.Count > 0)
				{
					x = textLocation.X - 3 - ImageList.ImageSize.Width/2;
					y = bounds.Top + (ItemHeight + ImageList.ImageSize.Height)/2;
				}
				else
				{
					x = textLocation.X - 7 - StateImageList.ImageSize.Width/2;
					y = checkBoxRect.Bottom;
				}
				startPoint	= new Point(x, y);
				endPoint	= new Point(x, bounds.Bottom);
				DrawLine(graphics, startPoint, endPoint);
			}
		}

		/// <summary>
		/// Draws a child row: a horizontal connector from the parent's image (or check box) centre
		/// to this check box, then the check box and the text, grey when Valid is false. It also
		/// draws the parent's vertical trunk when the parent has a later sibling, and this row's
		/// own vertical connector.
		/// </summary>
		private void DrawOneLevelNode(Graphics graphics, MultiStateTreeNode node, Rectangle bounds)
		{
			Rectangle		plusMinusRect	= GetPlusMinusRect(bounds.Location);
			Rectangle		checkBoxRect	= GetCheckBoxRect(node, plusMinusRect);

			// Draw line from left
			int startX;
			if (ImageList != null && ImageList.Images.Count > 0)
			{
				// Reverses GetCheckBoxRect's first-level offset, landing on the parent's image
				// centre, or on its check box centre when there are no images.
				startX			= checkBoxRect.Left - 3 - ImageList.ImageSize.Width/2;
			}
			else
			{
				startX			= checkBoxRect.Left - 7 - StateImageList.ImageSize.Width/2;
			}
			int y				= bounds.Top + ItemHeight/2;
			
			Point				startPoint	= new Point(startX, y);
			Point				endPoint	= new Point(checkBoxRect.Left, y);
			DrawLine(graphics, startPoint, endPoint);

			// Draw check box for the node.
			DrawImage(graphics, StateImageList.Images[(int)node.CheckState], checkBoxRect.Location);

			// Draw text for the node.
			SizeF size		  = graphics.MeasureString(node.Text, Font);
			Point textLocation= new Point(checkBoxRect.Right + 7, bounds.Top + ((ItemHeight - (int)size.Height)/2));
			
			if (node.Valid)
			{
				DrawNodeText(graphics, node.Text, Brushes.Black, textLocation);
			} 
			else
			{
				DrawNodeText(graphics, node.Text, Brushes.Gray,  textLocation);
			}
			
			// Parent is non-null because only level-one nodes reach this method. The trunk
			// continues through the row only while more root nodes follow.
			if (node.Parent.NextNode != null)
			{
				// Draw downward line through it.
				int x;
				x		   = plusMinusRect.Left + plusMinusRect.Width/2;
				y		   = bounds.Top;
				startPoint = new Point(x, y);
				endPoint   = new Point(x, bounds.Bottom);
				DrawLine(graphics, startPoint, endPoint);
			}
			
			if (ImageList != null && ImageList.Images.Count > 0)
			{
				startX			= checkBoxRect.Left - 3 - ImageList.ImageSize.Width/2;
			}
			else
			{
				startX			= checkBoxRect.Left - 7 - StateImageList.ImageSize.Width/2;
			}
			y				= bounds.Top;
			
			startPoint		= new Point(startX, y);
			// The last child stops at the check box's middle to close the elbow; earlier children
			// run through to the row bottom.
			if (node.NextNode != null)
			{
				endPoint	= new Point(startX, bounds.Bottom);
			}
			else
			{
				endPoint	= new Point(startX, checkBoxRect.Top + checkBoxRect.Height/2);
			}
			DrawLine(graphics, startPoint, endPoint);
		}

		
		/// <summary>
		/// A new one-pixel dotted pen in the system grey-text colour is created and disposed for
		/// each segment.
		/// </summary>
		private void DrawLine(Graphics graphics, Point startPoint, Point endPoint)
		{
			using (Pen pen = new Pen(SystemColors.GrayText, 1.0f))
			{
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				graphics.DrawLine(pen, startPoint, endPoint);
			}
		}

		private void DrawPlusMinus(Graphics graphics, Rectangle rect, bool isPlusIcon)
		{
			if (isPlusIcon)
			{
				graphics.DrawImage(Resources.icon_plus, rect);
			}
			else
			{
				graphics.DrawImage(Resources.icon_minus, rect);
			}
		}

		private void DrawImage(Graphics graphics, Image image, Point location)
		{
			graphics.DrawImage(image, location);
		}

		private void DrawNodeText(Graphics graphics, string nodeText, Brush brush, Point location)
		{
			graphics.DrawString(nodeText, Font, brush, location);
		}

		/// <summary>
		/// Places the plus/minus box MarginLeft in from the row's left edge, or centres it under
		/// the title image when that image is shown. E.g. row X 0, margin 10, title image 16 wide,
		/// box 8 by 8, ItemHeight 20: x = 0 + 10 + (16 - 8)/2 = 14 and y = Top + 6. First-level
		/// rows reuse it to find their parent's vertical line column.
		/// </summary>
		private Rectangle GetPlusMinusRect(Point nodeDrawnLocation)
		{
			int x;
			if (TitleNodeName != null && mShowTitleNodeImage && mTitleNodeImage != null)
			{
				x				= nodeDrawnLocation.X + mMarginLeft + (mTitleNodeImage.Width - mPlusMinusSize.Width)/2;
			}
			else
			{
				x				= nodeDrawnLocation.X + mMarginLeft;
			}
			int y				= nodeDrawnLocation.Y + (ItemHeight - mPlusMinusSize.Height)/2;
			return new Rectangle(new Point(x, y), mPlusMinusSize);
		}

		/// <summary>
		/// Root rows put the check box 10 pixels right of the plus/minus box. First-level rows add
		/// the width of a root row's check box, spacing and node image (or the text gap when there
		/// are no images), so a child's check box starts where its parent's text starts. The
		/// vertical position comes from node.Bounds, and any other node gets Rectangle.Empty, which
		/// contains no point.
		/// </summary>
		private Rectangle GetCheckBoxRect(MultiStateTreeNode node, Rectangle plusMinusRect)
		{
			if (node.IsZeroLevelNode || node.IsOneLevelNode)
			{
				Size size = StateImageList.ImageSize;
				int  x;
				if (node.IsZeroLevelNode)
				{
					x = plusMinusRect.Right + kSpaceBtwnPlusMinusAndCheckBox;
				} 
				else if (ImageList != null && ImageList.Images.Count > 0)
				{
					x = plusMinusRect.Right + kSpaceBtwnPlusMinusAndCheckBox + StateImageList.ImageSize.Width + kSpaceBtwnCheckBoxAndNodeImage + ImageList.ImageSize.Width + kSpaceBtwnNodeImageAndNodeText;
				}
				else 
				{
					x = plusMinusRect.Right + kSpaceBtwnPlusMinusAndCheckBox + StateImageList.ImageSize.Width + kSpaceBtwnCheckBoxAndNodeText;
				}

				int y = node.Bounds.Top + (ItemHeight - size.Height)/2;
				return new Rectangle(new Point(x, y), size);
			}
			else
			{
				return Rectangle.Empty;
			}
		}

		/// <summary>
		/// Click toggle: unchecked becomes checked, checked and partially checked become unchecked,
		/// and a grey node ignores the click. Any other value falls back to unchecked.
		/// </summary>
		private void ChangeNodeState(MultiStateTreeNode node)
		{
			CheckState	newState = CheckState.UnChecked;
			if (node.CheckState == CheckState.UnChecked)
			{
				newState = CheckState.Checked;
			} 
			else if (node.CheckState == CheckState.Checked)
			{
				newState = CheckState.UnChecked;
			} 
			else if (node.CheckState == CheckState.PartiallyChecked)
			{
				newState = CheckState.UnChecked;
			} 
			else if (node.CheckState == CheckState.GreyChecked)
			{
				return;
			}

			ChangeNodeState(node, newState);
		}

		/// <summary>
		/// BeginUpdate and EndUpdate hold off repainting while the subtree and its ancestors
		/// change. A root node's Parent is null, which ChangeParent treats as nothing to do.
		/// Callers may pass any state, GreyChecked included.
		/// </summary>
		public void ChangeNodeState(MultiStateTreeNode node, CheckState newState)
		{
			BeginUpdate();
			CheckNode(node, newState);
			ChangeParent((MultiStateTreeNode)node.Parent);
			EndUpdate();
		}

		//This function checks/unchecks all the children of the node.
		
		private void CheckNode(MultiStateTreeNode node, CheckState state)
		{
			//we first change the check mark state for the node
			InternalSetChecked(node, state);
			// A listener that cancels BeforeCheck leaves that node unchanged, but its children are
			// still visited and set.
			foreach(MultiStateTreeNode child in node.Nodes) 
			{
				CheckNode(child, state);
			}
		}

		/// <summary>
		/// Returns false when a BeforeCheck listener cancels, and ChangeParent uses that to stop
		/// climbing. AfterCheck is still raised when the state was already equal, since the
		/// CheckState setter skips unchanged values without notice.
		/// </summary>
		private bool InternalSetChecked(MultiStateTreeNode node, CheckState state)
		{
			// Raise the BeforeCheck event and if a listener has decided to
			//cancel the event, exit the function. 
			TreeViewCancelEventArgs cancelArgs = new TreeViewCancelEventArgs(node, false, TreeViewAction.Unknown);
			OnBeforeCheck(cancelArgs); 
			if (cancelArgs.Cancel) 
			{
				return false;
			}

			node.CheckState = state;

			OnAfterCheck(new TreeViewEventArgs(node, TreeViewAction.Unknown)); 
			return true;
		}
	
		
		//This function updates the state of the parent and all the parents of the parent...)
		
		private void ChangeParent(MultiStateTreeNode node)
		{
			//if node is null, we have reached the root node so we exit the function
			if (node == null) 
			{
				return;
			}

			// FirstNode is non-null because the climb starts from one of these children. It seeds
			// the AND and is combined again in the loop, which leaves the result unchanged. The
			// parent's state is the bitwise AND of all child states, so its meaning follows the
			// numeric values of the CheckState enum.
			CheckState	state = GetChecked((MultiStateTreeNode)node.FirstNode);
			//we check every node at the same level to check/uncheck the parents
			foreach(MultiStateTreeNode child in node.Nodes)
			{
				state &= GetChecked(child);
			}

			//we update the state and we call ChangeParent for the parent of the parent
			if (InternalSetChecked(node, state))
			{
				// The climb continues to the root unless a listener cancels an ancestor's change.
				ChangeParent((MultiStateTreeNode)node.Parent);
			}
		}
		
		//This function gets the checked state of the node.
		private CheckState GetChecked(MultiStateTreeNode node)
		{
			return node.CheckState;
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MultiStateTreeView
			// 
			this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * Shows a pannable, zoomable schematic of nodes and wires on a Panel. It keeps a sorted node draw
 * list and a separate selection list, and the selection methods keep that list in step with each
 * node's Selected flag. Model coordinates map to view pixels by scaling by Zoom and then
 * subtracting Pan, and the TransformToView and TransformFromView pairs convert both ways for hit
 * tests, node and wire invalidation and painting. Mouse events are routed by button to three
 * swappable command-mode objects. Paint draws the grid, then each visible node with its input
 * wires in draw-list order, then raises PostRedrawEvent and records how long the frame took.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.SchematicControl
{
	public class SchematicControl : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Raised at the end of Paint with the same PaintEventArgs, so subscribers draw on top of
		/// the grid, nodes and wires.
		/// </summary>
		public event RedrawHandler PostRedrawEvent;
		public event NodeEventHandler NodeChangedEvent;
		public event SelectionChangedEventHandler SelectionChangedEvent;
		/// <summary>
		/// Position is the node's position when the args are built for add, delete and hide events,
		/// and the position before the move for NodeMoved.
		/// </summary>
		public class NodeChangedEventArgs: EventArgs
		{
			public enum EventType 
			{ 
				NodeAdded = 0, 
				NodeDeleted = 1, 
				NodeMoved = 2, 
				NodeHidden = 3, 
				NodeUnHidden = 4 
			};
			public NodeChangedEventArgs(EventType type, ASVNode node)
			{
				mType = type;
				mNode = node;
				// Point is a struct, so this is a snapshot that later moves of the node do not
				// change.
				mPosition = node.Position;
			}
			/// <summary>
			/// Used by MoveNode, so handlers get the pre-move position while node.Position already
			/// holds the new one.
			/// </summary>
			public NodeChangedEventArgs(EventType type, ASVNode node, Point oldPosition)
			{
				mType = type;
				mNode = node;
				mPosition = oldPosition;
			}
			public EventType Type { get { return mType; } }
			public ASVNode Node { get { return mNode; } }
			public Point Position { get { return mPosition; } }
			private EventType mType;
			private ASVNode mNode;
			private Point mPosition;
		}

		public SchematicControl()
		{
			mNodeList = new NodeList();
			mSelectionSet = new ArrayList();
			SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			mXORDragRect = false;
			mShowGrid = true;
			mChildrenOnTop = true;
			mGridSpacing = 50;
			// The last known size, which Resize uses to shift Pan by half of each size change.
			mSize = new Size(Width,Height);
			// Starting Pan at minus half the size puts model (0,0) at the view center: for a
			// 200x100 control Pan is (-100,-50), so the origin maps to view (100,50).
			mPan.X = - Width / 2 ;
			mPan.Y = - Height / 2 ;
			mZoom = 1.0f;
			mGridColorMinor = Color.FromArgb(80,80,80);
			mGridColorMajor = Color.FromArgb(64,64,64);
			mWireColor = Color.FromArgb(200,200,200);
			mWireColorSelected = Color.FromArgb(255,255,0);

			// The fields are still null here, so each setter skips Exit and only calls Enter on
			// the new mode.
			this.LeftCommandMode = new SelectCMode(this);
			this.MiddleCommandMode = new PanZoomCMode(this);
			this.RightCommandMode = new NullCMode(this);
		}

		#region Display Properties

		/// <summary>
		/// Pixel offset subtracted from zoomed model coordinates; a larger Pan moves the content
		/// left or up.
		/// </summary>
		public Point Pan
		{
			get
			{
				return mPan;
			}
			set
			{
				if (mPan == value) return;

				Point oldPan = mPan;
				mPan = value;
				Rectangle rect = this.ClientRectangle;
				Rectangle updateRect;
				// Shifts the existing pixels by the old-minus-new difference instead of repainting
				// everything: Pan.X going from 0 to 30 gives dx -30, so the content moves 30 px
				// left.
				Win32.ScrollWindowEx(this.Handle,oldPan.X-mPan.X,oldPan.Y-mPan.Y,ref rect,
				                     ref rect,IntPtr.Zero,out updateRect,3);
			}
		}
		/// <summary>
		/// pt is in model units; returns false and a zero delta when its view position lies inside
		/// the client area shrunk by a border, otherwise pans it back in and returns the pan change
		/// applied.
		/// </summary>
		public bool PanToPoint(Point pt, out Point panDelta)
		{
			//adjust pan so point is in window with border
			Point ptV = TransformToView(pt);	
			Rectangle clientR = this.ClientRectangle;
			// The border is 25 px, but one-eighth of the smaller side when the client is under 200
			// px either way: a 160x400 client gives 20.
			int panBorder = 25;
			if (clientR.Height < 8 * panBorder || clientR.Width < 8 * panBorder)
				panBorder = Math.Min(clientR.Height,clientR.Width) / 8;
			clientR.Inflate(-panBorder,-panBorder);
			if (clientR.Contains(ptV))
			{
				panDelta = new Point(0,0);
				return false; //no need to scroll
			}
			Point delta = new Point(0,0);
			// Pushes the point one more border past the inner edge: with border 25 and ptV.X 10,
			// inner Left is 25, delta is 10-25-25 = -40, and the point lands at view x 50.
			if (ptV.X < clientR.Left)
				delta.X = ptV.X - clientR.Left - panBorder;
			else if (ptV.X > clientR.Right)
				delta.X = ptV.X - clientR.Right + panBorder;
			if (ptV.Y < clientR.Top)
				delta.Y = ptV.Y - clientR.Top - 25;
			else if (ptV.Y > clientR.Bottom)
				delta.Y = ptV.Y - clientR.Bottom + 25;
			panDelta = delta;
			delta.X = Pan.X + delta.X;
			delta.Y = Pan.Y + delta.Y;
			// Assigning through the property scrolls the window contents as well.
			Pan = delta;
			return true;
		}
		/// <summary>
		/// View pixels per model unit. The setter compares before clamping, then keeps the value
		/// between ZoomLimit and 3 (setting 5 stores 3) and repaints the whole control.
		/// </summary>
		public float Zoom
		{
			get
			{
				return mZoom;
			}
			set
			{
				if (mZoom == value) return;

				mZoom = value;
				if (mZoom < ZoomLimit) 
					mZoom = ZoomLimit;
				else if (mZoom > 3) 
					mZoom = 3;
				Redraw();
			}
		}
		public float ZoomLimit
		{
			get
			{
				return 0.01f;
			}
		}
		/// <summary>
		/// Only invalidates the whole client area; the actual painting comes later from the message
		/// loop.
		/// </summary>
		public void Redraw()
		{
			this.Invalidate();
		}
		public bool ShowGrid
		{
			get
			{
				return mShowGrid;
			}
			set
			{
				if (mShowGrid == value) return;
				mShowGrid = value;
				Redraw();
			}
		}
		/// <summary>
		/// Model units between grid lines; DrawGrid uses multiples of it when zoomed far out.
		/// </summary>
		public int GridSpacing
		{
			get
			{
				return mGridSpacing;
			}
			set
			{
				mGridSpacing = value;
				if (ShowGrid) Redraw();
			}
		}
		public bool DoubleBuffer
		{
			get
			{
				return GetStyle(ControlStyles.OptimizedDoubleBuffer);
			}
			set
			{
				SetStyle(ControlStyles.OptimizedDoubleBuffer,value);
				UpdateStyles();
			}
		}
		/// <summary>
		/// ChildrenOnTop is read by BringToFront to raise a node's children after the node itself.
		/// </summary>
		public bool UseXORDragRect { get { return mXORDragRect; } set { mXORDragRect = value; } }
		public bool ChildrenOnTop { get { return mChildrenOnTop; } set { mChildrenOnTop = value; } }

		public Color GridColorMinor 
		{ 
			get { return mGridColorMinor; } 
			set 
			{
				mGridColorMinor = value; 
				Redraw();
			} 
		}
		public Color GridColorMajor 
		{ 
			get { return mGridColorMajor; } 
			set 
			{
				mGridColorMajor = value; 
				Redraw();
			} 
		}
		public Color WireColor 
		{ 
			get { return mWireColor; } 
			set 
			{ 
				mWireColor = value;
				Redraw();
			} 
		}
		public Color WireColorSelected 
		{ 
			get { return mWireColorSelected; } 
			set 
			{
				mWireColorSelected = value; 
				Redraw();
			} 
		}

		#endregion

		#region Command Properties

		/// <summary>
		/// Swapping calls Exit on the old mode and Enter on the new one, and each can ask for a
		/// full repaint through RedrawOnEnterExit. Enter is called on the value, so it must not be
		/// null.
		/// </summary>
		public ASVCommandMode LeftCommandMode
		{
			get
			{
				return mLeftCommandMode;
			}
			set
			{
				if (mLeftCommandMode != null) 
				{
					mLeftCommandMode.Exit();
					if (mLeftCommandMode.RedrawOnEnterExit)	Redraw();
				}
				mLeftCommandMode = value;
				mLeftCommandMode.Enter();
				if (mLeftCommandMode.RedrawOnEnterExit)	Redraw();
			}
		}
		/// <summary>
		/// Same swap rules as LeftCommandMode, for the middle button.
		/// </summary>
		public ASVCommandMode MiddleCommandMode
		{
			get
			{
				return mMiddleCommandMode;
			}
			set
			{
				if (mMiddleCommandMode != null) 
				{
					mMiddleCommandMode.Exit();
					if (mMiddleCommandMode.RedrawOnEnterExit)	Redraw();
				}
				mMiddleCommandMode = value;
				mMiddleCommandMode.Enter();
				if (mMiddleCommandMode.RedrawOnEnterExit)	Redraw();
			}
		}
		/// <summary>
		/// Same swap rules as LeftCommandMode, for the right button.
		/// </summary>
		public ASVCommandMode RightCommandMode
		{
			get
			{
				return mRightCommandMode;
			}
			set
			{
				if (mRightCommandMode != null) 
				{
					mRightCommandMode.Exit();
					if (mRightCommandMode.RedrawOnEnterExit)	Redraw();
				}
				mRightCommandMode = value;
				mRightCommandMode.Enter();
				if (mRightCommandMode.RedrawOnEnterExit)	Redraw();
			}
		}

		#endregion

		#region Performance Monitoring Properties

		/// <summary>
		/// Wall-clock duration of the last Paint handler, including the time taken by
		/// PostRedrawEvent subscribers.
		/// </summary>
		public TimeSpan LastFrameTime { get { return mLastFrameTime; } }

		#endregion

		#region Public Scroll and Zoom Methods

		/// <summary>
		/// Animated centering; any running TimerScroll is stopped first, so only one of them drives
		/// Pan at a time.
		/// </summary>
		public void ScrollToCenter(Point pt)
		{
			if (this.TimerScroll != null) this.TimerScroll.Stop();
			this.TimerScroll = new TimerScroll(this,pt);
			this.TimerScroll.StartScroll(0.05f,100);
		}
		public void ScrollToCenter(Point pt, float zoom)
		{
			if (this.TimerScroll != null) this.TimerScroll.Stop();
			this.TimerScroll = new TimerScroll(this,pt,zoom);
			this.TimerScroll.StartScroll(0.05f,100);
		}

		/// <summary>
		/// Sets Pan so model pt lands at the control center: at Zoom 2 on a 400x300 control, pt
		/// (100,50) gives Pan (0,-50) and view (200,150).
		/// </summary>
		public void JumpToCenter(Point pt)
		{
			int x = (int)TransformToView((float)pt.X);
			int y = (int)TransformToView((float)pt.Y);
			Point p = new Point(x - Width / 2,y - Height / 2);
			Pan = p;
		}
		public void JumpToCenter(Point pt,float zoom)
		{
			// Zoom is set first, so the scaled position uses the new, clamped zoom.
			Zoom = zoom;
			int x = (int)TransformToView((float)pt.X);
			int y = (int)TransformToView((float)pt.Y);
			Point p = new Point(x - Width / 2,y - Height / 2);
			Pan = p;
		}

		/// <summary>
		/// pt is in model units. Nodes are walked from the end of the draw list, so the topmost
		/// drawn node wins. A node with Capture skips the bounding-box test, and node.HitTest gets
		/// the point relative to node.Position.
		/// </summary>
		public ASVNode HitTest(Point pt)
		{
			//returns first node it finds in a reverse-sorted list 
			mNodeList.Sort();
			ArrayList drawList = mNodeList.DrawList;
			int cnt = drawList.Count;
			for (int i = cnt - 1; i >= 0; --i)
			{
				ASVNode node = (ASVNode)drawList[i];
				if (node.Hidden) continue;
				if (!node.Capture && !node.BoundingBox.Contains(pt)) continue;

				Point ptt = new Point(pt.X - node.Position.X,pt.Y - node.Position.Y);
				if (node.HitTest(ptt)) return node;
			}
			return null;
		}
		/// <summary>
		/// Only InputWires are searched, which is where AddWire records each wire. Wires whose
		/// Target is hidden are skipped, matching Paint, which does not draw them.
		/// </summary>
		public ASVWire HitTestWires(Point pt)
		{
			mNodeList.Sort();
			ArrayList drawList = mNodeList.DrawList;
			int cnt = drawList.Count;
			for (int i = cnt - 1; i >= 0; --i)
			{
				ASVNode node = (ASVNode)drawList[i];
				if (node.Hidden || node.InputWires == null) continue;
				
				foreach (ASVWire wire in node.InputWires)
					if (!wire.Target.Hidden && wire.BoundingBox.Contains(pt) && wire.HitTest(new Point(pt.X,pt.Y))) 
						return wire;
			}
			return null;
		}
		/// <summary>
		/// view = model * Zoom - Pan, truncated to int: at Zoom 0.5 with Pan (-100,-50), model
		/// (30,40) maps to (115,70).
		/// </summary>
		public Point TransformToView(Point pt)
		{
			return new Point((int)((float)pt.X * Zoom) - Pan.X,(int)((float)pt.Y * Zoom) - Pan.Y);
		}
		/// <summary>
		/// Sizes and distances are only scaled; Pan does not apply to them.
		/// </summary>
		public Size TransformToView(Size s)
		{
			return new Size((int)((float)s.Width * Zoom),(int)((float)s.Height * Zoom));
		}
		/// <summary>
		/// The corner and the size are converted separately, and each truncates, so the result can
		/// be a pixel smaller than the exact scaled rectangle.
		/// </summary>
		public Rectangle TransformToView(Rectangle rect)
		{
			return new Rectangle(TransformToView(new Point(rect.Left,rect.Top)),TransformToView(new Size(rect.Width,rect.Height)));
		}
		public float TransformToView(float dist)
		{
			return dist * Zoom;
		}
		/// <summary>
		/// Inverse mapping, model = (view + Pan) / Zoom: (115,70) at Zoom 0.5 with Pan (-100,-50)
		/// gives back (30,40). Truncation can make a round trip differ by one unit.
		/// </summary>
		public Point TransformFromView(Point pt)
		{
			return new Point((int)(((float)pt.X + Pan.X) / Zoom),(int)(((float)pt.Y + Pan.Y)  / Zoom));
		}
		public Size TransformFromView(Size s)
		{
			return new Size((int)((float)s.Width / Zoom),(int)((float)s.Height / Zoom));
		}
		public Rectangle TransformFromView(Rectangle rect)
		{
			return new Rectangle(TransformFromView(new Point(rect.Left,rect.Top)),TransformFromView(new Size(rect.Width,rect.Height)));
		}
		public float TransformFromView(float dist)
		{
			return dist / Zoom;
		}
		#endregion

		#region Node/Wire Modification Methods

		/// <summary>
		/// With selectedOnly false this counts every node, hidden ones included.
		/// </summary>
		public int NodeCount(bool selectedOnly)
		{
			if (selectedOnly) return mSelectionSet.Count;
			return mNodeList.DrawList.Count;
		}
		/// <summary>
		/// The live draw list; adding or deleting nodes while enumerating it makes the ArrayList
		/// enumerator throw.
		/// </summary>
		public IEnumerable Nodes
		{
			get
			{
				return mNodeList.DrawList;
			}
		}
		/// <summary>
		/// Lookup by tag is delegated to NodeList; TagChanged keeps it current when a node's tag
		/// changes.
		/// </summary>
		public ASVNode FindNode(object tag)
		{
			return mNodeList.FindNode(tag);
		}
		/// <summary>
		/// Order: the node joins the list, Initialize binds it to this control, NodeAdded is
		/// raised, then the node and its wires are repainted.
		/// </summary>
		public void AddNode(ASVNode node)
		{
			mNodeList.AddNode(node);
			node.Initialize(this);
			if (NodeChangedEvent != null)
				NodeChangedEvent(this,new NodeChangedEventArgs(NodeChangedEventArgs.EventType.NodeAdded,node));
			this.InvalidateNode(node,true);
		}
		/// <summary>
		/// Unlinks parent and children and deletes every attached wire before the node leaves the
		/// list. Leaving the selection here raises no SelectionChangedEvent.
		/// </summary>
		public void DeleteNode(ASVNode node)
		{
			node.LinkToParent(null); //unlink from parent
			if (node.NumberOfChildren > 0)
				foreach (ASVNode child in node.Children)
					child.LinkToParent(null); //unlink my children
			if (node.Selected) mSelectionSet.Remove(node);
			if (node.InputWires != null)
			{
				// The wires are copied out first because DeleteWire removes each one from the
				// collection being walked.
				ArrayList inputWires = new ArrayList();
				foreach (ASVWire wire in node.InputWires)
					inputWires.Add(wire);
				foreach (ASVWire wire in inputWires)
					DeleteWire(wire);
			}
			if (node.OutputWires != null)
			{
				ArrayList outputWires = new ArrayList();
				foreach (ASVWire wire in node.OutputWires)
					outputWires.Add(wire);
				foreach (ASVWire wire in outputWires)
					DeleteWire(wire);
			}
			mNodeList.DeleteNode(node);
			if (NodeChangedEvent != null)
				NodeChangedEvent(this,new NodeChangedEventArgs(NodeChangedEventArgs.EventType.NodeDeleted,node));
			this.InvalidateNode(node,true);
		}
		/// <summary>
		/// The wire is stored in Source's InputWires and Target's OutputWires; painting and wire
		/// hit tests walk InputWires only.
		/// </summary>
		public void AddWire(ASVWire wire)
		{
			wire.Source.AddInputWire(wire);
			wire.Target.AddOutputWire(wire);
			this.Invalidate(TransformToView(wire.BoundingBox));
		}
		public void DeleteWire(ASVWire wire)
		{
			wire.Source.RemoveInputWire(wire);
			wire.Target.RemoveOutputWire(wire);
			this.Invalidate(TransformToView(wire.BoundingBox));
		}
		/// <summary>
		/// delta is in model units. NodeMoved is raised with the old position. A hidden node moves
		/// without any repaint.
		/// </summary>
		public void MoveNode(ASVNode node, Point delta)
		{
			Point oldPosition = node.Position;
			Rectangle oldBounds = node.BoundingBox;
			node.SetPosition(new Point(oldPosition.X + delta.X,oldPosition.Y + delta.Y));
			if (NodeChangedEvent != null)
				NodeChangedEvent(this,new NodeChangedEventArgs(NodeChangedEventArgs.EventType.NodeMoved,node,oldPosition));
			if (!node.Hidden)
			{
				Rectangle newBounds = node.BoundingBox;
				// Old and new areas are repainted together: old (0,0,10,10) and new (5,0,10,10)
				// give the union (0,0,15,10), grown by one pixel on each side.
				Rectangle r = TransformToView(Rectangle.Union(oldBounds,newBounds));
				r.Inflate(1,1);
				this.Invalidate(r);
				if (node.InputWires != null)
					foreach (ASVWire wire in node.InputWires)
					{
						r = TransformToView(wire.BoundingBox);
						r.Inflate(1,1);
						this.Invalidate(r);
					}
				if (node.OutputWires != null)
					foreach (ASVWire wire in node.OutputWires)
					{
						r = TransformToView(wire.BoundingBox);
						r.Inflate(1,1);
						this.Invalidate(r);
					}
			}
		}
		/// <summary>
		/// The event is raised even when the node was already selected.
		/// </summary>
		public void SelectNode(ASVNode node)
		{
			SelectNodeImp(node);
			if (SelectionChangedEvent != null) SelectionChangedEvent(this,new System.EventArgs());
			InvalidateNode(node,false);
		}
		/// <summary>
		/// Selecting also raises the node in the draw order. A node already in the selection set
		/// is not added to it again.
		/// </summary>
		private void SelectNodeImp(ASVNode node)
		{
			// Selecting also raises the node in the draw order.
			node.SetFlag(SVNodeFlags.Selected);
			if (!mSelectionSet.Contains(node)) mSelectionSet.Add(node);
			mNodeList.BringToFront(node);
		}
		/// <summary>
		/// rect is in model units. Visible nodes whose boxes intersect it are added without
		/// clearing the existing selection, and a single event is raised at the end even if none
		/// matched.
		/// </summary>
		public void SelectNodes(Rectangle rect)
		{
			foreach (ASVNode node in mNodeList.DrawList)
			{
				if (node.Hidden) continue;
				if (rect.IntersectsWith(node.BoundingBox)) 
				{
					SelectNodeImp(node);
					InvalidateNode(node,false);
				}
			}
			if (SelectionChangedEvent != null) SelectionChangedEvent(this,new System.EventArgs());
		}
		public void DeSelectNode(ASVNode node)
		{
			// A node that is not selected is left alone and raises no event.
			if (!node.TestFlag(SVNodeFlags.Selected)) return;
			node.ClearFlag(SVNodeFlags.Selected);
			mSelectionSet.Remove(node);
			if (SelectionChangedEvent != null) SelectionChangedEvent(this,new System.EventArgs());
			InvalidateNode(node,false);
		}
		/// <summary>
		/// Walks every node rather than the selection list to clear the flags, and raises the event
		/// even when nothing was selected.
		/// </summary>
		public void ClearSelection()
		{
			foreach (ASVNode node in mNodeList.DrawList)
				if (node.TestFlag(SVNodeFlags.Selected))
				{
					node.ClearFlag(SVNodeFlags.Selected);
					InvalidateNode(node,false);
				}
			mSelectionSet.Clear();
			if (SelectionChangedEvent != null) SelectionChangedEvent(this,new System.EventArgs());
		}
		/// <summary>
		/// The live selection list, in the order nodes were selected.
		/// </summary>
		public IEnumerable SelectionSet
		{
			get
			{
				return mSelectionSet;
			}
		}
		/// <summary>
		/// Wire selection is kept only in wire.Selected; it never enters mSelectionSet and raises
		/// no event. Paint chooses the wire color from it.
		/// </summary>
		public void SelectWire(ASVWire wire)
		{
			wire.Selected = true;
			InvalidateWire(wire);
		}
		public void DeSelectWire(ASVWire wire)
		{
			wire.Selected = false;
			InvalidateWire(wire);
		}
		public void ClearWireSelection()
		{
			foreach (ASVNode node in mNodeList.DrawList)
				if (node.InputWires != null)
					foreach (ASVWire wire in node.InputWires)
						if (wire.Selected)
							DeSelectWire(wire);
		}
		/// <summary>
		/// The node is deselected first, so hiding it also removes it from the selection. Wires are
		/// repainted because Paint skips wires whose Target is hidden.
		/// </summary>
		public void HideNode(ASVNode node)
		{
			if (node.Selected) DeSelectNode(node);
			node.SetFlag(SVNodeFlags.Hidden);
			if (NodeChangedEvent != null)
				NodeChangedEvent(this,new NodeChangedEventArgs(NodeChangedEventArgs.EventType.NodeHidden,node));
			InvalidateNode(node,true);
		}
		public void ShowNode(ASVNode node)
		{
			// NodeUnHidden is raised even if the node was not hidden; ShowAll calls this only for
			// hidden nodes.
			node.ClearFlag(SVNodeFlags.Hidden);
			if (NodeChangedEvent != null)
				NodeChangedEvent(this,new NodeChangedEventArgs(NodeChangedEventArgs.EventType.NodeUnHidden,node));
			InvalidateNode(node,true);
		}
		public void ShowAll()
		{
			foreach (ASVNode node in mNodeList.DrawList)
			{
				if (node.Hidden) ShowNode(node);
			}
		}
		/// <summary>
		/// With ChildrenOnTop the recursion raises each descendant after its parent, so the
		/// children end up drawn above it.
		/// </summary>
		public void BringToFront(ASVNode node)
		{
			mNodeList.BringToFront(node);
			InvalidateNode(node,false);
			if (ChildrenOnTop && node.NumberOfChildren > 0)
				foreach (ASVNode child in node.Children)
					BringToFront(child);
		}

		#endregion

		#region Invalidation Methods

		/// <summary>
		/// The node's box is invalidated as is, but each wire box is grown by one pixel.
		/// </summary>
		public void InvalidateNode(ASVNode node, bool wires)
		{
			Rectangle r = TransformToView(node.BoundingBox);
			this.Invalidate(r);
			if (wires)
			{
				if (node.InputWires != null)
					foreach (ASVWire wire in node.InputWires)
					{
						r = TransformToView(wire.BoundingBox);
						r.Inflate(1,1);
						this.Invalidate(r);
					}
				if (node.OutputWires != null)
					foreach (ASVWire wire in node.OutputWires)
					{
						r = TransformToView(wire.BoundingBox);
						r.Inflate(1,1);
						this.Invalidate(r);
					}
			}	
		}

		public void InvalidateWire(ASVWire wire)
		{
			Rectangle r = TransformToView(wire.BoundingBox);
			r.Inflate(1,1);
			this.Invalidate(r);
		}

		#endregion

		#region Zoom Extents Methods

		/// <summary>
		/// The ratio of control size to the current view extents, times Zoom, fits the scene: at
		/// Zoom 1, extents of 800x300 on a 400x300 control give min(0.5, 1) = 0.5. The result is
		/// capped at 1 and floored at ZoomLimit, then the scene is centered.
		/// </summary>
		public void ZoomExtents(bool selectedOnly)
		{
			Rectangle cont = GetSceneExtents(selectedOnly);
			Rectangle contV = TransformToView(cont);
			float zoomX = (float)Width / (float)contV.Width;
			float zoomY = (float)Height / (float)contV.Height;
			float zoom2 = Math.Min(zoomX,zoomY);
			float zoom = zoom2 * Zoom;
			if (zoom > 1.0f) zoom = 1.0f;
			if (zoom < ZoomLimit) zoom = ZoomLimit;
			JumpToCenter(new Point(cont.Left + cont.Width / 2,cont.Top + cont.Height / 2),zoom);
		}
		/// <summary>
		/// Union of the bounding boxes of visible nodes: the selection when selectedOnly is set and
		/// the selection is not empty, otherwise all nodes. Returns Rectangle.Empty when no visible
		/// node is found.
		/// </summary>
		public System.Drawing.Rectangle GetSceneExtents(bool selectedOnly)
		{
			Rectangle rect = Rectangle.Empty;
			if (selectedOnly && NodeCount(true) > 0)
			{
				foreach (ASVNode node in mSelectionSet)
					if (!node.Hidden)
						if (rect.IsEmpty)
							rect = node.BoundingBox;
						else
							rect = Rectangle.Union(rect,node.BoundingBox);
			}
			else
			{
				foreach (ASVNode node in mNodeList.DrawList)
					if (!node.Hidden)
						if (rect.IsEmpty)
							rect = node.BoundingBox;
						else
							rect = Rectangle.Union(rect,node.BoundingBox);
			}
			return rect;
		}

		#endregion
        public bool DebugMode { get { return mDebug; } set { mDebug = value; Redraw(); } }

		/// <summary>
		/// Clears the selection and all nodes without raising any events, then sets Zoom 1 and puts
		/// model (0,0) at the center.
		/// </summary>
		public void Reset()
		{
			mSelectionSet.Clear();
			mNodeList.Clear();
			Redraw();
			Zoom = 1.0f;
			JumpToCenter(new Point(0,0));
		}

		#region Variables

		/// <summary>
		/// Owns the draw order; Sort is called before hit tests and before painting.
		/// </summary>
		private NodeList mNodeList;
		/// <summary>
		/// Mirrors each node's Selected flag; the select, deselect, hide and delete methods keep
		/// the two in step.
		/// </summary>
		private ArrayList mSelectionSet;
		private bool mShowGrid;
		private int mGridSpacing;
		private bool mXORDragRect,mChildrenOnTop;
		private Color mGridColorMinor, mGridColorMajor, mWireColor, mWireColorSelected;
		private Point mPan;
		private float mZoom;
		private Size mSize;
		private ASVCommandMode mLeftCommandMode,mMiddleCommandMode,mRightCommandMode;
		private TimerScroll mTimerScroll;
		private bool mDebug;
		private TimeSpan mLastFrameTime;
		private System.ComponentModel.Container components;
		
		/// <summary>
		/// Holds the running scroll animation so that ScrollToCenter can stop it.
		/// </summary>
		internal TimerScroll TimerScroll
		{
			get
			{
				return mTimerScroll;
			}
			set
			{
				mTimerScroll = value;
			}
		}

		/// <summary>
		/// Forwards the change so that FindNode can locate the node under its new tag.
		/// </summary>
		internal void TagChanged(ASVNode node, object oldTag)
		{
			mNodeList.TagChanged(node,oldTag);
		}
		#endregion

		#region Misc Drawing Methods

		private void DrawGrid(Graphics gfx, System.Drawing.Rectangle clipRect)
		{
			// draw a grid that self scales
			int gridSpacing = GridSpacing;
			while (TransformToView((float)gridSpacing) < 5) gridSpacing += GridSpacing;
			Rectangle clipRectM = TransformFromView(clipRect);
			// One extra line on each side covers the truncation of the integer division, so lines
			// at the clip edges are drawn.
			int startX = clipRectM.Left / gridSpacing - 1;
			int endX = clipRectM.Right / gridSpacing + 1;
			int startY = clipRectM.Top / gridSpacing - 1;
			int endY = clipRectM.Bottom / gridSpacing + 1;
			Pen gridPen = new Pen(mGridColorMinor);
			Pen gridLinesPen = new Pen(mGridColorMajor);
			for (int ix = startX; ix <= endX; ++ix)
			{
				Point ptM = TransformToView(new Point(ix * gridSpacing,0));
				int val = ptM.X;
				// Index 0 is the model axis, which is drawn in the major color.
				Pen p = (ix == 0) ? gridLinesPen : gridPen;
				gfx.DrawLine(p,val,clipRect.Top,val,clipRect.Bottom);
			}
			for (int iy = startY; iy <= endY; ++ iy)
			{
				int val = TransformToView(new Point(0,iy * gridSpacing)).Y;
				Pen p = (iy == 0) ? gridLinesPen : gridPen;
				gfx.DrawLine(p,clipRect.Left,val,clipRect.Right,val);
			}
			gridPen.Dispose();
			gridLinesPen.Dispose();
		}

		#endregion

		#region Mouse Methods

		/// <summary>
		/// The press goes to the mode bound to that button; presses of other buttons are ignored.
		/// </summary>
		private void SchematicControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
 		{
 			if (e.Button == MouseButtons.Left)
 				mLeftCommandMode.OnMouseDown(sender,e);
 			else if (e.Button == MouseButtons.Middle)
 				mMiddleCommandMode.OnMouseDown(sender,e);
 			else if (e.Button == MouseButtons.Right)
 				mRightCommandMode.OnMouseDown(sender,e);
 		}

 		private void SchematicControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
 		{
 			// A move with no button held goes to the left mode's OnMouseFreeMove. A move with
 			// several buttons held matches none of these cases.
 			if (e.Button == MouseButtons.None)
 				mLeftCommandMode.OnMouseFreeMove(sender,e);
 			else if (e.Button == MouseButtons.Left)
 				mLeftCommandMode.OnMouseMove(sender,e);
 			else if (e.Button == MouseButtons.Middle)
 				mMiddleCommandMode.OnMouseMove(sender,e);
 			else if (e.Button == MouseButtons.Right)
 				mRightCommandMode.OnMouseMove(sender,e);
 		}

 		private void SchematicControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
 		{
 			if (e.Button == MouseButtons.Left)
 				mLeftCommandMode.OnMouseUp(sender,e);
 			else if (e.Button == MouseButtons.Middle)
 				mMiddleCommandMode.OnMouseUp(sender,e);
 			else if (e.Button == MouseButtons.Right)
 				mRightCommandMode.OnMouseUp(sender,e);
 		}

 		#endregion

		#region Events

		private void SchematicControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DateTime startTime = DateTime.Now;

			// The grid uses the unchanged clip, while nodes are tested against the clip grown by 2
			// px and converted to model units.
			if (ShowGrid) DrawGrid(e.Graphics,e.ClipRectangle);
			Rectangle clipRect = e.ClipRectangle;
			clipRect.Inflate(2,2);
			Rectangle clipRectM = TransformFromView(clipRect);
			mNodeList.Sort();
			foreach (ASVNode node in mNodeList.DrawList)
			{
				if (node.Hidden) continue;
				if (node.BoundingBox.IntersectsWith(clipRectM)) node.Draw(e.Graphics);
				if (node.InputWires != null)
					foreach (ASVWire wire in node.InputWires)
					{
						// Wires are drawn whatever the clip; they are skipped only when their
						// Target is hidden.
						if (wire.Target.Hidden) continue;
						wire.Draw(e.Graphics,wire.Selected ? WireColorSelected : WireColor);
					}
			}
			if (PostRedrawEvent != null) PostRedrawEvent(this,e);
			mLastFrameTime = DateTime.Now - startTime;
		}

		private void SchematicControl_Resize(object sender, System.EventArgs e)
		{
			Point p = Pan;
			// Shifts Pan by half the size change so the model point at the center stays centered:
			// a width going from 400 to 500 lowers Pan.X by 50.
			Pan = new Point(p.X - (Width - mSize.Width) / 2,p.Y - (Height - mSize.Height) / 2);
			mSize.Width = this.Width;
			mSize.Height = this.Height;
		}
		#endregion

		#region Utility Methods

		private Rectangle RectFromPoints(Point pt1, Point pt2)
		{
			// create a normalized rectangle
			int minX = Math.Min(pt1.X,pt2.X);
			int maxX = Math.Max(pt1.X,pt2.X);
			int minY = Math.Min(pt1.Y,pt2.Y);
			int maxY = Math.Max(pt1.Y,pt2.Y);
			// The rectangle is normalized, so the points can be given in any order; equal X or Y
			// values give zero width or height.
			return new Rectangle(minX,minY,maxX - minX,maxY - minY);
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only when disposing explicitly are the designer components disposed; the base Panel
			// cleanup always runs.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// SchematicControl
			// 

            this.Resize += new System.EventHandler(this.SchematicControl_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SchematicControl_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SchematicControl_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SchematicControl_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SchematicControl_MouseDown);

		}
		#endregion
	}
}

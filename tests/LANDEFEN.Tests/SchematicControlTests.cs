/*
 * Tests the schematic editor control on a form of its own. NewGraph builds a 400 x 300 editor
 * holding two box nodes joined by a Bezier wire. The tests then drive selection, wire picking,
 * moving, panning, rubber-band selection, zoom limits, hiding and deleting through simulated mouse
 * input and direct calls. Positions are checked in model and view coordinates, with the model
 * origin at view (200, 150).
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.SchematicControl;
using Xunit;

namespace LANDEFEN.Tests
{
	public class SchematicControlTests
	{
		/// <summary>A 100 x 40 box centred on its position.</summary>
		class BoxNode : ASVNode
		{
			public BoxNode(string tag, int x, int y) { Tag = tag; Position = new Point(x, y); }
			public override int Width { get { return 100; } }
			public override int Height { get { return 40; } }
			/// <summary>
			/// In model coordinates, the box's top-left lies 50 left of and 20 above the position.
			/// </summary>
			public override Rectangle BoundingBox { get { return new Rectangle(Position.X - 50, Position.Y - 20, 100, 40); } }
			/// <summary>
			/// The box is converted to view coordinates before it is filled.
			/// </summary>
			public override void Draw(Graphics g) { g.FillRectangle(Brushes.White, SchematicControl.TransformToView(BoundingBox)); }
		}

		/// <summary>A 400 x 300 editor (model origin in its middle) holding node a at (0,0), node b
		/// at (0,100) and the wire a-b.</summary>
		static SchematicControl NewGraph(Form form, out BoxNode a, out BoxNode b, out ASVWire wire)
		{
			SchematicControl graph = new SchematicControl();
			graph.Size = new Size(400, 300);
			form.Controls.Add(graph);
			form.Show();
			graph.AddNode(a = new BoxNode("a", 0, 0));
			graph.AddNode(b = new BoxNode("b", 0, 100));
			graph.AddWire(wire = new BezierWire(a, b, "a-b"));
			return graph;
		}

		[Fact]
		public void NodesAreSelectedWiredMovedAndPannedWithTheMouse()
		{
			using (Form form = new Form())
			{
				BoxNode a, b;
				ASVWire wire;
				SchematicControl graph = NewGraph(form, out a, out b, out wire);
				int selectionEvents = 0;
				List<Point> moves = new List<Point>();
				graph.SelectionChangedEvent += delegate { selectionEvents++; };
				graph.NodeChangedEvent += (s, e) => { if (e.Type == SchematicControl.NodeChangedEventArgs.EventType.NodeMoved) moves.Add(e.Position); };

				// View (200, 150) is the model origin, the centre of node a, so the click selects
				// a.
				UserInput.Mouse(graph, "Down", MouseButtons.Left, 200, 150);
				UserInput.Mouse(graph, "Up", MouseButtons.Left, 200, 150);
				Assert.Equal(new object[] { a }, graph.SelectionSet.Cast<object>());
				Assert.True(selectionEvents > 0);

				// The wire runs straight down from a's bottom (0,16) to b's top (0,84).
				graph.LeftCommandMode = new SelectWireCMode(graph);
				// View (200, 200) is model (0, 50), a point on the wire halfway down.
				UserInput.Mouse(graph, "Down", MouseButtons.Left, 200, 200);
				Assert.True(wire.Selected);

				graph.LeftCommandMode = new MoveCMode(graph);
				// A 30 by 20 drag from a's centre moves a to (30, 20). The first move event
				// carries the starting position (0, 0). The wire's start follows from (0, 16) to
				// (30, 36).
				UserInput.Drag(graph, MouseButtons.Left, new Point(200, 150), new Point(230, 170));
				Assert.Equal(new Point(30, 20), a.Position);
				Assert.Equal(new Point(0, 0), moves[0]);
				Assert.Equal(new Point(30, 36), wire.Start);

				UserInput.Drag(graph, MouseButtons.Middle, new Point(100, 100), new Point(130, 110));
				// The expected value is (-200, -150), half the control's size, shifted by the 30
				// by 10 drag.
				Assert.Equal(new Point(-230, -160), graph.Pan);
			}
		}

		[Fact]
		public void RubberBandReplacesTheSelectionAndATinyDragKeepsIt()
		{
			using (Form form = new Form())
			{
				BoxNode a, b;
				ASVWire wire;
				SchematicControl graph = NewGraph(form, out a, out b, out wire);
				graph.SelectNode(b);
				// From the top left corner over a only (a's view box is 150,130 - 250,170).
				UserInput.Drag(graph, MouseButtons.Left, new Point(10, 10), new Point(260, 160));
				Assert.Equal(new object[] { a }, graph.SelectionSet.Cast<object>());
				Assert.False(b.Selected);

				// A one-pixel drag leaves the selection unchanged.
				UserInput.Drag(graph, MouseButtons.Left, new Point(10, 10), new Point(11, 11));
				Assert.Equal(new object[] { a }, graph.SelectionSet.Cast<object>());
			}
		}

		[Fact]
		public void ZoomKeepsThePressedPointAndStaysInItsRange()
		{
			using (Form form = new Form())
			{
				BoxNode a, b;
				ASVWire wire;
				SchematicControl graph = NewGraph(form, out a, out b, out wire);
				graph.LeftCommandMode = new ZoomCMode(graph);
				Point press = new Point(300, 250);
				Point model = graph.TransformFromView(press);
				// 100 pixels up at zoom 1 adds 1.
				UserInput.Drag(graph, MouseButtons.Left, press, new Point(300, 150));
				Assert.Equal(2.0f, graph.Zoom);
				Point after = graph.TransformFromView(press);
				Assert.InRange(after.X - model.X, -1, 1);
				Assert.InRange(after.Y - model.Y, -1, 1);

				// Zoom is clamped on both sides: 10 becomes 3, and 0 becomes ZoomLimit.
				graph.Zoom = 10;
				Assert.Equal(3.0f, graph.Zoom);
				graph.Zoom = 0;
				Assert.Equal(graph.ZoomLimit, graph.Zoom);

				// The whole scene fits, but is never magnified past 1, and sits in the middle.
				graph.ZoomExtents(false);
				Assert.Equal(1.0f, graph.Zoom);
				Assert.Equal(new Point(200, 150), graph.TransformToView(new Point(0, 50)));
			}
		}

		[Fact]
		public void DeletedOrHiddenNodesLeaveNoWireBehind()
		{
			using (Form form = new Form())
			{
				BoxNode a, b;
				ASVWire wire;
				SchematicControl graph = NewGraph(form, out a, out b, out wire);
				graph.SelectNode(b);
				// Hiding b deselects it and takes the wire out of hit tests. Model (0, 50) lies on
				// the wire, and (0, 100) is b's centre.
				graph.HideNode(b);
				Assert.Empty(graph.SelectionSet.Cast<object>());
				Assert.Null(graph.HitTestWires(new Point(0, 50)));
				Assert.Null(graph.HitTest(new Point(0, 100)));

				graph.ShowNode(b);
				Assert.Same(wire, graph.HitTestWires(new Point(0, 50)));
				// Deleting a also removes the wire from b's output wires, leaving one node.
				graph.DeleteNode(a);
				Assert.Empty(b.OutputWires.Cast<object>());
				Assert.Null(graph.HitTestWires(new Point(0, 50)));
				Assert.Equal(1, graph.NodeCount(false));
			}
		}
	}
}

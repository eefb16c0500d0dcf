/*
 * Tests selection, alignment and distribution, key-object picking, layer tools, auto layers and
 * the node picker inside the shared program. Static helpers click and drag in the active viewport
 * and draw rectangles with the Rectangle tool. Others post raw window messages through the Windows
 * Forms platform layer by reflection and run actions by id; other test classes call some of these
 * helpers too. Each test draws its own objects and undoes them, one step per rectangle, so the
 * active layer ends as it began.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host.Tools;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.UILib;
using Xunit;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class SelectionTests
	{
		/// <summary>
		/// Taking the fixture makes the program start before these tests; the value itself is not
		/// kept.
		/// </summary>
		public SelectionTests(ProgramFixture program)
		{
		}

		/// <summary>A left drag (or click) in the active viewport with the active tool.</summary>
		internal static void Drag(int x1, int y1, int x2, int y2)
		{
			// The viewport's first child is the window that receives the mouse input.
			Control window = App.ActiveViewport.Controls[0];
			UserInput.Mouse(window, "Down", MouseButtons.Left, x1, y1);
			UserInput.Mouse(window, "Move", MouseButtons.Left, x2, y2);
			UserInput.Mouse(window, "Up", MouseButtons.Left, x2, y2);
		}

		/// <summary>Draws rectangles with the Rectangle tool (one undo step each), then takes the Select tool again.</summary>
		internal static void DrawRectangles(params int[] corners)
		{
			// Every four numbers give x1, y1, x2, y2 for one rectangle's drag, so the count must
			// be a multiple of four.
			ATool.ActiveTool = RectangleTool.msCD.GetTool();
			for (int i = 0; i < corners.Length; i += 4)
				Drag(corners[i], corners[i + 1], corners[i + 2], corners[i + 3]);
			ATool.ActiveTool = SelectTool.msCD.GetTool();
		}

		/// <summary>Puts the pointer on a point of the control and queues a window message there, as the X server would.</summary>
		internal static void Post(Control control, int msg, int x, int y, int wParam)
		{
			Cursor.Position = control.PointToScreen(new System.Drawing.Point(x, y));
			// XplatUI is internal to the Windows Forms assembly, so its four-parameter PostMessage
			// is found by reflection. The message number is converted to that method's enum
			// parameter type.
			MethodInfo post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
				.First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4);
			// lParam packs the point as window messages do, with y in the high 16 bits and x in
			// the low ones. For example, (120, 120) gives 0x00780078.
			post.Invoke(null, new object[] { control.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, msg), (IntPtr)wParam, (IntPtr)((y << 16) | x) });
		}

		/// <summary>Runs the action while a timer plays the messages (message, x, y, wParam) one per tick.</summary>
		internal static void RunWhile(string action, Control target, params int[] messages)
		{
			// The messages come in groups of four (message, x, y, wParam); next indexes the start
			// of the group still to send.
			int next = 0;
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// The timer ticks only while messages are pumped. The messages therefore arrive
				// while Run is in progress and the action waits for input. The timer stops once
				// the last group is sent.
				Post(target, messages[next], messages[next + 1], messages[next + 2], messages[next + 3]);
				next += 4;
				if (next >= messages.Length)
					timer.Stop();
			};
			timer.Start();
			Run(action);
			timer.Dispose();
		}

		internal static void Run(string action)
		{
			Core.ActionManager[action].Invoke(null, null);
		}

		internal static void Undo(int steps)
		{
			for (int i = 0; i < steps; i++)
				Run("Action.UndoManager.Undo");
			// Clears the selection after undoing so the next steps start with nothing selected.
			Run("Action.Scene.ClearSelectionUpdate");
		}

		/// <summary>Undoes until the entity is out of its layer (for steps whose number varies).</summary>
		internal static void UndoCreation(AEntityNode entity)
		{
			Layer layer = entity.Layer;
			// Undoes at most 50 times, stopping as soon as the entity has left its layer.
			for (int i = 0; i < 50 && layer.Nodes.Contains(entity); i++)
				Run("Action.UndoManager.Undo");
			Run("Action.Scene.ClearSelectionUpdate");
		}

		static float Left(AEntityNode entity)
		{
			// The left edge in the entity's placed position is the minimum X of its local bounding
			// box after the transform is applied.
			return (entity.GetBoundingBox() * entity.Transform).Min.X;
		}

		[Fact]
		public void AlignLeftLinesUpTheSelectionWithThePickedKeyObject()
		{
			DrawRectangles(100, 100, 150, 140, 200, 150, 260, 200, 330, 120, 360, 180);
			Run("Action.Viewport.SelectAll");
			List<AEntityNode> selected = Core.ActiveUIContext.SelectionSet.Cast<AEntityNode>().ToList();
			Assert.Equal(3, selected.Count);
			Assert.True(Core.ActionManager["Action.Layout.AlignLeft"].Enabled);

			Run("Action.Objects.PickKeyMode");
			Assert.IsType<PickKeyMode>(App.CommandModeManager.BaseMode);
			// The click at (230, 170) lies inside the second rectangle (200, 150 to 260, 200). It
			// picks that rectangle as the key and leaves pick mode.
			Drag(230, 170, 230, 170);
			Assert.IsNotType<PickKeyMode>(App.CommandModeManager.BaseMode);
			// Sorted by left edge, the middle entry is the picked key.
			selected = selected.OrderBy(Left).ToList();
			float keyLeft = Left(selected[1]);

			Run("Action.Layout.AlignLeft");
			Assert.All(selected, e => Assert.Equal(keyLeft, Left(e), 4));
			Run("Action.UndoManager.Undo");
			// Undo restores the spread: the first rectangle is left of the key and the third is
			// right of it.
			Assert.True(Left(selected[0]) < keyLeft && Left(selected[2]) > keyLeft);
			Undo(3);
			Assert.Empty(Core.ActiveUIContext.ActiveLayer.Nodes);
		}
	
		[Fact]
		public void LayoutActionsNeedTwoObjectsAndDistributeThree()
		{
			DrawRectangles(100, 100, 120, 120, 150, 100, 170, 120, 300, 100, 320, 120);
			List<AEntityNode> entities = Core.ActiveUIContext.ActiveLayer.Nodes.Cast<AEntityNode>().OrderBy(Left).ToList();
			ISelectionSet selection = Core.ActiveUIContext.SelectionSet;
			selection.AddEntity(entities[0]);
			selection.SelectionChangesFinished();
			// With one object selected, the align action stays disabled.
			Assert.False(Core.ActionManager["Action.Layout.AlignLeft"].Enabled);
			selection.AddEntity(entities[2]);
			selection.SelectionChangesFinished();
			Assert.True(Core.ActionManager["Action.Layout.DistributeHorizontally"].Enabled);
			// With only the outer two selected, distributing leaves the unselected middle
			// rectangle where it was.
			float middle = Left(entities[1]);
			Run("Action.Layout.DistributeHorizontally");
			Assert.Equal(middle, Left(entities[1]));

			// The key joins the distribution though it is not selected.
			LANDEFEN.Host.LayoutKey.Set(entities[1]);
			Run("Action.Layout.DistributeHorizontally");
			Assert.Equal((Left(entities[0]) + Left(entities[2])) / 2, Left(entities[1]), 4);
			// After the command has used the key, it no longer holds one.
			Assert.Null(((ALayoutCommandDesc)LANDEFEN.Host.DistributeHorizontallyCommand.msCD).GetCommand().AlignmentKey);
			Undo(4);
		}

		[Fact]
		public void KeyIsPickedOnlyWhenPressAndReleaseHitTheSameObject()
		{
			DrawRectangles(100, 100, 150, 140);
			Run("Action.Objects.PickKeyMode");
			Control window = App.ActiveViewport.Controls[0];
			// The press is off any object and the release is on the rectangle, so no key is set,
			// yet pick mode still ends.
			UserInput.Mouse(window, "Down", MouseButtons.Left, 300, 300);
			UserInput.Mouse(window, "Up", MouseButtons.Left, 120, 120);
			Assert.IsNotType<PickKeyMode>(App.CommandModeManager.BaseMode);
			Assert.Null(((ALayoutCommandDesc)LANDEFEN.Host.AlignLeftCommand.msCD).GetCommand().AlignmentKey);
			Undo(1);
		}

		[Fact]
		public void LayerToolsTurnOffIsolateAndRestoreTheClickedObjectsLayers()
		{
			// Window message numbers for left button down, left button up and key down.
			const int down = 0x201, up = 0x202, key = 0x100;
			DrawRectangles(100, 100, 150, 140);
			Layer first = Core.ActiveUIContext.ActiveLayer;
			// A second layer with the first layer's style is added beside it and made active, so
			// the next rectangle lands on it.
			Layer second = Core.ActiveUIContext.ObjectCreator.CreateLayer(first.Style);
			first.Container.AddItem(second);
			Core.ActiveUIContext.ActiveLayer = second;
			DrawRectangles(200, 100, 250, 140);
			Control window = App.ActiveViewport.Controls[0];

			// A click at (120, 120) on the first layer's rectangle, followed by Return, leaves
			// only that layer visible.
			RunWhile("Action.Tools.IsolateLayerTool", window, down, 120, 120, 0, up, 120, 120, 0, key, 0, 0, (int)Keys.Return);
			Assert.True(first.Visibility);
			Assert.False(second.Visibility);
			Run("Action.Tools.UnIsolateLayerTool");
			Assert.True(second.Visibility);

			// Each click turns a layer off at once; Esc ends the tool.
			RunWhile("Action.Tools.TurnLayerOffTool", window, down, 220, 120, 0, up, 220, 120, 0, key, 0, 0, (int)Keys.Escape);
			Assert.False(second.Visibility);
			Assert.True(first.Visibility);
			Assert.True(Core.ActionManager.CanEnabled);
			Undo(5);
			Core.Scene.Document.DeleteObject(second);
			Core.ActiveUIContext.ActiveLayer = first;
		}

		[Fact]
		public void NewObjectsGoOnAnAutoLayerOfTheirStyle()
		{
			// A renamed document copy of the default style, so the objects drawn with it differ
			// from the active layer's style.
			IAppearanceStyle style = StyleManager.GetDefaultStyle(Core.ActiveUIContext.Document).DuplicateStyle(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles);
			style.Name = "Thick";
			Layer active = Core.ActiveUIContext.ActiveLayer;
			DrawRectangles(100, 100, 150, 140);
			ObjectCreationManager.SetStyle(style, false);
			DrawRectangles(200, 100, 250, 140, 300, 100, 350, 140);
			// The auto layer is the one node in the container other than the active layer.
			Layer auto = (Layer)active.Container.Nodes.Cast<INode>().Single(n => n != active);
			Assert.True(auto.AutoLayer);
			Assert.Same(style, auto.Style);
			Assert.Equal(2, auto.Nodes.Count);

			// With auto layers off, the new rectangle goes to the active layer, bringing it to two
			// objects.
			ObjectCreationManager.AutoLayer = false;
			DrawRectangles(100, 200, 150, 240);
			ObjectCreationManager.AutoLayer = true;
			Assert.Equal(2, active.Nodes.Count);
			// Clears the style and undoes the four rectangles; the auto layer and the style are
			// then removed by hand.
			ObjectCreationManager.SetStyle(null, false);
			Undo(4);
			Core.Scene.Document.DeleteObject(auto);
			StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles).Remove(style);
		}

		[Fact]
		public void SelectionActionsSkipLockedLayersAndDeleteUndoes()
		{
			DrawRectangles(100, 100, 150, 140, 200, 100, 250, 140);
			Layer layer = Core.ActiveUIContext.ActiveLayer;
			AEntityNode first = (AEntityNode)layer.Nodes[0];
			Core.ActiveUIContext.SelectionSet.AddEntity(first);
			// The view draws the new selection at once.
			Control window = App.ActiveViewport.Controls[0];
			int paints = 0;
			PaintEventHandler painted = delegate { paints++; };
			// Update flushes any pending paint first, so only the paint caused by the invert is
			// counted.
			window.Update();
			window.Paint += painted;
			Run("Action.Viewport.InvertSelection");
			window.Update();
			window.Paint -= painted;
			// Exactly one paint shows that the view redrew for the new selection without waiting.
			Assert.Equal(1, paints);
			Assert.Equal(new[] { layer.Nodes[1] }, Core.ActiveUIContext.SelectionSet.Cast<INode>());
			Run("Action.Scene.DeleteNodesSelected");
			// Deleted entities stay in Nodes marked IsDeleted, so only the live ones are counted.
			Assert.Equal(1, layer.Nodes.Cast<AEntityNode>().Count(e => !e.IsDeleted));
			Assert.Equal(0, Core.ActiveUIContext.SelectionSet.Count);
			Run("Action.UndoManager.Undo");
			Assert.Equal(2, layer.Nodes.Cast<AEntityNode>().Count(e => !e.IsDeleted));

			layer.Locked = true;
			// Select all skips the objects on the locked layer.
			Run("Action.Viewport.SelectAll");
			Assert.Equal(0, Core.ActiveUIContext.SelectionSet.Count);
			layer.Locked = false;
			Undo(3);
		}
	
		[Fact]
		public void AltClickOnOverlappingObjectsLetsTheUserPickOneInTheNodePicker()
		{
			DrawRectangles(100, 100, 200, 200, 150, 150, 250, 250);
			AEntityNode back = (AEntityNode)Core.ActiveUIContext.ActiveLayer.Nodes[0];
			// The X11 platform layer keeps key state in a private table. Setting the 0x80 down bit
			// for Keys.Menu makes the next click read as an Alt-click.
			object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
			keys[(int)Keys.Menu] = 0x80;
			try
			{
				// Point (175, 175) lies in both rectangles, which overlap from 150 to 200, so the
				// picker lists two entries. Choosing the second selects the back rectangle, the
				// one drawn first.
				ColorDialogTests.WithDialogs(() => Drag(175, 175, 175, 175), delegate
				{
					NodePicker picker = Application.OpenForms.OfType<NodePicker>().Single();
					Assert.Equal(2, picker.Count);
					picker[1] = true;
					ColorDialogTests.Field<LANDEFEN.UI.CustomControls.PushButton>(picker, "buttonOK").PerformClick();
				});
			}
			finally
			{
				// Alt is cleared even when the dialog step throws, so later input is not read as
				// Alt.
				keys[(int)Keys.Menu] = 0;
			}
			Assert.Equal(new[] { back }, Core.ActiveUIContext.SelectionSet.Cast<AEntityNode>());
			// Undoes the two rectangles drawn at the start of this test.
			Undo(2);
		}
	}
}

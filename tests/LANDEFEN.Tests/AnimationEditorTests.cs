using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.Host;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Shares the running program with the other "Program" tests, so each test must undo its keys
	/// and close the palette again.
	/// </summary>
	[Collection("Program")]
	public class AnimationEditorTests
	{
		public AnimationEditorTests(ProgramFixture program)
		{
		}

		/// <summary>Presses on a point of the editor, drags by (dx, dy) and lets go.</summary>
		static void Drag(Control2D editor, int x, int y, int dx, int dy)
		{
			UserInput.Mouse(editor, "Down", MouseButtons.Left, x, y);
			UserInput.Mouse(editor, "Move", MouseButtons.Left, x + dx, y + dy);
			UserInput.Mouse(editor, "Up", MouseButtons.Left, x + dx, y + dy);
		}

		/// <summary>Opens the Animation palette and keys the first value at the frames given.</summary>
		static AnimationPalette Open(out InSocket opacity, params int[] frames)
		{
			SelectionTests.Run(AnimationPalette.ActionID);
			AnimationPalette palette = TextPropertyTests.Find<AnimationPalette>(App.GetPalette(AnimationPalette.ActionID).Parent);
			// The first track is the socket every test keys and checks, called opacity here.
			opacity = ((ProcNodeInfoStack)palette.Tracks[0]).Socket;
			foreach (int frame in frames)
			{
				// Each frame is set in the spinner before the key button is clicked, giving one
				// key per frame.
				TextPropertyTests.Find<NumericUpDown>(palette).Value = frame;
				TextPropertyTests.Find<Button>(palette).PerformClick();
			}
			return palette;
		}

		/// <summary>The colour the editor draws at the point.</summary>
		static int Drawn(Control2D editor, int x, int y)
		{
			using (Bitmap shot = new Bitmap(editor.Width, editor.Height))
			{
				editor.DrawToBitmap(shot, new Rectangle(Point.Empty, editor.Size));
				return shot.GetPixel(x, y).ToArgb();
			}
		}

		static void Close(InSocket opacity)
		{
			// Capped at ten undos so a failing undo cannot loop forever.
			for (int i = 0; i < 10 && opacity.KeyTimes.Count > 0; i++)
				SelectionTests.Run("Action.UndoManager.Undo");
			Core.TimeManager.CurrentTime = TimeValue.Zero;
			SelectionTests.Run(AnimationPalette.ActionID);
		}

		[Fact]
		public void CurveEditorDragsAKeysValueAndTrackEditorDeletesAKey()
		{
			InSocket opacity;
			AnimationPalette palette = Open(out opacity, 0, 30);
			Assert.Equal(2, opacity.KeyTimes.Count);

			CurveControl curves = TextPropertyTests.Find<CurveControl>(palette);
			IControl2DViewParams view = curves.ViewParams;
			// Dragging the key at 1.0 s down 50 pixels sets its value to 0.5. Halfway, at 0.5 s,
			// the curve then reads (1.0 + 0.5) / 2 = 0.75.
			Drag(curves, view.XToView(1.0), view.YToView(1.0), 0, 50);
			Assert.Equal(0.5f, (float)opacity.GetValue(new TimeValue(1.0)), 2);
			Assert.Equal(0.75f, (float)opacity.GetValue(new TimeValue(0.5)), 2);

			TrackControl tracks = TextPropertyTests.Find<TrackControl>(palette);
			// A drag of (0, 0) is a plain click; y = 10 falls on the first track row.
			Drag(tracks, tracks.ViewParams.XToView(0.0), 10, 0, 0);
			Assert.True(opacity.GetKey(TimeValue.Zero).Selected);
			// OnKeyDown is protected, so it is called by reflection, skipping the message filter.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tracks, new object[] { new KeyEventArgs(Keys.Delete) });
			// Frame 30 keyed in Open is 1.0 s, so 30 frames make a second.
			Assert.Equal(new[] { new TimeValue(1.0) }, opacity.KeyTimes);
			Close(opacity);
			Assert.Empty(opacity.KeyTimes);
		}
	
		[Fact]
		public void KeysMoveByWholeFramesAsOneStepAndABoxSelectsKeysToDelete()
		{
			InSocket opacity;
			AnimationPalette palette = Open(out opacity, 0, 30);
			TrackControl tracks = TextPropertyTests.Find<TrackControl>(palette);
			// 16 pixels moves the key from frame 30 to 46, one frame per pixel at this zoom. The
			// key at 0 stays unselected and in place.
			Drag(tracks, tracks.ViewParams.XToView(1.0), 10, 16, 0);
			Assert.Equal(new[] { TimeValue.Zero, Core.TimeManager.FrameToTimeValue(46) }, opacity.KeyTimes);
			Assert.False(opacity.GetKey(TimeValue.Zero).Selected);
			SelectionTests.Run("Action.UndoManager.Undo");
			Assert.Equal(new[] { TimeValue.Zero, new TimeValue(1.0) }, opacity.KeyTimes);

			CurveControl curves = TextPropertyTests.Find<CurveControl>(palette);
			// The box starts 10 pixels up and left of the key at (0 s, 1.0) and spans 60 by 20
			// pixels, taking in both keys.
			Drag(curves, curves.ViewParams.XToView(0.0) - 10, curves.ViewParams.YToView(1.0) - 10, 60, 20);
			Assert.True(opacity.GetKey(TimeValue.Zero).Selected && opacity.GetKey(new TimeValue(1.0)).Selected);
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(curves, new object[] { new KeyEventArgs(Keys.Delete) });
			Assert.Empty(opacity.KeyTimes);
			SelectionTests.Run("Action.UndoManager.Undo");
			Assert.Equal(2, opacity.KeyTimes.Count);
			Close(opacity);
		}
	
		[Fact]
		public void BothEditorsDrawAKeyAsItIsSelectedAndMoved()
		{
			InSocket opacity;
			AnimationPalette palette = Open(out opacity, 0, 30);
			TrackControl tracks = TextPropertyTests.Find<TrackControl>(palette);
			CurveControl curves = TextPropertyTests.Find<CurveControl>(palette);
			int x = tracks.ViewParams.XToView(1.0), cx = curves.ViewParams.XToView(1.0), cy = curves.ViewParams.YToView(1.0);
			Assert.Equal(UIColorManager.GetColor("TrackViewUnselectedKey").ToArgb(), Drawn(tracks, x, 10));
			Assert.NotEqual(Color.Black.ToArgb(), Drawn(curves, cx, cy));

			Drag(tracks, x, 10, 0, 0);
			Assert.Equal(UIColorManager.GetColor("TrackViewSelectedKey").ToArgb(), Drawn(tracks, x, 10));
			// Selecting in the track editor turns the same key black in the curve editor.
			Assert.Equal(Color.Black.ToArgb(), Drawn(curves, cx, cy));
			Drag(curves, cx, cy, 0, 50);
			Assert.Equal(Color.Black.ToArgb(), Drawn(curves, cx, cy + 50));
			Close(opacity);
		}

		[Fact]
		public void AClickedEditorTakesTheKeysSoDeleteIsNoShortcutOfTheDrawing()
		{
			InSocket opacity;
			AnimationPalette palette = Open(out opacity, 0);
			TrackControl tracks = TextPropertyTests.Find<TrackControl>(palette);
			Drag(tracks, tracks.ViewParams.XToView(0.0), 10, 0, 0);
			Assert.True(tracks.Focused);
			// Delete sent to the focused track editor must reach it. A false from the filter means
			// it is not taken as a shortcut.
			Message down = Message.Create(tracks.Handle, Win32.WM_KEYDOWN, (IntPtr)Keys.Delete, IntPtr.Zero);
			Assert.False(new LANDEFEN.UI.CustomControls.MessageFilter().PreFilterMessage(ref down));
			Close(opacity);
		}
	}
}

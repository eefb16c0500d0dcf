/*
 * Tests the pack page of the performance tuning dialog inside the program shared by the Program
 * collection. The page's three private object counts are read by reflection. Because the page
 * updates a moment after a change, Settled polls until the count a test expects appears. Pack
 * drives the page's combo box and button as a user would. Tests that load files first save the
 * current scene to a temp file and reload it at the end, and undo reverts any packing. One test
 * grows a layer until a redraw is slow enough to show the busy notice.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.Display.DisplayEvaluation;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host.Tools;
using LANDEFEN.MathLib;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.PerformanceTunning;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Joins the Program collection, so these tests share one started program and do not run in
	/// parallel with the other classes in that collection.
	/// </summary>
	[Collection("Program")]
	public class PerformanceTuningTests
	{
		readonly ProgramFixture mProgram;

		public PerformanceTuningTests(ProgramFixture program)
		{
			mProgram = program;
		}

		static PackLayersContentControl Page()
		{
			// Takes the first pack page among the dialog's direct children; First throws when the
			// dialog has none.
			return PerformanceTuningDialog.DialogInstance.Controls.OfType<PackLayersContentControl>().First();
		}

		/// <summary>Object counts of the pack page: none packed, all packed, current.</summary>
		static int[] Counts()
		{
			// The fields are private, so reflection reads them. The order of the names fixes the
			// indexes used by Settled and by the asserted arrays.
			return new[] { "mDocumentNonePackObjectsCount", "mDocumentAllPackedObjectsCount", "mDocumentCurrentObjectsCount" }
				.Select(f => (int)typeof(PackLayersContentControl).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page()))
				.ToArray();
		}

		/// <summary>The pack page's counts once it caught up (it updates a moment after a change).</summary>
		static int[] Settled(int index, int count)
		{
			// Waits at most 50 rounds of 20 ms, pumping messages so the page can catch up. On
			// timeout it still returns the counts, and the caller's assertion then reports the
			// mismatch.
			for (int i = 0; i < 50 && Counts()[index] != count; i++)
			{
				Thread.Sleep(20);
				Application.DoEvents();
			}
			return Counts();
		}

		static void Open(string file, int objects)
		{
			FileIO.LoadFile(file);
			// Waits until the none-packed count equals the file's object number, the sign that the
			// page has taken in the new document.
			Settled(0, objects);
		}

		static string Sample
		{
			// The sample is expected beside the test binaries; the tests rely on it holding two
			// objects.
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartExperience/Sample1.irf"); }
		}

		/// <summary>Chooses the layers to pack in the page's list and presses Pack.</summary>
		internal static void Pack(string layers)
		{
			ComboBox packs = (ComboBox)Page().Controls.Find("mPackAllComboBox", true)[0];
			// Picks the item whose display text matches. IndexOf gives -1 when none does, which
			// leaves the combo box with no selection.
			packs.SelectedIndex = packs.Items.Cast<object>().Select(packs.GetItemText).ToList().IndexOf(layers);
			// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
			// protected raiser is invoked by reflection to make the page react as it would to a
			// user's choice.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(packs, new object[] { EventArgs.Empty });
			((Button)Page().Controls.Find("mPackButton", true)[0]).PerformClick();
			Application.DoEvents();
		}

		[Fact]
		public void TheTunerPacksTheLayersSoFewerObjectsAreDrawnAndUndoUnpacksThem()
		{
			// A unique temp file keeps the current scene so it can be reloaded when the test ends.
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			Core.Scene.Document.SaveSceneFile(saved);
			Open(Sample, 2);
			Core.ActionManager["Action.Scene.PerformanceTuning.OpenPerformanceTuningDialog"].Invoke();
			Assert.True(PerformanceTuningDialog.DialogInstance.Visible);
			// Sample1 gives 2 objects unpacked, 1 when everything is packed, and 2 drawn now.
			Assert.Equal(new[] { 2, 1, 2 }, Counts());
			Assert.Equal(1f, Page().PerformanceImprovement);
			float before = PerformanceTuningDialog.DialogInstance.DocumentPerformanceImprovement;

			Pack("Pack all layers");
			Assert.True(Core.Scene.Document.ActiveLayer.Packed);
			// Packing brings the current count from 2 down to the all-packed figure of 1.
			Assert.Equal(new[] { 2, 1, 1 }, Settled(2, 1));
			Assert.Equal(0f, Page().PerformanceImprovement);
			Assert.True(PerformanceTuningDialog.DialogInstance.DocumentPerformanceImprovement < before);

			// Undo unpacks the layer, so the current count returns to 2.
			Core.UndoManager.Undo();
			Assert.False(Core.Scene.Document.ActiveLayer.Packed);
			Assert.Equal(new[] { 2, 1, 2 }, Settled(2, 2));
			PerformanceTuningDialog.DialogInstance.Hide();
			// Reloading the saved scene gives later tests in the collection the document they
			// started with.
			FileIO.LoadFile(saved);
		}

		/// <summary>Redraws the view; true when its busy notice showed meanwhile (and went with the redraw's end).</summary>
		static bool RedrawShowsTheNotice()
		{
			bool started = false, ended = false, shown = false;
			EventHandler<EvaluationEventArgs> watch = delegate(object sender, EvaluationEventArgs e)
			{
				// Only this viewport's evaluation events count. An end is noted only after a
				// start, so an end left over from an earlier evaluation is ignored.
				started |= e.Type == EvaluationEventArgs.EventType.EvaluationStart;
				ended |= started && e.Type == EvaluationEventArgs.EventType.EvaluationEnd;
			};
			App.ActiveViewport.EvaluationEvent += watch;
			App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Full);
			// Pumps messages until the redraw ends, and on every pass records whether any notice
			// form was visible. The loop has no time limit; it waits as long as the redraw takes.
			while (!ended)
			{
				Application.DoEvents();
				shown |= App.ActiveViewport.Controls.OfType<CanvasWorkingNotificationForm>().Any(f => f.Visible);
			}
			App.ActiveViewport.EvaluationEvent -= watch;
			// True only when the notice was seen during the redraw and is hidden afterwards.
			// Single throws unless the viewport holds exactly one notice form.
			return shown && !App.ActiveViewport.Controls.OfType<CanvasWorkingNotificationForm>().Single().Visible;
		}

		[Fact]
		public void TheTunerOpenedAgainComesAboveTheMainWindow()
		{
			Core.ActionManager["Action.Scene.PerformanceTuning.OpenPerformanceTuningDialog"].Invoke();
			PerformanceTuningDialog.DialogInstance.Close();
			// The main window is raised first, so the reopened dialog has to come above it on its
			// own.
			App.TopLevelForm.BringToFront();
			Core.ActionManager["Action.Scene.PerformanceTuning.OpenPerformanceTuningDialog"].Invoke();
			Assert.True(ColorDialogTests.Above(PerformanceTuningDialog.DialogInstance, App.TopLevelForm));
			PerformanceTuningDialog.DialogInstance.Close();
		}

		[Fact]
		public void ARedrawOfManyObjectsThatTakesLongShowsTheBusyNoticeUntilItEnds()
		{
			using (new KeptDocument())
			{
				Layer layer = Core.Scene.Document.ActiveLayer;
				bool shown = false;
				// Objects are added until a redraw takes long on this machine (over a second).
				for (int round = 0; round < 2 && !shown; round++)
				{
					// Each round adds 500000 rectangles 0.0002 wide on a 500 by 500 grid of
					// spacing 0.0004, from -0.1 upward. Because i / 500 % 500 wraps, each cell
					// gets two. For example, i = 501 gives column 1, row 1: corners (-0.0996,
					// -0.0996) and (-0.0994, -0.0994).
					for (int i = 0; i < 500000; i++)
						layer.AddItem(new RectangleEntity(new Point3(i % 500 * 0.0004f - 0.1f, i / 500 % 500 * 0.0004f - 0.1f, 0), new Point3(i % 500 * 0.0004f - 0.0998f, i / 500 % 500 * 0.0004f - 0.0998f, 0)));
					shown = RedrawShowsTheNotice();
				}
				Assert.True(shown);
				Label notice = ModalSteps.Get<Label>(App.ActiveViewport.Controls.OfType<CanvasWorkingNotificationForm>().Single(), "mContentLabel");
				// Measures the notice text wrapped at the label's width. The assertion fails,
				// showing the text, when the text needs more width or height than the label has.
				System.Drawing.Size needed = TextRenderer.MeasureText(notice.Text, notice.Font, new System.Drawing.Size(notice.Width, 0), TextFormatFlags.WordBreak);
				Assert.True(needed.Width <= notice.Width && needed.Height <= notice.Height, notice.Text);
			}
		}

		[Fact]
		public void NeighboursThatDrawAtAnotherScaleAreSeparateObjectsWhenPacked()
		{
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			Core.Scene.Document.SaveSceneFile(saved);
			Open(Sample, 2);
			Layer layer = Core.Scene.Document.ActiveLayer;
			// Two equal rectangles at the origin, one scaled by 2 in x and y, are added to
			// Sample1's two objects.
			RectangleEntity big = new RectangleEntity(new Point3(0, 0, 0), new Point3(0.01f, 0.01f, 0));
			Matrix3 twice = new Matrix3();
			twice.PostScale(new Vector3(2, 2, 1));
			big.SetTransform(twice, false);
			layer.AddItem(big);
			layer.AddItem(new RectangleEntity(new Point3(0, 0, 0), new Point3(0.01f, 0.01f, 0)));
			// Saving and reopening makes the page count the four objects from a fresh load.
			string mixed = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			Core.Scene.Document.SaveSceneFile(mixed);
			Open(mixed, 4);

			// The all-packed figure rises from Sample1's 1 to 3, so the two added rectangles count
			// as two packed objects rather than joining one.
			Assert.Equal(new[] { 4, 3, 4 }, Counts());
			PerformanceTuningDialog.OpenPerformanceTuningDialog();
			Pack("Pack all layers");
			// After packing, the current count matches the all-packed figure of 3.
			Assert.Equal(new[] { 4, 3, 3 }, Settled(2, 3));
			Core.UndoManager.Undo();
			PerformanceTuningDialog.DialogInstance.Hide();
			FileIO.LoadFile(saved);
		}

		[Fact]
		public void CountsFollowObjectsDrawnWhileTheTunerIsOpenAndPackingThemGoesOn()
		{
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			Core.Scene.Document.SaveSceneFile(saved);
			Open(Sample, 2);
			PerformanceTuningDialog.OpenPerformanceTuningDialog();
			// One rectangle is drawn while the dialog is open, and Settled waits for the
			// none-packed count to reach 3.
			SelectionTests.DrawRectangles(100, 100, 150, 140);
			Assert.Equal(new[] { 3, 1, 3 }, Settled(0, 3));
			Pack("Pack all layers");
			// The newly drawn rectangle is packed with the rest, leaving one drawn object.
			Assert.Equal(new[] { 3, 1, 1 }, Settled(2, 1));
			Core.UndoManager.Undo();
			Assert.Equal(new[] { 3, 1, 3 }, Settled(2, 3));
			PerformanceTuningDialog.DialogInstance.Hide();
			FileIO.LoadFile(saved);
		}
	}
}

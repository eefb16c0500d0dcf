using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Desktops and the Customize UI editor, views in the secondary view and in floating windows,
	/// actions run from menus, buttons and toggles, keyboard shortcuts and keyboard files.
	/// </summary>
	[Collection("Program")]
	public class DesktopTests
	{
		readonly ProgramFixture mProgram;

		public DesktopTests(ProgramFixture program)
		{
			mProgram = program;
		}

		#region Helpers

		/// <summary>The main menu's item reached through the given texts.</summary>
		MenuItem Menu(params string[] texts)
		{
			Menu menu = mProgram.Form.Menu;
			foreach (string text in texts)
				menu = menu.MenuItems.Cast<MenuItem>().First(i => i.Text.Split('\t')[0].Replace("&", "").Trim() == text);
			return (MenuItem)menu;
		}

		SplittableView Desktop
		{
			get { return mProgram.Form.Controls.OfType<SplittableView>().Single(); }
		}

		static T Find<T>(Control root, Func<T, bool> match) where T : Control
		{
			T found = root as T;
			if (found != null && match(found))
				return found;
			foreach (Control child in root.Controls)
			{
				found = Find(child, match);
				if (found != null)
					return found;
			}
			return null;
		}

		static T Find<T>(Control root) where T : Control
		{
			return Find<T>(root, c => true);
		}

		static PushButton Button(Control root, string text)
		{
			return Find<PushButton>(root, b => b.Text == text);
		}

		static void Mouse(Control control, string handler, int x, int y)
		{
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		/// <summary>A press and release at a point of the editor's overlay, in desktop coordinates.</summary>
		static void Press(int x, int y)
		{
			Control overlay = Application.OpenForms.Cast<Form>()
				.Select(f => f.Controls.Cast<Control>().FirstOrDefault(c => c.GetType().Name == "LayoutPanel"))
				.Single(c => c != null);
			// The pointer is put there too, so that the moves the window system reports agree.
			Cursor.Position = overlay.PointToScreen(new System.Drawing.Point(x, y));
			Application.DoEvents();
			Mouse(overlay, "OnMouseMove", x, y);
			Application.DoEvents();
			Mouse(overlay, "OnMouseDown", x, y);
			Mouse(overlay, "OnMouseUp", x, y);
		}

		/// <summary>Once the next dialog of this kind opens, a timer hands it to answer.</summary>
		static void WhenOpen<T>(Func<Form, T> dialog, Action<T> answer) where T : class
		{
			Timer timer = new Timer { Interval = 50 };
			int ticks = 0;
			timer.Tick += delegate
			{
				T found = Application.OpenForms.Cast<Form>().Select(dialog).FirstOrDefault(d => d != null);
				if (found != null || ++ticks > 100)
					timer.Dispose();
				if (found != null)
					answer(found);
			};
			timer.Start();
		}

		/// <summary>Clicks the button of the next message box.</summary>
		static void Answer(string button)
		{
			WhenOpen(f => f as V12MessageBox, box => Find<Button>(box, b => b.Text == button).PerformClick());
		}

		/// <summary>Types the path into the next file dialog (Mono's own) and clicks its Save or Open.</summary>
		static void AnswerFile(string path)
		{
			FieldInfo owner = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic)
				.GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
			WhenOpen(f => owner.DeclaringType.IsInstanceOfType(f) ? owner.GetValue(f) as FileDialog : null, dialog =>
			{
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
				((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
				((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(dialog)).PerformClick();
			});
		}

		static string TempFile(string name)
		{
			string folder = Path.Combine(Path.GetTempPath(), "DesktopTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		#endregion

		[Fact]
		public void CustomizeUiSplitsSavesResetsAndDesktopsSwitch()
		{
			Menu("View", "Desktops", "Secondary").PerformClick();
			Assert.NotNull(Find<SecondaryView>(Desktop));
			Assert.True(Menu("View", "Desktops", "Secondary").Checked);
			Assert.False(Menu("View", "Desktops", "Viewport").Checked);

			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Split").PerformClick();
			ViewFrame frame = Desktop.Controls.OfType<ViewFrame>().Single();
			Answer("Yes");
			Press(frame.Left + frame.Width * 3 / 4, frame.Top + frame.Height / 4);
			Assert.NotNull(Find<Control>(Desktop, c => c.GetType().Name == "EmptyControl"));

			string file = TempFile("Split.cui");
			AnswerFile(file);
			Button(editor, "Save UI").PerformClick();
			Assert.Contains("Action.CustomControls.EmptyControl", File.ReadAllText(file));

			Button(editor, "Reset").PerformClick();
			Assert.Null(Find<Control>(Desktop, c => c.GetType().Name == "EmptyControl"));
			editor.Close();
			Assert.Null(CUIForm.Form);
			Menu("View", "Desktops", "Viewport").PerformClick();
			Assert.Null(Find<SecondaryView>(Desktop));
			Directory.Delete(Path.GetDirectoryName(file), true);
		}

		[Fact]
		public void SplitCancelRubberAndDeleteKeepTheLayoutsRules()
		{
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Split").PerformClick();
			ViewFrame frame = Desktop.Controls.OfType<ViewFrame>().Single();
			Answer("Cancel");
			Press(frame.Left + frame.Width / 2, frame.Top + frame.Height / 2);
			Assert.Equal(3, Desktop.Controls.Count);

			// The rubber pane takes the space left over; deleting it hands that to the largest pane.
			V12StatusBar status = Desktop.Controls.OfType<V12StatusBar>().Single();
			Button(editor, "Set Rubber").PerformClick();
			Press(status.Left + status.Width / 2, status.Top + 10);
			Assert.Same(status, Desktop.Controls[Desktop.RubberIndex]);
			Button(editor, "Delete").PerformClick();
			Press(status.Left + status.Width / 2, status.Top + status.Height / 2);
			Assert.DoesNotContain(status, Desktop.Controls.Cast<Control>());
			Assert.Same(frame, Desktop.Controls[Desktop.RubberIndex]);

			Button(editor, "Reset").PerformClick();
			Assert.NotNull(Find<V12StatusBar>(Desktop));
			editor.Close();
		}

		[Fact]
		public void PopulateDropsTheDropSourcesControlOntoAPane()
		{
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Populate").PerformClick();
			Form source = Application.OpenForms.Cast<Form>().Single(f => f.Name == "CustomControlsSource");
			ControlContainer dropped = new ControlContainer((ACustomControlClassDesc)Button(source, "Secondary View").Tag);
			ViewFrame frame = Desktop.Controls.OfType<ViewFrame>().Single();
			Control overlay = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Cast<Control>()).Single(c => c.GetType().Name == "LayoutPanel");
			System.Drawing.Point at = Desktop.PointToScreen(new System.Drawing.Point(frame.Left + 50, frame.Top + 50));
			foreach (string handler in new[] { "OnDragOver", "OnDragDrop" })
				typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(overlay,
					new object[] { new DragEventArgs(new DataObject(dropped), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy) });

			SecondaryView view = Desktop.Controls.OfType<SecondaryView>().Single();
			Assert.DoesNotContain(frame, Desktop.Controls.Cast<Control>());
			Assert.Same(view, App.SecondaryView);
			Button(editor, "Reset").PerformClick();
			Assert.Null(App.SecondaryView);
			editor.Close();
			Assert.False(source.Visible);
		}

		[Fact]
		public void SetStartUpAndNewDesktopNameTheirFiles()
		{
			string standard = DesktopManager.StandardFile;
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			try
			{
				AnswerFile(Path.Combine(Path.GetDirectoryName(standard.Replace('\\', '/')), "Secondary.cui"));
				Button(editor, "Set Start-up").PerformClick();
				Assert.Equal("Secondary.cui", Core.DefaultsManager.GetDefault("Desktop", typeof(DesktopManager), "Startup"));
				Assert.NotNull(Find<V12Label>(editor, l => l.Text == "Start-up: Secondary.cui"));

				string file = TempFile("Fresh.cui");
				AnswerFile(file);
				Button(editor, "New Desktop").PerformClick();
				Assert.Equal(file, DesktopManager.CurDesktop);
				Assert.Equal("Fresh", Menu("View", "Desktops", "Fresh").Text);
				Assert.NotNull(Find<Control>(Desktop, c => c.GetType().Name == "EmptyControl"));
				Menu("View", "Desktops", "Viewport").PerformClick();
				Core.ActionManager.Remove("Action.Desktops.Fresh");
				ActionGroupManager.GroupFromCategoryID("Category.Actions.UserInterface.Desktops").Remove("Action.Desktops.Fresh");
				App.UpdateMainMenu();
			}
			finally
			{
				editor.Close();
				DesktopManager.StandardFile = standard;
				Core.DefaultsManager.RemoveDefault("Desktop", typeof(DesktopManager), "Startup");
			}
		}
	}
}

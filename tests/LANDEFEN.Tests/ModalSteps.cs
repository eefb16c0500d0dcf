using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Drives the modal dialogs a program action opens: each step waits for the newest shown form of
	/// its type and acts on it, from a timer that ticks inside the dialogs' message loops.
	/// </summary>
	static class ModalSteps
	{
		public static Tuple<Type, Action<Form>> On<T>(Action<T> act) where T : Form
		{
			return Tuple.Create(typeof(T), (Action<Form>)(f => act((T)f)));
		}

		/// <summary>Clicks the button of the message box (the newest one) that has the text.</summary>
		public static Tuple<Type, Action<Form>> Answer(string button, List<string> messages = null)
		{
			return On<V12MessageBox>(box =>
			{
				if (messages != null)
					messages.Add((string)typeof(V12MessageBox).GetField("mText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
				All(box).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
			});
		}

		public static void Run(Action start, params Tuple<Type, Action<Form>>[] steps)
		{
			Queue<Tuple<Type, Action<Form>>> queue = new Queue<Tuple<Type, Action<Form>>>(steps);
			Exception error = null;
			int waited = 0;
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != LANDEFEN.AppApi.App.TopLevelForm);
				if (error != null || ++waited > (queue.Count == 0 ? 10 : 100))
				{
					// Out of steps for a second (or stuck): a dialog still open (modal, or in its
					// own modal loop as the wizards are) is closed so the action returns.
					if (top != null && (top.Modal || (top as IModalDialog)?.InModal == true))
						top.DialogResult = DialogResult.Cancel;
					return;
				}
				if (top == null || queue.Count == 0 || !queue.Peek().Item1.IsInstanceOfType(top))
					return;
				waited = 0;
				Action<Form> step = queue.Dequeue().Item2;
				// Run from the message loop, not from the tick: Mono does not tick a timer again
				// while its handler runs, and the step may open the next modal dialog.
				top.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						step(top);
					}
					catch (Exception e)
					{
						error = e;
					}
				});
			};
			timer.Start();
			try
			{
				start();
				for (int i = 0; i < 5; i++)
					Application.DoEvents();
			}
			finally
			{
				timer.Dispose();
			}
			if (error != null)
				throw new Exception("A dialog step failed", error);
			Assert.Empty(queue);
		}

		public static IEnumerable<Control> All(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control c in All(child))
					yield return c;
			}
		}

		public static T Get<T>(Control form, string name) where T : Control
		{
			return (T)All(form).First(c => c.Name == name);
		}

		/// <summary>Picks the first item of a combo box that starts with the text, as the user does:
		/// the list drops down, the item is selected, the list closes.</summary>
		public static void Pick(ComboBox combo, string text)
		{
			combo.DroppedDown = true;
			combo.SelectedIndex = combo.Items.Cast<object>().Select(i => combo.GetItemText(i)).ToList().FindIndex(t => t.StartsWith(text));
			combo.DroppedDown = false;
		}

		/// <summary>Types the name into a file dialog and presses its OK button.</summary>
		public static void TypeFile(Form dialog, string file)
		{
			Get<Control>(dialog, "mFilenameComboBox").Text = file;
			Get<Button>(dialog, "mOkButton").PerformClick();
		}

		public static MenuItem Menu(Menu menu, params string[] path)
		{
			foreach (string text in path)
				menu = menu.MenuItems.Cast<MenuItem>().First(i => i.Text.Split('\t')[0].Replace("&", "").Trim() == text);
			return (MenuItem)menu;
		}
	}

	/// <summary>Keeps the scene's document (contents, page, name, modified flag) and puts it back.</summary>
	sealed class KeptDocument : IDisposable
	{
		readonly string mFile = Path.Combine(Path.GetTempPath(), "kept-" + Guid.NewGuid().ToString("N") + ".irf");
		readonly string mName = Core.Scene.CurrentFileName;
		readonly bool mModified = Core.Scene.Document.IsModified;

		public KeptDocument()
		{
			Core.Scene.Document.SaveSceneFile(mFile);
		}

		public void Dispose()
		{
			Core.Scene.Document.LoadSceneFile(mFile);
			Core.Scene.Document.DataManager.CurrentFileName = mName;
			Core.Scene.Document.ModifiedFlag = mModified;
			File.Delete(mFile);
			LANDEFEN.AppApi.App.UpdateTitleBar();
		}
	}
}

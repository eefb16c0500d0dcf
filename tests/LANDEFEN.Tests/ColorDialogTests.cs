/*
 * Tests the colour dialog and its colour-book tools from start to finish. These xUnit tests share
 * the "Program" collection fixture. Modal dialogs block the test thread, so each test passes the
 * call that opens them to WithDialogs, whose timer runs scripted steps on the form that Open
 * finds. Private controls are reached by name through Field, and colours are entered through
 * SetRgb. Above reads the X server's window stacking order through libX11 and the toolkit's
 * internal X11 types. Several tests end by undoing the text they placed and running the text
 * palette action again, because every test in the collection runs against one program.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.Host;
using LANDEFEN.MathLib;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ColorUILib;
using LANDEFEN.UI.UILib.TextPropertyControls;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, not in parallel, and share a single
	/// ProgramFixture instance.
	/// </summary>
	[Collection("Program")]
	public class ColorDialogTests
	{
		/// <summary>
		/// The fixture is taken only so that xUnit creates the shared program first; nothing is
		/// stored.
		/// </summary>
		public ColorDialogTests(ProgramFixture program)
		{
		}

		/// <summary>
		/// GetField with NonPublic and Instance does not return private fields declared on a base
		/// class, so the loop walks up the base types itself. The first match wins, so a field in a
		/// derived type hides a field of the same name further up. MissingFieldException is thrown
		/// once the chain ends, and the cast fails if the value is not a T.
		/// </summary>
		internal static T Field<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null)
					return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		/// <summary>
		/// Runs show (which opens modal dialogs) while a timer does each step in turn on the dialogs
		/// that come up; a step that fails closes the dialogs and fails the test.
		/// </summary>
		internal static void WithDialogs(Action show, params Action[] steps)
		{
			// next points at the step to run, and failure keeps only the first exception raised by
			// any step.
			int next = 0;
			Exception failure = null;
			// A WinForms timer ticks on the UI thread, through the message loop that a modal
			// dialog pumps, so steps run while show is still blocked. The 150 ms gap lets each
			// dialog appear before the next step runs.
			Timer timer = new Timer { Interval = 150 };
			// Each tick runs at most one step, so three steps run near 150, 300 and 450 ms.
			timer.Tick += delegate
			{
				try
				{
					if (next < steps.Length)
						steps[next++]();
				}
				catch (Exception e)
				{
					// Closing every modal form makes the blocked show return, so the test cannot
					// hang. next has already moved on, so the later steps still run on later
					// ticks. ToList takes a copy first because closing forms changes OpenForms.
					failure = failure ?? e;
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
						f.Close();
				}
				// The timer also stops when the last step threw.
				if (next >= steps.Length)
					timer.Stop();
			};
			timer.Start();
			// If show returns before every step has run, the timer is disposed and the remaining
			// steps never run.
			show();
			timer.Dispose();
			// Wrapping the exception keeps the step's own error as the InnerException.
			if (failure != null)
				throw new Exception("dialog step failed", failure);
		}

		/// <summary>
		/// When asked about the root window, XQueryTree returns the top-level windows in stacking
		/// order, from bottom to top. The returned array must be released with XFree.
		/// </summary>
		[DllImport("libX11")]
		static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

		[DllImport("libX11")]
		static extern int XFree(IntPtr data);

		/// <summary>True when the upper form's window lies above the lower one's on the X server.</summary>
		internal static bool Above(Form upper, Form lower)
		{
			// The display and root window handles are read from private static fields of the
			// toolkit's X11 driver.
			Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
			Func<string, IntPtr> get = name => (IntPtr)x11.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			IntPtr root, parent, children;
			int count;
			XQueryTree(get("DisplayHandle"), get("RootWindow"), out root, out parent, out children, out count);
			// The children list is copied into managed memory before XFree releases the native
			// array.
			IntPtr[] stack = new IntPtr[count];
			Marshal.Copy(children, stack, 0, count);
			XFree(children);
			Type hwnd = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");
			// Each form's handle is mapped to its Hwnd object, whose whole_window is the outer X
			// window, and its position in the stack is found. A larger index means higher in the
			// stack. A window that is not in the list gives -1 and counts as lowest.
			Func<Form, int> place = f => Array.IndexOf(stack, Field<IntPtr>(hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { f.Handle }), "whole_window"));
			return place(upper) > place(lower);
		}

		/// <summary>
		/// The last matching form is taken as the newest one. Last throws InvalidOperationException
		/// when no form of type T is open.
		/// </summary>
		static T Open<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().Last();
		}

		/// <summary>
		/// The red, green and blue sliders of the wheel page are set one at a time, in that order.
		/// </summary>
		static void SetRgb(ColorForm form, int red, int green, int blue)
		{
			ColorWheelPage wheel = Field<ColorWheelPage>(form, "mColorWheelPage");
			Field<LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton>(wheel, "mRedSliderButton").Value = red;
			Field<LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton>(wheel, "mGreenSliderButton").Value = green;
			Field<LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton>(wheel, "mBlueSliderButton").Value = blue;
		}

		/// <summary>
		/// Reads the colour of the first item in the first entry of the text channel. The cast
		/// fails if the geometry is not an ATextObject.
		/// </summary>
		static Color TextColorOf(TextEntity text)
		{
			return ((ATextObject)text.GetGeometry()).TextChannel[0][0].Color.Color;
		}

		[Fact]
		public void OthersInTheTextColourListPicksAColourOnTheWheelForTheSelectedText()
		{
			// The last list entry is the one that opens the ColorForm.
			SelectionTests.Run(TextPalette.ActionID);
			TextColorComboBox colors = TextPropertyTests.Find<TextColorComboBox>(App.GetPalette(TextPalette.ActionID));
			TextEntity text = TextPropertyTests.PlaceText();
			WithDialogs(() => TextPropertyTests.Commit(colors, colors.Items.Count - 1),
				delegate
				{
					ColorForm form = Open<ColorForm>();
					SetRgb(form, 0, 128, 255);
					// For RGB (0, 128, 255) the maximum is blue, so hue = 240 + 60 × (0 − 128) /
					// 255 ≈ 209.9, which rounds to 210.
					Assert.Equal(210, ColorForm.Document.Hue);
					Field<Button>(form, "mOKButton").PerformClick();
				});
			// The chosen colour must reach both the placed text and the list's selected item.
			Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb(), TextColorOf(text).ToArgb());
			Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb(), ((TextColor)colors.SelectedIComboBoxItem.Tag).Color.ToArgb());
			SelectionTests.UndoCreation(text);
			// Undoing the text's creation must also put the palette's current colour back to the
			// default.
			Assert.Equal(TextColor.DefaultColor, TextPropertiesHandler.CurrentColor);
			SelectionTests.Run(TextPalette.ActionID);
		}
	
		[Fact]
		public void CancelAfterACanvasPreviewPutsTheTextsColourBack()
		{
			SelectionTests.Run(TextPalette.ActionID);
			TextColorComboBox colors = TextPropertyTests.Find<TextColorComboBox>(App.GetPalette(TextPalette.ActionID));
			TextEntity text = TextPropertyTests.PlaceText();
			WithDialogs(() => TextPropertyTests.Commit(colors, colors.Items.Count - 1),
				delegate
				{
					ColorForm form = Open<ColorForm>();
					// Canvas preview is on, so the slider change recolours the text before OK or
					// Cancel is pressed.
					Assert.True(form.PreviewInCanvas);
					SetRgb(form, 255, 0, 0);
					Assert.Equal(Color.Red.ToArgb(), TextColorOf(text).ToArgb());
					Field<Button>(form, "mCancelButton").PerformClick();
				});
			// Cancel must restore the earlier black on the text and the "Black" label in the list.
			Assert.Equal(Color.Black.ToArgb(), TextColorOf(text).ToArgb());
			Assert.Equal("Black", colors.Text);
			SelectionTests.UndoCreation(text);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void CancelInTheColourFormLeavesATextThatTakesItsLayersColourAsItWas()
		{
			SelectionTests.Run(TextPalette.ActionID);
			TextColorComboBox colors = TextPropertyTests.Find<TextColorComboBox>(App.GetPalette(TextPalette.ActionID));
			TextEntity text = TextPropertyTests.PlaceText();
			// Index 0 is the entry that gives the text its layer's colour, as the assertions below
			// show.
			TextPropertyTests.Commit(colors, 0);
			WithDialogs(() => TextPropertyTests.Commit(colors, colors.Items.Count - 1),
				() => Field<Button>(Open<ColorForm>(), "mCancelButton").PerformClick());
			// The whole Color value is compared, not just ARGB, so the by-layer marker itself must
			// return and not an equal-looking colour.
			Assert.Equal(TextColor.ByLayerColor, ((ATextObject)text.GetGeometry()).TextChannel[0][0].Color);
			Assert.Equal("ByLayer", colors.Text);
			SelectionTests.UndoCreation(text);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void ResettingAColourListsCustomColoursKeepsItsDefaults()
		{
			// The two given items are the list's defaults.
			ChooseColorComboBox list = new ChooseColorComboBox("Tests.ResetCustomColor", new System.Collections.Generic.List<ColorItem> {
				new ColorItem(new FColor(Color.Black), "Black"), new ColorItem(new FColor(Color.White), "White") });
			list.SelectedColor = new FColor(Color.Red);
			// Index 2 is the first slot after the two defaults.
			TextPropertyTests.Commit(list, 2);
			list.ResetCustomColor();
			// Resetting drops every colour after the defaults.
			Assert.Equal(new[] { "Black", "White" }, list.ColorItems.Select(i => i.Text));
			// "Others" chosen and its dialog still open: the list answers with the colour chosen before.
			list.SelectedIndex = list.Items.Count - 1;
			// While "Others" is selected, SelectedColor still reports the colour chosen before,
			// which is Black here.
			Assert.Equal(Color.Black.ToArgb(), list.SelectedColor.SystemColor.ToArgb());
		}

		[Fact]
		public void ColoursTriedInTheDialogLeaveNoUndoStepsThatAddThemToTheTextColourList()
		{
			SelectionTests.Run(TextPalette.ActionID);
			TextColorComboBox colors = TextPropertyTests.Find<TextColorComboBox>(App.GetPalette(TextPalette.ActionID));
			TextEntity text = TextPropertyTests.PlaceText();
			// The count before the dialog is the baseline; tried colours must not add to it.
			int count = colors.Count;
			WithDialogs(() => TextPropertyTests.Commit(colors, colors.Items.Count - 1),
				() => SetRgb(Open<ColorForm>(), 10, 200, 0),
				() => SetRgb(Open<ColorForm>(), 0, 10, 200),
				() => Field<Button>(Open<ColorForm>(), "mCancelButton").PerformClick());
			// Back through the cancel to the text's creation: no preview colour comes back.
			SelectionTests.Run("Action.UndoManager.Undo");
			// The second undo reaches the text's creation, which leaves text.Layer null.
			SelectionTests.Run("Action.UndoManager.Undo");
			Assert.Equal(count, colors.Count);
			Assert.Null(text.Layer);
			// The selection is cleared so the next test starts with nothing selected.
			SelectionTests.Run("Action.Scene.ClearSelectionUpdate");
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void TheColourBookListScrollsDownToItsLastCommand()
		{
			using (ColorForm form = new ColorForm())
			{
				form.Show();
				Field<TabControl>(form, "mColorTabControl").SelectedIndex = 1;
				ColorBookComboBox books = TextPropertyTests.Find<ColorBookComboBox>(form);
				books.DroppedDown = true;
				// Mono's drop-down list scrolled as far down as its scroll bar goes.
				Control list = Field<Control>(books, "listbox_ctrl");
				ScrollBar bar = Field<ScrollBar>(list, "vscrollbar_ctrl");
				// Maximum − LargeChange + 1 is the furthest a scroll bar's Value goes by
				// scrolling. For example, with Maximum 20 and LargeChange 5 it is 16.
				bar.Value = bar.Maximum - bar.LargeChange + 1;
				int top = Field<int>(list, "top_item");
				// The rows from top_item to the end must fit the list's client height, so that the
				// last command is fully visible.
				int rows = Enumerable.Range(top, books.Items.Count - top).Sum(i => books.GetItemHeight(i));
				Assert.InRange(rows, 0, list.ClientSize.Height);
				books.DroppedDown = false;
				form.Close();
			}
		}

		[Fact]
		public void BookSwatchKeepsItsBookOnOkAndUserBooksAreCreatedRenamedAndDeleted()
		{
			using (ColorForm form = new ColorForm())
			{
				// The dialog starts on a colour that is not taken from the book.
				ColorForm.Document.SetRGB(200, 20, 20);
				form.Show();
				Field<TabControl>(form, "mColorTabControl").SelectedIndex = 1;
				ColorBookSwatchesList swatches = TextPropertyTests.Find<ColorBookSwatchesList>(form);
				// Choosing entry 1 must copy that entry's name and colour into the shared
				// document.
				swatches.CurrentColorEntryIndex = 1;
				LANDEFEN.UI.UILib.ColorUILib.ColorEntry entry = swatches.CurrentColorBook.ColorPages[swatches.CurrentColorPageIndex].ColorEntries[1];
				Assert.Equal(entry.Name, ColorForm.Document.ColorName);
				Assert.Equal(entry.Value.SystemColor.ToArgb(), ColorForm.Document.CurrentColor.SystemColor.ToArgb());
				Field<Button>(form, "mOKButton").PerformClick();
				// After OK the chosen colour records which book it came from.
				Assert.Equal(swatches.CurrentColorBook.Name, form.CurrentColor.ColorBookInfo.ColorBook);

				ColorBookComboBox books = TextPropertyTests.Find<ColorBookComboBox>(form);
				// command(k) finds the k-th CommandItem and returns its index among all items. The
				// tests use 0 to create, 1 to rename, 2 to delete, and the last one to export.
				Func<int, int> command = k => books.Items.IndexOf(books.Items.OfType<CommandItem>().ElementAt(k));
				WithDialogs(() => books.SetSelectedIndex(command(0)), delegate
				{
					CreateNewColorBookDialog dialog = Open<CreateNewColorBookDialog>();
					Field<TextBox>(dialog, "mColorBookNameTextBox").Text = "Mine";
					Field<Button>(dialog, "mOKButton").PerformClick();
				});
				Assert.Equal("Mine", ColorForm.Document.UserDefinedColorBooks.Single().Name);
				// After the create dialog closes, the colour form must stay stacked above the main
				// window.
				Assert.True(Above(form, App.TopLevelForm));
				WithDialogs(() => books.SetSelectedIndex(command(1)), delegate
				{
					RenameUserDefinedColorBookDialog dialog = Open<RenameUserDefinedColorBookDialog>();
					Field<TextBox>(dialog, "mNewColorBookNameTextBox").Text = "Ours";
					Field<Button>(dialog, "mOKButton").PerformClick();
				});
				Assert.Equal("Ours", ColorForm.Document.UserDefinedColorBooks.Single().Name);
				WithDialogs(() => books.SetSelectedIndex(command(2)),
					() => Field<Button>(Open<DeleteColorBookDialog>(), "mOKButton").PerformClick());
				Assert.Empty(ColorForm.Document.UserDefinedColorBooks);
				form.Close();
			}
		}

		[Fact]
		public void TheBookListsExportCommandWritesTheCurrentBookToTheFileChosen()
		{
			// The "N" format gives 32 hex digits, so the file name is unique in the temp folder.
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cbk");
			using (ColorForm form = new ColorForm())
			{
				form.Show();
				Field<TabControl>(form, "mColorTabControl").SelectedIndex = 1;
				ColorBookComboBox books = TextPropertyTests.Find<ColorBookComboBox>(form);
				WithDialogs(() => books.SetSelectedIndex(books.Items.IndexOf(books.Items.OfType<CommandItem>().Last())),
					() => ModalSteps.TypeFile(Open<LANDEFEN.UI.UILib.FileDialog.SaveFileDialog>(), file));
				form.Close();
			}
			// FileInfo.Length throws FileNotFoundException if no file was written. The delete runs
			// only if the assertion passes.
			Assert.True(new System.IO.FileInfo(file).Length > 0);
			System.IO.File.Delete(file);
		}
	
		[Fact]
		public void TheEyedropperTakesTheScreensColourAndTheDialogComesBackWithIt()
		{
			using (ColorForm form = new ColorForm())
			{
				// Pixel (5, 5) of the viewport is converted to screen coordinates, which is where
				// the sample is taken.
				Point at = App.ActiveViewport.PointToScreen(new Point(5, 5));
				Color screen = Color.Empty;
				DialogResult result = DialogResult.None;
				WithDialogs(() => result = form.ShowForm(App.TopLevelForm),
					delegate
					{
						SetRgb(form, 10, 20, 30);
						ColorWheelPage wheel = Field<ColorWheelPage>(form, "mColorWheelPage");
						// The private click handler is called directly, with a null sender and
						// null arguments.
						typeof(ColorWheelPage).GetMethod("OnEyeDropperButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wheel, new object[] { null, null });
					},
					delegate
					{
						ScreenForm dropper = Open<ScreenForm>();
						UserInput.Mouse(dropper, "Move", MouseButtons.Left, at.X, at.Y);
						// The pixel under the pointer is captured before release, and this is what
						// the dialog is expected to take.
						using (Bitmap pixel = new Bitmap(1, 1))
						{
							using (Graphics g = Graphics.FromImage(pixel))
								g.CopyFromScreen(at, Point.Empty, new Size(1, 1));
							screen = pixel.GetPixel(0, 0);
						}
						UserInput.Mouse(dropper, "Up", MouseButtons.Left, at.X, at.Y);
					},
					delegate
					{
						// Once the dropper closes, the colour form must be above the main window
						// again.
						Assert.True(Above(form, App.TopLevelForm));
						Field<Button>(form, "mOKButton").PerformClick();
					});
				Assert.Equal(DialogResult.OK, result);
				// The screen pixel must differ from the colour set earlier; otherwise the last
				// assertion could pass without the dropper doing anything.
				Assert.NotEqual(Color.FromArgb(10, 20, 30).ToArgb(), screen.ToArgb());
				Assert.Equal(screen.ToArgb(), ColorForm.Document.CurrentColor.SystemColor.ToArgb());
			}
		}
	
		[Fact]
		public void RgbSliderOpensThePickerAtItsColourAndKeepsItOnCancel()
		{
			using (Form host = new Form())
			{
				LANDEFEN.UI.UILib.RGBSlider slider = new LANDEFEN.UI.UILib.RGBSlider();
				host.Controls.Add(slider);
				host.Show();
				slider.Color = new LANDEFEN.MathLib.FColor(Color.FromArgb(10, 20, 30));
				Button open = Field<Button>(slider, "mColorDialogButton");
				WithDialogs(() => open.PerformClick(), delegate
				{
					// The dialog must open at the slider's colour, (10, 20, 30).
					Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), ColorForm.Document.CurrentColor.SystemColor.ToArgb());
					SetRgb(Open<ColorForm>(), 200, 100, 0);
					Field<Button>(Open<ColorForm>(), "mCancelButton").PerformClick();
				});
				// Cancel leaves the slider's colour unchanged.
				Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), slider.Color.SystemColor.ToArgb());
				WithDialogs(() => open.PerformClick(), delegate
				{
					SetRgb(Open<ColorForm>(), 200, 100, 0);
					Field<Button>(Open<ColorForm>(), "mOKButton").PerformClick();
				});
				// OK writes the picked colour back to the slider.
				Assert.Equal(Color.FromArgb(200, 100, 0).ToArgb(), slider.Color.SystemColor.ToArgb());
				host.Close();
			}
		}

		[Fact]
		public void ABookMadeFromAUserBookKeepsItsOwnEntries()
		{
			// The book is a user book, so it can be the source for a new book.
			ColorBook mine = new ColorBook("Mine", true);
			mine.AddColorPagesItem(new LANDEFEN.MathLib.FColor(Color.Red));
			mine[0].AddColorEntriesItem("Red", new LANDEFEN.MathLib.FColor(Color.Red));
			ColorForm.Document.UserDefinedColorBooks.Add(mine);
			using (ColorForm form = new ColorForm())
			{
				form.Show();
				Field<TabControl>(form, "mColorTabControl").SelectedIndex = 1;
				ColorBookComboBox books = TextPropertyTests.Find<ColorBookComboBox>(form);
				WithDialogs(() => books.SetSelectedIndex(books.Items.IndexOf(books.Items.OfType<CommandItem>().First())), delegate
				{
					CreateNewColorBookDialog dialog = Open<CreateNewColorBookDialog>();
					Field<ComboBox>(dialog, "mColorBookSourceComboBox").SelectedItem = mine;
					Field<TextBox>(dialog, "mColorBookNameTextBox").Text = "Copy";
					Field<Button>(dialog, "mOKButton").PerformClick();
				});
				ColorBook copy = ColorForm.Document.UserDefinedColorBooks.Single(b => b.Name == "Copy");
				// Deleting a page of the copy and then removing both books puts the shared
				// document back. The check below then shows that mine still has its own entry.
				copy.DeleteColorPage(copy[0]);
				ColorForm.Document.UserDefinedColorBooks.Remove(copy);
				ColorForm.Document.UserDefinedColorBooks.Remove(mine);
				form.Close();
			}
			Assert.Equal("Red", mine[0][0].Name);
		}

		[Fact]
		public void TheTrashButtonDeletesTheChosenEntryOfALongUserBook()
		{
			ColorBook mine = new ColorBook("Long", true);
			// Ten pages each hold one entry, with red values of 0, 20, …, 180.
			for (int i = 0; i < 10; i++)
			{
				mine.AddColorPagesItem(new LANDEFEN.MathLib.FColor(Color.FromArgb(i * 20, 0, 0)));
				mine[i].AddColorEntriesItem("Entry " + i, new LANDEFEN.MathLib.FColor(Color.FromArgb(i * 20, 0, 0)));
			}
			ColorForm.Document.UserDefinedColorBooks.Add(mine);
			using (ColorForm form = new ColorForm())
			{
				form.Show();
				Field<TabControl>(form, "mColorTabControl").SelectedIndex = 1;
				ColorBookComboBox books = TextPropertyTests.Find<ColorBookComboBox>(form);
				books.SetSelectedIndex(books.Items.IndexOf(books.Items.OfType<ColorBookItem>().Single(b => b.SelectColorBook == mine)));
				// Page 1 with entry 0 selects "Entry 1".
				TextPropertyTests.Find<ColorBookRangeSlider>(form).CurrentColorPageIndex = 1;
				TextPropertyTests.Find<ColorBookSwatchesList>(form).CurrentColorEntryIndex = 0;
				// The button is found as a plain Control, so its OnClick is raised by reflection
				// rather than by PerformClick.
				UserInput.Raise(UserInput.Find<Control>(form, "mTrashButton"), "OnClick", EventArgs.Empty);
				ColorForm.Document.UserDefinedColorBooks.Remove(mine);
				form.Close();
			}
			Assert.DoesNotContain("Entry 1", mine.ColorPages.Select(p => p[0].Name));
			// Ten pages become nine, so the page emptied by the delete is removed as well.
			Assert.Equal(9, mine.ColorPages.Count);
		}

		[Fact]
		public void KeysTypedWhileTheEyedropperIsOpenStillReachTheirWindow()
		{
			using (ColorForm form = new ColorForm())
			{
				Keys typed = Keys.None;
				WithDialogs(() => form.ShowForm(App.TopLevelForm),
					() => typeof(ColorWheelPage).GetMethod("OnEyeDropperButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<ColorWheelPage>(form, "mColorWheelPage"), new object[] { null, null }),
					delegate
					{
						ScreenForm dropper = Open<ScreenForm>();
						dropper.KeyDown += (sender, e) => typed = e.KeyCode;
						// A message carrying Keys.A is posted to the dropper, and DoEvents
						// dispatches it so that KeyDown can record the key before the right-button
						// release.
						SelectionTests.Post(dropper, 0x0100, 5, 5, (int)Keys.A);
						Application.DoEvents();
						UserInput.Mouse(dropper, "Up", MouseButtons.Right, 5, 5);
					},
					() => Field<Button>(form, "mCancelButton").PerformClick());
				// The key must reach the dropper's window even while the dropper is open.
				Assert.Equal(Keys.A, typed);
			}
		}
	}
}

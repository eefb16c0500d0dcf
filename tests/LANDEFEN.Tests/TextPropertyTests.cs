/*
 * Exercises the text palette and TextPropertiesHandler inside the running program, which all tests
 * in the "Program" collection share. Each test opens the palette by running its action and places
 * text with the Text tool. It then changes properties through palette controls or handler commands
 * and checks the result in the text's TextChannel or in the handler's static defaults. Undo then
 * removes every step, and running the palette action again hides it, so the next test starts from
 * the same program state. The helpers find controls recursively, raise the commit event a user
 * choice would, and place and select a text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.Host;
using LANDEFEN.Host.Tools;
using LANDEFEN.MathLib;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.UILib.TextPropertyControls;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Tests in one xUnit collection share its fixture and do not run in parallel, which these
	/// tests need because they drive one live UI and its undo stack.
	/// </summary>
	[Collection("Program")]
	public class TextPropertyTests
	{
		/// <summary>
		/// Takes the fixture only so xUnit injects the running program; nothing is stored.
		/// </summary>
		public TextPropertyTests(ProgramFixture program)
		{
		}

		/// <summary>The first control below the parent of the type T (exactly the type given, when given).</summary>
		internal static T Find<T>(Control parent, Type exactType = null) where T : Control
		{
			// Depth-first in Controls order: each child is tested itself before its descendants
			// are searched, so the first match in that order wins.
			foreach (Control c in parent.Controls)
			{
				// With exactType, subclasses are skipped; Find<ComboBox>(palette,
				// typeof(ComboBox)) passes over FontSizeComboBox and the other derived boxes and
				// reaches the plain justification box.
				T found = (c is T && (exactType == null || c.GetType() == exactType)) ? (T)c : Find<T>(c, exactType);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Setting SelectedIndex raises SelectedIndexChanged but not SelectionChangeCommitted,
		/// which WinForms raises only for a user's choice; the reflected call raises it as the user
		/// would.
		/// </summary>
		internal static void Commit(ComboBox box, int index)
		{
			box.SelectedIndex = index;
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
		}

		internal static int IndexOf(ComboBox box, string text)
		{
			// Yields -1 when no item's text matches, and SelectedIndex -1 clears the selection
			// instead of failing.
			return box.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == text);
		}

		/// <summary>Places a text with the Text tool and selects it.</summary>
		internal static TextEntity PlaceText()
		{
			// A drag that starts and ends at the same point acts as a click with the Text tool and
			// creates one text. Switching back to the select tool lets the new node be taken as
			// the last node of the active layer.
			ATool.ActiveTool = TextTool.msCD.GetTool();
			SelectionTests.Drag(300, 300, 300, 300);
			ATool.ActiveTool = SelectTool.msCD.GetTool();
			TextEntity text = (TextEntity)Core.ActiveUIContext.ActiveLayer.Nodes.Last();
			Core.ActiveUIContext.SelectionSet.AddEntity(text);
			// The selection change is finished here so the palette shows the new text.
			Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
			return text;
		}

		[Fact]
		public void TextPaletteChangesTheSelectedTextsFontSizeColourAndJustification()
		{
			// Running the same action at the end hides the palette again, as the last assertion
			// checks.
			SelectionTests.Run(TextPalette.ActionID);
			Control palette = App.GetPalette(TextPalette.ActionID);
			TextEntity text = PlaceText();
			// Pumps queued window messages so the palette has caught up with the new selection
			// before its controls are read.
			Application.DoEvents();

			FontSizeComboBox size = Find<FontSizeComboBox>(palette);
			// The size box applies on SelectedIndex alone, while colour, font and the plain
			// justification box need Commit.
			size.SelectedIndex = IndexOf(size, "24Pt");
			TextColorComboBox color = Find<TextColorComboBox>(palette);
			Commit(color, IndexOf(color, "Red"));
			FontFamilyComboBox font = Find<FontFamilyComboBox>(palette);
			Commit(font, font.Count - 1);
			// Index 1 of the justification box is Center, as asserted below.
			Commit(Find<ComboBox>(palette, typeof(ComboBox)), 1);

			TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
			Assert.Equal(24f, text.CurrentFontScalar);
			Assert.Equal(new TextColor(Color.Red), channel[0][0].Color);
			Assert.Equal(font[font.Count - 1].Text, channel[0][3].Font.Name);
			Assert.Equal(JustificationType.Center, channel[0].Justification);
			Assert.Equal("Red", color.Text);

			// Four undos revert size, colour, font and justification; one more removes the placed
			// text.
			SelectionTests.Undo(4);
			Assert.Equal(TextColor.DefaultColor, channel[0][0].Color);
			Assert.Equal(JustificationType.Left, channel[0].Justification);
			SelectionTests.Undo(1);
			SelectionTests.Run(TextPalette.ActionID);
			Assert.False(palette.Visible);
		}
	
		[Fact]
		public void WithNoTextSelectedThePaletteSetsWhatNewTextTakesAndUndoRestoresIt()
		{
			SelectionTests.Run(TextPalette.ActionID);
			Control palette = App.GetPalette(TextPalette.ActionID);
			TextEntity first = PlaceText();
			// With nothing selected, the palette changes become defaults for new text, so the
			// first text keeps 12.
			SelectionTests.Run("Action.Scene.ClearSelectionUpdate");
			FontSizeComboBox size = Find<FontSizeComboBox>(palette);
			size.SelectedIndex = IndexOf(size, "36Pt");
			TextColorComboBox color = Find<TextColorComboBox>(palette);
			Commit(color, IndexOf(color, "Blue"));
			Assert.Equal(12f, first.CurrentFontScalar);
			Assert.Equal(36f, TextPropertiesHandler.CurrentFontSize);

			TextEntity second = PlaceText();
			Assert.Equal(36f, second.CurrentFontScalar);
			Assert.Equal(new TextColor(Color.Blue), ((ATextObject)second.GetGeometry()).TextChannel[0][0].Color);
			Assert.Equal("36Pt", size.Text);
			// Three undos bring the defaults back to 12 and the default colour, so default changes
			// are undone like edits; the last undo removes the first text.
			SelectionTests.Undo(3);
			Assert.Equal(12f, TextPropertiesHandler.CurrentFontSize);
			Assert.Equal(TextColor.DefaultColor, TextPropertiesHandler.CurrentColor);
			SelectionTests.Undo(1);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void SeveralTextsChangeTogetherAndOtherObjectsAreLeftOut()
		{
			// The rectangle joins the selection through SelectAll, and the handler must leave it
			// out.
			SelectionTests.DrawRectangles(100, 100, 150, 140);
			TextEntity first = PlaceText();
			TextEntity second = PlaceText();
			SelectionTests.Run("Action.Viewport.SelectAll");
			using (TextPropertiesHandler handler = new TextPropertiesHandler())
			{
				handler.ExecuteCommand(Command.AddBold, null);
				// The tracking value is passed as the boxed float argument.
				handler.ExecuteCommand(Command.Tracking, 2f);
				TextProperties properties = handler.GetTextProperties();
				Assert.Equal(FontStyle.Bold, properties.FontStyle);
				Assert.Equal(2f, properties.Tracking);
				Assert.Equal(2f, ((ATextObject)first.GetGeometry()).TextChannel[0][1].Tracking);
				Assert.True(handler.AnyTextEntitySelected);
				Assert.False(handler.IsEditing);
			}
			// Two undos revert bold and tracking on both texts and on the current default font;
			// three more remove the texts and the rectangle.
			SelectionTests.Undo(2);
			Assert.Equal(FontStyle.Regular, ((ATextObject)second.GetGeometry()).TextChannel[0][0].Font.WinStyle);
			Assert.Equal(FontStyle.Regular, TextPropertiesHandler.CurrentFont.WinStyle);
			SelectionTests.Undo(3);
		}

		static void Click(Control palette, string text)
		{
			// Matches any ButtonBase by caption, so the "B" and "Vertical" check boxes are clicked
			// the same way as plain buttons.
			UserInput.Raise(UserInput.Find<Control>(palette, c => c is ButtonBase && c.Text == text), "OnClick", EventArgs.Empty);
		}

		[Fact]
		public void NewTextEndsAtTheClickWhenRightJustifiedAndIsCentredOnItWhenCentred()
		{
			SelectionTests.Run(TextPalette.ActionID);
			ComboBox align = Find<ComboBox>(App.GetPalette(TextPalette.ActionID), typeof(ComboBox));
			// With right justification, the justification point is the click, and the bounding box
			// ends there to four decimal places.
			align.SelectedItem = TextAlign.TopRight;
			TextEntity text = PlaceText();
			float click = text.GetJustificationPoint().X;
			Assert.Equal(click, text.GetBoundingBox().Max.X, 4);
			Assert.True(text.GetBoundingBox().Min.X < click);

			// Changing alignment while the text is selected re-justifies it about the same point,
			// so the box centre equals the click.
			align.SelectedItem = TextAlign.MiddleCenter;
			Box3 box = text.GetBoundingBox();
			Assert.Equal(click, (box.Min.X + box.Max.X) / 2, 4);
			// The box then shows TopCenter, so only the horizontal part of MiddleCenter is kept.
			Assert.Equal(TextAlign.TopCenter, align.SelectedItem);
			SelectionTests.Undo(3);
			Assert.Equal(JustificationType.Left, TextPropertiesHandler.CurrentJustifyType);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void TextPaletteSetsStyleWidthLeadingTrackingLineWeightAndDirectionAndShowsThemBack()
		{
			SelectionTests.Run(TextPalette.ActionID);
			Control palette = App.GetPalette(TextPalette.ActionID);
			TextEntity first = PlaceText();
			Click(palette, "B");
			Click(palette, "Vertical");
			WidthFactorComboBox width = UserInput.Find<WidthFactorComboBox>(palette);
			width.SelectedIndex = IndexOf(width, "2");
			// The predicate matches the exact type only, which separates the leading box from
			// derived number boxes.
			NumberComboBox leading = UserInput.Find<NumberComboBox>(palette, c => c.GetType() == typeof(NumberComboBox));
			leading.SelectedIndex = IndexOf(leading, "1.5");
			TrackingComboBox tracking = UserInput.Find<TrackingComboBox>(palette);
			tracking.SelectedIndex = IndexOf(tracking, "2.5");
			LineWeightComboBox weight = UserInput.Find<LineWeightComboBox>(palette);
			weight.SelectedIndex = IndexOf(weight, "3Pt");

			TextChannel channel = ((ATextObject)first.GetGeometry()).TextChannel;
			Assert.Equal(FontStyle.Bold, channel[0][1].Font.WinStyle);
			Assert.True(channel.VerticalDirection);
			Assert.Equal(2f, first.CurrentWidthFactor);
			Assert.Equal(1.5f, channel[0].Leading);
			Assert.Equal(2.5f, channel[0][2].Tracking);
			Assert.Equal(3f, first.LineWeightInPoints);

			// The second text takes style, width, leading, tracking and weight as defaults, while
			// the Vertical box shows unchecked for it.
			TextEntity second = PlaceText();
			TextChannel secondChannel = ((ATextObject)second.GetGeometry()).TextChannel;
			Assert.Equal(FontStyle.Bold, secondChannel[0][0].Font.WinStyle);
			Assert.Equal(2f, second.CurrentWidthFactor);
			Assert.Equal(1.5f, secondChannel[0].Leading);
			Assert.Equal(2.5f, secondChannel[0][3].Tracking);
			Assert.Equal(3f, second.LineWeightInPoints);
			Assert.False(UserInput.Find<CheckBox>(palette, c => c.Text == "Vertical").Checked);
			// Reselecting the first text makes the palette show its own bold, vertical, width and
			// weight back.
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.ActiveUIContext.SelectionSet.AddEntity(first);
			Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
			Assert.True(UserInput.Find<CheckBox>(palette, c => c.Text == "B").Checked);
			Assert.True(UserInput.Find<CheckBox>(palette, c => c.Text == "Vertical").Checked);
			Assert.Equal("2", width.Text);
			Assert.Equal("3Pt", weight.Text);

			// Eight undos cover the six property changes and the two placements.
			SelectionTests.Undo(8);
			Assert.Equal(1f, TextPropertiesHandler.CurrentFontWidth);
			Assert.Equal(FontStyle.Regular, TextPropertiesHandler.CurrentFont.WinStyle);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void DraggingOverAFractionWithTheTextToolLetsThePaletteStackIt()
		{
			SelectionTests.Run(TextPalette.ActionID);
			Control palette = App.GetPalette(TextPalette.ActionID);
			FontSizeComboBox size = Find<FontSizeComboBox>(palette);
			size.SelectedIndex = IndexOf(size, "72Pt");
			// The Text tool's options box supplies the content of new text; it is set back to
			// "Text" after placing so later texts get the usual content.
			TextBox typed = UserInput.Find<TextBox>(TextTool.msCD.GetTool().OptionsUI);
			typed.Text = "1/2";
			TextEntity text = PlaceText();
			typed.Text = "Text";
			Box3 box = text.GetBoundingBox();
			// Screen points at the left and right ends of the text's middle height; the one-pixel
			// insets keep the drag inside the text, so the Text tool enters editing instead of
			// placing new text.
			PointF from = App.ActiveViewport.MapPageToScreen(box.Min.X, (box.Min.Y + box.Max.Y) / 2);
			PointF to = App.ActiveViewport.MapPageToScreen(box.Max.X, (box.Min.Y + box.Max.Y) / 2);
			ATool.ActiveTool = TextTool.msCD.GetTool();
			SelectionTests.Drag((int)from.X + 1, (int)from.Y, (int)to.X - 1, (int)from.Y);
			Assert.True(text.Editing);

			Click(palette, "Stack");
			TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
			// Stacking turns the three characters "1/2" into one fraction character; one undo
			// gives back three.
			Assert.Equal(1, channel[0].Count);
			Assert.Equal(StackType.Fraction, channel[0][0].StackType);
			ATool.ActiveTool = SelectTool.msCD.GetTool();
			Assert.False(text.Editing);
			SelectionTests.Undo(1);
			Assert.Equal(3, channel[0].Count);
			SelectionTests.Undo(2);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void UnstackingASelectionThatStartsWithAFractionKeepsTheRestOfTheSelection()
		{
			SelectionTests.Run(TextPalette.ActionID);
			TextBox typed = UserInput.Find<TextBox>(TextTool.msCD.GetTool().OptionsUI);
			typed.Text = "AB\n1/2 ab";
			TextEntity text = PlaceText();
			typed.Text = "Text";
			Box3 box = text.GetBoundingBox();
			// Page Y grows upward here, so a quarter above the bottom falls on the second
			// paragraph, "1/2 ab".
			PointF from = App.ActiveViewport.MapPageToScreen(box.Min.X, box.Min.Y + (box.Max.Y - box.Min.Y) / 4);
			ATool.ActiveTool = TextTool.msCD.GetTool();
			SelectionTests.Drag((int)from.X + 1, (int)from.Y, (int)from.X + 20, (int)from.Y);
			TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
			using (TextPropertiesHandler handler = new TextPropertiesHandler())
			{
				// From the fraction, and from the end of the line before it, to the end of its line.
				foreach (TextPosition start in new[] { new TextPosition(1, 0), new TextPosition(0, 2) })
				{
					// Characters 0 to 3 of paragraph 1 are "1/2", stacked into one fraction; the
					// paragraph then holds four characters, so position (1, 4) is its end.
					channel.SelectStart = new TextPosition(1, 0);
					channel.SelectEnd = new TextPosition(1, 3);
					handler.ExecuteCommand(Command.Stack, null);
					Assert.Equal(StackType.Fraction, channel[1][0].StackType);
					// The second Stack on a range holding the fraction unstacks it, whether the
					// range starts at the fraction or at (0, 2), the end of "AB"; both lines must
					// come back unchanged.
					channel.SelectStart = start;
					channel.SelectEnd = new TextPosition(1, 4);
					handler.ExecuteCommand(Command.Stack, null);
					Assert.Equal(new[] { "AB", "1/2 ab" }, Enumerable.Range(0, channel.Count).Select(i => string.Concat(channel[i].Select(c => c.Value))));
				}
			}
			ATool.ActiveTool = SelectTool.msCD.GetTool();
			// Five undos cover the four stack commands and the placement.
			SelectionTests.Undo(5);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void CharMapStartsTheCharacterMapWhateverTheWorkingFolder()
		{
			SelectionTests.Run(TextPalette.ActionID);
			// The working folder is restored right after the click so later tests do not run from
			// the temp folder.
			string folder = Environment.CurrentDirectory;
			// A file dialog leaves the working folder where it was used.
			Environment.CurrentDirectory = System.IO.Path.GetTempPath();
			ModalSteps.Run(() => Click(App.GetPalette(TextPalette.ActionID), "Char Map"));
			Environment.CurrentDirectory = folder;
			// Reads the handler's private static process field to check that the character map
			// started, then kills it.
			System.Diagnostics.Process map = (System.Diagnostics.Process)typeof(TextPropertiesHandler).GetField("msCharMapProcess", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Assert.False(map == null || map.HasExited);
			map.Kill();
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void OutlineTurnsTheSelectedTextIntoTheOutlinesOfItsGlyphs()
		{
			SelectionTests.Run(TextPalette.ActionID);
			TextEntity text = PlaceText();
			// The layer is taken first because the outline command removes the text from it.
			Layer layer = text.Layer;
			Box3 textBox = text.GetBoundingBox();
			Click(App.GetPalette(TextPalette.ActionID), "Outline");

			Assert.DoesNotContain(text, layer.Nodes);
			PathEntity outline = layer.Nodes.OfType<PathEntity>().Single();
			// Each of the four glyphs of "Text" gives at least one contour.
			Assert.True(outline.Contours.Count >= 4);
			Box3 box = outline.GetBoundingBox();
			// Only left, right and top are checked against the text's box.
			Assert.True(box.Min.X >= textBox.Min.X && box.Max.X <= textBox.Max.X && box.Max.Y <= textBox.Max.Y);
			SelectionTests.Undo(1);
			Assert.Contains(text, layer.Nodes);
			Assert.DoesNotContain(outline, layer.Nodes);
			SelectionTests.Undo(1);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void ASelectionFromTheEndOfALineToTheStartOfTheNextHoldsNoCharacterAndNothingToStack()
		{
			SelectionTests.Run(TextPalette.ActionID);
			TextBox typed = UserInput.Find<TextBox>(TextTool.msCD.GetTool().OptionsUI);
			typed.Text = "AB\nCD";
			TextEntity text = PlaceText();
			typed.Text = "Text";
			Box3 box = text.GetBoundingBox();
			// A quarter of the height in from the bottom lies on line "CD" and from the top on
			// line "AB"; the drag ends 20 pixels past the right end of "AB".
			float quarter = (box.Max.Y - box.Min.Y) / 4;
			PointF from = App.ActiveViewport.MapPageToScreen(box.Min.X, box.Min.Y + quarter);
			PointF to = App.ActiveViewport.MapPageToScreen(box.Max.X, box.Max.Y - quarter);
			ATool.ActiveTool = TextTool.msCD.GetTool();
			// From the start of the second line back past the end of the first.
			SelectionTests.Drag((int)from.X + 1, (int)from.Y, (int)to.X + 20, (int)to.Y);
			TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
			// The range is stored with start before end: (0, 2) is the end of "AB" and (1, 0) the
			// start of "CD".
			Assert.Equal((0, 2, 1, 0), (channel.SelectStart.ParagraphIndex, channel.SelectStart.CharIndex, channel.SelectEnd.ParagraphIndex, channel.SelectEnd.CharIndex));
			using (TextPropertiesHandler handler = new TextPropertiesHandler())
			{
				Assert.True(handler.IsEditing);
				// The range covers no character, so nothing can be stacked even though the handler
				// reports editing.
				Assert.False(handler.GetTextProperties().CanStack);
			}
			ATool.ActiveTool = SelectTool.msCD.GetTool();
			SelectionTests.Undo(1);
			SelectionTests.Run(TextPalette.ActionID);
		}
	}
}

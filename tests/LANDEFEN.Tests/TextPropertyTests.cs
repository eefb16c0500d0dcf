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
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.UILib.TextPropertyControls;
using Xunit;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class TextPropertyTests
	{
		public TextPropertyTests(ProgramFixture program)
		{
		}

		/// <summary>The first control below the parent of the type T (exactly the type given, when given).</summary>
		internal static T Find<T>(Control parent, Type exactType = null) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = (c is T && (exactType == null || c.GetType() == exactType)) ? (T)c : Find<T>(c, exactType);
				if (found != null)
					return found;
			}
			return null;
		}

		internal static void Commit(ComboBox box, int index)
		{
			box.SelectedIndex = index;
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
		}

		internal static int IndexOf(ComboBox box, string text)
		{
			return box.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == text);
		}

		/// <summary>Places a text with the Text tool and selects it.</summary>
		internal static TextEntity PlaceText()
		{
			ATool.ActiveTool = TextTool.msCD.GetTool();
			SelectionTests.Drag(300, 300, 300, 300);
			ATool.ActiveTool = SelectTool.msCD.GetTool();
			TextEntity text = (TextEntity)Core.ActiveUIContext.ActiveLayer.Nodes.Last();
			Core.ActiveUIContext.SelectionSet.AddEntity(text);
			Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
			return text;
		}

		[Fact]
		public void TextPaletteChangesTheSelectedTextsFontSizeColourAndJustification()
		{
			SelectionTests.Run(TextPalette.ActionID);
			Control palette = App.GetPalette(TextPalette.ActionID);
			TextEntity text = PlaceText();
			Application.DoEvents();

			FontSizeComboBox size = Find<FontSizeComboBox>(palette);
			size.SelectedIndex = IndexOf(size, "24Pt");
			TextColorComboBox color = Find<TextColorComboBox>(palette);
			Commit(color, IndexOf(color, "Red"));
			FontFamilyComboBox font = Find<FontFamilyComboBox>(palette);
			Commit(font, font.Count - 1);
			Commit(Find<ComboBox>(palette, typeof(ComboBox)), 1);

			TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
			Assert.Equal(24f, text.CurrentFontScalar);
			Assert.Equal(new TextColor(Color.Red), channel[0][0].Color);
			Assert.Equal(font[font.Count - 1].Text, channel[0][3].Font.Name);
			Assert.Equal(JustificationType.Center, channel[0].Justification);
			Assert.Equal("Red", color.Text);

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
			SelectionTests.Undo(3);
			Assert.Equal(12f, TextPropertiesHandler.CurrentFontSize);
			Assert.Equal(TextColor.DefaultColor, TextPropertiesHandler.CurrentColor);
			SelectionTests.Undo(1);
			SelectionTests.Run(TextPalette.ActionID);
		}

		[Fact]
		public void SeveralTextsChangeTogetherAndOtherObjectsAreLeftOut()
		{
			SelectionTests.DrawRectangles(100, 100, 150, 140);
			TextEntity first = PlaceText();
			TextEntity second = PlaceText();
			SelectionTests.Run("Action.Viewport.SelectAll");
			using (TextPropertiesHandler handler = new TextPropertiesHandler())
			{
				handler.ExecuteCommand(Command.AddBold, null);
				handler.ExecuteCommand(Command.Tracking, 2f);
				TextProperties properties = handler.GetTextProperties();
				Assert.Equal(FontStyle.Bold, properties.FontStyle);
				Assert.Equal(2f, properties.Tracking);
				Assert.Equal(2f, ((ATextObject)first.GetGeometry()).TextChannel[0][1].Tracking);
				Assert.True(handler.AnyTextEntitySelected);
				Assert.False(handler.IsEditing);
			}
			SelectionTests.Undo(2);
			Assert.Equal(FontStyle.Regular, ((ATextObject)second.GetGeometry()).TextChannel[0][0].Font.WinStyle);
			Assert.Equal(FontStyle.Regular, TextPropertiesHandler.CurrentFont.WinStyle);
			SelectionTests.Undo(3);
		}
	}
}

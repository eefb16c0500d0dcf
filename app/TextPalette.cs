// The host's text palette; stands in for the host program's text plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.TextPropertyControls;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Palette with the text property controls: font, size, colour, justification, bold, italic,
	/// underline, vertical direction, width factor, leading, tracking and line weight, and the
	/// stack, character map and outline commands. They show the formatting of the selected text
	/// (or the settings new text takes when no text is selected) and change it through a text
	/// properties handler that follows the selection; the handler takes up added objects itself,
	/// and the palette hands it the selection when objects leave it.
	/// </summary>
	public class TextPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.Text";

		private readonly TextPropertiesHandler mHandler;
		private readonly FontFamilyComboBox mFont;
		private readonly FontSizeComboBox mSize;
		private readonly TextColorComboBox mColor;
		private readonly ToolBar mJustificationBar;
		private readonly ToolBarComboBox mJustification;
		private readonly CheckBox mBold;
		private readonly CheckBox mItalic;
		private readonly CheckBox mUnderline;
		private readonly CheckBox mVertical;
		private readonly WidthFactorComboBox mWidth;
		private readonly NumberComboBox mLeading;
		private readonly TrackingComboBox mTracking;
		private readonly LineWeightComboBox mLineWeight;
		private readonly CheckBox mStack;
		private readonly Button mOutline;

		public TextPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Text";
			MinimumWidth = 200;
			MinimumHeight = 100;
			mFont = new FontFamilyComboBox();
			mFont.SelectionChangeCommitted += delegate { Execute(Command.FontFamily, mFont.SelectedIComboBoxItem.Tag); };
			mFont.KeyDown += FontKeyDown;
			AddControlLeftRightTop(mFont, mFont.Height);
			mSize = new FontSizeComboBox();
			mSize.UpdateDataEvent += delegate(object sender, object data) { Execute(Command.FontSize, data); };
			AddControlLeftRightTop(mSize, mSize.Height);
			mColor = new TextColorComboBox();
			mColor.UpdateDataEvent += delegate(object sender, object data) { Execute(Command.Color, data); };
			AddControlLeftRightTop(mColor, mColor.Height);
			// The justification box is the UI's toolbar control, made from its toolbar description:
			// the control node names it, the string table gives the text shown before a choice.
			mJustificationBar = new ToolBar();
			mJustificationBar.Dock = DockStyle.None;
			mJustificationBar.AutoSize = false;
			mJustificationBar.Divider = false;
			XmlDocument description = new XmlDocument();
			description.LoadXml("<ToolBar><Control Name='TextAlign'/><Strings><TextAlign>Text Alignment</TextAlign></Strings></ToolBar>");
			mJustification = (ToolBarComboBox)Activator.CreateInstance(
				typeof(ToolBarComboBox).Assembly.GetType("LANDEFEN.UI.UILib.TextPropertyControls.TextAlignToolBarComboBox"),
				mJustificationBar, description.DocumentElement["Control"], description.DocumentElement["Strings"]);
			mJustification.SelectedIndexChanged += JustificationChanged;
			AddControlLeftRightTop(mJustificationBar, mJustificationBar.Controls[0].Height + 4);

			mBold = StyleBox("B", FontStyle.Bold, Command.AddBold, Command.RemoveBold);
			mItalic = StyleBox("I", FontStyle.Italic, Command.AddItalic, Command.RemoveItalic);
			mUnderline = StyleBox("U", FontStyle.Underline, Command.AddUnderline, Command.RemoveUnderline);
			mVertical = StyleBox("Vertical", FontStyle.Regular, Command.Vertical, Command.Horizontal);
			Append(new Control[] { mBold, mItalic, mUnderline, mVertical }, new int[] { 28, 28, 28, 70 });

			mWidth = new WidthFactorComboBox();
			AppendNumber("Width", mWidth, Command.Width);
			mLeading = new NumberComboBox();
			foreach (float leading in new float[] { 0.5f, 1f, 1.5f, 2f, 2.5f, 3f })
			{
				mLeading.Add(new NumberComboBoxItem(leading));
			}
			AppendNumber("Leading", mLeading, Command.Leading);
			mTracking = new TrackingComboBox();
			AppendNumber("Tracking", mTracking, Command.Tracking);
			mLineWeight = new LineWeightComboBox();
			AppendNumber("Line weight", mLineWeight, Command.LineWeight);

			mStack = StyleBox("Stack", FontStyle.Regular, Command.Stack, Command.Stack);
			Button charmap = new Button();
			charmap.Text = "Char Map";
			charmap.Click += delegate { Execute(Command.Charmap, null); };
			mOutline = new Button();
			mOutline.Text = "Outline";
			mOutline.Click += delegate { Execute(Command.Outline, null); };
			Append(new Control[] { mStack, charmap, mOutline }, new int[] { 50, 70, 60 });

			mHandler = new TextPropertiesHandler();
			mHandler.TextPropertiesChangedEvent += ShowProperties;
			Core.ActiveUIContext.SelectionSet.SelectionChangedEvent += SelectionChanged;
			TextProperties properties = mHandler.GetTextProperties();
			ShowProperties(ref properties);
		}

		private void SelectionChanged(AEntityNode entity, SceneSelectionChangedEventArgs msg)
		{
			if (msg.Message != SceneSelectionChangedMessage.ADD)
			{
				mHandler.SetEntities(Core.ActiveUIContext.SelectionSet);
			}
		}

		private void Execute(Command command, object data)
		{
			mHandler.ExecuteCommand(command, data);
		}

		/// <summary>A font name typed in is taken on Enter when it names a listed font.</summary>
		private void FontKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return && mFont.CheckInput())
			{
				Execute(Command.FontFamily, mFont.SelectedIComboBoxItem.Tag);
			}
		}

		/// <summary>A toggle button whose click sends one command when it turns on, the other when it turns off.</summary>
		private CheckBox StyleBox(string text, FontStyle style, Command on, Command off)
		{
			CheckBox box = new CheckBox();
			box.Appearance = Appearance.Button;
			box.TextAlign = ContentAlignment.MiddleCenter;
			box.Text = text;
			box.Font = new Font(Font, style);
			box.Click += delegate { Execute(box.Checked ? on : off, null); };
			return box;
		}

		/// <summary>A row with the number box after its name; a number chosen or typed in is sent with the command.</summary>
		private void AppendNumber(string name, NumberComboBox box, Command command)
		{
			Label label = new Label();
			label.Text = name;
			label.TextAlign = ContentAlignment.MiddleLeft;
			box.UpdateDataEvent += delegate(object sender, object data) { Execute(command, data); };
			Append(label, 0.45f, box, 0.55f);
		}

		/// <summary>The justification is the column of the alignment chosen (TextAlign runs left, centre, right in each row).</summary>
		private void JustificationChanged(object sender, EventArgs e)
		{
			object align = ((ComboBox)mJustificationBar.Controls[0]).SelectedItem;
			if (!(align is TextAlign))
			{
				return;
			}
			switch ((JustificationType)((int)align % 3))
			{
				case JustificationType.Center:
					Execute(Command.JustifyCenter, null);
					break;
				case JustificationType.Right:
					Execute(Command.JustifyRight, null);
					break;
				default:
					Execute(Command.JustifyLeft, null);
					break;
			}
		}

		/// <summary>Shows the value in the box, selecting the listed item of that value.</summary>
		private static void ShowNumber(NumberComboBox box, float value, string postfix)
		{
			box.Text = value + postfix;
			foreach (IComboBoxItem item in box)
			{
				if ((float)item.Tag == value)
				{
					box.SelectedIComboBoxItem = item;
				}
			}
		}

		private void ShowProperties(ref TextProperties properties)
		{
			mFont.Text = properties.FontFamily;
			foreach (IComboBoxItem item in mFont)
			{
				if (item.Text == properties.FontFamily)
				{
					mFont.SelectedIComboBoxItem = item;
				}
			}
			ShowNumber(mSize, properties.FontSize, properties.SizePostfix);
			mColor.SetSelectedItem(properties.TextColor);
			// The stand-in's text hangs below its justification point: the top row.
			mJustification.GetType().GetProperty("CurrentTextAlign").SetValue(mJustification,
				(TextAlign)((int)TextAlign.TopLeft + (int)properties.JustifyType), null);
			mBold.Checked = (properties.FontStyle & FontStyle.Bold) != 0;
			mItalic.Checked = (properties.FontStyle & FontStyle.Italic) != 0;
			mUnderline.Checked = (properties.FontStyle & FontStyle.Underline) != 0;
			mVertical.Checked = properties.IsVertical;
			ShowNumber(mWidth, properties.WidthFactor, "");
			ShowNumber(mLeading, properties.Leading, "");
			ShowNumber(mTracking, properties.Tracking, "");
			ShowNumber(mLineWeight, properties.LineWeight, properties.SizePostfix);
			mStack.Enabled = properties.CanStack;
			mStack.Checked = properties.IsStacked;
			mOutline.Enabled = mHandler.AnyTextEntitySelected;
		}

		/// <summary>
		/// Turns each text into a shape of its glyphs' outlines, in its place on its layer, as one
		/// undoable step; the text handler's Outline command sends the selected texts.
		/// </summary>
		[ActionDesc(ID = "Action.Application.Text2Outline", UIName = "Text to Outline",
			Description = "Turns the texts into shapes of their glyphs' outlines", Public = false, AutoBeginAccept = true)]
		public static void Text2Outline(IList<TextEntity> texts)
		{
			foreach (TextEntity text in texts)
			{
				PathEntity outline = new PathEntity(text.GetOutlines());
				outline.Name = text.Name;
				outline.SetTransform(text.Transform, false);
				ANodeContainer container = text.Container;
				container.AddItem(outline);
				container.ReorderItem(container.IndexOf(outline), container.IndexOf(text));
				Core.ActiveUIContext.Document.DeleteObject(text);
			}
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Core.ActiveUIContext.SelectionSet.SelectionChangedEvent -= SelectionChanged;
				mHandler.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

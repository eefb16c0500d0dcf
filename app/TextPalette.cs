// The host's text palette; stands in for the host program's text plug-in; not part of the product.
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.TextPropertyControls;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Palette with the text property controls: font, size, colour and justification. They show
	/// the formatting of the selected text (or the settings new text takes when no text is
	/// selected) and change it through a text properties handler that follows the selection; the
	/// handler takes up added objects itself, and the palette hands it the selection when objects
	/// leave it.
	/// </summary>
	public class TextPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.Text";

		private readonly TextPropertiesHandler mHandler;
		private readonly FontFamilyComboBox mFont;
		private readonly FontSizeComboBox mSize;
		private readonly TextColorComboBox mColor;
		private readonly ComboBox mJustification;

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
			mJustification = new ComboBox();
			mJustification.DropDownStyle = ComboBoxStyle.DropDownList;
			// Indexed by JustificationType: left, centre, right.
			mJustification.Items.AddRange(new object[] { "Left", "Center", "Right" });
			mJustification.SelectionChangeCommitted += JustificationChangeCommitted;
			AddControlLeftRightTop(mJustification, mJustification.Height);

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

		private void JustificationChangeCommitted(object sender, System.EventArgs e)
		{
			switch ((JustificationType)mJustification.SelectedIndex)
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
			mSize.Text = properties.FontSize + properties.SizePostfix;
			foreach (IComboBoxItem item in mSize)
			{
				if ((float)item.Tag == properties.FontSize)
				{
					mSize.SelectedIComboBoxItem = item;
				}
			}
			mColor.SetSelectedItem(properties.TextColor);
			mJustification.SelectedIndex = (int)properties.JustifyType;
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

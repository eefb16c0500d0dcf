// The stroke's own parameter panel; stands in for the host program's stroke plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ColorUILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// The stroke plug-in's pipeline UI handler: the panel of the stroke's parameters that it lays
	/// out itself with the pipeline helpers, shown above the generated ones: opacity in percent,
	/// alignment from -100 (inside) to 100 (outside), dash length, offset, angle, join, pattern, and
	/// the colours of the gaps and the casing.
	/// </summary>
	public class StrokeUIHandler : APipelineUIHandler
	{
		public override string HandlerFor
		{
			get { return typeof(SolidStroke).FullName; }
		}

		public override Control GenerateUI(IPipeline node)
		{
			SocketCollection<InSocket> sockets = ((SolidStroke)node).InSockets;
			AutoLayoutPanel panel = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);

			NumericSlider opacity = new NumericSlider();
			PipelineUIHelpers.BindToFloatParameterWithScale(new PipelineParameterInput(sockets["Opacity"]), opacity, 100f);
			Add(panel, sockets["Opacity"], "Opacity (%)", opacity);

			NumericSlider alignment = new NumericSlider();
			PipelineUIHelpers.BindToFloatParameterWithScaleAndTranslation(new PipelineParameterInput(sockets["Alignment"]), alignment, 200f, -100f);
			Add(panel, sockets["Alignment"], "Alignment (%)", alignment);

			ValueSlider dashLength = new ValueSlider();
			PipelineUIHelpers.BindToFloatParameter(new PipelineParameterInput(sockets["Dash Length"]), dashLength);
			Add(panel, sockets["Dash Length"], null, dashLength);

			LockPanel keepDashes = new LockPanel();
			PipelineUIHelpers.BindToLockPanel(new PipelineParameterInput(sockets["Keep Dashes"]), keepDashes);
			Add(panel, sockets["Keep Dashes"], null, keepDashes);

			UnitValueTextBox offset = new UnitValueTextBox();
			offset.CurrentConverter = Core.Scene.Document.LengthConverter;
			offset.DecimalPlaces = 2;
			PipelineUIHelpers.BindToUnitValueTextBox(new PipelineParameterInput(sockets["Offset"]), offset);
			Add(panel, sockets["Offset"], null, offset);

			AngleSlider angle = new AngleSlider();
			PipelineUIHelpers.BindToAngleSlider(new PipelineParameterInput(sockets["Angle"]), angle);
			Add(panel, sockets["Angle"], null, angle, Math.Max(UIInfo.RowHeight(1), angle.Height));

			OptionListInSocketDesc join = (OptionListInSocketDesc)sockets["Join"].InSocketDesc;
			Panel joins = new Panel();
			for (int i = join.Values.Length - 1; i >= 0; i--)
			{
				RadioButton button = new RadioButton();
				button.Text = join.Labels[i];
				button.Dock = DockStyle.Left;
				button.Width = 60;
				joins.Controls.Add(button);
				PipelineUIHelpers.BindToRadioButton(new PipelineParameterInput(sockets["Join"]), button, join.Values[i]);
			}
			Add(panel, sockets["Join"], null, joins);

			OptionListInSocketDesc pattern = (OptionListInSocketDesc)sockets["Pattern"].InSocketDesc;
			ICommonItem[] patterns = new ICommonItem[pattern.Values.Length];
			for (int i = 0; i < patterns.Length; i++)
			{
				patterns[i] = new TextItem(pattern.Labels[i], pattern.Values[i]);
			}
			CommonDropDownList patternList = new CommonDropDownList();
			PipelineUIHelpers.BindToDropDownList(new PipelineParameterInput(sockets["Pattern"]), patternList, patterns);
			Add(panel, sockets["Pattern"], null, patternList);

			// The swatch shows the gap colour; a click on it opens the colour picker at that colour.
			ColorSwatch gapColor = new ColorSwatch();
			PipelineUIHelpers.BindToColorSwatch(new PipelineParameterInput(sockets["Gap Colour"]), gapColor);
			gapColor.Click += delegate
			{
				using (ColorForm picker = new ColorForm())
				{
					ColorForm.Document.OriginalColor = gapColor.Color;
					ColorForm.Document.CurrentColor = gapColor.Color;
					if (picker.ShowForm() == DialogResult.OK)
					{
						gapColor.Color = picker.CurrentColor;
					}
				}
			};
			Add(panel, sockets["Gap Colour"], null, gapColor);

			// The pipeline helpers bind no colour list, so the casing colour is bound here: a colour
			// chosen in the list is one undoable step, and the list follows the socket.
			InSocket casingSocket = sockets["Casing Colour"];
			ChooseColorComboBox casing = new ChooseColorComboBox("Stroke.CasingColor", new List<ColorItem>(new ColorItem[] {
				new ColorItem(new FColor(Color.Black), "Black"), new ColorItem(new FColor(Color.White), "White"), new ColorItem(new FColor(Color.Gray), "Grey") }));
			MethodInvoker showCasing = delegate { casing.SelectedColor = (FColor)casingSocket.GetValue(Core.TimeManager.CurrentTime); };
			showCasing();
			ValueWidget.Follow(casingSocket, casing, showCasing);
			casing.SelectedColorChanged += delegate(object sender, ColorEventArgs e)
			{
				Core.UndoManager.Begin();
				casingSocket.SetValue(Core.TimeManager.CurrentTime, e.Color);
				Core.UndoManager.Accept(casingSocket.Name);
			};
			Add(panel, casingSocket, null, casing);

			panel.Height = panel.TotalGridHeight + UIInfo.RollupMargin;
			return panel;
		}

		/// <summary>Adds a row of the socket's name (or the label given) and its editor, one line high.</summary>
		private static void Add(AutoLayoutPanel panel, InSocket socket, string label, Control editor)
		{
			Add(panel, socket, label, editor, UIInfo.RowHeight(1));
		}

		/// <summary>Adds a row of the socket's name (or the label given) and its editor, as high as given.</summary>
		private static void Add(AutoLayoutPanel panel, InSocket socket, string label, Control editor, int height)
		{
			ValueWidget row = new ValueWidget(socket, socket.InSocketDesc, label ?? socket.Name, editor, height);
			panel.AddControlLeftRightTop(row.Control, height);
			row.OwningPanel = panel;
		}

		/// <summary>An item of a drop-down list: a value shown by its name.</summary>
		private class TextItem : ICommonItem
		{
			private string mName;
			private object mValue;
			private Image mThumbnail;

			public TextItem(string name, object value)
			{
				mName = name;
				mValue = value;
			}

			public string ItemName { get { return mName; } set { mName = value; } }
			public Image Thumbnail { get { return mThumbnail; } set { mThumbnail = value; } }
			public object ItemValue { get { return mValue; } set { mValue = value; } }

			public void OnDrawItem(DrawItemEventArgs e)
			{
				e.DrawBackground();
				TextRenderer.DrawText(e.Graphics, mName, e.Font ?? Control.DefaultFont, e.Bounds, e.ForeColor,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			}

			public void OnMeasureItem(MeasureItemEventArgs e)
			{
				e.ItemHeight = Control.DefaultFont.Height + 4;
			}
		}
	}
}

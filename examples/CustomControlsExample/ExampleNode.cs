// The CustomControls example: a node of its node graph; not part of the product.
using System.Drawing;
using System.Drawing.Drawing2D;
using LANDEFEN.UI.CustomControls.SchematicControl;

namespace LANDEFEN.CustomControlsExample
{
	/// <summary>
	/// A labelled box centred on its Position (model units). Wires leave from its bottom edge and
	/// enter at its top edge, where ASVNode anchors them.
	/// </summary>
	class ExampleNode : ASVNode
	{
		private const int kWidth = 110;
		private const int kHeight = 44;
		private string mLabel;
		private Color mColor;

		public ExampleNode(string label, Color color, Point position)
		{
			mLabel = label;
			mColor = color;
			Tag = label;
			Position = position;
		}

		public override int Width { get { return kWidth; } }
		public override int Height { get { return kHeight; } }

		public override Rectangle BoundingBox
		{
			get { return new Rectangle(Position.X - kWidth / 2, Position.Y - kHeight / 2, kWidth, kHeight); }
		}

		public override void Draw(Graphics g)
		{
			Rectangle r = SchematicControl.TransformToView(BoundingBox);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush fill = new SolidBrush(mColor))
				g.FillRectangle(fill, r);
			// The outline stays inside the box, which is all the control repaints when the node changes.
			Rectangle edge = new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1);
			if (Selected)
				edge.Inflate(-1, -1);
			using (Pen outline = new Pen(Selected ? SchematicControl.WireColorSelected : Color.Black, Selected ? 3 : 1))
				g.DrawRectangle(outline, edge);
			float size = 9.0f * SchematicControl.Zoom;
			if (size >= 2.0f)
			{
				using (Font font = new Font(FontFamily.GenericSansSerif, size))
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					g.DrawString(mLabel, font, Brushes.Black, r, format);
				}
			}
			g.SmoothingMode = SmoothingMode.Default;
		}
	}
}

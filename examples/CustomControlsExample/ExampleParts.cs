// The CustomControls example: a wizard step and a list item of its pages; not part of the product.
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.UI.CustomControls.Wizard;

namespace LANDEFEN.CustomControlsExample
{
	/// <summary>
	/// A wizard page with one input under its title; a text box must not be left empty.
	/// </summary>
	class ExampleStep : APanelWizardStep
	{
		public readonly Control Input;

		public ExampleStep(string name, string description, Control input)
		{
			StepName = name;
			Title = name;
			mDescriptionLabel.Text = description;
			Input = input;
			if (input != null)
			{
				input.Location = new Point(12, 110);
				input.Width = 300;
				Controls.Add(input);
			}
		}

		public override bool Validate(IWin32Window owner)
		{
			if (Input is TextBox && Input.Text.Trim().Length == 0)
			{
				V12MessageBox.Show(owner, "Type a name first.", StepName, MessageBoxButtons.OK);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// A list item shown with a square of its colour.
	/// </summary>
	class ExampleItem : AContentItem
	{
		private Image mImage;

		public ExampleItem(CommonListView parent, string name, Color color)
			: base(parent)
		{
			ItemName = name;
			ToolTipText = name;
			mImage = new Bitmap(32, 32);
			using (Graphics g = Graphics.FromImage(mImage))
			using (Brush brush = new SolidBrush(color))
			{
				g.FillRectangle(brush, 2, 2, 28, 28);
				g.DrawRectangle(Pens.Black, 2, 2, 27, 27);
			}
		}

		public override Image ItemImage
		{
			get { return mImage; }
			set { mImage = value; }
		}
	}
}

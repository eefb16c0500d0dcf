// The CustomControls example: a wizard step, a list item and a list view mode of its pages; not part of the product.
using System;
using System.Collections.Generic;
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
	/// A list item shown with a square of its colour, and a button in the list's button view.
	/// </summary>
	class ExampleItem : AContentItem, IButtonItem
	{
		private Image mImage;
		private List<ButtonInfo> mButtons = new List<ButtonInfo>();

		public ExampleItem(CommonListView parent, string name, Color color)
			: base(parent)
		{
			ItemName = name;
			ToolTipText = name;
			ButtonInfo button = new ButtonInfo();
			button.ButtonText = "Use";
			button.ButtonSize = new Size(60, 24);
			button.ButtonFont = parent.Font;
			button.ToolTipText = "Use " + name;
			mButtons.Add(button);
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

		public List<ButtonInfo> Buttons
		{
			get { return mButtons; }
		}
	}

	/// <summary>
	/// One row per item, with the item's button at the right end of the row.
	/// </summary>
	class ExampleButtonModeDesc : AViewModeDesc
	{
		private ListViewButtonClickEventHandler mButtonClicked;

		public ExampleButtonModeDesc(ListViewButtonClickEventHandler buttonClicked)
		{
			mButtonClicked = buttonClicked;
		}

		public override string ID
		{
			get { return "Button rows"; }
		}

		public override string UIName
		{
			get { return "Rows with a button"; }
		}

		public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
		{
			return new OneColumnUI(parent);
		}

		public override AItemViewUI GetItemViewUI(CommonListView parent)
		{
			TextBesideIconButtonItemUI itemUI = new TextBesideIconButtonItemUI(parent);
			itemUI.ListViewItemButtonClicked += mButtonClicked;
			return itemUI;
		}
	}
}

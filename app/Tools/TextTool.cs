// The host's Text tool; stands in for the host program's tool plug-ins; not part of the product.
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.MathLib;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.TextPropertyControls;

namespace LANDEFEN.Host.Tools
{
	/// <summary>
	/// Places text: a click in the viewport puts the text of the tool's options there, in the
	/// current text settings of the text palette, on the layer the object creation manager
	/// chooses, as one undoable step.
	/// </summary>
	public class TextTool : HostTool
	{
		public static readonly TextToolClassDesc msCD = new TextToolClassDesc();
		private static readonly TextTool msTool = new TextTool();

		private readonly TextMode mMode = new TextMode();
		private TextOptions mOptions;

		public override ACommandMode CommandMode
		{
			get { return mMode; }
		}

		public override int UIPriority
		{
			get { return 20; }
		}

		public override Control OptionsUI
		{
			get
			{
				if (mOptions == null)
				{
					mOptions = new TextOptions(mMode);
				}
				return mOptions;
			}
		}

		public class TextToolClassDesc : AToolClassDesc
		{
			public TextToolClassDesc()
			{
				Name = "Text";
				ActionID = "Action.Tools.Text";
				ActionDescription = "Text";
				ActionDescriptionToolTip = "Place text: click in the viewport";
				ActionCategoryID = "Category.Actions.Objects";
				IconFile = ToolIcons.File;
				IconIndex = ToolIcons.TextIndex;
			}

			public override ATool GetTool()
			{
				return msTool;
			}
		}

		/// <summary>The viewport mode of the Text tool.</summary>
		private class TextMode : CreationMode
		{
			private string mText = "Text";

			public TextMode() : base(msCD)
			{
			}

			/// <summary>The text a click places; a line per paragraph.</summary>
			public string Text
			{
				get { return mText; }
				set { mText = value; }
			}

			public override Cursor StandardCursor
			{
				get { return Cursors.IBeam; }
			}

			public override void OnMouseDown(AView3D viewport, MouseEventArgs mea)
			{
				if (mea.Button == MouseButtons.Left)
				{
					ObjectCreationManager.ObjectCreateMouseDown();
				}
			}

			public override void OnMouseUp(AView3D viewport, MouseEventArgs mea)
			{
				if (mea.Button != MouseButtons.Left || string.IsNullOrEmpty(mText))
				{
					return;
				}
				Layer layer = BeginCreation();
				V12Font font = V12Font.Copy(TextPropertiesHandler.CurrentFont);
				TextEntity text = new TextEntity(new TextObject(mText, font, TextPropertiesHandler.CurrentColor, TextPropertiesHandler.CurrentJustifyType));
				Add(layer, text);
				text.SetFontSize(TextPropertiesHandler.CurrentFontSize);
				text.SetJustificationPoint(PageToFigure(layer, viewport.MapScreenToPage(mea.X, mea.Y)));
				EndCreation();
			}
		}

		/// <summary>The Text tool's options in the tools panel's flyout: the text a click places.</summary>
		private class TextOptions : Panel
		{
			private readonly TextMode mMode;
			private readonly TextBox mText;

			public TextOptions(TextMode mode)
			{
				mMode = mode;
				mText = new TextBox();
				mText.Location = new Point(8, 2);
				mText.Width = 164;
				mText.Text = mMode.Text;
				mText.TextChanged += TextChanged;
				Controls.Add(mText);
				Size = new Size(180, 28);
			}

			private void TextChanged(object sender, System.EventArgs e)
			{
				mMode.Text = mText.Text;
			}
		}
	}
}

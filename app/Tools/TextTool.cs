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
	public class TextTool : ATool
	{
		public static readonly TextToolClassDesc msCD = new TextToolClassDesc();
		private static readonly TextTool msTool = new TextTool();

		private readonly TextMode mMode = new TextMode();
		private V12Icon mIcon;
		private TextOptions mOptions;

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		public override ACommandMode CommandMode
		{
			get { return mMode; }
		}

		public override V12Icon SmallIcon
		{
			get
			{
				if (mIcon == null)
				{
					mIcon = new V12Icon(ToolIcons.File, ToolIcons.TextIndex, ToolIcons.Size, ToolIcons.Size);
				}
				return mIcon;
			}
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
		private class TextMode : CommandMode
		{
			private string mText = "Text";
			private int mCount;

			/// <summary>The text a click places; a line per paragraph.</summary>
			public string Text
			{
				get { return mText; }
				set { mText = value; }
			}

			public override bool Transparent
			{
				get { return false; }
			}

			public override ClassDesc ClassDesc
			{
				get { return msCD; }
			}

			public override CommandModeCategory Category
			{
				get { return CommandModeCategory.Edit; }
			}

			public override Cursor StandardCursor
			{
				get { return Cursors.IBeam; }
			}

			public override void EnterMode()
			{
				ObjectCreationManager.StartObjectCreation();
				base.EnterMode();
			}

			public override void ExitMode()
			{
				ObjectCreationManager.EndObjectCreation();
				base.ExitMode();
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
				Core.UndoManager.Begin();
				Layer layer = ObjectCreationManager.GetObjectCreationLayer();
				V12Font font = V12Font.Copy(TextPropertiesHandler.CurrentFont);
				TextEntity text = new TextEntity(new TextObject(mText, font, TextPropertiesHandler.CurrentColor, TextPropertiesHandler.CurrentJustifyType));
				text.Name = msCD.Name + " " + (++mCount);
				layer.AddItem(text);
				text.SetFontSize(TextPropertiesHandler.CurrentFontSize);
				text.SetJustificationPoint(PageToFigure(layer, viewport.MapScreenToPage(mea.X, mea.Y)));
				Core.UndoManager.Accept("Create " + msCD.Name);
				App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
			}

			/// <summary>A page point in the space of the figure holding the layer.</summary>
			private static Point3 PageToFigure(Layer layer, Point3 page)
			{
				Figure figure = Document.FindFigure(layer);
				if (figure == null)
				{
					return page;
				}
				ViewTransform view = figure.ViewTransform;
				return new Point3((page.X - view.Position.X) * view.ViewportScale,
					(page.Y - view.Position.Y) * view.ViewportScale,
					(page.Z - view.Position.Z) * view.ViewportScale);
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

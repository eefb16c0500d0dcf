// The host's Text tool; stands in for the host program's tool plug-ins; not part of the product.
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.DeviceManager;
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
	/// chooses, as one undoable step. A drag over a placed text edits it: the characters dragged
	/// over are selected for the text palette to change, until the next click or another tool.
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
			private TextEntity mPressed;
			private TextEntity mEdited;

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
					mDrag.Start(viewport, mea.Location);
					mPressed = TextAt(viewport, mea.Location);
				}
			}

			public override void OnMouseUp(AView3D viewport, MouseEventArgs mea)
			{
				if (mea.Button != MouseButtons.Left || !mDrag.Dragging)
				{
					return;
				}
				mDrag.Stop(mea.Location);
				if (!mDrag.IsClick && mPressed != null)
				{
					Edit(mPressed, PositionAt(viewport, mPressed, mDrag.StartPoint), PositionAt(viewport, mPressed, mea.Location));
					return;
				}
				EndEditing();
				if (string.IsNullOrEmpty(mText))
				{
					return;
				}
				Layer layer = BeginCreation();
				V12Font font = V12Font.Copy(TextPropertiesHandler.CurrentFont);
				TextEntity text = new TextEntity(new TextObject(mText, font, TextPropertiesHandler.CurrentColor, TextPropertiesHandler.CurrentJustifyType));
				Add(layer, text);
				text.SetFontSize(TextPropertiesHandler.CurrentFontSize);
				text.SetFontWidthRatio(TextPropertiesHandler.CurrentFontWidth);
				text.SetTracking(TextPropertiesHandler.CurrentTracking);
				text.SetLeading(TextPropertiesHandler.CurrentLeading);
				text.SetLineWeight(TextPropertiesHandler.CurrentLineWeight);
				text.SetJustificationPoint(PageToFigure(layer, viewport.MapScreenToPage(mea.X, mea.Y)));
				EndCreation();
			}

			public override void ExitMode()
			{
				EndEditing();
				base.ExitMode();
			}

			/// <summary>The frontmost text under a point of the view, or null.</summary>
			private static TextEntity TextAt(AView3D viewport, Point p)
			{
				HitItems hits = viewport.HitTestSceneRegion(new HitRegion(HitRegion.HitType.PickBox, HitRegion.HitDirection.Any,
					true, 0, new Point2(p.X, p.Y), new Box2(p.X, p.Y, p.X, p.Y)), true);
				if (hits != null)
				{
					foreach (HitNode hit in hits.List)
					{
						if (hit.Node is TextEntity && !hit.Node.IsDeleted)
						{
							return (TextEntity)hit.Node;
						}
					}
				}
				return null;
			}

			/// <summary>The place between the text's characters nearest a point of the view.</summary>
			private static TextPosition PositionAt(AView3D viewport, TextEntity text, Point p)
			{
				Matrix4 toText = new Matrix4();
				toText.Set(text.Transform);
				return text.PositionAt(PageToFigure(text.Layer, viewport.MapScreenToPage(p.X, p.Y)) * toText.Inverse());
			}

			/// <summary>Edits the text with the characters between the two places selected, and selects the text.</summary>
			private void Edit(TextEntity text, TextPosition from, TextPosition to)
			{
				if (mEdited != text)
				{
					EndEditing();
					mEdited = text;
					text.Editing = true;
					TextPropertiesHandler.EditText = text;
				}
				bool forward = from.ParagraphIndex < to.ParagraphIndex ||
					(from.ParagraphIndex == to.ParagraphIndex && from.CharIndex <= to.CharIndex);
				TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
				channel.SelectStart = forward ? from : to;
				channel.SelectEnd = forward ? to : from;
				channel.EditPosition = to;
				ISelectionSet selection = Core.ActiveUIContext.SelectionSet;
				selection.ClearIfNeeded();
				selection.AddEntity(text);
				selection.SelectionChangesFinished();
				App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
			}

			/// <summary>Ends the editing of the edited text, if any.</summary>
			private void EndEditing()
			{
				if (mEdited == null)
				{
					return;
				}
				mEdited.Editing = false;
				mEdited = null;
				TextPropertiesHandler.EditText = null;
				Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
				App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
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

// The host's Rectangle tool; stands in for the host program's tool plug-ins; not part of the product.
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.MathLib;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host.Tools
{
	/// <summary>
	/// Draws rectangles: a drag in the viewport creates a rectangle over the dragged area (or,
	/// with the "from centre" option, around the point where the drag started) on the layer the
	/// object creation manager chooses, as one undoable step.
	/// </summary>
	public class RectangleTool : HostTool
	{
		public static readonly RectangleToolClassDesc msCD = new RectangleToolClassDesc();
		private static readonly RectangleTool msTool = new RectangleTool();

		private readonly RectangleMode mMode = new RectangleMode();
		private RectangleOptions mOptions;

		public override ACommandMode CommandMode
		{
			get { return mMode; }
		}

		public override int UIPriority
		{
			get { return 10; }
		}

		public override Control OptionsUI
		{
			get
			{
				if (mOptions == null)
				{
					mOptions = new RectangleOptions(mMode);
				}
				return mOptions;
			}
		}

		public class RectangleToolClassDesc : AToolClassDesc
		{
			public RectangleToolClassDesc()
			{
				Name = "Rectangle";
				ActionID = "Action.Tools.Rectangle";
				ActionDescription = "Rectangle";
				ActionDescriptionToolTip = "Draw a rectangle: drag in the viewport";
				ActionCategoryID = "Category.Actions.Objects";
				IconFile = ToolIcons.File;
				IconIndex = ToolIcons.RectangleIndex;
			}

			public override ATool GetTool()
			{
				return msTool;
			}
		}

		/// <summary>The viewport mode of the Rectangle tool.</summary>
		private class RectangleMode : CreationMode
		{
			public RectangleMode() : base(msCD)
			{
			}

			/// <summary>When set, the drag starts at the rectangle's centre.</summary>
			public bool FromCenter
			{
				get { return mDrag.FromCenter; }
				set { mDrag.FromCenter = value; }
			}

			public override Cursor StandardCursor
			{
				get { return Cursors.Cross; }
			}

			public override void OnMouseDown(AView3D viewport, MouseEventArgs mea)
			{
				if (mea.Button == MouseButtons.Left)
				{
					ObjectCreationManager.ObjectCreateMouseDown();
					mDrag.Start(viewport, mea.Location);
				}
			}

			public override void OnMouseUp(AView3D viewport, MouseEventArgs mea)
			{
				if (mea.Button != MouseButtons.Left || !mDrag.Dragging)
				{
					return;
				}
				mDrag.Stop(mea.Location);
				if (mDrag.IsClick)
				{
					return;
				}
				Rectangle r = mDrag.Bounds;
				Point3 min = viewport.MapScreenToPage(r.Left, r.Bottom);
				Point3 max = viewport.MapScreenToPage(r.Right, r.Top);

				Layer layer = BeginCreation();
				RectangleEntity rectangle = new RectangleEntity(PageToFigure(layer, min), PageToFigure(layer, max));
				Add(layer, rectangle);
				IAppearanceStyle style = ObjectCreationManager.Style;
				if (style != null)
				{
					rectangle.SetStyle(style);
				}
				EndCreation();
			}
		}

		/// <summary>
		/// The Rectangle tool's options in the tools panel's flyout: drawing from the centre, and
		/// the style new rectangles take (the object creation style; none: the layer's).
		/// </summary>
		private class RectangleOptions : Panel
		{
			private const string kLayerStyle = "(Layer's style)";

			private readonly RectangleMode mMode;
			private readonly V12CheckBox mFromCenter;
			private readonly ComboBox mStyle;

			public RectangleOptions(RectangleMode mode)
			{
				mMode = mode;
				mFromCenter = new V12CheckBox();
				mFromCenter.Text = "Draw from the centre";
				mFromCenter.Location = new Point(8, 2);
				mFromCenter.AutoSize = true;
				mFromCenter.Checked = mMode.FromCenter;
				mFromCenter.CheckedChanged += FromCenterCheckedChanged;
				Controls.Add(mFromCenter);
				mStyle = new ComboBox();
				mStyle.DropDownStyle = ComboBoxStyle.DropDownList;
				mStyle.Location = new Point(8, 28);
				mStyle.Width = 164;
				mStyle.DropDown += FillStyles;
				VisibleChanged += FillStyles;
				mStyle.SelectionChangeCommitted += StyleSelectionChangeCommitted;
				Controls.Add(mStyle);
				Size = new Size(180, 56);
			}

			/// <summary>Lists the document's styles, the current creation style selected.</summary>
			private void FillStyles(object sender, System.EventArgs e)
			{
				mStyle.Items.Clear();
				mStyle.Items.Add(kLayerStyle);
				foreach (IAppearanceStyle style in StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles))
				{
					mStyle.Items.Add(new StyleItem(style));
				}
				mStyle.SelectedIndex = 0;
				for (int i = 1; i < mStyle.Items.Count; i++)
				{
					if (((StyleItem)mStyle.Items[i]).Style == ObjectCreationManager.Style)
					{
						mStyle.SelectedIndex = i;
					}
				}
			}

			private void StyleSelectionChangeCommitted(object sender, System.EventArgs e)
			{
				StyleItem item = mStyle.SelectedItem as StyleItem;
				ObjectCreationManager.SetStyle(item == null ? null : item.Style, false);
			}

			private class StyleItem
			{
				public readonly IAppearanceStyle Style;

				public StyleItem(IAppearanceStyle style)
				{
					Style = style;
				}

				public override string ToString()
				{
					return Style.Name;
				}
			}

			private void FromCenterCheckedChanged(object sender, System.EventArgs e)
			{
				mMode.FromCenter = mFromCenter.Checked;
			}
		}
	}

	/// <summary>A rectangle: an entity whose extents are the rectangle's corners in its figure.</summary>
	public class RectangleEntity : Entity
	{
		private readonly Point3 mMin;
		private readonly Point3 mMax;

		public RectangleEntity(Point3 min, Point3 max)
		{
			mMin = min;
			mMax = max;
		}

		public override Box3 GetBoundingBox()
		{
			return new Box3(mMin, mMax);
		}
	}
}

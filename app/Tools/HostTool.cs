// Shared parts of the host's tools; stands in for the host program's tool plug-ins; not part of the product.
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.MathLib;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host.Tools
{
	/// <summary>A host tool: its class descriptor is its mode's, its icon the one the descriptor names.</summary>
	public abstract class HostTool : ATool
	{
		private V12Icon mIcon;

		public override ClassDesc ClassDesc
		{
			get { return CommandMode.ClassDesc; }
		}

		public override V12Icon SmallIcon
		{
			get
			{
				if (mIcon == null)
				{
					AToolClassDesc desc = (AToolClassDesc)ClassDesc;
					mIcon = new V12Icon(desc.IconFile, desc.IconIndex, ToolIcons.Size, ToolIcons.Size);
				}
				return mIcon;
			}
		}
	}

	/// <summary>The viewport mode of a host tool: an edit mode that a left drag can follow.</summary>
	internal abstract class HostToolMode : CommandMode
	{
		protected readonly DragRectangle mDrag = new DragRectangle();
		private readonly ClassDesc mClassDesc;

		protected HostToolMode(ClassDesc classDesc)
		{
			mClassDesc = classDesc;
		}

		public override bool Transparent
		{
			get { return false; }
		}

		public override ClassDesc ClassDesc
		{
			get { return mClassDesc; }
		}

		public override CommandModeCategory Category
		{
			get { return CommandModeCategory.Edit; }
		}

		public override bool HitTest(AView3D viewport, MouseEventArgs mea, bool mouseWheel, ref float hitDist)
		{
			if (mDrag.Dragging && (mea.Button & MouseButtons.Left) != 0)
			{
				mDrag.Drag(mea.Location);
			}
			return true;
		}
	}

	/// <summary>
	/// The mode of a tool that creates objects: object creation runs while the mode is on, and each
	/// object goes on the creation layer, numbered so the node picker tells them apart, as one
	/// undoable step.
	/// </summary>
	internal abstract class CreationMode : HostToolMode
	{
		private int mCount;

		protected CreationMode(ClassDesc classDesc) : base(classDesc)
		{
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

		/// <summary>Begins the undo step and gives the layer the new object goes on.</summary>
		protected static Layer BeginCreation()
		{
			Core.UndoManager.Begin();
			return ObjectCreationManager.GetObjectCreationLayer();
		}

		/// <summary>Names the object and puts it on the layer.</summary>
		protected void Add(Layer layer, AEntityNode entity)
		{
			entity.Name = ClassDesc.Name + " " + (++mCount);
			layer.AddItem(entity);
		}

		/// <summary>Ends the undo step and redraws.</summary>
		protected void EndCreation()
		{
			Core.UndoManager.Accept("Create " + ClassDesc.Name);
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
		}

		/// <summary>A page point in the space of the figure holding the layer.</summary>
		protected static Point3 PageToFigure(Layer layer, Point3 page)
		{
			Figure figure = Document.FindFigure(layer);
			if (figure == null)
			{
				return page;
			}
			return page * figure.ViewTransform.FigureToPage.Inverse();
		}
	}
}

// The host's Select tool; stands in for the host program's tool plug-ins; not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.DeviceManager;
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
	/// <summary>
	/// Selects objects in the viewport: a click selects the frontmost object under the cursor
	/// (empty space clears the selection), a drag selects the objects inside the rectangle (a
	/// right-to-left drag also those it crosses). Shift toggles the clicked object, or adds the
	/// dragged ones, instead of replacing the selection. Alt+click on overlapping objects lets the
	/// user choose among them in the node picker.
	/// </summary>
	public class SelectTool : HostTool
	{
		public static readonly SelectToolClassDesc msCD = new SelectToolClassDesc();
		private static readonly SelectTool msTool = new SelectTool();

		private readonly SelectMode mMode = new SelectMode();

		public override ACommandMode CommandMode
		{
			get { return mMode; }
		}

		public override int UIPriority
		{
			get { return 0; }
		}

		/// <summary>The tools panel closes the selection group after this tool; the drawing tools follow apart.</summary>
		public override bool NeedSeperator
		{
			get { return true; }
		}

		public class SelectToolClassDesc : AToolClassDesc
		{
			public SelectToolClassDesc()
			{
				Name = "Select";
				ActionID = "Action.Tools.Select";
				ActionDescription = "Select";
				ActionDescriptionToolTip = "Select objects: click, or drag a window; Shift adds, Alt+click chooses among overlapping objects";
				ActionCategoryID = "Category.Actions.Selection";
				IconFile = ToolIcons.File;
				IconIndex = ToolIcons.SelectIndex;
			}

			public override ATool GetTool()
			{
				return msTool;
			}
		}

		/// <summary>The viewport mode of the Select tool.</summary>
		private class SelectMode : HostToolMode
		{
			/// <summary>Half the size of the pick box around a click, in pixels.</summary>
			private const int kAperture = 4;

			public SelectMode() : base(msCD)
			{
			}

			public override Cursor StandardCursor
			{
				get { return Cursors.Default; }
			}

			public override void OnMouseDown(AView3D viewport, MouseEventArgs mea)
			{
				if (mea.Button == MouseButtons.Left)
				{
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
				bool shift = (Control.ModifierKeys & Keys.Shift) != 0;
				if (mDrag.IsClick)
				{
					bool choose = (Control.ModifierKeys & Keys.Alt) != 0;
					List<AEntityNode> hits = HitEntities(viewport, PickRegion(mDrag.StartPoint), choose);
					if (choose && hits.Count > 1)
					{
						hits = ChooseAmong(hits);
						if (hits.Count == 0)
						{
							return;
						}
					}
					Select(hits, shift, true);
				}
				else
				{
					Rectangle r = mDrag.Bounds;
					HitRegion region = new HitRegion(HitRegion.HitType.Window, HitRegion.HitDirection.Any,
						mDrag.LeftwardDrag, kAperture, new Point2(r.X, r.Y), new Box2(r.Left, r.Top, r.Right, r.Bottom));
					Select(HitEntities(viewport, region, true), shift, false);
				}
			}

			/// <summary>The pick box around a point of the view.</summary>
			private static HitRegion PickRegion(Point p)
			{
				return new HitRegion(HitRegion.HitType.PickBox, HitRegion.HitDirection.Any, true, kAperture,
					new Point2(p.X, p.Y), new Box2(p.X - kAperture, p.Y - kAperture, p.X + kAperture, p.Y + kAperture));
			}

			/// <summary>
			/// The objects hit, frontmost first, each once; a hit inside a block reference stands for
			/// the outermost reference.
			/// </summary>
			private static List<AEntityNode> HitEntities(AView3D viewport, HitRegion region, bool fullList)
			{
				List<AEntityNode> entities = new List<AEntityNode>();
				HitItems hits = viewport.HitTestSceneRegion(region, fullList);
				if (hits != null)
				{
					foreach (HitNode hit in hits.List)
					{
						AEntityNode entity = (hit.BlockReferences != null && hit.BlockReferences.Length > 0) ? hit.BlockReferences[0] : hit.Node;
						if (entity != null && !entity.IsDeleted && !entities.Contains(entity))
						{
							entities.Add(entity);
						}
					}
				}
				return entities;
			}

			/// <summary>Lets the user pick one of the overlapping objects; empty when cancelled.</summary>
			private static List<AEntityNode> ChooseAmong(List<AEntityNode> hits)
			{
				ArrayList choices = new ArrayList();
				foreach (AEntityNode entity in hits)
				{
					choices.Add(new Choice(entity));
				}
				NodePicker picker = new NodePicker();
				picker.Text = msCD.ActionDescription;
				picker.Multiple = false;
				picker.Highlight = delegate(object node) { return ((Choice)node).Entity.Selected; };
				List<AEntityNode> chosen = new List<AEntityNode>();
				foreach (Choice choice in picker.Pick(choices.GetEnumerator()))
				{
					chosen.Add(choice.Entity);
				}
				return chosen;
			}

			/// <summary>
			/// Makes the entities the selection; with shift a click toggles them and a window adds
			/// them to the selection.
			/// </summary>
			private static void Select(List<AEntityNode> entities, bool shift, bool toggle)
			{
				ISelectionSet selection = Core.ActiveUIContext.SelectionSet;
				if (!shift)
				{
					selection.ClearIfNeeded();
				}
				foreach (AEntityNode entity in entities)
				{
					if (shift && toggle && entity.Selected)
					{
						selection.RemoveEntity(entity);
					}
					else
					{
						selection.AddEntity(entity);
					}
				}
				selection.SelectionChangesFinished();
			}

			/// <summary>An object as the node picker lists it: by its name, else by its kind.</summary>
			private class Choice
			{
				public readonly AEntityNode Entity;

				public Choice(AEntityNode entity)
				{
					Entity = entity;
				}

				public override string ToString()
				{
					return string.IsNullOrEmpty(Entity.Name) ? Entity.GetType().Name : Entity.Name;
				}
			}
		}
	}
}

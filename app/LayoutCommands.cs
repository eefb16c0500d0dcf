// The host's align and distribute commands; stand in for the host program's layout plug-in; not part of the product.
using System.Collections;
using System.Collections.Generic;
using LANDEFEN.AppApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// The key object of the layout commands: picked in the viewport with the key picking mode,
	/// marked there by an alignment key manipulator, and used by the next align or distribute.
	/// </summary>
	public static class LayoutKey
	{
		private static AlignmentKeyManipulator msMarker;

		public static void ClassInit(System.Type thisType)
		{
			PickKeyMode mode = (PickKeyMode)((ACommandModeClassDesc)PickKeyMode.msCD).GetCommandMode();
			mode.KeyChanged += Set;
		}

		/// <summary>Makes the entity the key of every layout command and marks it.</summary>
		public static void Set(AEntityNode key)
		{
			Clear();
			foreach (ALayoutCommandDesc cd in ALayoutCommand.LayoutCommandDescriptors)
			{
				cd.GetCommand().AlignmentKey = key;
			}
			msMarker = new AlignmentKeyManipulator(key);
			AViewport.ActiveViewport.AddManipulator(msMarker);
		}

		/// <summary>Drops the key and its mark.</summary>
		public static void Clear()
		{
			foreach (ALayoutCommandDesc cd in ALayoutCommand.LayoutCommandDescriptors)
			{
				cd.GetCommand().AlignmentKey = null;
			}
			if (msMarker != null)
			{
				AViewport.ActiveViewport.RemoveManipulator(msMarker);
				msMarker = null;
			}
		}
	}

	/// <summary>
	/// Moves the selected objects so that their left edges line up with the key object's left
	/// edge, or with the leftmost one when no key was picked.
	/// </summary>
	public class AlignLeftCommand : AAlignCommand
	{
		public static readonly AlignLeftCommandDesc msCD = new AlignLeftCommandDesc();
		private static readonly AlignLeftCommand msCommand = new AlignLeftCommand();

		public override V12Icon Icon
		{
			get { return null; }
		}

		public override string UIName
		{
			get { return msCD.Name; }
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		public override void ExecuteCommand(bool useExtents, AEntityNode key, float spacing)
		{
			base.ExecuteCommand(useExtents, key, spacing);
			LayoutKey.Clear();
		}

		protected override void DoAlign(bool useVisualExtents, AEntityNode key)
		{
			ArrayList entities = AlignDistributeHelper.ToArrayList(Core.ActiveUIContext.SelectionSet);
			if (key != null && !entities.Contains(key))
			{
				entities.Add(key);
			}
			List<Box3> boxes = AlignDistributeHelper.CalculateBoundingBoxes(entities, useVisualExtents);
			Point3 refPoint = CalculateRefPoint(entities, key, boxes);
			List<Point3> points = boxes.ConvertAll(delegate(Box3 box) { return box.Min; });
			AlignDistributeHelper.DoMove(entities, AlignDistributeHelper.ComputeAlignDistance(refPoint, points, AlignType.Horizontal));
		}

		protected override Point3 CalculateRefPoint(ArrayList entites, AEntityNode key, List<Box3> boxes)
		{
			if (key != null)
			{
				return boxes[entites.IndexOf(key)].Min;
			}
			Point3 left = boxes[0].Min;
			foreach (Box3 box in boxes)
			{
				if (box.Min.X < left.X)
				{
					left = box.Min;
				}
			}
			return left;
		}

		public class AlignLeftCommandDesc : ALayoutCommandDesc
		{
			public AlignLeftCommandDesc()
			{
				Name = "Align Left";
				ActionID = "Action.Layout.AlignLeft";
				ActionDescription = "Lines up the left edges of the selected objects with the key object or the leftmost one";
				ActionCategoryID = "Category.Actions.Objects";
				AutoBeginAccept = true;
			}

			public override ALayoutCommand GetCommand()
			{
				return msCommand;
			}
		}
	}

	/// <summary>
	/// Spaces the centres of the selected objects (and the key object) evenly between the leftmost
	/// and the rightmost centre.
	/// </summary>
	public class DistributeHorizontallyCommand : ADistributeCommand
	{
		public static readonly DistributeHorizontallyCommandDesc msCD = new DistributeHorizontallyCommandDesc();
		private static readonly DistributeHorizontallyCommand msCommand = new DistributeHorizontallyCommand();
		private readonly CenterComparer mComparer;

		private DistributeHorizontallyCommand()
		{
			mComparer = new CenterComparer(this);
		}

		public override V12Icon Icon
		{
			get { return null; }
		}

		public override string UIName
		{
			get { return msCD.Name; }
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		protected override Comparer<AEntityNode> EntityComparer
		{
			get { return mComparer; }
		}

		public override void ExecuteCommand(bool useExtents, AEntityNode key, float spacing)
		{
			base.ExecuteCommand(useExtents, key, spacing);
			LayoutKey.Clear();
		}

		protected override void DoMove(List<AEntityNode> entities, AEntityNode key, float space)
		{
			float first = BoundingBoxes[0].Center.X;
			float step = (BoundingBoxes[entities.Count - 1].Center.X - first) / (entities.Count - 1);
			for (int i = 1; i < entities.Count - 1; i++)
			{
				AlignDistributeHelper.ChangeTransform(entities[i], new Vector3(first + i * step - BoundingBoxes[i].Center.X, 0, 0));
			}
			base.DoMove(entities, key, space);
		}

		/// <summary>Orders objects by the X of their centres.</summary>
		private class CenterComparer : Comparer<AEntityNode>
		{
			private readonly DistributeHorizontallyCommand mCommand;

			public CenterComparer(DistributeHorizontallyCommand command)
			{
				mCommand = command;
			}

			public override int Compare(AEntityNode x, AEntityNode y)
			{
				return AlignDistributeHelper.Compare(mCommand.GetBoundingBox(x, false).Center.X, mCommand.GetBoundingBox(y, false).Center.X);
			}
		}

		public class DistributeHorizontallyCommandDesc : ALayoutCommandDesc
		{
			public DistributeHorizontallyCommandDesc()
			{
				Name = "Distribute Horizontally";
				ActionID = "Action.Layout.DistributeHorizontally";
				ActionDescription = "Spaces the centres of the selected objects evenly from left to right";
				ActionCategoryID = "Category.Actions.Objects";
				AutoBeginAccept = true;
			}

			public override ALayoutCommand GetCommand()
			{
				return msCommand;
			}
		}
	}
}

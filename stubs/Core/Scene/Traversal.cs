// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph traversal); not part of the product.
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>What a visitor wants the traverser to do next.</summary>
	public enum TraversalAction
	{
		/// <summary>Go on, into the children.</summary>
		Continue = 0,
		ContinueTraversing = Continue,
		Go = Continue,
		/// <summary>Go on, but not into this node's children.</summary>
		Skip = 1,
		SkipBranch = Skip,
		SkipChildren = Skip,
		SkipTraversal = Skip,
		Prune = Skip,
		/// <summary>End the whole traversal.</summary>
		StopTraversing = 2,
	}

	/// <summary>Visits the nodes of a scene graph; every method goes on by default.</summary>
	public abstract class SceneGraphVisitor
	{
		public virtual TraversalAction PreVisitFigure(Figure figure)
		{
			return TraversalAction.Continue;
		}

		public virtual TraversalAction PostVisitFigure(Figure figure)
		{
			return TraversalAction.Continue;
		}

		public virtual TraversalAction PreVisitLayerGroup(LayerGroup layerGroup)
		{
			return TraversalAction.Continue;
		}

		public virtual TraversalAction PostVisitLayerGroup(LayerGroup layerGroup)
		{
			return TraversalAction.Continue;
		}

		public virtual TraversalAction PreVisitLayer(Layer layer)
		{
			return TraversalAction.Continue;
		}

		public virtual TraversalAction PostVisitLayer(Layer layer)
		{
			return TraversalAction.Continue;
		}

		/// <summary>Before the block's contents, which are visited next unless skipped.</summary>
		public virtual TraversalAction PreVisitBlockReference(BlockRef blockRef)
		{
			return TraversalAction.Continue;
		}

		public virtual TraversalAction VisitEntity(Entity entity)
		{
			return TraversalAction.Continue;
		}
	}

	/// <summary>Walks a scene graph depth first, in drawing order.</summary>
	public static class ForwardTraverser
	{
		/// <summary>Visits the root (unless it is a document) and everything below it.</summary>
		public static void Traverse(INode root, SceneGraphVisitor visitor)
		{
			if (root != null)
			{
				Visit(root, visitor);
			}
		}

		/// <summary>False when the traversal is to stop.</summary>
		private static bool Visit(INode node, SceneGraphVisitor visitor)
		{
			TraversalAction action = TraversalAction.Continue;
			if (node is Figure)
				action = visitor.PreVisitFigure((Figure)node);
			else if (node is LayerGroup)
				action = visitor.PreVisitLayerGroup((LayerGroup)node);
			else if (node is Layer)
				action = visitor.PreVisitLayer((Layer)node);
			else if (node is BlockRef)
				action = visitor.PreVisitBlockReference((BlockRef)node);
			else if (node is Entity)
				action = visitor.VisitEntity((Entity)node);

			if (action == TraversalAction.StopTraversing)
				return false;

			if (action == TraversalAction.Continue)
			{
				ANodeContainer container = node as ANodeContainer;
				if (node is BlockRef)
					container = ((BlockRef)node).BlockDefinition;
				if (container != null)
				{
					AttributedNodeContainer attributed = container as AttributedNodeContainer;
					INode[] children = attributed != null && attributed.Packed ? PackedBatch.Pack(attributed) : container.mNodes.ToArray();
					foreach (INode child in children)
					{
						if (!Visit(child, visitor))
							return false;
					}
				}
			}

			if (node is Figure)
				action = visitor.PostVisitFigure((Figure)node);
			else if (node is LayerGroup)
				action = visitor.PostVisitLayerGroup((LayerGroup)node);
			else if (node is Layer)
				action = visitor.PostVisitLayer((Layer)node);
			else
				action = TraversalAction.Continue;
			return action != TraversalAction.StopTraversing;
		}
	}

	/// <summary>
	/// A run of neighbouring entities of a packed container that draw alike (same style, evaluated
	/// scales, refresh state, view mask and clipping); the core draws the run, and a walk of the
	/// container visits it, as one object. Text, images, block references and nested containers
	/// stay objects of their own.
	/// </summary>
	public class PackedBatch : Entity
	{
		private readonly List<Entity> mEntities = new List<Entity>();

		private PackedBatch(Entity first)
		{
			TakeDrawState(first);
			Add(first);
		}

		/// <summary>The entities drawn as this batch.</summary>
		public IList<Entity> Entities
		{
			get { return mEntities.AsReadOnly(); }
		}

		private void Add(Entity entity)
		{
			mEntities.Add(entity);
			mBounds.Add(entity.GetBoundingBox() * entity.Transform);
		}

		private static bool Batchable(INode node)
		{
			Entity entity = node as Entity;
			return entity != null && !(entity is TextEntity) && !entity.IsImage;
		}

		private static bool DrawAlike(Entity a, Entity b)
		{
			float aStyleScale, bStyleScale;
			EvalScale aScale = AEntityNode.CalculateScale(a.Transform, a.StyleScale, out aStyleScale);
			EvalScale bScale = AEntityNode.CalculateScale(b.Transform, b.StyleScale, out bStyleScale);
			return a.Style == b.Style && aScale == bScale && aStyleScale == bStyleScale && a.RefreshState == b.RefreshState
				&& a.ViewMask == b.ViewMask && a.IsClipped == b.IsClipped;
		}

		/// <summary>The children of a packed container as it is drawn: batches and the objects that stay apart.</summary>
		internal static INode[] Pack(AttributedNodeContainer container)
		{
			List<INode> packed = new List<INode>();
			PackedBatch batch = null;
			Entity last = null;
			foreach (INode child in container.mNodes)
			{
				if (!Batchable(child))
				{
					packed.Add(child);
					batch = null;
					continue;
				}
				Entity entity = (Entity)child;
				if (batch != null && DrawAlike(last, entity))
				{
					batch.Add(entity);
				}
				else
				{
					batch = new PackedBatch(entity);
					packed.Add(batch);
				}
				last = entity;
			}
			return packed.ToArray();
		}
	}
}

// Stand-in for the application core (LANDEFEN.Display); not part of the product.
using System.Collections;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.Display
{
	/// <summary>The result of a hit test: HitNode entries, the frontmost first.</summary>
	public class HitItems
	{
		private readonly ArrayList mList = new ArrayList();

		public ArrayList List
		{
			get { return mList; }
		}
	}

	/// <summary>
	/// One hit: the entity hit and, when it lies inside block references, those references from
	/// the outermost in.
	/// </summary>
	public class HitNode
	{
		private readonly AEntityNode mNode;
		private readonly BlockRef[] mBlockReferences;
		private readonly HitItem mHitItem;

		public HitNode(AEntityNode node, BlockRef[] blockReferences)
		{
			mNode = node;
			mBlockReferences = blockReferences;
			// The document entity is what the user sees as one object: the outermost block
			// reference for a hit inside a block, else the entity itself.
			AEntityNode docEntity = (blockReferences != null && blockReferences.Length > 0) ? blockReferences[0] : node;
			mHitItem = new HitItem(new DisplayItem(new DisplayEntity(docEntity)));
		}

		public AEntityNode Node
		{
			get { return mNode; }
		}

		/// <summary>Null when the entity is not inside a block reference.</summary>
		public BlockRef[] BlockReferences
		{
			get { return mBlockReferences; }
		}

		/// <summary>The display item that was hit.</summary>
		public HitItem HitItem
		{
			get { return mHitItem; }
		}
	}

	/// <summary>A hit display item.</summary>
	public class HitItem
	{
		private readonly DisplayItem mItem;

		public HitItem(DisplayItem item)
		{
			mItem = item;
		}

		public DisplayItem Item
		{
			get { return mItem; }
		}
	}

	/// <summary>What the display draws for one entity.</summary>
	public class DisplayItem
	{
		private readonly DisplayEntity mEntity;

		public DisplayItem(DisplayEntity entity)
		{
			mEntity = entity;
		}

		public DisplayEntity Entity
		{
			get { return mEntity; }
		}
	}

	/// <summary>The display's record of a document entity.</summary>
	public class DisplayEntity
	{
		private readonly AEntityNode mDocEntity;

		public DisplayEntity(AEntityNode docEntity)
		{
			mDocEntity = docEntity;
		}

		/// <summary>The entity of the document this display entity shows.</summary>
		public AEntityNode DocEntity
		{
			get { return mDocEntity; }
		}
	}
}

// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph); not part of the product.
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>Measures the visual extents of entities.</summary>
	public static class BoundingBoxCalculator
	{
		/// <summary>
		/// The entity's box in its figure (through its own transform, or a block reference's
		/// actual transform), taken through toPage. The stand-in draws no stroke width, so the
		/// style adds nothing to the extents.
		/// </summary>
		public static Box3 CalculateBox(AEntityNode entity, object style, Matrix4 toPage)
		{
			BlockRef blockRef = entity as BlockRef;
			Matrix3 transform = blockRef != null ? blockRef.ActualTransform : entity.Transform;
			return (entity.GetBoundingBox() * transform) * toPage;
		}
	}
}

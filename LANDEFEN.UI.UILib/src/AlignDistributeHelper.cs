/*
 * Holds the static geometry routines shared by the align and distribute commands. They convert UI
 * lengths into scene units, compute per-entity offsets to a reference point along one axis,
 * compute bounding boxes with or without visual extents, and move entities by translating their
 * transforms. The box and move routines both use the view scale for each entity from the active UI
 * context. Boxes without visual extents are therefore divided by that scale, and offsets are
 * multiplied by it when applied. Compare gives a tolerant three-way float comparison for ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    #region public class AlignDistributeHelper
    /// <summary>
    /// This helper class that eliminates math calculations from Align and
    /// Distribute classes.
    /// </summary>
    public class AlignDistributeHelper
    {
        /// <summary>
        /// This method converts UI unit values (inches) into World unit values(scene)
        /// </summary>
        /// <param name="UIValue">The value to convert</param>
        /// <returns>Returns world value</returns>
        public static float ConvertToDrawingUnit(float UIValue)
        {
            AUnitsConverter vpConv = Core.Scene.Document.LengthConverter;
            float sceneToPage = Core.ActiveUIContext.ActiveViewTransform.Scale;
            float drawingValue = vpConv.ConvertFrom(UIValue);
            // Example: if the converter turns 2 into 20 and the view Scale is 4, the result is 5.
            // A Scale of zero gives infinity, not an exception.
            drawingValue /= sceneToPage;

            return drawingValue;
        }


        /// <summary>
        /// Returns one vector per point, in the same order. Horizontal keeps only the X difference,
        /// any other AlignType keeps only Y, and Z is always zero. Example: refPoint (10,5) and
        /// point (4,9) give (6,0,0) for Horizontal and (0,-4,0) otherwise.
        /// </summary>
        public static List<Vector3> ComputeAlignDistance(Point3 refPoint, List<Point3> points, AlignType type)
        {
            List<Vector3> vectors = new List<Vector3>();
            Vector3 vector = new Vector3();
            foreach (Point3 p in points)
            {
                if (type == AlignType.Horizontal)
                {
                    vector.X = refPoint.X - p.X;
                    vector.Y = 0;
                    vector.Z = 0;
                }
                else
                {
                    vector.X = 0;
                    vector.Y = refPoint.Y - p.Y;
                    vector.Z = 0;
                }
                vectors.Add(vector);
            }
            return vectors;
        }

        /// <summary>
        /// Pairs entities with vectors by index, so vectors needs at least as many items as
        /// entities, in the same order as the points they were computed from.
        /// </summary>
        public static void DoMove(ArrayList entities, List<Vector3> vectors)
        {
            int count = 0;
            foreach (AEntityNode node in entities)
            {
                ChangeTransform(node, vectors[count++]);
            }
        }
        
        /// <summary>
        /// Copies the selection set in its enumeration order.
        /// </summary>
        public static ArrayList ToArrayList(ISelectionSet selectionSet)
        {
            ArrayList entities = new ArrayList();

            // add selected nodes
            foreach (AEntityNode aln in selectionSet)
            {
                entities.Add(aln);

            }

            return entities;
        }

        public static List<Box3> CalculateBoundingBoxes(ArrayList entities, bool useVisualExtents)
        {
            Box3 entityBox;
            List<Box3> boundingBoxes = new List<Box3>();
            foreach(AEntityNode ae in entities)
            {
                entityBox = GetBoundingBox(ae, useVisualExtents);
                boundingBoxes.Add(entityBox);
            }

            return boundingBoxes;
        }

        /// <summary>
        /// The offset is multiplied by the view scale, matching the division applied to boxes in
        /// GetBoundingBox. Example: vector (6,0,0) with scale 2 shifts the translation by (12,0,0).
        /// Block references are moved through ActualTransform and other nodes through Transform. In
        /// both cases a clone is edited and written back through the setter.
        /// </summary>
        public static void ChangeTransform(AEntityNode entity, Vector3 vector)
        {
            //This is how the RE comparison is done before moving the entities.
            float figureScale = GetFigureScale(entity);
            Matrix3 transform;
            BlockRef bRef = entity as BlockRef;
            if (bRef != null)
            {
                transform = (Matrix3)bRef.ActualTransform.Clone();
            }
            else
            {
                transform = (Matrix3)entity.Transform.Clone();
            }
            transform.Translation = transform.Translation + (vector * figureScale);

            if (bRef != null)
            {
                bRef.SetActualTransform(transform, true); // Move figure
            }
            else
            {
                entity.SetTransform(transform, true);
            }
            // Every moved entity has its clipping cleared.
            entity.IsClipped = false;
            if (entity.RefreshState == RefreshStates.MayNeedNodeState)
            {
                // If we move this node, adjust its refresh state, since it can now be stuck in the 3D view.
                // Only do this if it is necessary, and don't mess with the state if it isn't necessary.
                entity.RefreshState = RefreshStates.FullRefresh;
            }
        }

        /// <summary>
        /// With visual extents, the box is computed in page space from the FigureToPage transform
        /// and the entity's style. Otherwise the geometry box is carried through the node's
        /// transform, or ActualTransform for block references, and then scaled by the inverse view
        /// scale. When the scale is zero, the diagonal of invScale is left as constructed.
        /// </summary>
        public static LANDEFEN.MathLib.Box3 GetBoundingBox(AEntityNode entity, bool useVisualExtents)
        {
            Box3 entityBox;
            if (useVisualExtents)
            {
                Matrix4 toPageTransform = Core.ActiveUIContext.GetViewTransform(entity).FigureToPage;
                entityBox = BoundingBoxCalculator.CalculateBox(entity, entity.Style, toPageTransform);
            }
            else
            {
                Matrix3 invScale = new Matrix3();
                float scale = GetFigureScale(entity);
                if (scale != 0)
                {
                    invScale[0, 0] = 1 / scale;
                    invScale[1, 1] = 1 / scale;
                    invScale[2, 2] = 1 / scale;
                }

                if (entity is BlockRef)
                {
                    entityBox = ((BlockRef)entity).GetBoundingBox() *
                                ((BlockRef)entity).ActualTransform;
                }
                else
                {
                    entityBox = entity.GetBoundingBox() *
                                    entity.Transform;

                }
                entityBox = entityBox * invScale;
            }
            return entityBox;
        }

        //Helper method to get scale based in the transforms.
        private static float GetFigureScale(AEntityNode node)
        {
            // Defaults to 1 when the active context has no view transform for the node, so such
            // entities are neither scaled nor unscaled.
            float pvpScale = 1.0F;
            ViewTransform vt = Core.ActiveUIContext.GetViewTransform(node);
            if (vt != null)
            {
                pvpScale = vt.Scale;
            }
            return pvpScale;
        }

        //Helper method to compare two float values
        public static int Compare(float value1, float value2)
        {
            // Differences within 1e-06 count as equal. Examples: Compare(1.0000005f, 1f) returns
            // 0, Compare(2f, 1f) returns 1, and Compare(1f, 2f) returns -1.
            int retVal = 0;
            float diff = value1 - value2;
            if (Math.Abs(diff) <= 1e-06f)
            {
                retVal = 0;
            }
            else if (diff > 1e-06f)
            {
                retVal = 1;
            }
            else
            {
                retVal = -1;
            }
            return retVal;
        }
    }
    #endregion
}

/*
 * Holds static helpers that property code uses to compare and scale a selection of scene entities.
 * Scaling uses the world bounding box centre of the active selection set as the pivot, maps it
 * into each node's figure space and scales about it. The exception is a lone text entity, which
 * scales about its own justification point. Nodes whose transform changed are collected and
 * notified together on the transform channel at the end, and masks found in the selection set get
 * the same pivoted scale. A transform is applied only if no axis would collapse, and an entity
 * with zero width or height keeps scale 1 on that axis.
 */
using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
    public class EntityTransformHelper
    {
		/// <summary>
        /// check all entity have same figure scale value
        /// </summary>
        /// <param name="nodeList"></param>
        /// <returns></returns>
        public static bool IsAllEntityWithSameFigureScale(List<object> nodeList)
        {
            // A null or empty list counts as all the same and returns true.
            bool isAllSame = true;

            if(nodeList != null && nodeList.Count > 0)
            {
                AEntityNode entity = nodeList[0] as AEntityNode;
                // vt1 stays null when the first item is not an AEntityNode or there is no active
                // UI context; then any later entity that is compared makes the result false.
                ViewTransform vt1 = null;
                if (entity != null && Core.ActiveUIContext != null)
                    vt1 = Core.ActiveUIContext.GetViewTransform( entity );
                isAllSame = true;
                for(int i=1; i < nodeList.Count; i++)
                {
                    AEntityNode node2 = nodeList[i] as AEntityNode;
                    // Items that are not entity nodes are skipped rather than compared, and with
                    // no active UI context every item is skipped, so the result stays true.
                    if (node2 != null && Core.ActiveUIContext != null)
                    {
                        ViewTransform vt2 = Core.ActiveUIContext.GetViewTransform( node2 );
                        if (vt1 == null || vt2 == null || vt1.Scale != vt2.Scale)
                        {
                            isAllSame = false;
                            break;
                        }
                    }
                }
            }
            return isAllSame;
        }

        /// <summary>
        /// find all figures in selection set
        /// </summary>
        /// <param name="nodeList"></param>
        /// <returns></returns>
        public static List<Figure> GetFiguresFromSelectionSet(List<object> nodeList)
        {
            // Null input or an empty list gives null; otherwise a list, possibly empty, in which
            // each figure appears once even when several entities sit in it.
            List<Figure> allFigureList = null;

            if(nodeList != null && nodeList.Count > 0)
            {
                allFigureList = new List<Figure>();

                for (int i = 0; i < nodeList.Count; i++)
                {
                    AEntityNode node = nodeList[i] as AEntityNode;
                    if(node != null)
                    {
                        Figure figure = Document.FindFigure(node);
                        if(figure != null && ! allFigureList.Contains(figure))
                        {
                            allFigureList.Add(figure);
                        }
                    }
                }
            }
            return allFigureList;
        }

        /// <summary>
        /// return the view transform object of this entity node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static ViewTransform GetViewTransform(AEntityNode node)
        {
            // Unlike the checks above, this dereferences Core.ActiveUIContext directly.
            return Core.ActiveUIContext.GetViewTransform(node);
        }

        /// <summary>
        /// scale entity with a vector factor
        /// </summary>
        /// <param name="scale"></param>
        /// <param name="nodeList"></param>
        public static void ScaleSelectionSet(Vector3 scale, List<object> nodeList)
        {
            // The pivot comes from the active UI context's selection set, not from nodeList, so
            // both should describe the same selection.
            Box3 bb = Core.ActiveUIContext.SelectionSet.GetWorldBoundingBox(null);
            Point3 bbCenter = bb.Center;
            Point3 figureCenter;
            List<AEntityNode> changedNodeList = new List<AEntityNode>();
            // The foreach cast means any item in nodeList that is not an AEntityNode throws
            // InvalidCastException.
            foreach (AEntityNode node in nodeList)
            {
                Vector3 scale2 = AdjustEntityScaleValue(node, scale);
                
                // Text is scaled about its justification point only when it is the sole item; text
                // in a larger selection takes the pivot path below.
                if (node is TextEntity && nodeList.Count == 1)
                {
                    DoScaleTextEntity(node, scale2);
                    changedNodeList.Add(node);
                }
                else
                {
                    // Notification stays suspended while each transform changes and is resumed in
                    // the finally block even if the change throws; the batched notify at the end
                    // reports the changes.
                    ADependencyNode.SuspendNotification();
                    try
                    {
                        Matrix3 m = (Matrix3)node.Transform.Clone();
                        figureCenter = bbCenter*Core.ActiveUIContext.GetViewTransform(node).FigureToPage.Inverse();
                        // Move the pivot to the origin, scale, then move back. Example: pivot
                        // x=10, a point at x=12, scale 2: 12-10=2, 2*2=4, 4+10=14, so the pivot
                        // itself stays at x=10.
                        m.Translation -= figureCenter.AsVector3;
                        m.PostScale(scale2);
                        m.Translation += figureCenter.AsVector3;
                        if (HasNoCollapsedAxis(m))
                        {
                            node.ChangeTransform(m, true);
                            // The refresh state is raised only from NotRefreshed, so a node
                            // already marked with a stronger state keeps it.
                            if (node.RefreshState == RefreshStates.NotRefreshed)
                                node.RefreshState = RefreshStates.DescendantChanged;
                            changedNodeList.Add(node);
                        }
                    }
                    finally
                    {
                        ADependencyNode.ResumeNotification();
                    }
                }
            }

            //for mask
            IList<MaskAndFigure> maskList = FindMaskUsage.FindMasks(Core.ActiveUIContext.SelectionSet);
            // Masks are visited from last to first.
            for (int i = maskList.Count; --i >= 0; )
            {
                MaskAndFigure maskFigure = maskList[i];
                figureCenter = bbCenter*maskFigure.mFigure.ViewTransform.FigureToPage.Inverse();
                Matrix3 maskM = new Matrix3();
                maskM.Translation -= figureCenter.AsVector3;
                // Masks take the requested scale as given; the per-entity zero-size adjustment
                // applies only to nodes.
                maskM.PostScale(scale);
                maskM.Translation += figureCenter.AsVector3;
                // The pivoted scale is composed after the mask's existing local-to-world
                // transform.
                maskFigure.mSimple.LocalToWorldTransform = maskFigure.mSimple.LocalToWorldTransform * maskM;
            }

            //Notify change
            if (changedNodeList.Count > 0)
                AEntityNode.NotifyByArray<AEntityNode>(
                    changedNodeList,
                    -2147483647,
                    new ChannelIDCollection(AppearanceChannelIDs.Transform),
                    null);
        }

        /// <summary>
        /// Scale with a vector3 scale
        /// </summary>
        /// <param name="node"></param>
        /// <param name="scale"></param>
        private static bool DoScaleTextEntity(AEntityNode node, Vector3 scale)
        {
            bool changed = false;
            TextEntity entity = node as TextEntity;
            // A non-text node or text being edited is left unchanged and false is returned.
            if (entity != null && ! entity.Editing)
            {
                Matrix3 tm = (Matrix3)entity.Transform.Clone();
                // The justification point is read before scaling and set again afterwards, so the
                // text stays anchored where it was.
                Point3 p = entity.GetJustificationPoint();
                tm.PostScale(scale);
                if (HasNoCollapsedAxis(tm))
                {
                    entity.ChangeTransform(tm, true);
                    entity.SetJustificationPoint(p);
                    if (entity.RefreshState == RefreshStates.NotRefreshed)
                        entity.RefreshState = RefreshStates.DescendantChanged;
                    changed = true;
                }
            }
            return changed;
        }

        // True when every row and every column of the linear part has an entry that is not
        // about zero, so no axis is collapsed whatever the rotation.
        private static bool HasNoCollapsedAxis(Matrix3 m)
        {
            for (int i = 0; i < 3; i++)
            {
                bool rowSet = false, colSet = false;
                for (int j = 0; j < 3; j++)
                {
                    // Example: scaling an identity matrix by (0,1,1) zeroes row 0 and column 0, so
                    // the result is false and the transform is not applied.
                    rowSet |= Math.Abs(m[i, j]) > 0.00000000001;
                    colSet |= Math.Abs(m[j, i]) > 0.00000000001;
                }
                if (!rowSet || !colSet)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// modify scale for entity
        /// </summary>
        /// <param name="node"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        private static Vector3 AdjustEntityScaleValue(AEntityNode node, Vector3 scale)
        {
            Box3 entityBox = node.GetBoundingBox();
            float entityWidth = (float)entityBox.Width.X;
            float entityHeight = (float)entityBox.Width.Y;
            // A flat extent would be scaled to nothing, so that axis keeps 1. Example: a
            // horizontal line of height 0 with scale (2,3,1) gets (2,1,1). Z is never adjusted.
            if (Math.Abs(entityWidth) < 0.000001)
                scale.X = 1f;
            if (Math.Abs(entityHeight) < 0.000001)
                scale.Y = 1f;

            return scale;
        }
    }
}

/*
 * Finds the simple view masks used by the selected figures and selected nodes, and gives each
 * figure its own copy of a shared mask. FindMasks tallies, for each simple mask, the uses found in
 * the selection and compares the tally with an expected count built from reference counts. Only
 * masks whose tally matches are returned, one MaskAndFigure per figure, grouped by mask with the
 * largest use count first. Within a group, the first figure keeps the original mask and every
 * later figure gets a clone. MapMask then rewrites each affected figure's and node's mask,
 * rebuilding nested masks from the mapped simple masks.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// One result entry: a simple mask, a figure using it, and how many uses from that figure were
    /// tallied.
    /// </summary>
    public class MaskAndFigure
    {
        public CoreApi.SceneGraph.ISimpleViewMask mSimple;
        public CoreApi.SceneGraph.Figure  mFigure;
        public int mCount;

        public MaskAndFigure( CoreApi.SceneGraph.ISimpleViewMask simple, CoreApi.SceneGraph.Figure figure, int count)
        {
            mSimple = simple;
            mFigure = figure;
            mCount = count;
        }

        /// <summary>
        /// Replaces mSimple with a new clone of the current mask; the entry's figure and count stay
        /// the same.
        /// </summary>
        public void CloneMask()
        {
            mSimple = (CoreApi.SceneGraph.ISimpleViewMask)mSimple.MakeNewMask( CoreApi.SceneGraph.MakeNewMaskFlags.MakeNewCloneType, null);
        }
    }

    public class FindMaskUsage
    {
        private CoreApi.ISelectionSet mSel;
        private IList<CoreApi.SceneGraph.Figure> mFigures;

        public static List<MaskAndFigure> FindMasks( CoreApi.ISelectionSet sel)
        {
            return new  FindMaskUsage( sel).FindMasks();
        }

        /// <summary>
        /// Holds every mask met during the scan. Simple masks map to their usage tally. Nested
        /// masks map to null, which only marks them as already visited, and they are skipped when
        /// the result is built.
        /// </summary>
        private Dictionary<CoreApi.SceneGraph.IViewMask, SimpleMaskUsage> mMaskSelected = new  Dictionary<CoreApi.SceneGraph.IViewMask, SimpleMaskUsage>();

        private FindMaskUsage( CoreApi.ISelectionSet sel)
        {
            mSel = sel;
            mFigures = CoreApi.SceneGraph.Figure.FindFigures( sel);
        }

        /// <summary>
        /// Records one use of a simple mask by a figure; masks owned by a block reference are
        /// skipped and never cloned. The first use of a mask sets its expected use count, later
        /// uses add to the per-figure tally and their extra references to the expected count.
        /// </summary>
        private void AddSimpleMask( CoreApi.SceneGraph.ISimpleViewMask simple, CoreApi.SceneGraph.Figure figure, int used)
        {
            if ( !simple.BlockReferenceOwnsMask )
            {
                SimpleMaskUsage simpleusage;
                if ( !mMaskSelected.TryGetValue( simple, out simpleusage))
                {
                    mMaskSelected.Add( simple, new  SimpleMaskUsage( simple, figure, used));
                }
                else
                {
                    int  count;
                    if ( !simpleusage.mFigures.TryGetValue( figure, out count))
                    {
                        count = 0;
                    }

                    // Example: a mask with RefCount 2 is seen from figure A and then from figure
                    // B. The first call sets mUsed to 2 and A to 1, and this call adds B with 1,
                    // so the tally of 2 matches.
                    count = count + 1;
                    simpleusage.mFigures[figure] = count;
                    simpleusage.mUsed += used;
                }
            }
        }

        private void AddMasks( CoreApi.SceneGraph.IViewMask mask, CoreApi.SceneGraph.Figure figure)
        {            
            if ( mask == null)
                return;

            CoreApi.SceneGraph.ISimpleViewMask simple = mask as CoreApi.SceneGraph.ISimpleViewMask;
            if ( simple != null)
            {
                AddSimpleMask( simple, figure, 0);
            }
            else
            {
                // A nested mask referenced N times adds N-1 expected uses to each of its simple
                // masks, but only on its first visit. For example, with RefCount 3 and a member
                // whose own RefCount is 1, the expected count is 3, and three selected figures
                // sharing the nested mask produce a tally of 3.
                int extraUses = mMaskSelected.ContainsKey(mask) ? 0 : mask.RefCount - 1;
                mMaskSelected[mask] = null;
                int count = mask.MaskList.Count;
                while ( --count >= 0)
                {
                    simple = mask.MaskList[count];
                    AddSimpleMask( simple, figure, extraUses);
                }
            }
        }


        /// <summary>
        /// Returns the replacement for a figure's or node's mask. A simple mask is looked up
        /// directly. A nested mask is rebuilt once from its mapped members and cached in maskMap.
        /// Every member of that nested mask must already have an entry in maskMap, or the indexer
        /// throws.
        /// </summary>
        private static CoreApi.SceneGraph.IViewMask MapMask( CoreApi.SceneGraph.IViewMask nodeMask, Dictionary<CoreApi.SceneGraph.IViewMask, CoreApi.SceneGraph.IViewMask> maskMap)
        {
            if ( nodeMask == null)
                return null;

            CoreApi.SceneGraph.IViewMask mask;
            if ( !maskMap.TryGetValue( nodeMask, out mask))
            {
                CoreApi.SceneGraph.ISimpleViewMask[] maskArray = new CoreApi.SceneGraph.ISimpleViewMask[nodeMask.MaskList.Count];
                int count = maskArray.Length;
                while ( --count >= 0)
                {
                    maskArray[count]= (CoreApi.SceneGraph.ISimpleViewMask)maskMap[nodeMask.MaskList[count]];
                }
                mask = nodeMask.Manager.MakeNestedMask( maskArray);
                maskMap.Add( nodeMask, mask);
            }

            return mask;
        }

        private List<MaskAndFigure> FindMasks()
        {
            // The figures' own masks are scanned first, then the masks on selected nodes,
            // attributed to each node's figure.
            foreach ( var figure in mFigures)
            {
                AddMasks( figure.ViewMask, figure);
            }

            int selcount = mSel.Count;
            while ( --selcount >= 0)
            {
                CoreApi.SceneGraph.AEntityNode node = mSel[selcount];
                CoreApi.SceneGraph.Figure figure = CoreApi.SceneGraph.Document.FindFigure( node);
                if ( figure != null)
                {
                    AddMasks( node.ViewMask, figure);
                }
            }

            // Break mask table into single mask. Each mask is used by one figure.
            List<MaskAndFigure> outputarray = new List<MaskAndFigure>();
            {
                var comparer = new CompareMaskCount();

                foreach ( var pair in mMaskSelected)
                {
                    // Null values are nested masks and produce no entries.
                    if ( pair.Value != null)
                    {
                        int counter = 0;
                        foreach ( var fpair in pair.Value.mFigures)
                        {
                            counter += fpair.Value;
                        }

                        // A mask whose tally differs from its expected count is left out of the
                        // result.
                        if ( pair.Value.mUsed == counter)
                        {
                            int insert = outputarray.Count;
                            foreach ( var fpair in pair.Value.mFigures)
                            {
                                outputarray.Add( new MaskAndFigure( (CoreApi.SceneGraph.ISimpleViewMask)pair.Key, fpair.Key, fpair.Value));
                            }
                            // Only this mask's group is sorted, by descending count, so the figure
                            // with the most uses comes first and keeps the original mask.
                            outputarray.Sort( insert, outputarray.Count - insert, comparer);
                        }
                    }
                }

                if ( outputarray.Count == 0)
                {
                    return outputarray;
                }

                // Should the mask be cloned?
                Dictionary<CoreApi.SceneGraph.Figure, Dictionary<CoreApi.SceneGraph.IViewMask, CoreApi.SceneGraph.IViewMask >> figureMaskConvert = new Dictionary<CoreApi.SceneGraph.Figure, Dictionary<CoreApi.SceneGraph.IViewMask, CoreApi.SceneGraph.IViewMask>>();
                {
                    bool cloned = false;
                    CoreApi.SceneGraph.ISimpleViewMask prevMask = null;
                    foreach ( MaskAndFigure item in outputarray)
                    {
                        // Should the simple mask be cloned?
                        if ( item.mSimple != prevMask)
                        {
                            prevMask = item.mSimple;
                        }
                        else
                        {
                            item.CloneMask();
                            cloned = true;
                        }

                        Dictionary<CoreApi.SceneGraph.IViewMask, CoreApi.SceneGraph.IViewMask> simpleMap;
                        if ( !figureMaskConvert.TryGetValue( item.mFigure, out simpleMap))
                        {
                            simpleMap = new Dictionary<CoreApi.SceneGraph.IViewMask,CoreApi.SceneGraph.IViewMask>( 1);
                            figureMaskConvert.Add( item.mFigure, simpleMap);
                        }

                        // The key is always the original mask, so MapMask can find it on the
                        // figure's or node's current mask.
                        simpleMap.Add( prevMask, item.mSimple);
                    }

                    // When nothing was cloned, every figure keeps its masks and no remapping is
                    // needed.
                    if ( !cloned)
                        return outputarray;

                    // Update all figures
                    foreach ( var figure in mFigures)
                    {
                        Dictionary<CoreApi.SceneGraph.IViewMask,CoreApi.SceneGraph.IViewMask> maskMap;
                        if ( figureMaskConvert.TryGetValue( figure, out maskMap))
                        {
                            figure.ViewMask = MapMask( figure.ViewMask, maskMap);
                        }
                    }

                    // Update all selections with masks
                    selcount = mSel.Count;
                    while ( --selcount >= 0)
                    {
                        CoreApi.SceneGraph.AEntityNode node = mSel[selcount];
                        CoreApi.SceneGraph.Figure figure = CoreApi.SceneGraph.Document.FindFigure( node);
                        Dictionary<CoreApi.SceneGraph.IViewMask,CoreApi.SceneGraph.IViewMask> nodeMaskMap;
                        if ( figure != null && figureMaskConvert.TryGetValue( figure, out nodeMaskMap))
                        {
                            node.ViewMask = MapMask( node.ViewMask, nodeMaskMap);
                        }
                    }
                }

            }

            return outputarray;
        }

        class SimpleMaskUsage
        {
            public int mUsed;
            public Dictionary<CoreApi.SceneGraph.Figure, int> mFigures = new Dictionary<CoreApi.SceneGraph.Figure,int>( 1);

            public SimpleMaskUsage( CoreApi.SceneGraph.ISimpleViewMask mask, CoreApi.SceneGraph.Figure figure, int used)
            {
                // The expected count starts at the mask's own reference count plus any extra uses
                // passed in from a nested parent on its first visit.
                mUsed = mask.RefCount + used;
                mFigures.Add( figure, 1);
            }
        }

        class CompareMaskCount : IComparer<MaskAndFigure>
        {
            public int Compare(MaskAndFigure x, MaskAndFigure y)
            {
                // Negative when x has more uses, so larger counts sort first; for example, counts
                // 3 and 1 give -2.
                return y.mCount - x.mCount;
            }
        }
    }
}

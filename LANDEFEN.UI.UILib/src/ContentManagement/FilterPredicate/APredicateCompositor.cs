using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;
using System.Diagnostics.CodeAnalysis;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
    /// <summary>
    /// Abstract class for compositing more than one <code>APredicate</code> into a single
    /// one.
    /// </summary>
    public abstract class APredicateCompositor : AFilterPredicate
    {
        /// <summary>
        /// Kept in the given order; And and Or evaluate in this order, and Not uses only the first
        /// item.
        /// </summary>
        List<AFilterPredicate> mPredicatesList;

        /// <summary>
        /// Constructs a new APredicateCompositor.
        /// </summary>
        protected APredicateCompositor()
        {
            mPredicatesList = new List<AFilterPredicate>();
        }

        /// <summary>
        /// Constructs a new APredicateCompositor that composites predicates
        /// into the list given.
        /// </summary>
        /// <param name="predicates">The list of <code>APredicate</code>s to composite.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="ThrowHelper")]
        protected APredicateCompositor(IEnumerable<AFilterPredicate> predicates)
        {
            // The sequence is enumerated twice, once to check for nulls and once to copy, so it
            // must give the same items both times.
            ThrowHelper.CheckArgumentNull(predicates, "predicates");
            foreach (AFilterPredicate pred in predicates)
            {
                ThrowHelper.CheckArgumentNull(pred, "predicates");
            }

            mPredicatesList = new List<AFilterPredicate>(predicates);
        }

        /// <summary>
        /// Gets the predicates composited by this compositor.
        /// </summary>
        protected IEnumerable<AFilterPredicate> Predicates
        {
            get
            {
                return mPredicatesList;
            }
        }

        /// <summary>
        /// Determines if this APredicateCompositor is equals to the other APredicateCompositor.
        /// They must be composed of equal lists of APredicates and be of the exact
        /// #same# class type (Or != And)
        /// </summary>
        /// <param name="other">The other APredicateCompositor.</param>
        /// <returns><code>True</code> if the APredicateCompositors are the same, <code>false</code> if not.</returns>
        public override bool Equals(AFilterPredicate other)
        {
            if (other == null)
                return false;

            if (object.ReferenceEquals(this, other))
                return true;

            // Exact type match, so an And never equals an Or with the same children.
            if (this.GetType() != other.GetType())
                return false;

            APredicateCompositor lOtherPredicate = other as APredicateCompositor;

            if (lOtherPredicate == null)
                return false;

            if (mPredicatesList == lOtherPredicate.mPredicatesList)
                return true;

            if (mPredicatesList == null)
                return false;

            // Order-insensitive comparison: And(a, b) equals And(b, a).
            return SetEquals(mPredicatesList, lOtherPredicate.mPredicatesList);
        }

        /// <summary>
        /// Inherited from AFilterPredicate.
        /// </summary>
        /// <param name="info"></param>
        protected override void LoadFilterPredicate(IOProvider info)
        {
            base.LoadFilterPredicate(info);

            mPredicatesList = new List<AFilterPredicate>();

            // Reads keys "0" to Count-1, matching SaveObjectData below.
            int Count = info.GetInt32("Count");

            for (int i = 0; i < Count; i++)
            {
                mPredicatesList.Add((AFilterPredicate)info.GetObject(i.ToString(), typeof(AFilterPredicate)));
            }
        }

        /// <summary>
        /// Inherited from AFilterPredicate.
        /// </summary>
        /// <param name="info"></param>
        protected override void SaveFilterPredicate(IOProvider info)
        {
            base.SaveFilterPredicate(info);

            info.AddInt32("Count", mPredicatesList.Count);

            for (int i = 0; i < mPredicatesList.Count; i++)
            {
                info.AddObject(i.ToString(), mPredicatesList[i]);
            }

        }

        /// <summary>
        /// True when every item of each list equals some item of the other. Each item of otherList
        /// removes all equal items from the copy, so counts are ignored: [a, a] against [a] gives
        /// true.
        /// </summary>
        bool SetEquals(List<AFilterPredicate> thisList, List<AFilterPredicate> otherList)
        {
            if (otherList == null)
                return false;

            List<AFilterPredicate> list = new List<AFilterPredicate>(thisList);

            for(int i = otherList.Count - 1; i >= 0 ; i--)
            {
                int ic = list.Count;

                for(int n = list.Count - 1; n >= 0 ; n--)
                {
                    if( list[n].Equals(otherList[i]) )
                    {
                        list.RemoveAt(n);
                    }
                }

                // An item of otherList that matches nothing in thisList makes the lists differ.
                if( ic == list.Count && !thisList.Exists(delegate(AFilterPredicate p) { return p.Equals(otherList[i]); }) )
                {
                    return false;
                }
            }

            return list.Count == 0;
        }
    }
}

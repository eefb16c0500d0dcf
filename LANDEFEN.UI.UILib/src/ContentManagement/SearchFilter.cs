/*
 * Supplies the shared base of the search filters: an optional inner predicate that decides
 * membership, a flag for filters not meant to be persisted, equality that also compares the inner
 * predicate, and saving and loading of the name and predicate through IOProvider. Derived filters
 * such as the block and style filters call IncludeObject, which reaches IncludeObjectCore here.
 */
using System;
using LANDEFEN.UI.UILib.ContentManagement.FilterPredicate;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ContentManagement
{ 
    /// <summary>
    /// Base type for all search filter.
    /// </summary>
    public abstract class SearchFilter : AFilterPredicate
    {
        private bool mTemporaryFilter;
        private AFilterPredicate mFilterExpr;

        /// <summary>
        /// An empty name is passed on. The Name getter falls back to the type name only when the
        /// stored name is null, so these filters report an empty name until one is set.
        /// </summary>
        protected SearchFilter() : this(null, string.Empty) { }

        protected SearchFilter(AFilterPredicate filterExpr) : this(filterExpr, string.Empty) { }

        protected SearchFilter(AFilterPredicate filterExpr, string name) : base(name)
        {
            mFilterExpr = filterExpr;            
        }

        /// <summary>
        /// Indicates whether this filter is a tempoary filter not persited in the file.
        /// </summary>
        public bool TemporaryFilter
        {
            get { return mTemporaryFilter; }
            set { mTemporaryFilter = value; }
        }

        /// <summary>
        /// Gets or sets the filter expression.
        /// </summary>
        public AFilterPredicate FilterExpression
        {
            get { return mFilterExpr;}
            set { mFilterExpr = value; }
        }

        public override bool Equals(AFilterPredicate other)
        {
            if (!base.Equals(other))
                return false;

            SearchFilter searchFilter = other as SearchFilter;
            if (searchFilter == null)
                return false;
            
            // Two null expressions are equal by reference; otherwise the comparison is handed to
            // this filter's own expression. Name and TemporaryFilter are not compared here.
            if (object.ReferenceEquals(mFilterExpr, searchFilter.mFilterExpr))
                return true;
            else if (mFilterExpr != null && mFilterExpr.Equals(searchFilter.mFilterExpr))
                return true;

            return false;
        }        

        protected override bool IncludeObjectCore(object data)
        {
            // With no expression, every object is included.
            if (mFilterExpr == null)
                return true;

            return mFilterExpr.IncludeObject(data);
        }

        protected override void LoadFilterPredicate(LANDEFEN.Kernel.V12Interfaces.IOProvider info)
        {
            base.LoadFilterPredicate(info);
            this.Name = info.GetString("Name");
            // The keys match those written by SaveFilterPredicate; neither method reads or writes
            // TemporaryFilter.
            this.mFilterExpr = (AFilterPredicate)info.GetObject("Expr", typeof(AFilterPredicate));
        }

        protected override void SaveFilterPredicate(LANDEFEN.Kernel.V12Interfaces.IOProvider info)
        {
            base.SaveFilterPredicate(info);
            info.AddString("Name", this.Name);
            info.AddObject("Expr", mFilterExpr);
        }
    }
}

using System;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
    /// <summary>
    /// An AFilterPredicate object defines to predicate that based on object properties or object's
    /// relationship with other objects.
    /// </summary>
    public abstract class AFilterPredicate : IEquatable<AFilterPredicate>, IOSupport
    {
        private string mName;

        protected AFilterPredicate()
        { }

        protected AFilterPredicate(string name) : this()
        {
            mName = name;
        }

        /// <summary>
        /// Gets the name of the filter, filter name is used by UI to show custom filters and
        /// persistent it.
        /// It's an error to have two filters with the same name, it will overwrite the filter in file
        /// after it is saved.
        /// </summary>
        public virtual string Name
        {
            get
            {
                // The fallback applies only to null. An empty name stays empty, while null becomes
                // the concrete type name and is cached on first read.
                if (mName == null)
                {
                    mName = this.GetType().Name;
                }
                return mName;
            }
            set
            {
                mName = value;
            }
        }

        /// <summary>
        /// Determines whether the specified data is included in this filter.
        /// </summary>
        public bool IncludeObject(object data)
        {
            // Null is rejected here, so IncludeObjectCore implementations may assume a non-null
            // argument.
            ThrowHelper.CheckArgumentNull(data, "data");
            
            return IncludeObjectCore(data);
        }

        protected abstract bool IncludeObjectCore(object data);

        protected virtual void LoadFilterPredicate(IOProvider info) { }

        protected virtual void SaveFilterPredicate(IOProvider info) { }

        /// <summary>
        /// The base rule is that predicates of the same concrete type are equal, and Name is not
        /// compared. Subclasses add their own state on top of this.
        /// </summary>
        public virtual bool Equals(AFilterPredicate other)
        {
            if (other == null)
                return false;

            // default equals is based on type
            if (other.GetType() == this.GetType())
                return true;
            
            return false;
        }

        #region IOSupport Members

        void IOSupport.LoadObjectData(IOProvider info)
        {
            // The explicit interface members forward to protected virtuals, so subclasses control
            // persistence without exposing it publicly.
            LoadFilterPredicate(info);
        }

        void IOSupport.SaveObjectData(IOProvider info)
        {
            SaveFilterPredicate(info);
        }
        #endregion
    }
}

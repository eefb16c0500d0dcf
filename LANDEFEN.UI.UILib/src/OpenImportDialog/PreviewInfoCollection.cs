using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    /// <summary>
    /// Holds a list of <see cref="IPreviewable"/> objects
    ///	<example>
    ///		<code>
    ///			ICollection previewables = m_fileExplorer.GetDrawings();
    ///			foreach (IPreviewable p in previewables)
    ///			    MessageBox.Show(p.Name);
    ///		</code>
    ///	</example>
    /// </summary>
    public class PreviewInfoCollection<T> : List<T>, IComparer<T>
        where T : IPreviewable
    {
        #region Public methods

        /// <summary>
        /// Sorts the elements in the whole <see cref="T:System.Collections.Generic.List`1" />
		/// using the specified <see cref="T:System.Collections.Generic.IComparer`1" />.
        /// </summary>		
		public new void Sort()
		{
			// The collection is its own comparer and orders by Name. This Sort hides
			// List<T>.Sort(), so a call through a List<T> reference uses the default comparer
			// instead. The sort is unstable, so items with equal names may swap.
			base.Sort(this);
		}
        #endregion

        #region Irregular methods

        /// <summary>
        /// Default implementation of <see cref="System.Collections.IComparer" />.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(T x, T y)
        {
            // Culture-sensitive string comparison; x.Name must not be null.
            return x.Name.CompareTo(y.Name);
        }
        #endregion        
    }
}

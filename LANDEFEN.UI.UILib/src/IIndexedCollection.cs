using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Interface for classes that contain collections of elements that can be accessed by their index.
    /// </summary>
    /// <typeparam name="T">The type of the elements in the collection.</typeparam>
    public interface IIndexedCollection<T> : IEnumerable<T>
    {
        /// <summary>
        /// Read-only view with no setter or Add, so callers cannot change the collection through
        /// it.
        /// </summary>
        int Count { get; }

        T this[int i] { get; }
    }

    /// <summary>
    /// Interface for classes that contain collections of elements that can be accessed by their index.
    /// </summary>
    public interface IIndexedCollection : IEnumerable
    {
        /// <summary>
        /// Non-generic form for callers that cannot name the element type; items come back as
        /// object.
        /// </summary>
        int Count { get; }

        object this[int i] { get; }
    }
}

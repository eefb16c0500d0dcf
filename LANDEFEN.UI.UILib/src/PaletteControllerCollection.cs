using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Holds a list of <see cref="PaletteController"/> objects.
    /// </summary>
    class PaletteControllerCollection : IPaletteControllerCollection
    {
        /// <summary>
        /// The list of all <see cref="PaletteController"/> objects
        /// </summary>
        List<PaletteController> mControllers;

        /// <summary>
        /// Initializes the collection class.
        /// </summary>		
        public PaletteControllerCollection()
        {
            mControllers = new List<PaletteController>();
        }

        /// <summary>
        /// The indexer of this collection class.  It only gets the individual member (the style) with the specified index.
        /// </summary>
        /// <param name="i">The index of this collection.</param>
        /// <returns>One <see cref="PaletteController"/> with the specifed index in this collection.</returns>
        public PaletteController this[int i]
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException, for both get and
            // set.
            get
            {
                return mControllers[i];
            }
            set
            {
                mControllers[i] = value;
            }
        }

        /// <summary>
        /// Returns the index of a specified <see cref="PaletteController"/> object
        /// </summary>
        /// <param name="controller"><see cref="PaletteController"/> object to search for.</param>
        /// <returns>One integer that specifies the index of the specified style.</returns>
        public int IndexOf(PaletteController controller)
        {
            // Returns -1 when the controller is not in the collection.
            return mControllers.IndexOf(controller);
        }

        /// <summary>
        /// Gets the number of <see cref="PaletteController"/> objects in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return mControllers.Count;
            }
        }

        /// <summary>
        /// Adds a <see cref="PaletteController"/> object to this collection.
        /// </summary>
        /// <param name="controller"><see cref="PaletteController"/> object that will be added into this collection.</param>
        public void Add(PaletteController controller)
        {
            // Null and duplicate entries are accepted; nothing is checked.
            mControllers.Add(controller);
        }

        /// <summary>
        /// Adds a list of <see cref="PaletteController"/> objects to this collection.
        /// </summary>
        /// <param name="controllers">The list of <see cref="PaletteController"/> objects that are going to be added into this collection.</param>
        public void AddRange(PaletteController[] controllers)
        {
            // Items are appended in array order; a null array throws ArgumentNullException.
            mControllers.AddRange(controllers);
        }

        /// <summary>
        /// Insert the specified <see cref="PaletteController"/> object at the specified index.
        /// </summary>
        /// <param name="index">Index at which the <see cref="PaletteController"/> object will be added.</param>
        /// <param name="controller"><see cref="PaletteController"/> object that will be added into this collection.</param>
        public void Insert(int index, PaletteController controller)
        {
            // index may equal Count, which appends; anything beyond that throws
            // ArgumentOutOfRangeException.
            mControllers.Insert(index, controller);
        }

        /// <summary>
        /// Deletes the specified <see cref="PaletteController"/> object at the specified index.
        /// </summary>
        /// <param name="i">Index at which the <see cref="PaletteController"/> object will be deleted</param>
        public void Delete(int i)
        {
            // Later items shift down by one, so indices held elsewhere become stale.
            mControllers.RemoveAt(i);
        }

        /// <summary>
        /// No sorting mechanism is avaiable.
        /// </summary>
        public void Sort()
        {
        }

        /// <summary>
        /// Clears this collection.
        /// </summary>
        public void Clear()
        {
            mControllers.Clear();
        }
    }
}

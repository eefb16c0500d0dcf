using System;
using LANDEFEN.CoreApi;
using LANDEFEN.GeomTypes;

namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
    /// <summary>
    /// Helper class for the ElementProperty class descriptor
    /// </summary>
    public abstract class APropertyClassDesc : ClassDesc
    {
        /// <summary>
        /// Returns the type of the object that this class instantiates
        /// </summary>
        public abstract Type HandlerFor { get; }

        /// <summary>
        /// Creates an instance of the object of the type that is instantiated by this classdesc
        /// </summary>
        /// <returns>An instance of a concrete objects</returns>
        public abstract AElementProperty CreateProperty();

        /// <summary>
        /// Returns the categorized type for the object that this class instantiates
        /// </summary>
        public override Type CategorizedType
        {
            // Every concrete property descriptor reports the abstract base as its category, so all
            // element properties are grouped under AElementProperty whatever type HandlerFor
            // returns.
            get { return typeof(LANDEFEN.UI.UILib.ElementPropertyManager.AElementProperty); }
        }
    }
}

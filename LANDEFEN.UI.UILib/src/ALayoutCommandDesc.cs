using System;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Desc to add a layout command, both align and distribute are inherited from this class.
    /// </summary>
    public abstract class ALayoutCommandDesc : ActionProviderClassDesc
    {
        /// <summary>
        /// Get the Actual implementated command from this Desc.
        /// </summary>
        /// <returns> Returns command object.</returns>
        public abstract ALayoutCommand GetCommand();

        /// <summary>
        /// Specifies the type of command as category to enable right click on the property list.
        /// </summary>
        public override Type CategorizedType
        {
            get
            {
                // Every layout descriptor reports the shared base command type, so all align and
                // distribute commands fall into one category.
                return typeof(ALayoutCommand);
            }
        }
    }
}

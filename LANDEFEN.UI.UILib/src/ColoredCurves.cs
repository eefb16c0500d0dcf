using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Provides an interface for drawing curves with a pen.
    /// </summary>
    public interface IColoredCurves 
    {
        /// <summary>
        /// GetPen and DisposePen share the index, so a pen fetched for an index is released through
        /// that same index.
        /// </summary>
        Pen GetPen(object obj, int index, TimeValue t);
        bool DisposePen(int index);
    }
    
    public interface ISampledCurves
    {
        int SampleSize(object obj, TimeValue t, IControl2DViewParams viewParams);
    }
    
}

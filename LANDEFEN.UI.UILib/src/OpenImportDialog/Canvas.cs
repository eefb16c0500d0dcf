/*
 * Holds two process-wide static lists, one of CanvasInfo entries and one of integers, shared by
 * every caller.
 */
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    public class Canvas
    {
        // 保存畫版信息
        private static List<CanvasInfo> mCanvasList = new List<CanvasInfo>();

        public static List<CanvasInfo> CanvasList
        {
            get { return Canvas.mCanvasList; }
            set { Canvas.mCanvasList = value; }
        }

        // Record new name count
        private static List<int> mNameCount = new List<int>();

        public static List<int> NameCount
        {
            get { return Canvas.mNameCount; }
            set { Canvas.mNameCount = value; }
        }
    }
}

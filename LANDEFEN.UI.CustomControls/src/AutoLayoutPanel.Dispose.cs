using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls {
    //
    // 获取Panel的Size情况：
    //
    //            ********************
    //            *   VERY Imporant  *
    //            ********************
    // IAutoLayoutControl的ClientRectangle, ClientSize, Size, Width, Height
    // (IScrollControl)ScrollPanel.VisibleRectangle, VisibleSize, VisibleWidth, VisibleHeight
    // 第二种建议不要用，第一种基本等效于引擎部分代码拿ScrollTarget的ClientRectangle设置ScrollPanel.VisibleRectangle。
    // 缺陷：（ScrollPanel的AutoScroll属性是Flase时）Control的CilentSize和Size是不能当Scroll Control的VisibleSize用的；
    //       画画时不用ClientRectangle而是用'0, 0, Width, Height'，因为Clipping已经帮我们做了。
    // AutoLayoutPanel的Location、Width、Height，即ToScreen后的Rect，设置时一般：
    //          width：     panel.Width = tools.Width;
    //          height：    panel.Height = panel.PreferredHeight = panel.CalcAutoLayoutSize().Height; (在CalcScrollTargetSize()之前)
    // 除了特别需求，请不要用PreferredHeight。
    //
    public partial class AutoLayoutPanel : Panel, IAutoLayoutControl, IScrollControl {

        #region Dispose

        /// <summary>
        /// Wrapped containers are skipped here; children are walked from the end so disposing one
        /// does not shift the indices still to visit. The finalizer (disposing false) leaves the
        /// children alone: they are objects of their own and of the UI thread.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing)
            for (int i = Controls.Count - 1; i >= 0; i--) {
                if (!(Controls[i] is AutoLayoutControlContainer)) {
                    Controls[i].Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}

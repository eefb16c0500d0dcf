using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// A UI element bound to a target object. Target, Descriptor and Control are read-only, while
    /// OwningPanel is assigned from outside.
    /// </summary>
    public interface IWidget
    {
        // This is the widget's target. Use to save/restore UI settings for this widget and its target.
        object Target { get; }

        // You may not need this. This is so much easier, since we already have so many factories.
        IWidgetDescriptor Descriptor { get; }

        AutoLayoutPanel OwningPanel { get; set; }

        Control Control { get; }

        // Notification, in case the Widget needs to handle units changed.
        void UnitsChanged();

        // optional, return false if you don't ever change targets.
        event EventHandler TargetChanged;

        // FOR NOW! Until we have recursive layout, pretend everything is one high.
        bool DoubleWidth { get; }
    }
}

/*
 * Lets a custom control export its state as an IOSupport and restore it from one.
 */
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.UILib
{
    public interface ISaveCustomControlState
    {
        IOSupport GetControlState();

        void SetControlState(IOSupport state);
    }
}

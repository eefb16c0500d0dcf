namespace LANDEFEN.UI.CustomControls
{
    /// <summary>Window message numbers used by the controls.</summary>
    internal static class NativeMethods
    {
        public const int kWM_SETFOCUS = 0x0007;
        public const int kWM_KILLFOCUS = 0x0008;
    }
}

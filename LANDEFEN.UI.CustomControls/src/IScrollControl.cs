namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// A control that scrolls its content (see the note in AutoLayoutPanel.Dispose.cs).
    /// </summary>
    public interface IScrollControl
    {
    }
}

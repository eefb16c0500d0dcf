/*
 * Base for browse history entries, each replayed by its own GoBack override.
 */
namespace LANDEFEN.UI.UILib.FileDialog
{
    public abstract class AHistoryEntry
    {
        public abstract void GoBack();
    }
}

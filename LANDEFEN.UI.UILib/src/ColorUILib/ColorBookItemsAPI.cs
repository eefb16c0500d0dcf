/*
 * Interfaces for indexed lists of command items and of predefined and user-defined color book
 * items. The command list only allows appending, while both color book lists also allow insertion
 * and removal by index.
 */
namespace LANDEFEN.UI.UILib.ColorUILib
{
    public interface ICommandItems
    {
        CommandItem this[int index] { get; }

        int Count { get; }

        void Add(CommandItem commandItem);
    }

    public interface IPredefinedColorBookItems
    {
        ColorBookItem this[int index] { get; }

        int Count { get; }

        void Add(ColorBookItem colorBookItem);

        void Insert(int index, ColorBookItem colorBookItem);

        void RemoveAt(int index);
    }

    public interface IUserDefinedColorBookItems
    {
        ColorBookItem this[int index] { get; }

        int Count { get; }

        void Add(ColorBookItem colorBookItem);

        void Insert(int index, ColorBookItem colorBookItem);

        void RemoveAt(int index);
    }
}

/*
 * Read-write indexed list of PaletteController objects, with position lookup, single, bulk and
 * positional insertion, removal by index, in-place sorting and clearing.
 */
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
	public interface IPaletteControllerCollection
	{
		PaletteController this[int i] { get; set; }

		int IndexOf(PaletteController controller);

		int Count { get; }

		void Add(PaletteController controller);

		void AddRange(PaletteController[] controllers);

		void Insert(int index, PaletteController controller);

		void Delete(int i);

		void Sort();

		void Clear();
	}
}

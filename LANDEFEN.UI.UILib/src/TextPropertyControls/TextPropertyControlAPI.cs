/*
 * Shared types for text property controls: delegates for data updates and for text property
 * changes passed by reference, a Command enum of formatting actions, a flag enum of font list
 * kinds, and a combo box indexer over text-and-tag items.
 */
using System;
using System.Collections.Generic;
using LANDEFEN.GeomTypes.Text;
using System.Collections;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
    #region delegates
    public delegate void UpdateDataEventHandler(Object sender, Object data);

    /// <summary>
    /// TextProperties is passed by ref, so a handler can assign a new value that the caller then
    /// sees.
    /// </summary>
    public delegate void TextPropertiesChangedEventHandler(ref TextProperties data);
    #endregion

	#region Command Enum
	public enum Command
	{
		AddUnderline,
		AddItalic,
		AddBold,
		RemoveUnderline,
		RemoveItalic,
		RemoveBold,
		JustifyLeft,
		JustifyRight,
		JustifyCenter,
		RemoveJustification,
		Charmap,
		Outline,
		FontFamily,	// fontname
		FontSize,	// float
		Width,	// float
		Color,	// Color
		Leading, // float
		Tracking, // float
		Stack, // finite
		LineWeight, // finite
		Vertical, // none
		Horizontal, // none
	}
	#endregion

	#region FontListTypes Enum
	[Flags]
	public enum FontListTypes
	{
		None = 0,
		TrueType = 0x1,
		SHX = 0x2,
		/// <summary>
		/// All = 0x1 | 0x2 = 0x3, so it covers both font kinds.
		/// </summary>
		All = TrueType | SHX,
	}
	#endregion

	#region ComboBoxIndexer
	public interface IComboBoxIndexer
	{
		void Add(IComboBoxItem item);

		void AddRange(IComboBoxItem[] items);

		void Clear();

		void Remove(IComboBoxItem item);

		void RemoveAt(int index);

		void Insert(int index, IComboBoxItem item);

		IComboBoxItem this[int index] { get; set; }

		int Count { get; }

		IComboBoxItem SelectedIComboBoxItem { get; set; }

		IEnumerator GetEnumerator();
	}

	public interface IComboBoxItem
	{
		string Text { get; }

		object Tag { get; }
	}
	#endregion
}

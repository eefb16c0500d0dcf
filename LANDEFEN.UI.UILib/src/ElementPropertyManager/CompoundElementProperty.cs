using System.Collections.Generic;

namespace LANDEFEN.UI.UILib.ElementPropertyManager
{

	///--------------------------------------------------------------------------------------------
	/// <summary>
	/// <para>Base class of compound element properties.</para>
	/// </summary>
	///--------------------------------------------------------------------------------------------
	public abstract class CompoundElementProperty : AElementProperty
	{
		//________________________________________________________________________
		/// <summary>
		/// <para>(Read-only) Returns the list of all <see cref="SimpleElementProperty"/>.</para>
		/// </summary>
		public abstract List<SimpleElementProperty> ElementPropertyList
		{ get; }

		//________________________________________________________________________
		/// <summary>
		/// <para>Constructs a new <see cref="CompoundElementProperty"/>.</para>
		/// </summary>
		protected CompoundElementProperty()
		{ }
	}
}

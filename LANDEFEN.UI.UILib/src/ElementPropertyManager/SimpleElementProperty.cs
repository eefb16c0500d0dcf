namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
	using System;
	using LANDEFEN.UI.CustomControls;


	///--------------------------------------------------------------------------------------------
	/// <summary>
	/// <para>Base class of simple element properties.</para>
	/// </summary>
	///--------------------------------------------------------------------------------------------
	public abstract class SimpleElementProperty : AElementProperty, IComparable<SimpleElementProperty>
	{
		/// <summary>
		/// Null when the property is not part of a compound property.
		/// </summary>
		CompoundElementProperty mParentProperty;

		//________________________________________________________________________
		/// <summary>
		/// <para>Gets or sets the parent property.</para>
		/// <para>The parent property will be <c>null</c> if it is a simple
		/// reference property.</para>
		/// </summary>
		public virtual CompoundElementProperty Parent
		{ 
			get { return mParentProperty; }
			set { mParentProperty = value; }
		}

		
		//________________________________________________________________________
		///<summary>
		/// Compares the current instance with another object of the same type and returns a value
		/// indicating whether the current instance precedes, follows, or occurs in the same position 
		/// in the sort order as the other object.
		/// </summary>
		///
		public int CompareTo(SimpleElementProperty other)
		{
			// A null other sorts before this instance, so nulls end up first in an ascending sort.
			if (other != null)
			{
				// Ordering uses only UIPriority; equal priorities compare as 0, so a sort may
				// place them in any relative order.
				if (UIPriority > other.UIPriority)
					return 1;
				if (UIPriority < other.UIPriority)
					return -1;
				return 0;
			}
			return 1;
		}
		
		//________________________________________________________________________
		/// <summary>
		/// <para>Constructs a new <see cref="SimpleElementProperty"/>.</para>
		/// </summary>
		protected SimpleElementProperty()
		{ }
		
		
	}	
	
}

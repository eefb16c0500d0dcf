namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
	using System;

	///------------------------------------------------------------------------------
	/// <summary>
	/// <para>Class to hold a pair of values.</para>
	/// </summary>
	///------------------------------------------------------------------------------
	public class DualValue : ICloneable
	{
		//***********************************************************************
		//
		// Local Members
		//
		//***********************************************************************

		/// <summary>
		/// <para>First value. </para>
		/// <para>Private member</para>
		/// </summary>
		private float mWidth;

		/// <summary>
		/// <para>Second value. </para>
		/// <para>Private member.</para>
		/// </summary>
		private float mHeight;

		/// <summary>
		/// <para>Indicates whether First value varies.</para>
		/// <para>Private member.</para>
		/// </summary>
		private bool mWidthVaries;

		/// <summary>
		/// <para>Indicates whether Second value varies.</para>
		/// <para>Private member.</para>
		/// </summary>
		private bool mHeightVaries;

		/// <summary>
		/// <para>Indicates whether values are locked.</para>
		/// <para>Private member.</para>
		/// </summary>
		private bool mLockRatio;

		/// <summary>
		/// <para>Indicates whether First value has been changed since construction</para>
		/// <para>Private member.</para>
		/// </summary>
		private bool mWidthChanged;

		/// <summary>
		/// <para>Indicates whether Second value has been changed since construction</para>
		/// <para>Private member.</para>
		/// </summary>
		private bool mHeightChanged;

		//***********************************************************************
		//
		// Public Members
		//
		//***********************************************************************

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets Boolean value indicating whether First value 
		/// has been changed since construction.</para>.
		/// </summary>
		public bool WidthChanged
		{
			get 
			{ 
				return( mWidthChanged ); 
			}
			set 
			{ 
				mWidthChanged = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets Boolean value indicating whether Second value 
		/// has been changed since construction.</para>.
		/// </summary>
		public bool HeightChanged
		{
			get 
			{ 
				return( mHeightChanged ); 
			}
			set 
			{ 
				mHeightChanged = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets Boolean value indicating whether values are locked. If values are 
		/// locked a change to 1 value will change the other value at the same time.</para>
		/// </summary>
		public bool LockRatio
		{
			get 
			{ 
				return( mLockRatio ); 
			}
			// This class only stores the flag; keeping the other value in proportion is left to
			// whoever edits Width or Height.
			set 
			{ 
				mLockRatio = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets Boolean value indicating whether First value varies, for example 
		/// across a selection set.</para>
		/// </summary>
		public bool WidthVaries
		{
			get 
			{ 
				return( mWidthVaries ); 
			}
			set 
			{ 
				mWidthVaries = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets Boolean value indicating whether Second value varies, for example 
		/// across a selection set.</para>
		/// </summary>
		public bool HeightVaries
		{
			get 
			{ 
				return( mHeightVaries ); 
			}
			set 
			{ 
				mHeightVaries = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets First Value.</para>
		/// </summary>
		public float Width
		{
			get 
			{ 
				return( mWidth ); 
			}
			set 
			{ 
				// Setting Width does not set WidthChanged or touch Height; callers must update
				// those themselves.
				mWidth = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Gets or Sets Second Value.</para>
		/// </summary>
		public float Height
		{
			get 
			{ 
				return( mHeight ); 
			}
			set 
			{ 
				mHeight = value; 
			}
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Constructor.</para>
		/// </summary>
		/// <param name="width">First value.</param>
		/// <param name="height">Second value.</param>
		/// <param name="widthVaries">Boolean value indicating whether First value varies across the selection set.</param>		
		/// <param name="heightVaries">Boolean value indicating whether Second value varies across the selection set.</param>
		public DualValue( float width, 
						  float height,
						  bool widthVaries, 
						  bool heightVaries )
		{
			// Both Changed flags start false so that only later edits through the setters mark a
			// value as changed.
			mWidthChanged = false;
			mHeightChanged = false;
			// Ratio locking is on by default for values built with this constructor; the default
			// constructor leaves it false, as it does both Changed flags.
			mLockRatio = true;
			mWidth = width;
			mHeight = height;
			mWidthVaries = widthVaries;
			mHeightVaries = heightVaries;
		}

		//_______________________________________________________________________________________
		/// <summary>
		/// <para>Default Constructor.</para>
		/// </summary>
		public DualValue()
		{
		}

		//_______________________________________________________________________________________
		///<summary>
		/// Clone object
		///</summary>
		public object Clone( )
		{
			// All fields are value types, so a memberwise copy is fully independent of the source.
			return  MemberwiseClone( );
		}
	}
}

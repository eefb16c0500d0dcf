/*
 * Binds Windows Forms controls to pipeline input sockets, so that each control shows the socket's
 * value at the current time and writes user edits back inside undo steps. Each public static Bind
 * method builds a private descriptor object for one control type. The descriptor is kept reachable
 * only through the delegates it subscribes on the control and through its dependency notifier. The
 * shared base marks the value dirty when the notifier reports a change, then refreshes the control
 * after notification or on the next Paint; each subclass's UpdateValue writes the control while
 * mIgnoreValueChanged mutes its own edit handler. Disposing the control disposes the notifier and
 * detaches the handlers.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.BitmapApi;
using LANDEFEN.Display;
using LANDEFEN.AppApi;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace LANDEFEN.UI.UILib
{	
	/// <summary>
	/// Only a container for the private descriptor classes and the static binding methods;
	/// instances carry no state.
	/// </summary>
	public class PipelineUIHelpers 
	{
		/// <summary>
		/// Common base for one control bound to one socket: it holds the socket, its widget
		/// descriptor and the control, and owns the refresh logic that calls the subclass's
		/// UpdateValue.
		/// </summary>
		private abstract class ParameterDesc
		{
			/// <summary>
			/// Subclass constructors run after this body, so by the time they call UpdateValue the
			/// notifier and the Paint and Disposed hooks are already in place.
			/// </summary>
			public ParameterDesc( InSocket target, Control control ) 
			{		
				mTarget = target;	

				// Reads the descriptor through the socket, so target must be non-null when this
				// constructor runs.
				mWidgetDesc = mTarget.InSocketDesc;

				// The notifier holds NotifyProc as its callback until Disposed disposes it.
				mDependencyNotifier = DependencyNotifier.MakeNotifier( mTarget, new DependencyCallback(NotifyProc) );

				mControl = control;
							
				// The field initializer sets this flag to true, but the constructor clears it
				// before any subclass code runs. Subclass edit handlers are therefore live as soon
				// as they are subscribed.
				mIgnoreValueChanged = false;

				// Disposing the control is the only teardown path, because no caller keeps a
				// reference to the descriptor.
				mControl.Disposed += new EventHandler(Disposed); 
				// Paint gives a second chance to apply a dirty value, for example the initial true
				// of mValueDirty, before the control is drawn.
				mControl.Paint += new PaintEventHandler(PaintHandler);
			}		
			
			/// <summary>
			/// When only the two-argument constructor runs, mScale and mTranslation stay 0f. Only
			/// FloatParameterDesc reads them, and it always comes through the four-argument form.
			/// </summary>
			public ParameterDesc( InSocket target, Control control, float scale ) : this(target, control) 
			{	
				mScale = scale;
			}

			public ParameterDesc( InSocket target, Control control, float scale, float translation ) : this(target, control, scale) 
			{	
				mTranslation = translation;
			}

			/// <summary>
			/// Overrides call this to dispose the notifier and then detach their own control
			/// events; LockPanelParameterDesc detaches first and calls this last.
			/// </summary>
			protected virtual void Disposed(object sender, EventArgs e)
			{
				mDependencyNotifier.Dispose(); 
			}
			
			/// <summary>
			/// Only the single message code tested here has any effect; every other notification is
			/// ignored. The result is 0 in every case.
			/// </summary>
			private NotificationResult NotifyProc( ref NotificationPackage np )
			{
				if ( np.Message == -2147483647 )
				{
					mValueDirty = true;
					
					// Defers the refresh until notification has finished. Each matching message
					// registers another callback, but the first one to run clears mValueDirty, so
					// the later ones do nothing.
					ADependencyNode.RegisterPostNotifyCallback( new EventHandler( SocketValueChangedHandler ) );
				}

				return 0;
			}

			/// <summary>
			/// Runs after notification and applies the pending value once, as long as a Paint has
			/// not already done so.
			/// </summary>
			private void SocketValueChangedHandler(object sender, EventArgs e)
			{
				if ( mValueDirty )
				{					
					UpdateValue();
					mValueDirty = false;										
				}
			}
						
			/// <summary>
			/// Same dirty check as the post-notify path. Whichever of the two runs first refreshes
			/// the control, and the other then sees the flag cleared.
			/// </summary>
			private void PaintHandler(object sender, PaintEventArgs pea)
			{
				if (mValueDirty)
				{					
					UpdateValue();
					mValueDirty = false;										
				}					
			}

			/// <summary>
			/// Implementations set mIgnoreValueChanged around the control write, so that the
			/// control's change event does not write the value back to the socket. Callers clear
			/// mValueDirty afterwards even when an override does not.
			/// </summary>
			protected abstract void UpdateValue();
			protected bool mIgnoreValueChanged = true, mValueDirty = true;
			protected  InSocket mTarget;
			protected IWidgetDescriptor mWidgetDesc;
			protected DependencyNotifier mDependencyNotifier;
			/// <summary>
			/// Receives the validity interval returned by the GetValue overloads that have an out
			/// parameter.
			/// </summary>
			protected Interval mValidity;
			/// <summary>
			/// Set after a user edit has been written, and cleared by a subclass Accept when that
			/// subclass accepts its own undo step.
			/// </summary>
			protected bool mRecording;
			protected Control mControl;
			/// <summary>
			/// Holds the preference value seen at drag start, so that ResetFastUpdate turns it off
			/// again only if this object was the one that turned it on.
			/// </summary>
			private bool mOriginalFastUpdate;
			
			/// <summary>
			/// Called at drag start, paired with ResetFastUpdate at drag end. It switches fast
			/// update on for the whole drag.
			/// </summary>
			protected void SetFastUpdate()
			{
				mOriginalFastUpdate = Core.CorePreferencesManager.FastUpdate;
				if (!mOriginalFastUpdate) Core.CorePreferencesManager.FastUpdate = true;
			}

			/// <summary>
			/// If fast update was already on before the drag, it is left on and no redraw is
			/// requested here.
			/// </summary>
			protected void ResetFastUpdate ()
			{
				if (!mOriginalFastUpdate) 
				{
					Core.CorePreferencesManager.FastUpdate = false;
					// After fast update has been switched back off, asks for a redraw of both
					// display and data, so that the views refresh after the drag.
					App.DisplayManager.RequestRedrawViews( ADisplayManager.RedrawModeType.kRenderDisplayAndData );
				}
			}
			/// <summary>
			/// The slider shows the converted socket value times mScale plus mTranslation;
			/// ValueChangedHandler applies the inverse.
			/// </summary>
			protected float mScale;
			protected float mTranslation;
		}
				
		/// <summary>
		/// Binds a float socket to a NumericSlider and converts between socket units and display
		/// units. It can show the value scaled and shifted, and it groups drags and up/down presses
		/// into single undo steps.
		/// </summary>
		private class FloatParameterDesc : ParameterDesc
		{
			/// <summary>
			/// All limits are taken from the descriptor, converted, and then scaled and shifted.
			/// For example, with an identity converter, Min 0, Max 1, scale 100 and translation 5,
			/// the slider range is 5 to 105.
			/// </summary>
			public FloatParameterDesc( InSocket target, NumericSlider slider, float scale, float translation) : base( target, slider, scale, translation) 
			{

				// When there is no target the descriptor's converter is used; otherwise the
				// socket's own converter is used.
				if( mTarget == null )
				{
					this.mConverter = this.Desc.UnitsConverter;
				}
				else
				{
					this.mConverter = this.mTarget.UnitsConverter;
				}
				this.Slider.DecimalPlaces = this.Desc.DecimalPlaces;
				// The increment is a step size, so it is scaled but not shifted. For example, an
				// increment of 0.01 with scale 100 gives 1, which is then rounded to 6 decimal
				// places.
				decimal num = this.ClampValue( this.mConverter.ConvertTo( this.Desc.Increment ) * scale );
				this.Slider.Increment = Math.Round( num, 6 );
				this.Slider.UseSliderMaximum = true;
				this.Slider.UseSliderMinimum = true;
				// The soft slider limits (SliderMinimum/SliderMaximum) and the hard
				// Minimum/Maximum are kept apart; the Use flags turn the soft pair on.
				this.Slider.SliderMaximum = this.ClampValue( this.mConverter.ConvertTo( this.Desc.SliderMaxValue ) * scale + translation );
				this.Slider.SliderMinimum = this.ClampValue( this.mConverter.ConvertTo( this.Desc.SliderMinValue ) * scale + translation );
				this.Slider.Minimum = this.ClampValue( this.mConverter.ConvertTo( this.Desc.MinValue ) * scale + translation );
				this.Slider.Maximum = this.ClampValue( this.mConverter.ConvertTo( this.Desc.MaxValue ) * scale + translation );
				// Sets the initial value before any handlers are attached, so that this write
				// cannot reach the socket.
				this.UpdateValue();
				this.Slider.ValueChanged += new System.EventHandler( this.ValueChangedHandler );
				this.Slider.StartDragTick += new System.EventHandler( this.OnSliderStartDragTick );
				this.Slider.FinishDragTick += new System.EventHandler( this.OnSliderFinishDragTick );
				this.Slider.StartUpDownButtonPress += new System.EventHandler( this.OnSliderStartUpDownButtonPress );
				this.Slider.FinishUpDownButtonPress += new System.EventHandler( this.OnSliderFinishUpDownButtonPress );
			}

			public FloatParameterDesc( InSocket target, NumericSlider slider ) : this( target, slider, 1f) 
			{
			}

			public FloatParameterDesc( InSocket target, NumericSlider slider, float scale) : this( target, slider, scale, 0f) 
			{
			}

			/// <summary>
			/// Opens the undo step that every ValueChanged during the drag joins, and turns fast
			/// update on for the drag.
			/// </summary>
			private void OnSliderStartDragTick( object sender, EventArgs e )
			{
				this.mIsDragTick = true;
				Core.UndoManager.Begin();
				this.SetFastUpdate();
			}

			/// <summary>
			/// Accepts only if a start was seen, so a finish without a matching start does not
			/// accept an undo step it did not begin.
			/// </summary>
			private void OnSliderFinishDragTick( object sender, EventArgs e )
			{
				if( this.mIsDragTick )
				{
					Core.UndoManager.Accept( "SliderValueChanged" );
					this.ResetFastUpdate();
				}
				this.mIsDragTick = false;
			}

			/// <summary>
			/// Button presses group their value changes into one undo step like a drag does, but
			/// they leave fast update alone.
			/// </summary>
			private void OnSliderStartUpDownButtonPress( object sender, EventArgs e )
			{
				this.mIsDragTick = true;
				Core.UndoManager.Begin();
			}

			private void OnSliderFinishUpDownButtonPress( object sender, EventArgs e )
			{
				if( this.mIsDragTick )
				{
					Core.UndoManager.Accept( "SliderValueChanged" );
				}
				this.mIsDragTick = false;
			}

			/// <summary>
			/// Removing a newly created delegate works, because delegates with the same target and
			/// method compare equal.
			/// </summary>
			protected override void Disposed( object sender, EventArgs e )
			{
				base.Disposed( sender, e );
				this.Slider.ValueChanged -= new System.EventHandler( this.ValueChangedHandler );
				this.Slider.StartDragTick -= new System.EventHandler( this.OnSliderStartDragTick );
				this.Slider.FinishDragTick -= new System.EventHandler( this.OnSliderFinishDragTick );
				this.Slider.StartUpDownButtonPress -= new System.EventHandler( this.OnSliderStartUpDownButtonPress );
				this.Slider.FinishUpDownButtonPress -= new System.EventHandler( this.OnSliderFinishUpDownButtonPress );
			}

			/// <summary>
			/// Casting a float outside the decimal range throws OverflowException. Values beyond
			/// about ±7.92e28 are therefore pinned to decimal.MinValue or decimal.MaxValue; for
			/// example, 1e30f becomes decimal.MaxValue.
			/// </summary>
			private decimal ClampValue( float val )
			{
				if( val < -7.9228163E+28f )
				{
					return -79228162514264337593543950335m;
				}
				if( val > 7.9228163E+28f )
				{
					return 79228162514264337593543950335m;
				}
				return ( decimal )val;
			}

			/// <summary>
			/// The value at the current time, converted to display units but not yet scaled or
			/// shifted.
			/// </summary>
			private float CurrentValue {
				get { return mConverter.ConvertTo( (float)mWidgetDesc.GetValue( Core.TimeManager.CurrentTime, mTarget, out mValidity ) ); } 
			}

			/// <summary>
			/// For example, with socket value 0.5, scale 100 and translation 10, the slider is set
			/// to 60. Update forces the control to repaint at once.
			/// </summary>
			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				Slider.Value = ClampValue( CurrentValue * mScale + mTranslation );
				mValueDirty = false;
				mIgnoreValueChanged = false;
				Slider.Update();
			}
			
			/// <summary>
			/// Runs for user edits only, because UpdateValue sets mIgnoreValueChanged around its
			/// own writes.
			/// </summary>
			private void ValueChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				// The inverse of UpdateValue. For example, a slider value of 60 with translation
				// 10 and scale 100 gives ConvertFrom(50) / 100, which is 0.5 with an identity
				// converter.
				float val = mConverter.ConvertFrom( (float)Slider.Value - mTranslation ) / mScale;

				bool acceptUndoHere = false;

				// if this was a drag-generated event, the undo started taking place when the drag began (in the sliders 
				// start drag tick event). If this was a text-box generated event or slider button generated event, then 
				// start the undo here, and accept the undo at the end of this event
				if (!mIsDragTick)
				{
					Core.UndoManager.Begin();
					acceptUndoHere = true;
				}

				mWidgetDesc.SetValue(Core.TimeManager.CurrentTime, mTarget, val);
				// Marks that something was written, so that the Accept below has a step to accept.
				mRecording = true;
				
				// need to accept undo here?
				if(acceptUndoHere)
				{
					this.Accept();
					acceptUndoHere = false;
				}
			}


			/// <summary>
			/// Accepts only when a write has been recorded, and clears the mark so that a repeated
			/// call does nothing.
			/// </summary>
			private void Accept()
			{
				if (mRecording)
				{
					mRecording = false;
					Core.UndoManager.Accept("Slider");
				}			
			}
			/// <summary>
			/// The cast throws InvalidCastException if the socket's descriptor is not a float
			/// descriptor.
			/// </summary>
			private IFloatWidgetDescriptor Desc { get { return (IFloatWidgetDescriptor)mWidgetDesc; } }

			private NumericSlider Slider { get { return (NumericSlider)mControl; } }	

			private AUnitsConverter mConverter;

			/// <summary>
			/// True from a drag start or button press until the matching finish; it tells
			/// ValueChangedHandler not to open its own undo step.
			/// </summary>
			private bool mIsDragTick;
		}

		/// <summary>
		/// Binds an integer socket to a NumericSlider with no unit conversion or scaling. Drags and
		/// button presses are grouped into undo steps the same way as in the float binding.
		/// </summary>
		private class IntParameterDesc : ParameterDesc
		{						
			/// <summary>
			/// DecimalPlaces 0 keeps the slider on whole numbers, and the range and step come
			/// straight from the descriptor.
			/// </summary>
			public IntParameterDesc(InSocket target, NumericSlider slider) : base(target, slider) 
			{
				Slider.DecimalPlaces = 0;
				Slider.Increment = (decimal)Desc.Increment;
				Slider.Minimum = (decimal)Desc.MinValue;
				Slider.Maximum = (decimal)Desc.MaxValue;

				UpdateValue();
				
				Slider.ValueChanged += new EventHandler(ValueChangedHandler);
				Slider.StartDragTick += new EventHandler(this.OnStartDragTickOnSlider);
				Slider.FinishDragTick += new EventHandler(this.OnFinishDragTickOnSlider);
				Slider.StartUpDownButtonPress += new EventHandler(this.OnSliderStartUpDownButtonPress);
				Slider.FinishUpDownButtonPress += new EventHandler(this.OnSliderFinishUpDownButtonPress);
			}

			/// <summary>
			/// Same effect as the float version: one undo step and fast update for the whole drag.
			/// </summary>
			private void OnStartDragTickOnSlider( object sender, EventArgs e )
			{
				Core.UndoManager.Begin();
				SetFastUpdate();
				mIsDragTick = true;
			}

			private void OnFinishDragTickOnSlider( object sender, EventArgs e )
			{
				if( this.mIsDragTick )
				{
					Core.UndoManager.Accept( "SliderValueChanged" );
					ResetFastUpdate();
				}
				this.mIsDragTick = false;
			}

			private void OnSliderStartUpDownButtonPress( object sender, EventArgs e )
			{
				Core.UndoManager.Begin();
				this.mIsDragTick = true;
			}

			private void OnSliderFinishUpDownButtonPress( object sender, EventArgs e )
			{
				if( this.mIsDragTick )
				{
					Core.UndoManager.Accept( "SliderValueChanged" );
				}
				this.mIsDragTick = false;
			}

			protected override void Disposed( object sender, EventArgs e )
			{
				base.Disposed( sender, e );
				Slider.ValueChanged -= new System.EventHandler( this.ValueChangedHandler );
				Slider.StartDragTick -= new System.EventHandler( this.OnStartDragTickOnSlider );
				Slider.FinishDragTick -= new System.EventHandler( this.OnFinishDragTickOnSlider );

			}

			/// <summary>
			/// Unboxing with (int) requires the boxed value to be an int; any other type throws
			/// InvalidCastException.
			/// </summary>
			private int CurrentValue {
				get { return (int)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget, out mValidity); } 
			}

			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				Slider.Value = (decimal)CurrentValue;
				mValueDirty = false;
				mIgnoreValueChanged = false;
				Slider.Update();
			}

			/// <summary>
			/// User edits only; each edit made outside a drag or button press becomes its own undo
			/// step.
			/// </summary>
			private void ValueChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				// A cast from decimal to int truncates toward zero, so 3.7 would become 3.
				int val = (int)Slider.Value;
				
				bool acceptUndoHere = false;

				// if this was not a drag-generated event, start the undo here, and accept the undo at the end of this event
				if (!mIsDragTick)
				{
					Core.UndoManager.Begin();
					acceptUndoHere = true;
				}

				mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);
				mRecording = true;

				// need to accept undo here?
				if(acceptUndoHere)
				{
					this.Accept();
					acceptUndoHere = false;
				}

			}
			
			private void Accept()
			{
				if (mRecording)
				{
					mRecording = false;
					Core.UndoManager.Accept("Slider");
				}			
			}

			private IIntWidgetDescriptor Desc { get { return (IIntWidgetDescriptor)mWidgetDesc; } }

			private NumericSlider Slider { get { return (NumericSlider)mControl; } }	

			private bool mIsDragTick;
		}
		
		/// <summary>
		/// Binds an option-list socket to a ComboBox whose items pair a value with its label. Each
		/// committed selection is one undo step.
		/// </summary>
		private class ComboBoxParameterDesc : ParameterDesc
		{						
			/// <summary>
			/// Raised after a user selection has been written and before the undo step is accepted,
			/// so changes made by listeners join that same step.
			/// </summary>
			public event EventHandler ValueChanged;
			
			/// <summary>
			/// Items come from the descriptor's parallel Values and Labels arrays.
			/// </summary>
			public ComboBoxParameterDesc(InSocket target, ComboBox comboBox) : base(target, comboBox) 
			{
				SetUpComboBox();
				
				UpdateValue();
				
				Box.SelectionChangeCommitted += new EventHandler(this.SelectionChangeCommitted);
			}

			/// <summary>
			/// Items come from the caller's arrays; values must be at least as long as labels.
			/// </summary>
			public ComboBoxParameterDesc( InSocket target, ComboBox comboBox, string[] labels, object[] values) : base( target, comboBox) 
			{
				SetUpComboBox( labels, values);

				UpdateValue();

				Box.SelectionChangeCommitted += new EventHandler(this.SelectionChangeCommitted);
			}

			/// <summary>
			/// WinForms raises SelectionChangeCommitted for user selections, not when SelectedItem
			/// is set in code, so UpdateValue's writes normally do not reach this handler.
			/// </summary>
			private void SelectionChangeCommitted( object sender, EventArgs e )
			{
				if ( mIgnoreValueChanged ) 
				{
					return;
				}
				OptionValue value = ( OptionValue )Box.SelectedItem;
				// Any exception from SetValue or from a listener cancels the undo step and is then
				// rethrown.
				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, value.Value );
					if( ValueChanged != null )
					{
						ValueChanged( this, new EventArgs() );
					}
					Core.UndoManager.Accept( "Combo box change" ); 
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}
			}

			/// <summary>
			/// The loop count comes from Values, so Labels must be at least that long.
			/// </summary>
			private void SetUpComboBox()
			{
				Box.Items.Clear();
				for( int i = 0; i < Desc.Values.Length; i++ )
				{
					OptionValue value = new OptionValue( Desc.Values[ i ], Desc.Labels[ i ] );
					Box.Items.Add( value );
				}
			}

			/// <summary>
			/// The loop count comes from labels; values is indexed in step with it.
			/// </summary>
			private void SetUpComboBox(string[] labels, object[] values)
			{
				Box.Items.Clear();
				for( int i = 0; i < labels.Length; i++ )
				{
					OptionValue value = new OptionValue( values[ i ], labels[ i ] );
					Box.Items.Add( value );
				}
			}

			protected override void Disposed( object sender, EventArgs e )
			{
				base.Disposed( sender, e );
			}

			private object CurrentValue
			{
				get
				{
					return mWidgetDesc.GetValue( Core.TimeManager.CurrentTime, mTarget, out mValidity );
				}
			}

			/// <summary>
			/// If no item matches, FindValue returns null and the selection is cleared.
			/// </summary>
			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				OptionValue desc = FindValue( CurrentValue );
				Box.SelectedItem = desc;				
				mValueDirty = false;
				mIgnoreValueChanged = false;
				Box.Update();
			}

			/// <summary>
			/// Returns the first item whose value equals val by Equals. Boxed values compare equal
			/// only when their types match, so a boxed int 1 does not equal a boxed long 1.
			/// </summary>
			private OptionValue FindValue( object val ) 
			{
				foreach( OptionValue d in Box.Items )
				{
					if( d.Value.Equals( val ) )
					{
						return d;
					}
				}
				return null;
			}

			private IOptionListWidgetDescriptor Desc { get { return ( IOptionListWidgetDescriptor )mWidgetDesc; } }
			private ComboBox Box { get { return (ComboBox)mControl; } }
		}

		/// <summary>
		/// Binds a colour socket to an RGBSlider. A drag is grouped into one undo step, and any
		/// other change is its own undo step.
		/// </summary>
		private class RGBSliderParameterDesc : ParameterDesc
		{						
			public RGBSliderParameterDesc(InSocket target, RGBSlider slider) : base(target, slider) 
			{
				UpdateValue();
				
				Slider.ColorChanged += new EventHandler(this.ColorChangedHandler);
				Slider.StartDragTick += new EventHandler(this.ColorSliderDragBegin);
				Slider.FinishDragTick += new EventHandler(this.ColorSliderDragEnd);
			}

			/// <summary>
			/// Opens the drag's undo step and turns fast update on until ColorSliderDragEnd.
			/// </summary>
			private void ColorSliderDragBegin(object sender, EventArgs e)
			{
				Core.UndoManager.Begin();
				SetFastUpdate();
				mIsDragTick = true;
			}
			
			private void ColorSliderDragEnd(object sender, EventArgs e)
			{
				if (mIsDragTick)
				{
					Core.UndoManager.Accept("ColorSliderChanged");
					ResetFastUpdate();
				}

				mIsDragTick = false;
			}

			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed(sender, e);
				Slider.ColorChanged -= new EventHandler(this.ColorChangedHandler);
				Slider.StartDragTick -= new EventHandler(this.ColorSliderDragBegin);
				Slider.FinishDragTick -= new EventHandler(this.ColorSliderDragEnd);
			}

			/// <summary>
			/// Unboxes the socket value, which must be an FColor.
			/// </summary>
			private FColor CurrentValue { 
				get { return (FColor)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget, out mValidity); } 
			}

			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				Slider.Color = CurrentValue;
				mValueDirty = false;
				mIgnoreValueChanged = false;
				Slider.Update();
			}
			/// <summary>
			/// The two branches differ only in that the first sets mRecording. In both, an edit
			/// outside a drag makes Accept see mRecording set, so Accept accepts the step and
			/// clears the flag.
			/// </summary>
			private void ColorChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return;

				FColor val = Slider.Color;

				bool acceptUndoHere = false;

				if (!mRecording)
				{
					// if this was a drag-generated event, the undo started taking place when the drag began (in the sliders 
					// start drag tick event). If this was a text-box generated event, then start the undo here, and accept 
					// the undo at the end of this event
					if (!mIsDragTick)
					{
						Core.UndoManager.Begin();
						acceptUndoHere = true;
					}
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);
					mRecording = true;

					// need to accept undo here?
					if(acceptUndoHere)
					{
						this.Accept();
						acceptUndoHere = false;
					}
				}
				else
				{
					// if this was a drag-generated event, the undo started taking place when the drag began (in the sliders 
					// start drag tick event). If this was a text-box generated event, then start the undo here, and accept 
					// the undo at the end of this event
					if (!mIsDragTick)
					{
						Core.UndoManager.Begin();
						acceptUndoHere = true;
					}
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);

					// need to accept undo here?
					if(acceptUndoHere)
					{
						this.Accept();
						acceptUndoHere = false;
					}
				}
			}

			/// <summary>
			/// The step label is the same as the float slider's.
			/// </summary>
			private void Accept()
			{
				if (mRecording)
				{
					mRecording = false;
					Core.UndoManager.Accept("Slider");
				}			
			}
			private IColorWidgetDescriptor Desc { get { return (IColorWidgetDescriptor)mWidgetDesc; } }

			private RGBSlider Slider { get { return (RGBSlider)mControl; } }	

			private bool mIsDragTick;
		}

		/// <summary>
		/// Binds a colour socket to a ColorSwatch. It has no drag support, so every colour change
		/// is written as its own undo step.
		/// </summary>
		private class ColorSwatchParameterDesc : ParameterDesc
		{						
			public ColorSwatchParameterDesc(InSocket target, ColorSwatch swatch) : base(target, swatch) 
			{
				UpdateValue();
				
				Swatch.ColorChanged += new EventHandler(this.ColorChangedHandler);
			}

			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed(sender, e);
				Swatch.ColorChanged -= new EventHandler(this.ColorChangedHandler);
			}

			private FColor CurrentValue { 
				get { return (FColor)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget, out mValidity); } 
			}

			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				Swatch.Color = CurrentValue;
				mValueDirty = false;
				mIgnoreValueChanged = false;
				Swatch.Update();
			}
			/// <summary>
			/// Each change gets its own undo step; an exception cancels the step and is rethrown.
			/// </summary>
			private void ColorChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				FColor val = Swatch.Color;

				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);
					Core.UndoManager.Accept("ColorSwatch");
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}
			}

			private IColorWidgetDescriptor Desc { get { return (IColorWidgetDescriptor)mWidgetDesc; } }

			private ColorSwatch Swatch { get { return (ColorSwatch)mControl; } }	
		}

		/// <summary>
		/// Binds a float socket to an AngleSlider, passing the value unchanged as radians. Drag
		/// grouping works as for the RGB slider.
		/// </summary>
		private class AngleSliderParameterDesc : ParameterDesc
		{						
			public AngleSliderParameterDesc(InSocket target, AngleSlider slider) : base(target, slider) 
			{
				UpdateValue();

				Slider.AngleValueChanged += new EventHandler(this.ValueChangedHandler);
				Slider.StartDragTick += new EventHandler(this.OnStartDragTick);
				Slider.FinishDragTick += new EventHandler(this.OnFinishDragTick);
			}

			private void OnStartDragTick(object sender, EventArgs e)
			{
				Core.UndoManager.Begin();
				SetFastUpdate();
				mIsDragTick = true;
			}

			private void OnFinishDragTick(object sender, EventArgs e)
			{
				if (mIsDragTick)
				{
					Core.UndoManager.Accept("AngleSliderChanged");
					ResetFastUpdate();
				}

				mIsDragTick = false;
			}

			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed(sender, e);
				Slider.AngleValueChanged -= new EventHandler(this.ValueChangedHandler);
				Slider.StartDragTick -= new EventHandler(this.OnStartDragTick);
				Slider.FinishDragTick -= new EventHandler(this.OnFinishDragTick);
			}

			/// <summary>
			/// Unboxes to float, so the socket value must be a boxed float.
			/// </summary>
			private float CurrentValue { 
				get { return (float)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget, out mValidity); } 
			}

			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				Slider.AngleInRadians = CurrentValue;
				mValueDirty = false;
				mIgnoreValueChanged = false;
			}
			
			/// <summary>
			/// The same branch structure as the RGB slider: a drag edit joins the step opened at
			/// drag start, and any other edit opens and accepts its own step.
			/// </summary>
			private void ValueChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				float val = Slider.AngleInRadians;

				bool acceptUndoHere = false;

				if (!mRecording)
				{
					// if this was a drag-generated event, the undo started taking place when the drag began (in the sliders 
					// start drag tick event). If this was a text-box generated event, then start the undo here, and accept the 
					// undo at the end of this event
					if (!mIsDragTick)
					{
						Core.UndoManager.Begin();
						acceptUndoHere = true;
					}
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);
					mRecording = true;

					// need to accept undo here?
					if(acceptUndoHere)
					{
						this.Accept();
						acceptUndoHere = false;
					}
				}
				else
				{
					// if this was a drag-generated event, the undo started taking place when the drag began (in the sliders 
					// start drag tick event). If this was a text-box generated event, then start the undo here, and accept 
					// the undo at the end of this event
					if (!mIsDragTick)
					{
						Core.UndoManager.Begin();
						acceptUndoHere = true;
					}
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);

					// need to accept undo here?
					if(acceptUndoHere)
					{
						this.Accept();
						acceptUndoHere = false;
					}
				}
			}
			
			private void Accept()
			{
				if (mRecording)
				{
					mRecording = false;
					Core.UndoManager.Accept("Slider");
				}			
			}

			private IFloatWidgetDescriptor Desc { get { return (IFloatWidgetDescriptor)mWidgetDesc; } }

			private AngleSlider Slider { get { return (AngleSlider)mControl; } }

			private bool mIsDragTick;
		}
	
		/// <summary>
		/// Binds a boolean socket to a V12CheckBox; each toggle is one undo step.
		/// </summary>
		private class CheckBoxParameterDesc : ParameterDesc
		{						
			public CheckBoxParameterDesc(InSocket target, V12CheckBox slider) : base(target, slider) 
			{
				UpdateValue();
				
				// V12CheckBox here is the property of the same name below, which casts mControl,
				// not the type.
				V12CheckBox.CheckedChanged += new EventHandler(this.ValueChangedHandler);
			}			

			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed(sender, e);
				V12CheckBox.CheckedChanged -= new EventHandler(this.ValueChangedHandler);
			}

			private bool CurrentValue
			{ 
				get { return (bool)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget, out mValidity); } 
			}

			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				V12CheckBox.Checked = CurrentValue;
				mValueDirty = false;
				mIgnoreValueChanged = false;
			}

			/// <summary>
			/// Writes the new checked state in its own undo step; an exception cancels the step and
			/// is rethrown.
			/// </summary>
			private void ValueChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				bool val = V12CheckBox.Checked;
				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);
					Core.UndoManager.Accept("Check Box");
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}

			}

			private IBoolWidgetDescriptor Desc { get { return (IBoolWidgetDescriptor)mWidgetDesc; } }

			private V12CheckBox V12CheckBox { get { return (V12CheckBox)mControl; } }	
		}
		/// <summary>
		/// Binds an option-list socket to a CommonDropDownList that is filled with caller-supplied
		/// items carrying the values.
		/// </summary>
		private class DropDownParameterDesc : ParameterDesc
		{						
			public DropDownParameterDesc(InSocket target, CommonDropDownList slider, ICommonItem[] items) : base(target, slider)
			{
				this.ReloadItems(items);
				UpdateValue();
				
				DropDownList.SelectedIndexChanged += new EventHandler(this.SelectedIndexChangedHandler);
			}

			/// <summary>
			/// The loop count comes from the descriptor's Values, so items must have at least that
			/// many entries.
			/// </summary>
			private void ReloadItems( ICommonItem[] items )
			{
				DropDownList.Items.Clear();
				for( int i = 0; i < Desc.Values.Length; i++ )
				{
					DropDownList.Items.Add( items[ i ] );
				}
			}
	
			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed(sender, e);
				DropDownList.SelectedIndexChanged -= new EventHandler(this.SelectedIndexChangedHandler);
			}

			/// <summary>
			/// Writes the ItemValue of the selected item in its own undo step.
			/// </summary>
			private void SelectedIndexChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				ICommonItem desc = DropDownList.Items[DropDownList.Items.SelectedIndex];

				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, desc.ItemValue);
					Core.UndoManager.Accept("DropDownList change"); 
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}

			}

			/// <summary>
			/// FindValue returns the stored ItemValue instance that equals the socket value. The
			/// loop then matches by ==, which compares references for object, so it selects the
			/// item holding that same instance. If nothing matches, the current selection is left
			/// as it is.
			/// </summary>
			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;

				Object desc = this.FindValue( this.CurrentValue );
				foreach( ICommonItem item in this.DropDownList.Items )
				{
					if( item.ItemValue == desc )
					{
						DropDownList.Items.SelectedIndex = this.DropDownList.Items.IndexOf( item );
					}
				}
 
				mValueDirty = false;
				mIgnoreValueChanged = false;
				DropDownList.Update();
			}

			private object CurrentValue
			{
				get { return mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget, out mValidity); }
			}

			/// <summary>
			/// Returns the list's own instance of the first ItemValue that equals the value, or
			/// null if none does.
			/// </summary>
			private object FindValue( object value ) 
			{
				foreach( ICommonItem item in DropDownList.Items )
				{
					if( item.ItemValue.Equals( value ) )
					{
						return item.ItemValue;
					}
				}
				
				return null;
			}

			private IOptionListWidgetDescriptor Desc { get { return (IOptionListWidgetDescriptor)mWidgetDesc; } }
			
			private CommonDropDownList DropDownList { get { return (CommonDropDownList)mControl; } }
		}
		/// <summary>
		/// Binds a texture socket to a TextureButton. If the socket is empty, it falls back to
		/// loading the file named by a second socket, and that read runs on a BackgroundWorker.
		/// </summary>
		private class TextureButtonParameterDesc : ParameterDesc
		{						
			/// <summary>
			/// The worker must exist before UpdateValue runs, because this subclass's UpdateValue
			/// starts it.
			/// </summary>
			public TextureButtonParameterDesc(InSocket socketTexture, InSocket socketFilename, TextureButton textureButton) : base(socketTexture, textureButton) 
			{
				mBackgroundWorker = new BackgroundWorker();
				mBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(OnBackgroundWorkerDoWork);
				mBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(OnBackgroundWorkerRunWorkerCompleted);

				mSocketFilename = socketFilename;

				textureButton.Disposed += new EventHandler(DisposedHandler);

				UpdateValue();
				TextureButton.TextureChanged += new EventHandler(this.TextureChangedHandler);
			}

			/// <summary>
			/// With a WinForms synchronisation context, BackgroundWorker raises this on the thread
			/// that started it, so the button is set on the UI thread. An error or a cancellation
			/// leaves the button without a texture.
			/// </summary>
			private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
			{
				mIgnoreValueChanged = true; // we're setting it.

				if (e.Error != null || e.Cancelled)
				{
					TextureButton.Texture = null;
				}
				else
				{
					TextureButton.Texture = e.Result as BitmapFrame;
				}

				mIgnoreValueChanged = false;
			}

			/// <summary>
			/// Runs on a worker thread, so the socket read and any file load happen off the UI
			/// thread.
			/// </summary>
			private void OnBackgroundWorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
			{
				e.Result = CurrentValue;
			}

			private void DisposedHandler(object sender, EventArgs e)
			{
				mControl.Disposed -= new EventHandler(DisposedHandler);
			}

			/// <summary>
			/// User texture changes are written in their own undo step; an exception cancels the
			/// step and is rethrown.
			/// </summary>
			private void TextureChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				BitmapFrame val = TextureButton.Texture;

				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, val);
					Core.UndoManager.Accept("Texture Button");
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}
			}

			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed(sender, e);
				TextureButton.TextureChanged -= new EventHandler(this.TextureChangedHandler);

				// Releases the reference held on the frame this object last loaded itself.
				if (mBitmapFrame != null) mBitmapFrame.GetMainStorage().ReleaseRef(true);

				this.mBackgroundWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(OnBackgroundWorkerDoWork);
				this.mBackgroundWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(OnBackgroundWorkerRunWorkerCompleted);
				this.mBackgroundWorker.Dispose();
			}
			
			/// <summary>
			/// A frame held by the socket is returned as it is. Otherwise the frame loaded earlier
			/// is released, and a new load from the filename socket replaces it, so at most one
			/// self-loaded frame is held at a time.
			/// </summary>
			private BitmapFrame CurrentValue
			{
				get
				{
					BitmapFrame bitmapFrame = (BitmapFrame)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget);
					if (bitmapFrame == null)
					{
						if (mBitmapFrame != null) mBitmapFrame.GetMainStorage().ReleaseRef(true);
						mBitmapFrame = null;

						string filename = (string)mSocketFilename.GetValue(Core.TimeManager.CurrentTime);
						// An empty filename skips the load, and null is returned. A load that
						// throws gives null.
						try
						{
							if (!String.IsNullOrEmpty(filename))
							{
								ABitmapManager bitmapManager = (ABitmapManager)Core.GetService(typeof(ABitmapManager));
								mBitmapFrame = bitmapManager.LoadBitmapFrameFromFile( filename, 0, null /*channels*/, false );
							}
						}
						catch
						{
							mBitmapFrame = null;
						}
						bitmapFrame = mBitmapFrame;
					}

					return bitmapFrame;
				}
			}

			/// <summary>
			/// If a load is still running, this request is dropped rather than queued. mValueDirty
			/// is cleared by the calling handlers.
			/// </summary>
			protected override void UpdateValue()
            {
			    if(!mBackgroundWorker.IsBusy)
			    {
			        mBackgroundWorker.RunWorkerAsync();
			    }
            }

			private TextureButton TextureButton { get { return (TextureButton)mControl; } }

			private InSocket mSocketFilename;
			private BitmapFrame mBitmapFrame;
			private BackgroundWorker mBackgroundWorker;

		}

		/// <summary>
		/// Binds a float socket to a UnitValueTextBox; each value change is one undo step.
		/// </summary>
		private class ValueTextBoxParameterDesc : ParameterDesc
		{						
			public ValueTextBoxParameterDesc(InSocket socket, UnitValueTextBox unitValueTextBox) : base(socket, unitValueTextBox) 
			{
				UpdateValue();
				UnitValueTextBox.ValueChanged += new EventHandler(this.ValueTextBoxValueChangedHandler);
			}

			private void ValueTextBoxValueChangedHandler(object sender, EventArgs e)
			{
				if (mIgnoreValueChanged) return;

				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue(Core.TimeManager.CurrentTime, mTarget, UnitValueTextBox.Value);
					Core.UndoManager.Accept("UnitValueTextBox");
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}
			}

			protected override void Disposed(object sender, EventArgs e)
			{
				base.Disposed (sender, e);
				UnitValueTextBox.ValueChanged -= new EventHandler(this.ValueTextBoxValueChangedHandler);
			}

			private float CurrentValue
			{ 
				get { return (float)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget); } 
			}

			/// <summary>
			/// Does not touch mValueDirty; the post-notify and Paint handlers clear it after
			/// calling this.
			/// </summary>
			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				UnitValueTextBox.Value = CurrentValue;
				mIgnoreValueChanged=false;
			}

			private UnitValueTextBox UnitValueTextBox { get { return (UnitValueTextBox)mControl; } }
		}


		/// <summary>
		/// One instance per radio button. Each carries the value its button stands for, and
		/// checking the button writes that value.
		/// </summary>
		private class RadioButtonParameterDesc : ParameterDesc
		{						
			public RadioButtonParameterDesc(InSocket socket, RadioButton radioButton, object radioButtonValue) : base(socket, radioButton) 
			{
				this.mRadionButtonValue = radioButtonValue;
				UpdateValue();
				RadioButton.CheckedChanged += new EventHandler(this.RadioButtonCheckedChangedHandler);
			}

			/// <summary>
			/// Only checks a button and never unchecks one. With AutoCheck, checking one button
			/// unchecks its siblings in the same container.
			/// </summary>
			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;

				// Equals on boxed values needs matching types, so radioButtonValue must be boxed
				// as the same type the socket returns.
				if (this.mRadionButtonValue.Equals( CurrentValue))
				{
					RadioButton.Checked = true;
					RadioButton.Invalidate();
				}

				mIgnoreValueChanged = false;
			}

			private object CurrentValue
			{
				get { return mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget); }
			}

			private void RadioButtonCheckedChangedHandler(object sender, EventArgs e)
			{
				// The button being unchecked also raises CheckedChanged, but it writes nothing, so
				// one click gives one undo step.
				if (RadioButton.Checked)
				{
					if ( mIgnoreValueChanged ) return;

					try
					{
						Core.UndoManager.Begin();
						mWidgetDesc.SetValue(Core.TimeManager.CurrentTime, mTarget, mRadionButtonValue);
						Core.UndoManager.Accept("Radio Button");
					}
					catch
					{
						Core.UndoManager.Cancel();
						throw;
					}
				}
			}

			private RadioButton RadioButton { get { return (RadioButton)mControl; } }

			private object mRadionButtonValue;
		}

		/// <summary>
		/// Binds a boolean socket to a LockPanel's Locked state, with each change as one undo step.
		/// </summary>
		private class LockPanelParameterDesc : ParameterDesc
		{						
			public LockPanelParameterDesc(InSocket socket, LockPanel lockPanel) : base(socket, lockPanel)
			{
				UpdateValue();
				LockPanel.LockedChanged += new EventHandler(this.ValueChangedHandler);
			}

			private void ValueChangedHandler(object sender, EventArgs e)
			{
				if ( mIgnoreValueChanged ) return; 

				try
				{
					Core.UndoManager.Begin();
					mWidgetDesc.SetValue( Core.TimeManager.CurrentTime, mTarget, LockPanel.Locked);
					Core.UndoManager.Accept("LockPanel");
				}
				catch
				{
					Core.UndoManager.Cancel();
					throw;
				}
			}

			protected override void UpdateValue()
			{
				mIgnoreValueChanged = true;
				LockPanel.Locked = CurrentValue;
				mIgnoreValueChanged = false;
			}

			/// <summary>
			/// Detaches the LockedChanged handler before the base disposes the notifier.
			/// </summary>
			protected override void Disposed(object sender, EventArgs e)
			{
				LockPanel.LockedChanged -= new EventHandler(this.ValueChangedHandler);
				base.Disposed(sender, e);
			}

			private bool CurrentValue
			{ 
				get { return (bool)mWidgetDesc.GetValue(Core.TimeManager.CurrentTime, mTarget); } 
			}

			private LockPanel LockPanel { get { return (LockPanel)mControl; } }
		}

		public PipelineUIHelpers() 
		{
		}

		/// <summary>
		/// The local is not used again; the descriptor stays alive through the delegates it
		/// subscribes on the slider.
		/// </summary>
		public static void BindToFloatParameter(InSocket socket, NumericSlider slider)
		{
			FloatParameterDesc result = new FloatParameterDesc(socket, slider);
		}

		/// <summary>
		/// The PipelineParameterInput overloads only unwrap InSocket and then bind the same way as
		/// the socket overloads.
		/// </summary>
		public static void BindToFloatParameter(PipelineParameterInput input, NumericSlider slider)
		{
			InSocket socket = input.InSocket;
			FloatParameterDesc result = new FloatParameterDesc(socket, slider);
		}

		/// <summary>
		/// scale multiplies the converted value for display; the translation is 0.
		/// </summary>
		public static void BindToFloatParameterWithScale(InSocket socket, NumericSlider slider, float scale)
		{
			FloatParameterDesc result = new FloatParameterDesc(socket, slider, scale);
		}

		public static void BindToFloatParameterWithScale(PipelineParameterInput input, NumericSlider slider, float scale)
		{
			InSocket socket = input.InSocket;
			FloatParameterDesc result = new FloatParameterDesc(socket, slider, scale);
		}

		/// <summary>
		/// The slider shows value times scale plus translation, and edits are mapped back by the
		/// inverse.
		/// </summary>
		public static void BindToFloatParameterWithScaleAndTranslation(InSocket socket, NumericSlider slider, float scale, float translation)
		{
			FloatParameterDesc result = new FloatParameterDesc(socket, slider, scale, translation);
		}

		public static void BindToFloatParameterWithScaleAndTranslation(PipelineParameterInput input, NumericSlider slider, float scale, float translation)
		{
			InSocket socket = input.InSocket;
			FloatParameterDesc result = new FloatParameterDesc(socket, slider, scale, translation);
		}

		public static void BindToIntParameter(InSocket socket, NumericSlider slider)
		{
			IntParameterDesc result = new IntParameterDesc(socket, slider);
		}

		public static void BindToIntParameter(PipelineParameterInput input, NumericSlider slider)
		{
			InSocket socket = input.InSocket;
			IntParameterDesc result = new IntParameterDesc(socket, slider);
		}

		public static void BindToComboBox(InSocket socket, ComboBox comboBox)
		{
			ComboBoxParameterDesc result = new ComboBoxParameterDesc(socket, comboBox);
		}

		public static void BindToComboBox(PipelineParameterInput input, ComboBox comboBox)
		{
			InSocket socket = input.InSocket;
			ComboBoxParameterDesc result = new ComboBoxParameterDesc(socket, comboBox);
		}

		public static void BindToComboBox(InSocket socket, ComboBox comboBox, string[] labels, object[] values)
		{
			ComboBoxParameterDesc result = new ComboBoxParameterDesc(socket, comboBox, labels, values);
		}

		public static void BindToComboBox(PipelineParameterInput input, ComboBox comboBox, string[] labels, object[] values)
		{
			InSocket socket = input.InSocket;
			ComboBoxParameterDesc result = new ComboBoxParameterDesc(socket, comboBox, labels, values);
		}

		/// <summary>
		/// The listener is attached after construction and is raised only for user selections
		/// committed in the combo box.
		/// </summary>
		public static void BindToComboBox(InSocket socket, ComboBox comboBox, EventHandler valueChanged)
		{
			ComboBoxParameterDesc desc = new ComboBoxParameterDesc(socket, comboBox);
			desc.ValueChanged += valueChanged;
		}

		public static void BindToComboBox(PipelineParameterInput input, ComboBox comboBox, EventHandler valueChanged)
		{
			InSocket socket = input.InSocket;
			ComboBoxParameterDesc desc = new ComboBoxParameterDesc(socket, comboBox);
			desc.ValueChanged += valueChanged;
		}

		public static void BindToComboBox(InSocket socket, ComboBox comboBox, string[] labels, object[] values, EventHandler valueChanged)
		{
			ComboBoxParameterDesc desc = new ComboBoxParameterDesc(socket, comboBox, labels, values);
			desc.ValueChanged += valueChanged;
		}

		public static void BindToComboBox(PipelineParameterInput input, ComboBox comboBox, string[] labels, object[] values, EventHandler valueChanged)
		{
			InSocket socket = input.InSocket;
			ComboBoxParameterDesc desc = new ComboBoxParameterDesc(socket, comboBox, labels, values);
			desc.ValueChanged += valueChanged;
		}

		public static void BindToRGBSlider(InSocket socket, RGBSlider RGBSlider)
		{
			RGBSliderParameterDesc result = new RGBSliderParameterDesc(socket, RGBSlider);
		}

		public static void BindToRGBSlider(PipelineParameterInput input, RGBSlider RGBSlider)
		{
			InSocket socket = input.InSocket;
			RGBSliderParameterDesc result = new RGBSliderParameterDesc(socket, RGBSlider);
		}

		public static void BindToColorSwatch(PipelineParameterInput input, ColorSwatch ColorSwatch)
		{
			InSocket socket = input.InSocket;
			ColorSwatchParameterDesc result = new ColorSwatchParameterDesc(socket, ColorSwatch);
		}

		public static void BindToColorSwatch(InSocket socket, ColorSwatch ColorSwatch)
		{
			ColorSwatchParameterDesc result = new ColorSwatchParameterDesc(socket, ColorSwatch);
		}

		public static void BindToAngleSlider(InSocket socket, AngleSlider angleSlider)
		{
			AngleSliderParameterDesc result = new AngleSliderParameterDesc(socket, angleSlider);
		}

		public static void BindToAngleSlider(PipelineParameterInput input, AngleSlider angleSlider)
		{
			InSocket socket = input.InSocket;
			AngleSliderParameterDesc result = new AngleSliderParameterDesc(socket, angleSlider);
		}

		public static void BindToCheckBox(InSocket socket, V12CheckBox checkBox)
		{
			CheckBoxParameterDesc result = new CheckBoxParameterDesc(socket, checkBox);
		}

		public static void BindToCheckBox(PipelineParameterInput input, V12CheckBox checkBox)
		{
			InSocket socket = input.InSocket;
			CheckBoxParameterDesc result = new CheckBoxParameterDesc(socket, checkBox);
		}

		public static void BindToDropDownList(InSocket socket, CommonDropDownList dropDownList, ICommonItem[] items)
		{
			DropDownParameterDesc result = new DropDownParameterDesc(socket, dropDownList, items);
		}

		public static void BindToDropDownList(PipelineParameterInput input, CommonDropDownList dropDownList, ICommonItem[] items)
		{
			InSocket socket = input.InSocket;
			DropDownParameterDesc result = new DropDownParameterDesc(socket, dropDownList, items);
		}


		/// <summary>
		/// Needs both the texture socket and the socket holding the fallback filename.
		/// </summary>
		public static void BindToTextureButton(InSocket socketTexture, InSocket socketTextureFilename, TextureButton textureButton)
		{
			TextureButtonParameterDesc result = new TextureButtonParameterDesc(socketTexture, socketTextureFilename, textureButton);
		}

		public static void BindToTextureButton(PipelineParameterInput inputTexture, PipelineParameterInput inputFilename, TextureButton textureButton)
		{
			InSocket socketTexture = inputTexture.InSocket;
			InSocket socketFilename = inputFilename.InSocket;
			TextureButtonParameterDesc result = new TextureButtonParameterDesc(socketTexture, socketFilename, textureButton);
		}

		public static void BindToUnitValueTextBox(InSocket socket, UnitValueTextBox unitValueTextBox)
		{
			ValueTextBoxParameterDesc result = new ValueTextBoxParameterDesc(socket, unitValueTextBox);
		}

		public static void BindToUnitValueTextBox(PipelineParameterInput input, UnitValueTextBox unitValueTextBox)
		{
			InSocket socket = input.InSocket;
			ValueTextBoxParameterDesc result = new ValueTextBoxParameterDesc(socket, unitValueTextBox);
		}

		/// <summary>
		/// Call this once for each button in the group, giving each button a distinct value.
		/// </summary>
		public static void BindToRadioButton(PipelineParameterInput input, RadioButton radioButton, object value)
		{
			InSocket socket = input.InSocket;
			RadioButtonParameterDesc result = new RadioButtonParameterDesc(socket, radioButton, value);
		}
		public static void BindToRadioButton(InSocket socket, RadioButton radioButton, object value)
		{
			RadioButtonParameterDesc result = new RadioButtonParameterDesc(socket, radioButton, value);
		}

		public static void BindToLockPanel(PipelineParameterInput input, LockPanel lockPanel)
		{
			InSocket socket = input.InSocket;
			LockPanelParameterDesc result = new LockPanelParameterDesc(socket, lockPanel);
		}
		public static void BindToLockPanel(InSocket socket, LockPanel lockPanel)
		{
			LockPanelParameterDesc result = new LockPanelParameterDesc(socket, lockPanel);
		}
	}
}

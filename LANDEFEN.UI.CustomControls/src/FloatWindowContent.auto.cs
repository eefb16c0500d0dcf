/*
 * A Panel base whose virtual members return fixed defaults (null region and container, opacity
 * 1.0, z-order 0), ignore any assigned value, and leave close, sizing, undocked-state and
 * monitor-side hooks empty, so subclasses override only what they use. BorderChanged handlers are
 * kept in the control's Events list and run through OnBorderChanged.
 */
using System.Drawing;
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls
{
	public class FloatWindowContent : Panel
	{	
		public virtual Region BorderRegion
		{
			get{return null;}
			set{}
		}		
		public virtual Control TopLevelContainer
		{
			get{return null;}
			set{}
		}
		public virtual double OriginalOpacity
		{
			get{return 1.0;}
			set{}
		}//dont want anybody changing opacity on us
		internal virtual int InitialZOrder
		{
			get {return 0;}
			set {}
		}
		internal virtual void Close()
		{
		}
		internal virtual void ComputeSize()
		{
		}
		public virtual void UpdateUndockedContentState(Point location)
		{
		}
		public virtual void SetMonitorSide(GraphicsHelper.MonitorSide monitorSide)
		{
		}

		private static readonly object BorderChangedEvent = new object();

		public event BorderChangedEventHandler BorderChanged
		{
			add{Events.AddHandler(BorderChangedEvent,value);}
			remove{Events.RemoveHandler(BorderChangedEvent,value);}
		}
		/// <summary>
		/// Looks up the delegate stored under BorderChangedEvent and does nothing when no handler
		/// is attached.
		/// </summary>
		protected virtual void OnBorderChanged(BorderChangedEventArgs e)
		{
			// Invokes the delegates. 
			BorderChangedEventHandler myDelegate = (BorderChangedEventHandler)Events[BorderChangedEvent]; 
			if (myDelegate != null)
			{
				myDelegate(this, e);
			}
		}
		
	}
}

// Stand-in for the application core (LANDEFEN.Components.Display.DisplayEvaluation); not part of the product.
using System;

namespace LANDEFEN.Components.Display.DisplayEvaluation
{
	/// <summary>Reports a viewport's evaluation (drawing the page): its start, its progress (0..1) and its end.</summary>
	public class EvaluationEventArgs : EventArgs
	{
		public enum EventType
		{
			EvaluationStart,
			Progress,
			EvaluationEnd
		}

		private readonly EventType mType;
		private readonly float mProgress;

		public EvaluationEventArgs(EventType type, float progress)
		{
			mType = type;
			mProgress = progress;
		}

		public EventType Type
		{
			get { return mType; }
		}

		public float Progress
		{
			get { return mProgress; }
		}
	}
}

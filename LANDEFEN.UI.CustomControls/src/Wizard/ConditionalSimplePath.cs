/*
 * A wizard path whose steps are shown or hidden by per-step conditions. Steps and optional
 * callbacks are registered in order through Steps. CheckCondition rebuilds the wrapped
 * SimplePathModel's step list from those whose callback is null or returns true, and records the
 * included set as a bit mask. Navigation, completion and the PropertyChanged event are forwarded
 * to that model. With AutoCheck set, context value changes re-run the conditions once Reset has
 * initialized the path, and a "Steps" property change is raised when the included set differs.
 */
namespace LANDEFEN.UI.CustomControls.Wizard {
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

public class ConditionalSimplePath : Component, IWizardModel, IConditionalStepIndexer {

	/// <summary>
	/// Pairs each step with its condition; a null callback means the step is always included.
	/// </summary>
	private struct ConditionalStepPair {
		public IWizardStep mStep;
		public ConditionalStepCallback mCallback;
		public ConditionalStepPair(IWizardStep step, ConditionalStepCallback callback) {
			mStep = step;
			mCallback = callback;
		}
	}

	List<ConditionalStepPair> mStepPairs;

	SimplePathModel mSimplePathModel;

	bool mInitialized = false;

	// use a 64-bit number to keep track of which steps are true
	// initial = lsb = first step

	long mMaskMap = 0;


	/// <summary>
	/// Must be set before Context, because the ValueChanged subscription is decided only when
	/// Context is assigned.
	/// </summary>
	bool mAutoCheck = false;

	private IContainer components;

	public ConditionalSimplePath() {
		InitializeComponent();
		mSimplePathModel = new SimplePathModel();
		mStepPairs = new List<ConditionalStepPair>();
	}

	public ConditionalSimplePath(IContainer container) {
		InitializeComponent();
		mSimplePathModel = new SimplePathModel(container);
		container.Add(mSimplePathModel);
		mStepPairs = new List<ConditionalStepPair>();
	}

	public bool AutoCheck {
		get {
			return mAutoCheck;
		}
		set {
			mAutoCheck = value;
		}
	}

	public event WizardPropertyChangedEventHandler PropertyChanged  {
		add {
			mSimplePathModel.PropertyChanged += value;
		}
		remove {
			mSimplePathModel.PropertyChanged -= value;
		}
	}

	public WizardContext Context {
		get {
			return mSimplePathModel.Context;
		}
		set {
			// Unhooks the handler from the old context and hooks it to the new one, so only the
			// current context drives re-evaluation.
			if (mAutoCheck) {
				if (mSimplePathModel.Context != null) {
					mSimplePathModel.Context.ValueChanged -= new WizardPropertyChangedEventHandler(ContextValueChangedHandler);
				}
				if (value != null) {
					value.ValueChanged += new WizardPropertyChangedEventHandler(ContextValueChangedHandler);
				}
			}
			mSimplePathModel.Context = value;
		}
	}

	public IWizardStep CurrentStep {
		get {
			return mSimplePathModel.CurrentStep;
		}
		set {
			mSimplePathModel.CurrentStep = value;
		}
	}

	public bool AtLastStep {
		get {
			return mSimplePathModel.AtLastStep;
		}
	}

	public bool AtFirstStep {
		get {
			return mSimplePathModel.AtFirstStep;
		}
	}

	public void GoNext() {
		mSimplePathModel.GoNext();
	}

	public void GoPrevious() {
		mSimplePathModel.GoPrevious();
	}

	public bool IsComplete {
		get {
			return mSimplePathModel.IsComplete;
		}
	}

	public void Reset() {
		// Conditions are evaluated before Init, so only visible steps are initialized.
		// mInitialized is set last, so this first build raises no "Steps" change.
		// Emptying the list first drops the current step, so GoNext starts again from the first.
		mSimplePathModel.Steps.Clear();
		CheckCondition();
		foreach (IWizardStep step in mSimplePathModel) {
			step.Init(this);
		}
		mSimplePathModel.GoNext();
		mInitialized = true;
	}

	public void UpdateModelState() {
		CheckCondition();
	}

	public IEnumerator<IWizardStep> GetEnumerator() {
		return mSimplePathModel.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return mSimplePathModel.GetEnumerator();
	}

	void IConditionalStepIndexer.Add(IWizardStep step) {
		((IConditionalStepIndexer) this).Add(step, null);
	}

	void IConditionalStepIndexer.Add(IWizardStep step, ConditionalStepCallback callback) {
		ThrowHelper.CheckArgumentNull(step, "step");
		// The cap of 64 matches the bits in the long mask, one bit per registered pair.
		if (mStepPairs.Count >= 64) {
			throw new ArgumentException("ConditionalSimplePath can only support 64 steps at most");
		}
		mStepPairs.Add(new ConditionalStepPair(step, callback));
	}

	void IConditionalStepIndexer.Remove(IWizardStep step) {
		int index = mStepPairs.FindIndex(delegate(ConditionalStepPair pair) {
			return pair.mStep == step;
		});
		if (index >= 0) {
			mStepPairs.RemoveAt(index);
		}
		// The step also leaves the current visible list at once, without the conditions being run
		// again.
		mSimplePathModel.Steps.Remove(step);
	}

	/// <summary>
	/// Returns this path itself, which exposes the explicitly implemented Add and Remove.
	/// </summary>
	public IConditionalStepIndexer Steps {
		get {
			return this;
		}
	}

	private void ContextValueChangedHandler(object sender, WizardPropertyChangedEventArgs args) {
		// Changes that arrive before Reset are ignored, since Reset runs the first evaluation
		// itself.
		if (mInitialized) {
		  CheckCondition();
		}
	}

	void CheckCondition() {
		if (mStepPairs == null) {
			return;
		}
		// The old mask is kept to detect a change. Example: with three pairs where the first and
		// third pass, the mask is 0b101 = 5; if the second's condition turns true, the mask
		// becomes 7 and "Steps" is raised.
		long currentMask = mMaskMap;
		mMaskMap = 0;
		IWizardStep saveCurrentStep = null;
		if (mSimplePathModel.CurrentStep != null) {
		    saveCurrentStep = mSimplePathModel.CurrentStep;
		}
		mSimplePathModel.Steps.Clear();
		long mask = 1;
		foreach (ConditionalStepPair pair in mStepPairs) {
			if (pair.mCallback == null || pair.mCallback(this, pair.mStep)) {
				mSimplePathModel.Steps.Add(pair.mStep);
				mMaskMap |= mask;
			}
			mask <<= 1;
		}
		if (mInitialized && currentMask != mMaskMap) {
			mSimplePathModel.InvokePropertyChanged(new WizardPropertyChangedEventArgs("Steps"));
		}
		// The previous current step is restored only if it is still in the rebuilt list.
		if (saveCurrentStep != null) {
			if (mSimplePathModel.Steps.Contains(saveCurrentStep)) {
				mSimplePathModel.CurrentStep = saveCurrentStep;
			}
		}

	}

///////////////////////////////////////////////////////////
////    IDisposable
///////////////////////////////////////////////////////////	

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();

			// dispose steps
			foreach (ConditionalStepPair pair in mStepPairs) {
				if (pair.mStep != null) {
					pair.mStep.Dispose();
				}
			}
			mStepPairs.Clear();
			mSimplePathModel.Steps.Clear();
			mSimplePathModel.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
	}

}
}

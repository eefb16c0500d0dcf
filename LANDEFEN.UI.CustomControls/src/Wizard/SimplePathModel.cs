/*
 * Drives a wizard over an ordered list of steps held in a SelectionList, whose selected item is
 * the current step. Reset runs Init on every step and selects the first step not marked
 * BypassMeOnGoNext. GoNext skips bypassed steps, while GoPrevious moves back one position
 * regardless of that flag. Every assignment to CurrentStep calls Prepare on the new step and
 * raises four PropertyChanged notifications through the handler list inherited from Component;
 * steps can raise more through InvokePropertyChanged.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls.Wizard
{
	/// <summary>
	/// 最简单的向导模型,通过Steps属性中设置向导步骤.
	/// </summary>
	public class SimplePathModel : System.ComponentModel.Component, IWizardModel
	{
		#region Constuctor

		public SimplePathModel()
		{
			InitializeComponent();
			InitData();
		}

		public SimplePathModel(System.ComponentModel.IContainer container)
		{
			// The model is registered with the given container before its own components container
			// is created.
			container.Add(this);
			InitializeComponent();
			InitData();
		}

        #region Common Events

        public event WizardPropertyChangedEventHandler PropertyChanged
        {
            add { Events.AddHandler(msPropertyChangedEvent, value); }
            remove { Events.RemoveHandler(msPropertyChangedEvent, value); }
        }

        #endregion

        #endregion

		#region Methods

		#region IWizardModel Members
		
		/// <summary>
		/// These string values are what listeners receive in PropertyChanged, for example
		/// "IsLastStep" for AtLastStep.
		/// </summary>
		public const string kSteps = "Steps";
		public const string kContext = "Context";
		public const string kCurrentStep = "CurrentStep";
		public const string kAtLastStep = "IsLastStep";
		public const string kAtFirstStep = "IsFirstStep";
		public const string kIsComplete = "IsComplete";

		public WizardContext Context
		{
			get
			{
				// Created on first read, so after a null assignment the next read returns a new
				// empty context.
				if (mContext == null)
				{
					mContext = new WizardContext();
				}
				return mContext;
			}
			set
			{
				mContext = value;
                OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kContext));
			}
		}

		public IWizardStep CurrentStep
		{
			get
			{
				return mSteps.SelectedItem;
			}

			set
			{
				// A null step is rejected, and Prepare runs before the step is selected. All four
				// notifications fire even when the same step is assigned again.
				ThrowHelper.CheckArgumentNull(value, SimplePathModel.kCurrentStep);
				value.Prepare();
				mSteps.SelectedItem = value;
                OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kCurrentStep));
                OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kAtLastStep));
                OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kAtFirstStep));
                OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kIsComplete));
			}
		}

		public void Reset()
		{
			foreach (IWizardStep step in this)
			{
				step.Init(this);
			}

			// Example: with steps A (bypassed), B and C, Reset makes B current. If every step is
			// bypassed, it falls back to GoNext.
			foreach (IWizardStep step in mSteps)
			{
				if (!step.BypassMeOnGoNext)
				{
					CurrentStep = step;
					return;
				}
			}

			GoNext();
		}

		public bool AtLastStep
		{
			get
			{
				return mSteps.SelectedIndex == mSteps.Count - 1;
			}
		}

		public bool AtFirstStep
		{
			get
			{
				return mSteps.SelectedIndex == 0;
			}
		}

		public void GoNext()
		{
			if (!AtLastStep)
			{
				// 避开被跳步骤
				IWizardStep nextStep = FindNextStep();
				if (nextStep == null)
				{
					return;
				}

				CurrentStep = nextStep;
			}
		}

		private IWizardStep FindNextStep()
		{
			IWizardStep ret = null;

			// Scans forward from the step after the current one. Example: at index 0, with step 1
			// bypassed and step 2 not, step 2 is returned. Reaching the end of the list throws
			// WizardModelErrorException rather than returning null.
			int index = mSteps.SelectedIndex + 1;
			while (index < mSteps.Count)
			{
				IWizardStep step = mSteps[index];
				if (step.BypassMeOnGoNext)
				{
					// 跳过该步骤
					index++;
					continue;
				}

				ret = step;
				break;
			}

			if (index == mSteps.Count)
			{
				// 找不到下一步骤
				throw new WizardModelErrorException("Cannot find a valid next step.");
			}

			return ret;
		}

		public void GoPrevious()
		{
			if (!AtFirstStep)
			{
				// Goes back exactly one position, even onto a step that GoNext would bypass.
				CurrentStep = mSteps[mSteps.SelectedIndex - 1];
			}
		}

		public virtual bool IsComplete
		{
			get
			{
				// The base model always reports true; it is virtual so subclasses can report their
				// own completion state.
				return true;
			}
		}

		/// <summary>
		/// Re-sends the four state notifications without changing the current step.
		/// </summary>
		public void UpdateModelState()
		{
            OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kCurrentStep));
            OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kAtFirstStep));
            OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kAtLastStep));
            OnPropertyChanged(new WizardPropertyChangedEventArgs(SimplePathModel.kIsComplete));
		}

		#endregion

        #region IEnumerable<IWizardStep> Members

        public IEnumerator<IWizardStep> GetEnumerator()
        {
            return mSteps.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return mSteps.GetEnumerator();
        }

        #endregion

        #endregion

		#region Properties

		public IList<IWizardStep> Steps
		{
			get { return mSteps; }
		}

		#endregion

		#region Members

		#region Fields

		private SelectionList<IWizardStep> mSteps;
		private WizardContext mContext;

        #endregion

        #endregion

        #region Utilities

        private static readonly object msPropertyChangedEvent = new object();

        /// <summary>
        /// 提供Step触发属性改变事件的方法
        /// </summary>
        /// <param name="args"></param>
		public void InvokePropertyChanged(WizardPropertyChangedEventArgs args)
        {
            OnPropertyChanged(args);
        }

        private void OnPropertyChanged(WizardPropertyChangedEventArgs args)
        {
            // Events is the handler list inherited from Component, and the static key gives this
            // event one entry in it.
            WizardPropertyChangedEventHandler handler = Events[msPropertyChangedEvent] as WizardPropertyChangedEventHandler;
            if (handler != null)
            {
                handler(this, args);
            }
        }

		private void InitData()
		{
			mSteps = new SelectionList<IWizardStep>();
		}

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Both constructors create components through InitializeComponent, so Dispose(true)
            // disposes every step and drops the context.
            if (disposing && (components != null))
            {
                components.Dispose();
                foreach(IWizardStep step in mSteps)
                {
                    step.Dispose();
                }

                mContext = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 必需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
        }
		#endregion
	}
}

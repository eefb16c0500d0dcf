/*
 * Tests the wizard models and WizardForm using a Step whose validation and bypass are set through
 * fields, and a context with two stored values. The form test drives the modal dialog from a
 * timer, which performs one user action per tick and records the step shown afterwards. The path
 * test checks that conditional steps follow the context and that bypassed steps are skipped going
 * forward only. The last test checks that Reset returns each model to its first step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;
using Xunit;

namespace LANDEFEN.Tests
{
	public class WizardTests
	{
		/// <summary>
		/// Validate returns Valid so a test can block Next, and BypassMeOnGoNext returns Bypass so
		/// a path skips the step when moving forward.
		/// </summary>
		class Step : APanelWizardStep
		{
			public bool Valid = true, Bypass;
			public Step(string name) { StepName = name; }
			public override bool Validate(IWin32Window owner) { return Valid; }
			public override bool BypassMeOnGoNext { get { return Bypass; } }
		}

		class LayerContext : WizardContext
		{
			public string Name { get { return (string)GetObject("Name", ""); } set { SetObject("Name", value, true); } }
			public bool Printable { get { return (bool)GetObject("Printable", false); } set { SetObject("Printable", value); } }
		}

		[Fact]
		public void NextChecksTheStepAndFinishSavesTheContext()
		{
			// Name starts invalid, so the first Next and the click on Done must both leave it
			// current.
			Step name = new Step("Name") { Valid = false }, kind = new Step("Kind"), done = new Step("Done");
			SimplePathModel model = new SimplePathModel { Context = new LayerContext() };
			foreach (Step step in new[] { name, kind, done })
				model.Steps.Add(step);
			List<string> seen = new List<string>();
			using (Form owner = new Form())
			using (ControlDefaults.Install(owner))
			using (WizardForm wizard = new WizardForm(model))
			{
				owner.Show();
				Func<string, Button> button = n => UserInput.Find<Button>(wizard, n);
				// Each tick is one thing the user does; what the wizard then shows is kept.
				Action[] user =
				{
					() => button("mNextButton").PerformClick(),
					() => UserInput.Mouse(UserInput.Find<Control>(wizard, "Done"), "Click", MouseButtons.Left, 10, 10),
					() => { name.Valid = true; button("mNextButton").PerformClick(); },
					() => button("mBackButton").PerformClick(),
					() => UserInput.Mouse(UserInput.Find<Control>(wizard, "Done"), "Click", MouseButtons.Left, 10, 10),
					() => { ((LayerContext)model.Context).Name = "Plan"; button("mFinishButton").PerformClick(); },
				};
				// ShowWizard blocks in a modal loop, and the WinForms Timer ticks on the UI thread
				// inside it, so the actions run while the dialog is open.
				int tick = 0;
				Timer timer = new Timer { Interval = 150 };
				timer.Tick += delegate
				{
					// If all actions have run and the dialog is still open, it is cancelled, so
					// ShowWizard returns Cancel and the assert fails rather than hangs.
					if (tick == user.Length)
					{
						// Finish should have closed it; if not, the wizard is cancelled here.
						timer.Stop();
						wizard.DialogResult = DialogResult.Cancel;
						return;
					}
					user[tick++]();
					// A disabled Next button marks the last step with " (last)".
					seen.Add(model.CurrentStep.StepName + (button("mNextButton").Enabled ? "" : " (last)"));
				};
				timer.Start();
				Assert.Equal(DialogResult.OK, wizard.ShowWizard(owner));
				timer.Dispose();
				Assert.Equal("Plan", CustomControlDefaults.Manager.GetDefault("WizardContextCategory", typeof(LayerContext), "Name", null));
			}
			// Trace: the blocked Next and the blocked click both leave Name; once valid, Next
			// gives Kind and Back gives Name; the click gives Done; Finish keeps Done.
			Assert.Equal(new[] { "Name", "Name", "Kind", "Name", "Done (last)", "Done (last)" }, seen);
		}

		[Fact]
		public void ConditionalStepsFollowTheContextAndBypassedStepsAreSkipped()
		{
			LayerContext context = new LayerContext();
			Step name = new Step("Name"), print = new Step("Print"), skip = new Step("Skip") { Bypass = true }, done = new Step("Done");
			ConditionalSimplePath path = new ConditionalSimplePath { AutoCheck = true, Context = context };
			path.Steps.Add(name);
			path.Steps.Add(print, (model, step) => context.Printable);
			path.Steps.Add(skip);
			path.Steps.Add(done);
			List<string> changes = new List<string>();
			path.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

			path.Reset();
			// Print is left out while Printable is false, but the bypassed Skip is still listed.
			Assert.Equal(new[] { "Name", "Skip", "Done" }, path.Select(s => s.StepName));
			context.Printable = true;
			Assert.Equal(new[] { "Name", "Print", "Skip", "Done" }, path.Select(s => s.StepName));
			Assert.Contains("Steps", changes);
			Assert.Same(name, path.CurrentStep);

			// From Name, Next goes to Print, then past the bypassed Skip to Done.
			path.GoNext();
			path.GoNext();
			Assert.Same(done, path.CurrentStep);
			// Going back lands on Skip, so bypass applies only when moving forward.
			path.GoPrevious();
			Assert.Same(skip, path.CurrentStep);
			// With only bypassed steps ahead there is nowhere to go.
			done.Bypass = true;
			// Back at Print, both later steps are bypassed, so GoNext throws.
			path.GoPrevious();
			Assert.Throws<WizardModelErrorException>(() => path.GoNext());
		}

		[Fact]
		public void AWizardShownAgainStartsAtItsFirstStep()
		{
			// The wizard form resets its model on every show.
			SimplePathModel simple = new SimplePathModel();
			ConditionalSimplePath conditional = new ConditionalSimplePath();
			foreach (string name in new[] { "Name", "Kind", "Done" })
			{
				simple.Steps.Add(new Step(name));
				conditional.Steps.Add(new Step(name));
			}
			// Both model kinds must behave alike after a Reset that follows a GoNext.
			foreach (IWizardModel model in new IWizardModel[] { simple, conditional })
			{
				model.Reset();
				model.GoNext();
				model.Reset();
				Assert.Equal("Name", model.CurrentStep.StepName);
			}
		}
	}
}

/*
 * Builds an editable UI for a Properties object, and also holds a sample Properties subclass and a
 * combo-box item type. PropertiesUIPanel asks UIManager to generate controls from its Properties
 * and rebuilds them from scratch whenever that object is replaced. PropertiesForm hosts the panel.
 * In modal mode it edits a clone and copies it back into the original through Commit only on OK;
 * otherwise the panel is given the original object itself. The form also listens for scene events
 * and closes itself on an OpenPartID event. Two debug actions open the sample preferences in each
 * mode.
 */
namespace LANDEFEN.UI.UILib
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using LANDEFEN.CoreApi;
	using LANDEFEN.AppApi;
	using LANDEFEN.MathLib;

	using LANDEFEN.UI.CustomControls;

	/// <summary>
	/// Basic Preferences.
	/// </summary>
	internal class DummyPrefs: Properties
	{
		public DummyPrefs(bool live): base(live)
		{
			ID = "Preferences.Gerenal.Dummy";
			UIName = StringTable.GetString("DummyPreferences");
		}

		#region Properties
		private float mFoo;
		[FloatProperty(UIName="Resource.UI.UILib.Foo",StoreInDefaults=true,MinValue=0,MaxValue=1,Increment=.01f,DecimalPlaces=0,UnitsName="Percentage")]
		public float Foo
		{
			get { return mFoo; }
			set { mFoo = value; Invalidate("Foo"); }
		}

		private float mHeight = 10;
		[FloatProperty(UIName="Resource.UI.UILib.Height",StoreInDefaults=true,MinValue=0,MaxValue=1000,Increment=.1f,DecimalPlaces=2,UnitsName="Meters")]
		public float Height
		{
			get { return mHeight; }
			set { mHeight = value; Invalidate("Height"); }
		}

		private float mAngle;
		/// <summary>
		/// The range is one full turn, 0 to about 6.2832 radians, and each increment of π/180
		/// (about 0.01745) is one degree.
		/// </summary>
		[FloatProperty(UIName="Resource.UI.UILib.Angle",StoreInDefaults=true,MinValue=0,MaxValue=(float)Math.PI*2,Increment=(float)Math.PI/180,DecimalPlaces=2,UnitsName="Radians")]
		public float Angle
		{
			get { return mAngle; }
			set { mAngle = value; Invalidate("Angle"); }
		}

		private int mBar=1;
		[IntProperty(UIName="Resource.UI.UILib.Bar",StoreInDefaults=true,MinValue=-42,MaxValue=42)]
		public int Bar
		{
			get { return mBar; }
			set { mBar = value; Invalidate("Bar"); }
		}

		private bool mBazzle=true;
		[BoolProperty(UIName="Resource.UI.UILib.Bazzle",StoreInDefaults=true)]
		public bool Bazzle
		{
			get { return mBazzle; }
			// Turning Bazzle off disables the Angle control through SetEnabled, so Angle can be
			// edited only while Bazzle is true, which is the default.
			set { mBazzle = value; Invalidate("Bazzle"); SetEnabled("Angle",mBazzle); }
		}
		
		private FColor mColor = new FColor(System.Drawing.Color.Red);
		[ColorProperty(UIName="Resource.UI.UILib.Color", StoreInDefaults=true)]
		public FColor Color
		{
			get { return mColor; }
			set { mColor = value; Invalidate("Color"); }
		}

		private string mName="Alex";
		[StringProperty(UIName="Resource.UI.UILib.Name",StoreInDefaults=true)]
		public string Name
		{
			get { return mName; }
			set { mName = value; Invalidate("Name"); }
		}

		private string mFile="";
		[FilenameProperty(UIName="Resource.UI.UILib.File",StoreInDefaults=true)]
		public string File
		{
			get { return mFile; }
			set { mFile = value; Invalidate("File"); }
		}
	#endregion
	}

	/// <summary>
	/// This is a panel containing the UI for a Properties object
	/// </summary>
	public class PropertiesUIPanel: AutoLayoutPanel
	{
		private AutoLayoutPanel mUI;
		private Properties mProperties;
		public PropertiesUIPanel(Properties prefs): base(AutoLayoutPanelStyle.Column)
		{
			mProperties = prefs;
			BuildUI();
		}

		/// <summary>
		/// Take care of disposing any UI.  Create new UI for changed Preferences;
		/// </summary>
		private void BuildUI()
		{
			// Painting is frozen while the old controls are swapped out, and it is unfrozen on
			// both exit paths.
			FreezePainting=true;
			// The old generated panel is detached before it is disposed, so the panel never holds
			// a disposed child.
			Controls.Remove(mUI);
			if (mUI!=null)
			{
				mUI.Dispose();
				mUI = null;
			}

			// A null Properties leaves the panel empty, with no generated UI.
			if (mProperties==null)
			{
				FreezePainting=false;
				return;
			}

			mUI = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
			mUI.Scrollable=true;
			UIManager.GenerateUI(mUI,mProperties);
			// The new panel is sized to the client area before it is docked, so it starts at full
			// size.
			mUI.Size = ClientSize;
			AddControlLeftRightTopBottom(mUI);

			FreezePainting=false;
		}

		public Properties Properties
		{
			get {return mProperties; }
			set
			{
				// Every assignment discards the current controls and regenerates them for the new
				// object.
				mProperties = value;
				BuildUI();
			}
		}

		internal int TotalHeight
		{
			// This reads the generated panel, which exists only after a non-null Properties has
			// been built.
			get { return mUI.TotalGridHeight; }
		}
	}

	/// <summary>
	/// This is a Form run a set of preferences. If the preferences are modal, then the OK and 
	/// Cancel buttons are shown
	/// </summary>
	public class PropertiesForm: SmartForm
	{
		private AutoLayoutPanel mPanel;
		private PropertiesUIPanel mUIPanel;
		private bool mModal;
		private Properties mPrefs;

		public PropertiesForm(Properties prefs, bool modal)
		{
			mModal=modal;

			// Only modal mode edits a copy, while mPrefs keeps the original so that OK can commit
			// into it.
			Properties clone = prefs;
			mPrefs = prefs;
			if (mModal)
			{
				clone = (Properties)clone.Clone();
			}

			mUIPanel = new PropertiesUIPanel(clone);
			// mPanel starts as the UI panel. AddOKCancel then replaces it with a wrapper, so it
			// must run before mPanel is added to Controls.
			mPanel = mUIPanel;

			if (mModal) AddOKCancel();

			Name=prefs.ID;
			Text=prefs.UIName;
			Owner = App.TopLevelForm;

			// Anchoring on all four sides makes the panel follow the form when ClientSize is set
			// below.
			mPanel.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			mPanel.Location = new Point(0,0);
			mPanel.Size = ClientSize;
			Controls.Add(mPanel);
			ClientSize = new System.Drawing.Size(UIInfo.ParamPanelWidth, 600);

			LANDEFEN.CoreApi.Core.Scene.SceneEvent += new LANDEFEN.CoreApi.SceneEventHandler(CloseHandler);
		}

		/// <summary>
		/// Clue-in when in modal mode
		/// </summary>
		private void AddOKCancel()
		{
			PushButton okButton = new PushButton();
			okButton.Text = StringTable.GetString("OK");
            okButton.IsDefault = true;
			okButton.Click +=new EventHandler(OKHandler);

			PushButton cancelButton = new PushButton();
			cancelButton.Text = StringTable.GetString("Cancel");
			cancelButton.Click +=new EventHandler(CancelHandler);

			V12Label skipLeft = new V12Label();
			V12Label skipRight = new V12Label();
			AutoLayoutPanel okCancelPanel = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
			// Four equal quarters with blank labels at each end place the two buttons in the
			// middle half of the row.
			okCancelPanel.Append(new Control[]{skipLeft,okButton,cancelButton,skipRight},new float[]{.25f,.25f,.25f,.25f});

			AutoLayoutPanel oldPanel = mPanel;
			mPanel = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
			mPanel.AppendOnBottom(okCancelPanel);
			// The OK/Cancel row sits at the bottom, and the original panel fills the space that
			// remains.
			mPanel.AddControlLeftRightTopBottom(oldPanel);
		}
		/// <summary>
		/// Handle OK
		/// </summary>
		private void OKHandler(object sender, EventArgs args)
		{
			DialogResult=DialogResult.OK;
			// This copies the edited clone into the original object. Cancel skips this step, so
			// its edits are dropped.
			mPrefs.Commit(mUIPanel.Properties);
			Close();
		}
		/// <summary>
		/// Handle Cancel
		/// </summary>
		private void CancelHandler(object sender, EventArgs args)
		{
			DialogResult=DialogResult.Cancel;
			Close();
		}
		/// <summary>
		/// Deal with scene events... if a Form is closed because of a Scene event, then we're in trouble.
		/// </summary>
		private void CloseHandler(object source, LANDEFEN.CoreApi.SceneEventArgs e)
		{
			// Catch "OpenPartID" Message
			if (e.Type==LANDEFEN.CoreApi.SceneEventArgs.EventType.OpenPartID)
			{
				// On OpenPartID the form commits the object shown in the panel and closes, without
				// going through OK or Cancel.
				mUIPanel.Properties.Commit(mUIPanel.Properties);
				Close();
			}
		}

		#region Actions
		[ActionDesc(ID="Action.Prefs.Test",UIName="Test Properties",Description="Test Properties",CategoryID="Category.Actions.Debug",Public=false)]
		internal static void TestPrefs()
		{
			// Debug action that shows the sample preferences modelessly, so edits go straight to
			// the live object.
			Properties prefs = new DummyPrefs(true);
			PropertiesForm form = new PropertiesForm(prefs,false);
			form.Show();
		}
		[ActionDesc(ID="Action.Prefs.ModalTest",UIName="Test Modal Properties",Description="Test Modal Properties",CategoryID="Category.Actions.Debug",Public=false)]
		internal static void TestModalPrefs()
		{
			// Debug action that shows the sample preferences as a dialog, which edits a clone
			// behind OK and Cancel.
			Properties prefs = new DummyPrefs(true);
			PropertiesForm form = new PropertiesForm(prefs,true);
			form.ShowDialog();
		}
		#endregion
	}

	/// <summary>
	/// Combo-box item that pairs a value with its display label. ToString returns the label, so the
	/// list shows the label.
	/// </summary>
	public class OptionValue: LANDEFEN.UI.CustomControls.CommonComboBoxItem
	{
		private object mObject;
		private string mLabel;

		/// <summary>
		/// The base constructor takes the label first and the value second, the reverse of this
		/// constructor's order.
		/// </summary>
		public OptionValue(object value, string label):base(label,value)
		{
			mObject = value;
			mLabel = label;
		}

		public override string ToString()
		{
			return mLabel;
		}

		public object Value
		{
			get { return mObject; }
		}
		public string Label
		{
			get { return mLabel; }
		}
	}
}

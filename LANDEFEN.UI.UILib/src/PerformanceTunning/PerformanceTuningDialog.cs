using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    /// <summary>
    /// The performance tuning dialog. It hosts the pack layers page and the optimize style display
    /// page side by side and combines their expected improvements into one value for the active
    /// document, which the status bar shows. One instance serves the whole session: closing the
    /// dialog only hides it, so its pages keep tracking the document and the status bar keeps its
    /// subscription.
    /// </summary>
    public class PerformanceTuningDialog : Form
    {
        #region Member

        // The one instance, made on first use.
        private static PerformanceTuningDialog msDialogInstance;

        // Size of each page, as laid out in its resources.
        private static readonly Size kPageSize = new Size(460, 420);

        private PackLayersContentControl mPackLayersContentControl;
        private OptimizeStyleDisplayContentControl mOptimizeStyleDisplayContentControl;

        // The pages whose improvements make up the document's improvement.
        private IPerformanceImprovement[] mPages;

        // Expected improvement of the document, between 0 (fully tuned) and 1.
        private float mDocumentPerformanceImprovement;

        #endregion

        #region Constructor

        private PerformanceTuningDialog()
        {
            InitializeComponent();

            mPages = new IPerformanceImprovement[] { mPackLayersContentControl, mOptimizeStyleDisplayContentControl };
            foreach (IPerformanceImprovement page in mPages)
            {
                page.PerformanceImprovementChanged += new EventHandler(PagePerformanceImprovementChangedHandler);
            }
            mDocumentPerformanceImprovement = CalculateDocumentPerformanceImprovement();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The dialog of the session, made on first use.
        /// </summary>
        public static PerformanceTuningDialog DialogInstance
        {
            get
            {
                if (msDialogInstance == null)
                {
                    msDialogInstance = new PerformanceTuningDialog();
                }
                return msDialogInstance;
            }
        }

        /// <summary>
        /// The improvement the document can still gain, between 0 (fully tuned) and 1: the mean
        /// of the pages' improvements.
        /// </summary>
        public float DocumentPerformanceImprovement
        {
            get
            {
                return mDocumentPerformanceImprovement;
            }
        }

        /// <summary>
        /// Raised when DocumentPerformanceImprovement changes.
        /// </summary>
        public event EventHandler DocumentPerformanceImprovementChanged;

        #endregion

        #region Action

        /// <summary>
        /// Shows the dialog beside the main window, or brings it to the front when it is already
        /// shown.
        /// </summary>
        [ActionDesc(ID = "Action.Scene.PerformanceTuning.OpenPerformanceTuningDialog", UIName = "Resource.UI.UILib.PerformanceTunerButtonTipString", CategoryID = "Category.Actions.Scene")]
        public static void OpenPerformanceTuningDialog()
        {
            PerformanceTuningDialog dialog = DialogInstance;
            if (dialog.Visible)
            {
                dialog.Activate();
            }
            else
            {
                dialog.Show(App.TopLevelForm);
            }
            // Shown again, a hidden window keeps its old place in Mono's stacking, which can be
            // under the main window; Windows keeps an owned window above its owner.
            dialog.BringToFront();
        }

        #endregion

        #region Event Handle

        private void PagePerformanceImprovementChangedHandler(object sender, EventArgs e)
        {
            float improvement = CalculateDocumentPerformanceImprovement();
            if (mDocumentPerformanceImprovement != improvement)
            {
                mDocumentPerformanceImprovement = improvement;
                if (DocumentPerformanceImprovementChanged != null)
                {
                    DocumentPerformanceImprovementChanged(this, EventArgs.Empty);
                }
            }
        }

        private float CalculateDocumentPerformanceImprovement()
        {
            float sum = 0f;
            foreach (IPerformanceImprovement page in mPages)
            {
                sum += page.PerformanceImprovement;
            }
            return sum / mPages.Length;
        }

        /// <summary>
        /// The user closing the dialog hides it; it is disposed only with its owner.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        #endregion

        #region Initialize

        private void InitializeComponent()
        {
            mPackLayersContentControl = new PackLayersContentControl();
            mOptimizeStyleDisplayContentControl = new OptimizeStyleDisplayContentControl();
            SuspendLayout();
            // 
            // mPackLayersContentControl
            // 
            mPackLayersContentControl.Location = new Point(0, 0);
            mPackLayersContentControl.Size = kPageSize;
            mPackLayersContentControl.Name = "mPackLayersContentControl";
            // 
            // mOptimizeStyleDisplayContentControl
            // 
            mOptimizeStyleDisplayContentControl.Location = new Point(kPageSize.Width, 0);
            mOptimizeStyleDisplayContentControl.Size = kPageSize;
            mOptimizeStyleDisplayContentControl.Name = "mOptimizeStyleDisplayContentControl";
            // 
            // PerformanceTuningDialog
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(kPageSize.Width * 2, kPageSize.Height);
            Controls.Add(mPackLayersContentControl);
            Controls.Add(mOptimizeStyleDisplayContentControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PerformanceTuningDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringTable.GetString("PerformanceTunerButtonTipString");
            ResumeLayout(false);
        }

        #endregion
    }
}

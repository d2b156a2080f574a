/*
 * Progress window that runs the export it belongs to: on activation it passes its bar and label to
 * Connect.exe, which fills them from a worker thread and closes the window when done. A flag lets
 * exe run only once per showing, though Activated can fire again while the window is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisioShapeExporter
{
    public interface VPRunnable
    {
        /// <summary>
        /// Receives the dialog and its two controls and starts the work.
        /// </summary>
        bool exe(Form form, ProgressBar progressBar, Label progressLabel);
    }

    public class ExporterProgressDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label progressLabel;
        private System.ComponentModel.Container components = null;
        private Connect connect = null;
        /// <summary>
        /// True from the first activation until the window closes, so refocusing the dialog does
        /// not start a second export.
        /// </summary>
        private bool _lock = false;

        public ExporterProgressDialog(Connect con)
        {
            InitializeComponent();
            connect = con;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(15, 33);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(404, 24);
            this.progressBar.TabIndex = 0;
            // 
            // progressLabel
            // 
            this.progressLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressLabel.Location = new System.Drawing.Point(15, 15);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(404, 18);
            this.progressLabel.TabIndex = 1;
            // 
            // ExporterProgressDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(434, 72);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.progressBar);
            this.DockPadding.All = 15;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExporterProgressDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Visio Sent To DALMELIO Plugin";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ExporterProgressDialog_Closing);
            this.Load += new System.EventHandler(this.ExporterProgressDialog_Load);
            this.Activated += new System.EventHandler(this.ExporterProgressDialog_Activated);
            this.ResumeLayout(false);
        }

        private void ExporterProgressDialog_Load(object sender, System.EventArgs e)
        {
            this.TopMost = true;
        }

        private void ExporterProgressDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clearing the flag lets the next showing of this reused dialog start a new export.
            _lock = false;
            // Mono drops the deactivation of a dialog whose thread ends at once, and then raises
            // no Activated at the next showing; so the closing dialog is marked inactive here.
            Message deactivate = Message.Create(Handle, 0x0006 /* WM_ACTIVATE */, IntPtr.Zero, IntPtr.Zero);
            WndProc(ref deactivate);
        }

        private void ExporterProgressDialog_Activated(object sender, System.EventArgs e)
        {
            if (!_lock)
            {
                _lock = true;
                connect.exe(this, progressBar, progressLabel);
            }
        }
    }
}

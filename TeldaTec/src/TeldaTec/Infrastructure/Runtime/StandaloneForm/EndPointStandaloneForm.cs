/*
 * Keeps the in-session integrator window in the notification area. Closing or minimizing only
 * hides the window and shows a balloon tip, and only the tray menu's exit item ends the message
 * loop. NotifyNewOutput prepends time-stamped lines to the log box from any thread, unless the
 * hide-logs checkbox is checked; that checkbox also switches the window between two fixed sizes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaTec.Infrastructure.Runtime.StandaloneForm
{
    public partial class EndPointStandaloneForm : Form
    {
        /// <summary>
        /// Set only by the exit menu item; while false, FormClosing cancels every close, including
        /// Alt+F4, and hides the form instead.
        /// </summary>
        private bool _allowExitApp;

        public EndPointStandaloneForm()
        {
            InitializeComponent();

            notifyIcon1.ShowBalloonTip(5000, "ZalraVo", "Integrator pracuje w sesji użytkownika - wyłączenie aplikacji lub wylogowanie użytkownika spowodowuje zatrzymanie integracji", ToolTipIcon.Info);
        }

        /// <summary>
        /// May be called from external service threads; Invoke marshals the update to the UI thread
        /// and blocks the caller until the text is set.
        /// </summary>
        public void NotifyNewOutput(string output)
        {
            // Output arriving while logs are hidden is dropped, not buffered, so it never appears
            // later.
            if (hideLogsCheckBox.Checked)
                return;
            
            Action appendText = () =>
            {
                var text = logTextBox.Text;
                var maxLen = 10000;
                // New lines are prepended, so cutting to the first 10000 characters keeps the
                // newest history; for example, 12000 characters shrink to 10000, dropping the
                // oldest 2000.
                if (text.Length > maxLen)
                    text = text.Substring(0, maxLen);

                logTextBox.Text = String.Format("{0}:", System.DateTime.Now)+ output + System.Environment.NewLine + text;
            };

            if (this.InvokeRequired)
            {
                Invoke(appendText);
            }
            else
            {
                appendText();
            }


        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _allowExitApp = true;
            // Mono's NotifyIcon does not join the form's components, so nothing else disposes it; left to
            // the finalizer at exit, it keeps the process from ending.
            notifyIcon1.Dispose();
            Application.Exit();
        }

        private void showToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Show();
        }

        private void EndPointStandaloneForm_Move(object sender, EventArgs e)
        {
            // A minimize is turned into a hide, so the tray icon becomes the way back to the
            // window.
            if (WindowState == FormWindowState.Minimized)
            {
                HideForm();
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Show();
            Activate();
        }

        private void EndPointStandaloneForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_allowExitApp)
            {
                // hide: also work with alt+f4
                Hide();
            
                notifyIcon1.ShowBalloonTip(1000, "ZalraVo", "Integracja  pracuje w tle", ToolTipIcon.Info);

                e.Cancel = true;
            }
        }

        private void hideBtn_Click(object sender, EventArgs e)
        {
            HideForm();
        }

        private void HideForm()
        {

            this.Hide();
            notifyIcon1.ShowBalloonTip(1000, "ZalraVo", "Integracja pracuje w tle", ToolTipIcon.Info);
        }

        private void hideLogsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (hideLogsCheckBox.Checked)
            {
                this.logTextBox.Visible = false;
                // The two fixed heights show or remove the room the anchored log box stretches
                // into.
                this.Size = new System.Drawing.Size(500, 175);      
            }
            else
            {
                this.logTextBox.Visible = true;
                this.Size = new System.Drawing.Size(500, 440);                 
            }

            
        }
    }
}

/*
 * Shows a prompt window that polls the fingerprint reader every 500 ms while it is visible, asking
 * for the format set by SetTipoFMD. The first non-null capture is stored Base64-encoded in the
 * shared context's HashDigital, and the window then closes itself.
 */
using System;
using System.Windows.Forms;

namespace Dravilor.Biometria.FingerPrint
{
    public class FormLeitor : Form
    {
        private DravilorBiometriaContext contexto;
        private Timer timer = new Timer() { Interval = 500 };
        /// <summary>
        /// Until SetTipoFMD is called, the reader is asked for an empty format string.
        /// </summary>
        private string tipoFMD = string.Empty;

        public FormLeitor(DravilorBiometriaContext contexto, string leitor)
        {
            this.contexto = contexto;
            Text = "Dravilor Biometria - " + leitor;
            Controls.Add(new Label() { Text = "Coloque o dedo no leitor.", Dock = DockStyle.Fill });
            timer.Tick += new EventHandler(timer_Tick);
            VisibleChanged += new EventHandler(FormLeitor_VisibleChanged);
        }

        public void SetTipoFMD(string tipoFMD)
        {
            this.tipoFMD = tipoFMD;
        }

        public void SetActivate()
        {
            Activate();
        }

        void FormLeitor_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the form stops the timer, so capture attempts happen only while the prompt is
            // shown.
            timer.Enabled = Visible;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            byte[] template = Leitor.Capturar(tipoFMD);
            // A null result leaves the form open, and the next tick tries again.
            if (template == null)
                return;
            contexto.HashDigital = Convert.ToBase64String(template);
            Close();
        }
    }
}

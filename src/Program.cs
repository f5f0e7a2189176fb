/*
 * Starts the Windows Forms message loop on an STA thread, driven by a new
 * DravilorBiometriaContext.
 */
using System;
using System.Windows.Forms;

namespace Dravilor.Biometria
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new DravilorBiometriaContext());
        }
    }
}

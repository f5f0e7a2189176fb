// Stand-in for the Griaule, DigitalPersona and BioFlex readers and their SDKs: the finger on the reader is the file named by LEITOR_DIGITAL.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Dravilor.Biometria.FingerPrint
{
    public static class Leitor
    {
        public static byte[] Capturar(string tipoFMD)
        {
            string dedo = Environment.GetEnvironmentVariable("LEITOR_DIGITAL");
            if (!File.Exists(dedo))
                return null;
            return Encoding.ASCII.GetBytes(tipoFMD).Concat(File.ReadAllBytes(dedo)).ToArray();
        }
    }
}

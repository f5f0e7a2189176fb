/*
 * Reader window whose title names DigitalPersona; all capture behavior comes from FormLeitor.
 */
namespace Dravilor.Biometria.FingerPrint
{
    public class FormDigitalPersona : FormLeitor
    {
        public FormDigitalPersona(DravilorBiometriaContext contexto) : base(contexto, "DigitalPersona")
        {
        }
    }
}

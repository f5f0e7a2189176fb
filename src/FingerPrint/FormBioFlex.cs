/*
 * Reader window whose title names BioFlex; all capture behavior comes from FormLeitor.
 */
namespace Dravilor.Biometria.FingerPrint
{
    public class FormBioFlex : FormLeitor
    {
        public FormBioFlex(DravilorBiometriaContext contexto) : base(contexto, "BioFlex")
        {
        }
    }
}

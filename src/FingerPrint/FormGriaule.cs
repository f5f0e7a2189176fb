/*
 * Reader window whose title names Griaule; all capture behavior comes from FormLeitor.
 */
namespace Dravilor.Biometria.FingerPrint
{
    public class FormGriaule : FormLeitor
    {
        public FormGriaule(DravilorBiometriaContext contexto) : base(contexto, "Griaule")
        {
        }
    }
}

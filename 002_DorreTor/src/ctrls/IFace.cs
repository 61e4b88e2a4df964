/*
 * Declares IFace, an interface whose only member is the parameterless Source method.
 */
namespace DorreTor.ctrls
{
    public interface IFace
    {
        void Source();
    }
}

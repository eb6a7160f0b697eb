/*
 * Three rotate modes numbered zero to two, Tangent being the default.
 */
namespace Spine
{
    public enum RotateMode
    {
        Tangent, Chain, ChainScale
    }
}

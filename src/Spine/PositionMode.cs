/*
 * Two position modes: Fixed is zero and default, Percent is one.
 */
namespace Spine
{
    public enum PositionMode
    {
        Fixed, Percent
    }
}

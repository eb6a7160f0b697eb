/*
 * Three spacing modes numbered zero to two, Length being the default.
 */
namespace Spine
{
    public enum SpacingMode
    {
        Length, Fixed, Percent
    }
}

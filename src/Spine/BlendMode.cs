/*
 * Four blend modes in lowercase, with normal as zero and default.
 */
namespace Spine
{
    public enum BlendMode
    {
        normal,
        additive,
        multiply,
        screen
    }
}

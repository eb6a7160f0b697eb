/*
 * Lists five attachment kinds, numbered implicitly from Region as zero.
 */
namespace Spine
{
    public enum AttachmentType
    {
        Region,
        Boundingbox,
        Mesh,
        Linkedmesh,
        Path
    }
}

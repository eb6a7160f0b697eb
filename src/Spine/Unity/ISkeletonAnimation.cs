/*
 * Skeleton animation contract that exposes a skeleton, a LateUpdate method and three bone events,
 * and passes itself to each handler.
 */
namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate (ISkeletonAnimation skeletonRenderer);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;

        void LateUpdate();
        Skeleton Skeleton { get; }
    }
}

// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn or heard): members
// of the core classes that the game calls and the core files do not declare.
namespace UnityEngine
{
    public partial class Transform
    {
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }
}

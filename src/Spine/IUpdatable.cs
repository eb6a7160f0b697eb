/*
 * Single-method contract for objects that can be told to update.
 */
namespace Spine
{
    public interface IUpdatable
    {
        void Update();
    }
}

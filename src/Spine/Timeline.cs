/*
 * Contract that applies itself to a skeleton from lastTime to time, adding to an event list and
 * taking an alpha.
 */
namespace Spine
{
    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
    }
}

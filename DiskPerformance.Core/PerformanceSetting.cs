/*
 * A disk's caching choice; Undefined, value zero, is what an unset field holds.
 */
namespace Core
{
    public enum PerformanceSetting
    {
        Undefined,
        BetterPerformance,
        QuickerRemoval
    }
}

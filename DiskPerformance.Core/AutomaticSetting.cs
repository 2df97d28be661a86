/*
 * Choices for automatically handling a disk, stored by name in IAutomaticPerformanceSettings.
 */
namespace Core
{
    public enum AutomaticSetting
    {
        Ask,
        Ignore,
        BetterPerformance,
        QuickerRemoval
    }
}

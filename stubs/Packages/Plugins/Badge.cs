// Stand-in for the Xam.Plugin.Badge package (not served here): the launcher badge is a count kept
// in memory (BadgeImplementation.Count).
using Plugin.Badge.Abstractions;

namespace Plugin.Badge.Abstractions
{
    public interface IBadge
    {
        void SetBadge(int badgeNumber, string title = null);
        void ClearBadge();
    }
}

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static IBadge Current { get; } = new BadgeImplementation();
    }

    public class BadgeImplementation : IBadge
    {
        /// <summary>
        /// The number the badge shows; 0 when cleared.
        /// </summary>
        public static int Count { get; private set; }

        public void SetBadge(int badgeNumber, string title = null) => Count = badgeNumber;

        public void ClearBadge() => Count = 0;
    }
}

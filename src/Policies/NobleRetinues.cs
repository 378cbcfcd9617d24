using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Only clans of tier 5 or above react. They start 100 against, with influence support on the
    /// other side.
    /// </summary>
    internal class NobleRetinues
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            // Least is better, bribe them with money for support.
            
            // Only relevant for hero clans
            if (clan.Tier < 5)
            {
                return (0, 0);
            }

            float negativeRatingSum = 100f;

            float positiveRatingSum = Utilities.GetClanInfluenceSupport(clan, 1f);

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Non-ruling clans are weighed by tier and by their relation with the ruler. The ruler gets a
    /// fixed pair of values.
    /// </summary>
    internal class Peerage
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                // Ruler reserves himself the right for establishing the losses and gains of conferring clan's property rights.
                return (-200f, 200f);
            }

            if (clan.Tier >= 4)
            {
                // Tier 4 and above start with 200 against.
                negativeRatingSum += 200;
            }

            // Check relation between clan and rulingclan
            int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

            // A relation of 0 adds nothing to either side.
            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Non-ruling clans start 35 against before relation is applied. The ruler gets a fixed pair.
    /// </summary>
    internal class RoyalCommissions
    {
        /// <summary>
        /// Returns the positive sum first, then the negative sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 35f; // Influence loss base
            float positiveRatingSum = 0f;


            // The ruler returns before the base of 35 is used.
            if (clan.Kingdom.RulingClan == clan)
            {
                // Ruler reserves himself the right for establishing the losses and gains of conferring clan's property rights.
                return (200f, -200f);
            }

            // Check relation between clan and rulingclan
            int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// The ruler gets a fixed pair of values. Others go by relation, plus a fifth of their
    /// influence support against.
    /// </summary>
    internal class RoyalGuard
    {
        /// <summary>
        /// Returns the positive sum first, then the negative sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                // Ruler reserves himself the right for establishing the losses and gains of conferring clan's property rights.
                return (200f, -200f);
            }

            // Check relation between clan and rulingclan
            int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

            // The relation is split by sign before the influence term is added.
            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            negativeRatingSum += Utilities.GetClanInfluenceSupport(clan, 0.2f); // Royal Guard elevated

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

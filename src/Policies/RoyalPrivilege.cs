using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// The ruler gets a fixed pair of values. Other clans react only through their relation with
    /// the ruler.
    /// </summary>
    internal class RoyalPrivilege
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

            // -40 adds 40 against, and +40 adds 40 for.
            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

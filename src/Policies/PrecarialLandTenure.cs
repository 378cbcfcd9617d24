using TaleWorlds.CampaignSystem;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// The ruler gets a fixed pair of values. Others get 50 against per town or castle, plus their
    /// relation.
    /// </summary>
    internal class PrecarialLandTenure
    {
        /// <summary>
        /// Returns the positive sum first, then the negative sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            if (clan.Kingdom.RulingClan == clan)
            {
                // Ruler reserves himself the right for establishing the losses and gains of conferring clan's property rights.
                return (200f, -200f);
            }

            float positiveRatingSum = 0f;
            float negativeRatingSum = 0f;

            // Negative sum doesn't take base score of landed folks into account, so initiator gets no benefit from this
            foreach (var clanTown in clan.Settlements)
            {
                if (!clanTown.IsTown && !clanTown.IsCastle)
                {
                    continue;
                }

                // Example: two towns and one castle add 150, and villages add nothing.
                negativeRatingSum += 50f; // Feudal terms in effect, only towns/castles count
            }

            // Check relation between clan and rulingclan
            int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

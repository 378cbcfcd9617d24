using System.Linq;
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// The ruler gains three times its influence support. Others go by relation, with half their
    /// influence support against.
    /// </summary>
    internal class SacredMajesty
    {
        /// <summary>
        /// Returns the positive sum first, then the negative sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            // The ruler's negative side is always 0.
            if (clan.Kingdom.RulingClan == clan)
            {
                // Ruler gains influence, as reaction from kingdom
                return (Utilities.GetClanInfluenceSupport(clan, 3f), 0f);   // 3x influence only, doesnt affect negative
            }

            // Check relation between clan and rulingclan
            int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            negativeRatingSum += Utilities.GetClanInfluenceSupport(clan, 0.5f);

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

/*
 * Returns (positive, negative). The negative side holds influence support at factor 1 plus
 * security support at 0.2. The positive side holds loyalty support at 0.5 plus 0.05 for each town
 * or castle in the kingdom. The clan's own settlements are not excluded from that loop, so they
 * count in both terms.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace KingdomPoliticsExpanded.Policies
{
    internal class TrialByJury
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = Utilities.GetClanInfluenceSupport(clan, 1f); // Supported by nobles

            negativeRatingSum += Utilities.GetClanSecuritySupport(clan, 0.2f); // Supported by judges

            float positiveRatingSum = Utilities.GetClanLoyaltySupport(clan, 0.5f);

            // Being in the same kingdom as clan
            foreach (Settlement settlement in clan.Kingdom.Settlements)
            {
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown))
                {
                    continue;
                }

                positiveRatingSum += Utilities.GetClanLoyaltySupport(settlement, 0.05f);
            }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

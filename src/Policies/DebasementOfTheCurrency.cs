/*
 * Returns (positive, negative) for currency debasement. The ruling clan gets income support for a
 * fixed amount of 100. Other clans get their leader's relation to the ruler's leader, split by
 * sign. Every clan adds loyalty support at factor 1 to the negative side.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class DebasementOfTheCurrency
    {
        internal static (float, float) Handle(Clan clan)
        {
            float positiveRatingSum = 0f;
            float negativeRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                positiveRatingSum += Utilities.GetClanIncomeSupport(clan, 100f);
            }
            else
            {
                // Check relation between clan and rulingclan
                int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

                if (relation < 0) { negativeRatingSum += -relation; }
                else { positiveRatingSum += relation; }

            }

            negativeRatingSum += Utilities.GetClanLoyaltySupport(clan, 1f);

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

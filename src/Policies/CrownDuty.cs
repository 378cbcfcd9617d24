/*
 * Returns (positive, negative) for crown duty. The ruling clan gains income support for 5% of the
 * tariffs from every town in the kingdom. Any other clan puts its leader's relation with the
 * ruler's leader on the positive side if it is zero or more, or its size on the negative side, so
 * -15 adds 15 there. Both then add prosperity support at factor 1 to the negative side.
 */
using TaleWorlds.CampaignSystem;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    internal class CrownDuty
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                float kingdomTariffs = clan.Kingdom.Settlements.AsEnumerable()
                    .Sum(x => x.IsTown && x.Town != null ? Utilities.GetTownTariffs(x.Town) : 0f);

                positiveRatingSum += Utilities.GetClanIncomeSupport(clan, kingdomTariffs * 0.05f);
            }
            else
            {
                // Check relation between clan and rulingclan
                int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

                if (relation < 0) { negativeRatingSum += -relation; }
                else { positiveRatingSum += relation; }
            }

            negativeRatingSum += Utilities.GetClanProsperitySupport(clan, 1f);

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

/*
 * Returns (positive, negative) for war tax. The ruling clan takes 50 on the negative side and gets
 * income support for 5% of the tax from the kingdom's settlements. Other clans put their leader's
 * relation with the ruler's leader on one side by its sign. Every clan then adds prosperity
 * support at factor 1 to the negative side.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    internal class WarTax
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                negativeRatingSum += 50f;

                // This sum only requires Town to be non-null, so castles with a Town are included
                // along with towns, unlike the IsTown filter used for tariffs in CrownDuty.
                float totalTownTaxes = clan.Kingdom.Settlements.AsEnumerable()
                .Sum(x => x.Town != null ? Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(x.Town).ResultNumber : 0f) * 0.05f;

                positiveRatingSum += Utilities.GetClanIncomeSupport(clan, totalTownTaxes);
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

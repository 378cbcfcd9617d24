/*
 * Scores a clan's view of the bailiffs policy as a pair. The first item adds influence support at
 * factor 1 for each town whose security resting point reaches 60, plus security support at factor
 * 1. The second item is income support for 5% of the tax from the clan's towns and castles.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using System;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    internal class Bailiffs
    {
        internal static (float, float) Handle(Clan clan)
        {
            float positiveRatingSum = 0f;
            float negativeRatingSum = 0f;

            float clanTownIncomeSum = 0f;

            // Towns and castles
            foreach (var clanTown in clan.Settlements)
            {
                // Skips entries with no Town, and anything that is neither a castle nor a town,
                // before the tax model is called on Town.
                if (clanTown?.Town == null || (!clanTown.IsCastle && !clanTown.IsTown))
                {
                    continue;
                }

                // 5% of the town income, to sum up to negativeRatingSum
                clanTownIncomeSum += Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(clanTown.Town).ResultNumber * 0.05f;
            }

            negativeRatingSum = Utilities.GetClanIncomeSupport(
                 clan,
                clanTownIncomeSum);

            // Towns only
            foreach (Settlement settlement in clan.Settlements)
            {
                if (!settlement.IsTown)
                {
                    continue;
                }

                float security = 0f;

                // The resting point is asked for with 0 when the kingdom already has Bailiffs
                // active, and with 1 otherwise.
                if (clan.Kingdom.ActivePolicies.Contains(DefaultPolicies.Bailiffs))
                {
                    security = Utilities.GetSettlementSecurityRestingPoint(settlement, 0f);
                }
                else
                {
                    security = Utilities.GetSettlementSecurityRestingPoint(settlement, 1f);
                }

                // A town counts only at 60 or above, and each such town adds one more factor-1
                // share, so three qualifying towns add three shares.
                if (security >= 60)
                {
                    positiveRatingSum += Utilities.GetClanInfluenceSupport(clan, 1f);
                }
            }

            positiveRatingSum += Utilities.GetClanSecuritySupport(clan, 1f);

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

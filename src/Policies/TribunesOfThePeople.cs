using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Support comes from the clan's loyalty and from other clans' towns and castles. Opposition
    /// comes from the town tax the clan would give up.
    /// </summary>
    internal class TribunesOfThePeople
    {
        /// <summary>
        /// Returns the positive sum first, then the negative sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;

            float positiveRatingSum = Utilities.GetClanLoyaltySupport(clan, 1f);  // People's Tribune are pleased to see their clan overlord support them.

            // We just want castles and towns of this kingdom not owned by this clan
            foreach (Settlement settlement in clan.Kingdom.Settlements)
            {
                // Settlements this clan owns are skipped, because its own loyalty is already
                // counted above.
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown) || settlement.OwnerClan == clan)
                {
                    continue;
                }

                positiveRatingSum += Utilities.GetClanLoyaltySupport(settlement, 0.1f);
            }

            // Only towns add tax here; castles and villages add 0. With no towns the sum is 0.
            float totalTownTaxes = clan.Settlements.AsEnumerable()
            .Sum(x => x.IsTown && x.Town != null ? Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(x.Town).ResultNumber : 0f);

            // Example: town taxes of 400 give an amount of 20 against.
            negativeRatingSum += Utilities.GetClanIncomeSupport(clan, totalTownTaxes * 0.05f);

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

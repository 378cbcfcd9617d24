using TaleWorlds.CampaignSystem;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// The clan's security goes in the first slot. Income support from 5% of town and castle tax
    /// goes in the second.
    /// </summary>
    internal class Magistrates
    {
        /// <summary>
        /// The ruling clan is treated like any other clan.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float clanTownIncomeSum = 0f;

            // For each town
            foreach (var clanTown in clan.Settlements)
            {
                // Villages and entries without a Town are skipped.
                if (clanTown?.Town == null || (!clanTown.IsCastle && !clanTown.IsTown))
                {
                    continue;
                }

                // 5% income in relief to towns and castles owned by this clan.
                clanTownIncomeSum += Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(clanTown.Town).ResultNumber * 0.05f;
            }

            // Example: towns and castles taxing 600 in total give an amount of 30.
            float moneySum = Utilities.GetClanIncomeSupport(
                    clan,
                    clanTownIncomeSum);

            float ratingSum = Utilities.GetClanSecuritySupport(clan, 1f); // Everyone gains influence, from the sake of being just.

            return (ratingSum, moneySum);
        }
    }
}

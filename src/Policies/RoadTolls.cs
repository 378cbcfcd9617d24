using TaleWorlds.CampaignSystem;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Town prosperity counts against the law, and 3% of town tax counts for it.
    /// </summary>
    internal class RoadTolls
    {
        /// <summary>
        /// Returns the positive sum first, then the negative sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            // Least is better, bribe them with money for support.

            // Sum up all prosperity of towns
            float negativeRatingSum = clan.Settlements.AsEnumerable().Sum(x => x.IsTown ? Utilities.GetSettlementProsperitySupport(x, 0.2f) : 0f);

            // Sum up all taxes positives
            float totalTownTaxes = clan.Settlements.AsEnumerable()
                .Sum(x => x.IsTown && x.Town != null ? Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(x.Town).ResultNumber : 0f);

            // Example: town taxes of 500 give an amount of 15.
            float positiveRatingSum = Utilities.GetClanIncomeSupport(clan, totalTownTaxes * 0.03f);

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

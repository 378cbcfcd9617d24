using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Supporter notables inside the kingdom count against the law, and 5% of town and castle tax
    /// counts for it.
    /// </summary>
    internal class CouncilOfTheCommons
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            // 10% per supporter notable residing in the same kingdom as clan.
            int minorNobles = clan.SupporterNotables.Sum(notable => notable.CurrentSettlement?.MapFaction == clan.MapFaction ? 1 : 0 /* Being in the same kingdom as clan */);
            // Example: 4 supporters in the kingdom give a factor of 0.4, and none gives 0.
            float minorStewards = minorNobles * 0.1f;

            // A notable with no current settlement is not counted.
            float negativeRatingSum = Utilities.GetClanInfluenceSupport(clan, minorStewards);

            // Steward taxes
            float totalTownTaxes = 0f;
            foreach (Settlement settlement in clan.Settlements)
            {
                // Only towns and castles are considered fit.
                if (!settlement.IsCastle && !settlement.IsTown || settlement.Town == null)
                {
                    continue;
                }

                // Example: a town taxing 200 adds 10.
                totalTownTaxes += Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(settlement.Town).ResultNumber * 0.05f;
            }

            float positiveRatingSum = Utilities.GetClanIncomeSupport(clan, totalTownTaxes);

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

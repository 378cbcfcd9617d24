using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// A flat base of 30 against, set against a small share of the clan's village income.
    /// </summary>
    internal class LandGrantsForVeterans
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            // The Landed notables have more negative reaction.
            float negativeRatingSum = 30f;

            // 5% of total village incomes.
            float clanVillageIncome = Utilities.GetClanDailyVillageIncome(clan) * 0.05f;

            // As heavy lords are of fan of grants, this will improve their approval of the clan.
            float positiveRatingSum = Utilities.GetClanIncomeSupport(clan, clanVillageIncome);

            // Example: a village income of 200 gives GetClanIncomeSupport an amount of 10.
            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

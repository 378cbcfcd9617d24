using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Influence counts against the law, and 10% of party upkeep counts for it.
    /// </summary>
    internal class MilitaryCoronae
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            // Most is better, as it only gives you more influence/relations for more clan party upkeep. Inflict to kingdom instead. 

            float negativeRatingSum = Utilities.GetClanInfluenceSupport(clan, 1f);

            // 10% of clan's total upkeep.
            float totalUpkeep = Utilities.GetClanDailyPartyExpenses(clan) * 0.1f;

            // Example: an upkeep of 300 gives an amount of 30.
            float positiveRatingSum = Utilities.GetClanIncomeSupport(clan, totalUpkeep);

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

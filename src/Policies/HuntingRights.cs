using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Towns and castles short on food count against the law, and clan loyalty counts for it.
    /// </summary>
    internal class HuntingRights
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            // Least is better, bribe them with money for support.

            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            foreach (Settlement settlement in clan.Settlements)
            {
                // Only towns and castles are considered fit for providing some relief towards loyalty.
                if (!settlement.IsCastle && !settlement.IsTown || settlement.Town == null)
                {
                    continue;
                }

                float foodChanges = Campaign.Current.Models.SettlementFoodModel.CalculateTownFoodStocksChange(settlement.Town, true).ResultNumber;
                // Settlements gaining more than 5 food add nothing.
                if (foodChanges > 5f)
                {
                    // No deficit, but more than 5 food in hand.
                    continue;
                }

                // A zero or negative food change adds 50. A change between 0 and 5 adds 40 less 8
                // per point, so 1 adds 32.
                if (foodChanges <= 0f) { negativeRatingSum += 50f; }
                else negativeRatingSum += (1f - foodChanges * 0.2f) * 40f;
            }

            positiveRatingSum = Utilities.GetClanLoyaltySupport(clan, 0.2f);

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

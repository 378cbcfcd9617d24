/*
 * Always returns (0, 0), because both sums are declared and never changed before being returned.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class LordsPrivyCouncil
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

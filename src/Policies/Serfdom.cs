using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using System;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    /// <summary>
    /// Militia supports the law. Security and influence scaled by village count oppose it.
    /// </summary>
    internal class Serfdom
    {
        /// <summary>
        /// Returns the negative sum first, then the positive sum.
        /// </summary>
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;

            float positiveRatingSum = Utilities.GetClanMilitiaSupport(clan, 1f);

            negativeRatingSum += Utilities.GetClanSecuritySupport(clan, 1f);

            // Also, if serfs are not valid, you risk causing all villages of this clan to revolt.
            int villageCount = clan.Settlements.Where(x => x.IsVillage).Count();
            if (villageCount > 0)
            {
                // Example: 5 villages give a factor of 1.0. With no villages this step is skipped.
                negativeRatingSum += Utilities.GetClanInfluenceSupport(clan, villageCount * 0.2f);
            }

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

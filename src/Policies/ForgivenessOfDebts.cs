/*
 * Returns (positive, negative) for debt forgiveness. Each of the clan's towns and castles adds
 * loyalty support at factor 2, and every other town or castle in the kingdom adds it at 0.2. The
 * clanTowns list keeps the clan's own settlements from being counted twice.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    internal class ForgivenessOfDebts
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            List<Settlement> clanTowns = new List<Settlement>();

            foreach (Settlement settlement in clan.Settlements)
            {
                // Only towns and castles are considered fit for providing some relief towards loyalty.
                if (!settlement.IsTown && !settlement.IsCastle || settlement.Town == null)
                {
                    continue;
                }

                clanTowns.Add(settlement);

                positiveRatingSum += Utilities.GetClanLoyaltySupport(settlement, 2f);
                // This is assigned, not added, so the negative side is 50 if the clan holds any
                // town or castle with a Town, however many, and 0 if it holds none.
                negativeRatingSum = 50f;
            }

            // Being in the same kingdom as clan
            foreach (Settlement settlement in clan.Kingdom.Settlements)
            {
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown))
                {
                    continue;
                }

                // Without this check, a town the clan owns would add its 0.2 share on top of its
                // factor-2 share.
                if (clanTowns.Contains(settlement))
                {
                    continue;
                }

                positiveRatingSum += Utilities.GetClanLoyaltySupport(settlement, 0.2f);
            }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

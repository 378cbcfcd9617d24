/*
 * Returns (positive, negative) for grazing rights. Each village the clan holds adds 25 to the
 * negative side, so three villages give 75. Each of the clan's towns and castles adds loyalty
 * support at 0.5, and every other town or castle in the kingdom adds it at 0.05.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    internal class GrazingRights
    {
        internal static (float, float) Handle(Clan clan)
        {
            float positiveRatingSum = 0f;
            float negativeRatingSum = 0f;

            List<Settlement> clanTowns = new List<Settlement>();

            if (clan.Settlements.Count > 0)
            {
                foreach (Settlement settlement in clan.Settlements)
                {
                    // The village check runs before the town filter because the continue below
                    // skips villages, and any check placed after it would never count them.
                    if (settlement.IsVillage)
                    {
                        negativeRatingSum += 25f;
                    }

                    // Only towns and castles are considered fit for providing some relief towards loyalty.
                    if (!settlement.IsTown && !settlement.IsCastle || settlement.Town == null)
                    {
                        continue;
                    }

                    clanTowns.Add(settlement);

                    positiveRatingSum += Utilities.GetClanLoyaltySupport(settlement, 0.5f);
                }
            }

            // Being in the same kingdom as clan
            foreach (Settlement settlement in clan.Kingdom.Settlements)
            {
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown))
                {
                    continue;
                }

                // The clan's own towns, gathered in clanTowns, are skipped here so that each
                // carries only its 0.5 share.
                if (clanTowns.Contains(settlement))
                {
                    continue;
                }

                positiveRatingSum += Utilities.GetClanLoyaltySupport(settlement, 0.05f);
            }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

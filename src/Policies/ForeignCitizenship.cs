/*
 * Scores a clan's stance on the Foreign Citizenship policy and mirrors the citizenship scoring
 * with the sides swapped. Both totals start at zero, with no militia term. A town or castle whose
 * owner clan's kingdom shares its culture adds loyalty-based value to opposition. One of a
 * different culture adds that value to supporters. The clan's own fiefs weigh 0.5 and, when
 * foreign, also add prosperity support at weight 1. The kingdom's other towns and castles weigh
 * 0.1 and add no prosperity term.
 */
using KingdomPoliticsExpanded.Policies;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation.Tags;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Issues;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace KingdomPoliticsExpanded.Policies
{
    internal class ForeignCitizenship
    {
        internal static (float supporters, float opposition) Handle(Clan clan)
        {
            float opposition = 0;
            float supporters = 0;

            // Add military support from the towns we own
            List<Settlement> ownedSettlements = new List<Settlement> { };
            if (clan.Settlements.Count > 0)
            {
                foreach (Settlement settlement in clan.Settlements)
                {
                    if (!(settlement.IsTown || settlement.IsCastle) || settlement.Town == null)
                    {
                        continue;
                    }

                    // The test uses the owner clan's kingdom culture rather than the clan's own
                    // culture, so the owner clan must be in a kingdom when this line runs.
                    if (settlement.OwnerClan.Kingdom.Culture == settlement.Culture)
                    {
                        opposition += Utilities.GetClanLoyaltySupport(settlement, 0.5f);
                    }
                    else
                    {
                        supporters += Utilities.GetClanLoyaltySupport(settlement, 0.5f);
                        supporters += Utilities.GetSettlementProsperitySupport(settlement, 1f);
                    }
                    ownedSettlements.Add(settlement);
                }
            }

            // Add military support from all settlements in the kingdom except ones we control
            // Don't double count settlements we already control
            foreach (Settlement settlement in clan.Kingdom.Settlements)
            {
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown))
                {
                    continue;
                }

                if (ownedSettlements.Contains(settlement))
                {
                    continue;
                }

                if (settlement.OwnerClan.Kingdom.Culture == settlement.Culture)
                {
                    opposition += Utilities.GetClanLoyaltySupport(settlement, 0.1f);
                }
                else
                {
                    supporters += Utilities.GetClanLoyaltySupport(settlement, 0.1f);
                }
            }
            return (supporters, opposition);
        }
    }
}

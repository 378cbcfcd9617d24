/*
 * Scores a clan's stance on the Citizenship policy as a supporters total and an opposition total.
 * Supporters start from the clan's militia support. Each town or castle adds its loyalty-based
 * value to supporters when its owner clan shares the settlement's culture, and to opposition when
 * it does not. Fiefs the clan owns weigh 0.5, and the kingdom's other towns and castles weigh 0.1.
 * The owned list built in the first loop keeps the second loop from counting a fief at both
 * weights.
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
    internal class Citizenship
    {
        internal static (float supporters, float opposition) Handle(Clan clan)
        {
            float supporters = Utilities.GetClanMilitiaSupport(clan, 1.0f);

            float opposition = 0;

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

                    if (settlement.OwnerClan.Culture == settlement.Culture)
                    {
                        supporters += Utilities.GetClanLoyaltySupport(settlement, 0.5f);
                    }
                    else
                    {
                        opposition += Utilities.GetClanLoyaltySupport(settlement, 0.5f);
                    }
                    ownedSettlements.Add(settlement);
                }
            }

            // Add military support from all settlements in the kingdom except ones we control
            foreach (Settlement settlement in clan.Kingdom.Settlements)
            {
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown))
                {
                    continue;
                }

                // Don't double count settlements we already control
                if (ownedSettlements.Contains(settlement))
                {
                    continue;
                }

                // The culture tested here belongs to each settlement's own owner clan, not to the
                // clan being scored, so another clan's foreign-culture fief pushes this clan's
                // opposition up.
                if (settlement.OwnerClan.Culture == settlement.Culture)
                {
                    supporters += Utilities.GetClanLoyaltySupport(settlement, 0.1f);
                }
                else
                {
                    opposition += Utilities.GetClanLoyaltySupport(settlement, 0.1f);
                }
            }
            return (supporters, opposition);
        }
    }
}

using HarmonyLib;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.Library;
using TaleWorlds.CampaignSystem.Party;

namespace KingdomPoliticsExpanded.Patches.SettlementClaimantDecisionPatches
{
    [HarmonyPatch(typeof(SettlementClaimantDecision))]
    [HarmonyPatch("CalculateMeritOfOutcome")]
    class CalculateMeritOfOutcome
    {

        /// <summary>
        /// Rebuilds the merit of a clan claiming a fief; siege and war service replace raw party
        /// strength when the previous owner is known.
        /// </summary>
        static void Postfix(SettlementClaimantDecision __instance, ref float __result, DecisionOutcome candidateOutcome)
        {
            // The cast assumes every candidate outcome is a ClanAsDecisionOutcome.
            SettlementClaimantDecision.ClanAsDecisionOutcome clanAsDecisionOutcome = (SettlementClaimantDecision.ClanAsDecisionOutcome)candidateOutcome;
            Clan clan = clanAsDecisionOutcome.Clan;
            Kingdom kingdom = clan?.Kingdom;
            if (clan == null || kingdom == null)
            {
                return;
            }
            float num = 0f;
            float num2 = 1f;
            int num3 = 0;
            // Distances start above the map diagonal to mean "no fief found"; num4 and num5 keep
            // the two nearest own fiefs.
            float num4 = Campaign.MapDiagonal + 1f;
            float num5 = Campaign.MapDiagonal + 1f;
            // Average castles and towns per clan; the division assumes the kingdom has at least
            // one clan.
            float num6 = (float)kingdom.Settlements.AsEnumerable<Settlement>().Sum((Settlement s) => s.IsCastle ? 1 : 0) / (float)kingdom.Clans.Count;
            float num7 = (float)kingdom.Settlements.AsEnumerable<Settlement>().Sum((Settlement s) => s.IsTown ? 1 : 0) / (float)kingdom.Clans.Count;
            foreach (Settlement settlement in kingdom.Settlements)
            {
                if (settlement.IsFortification)
                {
                    num2 += settlement.GetSettlementValueForFaction(kingdom);
                    // The clan's own fiefs, excluding the one being awarded, add to its holdings
                    // and distance checks.
                    if (!(settlement.OwnerClan != clan) && !(__instance.Settlement == settlement))
                    {
                        num += settlement.GetSettlementValueForFaction(kingdom);
                        float num8;
                        if (Campaign.Current.Models.MapDistanceModel.GetDistance(settlement, __instance.Settlement, num5, out num8))
                        {
                            if (num8 < num4)
                            {
                                num5 = num4;
                                num4 = num8;
                            }
                            else if (num8 < num5)
                            {
                                num5 = num8;
                            }
                        }
                        num3++;
                    }
                }
            }
            // With no own fief the reference distance itself gives a proximity factor of 1.
            float num9 = Campaign.AverageDistanceBetweenTwoFortifications * 1.5f;
            float num10 = num9 * 0.25f;
            float num11 = num9;
            if (num5 < Campaign.MapDiagonal)
            {
                num11 = (num5 + num4) / 2f;
            }
            else if (num4 < Campaign.MapDiagonal)
            {
                num11 = num4;
            }
            // Nearer fiefs raise merit, clamped between a quarter of the reference and 400.
            // Example: reference 100, distance 25 gives sqrt(4) = 2.
            float num12 = MathF.Pow(num9 / MathF.Max(num10, MathF.Min(400f, num11)), 0.5f);
            float num13 = 0f;
            foreach (WarPartyComponent warPartyComponent in clan.WarPartyComponents)
            {
                if (((PartyComponent)warPartyComponent)?.MobileParty?.Party != null)
                {
                    num13 += ((PartyComponent)warPartyComponent).MobileParty.Party.TotalStrength;
                }
            }
            float num14 = 0f;
            SettlementClaimantVoting.KPESettlementClaimantCampaignBehavior campaignBehavior = Campaign.Current.GetCampaignBehavior<SettlementClaimantVoting.KPESettlementClaimantCampaignBehavior>();
            float num15 = 0f;
            float num16 = 0f;
            if (campaignBehavior != null)
            {
                // A player who opted out for this settlement gets a fixed low merit of 0.5.
                if (clan == Clan.PlayerClan && campaignBehavior.DidPlayerOptOut(__instance.Settlement))
                {
                    __result = 0.5f;
                    return;
                }
                // With voting disabled the vanilla merit stays.
                if (campaignBehavior.SettlementClaimantVotingDisabled)
                {
                    return;
                }
                Kingdom oldSettlementOwner = campaignBehavior.GetOldSettlementOwner(__instance.Settlement);
                if (oldSettlementOwner != null)
                {
                    // Siege participation and war score against the old owner are each scaled by
                    // 175; without an old owner a tenth of party strength is used instead.
                    num16 = campaignBehavior.GetSiegeParticipationScoreOfClan(__instance.Settlement, clan, oldSettlementOwner) * 175f;
                    num15 = campaignBehavior.GetWarScoreOfClanInWarWith(clan, oldSettlementOwner) * 175f;
                }
                else
                {
                    num14 = num13 / 10f;
                }
            }
            else
            {
                num14 = num13 / 10f;
            }
            float settlementValueForFaction = __instance.Settlement.GetSettlementValueForFaction(kingdom);
            // A clan with no fief gets a flat bonus of 80 for a castle.
            float num17 = (num3 == 0 && __instance.Settlement.IsCastle) ? 80f : 0f;
            float num18 = (kingdom.Clans.Count > 0) ? (num2 / kingdom.Clans.Count) : 0f;
            float p = 0f;
            if (num17 == 0f && num18 > 0f && num / num18 < 0.7f)
            {
                // Clans holding under 70% of the average value get up to 40 extra. Example: ratio
                // 0.5 gives 20.
                p = MBMath.ClampFloat((0.7f - num / num18) * 100f, 0f, 40f);
            }
            if (__instance.Settlement?.Town != null && __instance.Settlement.Town.LastCapturedBy == clan)
            {
                // The clan that captured the town gets its siege score raised by half.
                num16 *= 1.5f;
            }
            // Poorer leaders get up to 30 extra; at 10000 gold this is 20.
            float num19 = (clan.Leader.Gold < 30000) ? MathF.Min(30f, 30f - (float)clan.Leader.Gold / 1000f) : 0f;
            float num20 = __result;
            float num21 = num14 + num15 + num16 + num17 + num19 + (float)p;
            // Need falls as the clan's share of total fief value rises; clans below average are
            // raised, others cut to 85%.
            float num22 = 1f - (num + settlementValueForFaction) / num2;
            if (num + settlementValueForFaction < num18)
            {
                num22 = 1f + num22 * 0.3f;
            }
            else
            {
                num22 *= 0.85f;
            }
            int num23 = clan.Settlements.AsEnumerable<Settlement>().Sum((Settlement s) => s.IsCastle ? 1 : 0);
            int num24 = clan.Settlements.AsEnumerable<Settlement>().Sum((Settlement s) => s.IsTown ? 1 : 0);
            // Owning fewer castles or towns than average raises need; towns weigh double castles.
            num22 += (num6 - (float)num23) * 0.05f + (num7 - (float)num24) * 0.1f;
            // Need never goes below zero, so overfed clans get zero merit.
            num22 = ((num22 < 0f) ? 0f : num22);
            __result = num21 * 0.2f * num22 * num12;
        }
    }
}

/*
 * Harmony postfix that replaces the merit of a clan as claimant for a settlement in a kingdom
 * vote. Merit sums a military part and several fixed bonuses. The military part comes from siege
 * participation and war score against the settlement's old owner, both from
 * KPESettlementClaimantCampaignBehavior, or else from party strength. The fixed bonuses favor a
 * landless clan, a poor leader and low holdings. Merit is then scaled by a need factor, from the
 * clan's share of kingdom fief value and castle and town counts, and by a proximity factor, from
 * the distance of the clan's nearest fiefs. A player opt-out forces 0.5, and disabled voting
 * leaves the game's value.
 */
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

        static void Postfix(SettlementClaimantDecision __instance, ref float __result, DecisionOutcome candidateOutcome)
        {
            SettlementClaimantDecision.ClanAsDecisionOutcome clanAsDecisionOutcome = (SettlementClaimantDecision.ClanAsDecisionOutcome)candidateOutcome;
            Clan clan = clanAsDecisionOutcome.Clan;
            Kingdom kingdom = clan?.Kingdom;
            // A candidate without a clan or kingdom keeps the game's merit.
            if (clan == null || kingdom == null)
            {
                return;
            }
            float clanFiefValue = 0f;
            // Starting at 1 rather than 0 keeps the need division below from ever dividing by
            // zero.
            float kingdomFiefValue = 1f;
            int clanFiefCount = 0;
            // Distances start above the map diagonal to mean "no fief found"; nearestDistance and
            // secondNearestDistance keep the two nearest own fiefs.
            float nearestDistance = Campaign.MapDiagonal + 1f;
            float secondNearestDistance = Campaign.MapDiagonal + 1f;
            // Counts per clan, such as 6 castles over 4 clans, give an average of 1.5.
            float averageCastles = (float)kingdom.Settlements.AsEnumerable().Sum(s => s.IsCastle ? 1 : 0) / kingdom.Clans.Count;
            float averageTowns = (float)kingdom.Settlements.AsEnumerable().Sum(s => s.IsTown ? 1 : 0) / kingdom.Clans.Count;
            foreach (Settlement settlement in kingdom.Settlements)
            {
                if (settlement.IsFortification)
                {
                    kingdomFiefValue += settlement.GetSettlementValueForFaction(kingdom);
                    // The settlement under vote is left out, so the clan's holdings and distances
                    // reflect only what it already owns.
                    if (settlement.OwnerClan == clan && __instance.Settlement != settlement)
                    {
                        clanFiefValue += settlement.GetSettlementValueForFaction(kingdom);
                        // A new distance shifts the pair: with nearest 50 and second 80, a reading
                        // of 60 makes second 60, while 40 makes nearest 40 and second 50.
                        if (Campaign.Current.Models.MapDistanceModel.GetDistance(settlement, __instance.Settlement, secondNearestDistance, out float distance))
                        {
                            if (distance < nearestDistance)
                            {
                                secondNearestDistance = nearestDistance;
                                nearestDistance = distance;
                            }
                            else if (distance < secondNearestDistance)
                            {
                                secondNearestDistance = distance;
                            }
                        }
                        clanFiefCount++;
                    }
                }
            }
            float referenceDistance = Campaign.AverageDistanceBetweenTwoFortifications * 1.5f;
            float minimumDistance = referenceDistance * 0.25f;
            float fiefDistance = referenceDistance;
            // Uses the mean of the two nearest fiefs if both were found, the nearest alone if only
            // one was, and otherwise the reference distance.
            if (secondNearestDistance < Campaign.MapDiagonal)
            {
                fiefDistance = (secondNearestDistance + nearestDistance) / 2f;
            }
            else if (nearestDistance < Campaign.MapDiagonal)
            {
                fiefDistance = nearestDistance;
            }
            // This is the square root of reference over the clamped distance: at the reference
            // distance the factor is 1, and at the floor of a quarter of the reference it is 2.
            float proximityFactor = MathF.Pow(referenceDistance / MathF.Max(minimumDistance, MathF.Min(400f, fiefDistance)), 0.5f);
            float partyStrength = 0f;
            foreach (WarPartyComponent warPartyComponent in clan.WarPartyComponents)
            {
                if (warPartyComponent?.MobileParty?.Party != null)
                {
                    partyStrength += warPartyComponent.MobileParty.Party.TotalStrength;
                }
            }
            float strengthMerit = 0f;
            SettlementClaimantVoting.KPESettlementClaimantCampaignBehavior campaignBehavior = Campaign.Current.GetCampaignBehavior<SettlementClaimantVoting.KPESettlementClaimantCampaignBehavior>();
            float warScoreMerit = 0f;
            float siegeMerit = 0f;
            if (campaignBehavior != null)
            {
                // The player's opt-out sets a fixed 0.5 and skips the whole calculation.
                if (clan == Clan.PlayerClan && campaignBehavior.DidPlayerOptOut(__instance.Settlement))
                {
                    __result = 0.5f;
                    return;
                }
                // Disabled voting returns before anything is assigned, so the game's merit stands.
                if (campaignBehavior.SettlementClaimantVotingDisabled)
                {
                    return;
                }
                Kingdom oldSettlementOwner = campaignBehavior.GetOldSettlementOwner(__instance.Settlement);
                if (oldSettlementOwner != null)
                {
                    // With a known previous owner, the siege and war scores, each times 175,
                    // replace party strength as the military part.
                    siegeMerit = campaignBehavior.GetSiegeParticipationScoreOfClan(__instance.Settlement, clan, oldSettlementOwner) * 175f;
                    warScoreMerit = campaignBehavior.GetWarScoreOfClanInWarWith(clan, oldSettlementOwner) * 175f;
                }
                else
                {
                    // With no previous owner, strength counts instead: a total party strength of
                    // 500 gives 50.
                    strengthMerit = partyStrength / 10f;
                }
            }
            else
            {
                strengthMerit = partyStrength / 10f;
            }
            float settlementValueForFaction = __instance.Settlement.GetSettlementValueForFaction(kingdom);
            // The 80 bonus applies only to a castle claimed by a clan holding no other
            // fortification, and it also rules out the low-holdings bonus below.
            float landlessCastleBonus = (clanFiefCount == 0 && __instance.Settlement.IsCastle) ? 80f : 0f;
            float averageFiefValue = (kingdom.Clans.Count > 0) ? (kingdomFiefValue / kingdom.Clans.Count) : 0f;
            float lowHoldingsBonus = 0f;
            if (landlessCastleBonus == 0f && averageFiefValue > 0f && clanFiefValue / averageFiefValue < 0.7f)
            {
                // A holdings ratio of 0.6 gives 10 and a ratio of 0.3 gives 40; a ratio of 0.2
                // would give 50 but is capped at 40.
                lowHoldingsBonus = MBMath.ClampFloat((0.7f - clanFiefValue / averageFiefValue) * 100f, 0f, 40f);
            }
            if (__instance.Settlement?.Town != null && __instance.Settlement.Town.LastCapturedBy == clan)
            {
                // The siege part grows by half for the clan that last captured the town.
                siegeMerit *= 1.5f;
            }
            // Gold 10000 gives 20 and gold 0 gives 30; negative gold would exceed 30 but is capped
            // at 30.
            float poorLeaderBonus = (clan.Leader.Gold < 30000) ? MathF.Min(30f, 30f - clan.Leader.Gold / 1000f) : 0f;
            float merit = strengthMerit + warScoreMerit + siegeMerit + landlessCastleBonus + poorLeaderBonus + lowHoldingsBonus;
            // Need is the share of kingdom fief value left outside the clan once it gains this
            // settlement. For example, kingdom 1001, clan 100 and settlement 200 give about 0.70;
            // if the average fief value is 250, the clan is above it and need becomes about 0.60.
            float need = 1f - (clanFiefValue + settlementValueForFaction) / kingdomFiefValue;
            if (clanFiefValue + settlementValueForFaction < averageFiefValue)
            {
                need = 1f + need * 0.3f;
            }
            else
            {
                need *= 0.85f;
            }
            int clanCastles = clan.Settlements.AsEnumerable().Sum(s => s.IsCastle ? 1 : 0);
            int clanTowns = clan.Settlements.AsEnumerable().Sum(s => s.IsTown ? 1 : 0);
            // Each castle below the kingdom average adds 0.05 and each town below it adds 0.1;
            // being above the average subtracts, and the result is floored at 0.
            need += (averageCastles - clanCastles) * 0.05f + (averageTowns - clanTowns) * 0.1f;
            need = ((need < 0f) ? 0f : need);
            // With merit 100, need 0.6 and proximity 1, the result is 100 * 0.2 * 0.6 * 1 = 12.
            __result = merit * 0.2f * need * proximityFactor;
        }
    }
}

/*
 * Harmony postfix that turns each troop hit in a battle into war score between two kingdoms. Team
 * kills are ignored, and both the opposing side's leader party and the hitting troop's party must
 * belong to kingdom factions. The score is the XP the mod behavior's combat model gives for the
 * hit, boosted for kills, and it is credited to the hitting clan in the behavior's record of the
 * war. A record is created on the first hit if the kingdoms are at war. Hits by the attacking side
 * of a siege assault also count toward that settlement's siege participation.
 */
using Helpers;
using HarmonyLib;
using KingdomPoliticsExpanded.SettlementClaimantVoting;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using static TaleWorlds.CampaignSystem.ComponentInterfaces.CombatXpModel;

namespace KingdomPoliticsExpanded.Patches.MapEventSidePatches
{
    [HarmonyPatch(typeof(MapEventSide), "OnTroopScoreHit")]
    internal class OnTroopScoreHit
    {
        private static void Postfix
            (
                MapEventSide __instance,
                UniqueTroopDescriptor troopDesc1,
                CharacterObject attackedTroop,
                int damage,
                bool isFatal,
                bool isTeamKill,
                WeaponComponentData attackerWeapon,
                bool isSimulatedHit
            )
        {
            // Reject non-kingdom enemies and team kills
            if (__instance?.OtherSide?.LeaderParty?.Owner?.Clan?.Kingdom is not { IsKingdomFaction: true } enemyFaction
                || isTeamKill)
            {
                return;
            }

            // Grab event troops
            var allocTroopsField = AccessTools.Field(__instance.GetType(), "_allocatedTroops");
            // This private map links each troop descriptor on this side to its party; hits by
            // troops not in it are ignored.
            var allocTroops = (Dictionary<UniqueTroopDescriptor, MapEventParty>)allocTroopsField.GetValue(__instance);
            if (allocTroops is null || !allocTroops.ContainsKey(troopDesc1))
            {
                return;
            }

            var mapEventParty = allocTroops[troopDesc1];

            // Reject non-kingdom troops
            if (mapEventParty?.Party?.Owner?.Clan?.Kingdom is not { IsKingdomFaction: true })
            {
                return;
            }

            // Grab ally faction
            var allyClan = mapEventParty.Party.Owner.Clan;
            var allyFaction = allyClan.Kingdom;

            if (!allyFaction.IsKingdomFaction)
            {
                return;
            }

            // Grab troop roster
            var rosterField = AccessTools.Field(mapEventParty.GetType(), "_roster");

            // The party's private flattened roster is indexed by the same descriptor to find the
            // hitting troop's character.
            var roster = (FlattenedTroopRoster)rosterField.GetValue(mapEventParty);
            if (roster is null)
                return;

            var behavior = Campaign.Current.GetCampaignBehavior<KPESettlementClaimantCampaignBehavior>();
            if (behavior is null)
                return;

            // Grab the troop's character
            var troopObject = roster[troopDesc1].Troop;

            // Calculate score
            var model = behavior.CombatXPModel;

            // The score reuses the combat model's XP for this hit with no captain, treated as a
            // simulation or a battle according to isSimulatedHit.
            model.GetXpFromHit(troopObject, null, attackedTroop, mapEventParty.Party, damage, isFatal, isSimulatedHit ? MissionTypeEnum.SimulationBattle : MissionTypeEnum.Battle, out int score);
            // Adding the randomized rounding of the score to itself roughly doubles it, so 10
            // becomes about 20. A fatal hit then multiplies by 1.25 and truncates, so 20 becomes
            // 25.
            score += MBRandom.RoundRandomized(score);
            if (isFatal)
                score = (int)(score * 1.25f);

            var war = behavior.GetWarBetween(allyFaction, enemyFaction);

            // A war record is only created when the two kingdoms are actually at war; otherwise
            // the hit earns nothing.
            if (war is null)
            {
                if (!FactionManager.IsAtWarAgainstFaction(allyFaction, enemyFaction))
                {
                    return;
                }

                war = behavior.CreateWar(allyFaction, enemyFaction);
            }

            // Score goes to the hitting troop's clan within the kingdom-level war record.
            war.AddScore(allyClan, score);

            // Siege participation counts only for the side that is not the defender, compared by
            // reference.
            if (__instance.MapEvent.IsSiegeAssault && __instance.MapEvent.DefenderSide != __instance)
            {
                behavior.SetSiegeParticipationScore(__instance.MapEvent.MapEventSettlement, allyFaction, enemyFaction, allyClan, score);
            }
        }
    }
}

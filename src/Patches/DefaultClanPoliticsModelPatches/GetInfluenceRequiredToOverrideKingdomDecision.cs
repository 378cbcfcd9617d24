/*
 * Harmony postfix that overwrites the game's influence cost for a ruler to override a kingdom
 * decision, discarding the value the game computed. When the player rules, the player's own clan
 * first closes up to 3 points of the support gap, weighted by rulerWeightFactor and paid at the
 * matching support-weight cost. Any remaining gap is bought at the ruling clan's FullyPush cost
 * per 3 points times 1.4. That bought part is cut by 0.8 for Royal Privilege, cut by 0.8 again for
 * an AI ruler, and doubled under Peerage. The total is rounded down to a multiple of 5.
 */
using HarmonyLib;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.GameComponents;
using KingdomPoliticsExpanded;

namespace KingdomPoliticsExpanded.Patches.DefaultClanPoliticsModelPatches
{
    [HarmonyPatch(typeof(DefaultClanPoliticsModel))]
    [HarmonyPatch("GetInfluenceRequiredToOverrideKingdomDecision")]
    class GetInfluenceRequiredToOverrideKingdomDecision
    {

        static void Postfix(ref int __result, DecisionOutcome popularOption, DecisionOutcome overridingOption, KingdomDecision decision)
        {
            // this is just a copy of the vanilla method, the return value is cost.

            float popularSupport = popularOption.TotalSupportPoints;
            float overridingSupport = overridingOption.TotalSupportPoints;
            float cost = 0f;
            // Under Peerage a ruling clan of tier 4 or higher counts double, so a gap of 1 is
            // closed with 2 points.
            float rulerWeightFactor = decision.Kingdom.ActivePolicies.Contains(DefaultPolicies.Peerage) ? (decision.Kingdom.RulingClan.Tier >= 4 ? 2f : 1f) : 1f;
            if (decision.Kingdom.RulingClan == Clan.PlayerClan)
            {
                // These are exact float comparisons: only gaps of exactly 1 or 2 get the weaker
                // weights, any larger gap uses FullyPush, and a gap of 0 or less adds nothing
                // here.
                if (popularSupport == overridingSupport + 1f)
                {
                    overridingSupport += 1f * rulerWeightFactor;
                    cost += decision.GetInfluenceCostOfSupport(Clan.PlayerClan, Supporter.SupportWeights.SlightlyFavor);
                }
                else if (popularSupport == overridingSupport + 2f)
                {
                    overridingSupport += 2f * rulerWeightFactor;
                    cost += decision.GetInfluenceCostOfSupport(Clan.PlayerClan, Supporter.SupportWeights.StronglyFavor);
                }
                else if (popularSupport > overridingSupport + 2f)
                {
                    overridingSupport += 3f * rulerWeightFactor;
                    cost += decision.GetInfluenceCostOfSupport(Clan.PlayerClan, Supporter.SupportWeights.FullyPush);
                }
            }
            if (popularSupport > overridingSupport)
            {
                // Gap 6 with a FullyPush cost of 50 gives 6 / 3 * 50 * 1.4 = 140 before the policy
                // factors.
                float boughtCost = (popularSupport - overridingSupport) / 3f * decision.GetInfluenceCostOfSupport(decision.Kingdom.RulingClan, Supporter.SupportWeights.FullyPush) * 1.4f;
                if (decision.Kingdom.ActivePolicies.Contains(DefaultPolicies.RoyalPrivilege))
                {
                    boughtCost *= 0.8f;
                }
                if (decision.Kingdom.RulingClan != Clan.PlayerClan)
                {
                    boughtCost *= 0.8f;
                }
                if (decision.Kingdom.ActivePolicies.Contains(DefaultPolicies.Peerage))
                {
                    boughtCost *= 2f;
                }
                cost += boughtCost;
            }
            // Truncating division floors positive costs to a multiple of 5: 57.9 / 5 = 11.58,
            // which becomes 11 and then 55.
            cost = (int)(cost / 5f) * 5;
            __result = (int)cost;
        }
    }
}

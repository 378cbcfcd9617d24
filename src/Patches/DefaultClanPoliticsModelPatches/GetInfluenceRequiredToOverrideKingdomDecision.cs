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

        /// <summary>
        /// Replaces the vanilla override cost entirely; the original __result is ignored.
        /// </summary>
        static void Postfix(ref int __result, DecisionOutcome popularOption, DecisionOutcome overridingOption, KingdomDecision decision)
        {
            // this is just a copy of the valie method, the return value is _cost.

            float num = popularOption.TotalSupportPoints;
            float num2 = overridingOption.TotalSupportPoints;
            float _cost = 0f;
            // Under Peerage a ruling clan of tier 4 or more counts its own push twice, which
            // lowers the gap it still has to buy.
            float num3 = decision.Kingdom.ActivePolicies.Contains(DefaultPolicies.Peerage) ? (decision.Kingdom.RulingClan.Tier >= 4 ? 2f : 1f) : 1f;
            if (decision.Kingdom.RulingClan == Clan.PlayerClan)
            {
                // The player ruler first spends their own vote weight to narrow the gap (1, 2 or 3
                // points), paying the matching support cost.
                if (num == num2 + 1f)
                {
                    num2 += 1f * num3;
                    _cost += decision.GetInfluenceCostOfSupport(Clan.PlayerClan, Supporter.SupportWeights.SlightlyFavor);
                }
                else if (num == num2 + 2f)
                {
                    num2 += 2f * num3;
                    _cost += decision.GetInfluenceCostOfSupport(Clan.PlayerClan, Supporter.SupportWeights.StronglyFavor);
                }
                else if (num > num2 + 2f)
                {
                    num2 += 3f * num3;
                    _cost += decision.GetInfluenceCostOfSupport(Clan.PlayerClan, Supporter.SupportWeights.FullyPush);
                }
            }
            if (num > num2)
            {
                // Each remaining point costs a third of a full push, times 1.4. Example: gap 6,
                // full push 100, gives 2 * 100 * 1.4 = 280.
                float num4 = (num - num2) / 3f * decision.GetInfluenceCostOfSupport(decision.Kingdom.RulingClan, Supporter.SupportWeights.FullyPush) * 1.4f;
                if (decision.Kingdom.ActivePolicies.Contains(DefaultPolicies.RoyalPrivilege))
                {
                    num4 *= 0.8f;
                }
                if (decision.Kingdom.RulingClan != Clan.PlayerClan)
                {
                    // AI rulers pay 20% less than the player for the same gap.
                    num4 *= 0.8f;
                }
                if (decision.Kingdom.ActivePolicies.Contains(DefaultPolicies.Peerage))
                {
                    // Peerage doubles the bought portion, on top of any Royal Privilege discount.
                    num4 *= 2f;
                }
                _cost += num4;
            }
            // Rounds down to a multiple of 5: 283 becomes 280.
            _cost = (float)((int)(_cost / 5f) * 5);
            __result = (int)_cost;
        }
    }
}

/*
 * Harmony postfix that adds 3% of a town's raw tax to the policy gold cut when the owning kingdom
 * has Road Tolls active. The amount appears as a line named after that policy, so a raw tax of 500
 * adds 15.
 */
using HarmonyLib;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace KingdomPoliticsExpanded.Patches.DefaultSettlementTaxModelPatches
{
    [HarmonyPatch(typeof(DefaultSettlementTaxModel), "CalculatePolicyGoldCut")]
    internal class CalculatePolicyGoldCut
    {
        private static void Postfix(Town town, float rawTax, ref ExplainedNumber explainedNumber)
        {
            // The null-conditional chain skips towns that have no settlement, owner clan or
            // kingdom.
            if (town?.Settlement?.OwnerClan?.Kingdom != null
                && town.Settlement.OwnerClan.Kingdom.ActivePolicies.Contains(DefaultPolicies.RoadTolls))
            {
                explainedNumber.Add(
                    rawTax * 0.03f,
                    DefaultPolicies.RoadTolls.Name
                    );
            }
        }
    }
}

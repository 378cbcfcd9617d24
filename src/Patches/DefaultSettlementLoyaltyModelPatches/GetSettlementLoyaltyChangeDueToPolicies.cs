/*
 * Harmony postfix on settlement loyalty from policies. While the owning kingdom has the Foreign
 * Citizenship policy, it adds +0.5 loyalty to towns whose culture differs from the kingdom's
 * culture and -0.5 to towns that share it. Towns with no kingdom are left unchanged.
 */
using HarmonyLib;
using System;
using TaleWorlds.CampaignSystem.Settlements;
using KingdomPoliticsExpanded;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace KingdomPoliticsExpanded.Patches.DefaultSettlementLoyaltyModelPatches
{
    [HarmonyPatch(typeof(DefaultSettlementLoyaltyModel))]
    [HarmonyPatch("GetSettlementLoyaltyChangeDueToPolicies")]
    class GetSettlementLoyaltyChangeDueToPolicies
    {

        static void Postfix(Town town, ref ExplainedNumber explainedNumber)
        {

            // The null-conditional chain stops at the first missing link, so a town without an
            // owner, settlement, owner clan or kingdom gets no entry.
            Kingdom kingdom = town?.Owner?.Settlement?.OwnerClan?.Kingdom;
            if (kingdom == null)
            {
                return;
            }
            if (kingdom.ActivePolicies.Contains(KingdomPoliticsExpanded.SubModule.CustomPolicies.ForeignCitizenship))
            {
                // The entry is labeled with the policy's name, so it shows in the loyalty
                // breakdown as that policy.
                if (town.Settlement.OwnerClan.Kingdom.Culture != town.Settlement.Culture)
                {
                    explainedNumber.Add(0.5f, KingdomPoliticsExpanded.SubModule.CustomPolicies.ForeignCitizenship.Name);
                }
                else
                {
                    explainedNumber.Add(-0.5f, KingdomPoliticsExpanded.SubModule.CustomPolicies.ForeignCitizenship.Name);
                }
            }
        }
    }
}

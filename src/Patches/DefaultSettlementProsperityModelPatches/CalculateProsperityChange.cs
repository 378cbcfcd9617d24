/*
 * Harmony postfix on town prosperity change. When the owning kingdom has Foreign Citizenship
 * active and the town's culture differs from the kingdom's culture, it adds +1 under the policy's
 * name. Unlike the loyalty patch, same-culture towns get no penalty.
 */
using HarmonyLib;
using System;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using KingdomPoliticsExpanded;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace KingdomPoliticsExpanded.Patches.DefaultSettlementProsperityModelPatches
{
    [HarmonyPatch(typeof(DefaultSettlementProsperityModel))]
    [HarmonyPatch("CalculateProsperityChange")]
    class CalculateProsperityChange
    {

        static void Postfix(ref ExplainedNumber __result, Town fortification, bool includeDescriptions)
        {
            if (fortification?.Settlement?.OwnerClan?.Kingdom != null)
            {
                if (fortification.Settlement.OwnerClan.Kingdom.ActivePolicies.Contains(KingdomPoliticsExpanded.SubModule.CustomPolicies.ForeignCitizenship))
                {
                    if (fortification.Settlement.OwnerClan.Kingdom.Culture != fortification.Settlement.Culture)
                    {
                        __result.Add(1f, KingdomPoliticsExpanded.SubModule.CustomPolicies.ForeignCitizenship.Name);
                    }
                }
            }
        }
    }
}

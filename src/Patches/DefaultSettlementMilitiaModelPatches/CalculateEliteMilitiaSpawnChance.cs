/*
 * Harmony postfix that adds a flat 0.1 to the elite militia spawn chance of any settlement whose
 * owner clan's kingdom has Land Grants for Veterans active; a base chance of 0.2 becomes 0.3.
 */
using HarmonyLib;
using System;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using KingdomPoliticsExpanded;
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Patches.DefaultSettlementMilitiaModelPatches
{
    [HarmonyPatch(typeof(DefaultSettlementMilitiaModel))]
    [HarmonyPatch("CalculateEliteMilitiaSpawnChance")]
    class CalculateEliteMilitiaSpawnChance
    {

        static void Postfix(ref float __result, Settlement settlement)
        {
            if (settlement?.OwnerClan?.Kingdom != null)
            {
                if (settlement.OwnerClan.Kingdom.ActivePolicies.Contains(DefaultPolicies.LandGrantsForVeterans))
                {
                    __result = __result + 0.1f;
                }
            }
        }
    }
}

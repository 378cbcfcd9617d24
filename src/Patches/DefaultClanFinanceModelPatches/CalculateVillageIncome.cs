/*
 * Harmony postfix that cuts a clan's village income by 5% while its kingdom has Land Grants For
 * Veterans active, truncating the result. For example, 101 becomes 95.
 */
using HarmonyLib;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace KingdomPoliticsExpanded.Patches.DefaultClanFinanceModelPatches
{
    [HarmonyPatch(typeof(DefaultClanFinanceModel), "CalculateVillageIncome")]
    internal class CalculateVillageIncome
    {
        static void Postfix(ref int __result, Clan clan, Village village, bool applyWithdrawals)
        {
            if (clan?.Kingdom != null && clan.Kingdom.ActivePolicies.Contains(DefaultPolicies.LandGrantsForVeterans))
            {
                __result = (int)(__result * 0.95f);
            }
        }
    }
}

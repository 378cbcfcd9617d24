using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using System;
using System.Linq;

namespace KingdomPoliticsExpanded.Patches
{
    /// <summary>
    /// Runs before the game awards battle influence, and can lower the amount by reference.
    /// </summary>
    [HarmonyPatch(typeof(GainKingdomInfluenceAction), "ApplyForBattle")]
    internal class GainKingdomInfluenceActionApplyForBattle
    {
        /// <summary>
        /// Non-ruling clans lose 10% of battle influence while the hired-troops law is active.
        /// </summary>
        static void Prefix(Hero hero, ref float value)
        {
            var kingdom = hero?.Clan?.Kingdom;
            // Heroes without a clan or kingdom keep the full amount.
            if (kingdom == null)
            {
                return;
            }

            // If you're the major liege, you'll always get influence on everything
            if (hero.Clan == kingdom.RulingClan)
            {
                return;
            }

            if (kingdom.ActivePolicies.Contains(DefaultPolicies.KingsMercenaries))
            {
                // Example: 20 influence becomes 18.
                value -= value * 0.1f;    // Deduct 10% of influence you would get killing a kingdom enemy.
            }
        }
    }
}

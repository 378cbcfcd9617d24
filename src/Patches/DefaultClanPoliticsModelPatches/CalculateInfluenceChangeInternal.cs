using HarmonyLib;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Patches.DefaultClanPoliticsModelPatches
{
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultClanPoliticsModel))]
    [HarmonyPatch("CalculateInfluenceChangeInternal")]
    class CalculateInfluenceChangeInternal
    {

        /// <summary>
        /// Adds influence for a kingdom's debt to mercenaries; mercenary clans themselves get
        /// nothing here.
        /// </summary>
        static void Postfix(Clan clan, ref ExplainedNumber influenceChange)
        {
            Kingdom kingdom = clan?.Kingdom;
            if (kingdom != null && !clan.IsUnderMercenaryService)
            {
                var econmodel = new TaleWorlds.CampaignSystem.GameComponents.DefaultClanFinanceModel();
                // A fresh finance model is created only to call its private share-factor method by
                // reflection.
                float num = (float)AccessTools.Method(econmodel.GetType(), "CalculateShareFactor").Invoke(econmodel, new object[] { clan });
                if (kingdom.MercenaryWallet < 0)
                {
                    // A negative wallet is unpaid mercenary debt; this clan's share scales it.
                    // Example: wallet -1000, share 0.2 gives 200.
                    int num2 = (int)((float)(-(float)kingdom.MercenaryWallet) * num);
                    // Only the first mercenary clan's award multiplier is used; with no mercenary
                    // clan nothing is added.
                    Clan clan2 = kingdom.Clans.Where((Clan c) => c.IsUnderMercenaryService).FirstOrDefault<Clan>();
                    if (clan2 == null)
                    {
                        return;
                    }
                    // A multiplier of zero would make this infinite.
                    float num3 = num2 / clan2.MercenaryAwardMultiplier;
                    if (kingdom.RulingClan == clan)
                    {
                        if (kingdom.ActivePolicies.Contains(DefaultPolicies.KingsMercenaries))
                        {
                            // Under King's Mercenaries the ruling clan's gain is doubled.
                            num3 *= 2f;
                        }
                    }
                    influenceChange.Add(num3, new TaleWorlds.Localization.TextObject("{=qcaaJLhx}Kingdom Mercenary Contracts"), null);
                }
            }
        }
    }
}

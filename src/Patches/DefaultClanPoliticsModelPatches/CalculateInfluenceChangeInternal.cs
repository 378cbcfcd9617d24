/*
 * Harmony postfix on the game's clan influence calculation that, while a kingdom's mercenary
 * wallet is negative, adds an influence entry for each non-mercenary member clan. The clan's share
 * factor comes from calling CalculateShareFactor by name on a new DefaultClanFinanceModel. It
 * scales the debt, which is then divided by the first mercenary clan's award multiplier and
 * doubled for a ruling clan under King's Mercenaries.
 */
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

        static void Postfix(Clan clan, ref ExplainedNumber influenceChange)
        {
            Kingdom kingdom = clan?.Kingdom;
            if (kingdom != null && !clan.IsUnderMercenaryService)
            {
                var financeModel = new TaleWorlds.CampaignSystem.GameComponents.DefaultClanFinanceModel();
                float shareFactor = (float)AccessTools.Method(financeModel.GetType(), "CalculateShareFactor").Invoke(financeModel, new object[] { clan });
                if (kingdom.MercenaryWallet < 0)
                {
                    // The negation turns the debt positive: a wallet of -1000 with share factor
                    // 0.25 gives debtShare 250.
                    int debtShare = (int)(-(float)kingdom.MercenaryWallet * shareFactor);
                    Clan mercenaryClan = kingdom.Clans.Where(c => c.IsUnderMercenaryService).FirstOrDefault();
                    if (mercenaryClan == null)
                    {
                        return;
                    }
                    // With an award multiplier of 5, a debtShare of 250 becomes 50 influence.
                    float contractInfluence = debtShare / mercenaryClan.MercenaryAwardMultiplier;
                    if (kingdom.RulingClan == clan)
                    {
                        if (kingdom.ActivePolicies.Contains(DefaultPolicies.KingsMercenaries))
                        {
                            contractInfluence *= 2f;
                        }
                    }
                    influenceChange.Add(contractInfluence, new TaleWorlds.Localization.TextObject("{=qcaaJLhx}Kingdom Mercenary Contracts"), null);
                }
            }
        }
    }
}

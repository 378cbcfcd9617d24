/*
 * Harmony postfix that adds a crown duty income line for a kingdom's ruling clan while the Crown
 * Duty policy is active. Each town, and each village that is neither looted nor being raided,
 * contributes 5% of its accumulated trade tax divided by the finance model's revenue smoothing
 * fraction. When withdrawals apply, the truncated share is also taken out of that settlement's
 * accumulator.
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
    [HarmonyPatch(typeof(DefaultClanFinanceModel), "AddRulingClanIncome")]
    internal class AddRulingClanIncome
    {
        static void Postfix(Clan clan, ref ExplainedNumber goldChange, bool applyWithdrawals)
        {
            if (clan?.Kingdom is null)
                return;

            Kingdom kingdom = clan.Kingdom;

            // Only the ruling clan collects crown duty, even though the policy belongs to the
            // whole kingdom.
            if (kingdom.RulingClan != clan)
                return;

            if (!kingdom.ActivePolicies.Contains(DefaultPolicies.CrownDuty))
                return;

            float crownDutyIncome = 0f;

            foreach (Settlement settlement in kingdom.Settlements)
            {
                float income = 0f;

                if (settlement.Town != null)
                {
                    // Example: 1000 accumulated with a smoothing fraction of 0.5 gives 1000 / 0.5
                    // * 0.05 = 100.
                    income = settlement.Town.TradeTaxAccumulated /
                        Campaign.Current.Models.ClanFinanceModel.RevenueSmoothenFraction() * 0.05f;

                    if (applyWithdrawals && income > 0)
                    {
                        // The int cast truncates, so an income of 12.7 takes 12 from the
                        // accumulator.
                        settlement.Town.TradeTaxAccumulated -= (int)income;
                    }
                }
                else if (settlement.Village != null
                    && settlement.Village.VillageState != Village.VillageStates.Looted
                    && settlement.Village.VillageState != Village.VillageStates.BeingRaided)
                {
                    // Villages are skipped while looted or being raided, so they add nothing and
                    // lose nothing from their accumulator.
                    income = settlement.Village.TradeTaxAccumulated /
                        Campaign.Current.Models.ClanFinanceModel.RevenueSmoothenFraction() * 0.05f;

                    if (applyWithdrawals && income > 0)
                    {
                        settlement.Village.TradeTaxAccumulated -= (int)income;
                    }
                }

                // Zero or negative shares are dropped so they cannot lower the total.
                if (income > 0)
                    crownDutyIncome += income;
            }

            // All settlements are summed into a single line labelled with the policy name.
            if (crownDutyIncome > 0)
                goldChange.Add(
                    crownDutyIncome,
                    DefaultPolicies.CrownDuty.Name
                    );
        }
    }
}

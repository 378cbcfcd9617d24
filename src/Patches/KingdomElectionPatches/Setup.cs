/*
 * Two Harmony patches on kingdom elections. After Setup, each outcome's likelihood is set to the
 * share of supporters whose highest DetermineSupport score is that outcome. The
 * DetermineOfficialSupport prefix replaces the native calculation: each supporter adds its support
 * weight minus one, doubled for clans of tier 4 or higher whose kingdom has Peerage active. Each
 * outcome's win chance is then its share of all points.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Helpers;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.CampaignSystem.Election;

namespace KingdomPoliticsExpanded.Patches.KingdomElectionPatches
{
    [HarmonyPatch(typeof(KingdomElection), "Setup")]
    class Setup
    {
        static void Postfix(KingdomElection __instance)
        {
            // The outcomes, supporters and decision are private fields of the election, so they
            // are read by name through reflection.
            MBList<DecisionOutcome> possibleOutcomes = (MBList<DecisionOutcome>)AccessTools.Field(__instance.GetType(), "_possibleOutcomes").GetValue(__instance);
            List<Supporter> supporters = (List<Supporter>)AccessTools.Field(__instance.GetType(), "_supporters").GetValue(__instance);
            KingdomDecision decision = (KingdomDecision)AccessTools.Field(__instance.GetType(), "_decision").GetValue(__instance);

            if (possibleOutcomes == null || supporters == null || decision == null || possibleOutcomes.Count < 1 || supporters.Count < 1)
                return;

            // Holds, per outcome, how many supporters prefer it most; it is a float so the later
            // division yields a fraction.
            Dictionary<DecisionOutcome, float> supporterCount = new Dictionary<DecisionOutcome, float>();

            foreach (Supporter supporter in supporters)
            {
                // Starting at MinValue lets any real score win the first comparison; the strict
                // greater-than keeps the earlier outcome on ties.
                float supportMax = float.MinValue;
                DecisionOutcome bestSupport = null;

                foreach (DecisionOutcome possibleOutcome in possibleOutcomes)
                {
                    // Every outcome gets an entry, so outcomes that no supporter prefers still end
                    // with a count of 0.
                    if (!supporterCount.ContainsKey(possibleOutcome))
                    {
                        supporterCount.Add(possibleOutcome, 0);
                    }

                    float determinedSupport = decision.DetermineSupport(supporter.Clan, possibleOutcome);

                    if (determinedSupport > supportMax)
                    {
                        supportMax = determinedSupport;
                        bestSupport = possibleOutcome;
                    }
                }

                supporterCount[bestSupport] += 1;
            }

            foreach (DecisionOutcome possibleOutcome in possibleOutcomes)
            {
                // Likelihood is set through reflection. Example: with 5 supporters, 3 preferring A
                // and 2 preferring B, A gets 0.6 and B gets 0.4.
                AccessTools.Property(possibleOutcome.GetType(), "Likelihood").SetValue(possibleOutcome, 
                    supporterCount[possibleOutcome] / supporters.Count);
            }
        }
    }

    [HarmonyPatch(typeof(KingdomElection), "DetermineOfficialSupport")]
    class DetermineOfficialSupport
    {
        static bool Prefix(KingdomElection __instance)
        {
            // Starting at 0.001 instead of 0 avoids dividing by zero when no outcome has points.
            // Example: with A at 6 and B at 2 the total is 8.001, so A's chance is about 0.75.
            float totalSupportPoints = 0.001f;

            foreach (DecisionOutcome decisionOutcome in (List<DecisionOutcome>)
                AccessTools.Field(__instance.GetType(), "_possibleOutcomes").GetValue(__instance))
            {
                float points = 0f;

                foreach (Supporter supporter in decisionOutcome.SupporterList)
                {
                    // Each supporter's weight is cast to int and reduced by one, with a floor of
                    // 0. A weight of 3 gives 2, or 4 under Peerage for a clan of tier 4 or higher.
                    if (supporter?.Clan?.Kingdom != null
                        && supporter.Clan.Kingdom.ActivePolicies.Contains(DefaultPolicies.Peerage)
                        && supporter.Clan.Tier >= 4)
                        points += MathF.Max(0, ((int)supporter.SupportWeight - 1) * 2);
                    else
                        points += MathF.Max(0, (int)supporter.SupportWeight - 1);
                }

                // The points are written through reflection and read straight back from the
                // property to build the total.
                AccessTools.Property(decisionOutcome.GetType(), "TotalSupportPoints")
                    .SetValue(decisionOutcome, points);
                totalSupportPoints += decisionOutcome.TotalSupportPoints;
            }

            foreach (DecisionOutcome decisionOutcome in (List<DecisionOutcome>)
                AccessTools.Field(__instance.GetType(), "_possibleOutcomes").GetValue(__instance))
            {
                AccessTools.Property(decisionOutcome.GetType(), "WinChance")
                    .SetValue(decisionOutcome, decisionOutcome.TotalSupportPoints / totalSupportPoints);
            }

            // Returning false makes Harmony skip the original method, so these chances replace the
            // native ones.
            return false;
        }
    }
}

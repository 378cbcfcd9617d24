/*
 * Harmony postfix on KingdomPolicyDecision.DetermineSupport that replaces a clan's support score
 * for one outcome of a policy vote. Each handled policy maps to a class whose Handle method takes
 * only the clan and returns a pair of values: support for enacting the proposal and support
 * against it. The private _isInvertedDecision flag is read through reflection and decides which of
 * the two values goes to the outcome being scored. For unhandled policies, or a handler returning
 * zero for both, the game's own score is kept.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using KingdomPoliticsExpanded.Policies;
using KingdomPoliticsExpanded;

namespace KingdomPoliticsExpanded.Patches
{
    [HarmonyPatch(typeof(KingdomPolicyDecision))]
    [HarmonyPatch("DetermineSupport")]
    class KingdomPolicyDecisionDetermineSupportPatch
    {
        static void Postfix(KingdomPolicyDecision __instance, ref float __result, Clan clan, DecisionOutcome possibleOutcome)
        {
            // Without both an outcome and a clan there is nothing to score, and the game's value
            // stands.
            if (possibleOutcome == null || clan == null)
            {
                return;
            }

            // The field is looked up by name on the runtime type; when the flag is true, the
            // for/against values are swapped in the final assignment.
            bool isInverted = (bool)AccessTools.Field(__instance.GetType(), "_isInvertedDecision").GetValue(__instance);
            // The outcome is read as a PolicyDecisionOutcome so its ShouldDecisionBeEnforced flag
            // can choose between the two handler values.
            bool favorForProposal = (possibleOutcome as KingdomPolicyDecision.PolicyDecisionOutcome).ShouldDecisionBeEnforced; // Determines if the outcome enforces the proposed decision (true) or not (false)

            // Policies are matched by reference against the game's DefaultPolicies instances and
            // the mod's own custom policy.
            PolicyObject policy = __instance.Policy;

            // If the policy we are dealing with is one we changed:
            // ---------------
            bool shouldBeModified = false;
            (float forProposalVal, float againstProposalVal) supports = (0.0f, 0.0f);
            // Each branch sets the flag and overwrites supports, so if several branches matched
            // the last one listed would win. Handlers see only the voting clan, not the kingdom or
            // the decision, so any dependence on those must come through the clan.
            if (policy == DefaultPolicies.LandTax)
            {
                shouldBeModified = true;
                supports = LandTax.Handle(clan);
            }
            if (policy == DefaultPolicies.StateMonopolies)
            {
                shouldBeModified = true;
                supports = StateMonopolies.Handle(clan);
            }
            if (policy == DefaultPolicies.SacredMajesty)
            {
                shouldBeModified = true;
                supports = SacredMajesty.Handle(clan);
            }
            if (policy == DefaultPolicies.Magistrates)
            {
                shouldBeModified = true;
                supports = Magistrates.Handle(clan);
            }
            if (policy == DefaultPolicies.DebasementOfTheCurrency)
            {
                shouldBeModified = true;
                supports = DebasementOfTheCurrency.Handle(clan);
            }
            if (policy == DefaultPolicies.PrecarialLandTenure)
            {
                shouldBeModified = true;
                supports = PrecarialLandTenure.Handle(clan);
            }
            if (policy == DefaultPolicies.CrownDuty)
            {
                shouldBeModified = true;
                supports = CrownDuty.Handle(clan);
            }
            if (policy == DefaultPolicies.ImperialTowns)
            {
                shouldBeModified = true;
                supports = ImperialTowns.Handle(clan);
            }
            if (policy == DefaultPolicies.RoyalCommissions)
            {
                shouldBeModified = true;
                supports = RoyalCommissions.Handle(clan);
            }
            if (policy == DefaultPolicies.RoyalGuard)
            {
                shouldBeModified = true;
                supports = RoyalGuard.Handle(clan);
            }
            if (policy == DefaultPolicies.WarTax)
            {
                shouldBeModified = true;
                supports = WarTax.Handle(clan);
            }
            if (policy == DefaultPolicies.RoyalPrivilege)
            {
                shouldBeModified = true;
                supports = RoyalPrivilege.Handle(clan);
            }
            if (policy == DefaultPolicies.KingsMercenaries)
            {
                shouldBeModified = true;
                supports = KingsMercenaries.Handle(clan);
            }
            if (policy == DefaultPolicies.Senate)
            {
                shouldBeModified = true;
                supports = Senate.Handle(clan);
            }
            if (policy == DefaultPolicies.LordsPrivyCouncil)
            {
                shouldBeModified = true;
                supports = LordsPrivyCouncil.Handle(clan);
            }
            if (policy == DefaultPolicies.MilitaryCoronae)
            {
                shouldBeModified = true;
                supports = MilitaryCoronae.Handle(clan);
            }
            if (policy == DefaultPolicies.FeudalInheritance)
            {
                shouldBeModified = true;
                supports = FeudalInheritance.Handle(clan);
            }
            if (policy == DefaultPolicies.Serfdom)
            {
                shouldBeModified = true;
                supports = Serfdom.Handle(clan);
            }
            if (policy == DefaultPolicies.NobleRetinues)
            {
                shouldBeModified = true;
                supports = NobleRetinues.Handle(clan);
            }
            if (policy == DefaultPolicies.CastleCharters)
            {
                shouldBeModified = true;
                supports = CastleCharters.Handle(clan);
            }
            if (policy == DefaultPolicies.Bailiffs)
            {
                shouldBeModified = true;
                supports = Bailiffs.Handle(clan);
            }
            if (policy == DefaultPolicies.HuntingRights)
            {
                shouldBeModified = true;
                supports = HuntingRights.Handle(clan);
            }
            if (policy == DefaultPolicies.RoadTolls)
            {
                shouldBeModified = true;
                supports = RoadTolls.Handle(clan);
            }
            if (policy == DefaultPolicies.Peerage)
            {
                shouldBeModified = true;
                supports = Peerage.Handle(clan);
            }
            if (policy == DefaultPolicies.Marshals)
            {
                shouldBeModified = true;
                supports = Marshals.Handle(clan);
            }
            if (policy == DefaultPolicies.CouncilOfTheCommons)
            {
                shouldBeModified = true;
                supports = CouncilOfTheCommons.Handle(clan);
            }
            if (policy == DefaultPolicies.ForgivenessOfDebts)
            {
                shouldBeModified = true;
                supports = ForgivenessOfDebts.Handle(clan);
            }
            if (policy == DefaultPolicies.Citizenship)
            {
                shouldBeModified = true;
                supports = Citizenship.Handle(clan);
            }
            if (policy == DefaultPolicies.TribunesOfThePeople)
            {
                shouldBeModified = true;
                supports = TribunesOfThePeople.Handle(clan);
            }
            if (policy == DefaultPolicies.GrazingRights)
            {
                shouldBeModified = true;
                supports = GrazingRights.Handle(clan);
            }
            if (policy == DefaultPolicies.LandGrantsForVeterans)
            {
                shouldBeModified = true;
                supports = LandGrantsForVeterans.Handle(clan);
            }
            if (policy == DefaultPolicies.Lawspeakers)
            {
                shouldBeModified = true;
                supports = Lawspeakers.Handle(clan);
            }
            if (policy == DefaultPolicies.TrialByJury)
            {
                shouldBeModified = true;
                supports = TrialByJury.Handle(clan);
            }
            if (policy == DefaultPolicies.Cantons)
            {
                shouldBeModified = true;
                supports = Cantons.Handle(clan);
            }
            // This is the only branch keyed to a policy defined by the mod itself rather than by
            // the game.
            if (policy == SubModule.CustomPolicies.ForeignCitizenship)
            {
                shouldBeModified = true;
                supports = ForeignCitizenship.Handle(clan);
            }

            // GENERIC:
            // keep the original result in case we didnt at all modify the supports
            if (supports.forProposalVal == 0.0f && supports.againstProposalVal == 0.0f)
            {
                // A pair of (0, 0) counts as "no opinion", so the handler cannot force a real zero
                // score; (0, 1.5), however, is applied as is.
                shouldBeModified = false;
            }

            // alter the support of a policy
            if (shouldBeModified)
            {
                // Example with handler values (2, -1): for a normal decision, an enforcing outcome
                // scores 2 and the other outcome -1. For an inverted decision, the enforcing
                // outcome scores -1 and the other outcome 2.
                if (isInverted)
                {
                    __result = favorForProposal ? supports.againstProposalVal : supports.forProposalVal;
                }
                else
                {
                    __result = favorForProposal ? supports.forProposalVal : supports.againstProposalVal;
                }
            }
        }
    }
}

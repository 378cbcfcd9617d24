using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using KingdomPoliticsExpanded.Policies;
using KingdomPoliticsExpanded;

namespace KingdomPoliticsExpanded.Patches
{
    /// <summary>
    /// Postfix on the game's vote support for a policy decision: for policies with their own
    /// handler it replaces the vanilla support value, otherwise the vanilla result stands.
    /// </summary>
    [HarmonyPatch(typeof(KingdomPolicyDecision))]
    [HarmonyPatch("DetermineSupport")]
    class KingdomPolicyDecisionDetermineSupportPatch
    {
        /// <summary>
        /// __result is the support this clan gives to possibleOutcome; a null clan or outcome
        /// leaves it untouched.
        /// </summary>
        static void Postfix(KingdomPolicyDecision __instance, ref float __result, Clan clan, DecisionOutcome possibleOutcome)
        {
            if (possibleOutcome == null || clan == null)
            {
                return;
            }

            // Read by reflection because the field is private; an inverted decision is a vote to
            // repeal an active policy, so "for" and "against" swap meaning.
            bool isInverted = ((bool)AccessTools.Field(__instance.GetType(), "_isInvertedDecision").GetValue(__instance));
            // The cast assumes every outcome of a policy decision is a PolicyDecisionOutcome; any
            // other type would make this a null dereference.
            bool favorForProposal = (possibleOutcome as KingdomPolicyDecision.PolicyDecisionOutcome).ShouldDecisionBeEnforced; // Determines if the outcome enforces the proposed decision (true) or not (false)

            // Each check below compares by reference against the game's policy instances, so a
            // policy object not identical to these never matches.
            PolicyObject policy = __instance.Policy;

            // If the policy we are dealing with is one we changed:
            // ---------------
            bool shoudlBeModified = false;
            (float forProposalVal, float forOutcomeVal) supports = (0.0f, 0.0f);
            if (policy == DefaultPolicies.LandTax)
            {
                shoudlBeModified = true;
                // Each handler returns a pair: support for enacting the policy and support for the
                // opposite outcome.
                supports = LandTax.Handle(clan);
            }
            if (policy == DefaultPolicies.StateMonopolies)
            {
                shoudlBeModified = true;
                supports = StateMonopolies.Handle(clan);
            }
            if (policy == DefaultPolicies.SacredMajesty)
            {
                shoudlBeModified = true;
                supports = SacredMajesty.Handle(clan);
            }
            if (policy == DefaultPolicies.Magistrates)
            {
                shoudlBeModified = true;
                supports = Magistrates.Handle(clan);
            }
            if (policy == DefaultPolicies.DebasementOfTheCurrency)
            {
                shoudlBeModified = true;
                supports = DebasementOfTheCurrency.Handle(clan);
            }
            if (policy == DefaultPolicies.PrecarialLandTenure)
            {
                shoudlBeModified = true;
                supports = PrecarialLandTenure.Handle(clan);
            }
            if (policy == DefaultPolicies.CrownDuty)
            {
                shoudlBeModified = true;
                supports = CrownDuty.Handle(clan);
            }
            if (policy == DefaultPolicies.ImperialTowns)
            {
                shoudlBeModified = true;
                supports = ImperialTowns.Handle(clan);
            }
            if (policy == DefaultPolicies.RoyalCommissions)
            {
                shoudlBeModified = true;
                supports = RoyalCommissions.Handle(clan);
            }
            if (policy == DefaultPolicies.RoyalGuard)
            {
                shoudlBeModified = true;
                supports = RoyalGuard.Handle(clan);
            }
            if (policy == DefaultPolicies.WarTax)
            {
                shoudlBeModified = true;
                supports = WarTax.Handle(clan);
            }
            if (policy == DefaultPolicies.RoyalPrivilege)
            {
                shoudlBeModified = true;
                supports = RoyalPrivilege.Handle(clan);
            }
            if (policy == DefaultPolicies.KingsMercenaries)
            {
                shoudlBeModified = true;
                supports = KingsMercenaries.Handle(clan);
            }
            if (policy == DefaultPolicies.Senate)
            {
                shoudlBeModified = true;
                supports = Senate.Handle(clan);
            }
            if (policy == DefaultPolicies.LordsPrivyCouncil)
            {
                shoudlBeModified = true;
                supports = LordsPrivyCouncil.Handle(clan);
            }
            if (policy == DefaultPolicies.MilitaryCoronae)
            {
                shoudlBeModified = true;
                supports = MilitaryCoronae.Handle(clan);
            }
            if (policy == DefaultPolicies.FeudalInheritance)
            {
                shoudlBeModified = true;
                supports = FeudalInheritance.Handle(clan);
            }
            if (policy == DefaultPolicies.Serfdom)
            {
                shoudlBeModified = true;
                supports = Serfdom.Handle(clan);
            }
            if (policy == DefaultPolicies.NobleRetinues)
            {
                shoudlBeModified = true;
                supports = NobleRetinues.Handle(clan);
            }
            if (policy == DefaultPolicies.CastleCharters)
            {
                shoudlBeModified = true;
                supports = CastleCharters.Handle(clan);
            }
            if (policy == DefaultPolicies.Bailiffs)
            {
                shoudlBeModified = true;
                supports = Bailiffs.Handle(clan);
            }
            if (policy == DefaultPolicies.HuntingRights)
            {
                shoudlBeModified = true;
                supports = HuntingRights.Handle(clan);
            }
            if (policy == DefaultPolicies.RoadTolls)
            {
                shoudlBeModified = true;
                supports = RoadTolls.Handle(clan);
            }
            if (policy == DefaultPolicies.Peerage)
            {
                shoudlBeModified = true;
                supports = Peerage.Handle(clan);
            }
            if (policy == DefaultPolicies.Marshals)
            {
                shoudlBeModified = true;
                supports = Marshals.Handle(clan);
            }
            if (policy == DefaultPolicies.CouncilOfTheCommons)
            {
                shoudlBeModified = true;
                supports = CouncilOfTheCommons.Handle(clan);
            }
            if (policy == DefaultPolicies.ForgivenessOfDebts)
            {
                shoudlBeModified = true;
                supports = ForgivenessOfDebts.Handle(clan);
            }
            if (policy == DefaultPolicies.Citizenship)
            {
                shoudlBeModified = true;
                supports = Citizenship.Handle(clan);
            }
            if (policy == DefaultPolicies.TribunesOfThePeople)
            {
                shoudlBeModified = true;
                supports = TribunesOfThePeople.Handle(clan);
            }
            if (policy == DefaultPolicies.GrazingRights)
            {
                shoudlBeModified = true;
                supports = GrazingRights.Handle(clan);
            }
            if (policy == DefaultPolicies.LandGrantsForVeterans)
            {
                shoudlBeModified = true;
                supports = LandGrantsForVeterans.Handle(clan);
            }
            if (policy == DefaultPolicies.Lawspeakers)
            {
                shoudlBeModified = true;
                supports = Lawspeakers.Handle(clan);
            }
            if (policy == DefaultPolicies.TrialByJury)
            {
                shoudlBeModified = true;
                supports = TrialByJury.Handle(clan);
            }
            if (policy == DefaultPolicies.Cantons)
            {
                shoudlBeModified = true;
                supports = Cantons.Handle(clan);
            }
            // The mod's own policy, registered on SubModule, goes through the same path as the
            // built-in ones.
            if (policy == SubModule.CustomPolicies.ForeignCitizenship)
            {
                shoudlBeModified = true;
                supports = ForeignCitizenship.Handle(clan);
            }

            // GENERIC:
            // keep the original result in case we didnt at all modify the supports
            if (supports.forProposalVal == 0.0f && supports.forOutcomeVal == 0.0f)
            {
                // A handler returning (0, 0) counts as "no opinion" and keeps the vanilla value; a
                // real zero support in both slots cannot be expressed.
                shoudlBeModified = false;
            }

            // alter the support of a policy
            if (shoudlBeModified)
            {
                // When repealing, the outcome that enforces the decision removes the policy, so it
                // takes the handler's "against the policy" value.
                if (isInverted)
                {
                    // Example: handler gives (30, -10); on a repeal vote the enforcing outcome
                    // gets -10 and the other outcome 30.
                    __result = favorForProposal ? (supports.forOutcomeVal) : (supports.forProposalVal);
                }
                else
                {
                    __result = favorForProposal ? (supports.forProposalVal) : (supports.forOutcomeVal);
                }
            }
        }
    }
}

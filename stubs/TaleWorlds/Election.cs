// Stand-in for the game's TaleWorlds.CampaignSystem assembly (kingdom decisions and elections): a
// plain replacement that lets the mod run, not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.Election
{
    public abstract class DecisionOutcome
    {
        public MBList<Supporter> SupporterList { get; } = new MBList<Supporter>();

        public float TotalSupportPoints { get; internal set; }

        public float WinChance { get; internal set; }

        public float Likelihood { get; internal set; }
    }

    public class Supporter
    {
        public enum SupportWeights
        {
            Choose,
            StayNeutral,
            SlightlyFavor,
            StronglyFavor,
            FullyPush
        }

        public Supporter(Clan clan)
        {
            Clan = clan;
        }

        public Clan Clan { get; }

        public SupportWeights SupportWeight { get; set; }
    }

    public abstract class KingdomDecision
    {
        protected KingdomDecision(Clan proposerClan)
        {
            ProposerClan = proposerClan;
            Kingdom = proposerClan.Kingdom;
        }

        public Kingdom Kingdom { get; }

        public Clan ProposerClan { get; }

        public abstract IEnumerable<DecisionOutcome> DetermineInitialCandidates();

        public abstract float DetermineSupport(Clan clan, DecisionOutcome possibleOutcome);

        public abstract void ApplyChosenOutcome(DecisionOutcome chosenOutcome);

        /// <summary>
        /// Support costs 20, 50 or 100 influence by weight, a quarter more for each tier of the
        /// clan.
        /// </summary>
        public int GetInfluenceCostOfSupport(Clan clan, Supporter.SupportWeights supportWeight)
        {
            float cost = supportWeight == Supporter.SupportWeights.SlightlyFavor ? 20f
                : supportWeight == Supporter.SupportWeights.StronglyFavor ? 50f
                : supportWeight == Supporter.SupportWeights.FullyPush ? 100f : 0f;
            return (int)(cost * (1f + clan.Tier * 0.25f));
        }

        internal virtual MBList<DecisionOutcome> GetElectionCandidates() => DetermineInitialCandidates().ToMBList();
    }

    public class KingdomPolicyDecision : KingdomDecision
    {
        public class PolicyDecisionOutcome : DecisionOutcome
        {
            public PolicyDecisionOutcome(PolicyObject policy, bool shouldDecisionBeEnforced)
            {
                Policy = policy;
                ShouldDecisionBeEnforced = shouldDecisionBeEnforced;
            }

            public PolicyObject Policy { get; }

            public bool ShouldDecisionBeEnforced { get; }
        }

        private readonly bool _isInvertedDecision;

        public KingdomPolicyDecision(Clan proposerClan, PolicyObject policy, bool isInvertedDecision = false) : base(proposerClan)
        {
            Policy = policy;
            _isInvertedDecision = isInvertedDecision;
        }

        public PolicyObject Policy { get; }

        public override IEnumerable<DecisionOutcome> DetermineInitialCandidates() =>
            new DecisionOutcome[] { new PolicyDecisionOutcome(Policy, true), new PolicyDecisionOutcome(Policy, false) };

        /// <summary>
        /// The proposer backs its proposal with 100, other clans by their relation with the
        /// proposer; enforcing gets 10 more.
        /// </summary>
        public override float DetermineSupport(Clan clan, DecisionOutcome possibleOutcome)
        {
            float support = clan == ProposerClan ? 100f : clan.Leader.GetRelation(ProposerClan.Leader);
            return ((PolicyDecisionOutcome)possibleOutcome).ShouldDecisionBeEnforced ? 10f + support : -support;
        }

        public override void ApplyChosenOutcome(DecisionOutcome chosenOutcome)
        {
            if (!((PolicyDecisionOutcome)chosenOutcome).ShouldDecisionBeEnforced)
                return;
            if (_isInvertedDecision)
                Kingdom.ActivePolicies.Remove(Policy);
            else if (!Kingdom.ActivePolicies.Contains(Policy))
                Kingdom.ActivePolicies.Add(Policy);
        }
    }

    public class SettlementClaimantDecision : KingdomDecision
    {
        public class ClanAsDecisionOutcome : DecisionOutcome
        {
            public ClanAsDecisionOutcome(Clan clan)
            {
                Clan = clan;
            }

            public Clan Clan { get; }
        }

        public SettlementClaimantDecision(Clan proposerClan, Settlement settlement) : base(proposerClan)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        public override IEnumerable<DecisionOutcome> DetermineInitialCandidates() =>
            Kingdom.Clans.Where(c => !c.IsUnderMercenaryService).Select(c => new ClanAsDecisionOutcome(c));

        public MBList<DecisionOutcome> NarrowDownCandidates(MBList<DecisionOutcome> initialCandidates, int maxCandidateCount) =>
            initialCandidates.OrderByDescending(CalculateMeritOfOutcome).Take(maxCandidateCount).ToMBList();

        /// <summary>
        /// Merit grows with the clan's tier and the strength of its war parties.
        /// </summary>
        public float CalculateMeritOfOutcome(DecisionOutcome candidateOutcome)
        {
            Clan clan = ((ClanAsDecisionOutcome)candidateOutcome).Clan;
            return 1f + clan.Tier + clan.WarPartyComponents.Sum(w => w.MobileParty.Party.TotalStrength) / 100f;
        }

        /// <summary>
        /// A clan backs itself with 100, others by relation, each plus the candidate's merit.
        /// </summary>
        public override float DetermineSupport(Clan clan, DecisionOutcome possibleOutcome)
        {
            Clan candidate = ((ClanAsDecisionOutcome)possibleOutcome).Clan;
            return (candidate == clan ? 100f : clan.Leader.GetRelation(candidate.Leader)) + CalculateMeritOfOutcome(possibleOutcome);
        }

        public override void ApplyChosenOutcome(DecisionOutcome chosenOutcome) =>
            ChangeOwnerOfSettlementAction.ApplyByDefault(((ClanAsDecisionOutcome)chosenOutcome).Clan.Leader, Settlement);

        internal override MBList<DecisionOutcome> GetElectionCandidates() => NarrowDownCandidates(base.GetElectionCandidates(), 3);
    }

    /// <summary>
    /// A kingdom's vote on a decision: its clans outside mercenary service back outcomes, and the
    /// outcome with most points wins unless the ruling clan pays to override it.
    /// </summary>
    public class KingdomElection
    {
        private readonly KingdomDecision _decision;
        private MBList<DecisionOutcome> _possibleOutcomes;
        private List<Supporter> _supporters;

        public KingdomElection(KingdomDecision decision)
        {
            _decision = decision;
            Setup();
        }

        public MBList<DecisionOutcome> PossibleOutcomes => _possibleOutcomes;

        /// <summary>
        /// Each AI clan backs the outcome it supports most: fully from 150, strongly from 60,
        /// slightly above 0, else it stays neutral. The player's clan chooses for itself.
        /// </summary>
        private void Setup()
        {
            _possibleOutcomes = _decision.GetElectionCandidates();
            _supporters = _decision.Kingdom.Clans.Where(c => !c.IsUnderMercenaryService).Select(c => new Supporter(c)).ToList();
            foreach (Supporter supporter in _supporters)
            {
                if (supporter.Clan == Clan.PlayerClan || _possibleOutcomes.Count == 0)
                    continue;
                DecisionOutcome best = _possibleOutcomes.OrderByDescending(o => _decision.DetermineSupport(supporter.Clan, o)).First();
                float support = _decision.DetermineSupport(supporter.Clan, best);
                supporter.SupportWeight = support >= 150f ? Supporter.SupportWeights.FullyPush
                    : support >= 60f ? Supporter.SupportWeights.StronglyFavor
                    : support > 0f ? Supporter.SupportWeights.SlightlyFavor : Supporter.SupportWeights.StayNeutral;
                best.SupporterList.Add(supporter);
            }
            DetermineOfficialSupport();
        }

        /// <summary>
        /// Each supporter adds a point for each step of weight above neutral; the win chance is
        /// the share of all points.
        /// </summary>
        private void DetermineOfficialSupport()
        {
            foreach (DecisionOutcome outcome in _possibleOutcomes)
                outcome.TotalSupportPoints = outcome.SupporterList.Sum(s => Math.Max(0, (int)s.SupportWeight - 1));
            float total = _possibleOutcomes.Sum(o => o.TotalSupportPoints);
            foreach (DecisionOutcome outcome in _possibleOutcomes)
                outcome.WinChance = total > 0f ? outcome.TotalSupportPoints / total : 1f / _possibleOutcomes.Count;
        }

        /// <summary>
        /// Concludes with the popular outcome, or with the ruling clan's choice, paid for from its
        /// influence; the outcome is applied and KingdomDecisionConcluded raised.
        /// </summary>
        public DecisionOutcome Conclude(DecisionOutcome rulerChoice = null)
        {
            DecisionOutcome popular = _possibleOutcomes.OrderByDescending(o => o.TotalSupportPoints).First();
            DecisionOutcome chosen = rulerChoice ?? popular;
            if (chosen != popular)
                _decision.Kingdom.RulingClan.Influence -= Campaign.Current.Models.ClanPoliticsModel.GetInfluenceRequiredToOverrideKingdomDecision(popular, chosen, _decision);

            _decision.ApplyChosenOutcome(chosen);
            _decision.Kingdom.UnresolvedDecisions.Remove(_decision);
            CampaignEvents.KingdomDecisionConcluded.Invoke(_decision, chosen, Clan.PlayerClan?.Kingdom == _decision.Kingdom);
            return chosen;
        }
    }
}

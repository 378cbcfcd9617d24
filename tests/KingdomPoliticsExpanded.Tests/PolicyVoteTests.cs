/*
 * Tests how the mod's policy handlers decide clan votes, with each test starting a fresh campaign
 * world first. Some tests read a clan's raw support for enacting and for rejecting a single
 * decision. Others run a full `KingdomElection` and check its supporters, likelihood, support
 * points and win chance. `OverrideCost` builds a vote the ruler loses and then concludes it for
 * the losing side anyway, so the ruler's influence drop measures the override price under
 * different policies and rulers.
 */
using System.Linq;
using KingdomPoliticsExpanded.Example;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using Xunit;
using static TaleWorlds.CampaignSystem.Election.KingdomPolicyDecision;

namespace KingdomPoliticsExpanded.Tests
{
    public class PolicyVoteTests
    {
        /// <summary>
        /// Casts every outcome to `PolicyDecisionOutcome`, so any other outcome type throws.
        /// `First` throws if no outcome has the wanted enforcement flag.
        /// </summary>
        private static DecisionOutcome Outcome(KingdomElection election, bool enforce) =>
            election.PossibleOutcomes.First(o => ((PolicyDecisionOutcome)o).ShouldDecisionBeEnforced == enforce);

        /// <summary>
        /// Returns the clan's support for the first two fresh candidates, which the tuple names
        /// enforce then reject. The ruler's (200, -200) for Royal Privilege fits that order.
        /// </summary>
        private static (float enforce, float reject) Support(KingdomDecision decision, Clan clan)
        {
            var outcomes = decision.DetermineInitialCandidates().ToList();
            return (decision.DetermineSupport(clan, outcomes[0]), decision.DetermineSupport(clan, outcomes[1]));
        }

        [Fact]
        public void InAnElectionTheRulerBacksRoyalPrivilegeByItsHandler()
        {
            World world = Game.StartCampaign();
            var election = new KingdomElection(new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.RoyalPrivilege));

            // `Single` fails the test if the ruling clan is missing from the enact supporters or
            // listed twice.
            Supporter ruler = Outcome(election, true).SupporterList.Single(s => s.Clan == world.NorthRulers);
            Assert.Equal(Supporter.SupportWeights.FullyPush, ruler.SupportWeight);
            Assert.Equal((200f, -200f), Support(new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.RoyalPrivilege), world.NorthRulers));
        }

        [Fact]
        public void HandlersOfRulerAndOtherClansAreSwappedOnARepealAndAZeroPairKeepsTheGameValue()
        {
            World world = Game.StartCampaign();
            // This relation is what the lords' clan later puts behind enacting, giving the 30 in
            // (30, 50).
            world.NorthLords.Leader.SetPersonalRelation(world.NorthRulers.Leader, 30);

            Assert.Equal((200f, -200f), Support(new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.PrecarialLandTenure), world.NorthRulers));
            // Another clan: its relation with the ruler for, 50 against for its castle.
            Assert.Equal((30f, 50f), Support(new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.PrecarialLandTenure), world.NorthLords));
            // The extra `true` argument flips the ruler's pair to (-200, 200), so the ruler now
            // resists what it backed before.
            Assert.Equal((-200f, 200f), Support(new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.PrecarialLandTenure, true), world.NorthRulers));
            // State Monopolies gives (0, 0): the stand-in's own 10 + 30 and -30 stay.
            Assert.Equal((40f, -30f), Support(new KingdomPolicyDecision(world.NorthRulers, DefaultPolicies.StateMonopolies), world.NorthLords));
        }

        [Fact]
        public void HuntingRightsWeighsAFoodGainBelowFiveMoreTheSmallerItIs()
        {
            World world = Game.StartCampaign();
            var decision = new KingdomPolicyDecision(world.NorthRulers, DefaultPolicies.HuntingRights);

            // The lords' castle gains 4 - prosperity / 500 food: 2 gives 40 - 16, 0.1 gives 40 - 0.8.
            Assert.Equal(24f, Support(decision, world.NorthLords).enforce, 3);
            // Gain becomes 4 - 1950 / 500 = 0.1, so support is 40 - 0.8 = 39.2. The earlier 24 is
            // 40 - 16 from a gain of 2, which means prosperity 1000.
            world.NorthCastle.Town.Prosperity = 1950f;
            Assert.Equal(39.2f, Support(decision, world.NorthLords).enforce, 3);
        }

        [Fact]
        public void LikelihoodIsTheShareOfSupportersAndPeerageDoublesTierFourClans()
        {
            World world = Game.StartCampaign();
            // The three new clans start at tier 0. Only their relations with the proposing clan's
            // leader decide their leaning.
            Clan[] others = { world.AddClan("a", "A", world.North, 0), world.AddClan("b", "B", world.North, 0), world.AddClan("c", "C", world.North, 0) };
            others[0].Leader.SetPersonalRelation(world.NorthLords.Leader, -50);
            others[1].Leader.SetPersonalRelation(world.NorthLords.Leader, -50);
            world.NorthRulers.Leader.SetPersonalRelation(world.NorthLords.Leader, 60);
            // With Peerage, the tier-5 rulers' strong support counts 4 instead of 2.
            world.North.ActivePolicies.Add(DefaultPolicies.Peerage);

            var election = new KingdomElection(new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.StateMonopolies));

            // Three of the five clans (lords, rulers, C) back enacting and two back rejecting,
            // giving 0.6 and 0.4.
            Assert.Equal(0.6f, Outcome(election, true).Likelihood, 4);
            Assert.Equal(0.4f, Outcome(election, false).Likelihood, 4);
            // Lords (tier 3) and rulers (tier 5) strongly favor: 2 + 4; C slightly favors: 1.
            // A and B slightly favor rejecting: 1 each.
            Assert.Equal(7f, Outcome(election, true).TotalSupportPoints);
            Assert.Equal(2f, Outcome(election, false).TotalSupportPoints);
            // Win chance is 7 over the 9 total points plus 0.001.
            Assert.Equal(7f / 9.001f, Outcome(election, true).WinChance, 4);
        }

        /// <summary>
        /// Returns the ruler's influence lost when it concludes for rejection against a 6-point
        /// majority. Each entry in `policies` must name a static property of `DefaultPolicies`, or
        /// `GetProperty` yields null and the call throws.
        /// </summary>
        private static float OverrideCost(bool playerRules, params string[] policies)
        {
            World world = Game.StartCampaign();
            Clan ruler = world.NorthRulers;
            if (playerRules)
            {
                ruler = world.Player;
                // The player clan is moved into the northern kingdom before it is made the ruling
                // clan.
                ruler.Kingdom = world.North;
            }
            world.North.RulingClan = ruler;
            ruler.Tier = 0;
            world.North.ActivePolicies.AddRange(policies.Select(p => (PolicyObject)typeof(DefaultPolicies).GetProperty(p).GetValue(null)));
            // A relation of 200 with the proposing clan's leader makes X and Y strongly favor
            // enacting.
            foreach (Clan clan in new[] { world.AddClan("x", "X", world.North, 0), world.AddClan("y", "Y", world.North, 0) })
                clan.Leader.SetPersonalRelation(world.NorthLords.Leader, 200);
            world.NorthRulers.Leader.SetPersonalRelation(world.NorthLords.Leader, -100);
            float influence = ruler.Influence;

            // Enacting: lords 2, X 3, Y 3; rejecting: rulers 2; a gap of 6 at 100 a full push.
            var decision = new KingdomPolicyDecision(world.NorthLords, DefaultPolicies.StateMonopolies);
            var election = new KingdomElection(decision);
            Assert.Equal(6f, Outcome(election, true).TotalSupportPoints - Outcome(election, false).TotalSupportPoints);
            // `Conclude` returns the outcome it was given. The next line checks that the override
            // kept the policy out.
            Assert.Same(Outcome(election, false), election.Conclude(Outcome(election, false)));
            Assert.DoesNotContain(DefaultPolicies.StateMonopolies, world.North.ActivePolicies);
            return influence - ruler.Influence;
        }

        [Fact]
        public void ARulerOverridingTheVotePaysTheModsCost() => Assert.Equal(220f, OverrideCost(false));

        [Fact]
        public void OverrideCostFollowsRoyalPrivilegePeerageAndThePlayersOwnPush()
        {
            Assert.Equal(175f, OverrideCost(false, nameof(DefaultPolicies.RoyalPrivilege)));
            Assert.Equal(445f, OverrideCost(false, nameof(DefaultPolicies.Peerage)));
            Assert.Equal(240f, OverrideCost(true));
        }
    }
}

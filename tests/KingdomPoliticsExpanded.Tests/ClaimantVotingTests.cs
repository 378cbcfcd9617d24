/*
 * Drives the example world through wars, hits, raids, captures, elections and a save and reload,
 * and checks the settlement claimant behavior's war scores, siege participation, old owners and
 * opt-outs. Each test starts a fresh campaign through Game.StartCampaign, most then declare war
 * between North and South, feed MapEvent hits or battle outcomes, and read the results back
 * through Game.Behavior. Each clan outside mercenary service starts a war at 10000, and scoring
 * hits raise that by their combat xp. Siege participation is a clan's share of its side's assault
 * score. The helpers assume each clan has a war party and that the named troop kind and candidate
 * are present.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KingdomPoliticsExpanded.Example;
using KingdomPoliticsExpanded.SettlementClaimantVoting;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;
using Module = TaleWorlds.MountAndBlade.Module;
using Xunit;
using static TaleWorlds.CampaignSystem.Election.SettlementClaimantDecision;

namespace KingdomPoliticsExpanded.Tests
{
    public class ClaimantVotingTests
    {
        /// <summary>
        /// Uses the clan's first war party, so a clan with no WarPartyComponents throws here.
        /// </summary>
        private static MapEventParty Join(MapEventSide side, Clan clan) => side.AddParty(clan.WarPartyComponents[0].MobileParty.Party);

        /// <summary>
        /// Picks the first single troop of that kind; every call returns the same descriptor, so
        /// repeated hits land on one troop and its XpGained adds up.
        /// </summary>
        private static UniqueTroopDescriptor Troop(MapEventParty party, CharacterObject troop) => party.Troops.First(t => t.Troop == troop).Descriptor;

        /// <summary>
        /// Gives null when the behavior keeps no war between the two kingdoms, which Assert.Null
        /// checks. The copy into a new dictionary lets Assert.Equal compare the contents of the
        /// scores.
        /// </summary>
        private static Dictionary<Clan, long> Scores(Kingdom kingdom, Kingdom against) =>
            Game.Behavior.GetWarBetween(kingdom, against)?.ClanScores.ToDictionary(s => s.Key, s => s.Value);

        /// <summary>
        /// Single throws unless exactly one outcome names the clan.
        /// </summary>
        private static ClanAsDecisionOutcome Candidate(KingdomElection election, Clan clan) =>
            election.PossibleOutcomes.Cast<ClanAsDecisionOutcome>().Single(o => o.Clan == clan);

        /// <summary>
        /// North's lords assault South's castle: a hit of 50 and a fatal one of 100 by a veteran.
        /// </summary>
        private static MapEvent Assault(World world, int hits = 1)
        {
            // With hits = 20, the loop makes 40 hits, all by one veteran on one recruit.
            var siege = new MapEvent(world.SouthCastle, isSiegeAssault: true);
            MapEventParty lords = Join(siege.AttackerSide, world.NorthLords), defenders = Join(siege.DefenderSide, world.SouthLords);
            for (int i = 0; i < hits; i++)
            {
                siege.SimulateHit(Troop(lords, world.Veteran), Troop(defenders, world.Recruit), 50);
                siege.SimulateHit(Troop(lords, world.Veteran), Troop(defenders, world.Recruit), 100);
            }
            return siege;
        }

        [Fact]
        public void DeclaringWarStartsBothDirectionsForClansOutsideMercenaryService()
        {
            // NorthMercenaries is in the world but not in the expected dictionary, so a clan in
            // mercenary service gets no war score.
            World world = Game.StartCampaign();

            DeclareWarAction.ApplyByDefault(world.North, world.South);

            Assert.Equal(new Dictionary<Clan, long> { [world.NorthRulers] = 10000, [world.NorthLords] = 10000 }, Scores(world.North, world.South));
            Assert.Equal(new Dictionary<Clan, long> { [world.SouthRulers] = 10000, [world.SouthLords] = 10000 }, Scores(world.South, world.North));
        }

        [Fact]
        public void HitsScoreForTheWarAndForTheAttackersOfAnAssault()
        {
            World world = Game.StartCampaign();
            DeclareWarAction.ApplyByDefault(world.North, world.South);

            MapEvent siege = Assault(world);
            // The rulers join the attackers after the assault's hits. Parties[0] on the defender
            // side is SouthLords' party from Assault.
            MapEventParty rulers = Join(siege.AttackerSide, world.NorthRulers), defenders = siege.DefenderSide.Parties[0];
            siege.SimulateHit(Troop(rulers, world.Recruit), Troop(defenders, world.Recruit), 50);
            // A defender's hit scores for South's war, not for the siege, as the 0 below shows.
            siege.SimulateHit(Troop(defenders, world.Recruit), Troop(siege.AttackerSide.Parties[0], world.Veteran), 50);

            // Simulated xp 10 doubled: 20; fatal 20 doubled and a quarter more: 50; rulers' 25: 50.
            Assert.Equal(10070, Scores(world.North, world.South)[world.NorthLords]);
            Assert.Equal(10050, Scores(world.North, world.South)[world.NorthRulers]);
            Assert.Equal(10124, Scores(world.South, world.North)[world.SouthLords]);
            // NorthLords hold 70 of the attackers' 120 siege points (their own 70 plus the rulers'
            // 50).
            Assert.Equal(70f / 120f, Game.Behavior.GetSiegeParticipationScoreOfClan(world.SouthCastle, world.NorthLords, world.South), 4);
            Assert.Equal(0f, Game.Behavior.GetSiegeParticipationScoreOfClan(world.SouthCastle, world.SouthLords, world.North));
        }

        [Fact]
        public void HitsOutsideAWarByTeamKillsOrByPartiesWithoutAKingdomAreIgnored()
        {
            World world = Game.StartCampaign();
            // A battle with no settlement, so only war scores can change.
            var battle = new MapEvent();
            MapEventParty lords = Join(battle.AttackerSide, world.NorthLords), player = Join(battle.AttackerSide, world.Player);
            MapEventParty enemies = Join(battle.DefenderSide, world.SouthLords);

            // Before any war, a hit starts nothing.
            battle.SimulateHit(Troop(lords, world.Veteran), Troop(enemies, world.Recruit), 50);
            Assert.Null(Scores(world.North, world.South));

            // At war, with no war score kept yet: only a kingdom's hit on the enemy starts one.
            DeclareWarAction.ApplyByDefault(world.North, world.South);
            // Empties the behavior's private war score table through reflection, so the war exists
            // but no score is kept yet.
            typeof(KPESettlementClaimantCampaignBehavior).GetField("_kingdoms", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(Game.Behavior, new Dictionary<string, Dictionary<string, WarScore>>());
            // A team kill: the veteran and the recruit both fight for NorthLords.
            battle.SimulateHit(Troop(lords, world.Veteran), Troop(lords, world.Recruit), 50);
            // The player's clan has no kingdom, so its hit on the enemy counts for nothing.
            battle.SimulateHit(Troop(player, world.Veteran), Troop(enemies, world.Recruit), 50);
            Assert.Null(Scores(world.North, world.South));
            battle.SimulateHit(Troop(lords, world.Veteran), Troop(enemies, world.Recruit), 50);
            // The first scoring hit starts scores for every North clan, and only the hitting clan
            // gains the 20.
            Assert.Equal(new Dictionary<Clan, long> { [world.NorthRulers] = 10000, [world.NorthLords] = 10020 }, Scores(world.North, world.South));
        }

        [Fact]
        public void ASuccessfulRaidSplitsFifteenThousandOverAllRaidingParties()
        {
            World world = Game.StartCampaign();
            DeclareWarAction.ApplyByDefault(world.North, world.South);
            var raid = new MapEvent(world.SouthVillage, isRaid: true);
            Join(raid.AttackerSide, world.NorthLords);
            Join(raid.AttackerSide, world.NorthRulers);
            Join(raid.AttackerSide, world.Player);

            // A raid won by the defenders leaves the scores at 10000.
            raid.FinishBattle(raid.DefenderSide);
            Assert.Equal(10000, Scores(world.North, world.South)[world.NorthLords]);
            raid.FinishBattle(raid.AttackerSide);

            Assert.True(world.SouthVillage.IsRaided);
            // 15000 split over three raiding parties is 5000 each. The player's party counts
            // toward the split but has no kingdom to score in, so each North clan goes from 10000
            // to 15000.
            Assert.Equal(15000, Scores(world.North, world.South)[world.NorthLords]);
            Assert.Equal(15000, Scores(world.North, world.South)[world.NorthRulers]);
        }

        [Fact]
        public void ASiegeCaptureRecordsTheOldOwnerAndANewPairOfSidesReplacesSiegeScores()
        {
            World world = Game.StartCampaign();
            DeclareWarAction.ApplyByDefault(world.North, world.South);
            Assault(world);

            // Taking the castle by siege records South as its old owner and opens one claimant
            // decision in North.
            ChangeOwnerOfSettlementAction.ApplyBySiege(world.NorthLords.Leader, world.NorthLords.Leader, world.SouthCastle);

            Assert.Same(world.South, Game.Behavior.GetOldSettlementOwner(world.SouthCastle));
            Assert.Same(world.SouthCastle, Assert.IsType<SettlementClaimantDecision>(world.North.UnresolvedDecisions.Single()).Settlement);
            // NorthLords were the only attackers, so they hold all of the siege score.
            Assert.Equal(1f, Game.Behavior.GetSiegeParticipationScoreOfClan(world.SouthCastle, world.NorthLords, world.South));

            // The same castle is assaulted again with South now attacking, so this pair of sides
            // replaces the old siege scores.
            var counter = new MapEvent(world.SouthCastle, isSiegeAssault: true);
            MapEventParty south = Join(counter.AttackerSide, world.SouthLords), north = Join(counter.DefenderSide, world.NorthLords);
            counter.SimulateHit(Troop(south, world.Veteran), Troop(north, world.Recruit), 50);
            Assert.Equal(0f, Game.Behavior.GetSiegeParticipationScoreOfClan(world.SouthCastle, world.NorthLords, world.South));
            Assert.Equal(1f, Game.Behavior.GetSiegeParticipationScoreOfClan(world.SouthCastle, world.SouthLords, world.North));
        }

        [Fact]
        public void TheFiefAwardWeighsWarAndSiegeScoresAndResetsTheWinnersWarScore()
        {
            World world = Game.StartCampaign();
            DeclareWarAction.ApplyByDefault(world.North, world.South);
            // Forty hits by NorthLords and none by the rulers, who then take the castle.
            Assault(world, 20);
            ChangeOwnerOfSettlementAction.ApplyBySiege(world.NorthRulers.Leader, world.NorthRulers.Leader, world.SouthCastle);
            var decision = (SettlementClaimantDecision)world.North.UnresolvedDecisions.Single();
            var election = new KingdomElection(decision);

            // Lords' merit is higher because of their war and siege scores, though the rulers
            // captured the castle.
            float lordsMerit = decision.CalculateMeritOfOutcome(Candidate(election, world.NorthLords));
            Assert.True(lordsMerit > decision.CalculateMeritOfOutcome(Candidate(election, world.NorthRulers)));
            // The stand-in's own merit with the mod's voting off: 1 + tier 3 + strength 90 / 100.
            DeveloperConsole.Run("kpe.toggle_settlement_claimant_voting");
            Assert.Equal(4.9f, decision.CalculateMeritOfOutcome(Candidate(election, world.NorthLords)), 4);
            DeveloperConsole.Run("kpe.toggle_settlement_claimant_voting");

            election.Conclude(Candidate(election, world.NorthLords));

            Assert.Same(world.NorthLords, world.SouthCastle.OwnerClan);
            // The winner's war score is reset: with lords at 0, the rulers hold the whole of
            // North's score against South.
            Assert.Equal(0f, Game.Behavior.GetWarScoreOfClanInWarWith(world.NorthLords, world.South));
            Assert.Equal(1f, Game.Behavior.GetWarScoreOfClanInWarWith(world.NorthRulers, world.South));
        }

        [Fact]
        public void AnAwardWithoutAnOldOwnerKeepsTheWarScores()
        {
            World world = Game.StartCampaign();
            DeclareWarAction.ApplyByDefault(world.North, world.South);
            // A decision made directly, with no capture, leaves no old owner behind.
            world.North.AddDecision(new SettlementClaimantDecision(world.NorthRulers, world.NorthCastle));
            var election = new KingdomElection(world.North.UnresolvedDecisions.Single());

            election.Conclude(Candidate(election, world.NorthRulers));

            Assert.Same(world.NorthRulers, world.NorthCastle.OwnerClan);
            // No reset, so the two North clans still share the score equally: 0.5 each.
            Assert.Equal(0.5f, Game.Behavior.GetWarScoreOfClanInWarWith(world.NorthRulers, world.South));
        }

        [Fact]
        public void APlayerWhoDeclinesCandidacyHasMeritOneHalfInThatElectionOnly()
        {
            World world = Game.StartCampaign();
            // The player's clan joins North, so the capture below puts an inquiry to the player.
            world.Player.Kingdom = world.North;
            DeclareWarAction.ApplyByDefault(world.North, world.South);

            ChangeOwnerOfSettlementAction.ApplyBySiege(world.NorthRulers.Leader, world.NorthRulers.Leader, world.SouthCastle);
            Assert.Equal("Redrock Captured", InformationManager.ActiveInquiry.TitleText);
            // Answering false declines candidacy for this castle.
            InformationManager.AnswerInquiry(false);

            var decision = (SettlementClaimantDecision)world.North.UnresolvedDecisions.Single();
            var election = new KingdomElection(decision);
            Assert.Equal(0.5f, decision.CalculateMeritOfOutcome(Candidate(election, world.Player)));
            election.Conclude();
            // The opt-out is gone once its election is concluded.
            Assert.False(Game.Behavior.DidPlayerOptOut(world.SouthCastle));
        }

        [Fact]
        public void SavingAndLoadingKeepsTheBehaviorsDataAcrossChunksAndASaveWithoutItKeepsDefaults()
        {
            World world = Game.StartCampaign();
            world.Player.Kingdom = world.North;
            DeclareWarAction.ApplyByDefault(world.North, world.South);
            Assault(world);
            ChangeOwnerOfSettlementAction.ApplyBySiege(world.NorthRulers.Leader, world.NorthRulers.Leader, world.SouthCastle);
            // The player declines, so the opt-out is saved as true.
            InformationManager.AnswerInquiry(false);
            DeveloperConsole.Run("kpe.toggle_settlement_claimant_voting");
            // Enough clans that the war scores take more than one chunk of 30719 characters.
            for (int i = 0; i < 2500; i++)
                world.AddClan("extra" + i, "Extra", world.South, 0);
            // War declared again after the 2500 clans are added. The 1/2502 below shows each of
            // South's 2502 clans holding an equal share.
            DeclareWarAction.ApplyByDefault(world.South, world.North);

            // Starts a new campaign on the same objects with the saved data, so every value below
            // has come back from the save.
            Module.StartGame(new Campaign(world.Objects, world.Player), world.Campaign.Save());

            Assert.Equal(1f / 2502f, Game.Behavior.GetWarScoreOfClanInWarWith(world.SouthLords, world.North), 6);
            Assert.Same(world.South, Game.Behavior.GetOldSettlementOwner(world.SouthCastle));
            Assert.Equal(1f, Game.Behavior.GetSiegeParticipationScoreOfClan(world.SouthCastle, world.NorthLords, world.South));
            Assert.True(Game.Behavior.DidPlayerOptOut(world.SouthCastle));
            Assert.True(Game.Behavior.SettlementClaimantVotingDisabled);

            // An empty save holds none of the behavior's data, so the defaults come back: no old
            // owner and voting enabled.
            Module.StartGame(new Campaign(world.Objects, world.Player), new CampaignSaveData());
            Assert.Null(Game.Behavior.GetOldSettlementOwner(world.SouthCastle));
            Assert.False(Game.Behavior.SettlementClaimantVotingDisabled);
        }
    }
}

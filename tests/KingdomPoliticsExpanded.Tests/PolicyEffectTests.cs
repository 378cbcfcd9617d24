/*
 * Checks how the mod's policies change the game models' numbers in the example world: crown duty
 * and land grants in clan income, road tolls in town tax, King's Mercenaries in battle and
 * contract influence, and Foreign Citizenship in loyalty, prosperity and votes. Each test starts a
 * campaign, reads a baseline or adds a policy to North's active policies, then reads one named
 * line of an explained number through Line. Expected values are worked from the example world's
 * taxes, tiers and cultures.
 */
using System.Linq;
using KingdomPoliticsExpanded.Example;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using Xunit;

namespace KingdomPoliticsExpanded.Tests
{
    public class PolicyEffectTests
    {
        private static GameModels Models => Campaign.Current.Models;

        /// <summary>
        /// Null when no line has that name. SingleOrDefault throws if two lines share it.
        /// </summary>
        private static float? Line(ExplainedNumber number, string name) =>
            number.GetLines().Where(l => l.name == name).Select(l => (float?)l.number).SingleOrDefault();

        [Fact]
        public void CrownDutyPaysTheRulerFromEveryFiefAndWithdrawsIt()
        {
            World world = Game.StartCampaign();
            world.North.ActivePolicies.Add(DefaultPolicies.CrownDuty);

            // 5% of 1000, 200 and 500 over the smoothing fraction 0.2: 250 + 50 + 125.
            Assert.Equal(425f, Line(Models.ClanFinanceModel.CalculateClanIncome(world.NorthRulers, true, true), "Crown Duty"));
            // Each fief's accumulated tax loses the duty taken from it: 1000 - 250 and 200 - 50.
            Assert.Equal(750, world.NorthTown.Town.TradeTaxAccumulated);
            Assert.Equal(150, world.NorthCastle.Town.TradeTaxAccumulated);
            // The village also pays its own income of a fifth of the rest: 375 - 75.
            Assert.Equal(300, world.NorthVillage.Village.TradeTaxAccumulated);
        }

        [Theory]
        [InlineData(Village.VillageStates.Looted)]
        [InlineData(Village.VillageStates.BeingRaided)]
        public void CrownDutySkipsRaidedVillagesOtherClansAndLeavesFiefsWithoutWithdrawals(Village.VillageStates state)
        {
            World world = Game.StartCampaign();
            world.North.ActivePolicies.Add(DefaultPolicies.CrownDuty);
            world.NorthVillage.Village.VillageState = state;

            // With the third argument false, the duty is reported but not withdrawn. Here 300 is
            // the town's 250 plus the castle's 50, with the raided village skipped.
            Assert.Equal(300f, Line(Models.ClanFinanceModel.CalculateClanIncome(world.NorthRulers, true, false), "Crown Duty"));
            Assert.Equal(1000, world.NorthTown.Town.TradeTaxAccumulated);
            // Crown Duty pays only the ruling clan, so NorthLords get no line even with
            // withdrawals on.
            Assert.Null(Line(Models.ClanFinanceModel.CalculateClanIncome(world.NorthLords, true, true), "Crown Duty"));
        }

        [Fact]
        public void LandGrantsForVeteransCutsVillageIncomeAndRaisesEliteMilitia()
        {
            World world = Game.StartCampaign();
            world.NorthVillage.Village.TradeTaxAccumulated = 505;
            // The village's income line, named after it, is a fifth of its 505: 101.
            Assert.Equal(101f, Line(Models.ClanFinanceModel.CalculateClanIncome(world.NorthRulers), "Pinefield"));
            Assert.Equal(0.06f, Models.SettlementMilitiaModel.CalculateEliteMilitiaSpawnChance(world.NorthCastle), 4);

            world.North.ActivePolicies.Add(DefaultPolicies.LandGrantsForVeterans);

            // The policy cuts that village line from 101 to 95 and raises the castle's elite
            // militia chance by 0.1.
            Assert.Equal(95f, Line(Models.ClanFinanceModel.CalculateClanIncome(world.NorthRulers), "Pinefield"));
            Assert.Equal(0.16f, Models.SettlementMilitiaModel.CalculateEliteMilitiaSpawnChance(world.NorthCastle), 4);
        }

        [Fact]
        public void RoadTollsAddThreePercentOfTheRawTax()
        {
            World world = Game.StartCampaign();
            world.North.ActivePolicies.Add(DefaultPolicies.RoadTolls);

            Assert.Equal(1030f, Models.SettlementTaxModel.CalculateTownTax(world.NorthTown.Town).ResultNumber, 3);
            // South has no Road Tolls, so its town keeps the raw 1000.
            Assert.Equal(1000f, Models.SettlementTaxModel.CalculateTownTax(world.SouthTown.Town).ResultNumber, 3);
        }

        [Fact]
        public void KingsMercenariesCutsBattleInfluenceOfClansOtherThanTheRulers()
        {
            World world = Game.StartCampaign();
            world.North.ActivePolicies.Add(DefaultPolicies.KingsMercenaries);
            var battle = new MapEvent();
            battle.AttackerSide.AddParty(world.NorthRulers.WarPartyComponents[0].MobileParty.Party);
            battle.AttackerSide.AddParty(world.NorthLords.WarPartyComponents[0].MobileParty.Party);
            var beaten = new MobileParty(world.SouthLords.Leader);
            beaten.MemberRoster.AddToCounts(world.Recruit, 200);
            battle.DefenderSide.AddParty(beaten.Party);
            // Influence is read before the battle, so only the gain from this battle is checked.
            float rulers = world.NorthRulers.Influence, lords = world.NorthLords.Influence;

            // A strength of 400 beaten by two parties: 20 each.
            battle.FinishBattle(battle.AttackerSide);

            Assert.Equal(20f, world.NorthRulers.Influence - rulers, 3);
            // The ruling clan keeps the full 20, while another clan gets 18.
            Assert.Equal(18f, world.NorthLords.Influence - lords, 3);
        }

        [Fact]
        public void MercenaryDebtGivesContractInfluenceDoubledForTheRulerUnderKingsMercenaries()
        {
            World world = Game.StartCampaign();
            world.North.MercenaryWallet = -1000;
            world.NorthRulers.Tier = 3;
            world.NorthLords.Tier = 0;
            world.NorthMercenaries.MercenaryAwardMultiplier = 2f;
            world.North.ActivePolicies.Add(DefaultPolicies.KingsMercenaries);
            const string contracts = "Kingdom Mercenary Contracts";

            // Shares 0.2 and 0.8 of the debt, over the multiplier 2.
            Assert.Equal(100f, Line(Models.ClanPoliticsModel.CalculateInfluenceChange(world.NorthLords, true), contracts));
            Assert.Equal(800f, Line(Models.ClanPoliticsModel.CalculateInfluenceChange(world.NorthRulers, true), contracts));
            // The mercenary clan itself gets no contract line.
            Assert.Null(Line(Models.ClanPoliticsModel.CalculateInfluenceChange(world.NorthMercenaries, true), contracts));
            world.NorthMercenaries.Kingdom = world.South;
            // With no mercenary clan left in North, the debt gives no one contract influence.
            Assert.Null(Line(Models.ClanPoliticsModel.CalculateInfluenceChange(world.NorthLords, true), contracts));
        }

        [Fact]
        public void ForeignCitizenshipFavorsTownsOfAnotherCultureAndClansHoldingThem()
        {
            World world = Game.StartCampaign();
            PolicyObject policy = SubModule.CustomPolicies.ForeignCitizenship;

            // Lords hold a castle of another culture: loyalty 83.33 * 0.5 and prosperity 16 for;
            // the kingdom's own town, loyalty 50 * 0.1 against.
            var decision = new KingdomPolicyDecision(world.NorthRulers, policy);
            var outcomes = decision.DetermineInitialCandidates().ToList();
            // The vote in favor: 83.33 * 0.5 + 16 = 57.667.
            Assert.Equal(57.667f, decision.DetermineSupport(world.NorthLords, outcomes[0]), 3);
            Assert.Equal(5f, decision.DetermineSupport(world.NorthLords, outcomes[1]), 3);

            world.North.ActivePolicies.Add(policy);

            Assert.Equal(0.5f, Line(Models.SettlementLoyaltyModel.CalculateLoyaltyChange(world.NorthCastle.Town), "Foreign Citizenship"));
            Assert.Equal(1f, Line(Models.SettlementProsperityModel.CalculateProsperityChange(world.NorthCastle.Town), "Foreign Citizenship"));
            Assert.Equal(-0.5f, Line(Models.SettlementLoyaltyModel.CalculateLoyaltyChange(world.NorthTown.Town), "Foreign Citizenship"));
            // The kingdom's own-culture town loses loyalty but gets no prosperity line.
            Assert.Null(Line(Models.SettlementProsperityModel.CalculateProsperityChange(world.NorthTown.Town), "Foreign Citizenship"));
        }
    }
}

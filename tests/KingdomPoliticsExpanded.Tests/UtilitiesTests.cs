using KingdomPoliticsExpanded.Example;
using Xunit;

namespace KingdomPoliticsExpanded.Tests
{
    /// <summary>
    /// The thresholds of the support helpers that the policy handlers rest on.
    /// </summary>
    public class UtilitiesTests
    {
        [Fact]
        public void InfluenceSupportIsFullWhenFallingZeroWithoutChangeAndSaturatesAtHalfTheGain()
        {
            World world = Game.StartCampaign();

            // Lords (tier 3) gain 1.5 a day.
            Assert.Equal(80f, Utilities.GetClanInfluenceSupport(world.NorthLords, 0.3f), 3);
            Assert.Equal(200f, Utilities.GetClanInfluenceSupport(world.NorthLords, 1f), 3);
            world.Player.Tier = 0;
            Assert.Equal(0f, Utilities.GetClanInfluenceSupport(world.Player, 1f));
            world.NorthLords.Influence = -100f;
            Assert.Equal(200f, Utilities.GetClanInfluenceSupport(world.NorthLords, 0.01f));
        }

        [Fact]
        public void IncomeSupportSaturatesAtATenthOfIncomeAndIsZeroWithoutIncome()
        {
            World world = Game.StartCampaign();

            // Ruler's income 20 and village 100, less 300 in wages.
            Assert.Equal(0f, Utilities.GetClanIncomeSupport(world.NorthRulers, 6f));
            world.NorthRulers.WarPartyComponents.Clear();
            Assert.Equal(100f, Utilities.GetClanIncomeSupport(world.NorthRulers, 6f), 3);
            Assert.Equal(200f, Utilities.GetClanIncomeSupport(world.NorthRulers, 50f), 3);
        }

        [Fact]
        public void ProsperitySupportFallsTwentyAPointFromFortyBetweenZeroAndTwo()
        {
            World world = Game.StartCampaign();
            var town = world.NorthTown.Town;

            // Growth of 1.2 (food 1, security 60) gives 40 - 24; weak growth of 0.2 gets more.
            Assert.Equal(16f, Utilities.GetSettlementProsperitySupport(world.NorthTown, 1f), 3);
            town.Security = 10f;
            Assert.Equal(36f, Utilities.GetSettlementProsperitySupport(world.NorthTown, 1f), 3);
            town.Security = 150f;
            Assert.Equal(0f, Utilities.GetSettlementProsperitySupport(world.NorthTown, 1f));
            town.Security = 50f;
            town.FoodStocks = 0f;
            Assert.Equal(50f, Utilities.GetSettlementProsperitySupport(world.NorthTown, 1f));
            Assert.Equal(0f, Utilities.GetSettlementProsperitySupport(world.NorthVillage, 1f));
        }

        [Fact]
        public void RestingPointsLeaveOutTheDriftAndRetiredLines()
        {
            World world = Game.StartCampaign();
            var town = world.NorthTown.Town;

            // Security: (1.5 militia - 0.8 prosperity) * 15 + 50, the bonus added first, floored at 0.
            town.Security = 0f;
            Assert.Equal(60.5f, Utilities.GetSettlementSecurityRestingPoint(world.NorthTown), 3);
            Assert.Equal(75.5f, Utilities.GetSettlementSecurityRestingPoint(world.NorthTown, 1f), 3);
            town.Prosperity = 40000f;
            Assert.Equal(0f, Utilities.GetSettlementSecurityRestingPoint(world.NorthTown));

            // Loyalty rests at 60 under an owner of its culture, 40 otherwise; villages give nothing.
            town.Loyalty = 0f;
            Assert.Equal(50f, Utilities.GetClanLoyaltySupport(world.NorthTown, 1f), 3);
            Assert.Equal(83.333f, Utilities.GetClanLoyaltySupport(world.NorthCastle, 1f), 3);
            Assert.Equal(0f, Utilities.GetClanLoyaltySupport(world.NorthVillage, 1f));

            // Militia rests at 100 in a town (75 of 100) and 40 in a village (15 of 25).
            world.NorthTown.Militia = 1000f;
            Assert.Equal(90f, Utilities.GetClanMilitiaSupport(world.NorthRulers, 1f), 3);
            Assert.Equal(40f, Utilities.GetClanMilitiaSupport(world.NorthLords, 1f), 3);
        }
    }
}

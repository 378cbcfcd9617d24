// Stand-in for the game's TaleWorlds.CampaignSystem assembly (game models, perks and helpers): a
// plain replacement that lets the mod run, not the game. Each model computes its numbers from the
// world's state by a short rule of the stand-in's own.
using System.Linq;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class CombatXpModel
    {
        public enum MissionTypeEnum
        {
            Battle,
            SimulationBattle
        }

        public abstract void GetXpFromHit(CharacterObject attackerTroop, CharacterObject captain, CharacterObject attackedTroop,
            PartyBase attackerParty, int damage, bool isFatal, MissionTypeEnum missionType, out int xpAmount);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultCombatXpModel : CombatXpModel
    {
        /// <summary>
        /// Damage times the hit troop's tier over the hitter's (each plus one), halved in a
        /// simulated battle.
        /// </summary>
        public override void GetXpFromHit(CharacterObject attackerTroop, CharacterObject captain, CharacterObject attackedTroop,
            PartyBase attackerParty, int damage, bool isFatal, MissionTypeEnum missionType, out int xpAmount)
        {
            float xp = damage * (attackedTroop.Tier + 1f) / (attackerTroop.Tier + 1f);
            xpAmount = (int)(missionType == MissionTypeEnum.SimulationBattle ? xp * 0.5f : xp);
        }
    }

    public class DefaultClanFinanceModel
    {
        public float RevenueSmoothing { get; set; } = 0.2f;

        public float RevenueSmoothenFraction() => RevenueSmoothing;

        public ExplainedNumber CalculateClanIncome(Clan clan, bool includeDescriptions = false, bool applyWithdrawals = false, bool includeDetails = false)
        {
            ExplainedNumber goldChange = new ExplainedNumber(0f, includeDescriptions);
            AddRulingClanIncome(clan, ref goldChange, applyWithdrawals);
            foreach (Village village in clan.Villages)
                goldChange.Add(CalculateVillageIncome(clan, village, applyWithdrawals), village.Settlement.Name);
            AddExpensesFromPartiesAndGarrisons(clan, ref goldChange, applyWithdrawals, includeDetails);
            return goldChange;
        }

        /// <summary>
        /// The ruling clan gets 10 for each other clan of its kingdom.
        /// </summary>
        private void AddRulingClanIncome(Clan clan, ref ExplainedNumber goldChange, bool applyWithdrawals)
        {
            if (clan.Kingdom?.RulingClan == clan)
                goldChange.Add(10f * (clan.Kingdom.Clans.Count - 1), new TextObject("Ruler's income"));
        }

        /// <summary>
        /// The smoothed share of the village's accumulated trade tax, none while it is raided;
        /// with withdrawals the share leaves the village.
        /// </summary>
        private int CalculateVillageIncome(Clan clan, Village village, bool applyWithdrawals)
        {
            if (village.VillageState == Village.VillageStates.Looted || village.VillageState == Village.VillageStates.BeingRaided)
                return 0;
            int income = (int)(village.TradeTaxAccumulated * RevenueSmoothenFraction());
            if (applyWithdrawals)
                village.TradeTaxAccumulated -= income;
            return income;
        }

        private void AddExpensesFromPartiesAndGarrisons(Clan clan, ref ExplainedNumber goldChange, bool applyWithdrawals, bool includeDetails)
        {
            foreach (WarPartyComponent warParty in clan.WarPartyComponents)
                goldChange.Add(-warParty.MobileParty.TotalWage, new TextObject("Party wages"));
        }

        /// <summary>
        /// The clan's tier plus one over the same summed for the kingdom's clans outside
        /// mercenary service.
        /// </summary>
        private float CalculateShareFactor(Clan clan) =>
            (clan.Tier + 1f) / clan.Kingdom.Clans.Where(c => !c.IsUnderMercenaryService).Sum(c => c.Tier + 1f);
    }

    public class DefaultClanPoliticsModel
    {
        public ExplainedNumber CalculateInfluenceChange(Clan clan, bool includeDescriptions = false)
        {
            ExplainedNumber influenceChange = new ExplainedNumber(0f, includeDescriptions);
            CalculateInfluenceChangeInternal(clan, ref influenceChange);
            return influenceChange;
        }

        /// <summary>
        /// Half a point a day for each clan tier; an influence debt costs 5% of it a day.
        /// </summary>
        private void CalculateInfluenceChangeInternal(Clan clan, ref ExplainedNumber influenceChange)
        {
            influenceChange.Add(clan.Tier * 0.5f, new TextObject("Clan tier"));
            if (clan.Influence < 0f)
                influenceChange.Add(clan.Influence * 0.05f, new TextObject("Influence debt"));
        }

        /// <summary>
        /// Each point of the gap costs the ruling clan a slight favor.
        /// </summary>
        public int GetInfluenceRequiredToOverrideKingdomDecision(DecisionOutcome popularOption, DecisionOutcome overridingOption, KingdomDecision decision) =>
            (int)((popularOption.TotalSupportPoints - overridingOption.TotalSupportPoints)
                * decision.GetInfluenceCostOfSupport(decision.Kingdom.RulingClan, Supporter.SupportWeights.SlightlyFavor));
    }

    public class DefaultSettlementTaxModel
    {
        /// <summary>
        /// A quarter of the prosperity, with the policies' cut of that raw tax.
        /// </summary>
        public ExplainedNumber CalculateTownTax(Town town, bool includeDescriptions = false)
        {
            float rawTax = town.Prosperity * 0.25f;
            ExplainedNumber explainedNumber = new ExplainedNumber(0f, includeDescriptions);
            explainedNumber.Add(rawTax, new TextObject("Prosperity"));
            CalculatePolicyGoldCut(town, rawTax, ref explainedNumber);
            return explainedNumber;
        }

        private void CalculatePolicyGoldCut(Town town, float rawTax, ref ExplainedNumber explainedNumber)
        {
            if (town.Settlement.OwnerClan?.Kingdom?.ActivePolicies.Contains(DefaultPolicies.TribunesOfThePeople) == true)
                explainedNumber.Add(-rawTax * 0.05f, DefaultPolicies.TribunesOfThePeople.Name);
        }
    }

    public class DefaultSettlementMilitiaModel
    {
        /// <summary>
        /// Towns raise 2.5 militia a day, castles 1.5, villages 1; 2.5% of the militia retires.
        /// </summary>
        public ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
        {
            ExplainedNumber explainedNumber = new ExplainedNumber(0f, includeDescriptions);
            explainedNumber.Add(settlement.IsTown ? 2.5f : settlement.IsCastle ? 1.5f : 1f, new TextObject("Recruits"));
            explainedNumber.Add(-settlement.Militia * 0.025f, new TextObject("Retired"));
            return explainedNumber;
        }

        public float CalculateEliteMilitiaSpawnChance(Settlement settlement) => (settlement.OwnerClan?.Tier ?? 0) * 0.02f;
    }

    public class DefaultSettlementSecurityModel
    {
        public float SecurityDriftMedium { get; set; } = 50f;

        /// <summary>
        /// Militia raises security, prosperity lowers it, and it drifts a fifteenth of the way to
        /// the medium.
        /// </summary>
        public ExplainedNumber CalculateSecurityChange(Town town, bool includeDescriptions = false)
        {
            ExplainedNumber explainedNumber = new ExplainedNumber(0f, includeDescriptions);
            explainedNumber.Add(town.Settlement.Militia * 0.01f, new TextObject("Militia"));
            explainedNumber.Add(-town.Prosperity * 0.0002f, new TextObject("Prosperity"));
            explainedNumber.Add((SecurityDriftMedium - town.Security) / 15f, GameTexts.FindText("str_security_drift"));
            return explainedNumber;
        }
    }

    public class DefaultSettlementLoyaltyModel
    {
        public float LoyaltyDriftMedium { get; set; } = 50f;

        /// <summary>
        /// An owner clan of the town's culture adds 1, another culture takes 1, the policies add
        /// theirs, and loyalty drifts a tenth of the way to the medium.
        /// </summary>
        public ExplainedNumber CalculateLoyaltyChange(Town town, bool includeDescriptions = false)
        {
            ExplainedNumber explainedNumber = new ExplainedNumber(0f, includeDescriptions);
            explainedNumber.Add(town.Settlement.OwnerClan?.Culture == town.Settlement.Culture ? 1f : -1f, new TextObject("Owner culture"));
            GetSettlementLoyaltyChangeDueToPolicies(town, ref explainedNumber);
            explainedNumber.Add((LoyaltyDriftMedium - town.Loyalty) * 0.1f, GameTexts.FindText("str_loyalty_drift"));
            return explainedNumber;
        }

        private void GetSettlementLoyaltyChangeDueToPolicies(Town town, ref ExplainedNumber explainedNumber)
        {
            if (town.Settlement.OwnerClan?.Kingdom?.ActivePolicies.Contains(DefaultPolicies.TribunesOfThePeople) == true)
                explainedNumber.Add(1f, DefaultPolicies.TribunesOfThePeople.Name);
        }
    }

    public class DefaultSettlementProsperityModel
    {
        /// <summary>
        /// Food in store adds 1, an empty store takes 1, and security above or below 50 moves
        /// prosperity by up to 1.
        /// </summary>
        public ExplainedNumber CalculateProsperityChange(Town fortification, bool includeDescriptions = false)
        {
            ExplainedNumber explainedNumber = new ExplainedNumber(0f, includeDescriptions);
            explainedNumber.Add(fortification.FoodStocks > 0f ? 1f : -1f, new TextObject("Food"));
            explainedNumber.Add((fortification.Security - 50f) / 50f, new TextObject("Security"));
            return explainedNumber;
        }
    }

    public class DefaultSettlementFoodModel
    {
        /// <summary>
        /// A town produces 10 food a day, a castle 4, and every 500 prosperity eats 1.
        /// </summary>
        public ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true, bool includeDescriptions = false)
        {
            ExplainedNumber explainedNumber = new ExplainedNumber(0f, includeDescriptions);
            explainedNumber.Add(town.IsCastle ? 4f : 10f, new TextObject("Production"));
            explainedNumber.Add(-town.Prosperity / 500f, new TextObject("Prosperity"));
            return explainedNumber;
        }
    }

    public class DefaultMapDistanceModel
    {
        /// <summary>
        /// The straight distance between the two; true when it is within the maximum.
        /// </summary>
        public bool GetDistance(Settlement fromSettlement, Settlement toSettlement, float maximumDistance, out float distance)
        {
            distance = fromSettlement.Position2D.Distance(toSettlement.Position2D);
            return distance <= maximumDistance;
        }
    }
}

namespace TaleWorlds.CampaignSystem.CharacterDevelopment
{
    public class PerkObject : MBObjectBase
    {
        public PerkObject(string stringId, string name, float primaryBonus) : base(stringId)
        {
            Name = new TextObject(name);
            PrimaryBonus = primaryBonus;
        }

        public TextObject Name { get; }

        public float PrimaryBonus { get; }
    }

    public class DefaultPerks
    {
        public static class Trade
        {
            public static PerkObject ContentTrades { get; } = new PerkObject("TradeContentTrades", "Content Trades", 0.1f);
        }

        public static class Crossbow
        {
            public static PerkObject Steady { get; } = new PerkObject("CrossbowSteady", "Steady", 0.05f);
        }

        public static class Roguery
        {
            public static PerkObject SaltTheEarth { get; } = new PerkObject("RoguerySaltTheEarth", "Salt the Earth", 0.1f);
        }

        public static class Steward
        {
            public static PerkObject GivingHands { get; } = new PerkObject("StewardGivingHands", "Giving Hands", 0.05f);
        }
    }
}

namespace Helpers
{
    using TaleWorlds.CampaignSystem;

    public static class PerkHelper
    {
        /// <summary>
        /// Adds the perk's bonus as a factor when the leader of the town's owner clan has it.
        /// </summary>
        public static void AddPerkBonusForTown(PerkObject perk, Town town, ref ExplainedNumber bonuses)
        {
            if (town.Settlement.OwnerClan?.Leader?.GetPerkValue(perk) == true)
                bonuses.AddFactor(perk.PrimaryBonus, perk.Name);
        }
    }
}

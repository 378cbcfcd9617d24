/*
 * Computes numbers for clans and settlements from the campaign's models, mostly to score how much
 * support a clan gets. Some helpers call model methods by name through AccessTools, passing
 * arguments in object arrays and reading results back from them. The resting-point helpers sum a
 * model's explained-number lines, leave out the drift or retirement line, and scale what remains
 * into an equilibrium value. The clan-level helpers add up clamped per-settlement scores
 * multiplied by amount.
 */
using HarmonyLib;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace KingdomPoliticsExpanded
{
    /// <summary>
    /// Will be used for any helpful functions.
    /// </summary>
    internal class Utilities
    {
        private static float GetClanDailyInfluenceChange(Clan clan)
        {
            // Used only by GetClanInfluenceSupport.
            return Campaign.Current.Models.ClanPoliticsModel.CalculateInfluenceChange(clan, false).ResultNumber;
        }

        internal static float GetTownTariffs(Town town)
        {
            // The base is accumulated trade tax divided by the smoothing fraction and truncated to
            // int before the perk bonuses are added.
            ExplainedNumber explainedNumber = new ExplainedNumber((int)(town.TradeTaxAccumulated / Campaign.Current.Models.ClanFinanceModel.RevenueSmoothenFraction()), false, null);
            Helpers.PerkHelper.AddPerkBonusForTown(DefaultPerks.Trade.ContentTrades, town, ref explainedNumber);
            Helpers.PerkHelper.AddPerkBonusForTown(DefaultPerks.Crossbow.Steady, town, ref explainedNumber);
            Helpers.PerkHelper.AddPerkBonusForTown(DefaultPerks.Roguery.SaltTheEarth, town, ref explainedNumber);
            Helpers.PerkHelper.AddPerkBonusForTown(DefaultPerks.Steward.GivingHands, town, ref explainedNumber);
            return explainedNumber.ResultNumber;
        }

        internal static float GetClanDailyVillageIncome(Clan clan)
        {
            var newSum = 0f;

            foreach (var v in clan.Villages)
            {
                // Null villages are skipped. Each remaining village's income comes from a
                // reflective call, and the unboxing cast requires that method to return int.
                if (v == null) continue;
                object[] ps = new object[]
                {
                    clan,
                    v,
                    false
                };
                var res = (int) AccessTools.Method(Campaign.Current.Models.ClanFinanceModel.GetType(), "CalculateVillageIncome")
                    .Invoke(Campaign.Current.Models.ClanFinanceModel, ps);
                newSum +=
                    res;

            }
            return newSum;
        }

        /// <summary>
        /// ExplainedNumber is a struct, so the invoked method updates the boxed copy in ps[1].
        /// Reading ps[1] back afterwards is what captures those expenses, because the local
        /// variable never changes.
        /// </summary>
        internal static float GetClanDailyPartyExpenses(Clan clan)
        {
            ExplainedNumber goldChange = new ExplainedNumber(0f);
            object[] ps = new object[]
            {
                clan,
                goldChange,
                false,
                false
            };
            AccessTools.Method(Campaign.Current.Models.ClanFinanceModel.GetType(), "AddExpensesFromPartiesAndGarrisons")
                .Invoke(Campaign.Current.Models.ClanFinanceModel, ps);

            goldChange = (ExplainedNumber) ps[1];
            return goldChange.ResultNumber;
        }

        /// <summary>
        /// Uses the settlement's militia change when a settlement is given, otherwise the existing
        /// value. Every line except "Retired" is summed and then divided by 0.025, so a daily
        /// change of 2.5 gives 100.
        /// </summary>
        private static float GetSettlementMilitiaRestingPoint(
            Settlement settlement,
            ExplainedNumber existing)
        {
            ExplainedNumber explainedNumber;
            if (settlement != null)
                explainedNumber = Campaign.Current.Models.SettlementMilitiaModel.CalculateMilitiaChange(settlement);
            else
                explainedNumber = existing;
            // Lines are matched against the localized text, so a line counts as retired only if
            // its name equals this translation.
            string retiredLine = new TextObject("{=gHnfFi1s}Retired").ToString();
            float dailyChange = 0.0f;
            foreach ((string, float Number) line in explainedNumber.GetLines())
            {
                if (line.Item1 != retiredLine)
                    dailyChange += line.Item2;
            }
            return dailyChange / 0.025f;
        }

        /// <summary>
        /// The target and cap are 400 and 100 for towns, 300 and 50 for castles, and 100 and 25 for
        /// anything else. For example, a town with resting point 100 adds (1 - 100/400) * 100 = 75
        /// * amount. A negative resting point is floored at 0, which gives the full cap.
        /// </summary>
        internal static float GetClanMilitiaSupport(Clan clan, float amount)
        {
            float support = 0f;
            foreach (Settlement settlement in clan.Settlements)
            {
                if (settlement == null)
                    continue;
                // The empty ExplainedNumber is ignored here because the settlement is never null
                // at this point.
                float restingPoint = GetSettlementMilitiaRestingPoint(settlement, new ExplainedNumber());
                if (restingPoint < 0f)
                    restingPoint = 0.0f;

                var militiaTarget = 100f;
                var supportCap = 25f;
                if (settlement.IsTown)
                {
                    supportCap = 100f;
                    militiaTarget = 400f;
                }

                if (settlement.IsCastle)
                {
                    supportCap = 50f;
                    militiaTarget = 300f;
                }
                support += MBMath.ClampFloat(1f-restingPoint / militiaTarget, 0.0f, 1.0f) * supportCap
                       * amount;
            }

            return support;
        }

        /// <summary>
        /// Requires s.Town. The drift line is left out, withBonus is added to the daily change, and
        /// the result is multiplied by 15 and offset by SecurityDriftMedium, so a daily change of 2
        /// gives 30 plus that medium. Values below 0 become 0.
        /// </summary>
        internal static float GetSettlementSecurityRestingPoint(Settlement s, float withBonus = 0f)
        {
            string driftLine = GameTexts.FindText("str_security_drift").ToString();
            ExplainedNumber explainedNumber = Campaign.Current.Models.SettlementSecurityModel.CalculateSecurityChange(s.Town);
            float dailyChange = 0.0f;
            foreach ((string, float Number) line in explainedNumber.GetLines())
            {
                if (line.Item1 != driftLine)
                    dailyChange += line.Item2;
            }

            if(withBonus!=0f)
                dailyChange+=withBonus;

            float restingPoint = dailyChange * 15f + Campaign.Current.Models.SettlementSecurityModel.SecurityDriftMedium;
            if (restingPoint < 0f)
                restingPoint = 0.0f;
            return restingPoint;
        }

        internal static float GetClanSecuritySupport(Clan clan, float amount)
        {
            var val = 0f;
            var max = 100f;

            // Only towns and castles with a Town count, each adding up to 75 * amount; a resting
            // point of 60 adds 0.4 * 75 = 30 * amount.
            foreach (Settlement s in clan.Settlements)
            {
                if (s?.Town == null || (!s.IsTown && !s.IsCastle)) continue ;
                var restingPoint = GetSettlementSecurityRestingPoint(s);
                val += MBMath.ClampFloat((1f - restingPoint / max), 0f, 1f) * 75f * amount;
            }

            return val;
        }

        /// <summary>
        /// Gives 0 for null settlements and for settlements that are neither towns nor castles. The
        /// daily change without the drift line is divided by 0.1 and offset by LoyaltyDriftMedium,
        /// then measured against 90; a resting point of 45 gives 0.5 * 150 = 75 * amount.
        /// </summary>
        internal static float GetClanLoyaltySupport(Settlement settlement, float amount)
        {
            var max = 90f;

            var driftLine = GameTexts.FindText("str_loyalty_drift").ToString();
            if (settlement?.Town == null || (!settlement.IsTown && !settlement.IsCastle)) return 0f;

            var loyaltyChange =
                Campaign.Current.Models.SettlementLoyaltyModel.CalculateLoyaltyChange(settlement.Town);
            float dailyChange = 0.0f;
            foreach ((string, float Number) line in loyaltyChange.GetLines())
                if (line.Item1 != driftLine)
                    dailyChange += line.Item2;
            float restingPoint = dailyChange/0.1f +
                         Campaign.Current.Models.SettlementLoyaltyModel.LoyaltyDriftMedium;
            if (restingPoint < 0f)
                restingPoint = 0.0f;

            return MBMath.ClampFloat((1f - restingPoint / max), 0f,
                1f) * 150f * amount;


        }

        internal static float GetClanLoyaltySupport(Clan clan, float amount)
        {
            var val = 0f;

            foreach (Settlement s in clan.Settlements)
            {
                // Null and non-fortified settlements are handled by the overload, which returns 0
                // for them.
                val += GetClanLoyaltySupport(s, amount);

            }

            return val;
        }

        /// <summary>
        /// A negative daily influence change returns the full 200 whatever the amount, and zero
        /// change returns 0. Otherwise the amount-to-change ratio is clamped to 0.5 and doubled:
        /// with a daily change of 4 and an amount of 1, the ratio 0.25 becomes 0.5, giving 100.
        /// </summary>
        internal static float GetClanInfluenceSupport(Clan clan, float amount)
        {
            var dailyChange = GetClanDailyInfluenceChange(clan);
            var supportMod = 0f;

            if (dailyChange<0f) return 200f;
            if (dailyChange > 0f)
            {
                supportMod = MathF.Abs(amount / dailyChange);
            }
            supportMod = MBMath.ClampFloat(supportMod, 0f, .5f) * 2f;
            return 200f * supportMod;
        }

        /// <summary>
        /// The ratio of amount to daily income is clamped at 0.1 and scaled by 10, so an amount of
        /// a tenth of the income or more reaches 200. For example, income 1000 with amount 50 gives
        /// 0.05, then 0.5, then 100. Income of zero or less gives 0.
        /// </summary>
        internal static float GetClanIncomeSupport(Clan clan, float amount)
        {
            var dailyCharge =
                Campaign.Current.Models.ClanFinanceModel.CalculateClanIncome(clan).ResultNumber;
            var supportMod = 0f;
            if (dailyCharge > 0f)
            {
               supportMod= MathF.Abs(amount / dailyCharge);
            }
            supportMod = MBMath.ClampFloat(supportMod, 0f, .1f) * 10f;
            return 200f * supportMod;
        }

        /// <summary>
        /// The amount is not used. Growth above 2 per day gives 0, growth at or below 0 gives 50,
        /// and values in between fall from 40 by 20 per point, so 1.5 gives 10.
        /// </summary>
        internal static float GetSettlementProsperitySupport(Settlement s, float amount)
        {
            // Only towns and castles with a Town are scored.
            if (s?.Town == null || (!s.IsCastle && !s.IsTown)) return 0f;
            var prosChange = Campaign.Current.Models.SettlementProsperityModel
                .CalculateProsperityChange(s.Town).ResultNumber;

            if (prosChange > 2f) return 0f;
           
            if (prosChange <= 0f) return 50f;          
            return (1f - prosChange * .5f) * 40f;


        }

        /// <summary>
        /// Each settlement contributes at most 50, so a clan with n settlements tops out at 50n.
        /// </summary>
        internal static float GetClanProsperitySupport(Clan clan, float amount)
        {
            var val = 0f;

            foreach (Settlement s in clan.Settlements)
            {
                val += GetSettlementProsperitySupport(s,amount);

            }

            return val;
        }
    }
}

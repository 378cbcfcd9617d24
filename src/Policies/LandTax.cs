/*
 * Returns (positive, negative) for land tax. The ruling clan gets income support for 5% of the
 * daily village income of every other clan in the kingdom. Other clans put their leader's relation
 * with the ruler on one side by its sign, and put income support for 5% of their own village
 * income on the negative side.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class LandTax
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                float totalClanVillageIncome = 0f;
                foreach (var kingdomClan in clan.Kingdom.Clans)
                {
                    // The ruler's own villages are left out, so with two vassal clans earning 100
                    // and 60 a day, the amount passed is 8.
                    if (kingdomClan == clan)
                    {
                        continue;
                    }

                    totalClanVillageIncome += Utilities.GetClanDailyVillageIncome(kingdomClan) * 0.05f;
                }

                positiveRatingSum += Utilities.GetClanIncomeSupport(clan, totalClanVillageIncome);
            }
            else
            {
                // Check relation between clan and rulingclan
                int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

                if (relation < 0) { negativeRatingSum += -relation; }
                else { positiveRatingSum += relation; }

                float clanVillageIncome = Utilities.GetClanDailyVillageIncome(clan) * 0.05f;

                negativeRatingSum += Utilities.GetClanIncomeSupport(clan, clanVillageIncome);
            }

            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

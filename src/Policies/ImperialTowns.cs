/*
 * Returns (positive, negative) for imperial towns. The ruling clan gets loyalty and prosperity
 * support at factor 1 plus a flat 50, all on the positive side, and nothing negative. Other clans
 * put their leader's relation with the ruler's leader on one side by its sign, and add loyalty
 * support at 0.3 to the negative side.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class ImperialTowns
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                positiveRatingSum += Utilities.GetClanLoyaltySupport(clan, 1f);
                positiveRatingSum += Utilities.GetClanProsperitySupport(clan, 1f);
                // Frame this castles to me, they'll do what I say!
                positiveRatingSum += 50f;
            }
            else
            {
                // Check relation between clan and rulingclan
                int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

                if (relation < 0) { negativeRatingSum += -relation; }
                else { positiveRatingSum += relation; }

                
                negativeRatingSum += Utilities.GetClanLoyaltySupport(clan, 0.3f);
            }
            return (positiveRatingSum, negativeRatingSum);
        }
    }
}

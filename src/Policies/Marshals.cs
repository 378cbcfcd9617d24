/*
 * The ruling clan returns 50 first if its tier is 5 or more, or 0 otherwise, with influence
 * support second. Other clans return the negative sum first: 100 at tier 5 or above, plus their
 * leader's relation split by sign, so tier 5 with relation -10 gives 110.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class Marshals
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeRatingSum = 0f;
            float positiveRatingSum = 0f;

            // We always suppose it'll be approved/got
            if (clan.Kingdom.RulingClan == clan)
            {
                return (clan.Tier >= 5 ? 50f : 0f, Utilities.GetClanInfluenceSupport(clan, 1f));
            }

            if (clan.Tier >= 5)
            {
                negativeRatingSum += 100;
            }

            // Check relation between clan and rulingclan
            int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);

            if (relation < 0) { negativeRatingSum += -relation; }
            else { positiveRatingSum += relation; }

            return (negativeRatingSum, positiveRatingSum);
        }
    }
}

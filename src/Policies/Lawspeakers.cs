/*
 * Puts the clan's influence support at factor 1 in the first item when its leader's Charm is above
 * 100, and in the second item when Charm is 100 or below.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace KingdomPoliticsExpanded.Policies
{
    internal class Lawspeakers
    {
        internal static (float, float) Handle(Clan clan)
        {
            if (clan.Leader.GetSkillValue(DefaultSkills.Charm) > 100)
            {
                return (Utilities.GetClanInfluenceSupport(clan, 1f), 0f); // Clan influence support
            }

            return (0f, Utilities.GetClanInfluenceSupport(clan, 1f)); // Clan influence support
        }
    }
}

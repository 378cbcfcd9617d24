/*
 * Clans of tier 3 or higher get influence support at 0.5 as the first item, and lower tiers get
 * (0, 0).
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class Senate
    {
        internal static (float, float) Handle(Clan clan)
        {
            if (clan.Tier >= 3)
            {
                return (Utilities.GetClanInfluenceSupport(clan, 0.5f), 0f);
            }
            return (0f, 0f);
        }
    }
}

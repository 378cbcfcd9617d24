/*
 * Always returns (0, 0) for any clan, so this policy adds no rating.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class KingsMercenaries
    {
        internal static (float, float) Handle(Clan clan)
        {
            return (0f, 0f);
        }
    }
}

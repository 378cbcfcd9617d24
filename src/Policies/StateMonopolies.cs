/*
 * Always returns (0, 0) for any clan, adding nothing to either side.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class StateMonopolies
    {
        internal static (float, float) Handle(Clan clan)
        {
            return (0f, 0f);
        }
    }
}

/*
 * Returns (50, -50) if any of the clan's settlements is a castle, however many there are, and (0,
 * 0) if none is, including for a clan with no settlements.
 */
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.Policies
{
    internal class CastleCharters
    {
        internal static (float, float) Handle(Clan clan)
        {
            bool hasCastle = false;

            foreach (var settlement in clan.Settlements)
            {
                if (settlement.IsCastle)
                {
                    hasCastle = true;
                }
            }

            if (hasCastle)
            {
                return (50f, -50f); // Feudal rights are extended to the clan.
            }

            return (0f, 0f);
        }
    }
}

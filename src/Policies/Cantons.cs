/*
 * Scores one clan's stance on the Cantons policy and returns a supporters total and an opposition
 * total. Support is a fixed 50 plus the clan's militia support. Opposition comes from
 * Utilities.GetClanIncomeSupport, fed with a tenth of the town tax of every town and castle the
 * clan owns.
 */
using KingdomPoliticsExpanded.Policies;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation.Tags;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Issues;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace KingdomPoliticsExpanded.Policies
{
    internal class Cantons
    {
        internal static (float supporters, float opposition) Handle(Clan clan)
        {
            float baseSupport = 50; // To reflect how much of a fundamental change this is
            float supporters = baseSupport;
            supporters += Utilities.GetClanMilitiaSupport(clan, 1.0f);

            float cantonBaseIncome = 0;

            // Sum of what we would get from the taxes without the Cantons policy
            foreach (Settlement settlement in clan.Settlements)
            {
                // Villages and settlements without a Town component are skipped, and the
                // null-conditional also steps over null entries.
                if (settlement?.Town == null || (!settlement.IsCastle && !settlement.IsTown))
                {
                    continue;
                }

                // For example, fiefs whose computed tax is 300 and 120 give 30 + 12 = 42.
                cantonBaseIncome += Campaign.Current.Models.SettlementTaxModel.CalculateTownTax(settlement.Town).ResultNumber * 0.10f;
            }
            float opposition = Utilities.GetClanIncomeSupport(clan, cantonBaseIncome);
            return (supporters, opposition);
        }
    }
}

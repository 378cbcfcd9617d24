/*
 * Returns negativeSum first and positiveSum second. The ruling clan starts positiveSum at 200, and
 * other clans put their leader's relation with the ruler's leader on one side by its sign.
 * negativeSum then gains influence support at 0.1 per settlement, so a clan with 4 settlements
 * passes 0.4.
 */
using TaleWorlds.CampaignSystem;
using System;
using System.Linq;

namespace KingdomPoliticsExpanded.Policies
{
    internal class FeudalInheritance
    {
        internal static (float, float) Handle(Clan clan)
        {
            float negativeSum = 0f;
            float positiveSum = 0f;

            if (clan.Kingdom.RulingClan == clan)
            {
                positiveSum = 200f;
            }
            else
            {
                int relation = clan.Leader.GetRelation(clan.Kingdom.RulingClan.Leader);
                if (relation < 0)
                {
                    negativeSum += -relation;
                }
                else
                {
                    positiveSum += relation;
                }
            }

            negativeSum += Utilities.GetClanInfluenceSupport(clan, clan.Settlements.Count * 0.1f);

            return (negativeSum, positiveSum);
        }
    }
}

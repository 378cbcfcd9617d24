// Stand-in for the game's TaleWorlds.CampaignSystem assembly (campaign actions): a plain
// replacement that lets the mod run, not the game.
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class GainKingdomInfluenceAction
    {
        public static void ApplyForBattle(Hero hero, float value)
        {
            if (hero.Clan != null)
                hero.Clan.Influence += value;
        }
    }

    public static class DeclareWarAction
    {
        public enum DeclareWarDetail
        {
            Default
        }

        public static void ApplyByDefault(IFaction faction1, IFaction faction2)
        {
            FactionManager.DeclareWar(faction1, faction2);
            CampaignEvents.WarDeclared.Invoke(faction1, faction2, DeclareWarDetail.Default);
        }
    }

    public static class ChangeOwnerOfSettlementAction
    {
        public enum ChangeOwnerOfSettlementDetail
        {
            Default,
            BySiege
        }

        public static void ApplyByDefault(Hero hero, Settlement settlement) =>
            Apply(settlement, hero, null, ChangeOwnerOfSettlementDetail.Default);

        /// <summary>
        /// The capturer's clan takes the settlement and its kingdom decides who is awarded it.
        /// </summary>
        public static void ApplyBySiege(Hero newOwner, Hero capturerHero, Settlement settlement) =>
            Apply(settlement, newOwner, capturerHero, ChangeOwnerOfSettlementDetail.BySiege);

        private static void Apply(Settlement settlement, Hero newOwner, Hero capturerHero, ChangeOwnerOfSettlementDetail detail)
        {
            Hero oldOwner = settlement.OwnerClan?.Leader;
            bool openToClaim = detail == ChangeOwnerOfSettlementDetail.BySiege;
            settlement.OwnerClan = newOwner.Clan;
            if (openToClaim && settlement.Town != null)
                settlement.Town.LastCapturedBy = capturerHero.Clan;

            CampaignEvents.OnSettlementOwnerChangedEvent.Invoke(settlement, openToClaim, newOwner, oldOwner, capturerHero, detail);
            if (openToClaim && newOwner.Clan.Kingdom != null)
                newOwner.Clan.Kingdom.AddDecision(new SettlementClaimantDecision(capturerHero.Clan, settlement));
        }
    }
}

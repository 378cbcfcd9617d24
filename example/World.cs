/*
 * Builds the small campaign world the example runs on. The constructor makes two kingdoms, then
 * the clans inside them, then towns, castles and villages owned by those clans. Each one is
 * registered in the shared Objects manager, and that manager and the player's clan are then handed
 * to a new Campaign. The order matters: clans read their kingdom's culture, and settlements need
 * their owner clan to exist.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace KingdomPoliticsExpanded.Example
{
    /// <summary>
    /// A small world: two kingdoms of different cultures, each with a ruling clan, another clan
    /// and a mercenary clan, their towns, castles and villages, and the player's clan on its own.
    /// </summary>
    public class World
    {
        public readonly CultureObject Northern = new CultureObject("northern");
        public readonly CultureObject Southern = new CultureObject("southern");
        public readonly CharacterObject Recruit = new CharacterObject("recruit", 1, 100);
        public readonly CharacterObject Veteran = new CharacterObject("veteran", 4, 120);
        /// <summary>
        /// Every kingdom, clan and settlement made here is added to this manager, which the
        /// Campaign then reads as its world.
        /// </summary>
        public readonly CampaignObjectManager Objects = new CampaignObjectManager();
        public readonly Kingdom North;
        public readonly Kingdom South;
        public readonly Clan NorthRulers, NorthLords, NorthMercenaries;
        public readonly Clan SouthRulers, SouthLords, SouthMercenaries;
        public readonly Clan Player;
        public readonly Settlement NorthTown, NorthCastle, NorthVillage;
        public readonly Settlement SouthTown, SouthCastle, SouthVillage;

        public World()
        {
            North = AddKingdom("north", "North", Northern);
            South = AddKingdom("south", "South", Southern);
            NorthRulers = AddClan("north_rulers", "Northern Rulers", North, 5);
            NorthLords = AddClan("north_lords", "Northern Lords", North, 3);
            NorthMercenaries = AddClan("north_mercenaries", "Northern Mercenaries", North, 2);
            SouthRulers = AddClan("south_rulers", "Southern Rulers", South, 5);
            SouthLords = AddClan("south_lords", "Southern Lords", South, 3);
            SouthMercenaries = AddClan("south_mercenaries", "Southern Mercenaries", South, 2);
            // With no kingdom, the clan takes the Northern culture; at tier 1 it gets 100
            // influence, 5000 gold and a party of 10 recruits and 2 veterans.
            Player = AddClan("player", "Player's Clan", null, 1);
            // Clans under mercenary service are left out of settlement-claimant candidates and of
            // kingdom election supporters, so each kingdom votes with its rulers and lords only.
            NorthMercenaries.IsUnderMercenaryService = SouthMercenaries.IsUnderMercenaryService = true;
            North.RulingClan = NorthRulers;
            South.RulingClan = SouthRulers;

            // Settlement positions span x 0 to 40 and y 0 to 100, so Campaign.MapDiagonal, the
            // diagonal of the box around all settlements, is the square root of 40 squared plus
            // 100 squared, about 107.7.
            NorthTown = AddTown("north_town", "Northwatch", Northern, NorthRulers, new Vec2(0f, 100f), false);
            NorthCastle = AddTown("north_castle", "Southgate Keep", Southern, NorthLords, new Vec2(30f, 60f), true);
            NorthVillage = AddVillage("north_village", "Pinefield", Northern, NorthRulers, new Vec2(10f, 90f));
            SouthTown = AddTown("south_town", "Sunharbor", Southern, SouthRulers, new Vec2(0f, 0f), false);
            SouthCastle = AddTown("south_castle", "Redrock", Southern, SouthLords, new Vec2(40f, 20f), true);
            SouthVillage = AddVillage("south_village", "Olive Hill", Southern, SouthLords, new Vec2(20f, 10f));

            Campaign = new Campaign(Objects, Player);
        }

        public Campaign Campaign { get; }

        private Kingdom AddKingdom(string id, string name, CultureObject culture)
        {
            Kingdom kingdom = new Kingdom(id, name, culture);
            Objects.Kingdoms.Add(kingdom);
            return kingdom;
        }

        /// <summary>
        /// Tier scales everything: tier 5 gives 500 influence, 25000 leader gold and a party of 50
        /// recruits and 10 veterans. The party is listed among the clan's war parties, whose total
        /// strength raises the clan's merit in settlement-claimant decisions.
        /// </summary>
        public Clan AddClan(string id, string name, Kingdom kingdom, int tier)
        {
            Clan clan = new Clan(id, name, kingdom?.Culture ?? Northern) { Kingdom = kingdom, Tier = tier, Influence = 100f * tier };
            clan.Leader = new Hero(id + "_leader", name + " Leader", clan) { Gold = 5000 * tier };
            MobileParty party = new MobileParty(clan.Leader);
            party.MemberRoster.AddToCounts(Recruit, 10 * tier);
            party.MemberRoster.AddToCounts(Veteran, 2 * tier);
            clan.WarPartyComponents.Add(new WarPartyComponent(party));
            Objects.Clans.Add(clan);
            return clan;
        }

        /// <summary>
        /// Castles start with 60 militia, 1000 prosperity and 200 accumulated trade tax, and towns
        /// with 150, 4000 and 1000; security, loyalty and food stocks are the same for both.
        /// </summary>
        private Settlement AddTown(string id, string name, CultureObject culture, Clan owner, Vec2 position, bool isCastle)
        {
            Settlement settlement = new Settlement(id, name, culture, position) { OwnerClan = owner, Militia = isCastle ? 60f : 150f };
            new Town(settlement, isCastle)
            {
                Prosperity = isCastle ? 1000f : 4000f,
                Security = 60f,
                Loyalty = 55f,
                FoodStocks = 100f,
                TradeTaxAccumulated = isCastle ? 200 : 1000,
            };
            Objects.Settlements.Add(settlement);
            return settlement;
        }

        /// <summary>
        /// Villages get a fixed 20 militia and 500 accumulated trade tax, and set none of the town
        /// values.
        /// </summary>
        private Settlement AddVillage(string id, string name, CultureObject culture, Clan owner, Vec2 position)
        {
            Settlement settlement = new Settlement(id, name, culture, position) { OwnerClan = owner, Militia = 20f };
            new Village(settlement) { TradeTaxAccumulated = 500 };
            Objects.Settlements.Add(settlement);
            return settlement;
        }
    }
}

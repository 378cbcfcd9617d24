// Stand-in for the game's TaleWorlds.CampaignSystem assembly (settlements, parties and rosters): a
// plain replacement that lets the mod run, not the game.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Settlements
{
    /// <summary>
    /// The game's Settlement.GetSettlementValueForFaction asks the campaign's settlement value
    /// model, while this stub's own formula puts a value of 100 plus a twentieth of prosperity on a
    /// castle, doubles it for a town, takes 0.3 of it for anything else, and adds a fifth for a
    /// faction of the same culture.
    /// </summary>
    public class Settlement : MBObjectBase
    {
        public Settlement(string stringId, string name, CultureObject culture, Vec2 position2D) : base(stringId)
        {
            Name = new TextObject(name);
            Culture = culture;
            Position2D = position2D;
            Party = new PartyBase(this);
        }

        public TextObject Name { get; }

        public CultureObject Culture { get; set; }

        public Vec2 Position2D { get; set; }

        public PartyBase Party { get; }

        public Clan OwnerClan { get; set; }

        public Town Town { get; internal set; }

        public Village Village { get; internal set; }

        public float Militia { get; set; }

        public bool IsTown => Town != null && !Town.IsCastle;

        public bool IsCastle => Town != null && Town.IsCastle;

        public bool IsFortification => Town != null;

        public bool IsVillage => Village != null;

        public bool IsRaided => Village?.VillageState == Village.VillageStates.Looted;

        public IFaction MapFaction => OwnerClan?.MapFaction;

        /// <summary>
        /// Towns are worth twice a castle and grow with prosperity; a faction of the same culture
        /// values them a fifth more.
        /// </summary>
        public float GetSettlementValueForFaction(IFaction faction) =>
            (IsTown ? 2f : IsCastle ? 1f : 0.3f) * (100f + (Town?.Prosperity ?? 0f) / 20f) * (faction?.Culture == Culture ? 1.2f : 1f);
    }

    public class Town
    {
        public Town(Settlement settlement, bool isCastle = false)
        {
            Settlement = settlement;
            IsCastle = isCastle;
            settlement.Town = this;
        }

        public Settlement Settlement { get; }

        public bool IsCastle { get; }

        public PartyBase Owner => Settlement.Party;

        public float Prosperity { get; set; }

        public float Security { get; set; }

        public float Loyalty { get; set; }

        public float FoodStocks { get; set; }

        public int TradeTaxAccumulated { get; set; }

        public Clan LastCapturedBy { get; set; }
    }

    public class Village
    {
        public enum VillageStates
        {
            Normal,
            BeingRaided,
            Looted
        }

        public Village(Settlement settlement)
        {
            Settlement = settlement;
            settlement.Village = this;
        }

        public Settlement Settlement { get; }

        public VillageStates VillageState { get; set; }

        public int TradeTaxAccumulated { get; set; }
    }
}

namespace TaleWorlds.CampaignSystem.Party
{
    public class PartyBase
    {
        internal PartyBase(Settlements.Settlement settlement)
        {
            Settlement = settlement;
        }

        internal PartyBase(MobileParty mobileParty)
        {
            MobileParty = mobileParty;
        }

        public Settlements.Settlement Settlement { get; }

        public MobileParty MobileParty { get; }

        public Hero Owner => MobileParty != null ? MobileParty.LeaderHero : Settlement.OwnerClan?.Leader;

        public TroopRoster MemberRoster { get; } = new TroopRoster();

        public float TotalStrength => MemberRoster.Sum(e => e.Number * (e.Character.Tier + 1f));
    }

    public class MobileParty
    {
        public MobileParty(Hero leaderHero)
        {
            LeaderHero = leaderHero;
            Party = new PartyBase(this);
        }

        public Hero LeaderHero { get; }

        public PartyBase Party { get; }

        public TroopRoster MemberRoster => Party.MemberRoster;

        /// <summary>
        /// The game's TotalWage comes from the campaign's party wage model; this stub charges two
        /// gold per tier plus one for each troop.
        /// </summary>
        public int TotalWage => MemberRoster.Sum(e => e.Number * (e.Character.Tier + 1) * 2);
    }
}

namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public abstract class PartyComponent
    {
        public MobileParty MobileParty { get; protected set; }
    }

    public class WarPartyComponent : PartyComponent
    {
        public WarPartyComponent(MobileParty mobileParty)
        {
            MobileParty = mobileParty;
        }
    }
}

namespace TaleWorlds.CampaignSystem.Roster
{
    public class TroopRosterElement
    {
        public CharacterObject Character { get; internal set; }

        public int Number { get; internal set; }
    }

    public class TroopRoster : IEnumerable<TroopRosterElement>
    {
        private readonly List<TroopRosterElement> _elements = new List<TroopRosterElement>();

        /// <summary>
        /// The game's AddToCounts by default removes an element whose count falls to zero, while
        /// this stub keeps the element with its zero or negative Number.
        /// </summary>
        public void AddToCounts(CharacterObject character, int count)
        {
            TroopRosterElement element = _elements.FirstOrDefault(e => e.Character == character);
            if (element == null)
                _elements.Add(element = new TroopRosterElement { Character = character });
            element.Number += count;
        }

        public IEnumerator<TroopRosterElement> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class FlattenedTroopRosterElement
    {
        internal FlattenedTroopRosterElement(CharacterObject troop, UniqueTroopDescriptor descriptor)
        {
            Troop = troop;
            Descriptor = descriptor;
        }

        public CharacterObject Troop { get; }

        public UniqueTroopDescriptor Descriptor { get; }

        public int XpGained { get; internal set; }
    }

    /// <summary>
    /// One element for each single troop of a roster, each with its own descriptor.
    /// </summary>
    public class FlattenedTroopRoster : IEnumerable<FlattenedTroopRosterElement>
    {
        private readonly Dictionary<UniqueTroopDescriptor, FlattenedTroopRosterElement> _elements =
            new Dictionary<UniqueTroopDescriptor, FlattenedTroopRosterElement>();

        internal FlattenedTroopRoster(TroopRoster roster)
        {
            foreach (TroopRosterElement element in roster)
            {
                for (int i = 0; i < element.Number; i++)
                {
                    UniqueTroopDescriptor descriptor = UniqueTroopDescriptor.Create();
                    _elements[descriptor] = new FlattenedTroopRosterElement(element.Character, descriptor);
                }
            }
        }

        public FlattenedTroopRosterElement this[UniqueTroopDescriptor index] => _elements[index];

        public IEnumerator<FlattenedTroopRosterElement> GetEnumerator() => _elements.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

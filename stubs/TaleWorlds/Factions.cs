// Stand-in for the game's TaleWorlds.CampaignSystem assembly (factions, heroes and policies): a
// plain replacement that lets the mod run, not the game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public interface IFaction
    {
        TextObject Name { get; }

        bool IsKingdomFaction { get; }

        CultureObject Culture { get; }
    }

    public class CultureObject : MBObjectBase
    {
        public CultureObject(string stringId) : base(stringId)
        {
        }
    }

    public class Kingdom : MBObjectBase, IFaction
    {
        public Kingdom(string stringId, string name, CultureObject culture) : base(stringId)
        {
            Name = new TextObject(name);
            Culture = culture;
        }

        public TextObject Name { get; }

        public CultureObject Culture { get; set; }

        public bool IsKingdomFaction => true;

        public Clan RulingClan { get; set; }

        public int MercenaryWallet { get; set; }

        public MBList<PolicyObject> ActivePolicies { get; } = new MBList<PolicyObject>();

        public MBList<KingdomDecision> UnresolvedDecisions { get; } = new MBList<KingdomDecision>();

        public MBList<Clan> Clans => Campaign.Current.CampaignObjectManager.Clans.Where(c => c.Kingdom == this).ToMBList();

        public MBList<Settlement> Settlements =>
            Campaign.Current.CampaignObjectManager.Settlements.Where(s => s.OwnerClan?.Kingdom == this).ToMBList();

        /// <summary>
        /// In this stub AddDecision only stores the decision and raises the event, while the game's
        /// AddDecision also takes an optional flag and, unless that flag is set, charges the
        /// proposing clan the decision's influence cost.
        /// </summary>
        public void AddDecision(KingdomDecision kingdomDecision)
        {
            UnresolvedDecisions.Add(kingdomDecision);
            CampaignEvents.KingdomDecisionAdded.Invoke(kingdomDecision, Clan.PlayerClan?.Kingdom == this);
        }
    }

    public class Clan : MBObjectBase, IFaction
    {
        public Clan(string stringId, string name, CultureObject culture) : base(stringId)
        {
            Name = new TextObject(name);
            Culture = culture;
        }

        public static Clan PlayerClan => Campaign.Current?.PlayerClan;

        public TextObject Name { get; }

        public CultureObject Culture { get; set; }

        public bool IsKingdomFaction => false;

        public Kingdom Kingdom { get; set; }

        public Hero Leader { get; set; }

        public int Tier { get; set; }

        public float Influence { get; set; }

        public bool IsUnderMercenaryService { get; set; }

        public float MercenaryAwardMultiplier { get; set; } = 1f;

        public IFaction MapFaction => (IFaction)Kingdom ?? this;

        public MBList<Hero> SupporterNotables { get; } = new MBList<Hero>();

        public MBList<WarPartyComponent> WarPartyComponents { get; } = new MBList<WarPartyComponent>();

        public MBList<Settlement> Settlements =>
            Campaign.Current.CampaignObjectManager.Settlements.Where(s => s.OwnerClan == this).ToMBList();

        public MBList<Village> Villages => Settlements.Where(s => s.IsVillage).Select(s => s.Village).ToMBList();
    }

    public class Hero : MBObjectBase
    {
        private readonly Dictionary<Hero, int> _relations = new Dictionary<Hero, int>();
        private readonly Dictionary<SkillObject, int> _skills = new Dictionary<SkillObject, int>();
        private readonly HashSet<PerkObject> _perks = new HashSet<PerkObject>();

        public Hero(string stringId, string name, Clan clan) : base(stringId)
        {
            Name = new TextObject(name);
            Clan = clan;
        }

        public TextObject Name { get; }

        public Clan Clan { get; set; }

        public int Gold { get; set; }

        public Settlement CurrentSettlement { get; set; }

        public int GetRelation(Hero otherHero) => _relations.TryGetValue(otherHero, out int relation) ? relation : 0;

        public void SetPersonalRelation(Hero otherHero, int value)
        {
            _relations[otherHero] = value;
            otherHero._relations[this] = value;
        }

        public int GetSkillValue(SkillObject skill) => _skills.TryGetValue(skill, out int value) ? value : 0;

        public void SetSkillValue(SkillObject skill, int value) => _skills[skill] = value;

        public bool GetPerkValue(PerkObject perk) => _perks.Contains(perk);

        public void SetPerkValue(PerkObject perk, bool value)
        {
            if (value)
                _perks.Add(perk);
            else
                _perks.Remove(perk);
        }
    }

    public class CharacterObject : MBObjectBase
    {
        public CharacterObject(string stringId, int tier, int hitPoints) : base(stringId)
        {
            Tier = tier;
            HitPoints = hitPoints;
        }

        public int Tier { get; }

        public int HitPoints { get; }
    }

    public class PolicyObject : MBObjectBase
    {
        public PolicyObject(string stringId) : base(stringId)
        {
        }

        public TextObject Name { get; private set; }

        public TextObject SecondaryEffects { get; private set; }

        /// <summary>
        /// This stub keeps only the name and the secondary effects and ignores the description, the
        /// log entry text and the three weights, which the game's PolicyObject stores.
        /// </summary>
        public void Initialize(TextObject name, TextObject description, TextObject logEntryDescription,
            TextObject secondaryEffects, float authorityWeight, float oligarchyWeight, float egalitarianWeight)
        {
            Name = name;
            SecondaryEffects = secondaryEffects;
        }
    }

    /// <summary>
    /// The game's own policies, registered and given their names and texts when a campaign
    /// starts; each is read through the current campaign.
    /// </summary>
    public class DefaultPolicies
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            [nameof(LandTax)] = "Land Tax",
            [nameof(StateMonopolies)] = "State Monopolies",
            [nameof(SacredMajesty)] = "Sacred Majesty",
            [nameof(Magistrates)] = "Magistrates",
            [nameof(DebasementOfTheCurrency)] = "Debasement of the Currency",
            [nameof(PrecarialLandTenure)] = "Precarial Land Tenure",
            [nameof(CrownDuty)] = "Crown Duty",
            [nameof(ImperialTowns)] = "Imperial Towns",
            [nameof(RoyalCommissions)] = "Royal Commissions",
            [nameof(RoyalGuard)] = "Royal Guard",
            [nameof(WarTax)] = "War Tax",
            [nameof(RoyalPrivilege)] = "Royal Privilege",
            [nameof(KingsMercenaries)] = "King's Mercenaries",
            [nameof(Senate)] = "Senate",
            [nameof(LordsPrivyCouncil)] = "Lords Privy Council",
            [nameof(MilitaryCoronae)] = "Military Coronae",
            [nameof(FeudalInheritance)] = "Feudal Inheritance",
            [nameof(Serfdom)] = "Serfdom",
            [nameof(NobleRetinues)] = "Noble Retinues",
            [nameof(CastleCharters)] = "Castle Charters",
            [nameof(Bailiffs)] = "Bailiffs",
            [nameof(HuntingRights)] = "Hunting Rights",
            [nameof(RoadTolls)] = "Road Tolls",
            [nameof(Peerage)] = "Peerage",
            [nameof(Marshals)] = "Marshals",
            [nameof(CouncilOfTheCommons)] = "Council of the Commons",
            [nameof(ForgivenessOfDebts)] = "Forgiveness of Debts",
            [nameof(Citizenship)] = "Citizenship",
            [nameof(TribunesOfThePeople)] = "Tribunes of the People",
            [nameof(GrazingRights)] = "Grazing Rights",
            [nameof(LandGrantsForVeterans)] = "Land Grants for Veterans",
            [nameof(Lawspeakers)] = "Lawspeakers",
            [nameof(TrialByJury)] = "Trial by Jury",
            [nameof(Cantons)] = "Cantons",
        };

        private readonly Dictionary<string, PolicyObject> _policies = new Dictionary<string, PolicyObject>();

        internal DefaultPolicies(MBObjectManager objectManager)
        {
            foreach (KeyValuePair<string, string> name in Names)
            {
                PolicyObject policy = objectManager.RegisterPresumedObject(new PolicyObject("policy_" + name.Key));
                // Here every policy gets its display name as description and log text, a
                // placeholder line as secondary effects and zero weights, while the game's
                // policies carry their own texts and weights.
                policy.Initialize(new TextObject(name.Value), new TextObject(name.Value), new TextObject(name.Value),
                    new TextObject("The default effects of " + name.Value), 0f, 0f, 0f);
                _policies[name.Key] = policy;
            }
        }

        public static PolicyObject LandTax => Get();
        public static PolicyObject StateMonopolies => Get();
        public static PolicyObject SacredMajesty => Get();
        public static PolicyObject Magistrates => Get();
        public static PolicyObject DebasementOfTheCurrency => Get();
        public static PolicyObject PrecarialLandTenure => Get();
        public static PolicyObject CrownDuty => Get();
        public static PolicyObject ImperialTowns => Get();
        public static PolicyObject RoyalCommissions => Get();
        public static PolicyObject RoyalGuard => Get();
        public static PolicyObject WarTax => Get();
        public static PolicyObject RoyalPrivilege => Get();
        public static PolicyObject KingsMercenaries => Get();
        public static PolicyObject Senate => Get();
        public static PolicyObject LordsPrivyCouncil => Get();
        public static PolicyObject MilitaryCoronae => Get();
        public static PolicyObject FeudalInheritance => Get();
        public static PolicyObject Serfdom => Get();
        public static PolicyObject NobleRetinues => Get();
        public static PolicyObject CastleCharters => Get();
        public static PolicyObject Bailiffs => Get();
        public static PolicyObject HuntingRights => Get();
        public static PolicyObject RoadTolls => Get();
        public static PolicyObject Peerage => Get();
        public static PolicyObject Marshals => Get();
        public static PolicyObject CouncilOfTheCommons => Get();
        public static PolicyObject ForgivenessOfDebts => Get();
        public static PolicyObject Citizenship => Get();
        public static PolicyObject TribunesOfThePeople => Get();
        public static PolicyObject GrazingRights => Get();
        public static PolicyObject LandGrantsForVeterans => Get();
        public static PolicyObject Lawspeakers => Get();
        public static PolicyObject TrialByJury => Get();
        public static PolicyObject Cantons => Get();

        /// <summary>
        /// With no current campaign this stub gives null, while the game's policy properties read
        /// Campaign.Current directly and throw.
        /// </summary>
        private static PolicyObject Get([CallerMemberName] string id = null) => Campaign.Current?.DefaultPolicies?._policies[id];
    }
}

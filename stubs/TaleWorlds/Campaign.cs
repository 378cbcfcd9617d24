// Stand-in for the game's TaleWorlds.CampaignSystem assembly (the campaign, its events, saves and
// numbers): a plain replacement that lets the mod run, not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// The world a campaign runs on, built by the host.
    /// </summary>
    public class CampaignObjectManager
    {
        public MBList<Kingdom> Kingdoms { get; } = new MBList<Kingdom>();

        public MBList<Clan> Clans { get; } = new MBList<Clan>();

        public MBList<Settlement> Settlements { get; } = new MBList<Settlement>();
    }

    public class GameModels
    {
        /// <summary>
        /// These are fixed defaults made with the campaign in this stub; in the game the models
        /// come from those added to the game starter, where a mod can put its own model in place of
        /// a default.
        /// </summary>
        public DefaultClanPoliticsModel ClanPoliticsModel { get; set; } = new DefaultClanPoliticsModel();
        public DefaultClanFinanceModel ClanFinanceModel { get; set; } = new DefaultClanFinanceModel();
        public DefaultSettlementTaxModel SettlementTaxModel { get; set; } = new DefaultSettlementTaxModel();
        public DefaultSettlementMilitiaModel SettlementMilitiaModel { get; set; } = new DefaultSettlementMilitiaModel();
        public DefaultSettlementSecurityModel SettlementSecurityModel { get; set; } = new DefaultSettlementSecurityModel();
        public DefaultSettlementLoyaltyModel SettlementLoyaltyModel { get; set; } = new DefaultSettlementLoyaltyModel();
        public DefaultSettlementProsperityModel SettlementProsperityModel { get; set; } = new DefaultSettlementProsperityModel();
        public DefaultSettlementFoodModel SettlementFoodModel { get; set; } = new DefaultSettlementFoodModel();
        public DefaultMapDistanceModel MapDistanceModel { get; set; } = new DefaultMapDistanceModel();
        public CombatXpModel CombatXpModel { get; set; } = new DefaultCombatXpModel();
    }

    public class Campaign : GameType
    {
        private readonly List<CampaignBehaviorBase> _behaviors = new List<CampaignBehaviorBase>();

        public Campaign(CampaignObjectManager campaignObjectManager, Clan playerClan)
        {
            CampaignObjectManager = campaignObjectManager;
            PlayerClan = playerClan;
        }

        public static Campaign Current => Game.Current?.GameType as Campaign;

        public CampaignObjectManager CampaignObjectManager { get; }

        public Clan PlayerClan { get; }

        public MBList<Kingdom> Kingdoms => CampaignObjectManager.Kingdoms;

        public GameModels Models { get; } = new GameModels();

        public DefaultPolicies DefaultPolicies { get; private set; }

        internal CampaignEvents Events { get; } = new CampaignEvents();

        internal HashSet<(IFaction, IFaction)> Wars { get; } = new HashSet<(IFaction, IFaction)>();

        /// <summary>
        /// The diagonal of the box around all settlements.
        /// </summary>
        public static float MapDiagonal
        {
            get
            {
                List<Vec2> positions = Current.CampaignObjectManager.Settlements.Select(s => s.Position2D).ToList();
                return new Vec2(positions.Max(p => p.x) - positions.Min(p => p.x), positions.Max(p => p.y) - positions.Min(p => p.y)).Length;
            }
        }

        /// <summary>
        /// The average distance from a fortification to the nearest other one.
        /// </summary>
        public static float AverageDistanceBetweenTwoFortifications
        {
            get
            {
                List<Settlement> fortifications = Current.CampaignObjectManager.Settlements.Where(s => s.IsFortification).ToList();
                if (fortifications.Count < 2)
                    return MapDiagonal;
                return fortifications.Average(a => fortifications.Where(b => b != a).Min(b => a.Position2D.Distance(b.Position2D)));
            }
        }

        public T GetCampaignBehavior<T>() => _behaviors.OfType<T>().FirstOrDefault();

        internal void Initialize(CampaignGameStarter starter, MBObjectManager objectManager, CampaignSaveData save)
        {
            _behaviors.AddRange(starter.Behaviors);
            foreach (CampaignBehaviorBase behavior in _behaviors)
                behavior.RegisterEvents();
            if (save != null)
            {
                foreach (CampaignBehaviorBase behavior in _behaviors)
                    behavior.SyncData(new DataStore(save.ValuesOf(behavior), false));
            }
            DefaultPolicies = new DefaultPolicies(objectManager);
        }

        /// <summary>
        /// Saves the game: each behavior's SyncData writes its values by key.
        /// </summary>
        public CampaignSaveData Save()
        {
            CampaignSaveData save = new CampaignSaveData();
            foreach (CampaignBehaviorBase behavior in _behaviors)
                behavior.SyncData(new DataStore(save.ValuesOf(behavior), true));
            return save;
        }
    }

    public class CampaignGameStarter : IGameStarter
    {
        internal List<CampaignBehaviorBase> Behaviors { get; } = new List<CampaignBehaviorBase>();

        public void AddBehavior(CampaignBehaviorBase campaignBehavior) => Behaviors.Add(campaignBehavior);
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public interface IDataStore
    {
        bool IsSaving { get; }

        bool IsLoading { get; }

        bool SyncData<T>(string key, ref T data);
    }

    /// <summary>
    /// A saved game: the values each behavior synced, by behavior and key.
    /// </summary>
    public class CampaignSaveData
    {
        private readonly Dictionary<string, Dictionary<string, object>> _behaviors = new Dictionary<string, Dictionary<string, object>>();

        internal Dictionary<string, object> ValuesOf(CampaignBehaviorBase behavior)
        {
            string key = behavior.GetType().FullName;
            if (!_behaviors.ContainsKey(key))
                _behaviors[key] = new Dictionary<string, object>();
            return _behaviors[key];
        }
    }

    internal class DataStore : IDataStore
    {
        private readonly Dictionary<string, object> _values;

        internal DataStore(Dictionary<string, object> values, bool isSaving)
        {
            _values = values;
            IsSaving = isSaving;
        }

        public bool IsSaving { get; }

        public bool IsLoading => !IsSaving;

        public bool SyncData<T>(string key, ref T data)
        {
            if (IsSaving)
            {
                _values[key] = data;
                return true;
            }
            if (!_values.TryGetValue(key, out object value))
                return false;
            data = (T)value;
            return true;
        }
    }

    public class MbEvent<T1>
    {
        private readonly List<Action<T1>> _listeners = new List<Action<T1>>();

        /// <summary>
        /// The owner is ignored in this stub; the game keeps it with the listener so that owner's
        /// listeners can later be cleared.
        /// </summary>
        public void AddNonSerializedListener(object owner, Action<T1> action) => _listeners.Add(action);

        internal void Invoke(T1 t1) => _listeners.ToList().ForEach(l => l(t1));
    }

    public class MbEvent<T1, T2>
    {
        private readonly List<Action<T1, T2>> _listeners = new List<Action<T1, T2>>();

        public void AddNonSerializedListener(object owner, Action<T1, T2> action) => _listeners.Add(action);

        internal void Invoke(T1 t1, T2 t2) => _listeners.ToList().ForEach(l => l(t1, t2));
    }

    public class MbEvent<T1, T2, T3>
    {
        private readonly List<Action<T1, T2, T3>> _listeners = new List<Action<T1, T2, T3>>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3> action) => _listeners.Add(action);

        internal void Invoke(T1 t1, T2 t2, T3 t3) => _listeners.ToList().ForEach(l => l(t1, t2, t3));
    }

    public class MbEvent<T1, T2, T3, T4, T5, T6>
    {
        private readonly List<Action<T1, T2, T3, T4, T5, T6>> _listeners = new List<Action<T1, T2, T3, T4, T5, T6>>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3, T4, T5, T6> action) => _listeners.Add(action);

        internal void Invoke(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6) => _listeners.ToList().ForEach(l => l(t1, t2, t3, t4, t5, t6));
    }

    /// <summary>
    /// The current campaign's events, raised by the stand-in's own actions.
    /// </summary>
    public class CampaignEvents
    {
        private readonly MbEvent<MapEvent> _mapEventEnded = new MbEvent<MapEvent>();
        private readonly MbEvent<IFaction, IFaction, DeclareWarAction.DeclareWarDetail> _warDeclared = new MbEvent<IFaction, IFaction, DeclareWarAction.DeclareWarDetail>();
        private readonly MbEvent<Settlement, bool, Hero, Hero, Hero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail> _onSettlementOwnerChanged = new MbEvent<Settlement, bool, Hero, Hero, Hero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail>();
        private readonly MbEvent<KingdomDecision, bool> _kingdomDecisionAdded = new MbEvent<KingdomDecision, bool>();
        private readonly MbEvent<KingdomDecision, DecisionOutcome, bool> _kingdomDecisionConcluded = new MbEvent<KingdomDecision, DecisionOutcome, bool>();

        private static CampaignEvents Instance => Campaign.Current.Events;

        public static MbEvent<MapEvent> MapEventEnded => Instance._mapEventEnded;

        public static MbEvent<IFaction, IFaction, DeclareWarAction.DeclareWarDetail> WarDeclared => Instance._warDeclared;

        public static MbEvent<Settlement, bool, Hero, Hero, Hero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail> OnSettlementOwnerChangedEvent => Instance._onSettlementOwnerChanged;

        public static MbEvent<KingdomDecision, bool> KingdomDecisionAdded => Instance._kingdomDecisionAdded;

        public static MbEvent<KingdomDecision, DecisionOutcome, bool> KingdomDecisionConcluded => Instance._kingdomDecisionConcluded;
    }

    public static class FactionManager
    {
        public static bool IsAtWarAgainstFaction(IFaction faction1, IFaction faction2) =>
            Campaign.Current.Wars.Contains((faction1, faction2));

        internal static void DeclareWar(IFaction faction1, IFaction faction2)
        {
            Campaign.Current.Wars.Add((faction1, faction2));
            Campaign.Current.Wars.Add((faction2, faction1));
        }
    }

    /// <summary>
    /// A number with the lines it is made of: the base and each Add, times one plus the summed
    /// factors.
    /// </summary>
    public struct ExplainedNumber
    {
        private List<(string name, float number)> _lines;
        private float _sumOfFactors;

        /// <summary>
        /// includeDescriptions is ignored here: lines are always kept, since ResultNumber is summed
        /// from them, whereas the game records lines only when it is true.
        /// </summary>
        public ExplainedNumber(float baseNumber = 0f, bool includeDescriptions = false, TextObject baseText = null)
        {
            _lines = new List<(string name, float number)>();
            _sumOfFactors = 0f;
            if (baseNumber != 0f)
                _lines.Add(((baseText ?? new TextObject("Base")).ToString(), baseNumber));
        }

        public float ResultNumber => GetLines().Sum(l => l.number) * (1f + _sumOfFactors);

        public void Add(float value, TextObject description = null, TextObject variable = null) =>
            (_lines ?? (_lines = new List<(string name, float number)>())).Add((description?.ToString() ?? "", value));

        /// <summary>
        /// The description is dropped in this stub, so factors never show in GetLines; the game
        /// lists a line for each factor.
        /// </summary>
        public void AddFactor(float value, TextObject description = null) => _sumOfFactors += value;

        public List<(string name, float number)> GetLines() => _lines ?? new List<(string name, float number)>();
    }
}

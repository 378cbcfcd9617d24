// Stand-in for the game's TaleWorlds.CampaignSystem assembly (battles, raids and sieges): a plain
// replacement that lets the mod run, not the game.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using static TaleWorlds.CampaignSystem.ComponentInterfaces.CombatXpModel;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    public class MapEvent
    {
        public MapEvent(Settlement mapEventSettlement = null, bool isRaid = false, bool isSiegeAssault = false)
        {
            MapEventSettlement = mapEventSettlement;
            IsRaid = isRaid;
            IsSiegeAssault = isSiegeAssault;
            AttackerSide = new MapEventSide(this);
            DefenderSide = new MapEventSide(this);
        }

        public MapEventSide AttackerSide { get; }

        public MapEventSide DefenderSide { get; }

        public Settlement MapEventSettlement { get; }

        public bool IsRaid { get; }

        public bool IsSiegeAssault { get; }

        /// <summary>
        /// A troop hits another for some damage: fatal when it reaches the hit troop's hit
        /// points, a team kill when both fight on one side. The hitting troop's side scores it.
        /// </summary>
        public void SimulateHit(UniqueTroopDescriptor attacker, UniqueTroopDescriptor attacked, int damage)
        {
            MapEventSide side = AttackerSide.Holds(attacker) ? AttackerSide : DefenderSide;
            MapEventSide attackedSide = AttackerSide.Holds(attacked) ? AttackerSide : DefenderSide;
            CharacterObject attackedTroop = attackedSide.TroopOf(attacked).Troop;
            side.OnTroopScoreHit(attacker, attackedTroop, damage, damage >= attackedTroop.HitPoints, side == attackedSide, null, true);
        }

        /// <summary>
        /// Ends the event: a raid won by its attackers leaves the village looted, the winning
        /// parties' leaders gain influence by the strength they beat, and MapEventEnded is raised.
        /// </summary>
        public void FinishBattle(MapEventSide winnerSide)
        {
            if (IsRaid && winnerSide == AttackerSide && MapEventSettlement?.Village != null)
                MapEventSettlement.Village.VillageState = Village.VillageStates.Looted;

            float influence = winnerSide.OtherSide.Parties.Sum(p => p.Party.TotalStrength) / 10f / MathF.Max(1f, winnerSide.Parties.Count);
            foreach (MapEventParty party in winnerSide.Parties)
            {
                if (party.Party.Owner != null)
                    GainKingdomInfluenceAction.ApplyForBattle(party.Party.Owner, influence);
            }
            CampaignEvents.MapEventEnded.Invoke(this);
        }
    }

    public class MapEventSide
    {
        private readonly Dictionary<UniqueTroopDescriptor, MapEventParty> _allocatedTroops = new Dictionary<UniqueTroopDescriptor, MapEventParty>();

        internal MapEventSide(MapEvent mapEvent)
        {
            MapEvent = mapEvent;
        }

        public MapEvent MapEvent { get; }

        public MBList<MapEventParty> Parties { get; } = new MBList<MapEventParty>();

        public PartyBase LeaderParty => Parties.FirstOrDefault()?.Party;

        public MapEventSide OtherSide => MapEvent.AttackerSide == this ? MapEvent.DefenderSide : MapEvent.AttackerSide;

        public MapEventParty AddParty(PartyBase party)
        {
            MapEventParty mapEventParty = new MapEventParty(party);
            Parties.Add(mapEventParty);
            foreach (FlattenedTroopRosterElement troop in mapEventParty.Troops)
                _allocatedTroops[troop.Descriptor] = mapEventParty;
            return mapEventParty;
        }

        /// <summary>
        /// Scores a hit by one of this side's troops: the troop gains the combat xp of the hit,
        /// unless it hit its own side.
        /// </summary>
        public void OnTroopScoreHit(UniqueTroopDescriptor troopDesc1, CharacterObject attackedTroop, int damage, bool isFatal,
            bool isTeamKill, WeaponComponentData attackerWeapon, bool isSimulatedHit)
        {
            FlattenedTroopRosterElement troop = TroopOf(troopDesc1);
            Campaign.Current.Models.CombatXpModel.GetXpFromHit(troop.Troop, null, attackedTroop, _allocatedTroops[troopDesc1].Party,
                damage, isFatal, isSimulatedHit ? MissionTypeEnum.SimulationBattle : MissionTypeEnum.Battle, out int xp);
            if (!isTeamKill)
                troop.XpGained += xp;
        }

        internal bool Holds(UniqueTroopDescriptor troop) => _allocatedTroops.ContainsKey(troop);

        internal FlattenedTroopRosterElement TroopOf(UniqueTroopDescriptor troop) => _allocatedTroops[troop].Troops[troop];
    }

    public class MapEventParty
    {
        private readonly FlattenedTroopRoster _roster;

        internal MapEventParty(PartyBase party)
        {
            Party = party;
            _roster = new FlattenedTroopRoster(party.MemberRoster);
        }

        public PartyBase Party { get; }

        public FlattenedTroopRoster Troops => _roster;
    }
}

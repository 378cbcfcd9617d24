/*
 * Keeps per-clan scores for each directed pair of warring kingdoms and for sieges of each
 * settlement. It remembers which kingdom lost each settlement to a siege and records settlements
 * whose claimant election the player declined. Campaign events feed this state: a war declaration
 * reseeds both directions, a finished village raid adds score, a siege capture stores the old
 * owner, a new claimant decision in the player's kingdom may prompt the player, and a concluded
 * decision resets the winner's score against the old owner. Public getters hand these values out,
 * and SyncData saves and restores all four dictionaries as chunked JSON.
 */
using Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Issues;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace KingdomPoliticsExpanded.SettlementClaimantVoting
{
    internal class KPESettlementClaimantCampaignBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Outer key is one kingdom's Id string and inner key is the opposing kingdom's Id string,
        /// so each direction of a war has its own WarScore.
        /// </summary>
        private Dictionary<string, Dictionary<string, WarScore>> _kingdoms = new Dictionary<string, Dictionary<string, WarScore>>();

        /// <summary>
        /// Settlement Id string to a single WarScore whose Kingdom and Against pair names the two
        /// sides of that settlement's siege.
        /// </summary>
        private Dictionary<string, WarScore> _siegeParticipationScores = new Dictionary<string, WarScore>();

        /// <summary>
        /// Settlement Id string to the Id string of the kingdom that last lost that settlement by
        /// siege.
        /// </summary>
        private Dictionary<string, string> _oldSettlementOwners = new Dictionary<string, string>();

        /// <summary>
        /// Settlement Id string of each election the player declined. Only the key's presence is
        /// checked, so the stored value is always true.
        /// </summary>
        private Dictionary<string, bool> _playerOwnershipOptOut = new Dictionary<string, bool>();

        // CombatXP settings
        internal DefaultCombatXpModel CombatXPModel = new DefaultCombatXpModel();
        /// <summary>
        /// Saved and loaded in SyncData but not read anywhere in this class.
        /// </summary>
        internal bool SettlementClaimantVotingDisabled = false;

        /// <summary>
        /// Listeners are non-serialized, so they are added again each session, while the tracked
        /// state itself survives through SyncData.
        /// </summary>
        public override void RegisterEvents()
        {
            CampaignEvents.MapEventEnded.AddNonSerializedListener(this, OnMapEventEnded);
            CampaignEvents.WarDeclared.AddNonSerializedListener(this, OnWarDeclared);
            CampaignEvents.OnSettlementOwnerChangedEvent.AddNonSerializedListener(this, OnSettlementOwnerChanged);
            CampaignEvents.KingdomDecisionAdded.AddNonSerializedListener(this, OnKingdomDecisionAdded);
            CampaignEvents.KingdomDecisionConcluded.AddNonSerializedListener(this, OnKingdomDecisionConcluded);
        }

        private void OnKingdomDecisionConcluded(KingdomDecision decision, DecisionOutcome chosenOutcome, bool isPlayerInvolved)
        {
            // An exact type comparison, so types derived from SettlementClaimantDecision are
            // ignored.
            if (decision.GetType() != typeof(SettlementClaimantDecision))
            {
                return;
            }

            SettlementClaimantDecision sdecision = (SettlementClaimantDecision)decision;

            // A concluded decision with no clan outcome leaves scores and opt-outs untouched.
            if (((SettlementClaimantDecision.ClanAsDecisionOutcome)chosenOutcome)?.Clan == null)
            {
                return;
            }

            Clan winningClan = ((SettlementClaimantDecision.ClanAsDecisionOutcome)chosenOutcome).Clan;

            Kingdom winningKingdom = winningClan.Kingdom;
            // Null unless the settlement was taken by siege from a kingdom that can still be
            // found.
            Kingdom oldOwnerKingdom = GetOldSettlementOwner(sdecision.Settlement);


            if (winningClan != null && winningKingdom != null && oldOwnerKingdom != null)
            {
                WarScore ws = GetWarBetween(winningKingdom, oldOwnerKingdom);

                if (ws != null)
                {
                    // Only the winner's score in its war against the losing kingdom starts over.
                    // Other clans and other wars keep their totals.
                    ws.ResetScore(winningClan);
                }
            }

            // The opt-out applies to a single election, so it is cleared once that election ends.
            if (_playerOwnershipOptOut.ContainsKey(sdecision.Settlement.Id.ToString()))
            {
                _playerOwnershipOptOut.Remove(sdecision.Settlement.Id.ToString());
            }
        }

        private void OnKingdomDecisionAdded(KingdomDecision decision, bool isPlayerInvolved)
        {
            if (decision.GetType() != typeof(SettlementClaimantDecision))
            {
                return;
            }

            SettlementClaimantDecision actualDecision = (SettlementClaimantDecision)decision;

            // Only decisions in the player's own kingdom can prompt the player.
            if (Clan.PlayerClan.Kingdom == null || decision.Kingdom != Clan.PlayerClan.Kingdom)
            {
                return;
            }

            // A decline left over from an earlier election is removed before the check, so each
            // new election starts with the player opted in.
            if (_playerOwnershipOptOut.ContainsKey(actualDecision.Settlement.Id.ToString()))
            {
                _playerOwnershipOptOut.Remove(actualDecision.Settlement.Id.ToString());
            }

            if(!IsPlayerInTopThreeCandidates(actualDecision))
            {
                return;
            }

            TextObject description = new TextObject("{=KPEb6s5tpDdd}{SETTLEMENT} has been captured and your clan is eligible to be a candidate in the election for ownership. Would you like to submit your clan for consideration?");
            description.SetTextVariable("SETTLEMENT", actualDecision?.Settlement?.Name != null ? actualDecision?.Settlement?.Name?.ToString() : "-");
            TextObject title = new TextObject("{=KPExZPKrjvjN}{SETTLEMENT} Captured");
            title.SetTextVariable("SETTLEMENT", actualDecision?.Settlement?.Name != null ? actualDecision?.Settlement?.Name?.ToString() : "-");
            string description2 = description.ToString();

            // The ruling clan gets an extra sentence appended to the prompt.
            if (Clan.PlayerClan == actualDecision.Kingdom.RulingClan)
            {
                TextObject additional = new TextObject("{=KPEv5u0n9HEG}As the ruler, you will have the final say on who the fief is awarded to.");
                description2 = description2 + " " + additional.ToString();
            }

            // Accept does nothing because being a candidate is the default. Decline records the
            // opt-out that DidPlayerOptOut reports until the decision concludes or the settlement
            // changes owner.
            InformationManager.ShowInquiry(new InquiryData(
                    title.ToString(),
                    description2,
                    true,
                    true,
                    new TextObject("{=Y94H6XnK}Accept").ToString(),
                    new TextObject("{=cOgmdp9e}Decline").ToString(),
                    () => { },
                    () =>
                    {
                        _playerOwnershipOptOut.Add(actualDecision.Settlement.Id.ToString(), true);
                    }
                ), true, false);
        }

        private void OnSettlementOwnerChanged(Settlement settlement, bool openToClaim, Hero newOwner, Hero oldOwner, Hero capturerHero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail detail)
        {
            // Only siege captures record the previous owner's kingdom. Remove before Add is needed
            // because Dictionary.Add throws on an existing key, so the newest capture replaces the
            // older record.
            if (detail == ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail.BySiege)
            {
                if (oldOwner?.Clan?.Kingdom != null)
                {
                    string key = settlement.Id.ToString();
                    if (_oldSettlementOwners.ContainsKey(key))
                    {
                        _oldSettlementOwners.Remove(key);
                    }
                    _oldSettlementOwners.Add(key, oldOwner.Clan.Kingdom.Id.ToString());
                }
            }

            // Any change of owner, by siege or otherwise, cancels a pending opt-out for the
            // settlement.
            if (_playerOwnershipOptOut.ContainsKey(settlement.Id.ToString()))
            {
                _playerOwnershipOptOut.Remove(settlement.Id.ToString());
            }
        }

        /// <summary>
        /// Wars between non-kingdom factions are ignored. Each direction is deleted and then
        /// recreated, so a renewed war starts from a fresh WarScore seeded by CreateWar instead of
        /// adding to old totals.
        /// </summary>
        private void OnWarDeclared(IFaction side1Faction, IFaction side2Faction, DeclareWarAction.DeclareWarDetail detail)
        {
            if (!side1Faction.IsKingdomFaction || !side2Faction.IsKingdomFaction)
            {
                return;
            }

            DeleteWar((Kingdom)side1Faction, (Kingdom)side2Faction);
            CreateWar((Kingdom)side1Faction, (Kingdom)side2Faction);

            DeleteWar((Kingdom)side2Faction, (Kingdom)side1Faction);
            CreateWar((Kingdom)side2Faction, (Kingdom)side1Faction);
        }

        private void OnMapEventEnded(MapEvent mapEvent)
        {
            // Scores only raids on villages that ended with the village raided.
            if (mapEvent != null && mapEvent.MapEventSettlement != null && mapEvent.IsRaid && mapEvent.MapEventSettlement.IsVillage && mapEvent.MapEventSettlement.IsRaided)
            {
                IFaction faction = mapEvent.MapEventSettlement.OwnerClan?.Kingdom;

                if (faction != null && faction.IsKingdomFaction)
                {
                    // The 15000 is split by integer division over every attacker party, including
                    // parties that are skipped below. With 4 parties each gets 3750, and with 7
                    // parties each gets 2142.
                    int scorePerEvent = 15000;

                    foreach (MapEventParty party in mapEvent.AttackerSide.Parties)
                    {
                        IFaction attackingFaction = party?.Party?.Owner?.Clan?.Kingdom;

                        if (attackingFaction == null || !attackingFaction.IsKingdomFaction)
                        {
                            continue;
                        }

                        // Score goes into the attacker kingdom's record against the village
                        // owner's kingdom. If no war record exists in that direction, the points
                        // are dropped.
                        WarScore ws = GetWarBetween(party.Party.Owner.Clan.Kingdom, (Kingdom)faction);

                        if (ws != null)
                        {
                            ws.AddScore(party.Party.Owner.Clan, scorePerEvent / mapEvent.AttackerSide.Parties.Count);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Null returns false, meaning the player has not opted out.
        /// </summary>
        public bool DidPlayerOptOut(Settlement settlement)
        {
            if (settlement == null)
            {
                return false;
            }

            return _playerOwnershipOptOut.ContainsKey(settlement.Id.ToString());
        }

        /// <summary>
        /// Resolves the stored Id string by a linear scan of CampaignObjectManager.Kingdoms and
        /// returns null when nothing was recorded or no kingdom has that Id.
        /// </summary>
        public Kingdom GetOldSettlementOwner(Settlement settlement)
        {
            if (settlement == null)
            {
                return null;
            }

            string key = settlement.Id.ToString();

            if (_oldSettlementOwners.ContainsKey(key))
            {
                _oldSettlementOwners.TryGetValue(key, out string owner);
                Kingdom settlementOwner = Campaign.Current.CampaignObjectManager.Kingdoms.AsEnumerable().FirstOrDefault(k => k.Id.ToString() == owner);
                return settlementOwner;
            } else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the clan has no kingdom, kingdom2 is null, or no record exists with the
        /// clan's kingdom as the first side. The direction of the lookup matters.
        /// </summary>
        public float GetWarScoreOfClanInWarWith(Clan clan, Kingdom kingdom2)
        {
            Kingdom kingdom1 = clan?.Kingdom;

            if (kingdom1 == null || kingdom2 == null)
            {
                return 0f;
            }

            WarScore ws = GetWarBetween(kingdom1, kingdom2);
            if (ws == null)
            {
                return 0f;
            }

            return ws.ClanContributionPercentage(clan);
        }

        /// <summary>
        /// Returns 0 unless the settlement's stored siege record has exactly the clan's kingdom as
        /// Kingdom and kingdom2 as Against.
        /// </summary>
        public float GetSiegeParticipationScoreOfClan(Settlement settlement, Clan clan, Kingdom kingdom2)
        {
            Kingdom kingdom1 = clan?.Kingdom;

            if (settlement == null || clan == null || kingdom1 == null || kingdom2 == null)
            {
                return 0f;
            }
            string key = settlement.Id.ToString();

            _siegeParticipationScores.TryGetValue(key, out WarScore ws);

            if (ws == null || ws.Kingdom != kingdom1 || ws.Against != kingdom2)
            {
                return 0f;
            }

            return ws.ClanContributionPercentage(clan);
        }

        /// <summary>
        /// Runs the decision's own candidate selection, narrowed to three, and checks whether the
        /// player's clan is among the candidates that remain.
        /// </summary>
        internal bool IsPlayerInTopThreeCandidates(SettlementClaimantDecision decision)
        {
            foreach (SettlementClaimantDecision.ClanAsDecisionOutcome candidate in decision.NarrowDownCandidates(decision.DetermineInitialCandidates().ToMBList(), 3))
            {
                if (Clan.PlayerClan == candidate.Clan)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each settlement holds one siege record. A call with a different kingdom pair replaces
        /// that record and drops every earlier clan score, while a call with the same pair adds to
        /// it through AddScore.
        /// </summary>
        internal void SetSiegeParticipationScore(Settlement settlement, Kingdom k1, Kingdom k2, Clan clan, int score)
        {
            if (settlement == null || k1 == null || k2 == null  || clan == null)
            {
                return;
            }

            string key = settlement.Id.ToString();
            WarScore ws;

            if (!_siegeParticipationScores.ContainsKey(key))
            {
                _siegeParticipationScores.Add(key, new WarScore(k1, k2));
            } else
            {
                _siegeParticipationScores.TryGetValue(key, out ws);
                if (ws.Kingdom != k1 || ws.Against != k2)
                {
                    _siegeParticipationScores.Remove(key);
                    _siegeParticipationScores.Add(key, new WarScore(k1, k2));
                }
            }

            _siegeParticipationScores.TryGetValue(key, out ws);
            ws.AddScore(clan, score);
        }

        /// <summary>
        /// Removes only the k1-to-k2 direction. The call to GetWarBetween has already created k1's
        /// inner dictionary, so the indexer below finds it.
        /// </summary>
        private void DeleteWar(Kingdom k1, Kingdom k2)
        {
            if (GetWarBetween(k1, k2) == null)
            {
                return;
            }

            _kingdoms[k1.Id.ToString()].Remove(k2.Id.ToString());
        }

        /// <summary>
        /// The Add relies on GetWarBetween having just created k1's outer entry. Every clan of k1
        /// not under mercenary service gets 10000. If the record already existed, that seed is
        /// added again on top of its current scores.
        /// </summary>
        internal WarScore CreateWar(Kingdom k1, Kingdom k2)
        {
            WarScore ws = GetWarBetween(k1, k2);

            if (ws == null)
            {
                _kingdoms[k1.Id.ToString()].Add(k2.Id.ToString(), new WarScore(k1, k2));
                ws = GetWarBetween(k1, k2);
            }

            foreach (Clan c in k1.Clans)
            {
                if (!c.IsUnderMercenaryService)
                {
                    ws.AddScore(c, 10000);
                }
            }

            return ws;
        }

        /// <summary>
        /// Directional lookup that returns null when no record exists. As a side effect it creates
        /// an empty inner dictionary for k1, which DeleteWar and CreateWar depend on.
        /// </summary>
        internal WarScore GetWarBetween(Kingdom k1, Kingdom k2)
        {
            string kingdom1Id = k1.Id.ToString();
            string kingdom2Id = k2.Id.ToString();

            if (!_kingdoms.ContainsKey(kingdom1Id))
            {
                _kingdoms.Add(kingdom1Id, new Dictionary<string, WarScore>());
            }

            if (!_kingdoms[kingdom1Id].ContainsKey(kingdom2Id))
            {
                return null;
            }

            return _kingdoms[kingdom1Id][kingdom2Id];
        }

        /// <summary>
        /// Writes every war record with its clan scores to the message log, then every old-owner
        /// entry. An entry whose Id strings no longer resolve shows as a red line.
        /// </summary>
        private void PrintReport()
        {
            foreach (Kingdom k in Campaign.Current.Kingdoms)
            {
                if (!_kingdoms.ContainsKey(k.Id.ToString()))
                {
                    continue;
                }

                foreach (WarScore score in _kingdoms[k.Id.ToString()].Values)
                {
                    InformationManager.DisplayMessage(new InformationMessage(score.Kingdom.Name.ToString() + " vs " + score.Against.Name.ToString(), Colors.Cyan));
                    foreach (KeyValuePair<Clan, long> cs in score.ClanScores)
                    {
                        InformationManager.DisplayMessage(new InformationMessage(cs.Key.Name.ToString() + ": " + cs.Value.ToString(), Colors.Cyan));
                    }
                }

                InformationManager.DisplayMessage(new InformationMessage("--------------------------------------------------------------", Colors.Cyan));
            }

            InformationManager.DisplayMessage(new InformationMessage("--------------------------------------------------------------", Colors.Cyan));
            InformationManager.DisplayMessage(new InformationMessage("Old Settlement Owners", Colors.Cyan));

            foreach (KeyValuePair<string, string> line in _oldSettlementOwners)
            {
                Settlement settlement = Campaign.Current.CampaignObjectManager.Settlements.AsEnumerable().FirstOrDefault(set => set.Id.ToString() == line.Key);
                Kingdom kingdom = Campaign.Current.CampaignObjectManager.Kingdoms.AsEnumerable().FirstOrDefault(kin => kin.Id.ToString() == line.Value);

                if (settlement != null && kingdom != null)
                {
                    InformationManager.DisplayMessage(new InformationMessage(settlement.Name + " was owned by " + kingdom.Name, Colors.Cyan));
                } else
                {
                    InformationManager.DisplayMessage(new InformationMessage("Null info found in oldSettlementOwners", Colors.Red));
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
            if (dataStore.IsSaving)
            {
                // Each dictionary becomes JSON and is split into pieces of at most 30719
                // characters, stored as a string array under its own key. A 70000-character string
                // is stored as 30719, 30719 and 8562.
                string serialized = JsonConvert.SerializeObject(_kingdoms);
                string[] serializedChunks = StringToChunks(serialized, 30719).ToArray();
                dataStore.SyncData("warscores", ref serializedChunks);

                serialized = JsonConvert.SerializeObject(_oldSettlementOwners);
                serializedChunks = StringToChunks(serialized, 30719).ToArray();
                dataStore.SyncData("oldSettlementOwners", ref serializedChunks);

                serialized = JsonConvert.SerializeObject(_siegeParticipationScores);
                serializedChunks = StringToChunks(serialized, 30719).ToArray();
                dataStore.SyncData("siegeParticipationScores", ref serializedChunks);

                serialized = JsonConvert.SerializeObject(_playerOwnershipOptOut);
                serializedChunks = StringToChunks(serialized, 30719).ToArray();
                dataStore.SyncData("playerOwnershipOptOut", ref serializedChunks);

                dataStore.SyncData("SettlementClaimantVotingDisabled", ref SettlementClaimantVotingDisabled);
            }

            if (dataStore.IsLoading)
            {
                // If SyncData reports a key as missing or yields null, the corresponding field
                // keeps its current contents.
                string[] serializedChunks = Array.Empty<string>();

                if (dataStore.SyncData("warscores", ref serializedChunks) && serializedChunks != null)
                {
                    _kingdoms = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, WarScore>>>(ChunksToString(serializedChunks));
                }

                serializedChunks = Array.Empty<string>();
                if (dataStore.SyncData("oldSettlementOwners", ref serializedChunks) && serializedChunks != null)
                {
                    _oldSettlementOwners = JsonConvert.DeserializeObject<Dictionary<string, string>>(ChunksToString(serializedChunks));
                }

                serializedChunks = Array.Empty<string>();
                if (dataStore.SyncData("siegeParticipationScores", ref serializedChunks) && serializedChunks != null)
                {
                    _siegeParticipationScores = JsonConvert.DeserializeObject<Dictionary<string, WarScore>>(ChunksToString(serializedChunks));
                }

                serializedChunks = Array.Empty<string>();
                if (dataStore.SyncData("playerOwnershipOptOut", ref serializedChunks) && serializedChunks != null)
                {
                    _playerOwnershipOptOut = JsonConvert.DeserializeObject<Dictionary<string, bool>>(ChunksToString(serializedChunks));
                }

                dataStore.SyncData("SettlementClaimantVotingDisabled", ref SettlementClaimantVotingDisabled);
            }
        }

        /// <summary>
        /// An empty string yields no chunks, and only the last chunk can be shorter than
        /// maxChunkSize.
        /// </summary>
        private static IEnumerable<string> StringToChunks(string str, int maxChunkSize)
        {
            for (int i = 0; i < str.Length; i += maxChunkSize)
                yield return str.Substring(i, Math.Min(maxChunkSize, str.Length - i));
        }

        /// <summary>
        /// Zero chunks give an empty string and one chunk is returned as is. Otherwise the chunks
        /// are joined in order, and the 32767 is only an initial capacity for the builder.
        /// </summary>
        private static string ChunksToString(string[] chunks)
        {
            if (chunks.Length == 0)
                return "";
            if (chunks.Length == 1)
                return chunks[0];
            var sb = new StringBuilder(32767);
            foreach (var s in chunks)
                sb.Append(s);
            return sb.ToString();
        }
    }

}

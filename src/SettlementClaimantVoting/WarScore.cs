/*
 * Tracks each clan's accumulated war score for one kingdom fighting another. Clans and kingdoms
 * are stored as id strings, and the private fields carry JsonProperty so Newtonsoft can serialize
 * them. Every read looks the objects up again in the current campaign. Clan ids with no matching
 * clan are skipped both when totals are computed and when scores are enumerated, but their entries
 * stay in the dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace KingdomPoliticsExpanded.SettlementClaimantVoting
{
    internal class WarScore
    {
        [JsonProperty] private string _against;

        /// <summary>
        /// Maps a clan id string to that clan's running total; the long type leaves room for many
        /// int additions.
        /// </summary>
        [JsonProperty] private readonly Dictionary<string, long> _clanScores = new Dictionary<string, long>();

        [JsonProperty] private string _kingdom;
        /// <summary>
        /// Leaves both ids null, so Kingdom and Against return null until the fields are filled,
        /// for example by deserialization.
        /// </summary>
        internal WarScore()
        {

        }

        internal WarScore(Kingdom thisSide, Kingdom against)
        {
            _kingdom = thisSide.Id.ToString();
            _against = against.Id.ToString();
        }

        internal void AddScore(Clan clan, int score)
        {
            var sClan = clan.Id.ToString();
            // Seeds a missing clan with 0 so the += below works on a new key; a negative score
            // lowers the total.
            if (!_clanScores.ContainsKey(sClan))
                _clanScores[sClan] = 0;
            _clanScores[sClan] += score;
        }

        internal void ResetScore(Clan clan)
        {
            var sClan = clan.Id.ToString();
            // Only clans that already have an entry are zeroed; no entry is added for an unknown
            // clan.
            if (_clanScores.ContainsKey(sClan))
                _clanScores[sClan] = 0;
        }

        /// <summary>
        /// Sums the scores of every clan still found in the campaign and returns the given clan's
        /// share. For example, with scores A=30 and B=10, clan A gets 30/40 = 0.75. Returns 0 when
        /// the total is 0 or negative.
        /// </summary>
        internal float ClanContributionPercentage(Clan clan)
        {
            long tScore = 0;
            long cScore = 0;
            foreach (string s in _clanScores.Keys)
            {
                var c = Campaign.Current.CampaignObjectManager.Clans.AsEnumerable()
                    .FirstOrDefault(x => x.Id.ToString() == s);
                if (c == null) continue;
                _clanScores.TryGetValue(s, out var val);
                tScore += val;

                if (c == clan)
                    cScore = val;
            }

            // Divides in decimal, then converts the quotient to float.
            return tScore > 0 ? (float)((decimal)cScore / tScore) : 0f;
        }

        internal Kingdom Kingdom => Campaign.Current.CampaignObjectManager.Kingdoms.AsEnumerable()
            .FirstOrDefault(k => k.Id.ToString() == _kingdom);

        internal Kingdom Against => Campaign.Current.CampaignObjectManager.Kingdoms.AsEnumerable()
            .FirstOrDefault(k => k.Id.ToString() == _against);

        /// <summary>
        /// Compares ids directly, so it works even if the kingdom can no longer be found.
        /// </summary>
        internal bool IsAgainst(Kingdom k)
        {
            return _against == k.Id.ToString();
        }

        /// <summary>
        /// Yields lazily and does a linear clan lookup per key; changing the dictionary while this
        /// is being enumerated makes the enumerator throw.
        /// </summary>
        internal IEnumerable<KeyValuePair<Clan, long>> ClanScores
        {
            get
            {
                foreach (string s in _clanScores.Keys)
                {
                    var c = Campaign.Current.CampaignObjectManager.Clans.AsEnumerable()
                        .FirstOrDefault(x => x.Id.ToString() == s);
                    if (c == null) continue;
                    _clanScores.TryGetValue(s, out var val);
                    yield return new KeyValuePair<Clan, long>(c, val);
                }
            }
        }
    }
}

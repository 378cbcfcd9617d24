/*
 * Registers one extra kingdom policy with the game's object manager and fills in its name,
 * descriptions and three numeric arguments. The constructor registers the policy and then
 * initializes it, so the policy is complete as soon as the object exists. Because registration
 * reads Game.Current, an instance can only be built once a game exists; SubModule.BeginGameStart
 * creates a new one for each campaign.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace KingdomPoliticsExpanded
{
    public class CustomPolicies
    {
        /// <summary>
        /// Holds the instance the object manager returned for the policy id, which is the object
        /// that gets initialized.
        /// </summary>
        private PolicyObject _policyForeignCitizenship;

        public PolicyObject ForeignCitizenship => _policyForeignCitizenship;

        public CustomPolicies() => RegisterAll();

        private void RegisterAll()
        {
            _policyForeignCitizenship = Create("_policy_Foreign_Citizenship");
            // Initialization has to follow registration because it fills in the object that Create
            // returned.
            InitializeAll();
        }

        private void InitializeAll()
        {
            // If registration left the field null, the policy stays without texts and values.
            if (_policyForeignCitizenship != null)
            {
                _policyForeignCitizenship.Initialize(
                    new TextObject("{=KPENvs9VFAxG}Foreign Citizenship"),
                    new TextObject(
                        "{=KPEBjoP9Wk2d}Many empires granted their populations citizenship, which usually came with a series of rights.  Granting full citizenship to people in conquered provinces was one way of ensuring their loyalty, but proved controversial in the homeland."),
                    new TextObject("{=KPENn3FL1OLA}recognizing the common folk in conquered fiefs as full citizens"),
                    new TextObject("{=KPEkaAn3x3bH}-0.5 Loyalty per day to settlements that have the same culture as the Kingdom{newline}+1 Prosperity per day to settlements with a different culture than the Kingdom{newline}+0.5 Loyalty per day to settlements with a different culture than the Kingdom"),
                    -0.65f,
                    -0.35f,
                    0.7f
                );
            }
        }

        /// <summary>
        /// Keeps whatever instance RegisterPresumedObject returns rather than the freshly
        /// constructed one.
        /// </summary>
        private PolicyObject Create(string stringId) => Game.Current.ObjectManager.RegisterPresumedObject<PolicyObject>(new PolicyObject(stringId));



    }
}

/*
 * Entry point of the mod. When the initial module screen is set as root, it applies every Harmony
 * patch in the assembly. In campaign games only, it builds the custom policies at game start, adds
 * the settlement claimant campaign behaviour, and, once initialization has finished, overwrites
 * the secondary-effects text of one base-game policy. Other game types return early from each
 * campaign hook.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Helpers;
using KingdomPoliticsExpanded.SettlementClaimantVoting;
using TaleWorlds.Localization;

namespace KingdomPoliticsExpanded
{
    public class SubModule : MBSubModuleBase
    {
        /// <summary>
        /// Shared by the rest of the mod; it stays null until a campaign starts and is replaced
        /// with a new instance at each campaign start.
        /// </summary>
        public static CustomPolicies CustomPolicies;

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            var harmony = new Harmony("modauthor.kingdompoliticsexpanded");
            harmony.PatchAll();
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            // Non-campaign games return here, which also keeps the cast to CampaignGameStarter
            // from being reached for them.
            if (!(game.GameType is Campaign)) return;
            ((CampaignGameStarter)gameStarterObject).AddBehavior(new KPESettlementClaimantCampaignBehavior());
        }

        public override void OnGameInitializationFinished(Game game)
        {
            if(!(game.GameType is Campaign)) return;
            if(Campaign.Current?.DefaultPolicies!=null)
            {
                //variable babysitting has to be done here, since some policies might be overwritten with diff text 
                //compared to base game


                if (DefaultPolicies.TribunesOfThePeople != null)
                {
                    // The text is set only after game initialization has finished, once the
                    // default policies exist.
                    var sText = new TextObject("{=YOBeOFxY}Town taxes paid to the owner are reduced by 5%{newline}Town loyalty is increased by 1 per day");
                    // Writes the property by name through reflection; the new text replaces
                    // whatever the policy was created with.
                    AccessTools.Property(DefaultPolicies.TribunesOfThePeople.GetType(),
                        "SecondaryEffects").SetValue(DefaultPolicies.TribunesOfThePeople, sText);
                }



            }

        }

        public override void BeginGameStart(Game game)
        {
            if (!(game.GameType is Campaign)) return;
            // Creating the policies here runs their registration against the game that is
            // starting.
            CustomPolicies = new CustomPolicies();

        }
    }
}

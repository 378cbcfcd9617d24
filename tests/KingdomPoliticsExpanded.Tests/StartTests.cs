/*
 * Checks what starting a game does and what the mod's console commands return. A campaign start
 * applies the mod's Harmony patches, registers the Foreign Citizenship policy, creates the
 * campaign behavior and rewrites the Tribunes of the People effect text. A non-campaign game gets
 * no behavior, and both commands then report that no campaign was found. The toggle command flips
 * a flag held on the behavior. The uninstall command strips only the custom policy from each
 * kingdom.
 */
using System.Linq;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace KingdomPoliticsExpanded.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingACampaignPatchesRegistersThePolicyAddsTheBehaviorAndRewritesTribunes()
        {
            Game.StartCampaign();

            // Counts patched methods whose patch info lists the mod's owner id, so patches from
            // other owners don't change the count.
            Assert.Equal(14, Harmony.GetAllPatchedMethods()
                .Count(m => Harmony.GetPatchInfo(m).Owners.Contains("modauthor.kingdompoliticsexpanded")));
            // Looking the policy up by its string id must give back the very instance the mod
            // keeps.
            PolicyObject policy = TaleWorlds.Core.Game.Current.ObjectManager.GetObject<PolicyObject>("_policy_Foreign_Citizenship");
            Assert.Same(SubModule.CustomPolicies.ForeignCitizenship, policy);
            Assert.Equal("Foreign Citizenship", policy.Name.ToString());
            Assert.NotNull(Game.Behavior);
            Assert.Equal("Town taxes paid to the owner are reduced by 5%\nTown loyalty is increased by 1 per day",
                DefaultPolicies.TribunesOfThePeople.SecondaryEffects.ToString());
        }

        [Fact]
        public void AGameThatIsNotACampaignGetsNoBehaviorAndTheCommandsFindNoCampaign()
        {
            // A `CustomGame` is not a campaign, so `Campaign.Current` stays null.
            Module.StartGame(new CustomGame());

            Assert.Null(Campaign.Current);
            Assert.Equal("No campaign found, are you in the right game mode?", DeveloperConsole.Run("kpe.toggle_settlement_claimant_voting"));
            Assert.Equal("No campaign found, are you in the right game mode?", DeveloperConsole.Run("mods.uninstall_kingdom_politics_expanded"));
        }

        [Fact]
        public void ToggleCommandSwitchesBetweenNativeAndModVoting()
        {
            Game.StartCampaign();

            // The first run from a new save switches to native voting. The second run switches
            // back, so the flag keeps its state between calls.
            Assert.Equal("Native settlement claimant voting system is now enabled for this save.",
                DeveloperConsole.Run("kpe.toggle_settlement_claimant_voting"));
            Assert.True(Game.Behavior.SettlementClaimantVotingDisabled);
            Assert.Equal("Kingdom Politics Expanded's settlement claimant voting system is now enabled for this save.",
                DeveloperConsole.Run("kpe.toggle_settlement_claimant_voting"));
            Assert.False(Game.Behavior.SettlementClaimantVotingDisabled);
        }

        [Fact]
        public void UninstallCommandRemovesForeignCitizenshipFromEveryKingdom()
        {
            var world = Game.StartCampaign();
            world.North.ActivePolicies.Add(SubModule.CustomPolicies.ForeignCitizenship);
            world.South.ActivePolicies.Add(SubModule.CustomPolicies.ForeignCitizenship);
            world.South.ActivePolicies.Add(DefaultPolicies.Senate);

            // `StartsWith` is used because the uninstall message goes on after this sentence.
            Assert.StartsWith("Kingdom Politics Expanded was successfully uninstalled.", DeveloperConsole.Run("mods.uninstall_kingdom_politics_expanded"));
            Assert.Empty(world.North.ActivePolicies);
            // Senate stays in the southern kingdom, which shows that only Foreign Citizenship is
            // removed.
            Assert.Equal(new[] { DefaultPolicies.Senate }, world.South.ActivePolicies);
        }
    }
}

/*
 * Console command in the "kpe" group that switches the current save between the mod's settlement
 * claimant voting and the native voting. It flips one flag on the mod's claimant campaign behavior
 * and returns a message naming the system now in use.
 */
using KingdomPoliticsExpanded.SettlementClaimantVoting;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library.CommandLineFunctionality;

namespace KingdomPoliticsExpanded.Commands
{
    class ToggleSettlementClaimantVoting
    {
        [CommandLineArgumentFunction("toggle_settlement_claimant_voting", "kpe")]
        static public string Toggle(List<string> strings)
        {
            if (Campaign.Current == null)
            {
                return "No campaign found, are you in the right game mode?";
            }

            // The flag lives on this campaign behavior, so the command needs both a running
            // campaign and that behavior to be registered.
            var behavior = Campaign.Current.GetCampaignBehavior<KPESettlementClaimantCampaignBehavior>();

            if (behavior == null)
                return "An unexpected error occurred";

            // The flag is inverted. True means the native system is in use, so clearing it
            // switches to the mod's voting.
            if (behavior.SettlementClaimantVotingDisabled)
            {
                behavior.SettlementClaimantVotingDisabled = false;
                return "Kingdom Politics Expanded's settlement claimant voting system is now enabled for this save.";
            }
            else
            {
                behavior.SettlementClaimantVotingDisabled = true;
                return "Native settlement claimant voting system is now enabled for this save.";
            }
        }
    }
}

/*
 * Console command in the "mods" group that takes the mod's custom foreign citizenship policy off
 * every kingdom in the running campaign. It then tells the player to save and remove the mod.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library.CommandLineFunctionality;

namespace KingdomPoliticsExpanded.Commands
{
    class Uninstall
    {
        [CommandLineArgumentFunction("uninstall_kingdom_politics_expanded", "mods")]
        static public string UninstallMod(List<string> strings)
        {
            // Without a campaign there are no kingdoms to clean, so it stops with a hint.
            if (Campaign.Current == null)
            {
                return "No campaign found, are you in the right game mode?";
            }

            foreach (Kingdom kingdom in Campaign.Current.Kingdoms)
            {
                // Remove is called for every kingdom, whether or not that kingdom has the policy
                // active.
                kingdom.ActivePolicies.Remove(SubModule.CustomPolicies.ForeignCitizenship);
            }

            return "Kingdom Politics Expanded was successfully uninstalled. " +
                "Please save your game and remove the mod, then you can continue playing without it.";
        }
    }
}

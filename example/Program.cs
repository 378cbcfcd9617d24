using System;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.MountAndBlade;

namespace KingdomPoliticsExpanded.Example
{
    /// <summary>
    /// The host's part: loads the module as the game does, starts a campaign on a small world and
    /// runs the developer-console lines read from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Module.LoadModule(Path.Combine(AppContext.BaseDirectory, "SubModule.xml"));
            World world = new World();
            Module.StartGame(world.Campaign);
            world.North.ActivePolicies.Add(TaleWorlds.Core.Game.Current.ObjectManager.GetObject<PolicyObject>("_policy_Foreign_Citizenship"));
            Console.WriteLine("Campaign started. Type a console command, e.g. kpe.toggle_settlement_claimant_voting");

            string line;
            while ((line = Console.ReadLine()) != null)
                Console.WriteLine(DeveloperConsole.Run(line));
        }
    }
}

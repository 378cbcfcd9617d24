using System;
using System.IO;
using KingdomPoliticsExpanded.Example;
using KingdomPoliticsExpanded.SettlementClaimantVoting;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KingdomPoliticsExpanded.Tests
{
    /// <summary>
    /// Loads the module once per run, as the game does, and starts campaigns on the example's
    /// world.
    /// </summary>
    internal static class Game
    {
        static Game() => Module.LoadModule(Path.Combine(AppContext.BaseDirectory, "SubModule.xml"));

        internal static World StartCampaign()
        {
            World world = new World();
            Module.StartGame(world.Campaign);
            return world;
        }

        internal static KPESettlementClaimantCampaignBehavior Behavior =>
            Campaign.Current.GetCampaignBehavior<KPESettlementClaimantCampaignBehavior>();
    }
}

// Stand-in for the game's TaleWorlds.CampaignSystem assembly: one small type for each namespace
// that the mod only names in a using line. A plain replacement, not the game.
namespace TaleWorlds.CampaignSystem.Conversation.Tags
{
    public abstract class ConversationTag
    {
    }
}

namespace TaleWorlds.CampaignSystem.GameState
{
    public class MapState
    {
    }
}

namespace TaleWorlds.CampaignSystem.Issues
{
    public abstract class IssueBase
    {
    }
}

namespace TaleWorlds.CampaignSystem.Encounters
{
    public class PlayerEncounter
    {
    }
}

namespace TaleWorlds.CampaignSystem.Settlements.Locations
{
    public class Location
    {
    }
}

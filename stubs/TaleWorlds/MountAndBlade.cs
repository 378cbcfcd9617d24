// Stand-in for the game's TaleWorlds.MountAndBlade assembly and launcher: a plain replacement that
// loads a module and starts a game the way the game does, not the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot()
        {
        }

        public virtual void BeginGameStart(Game game)
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }

        public virtual void OnGameInitializationFinished(Game game)
        {
        }
    }

    /// <summary>
    /// A game that is not a campaign, such as a custom battle.
    /// </summary>
    public class CustomGame : GameType
    {
    }

    public static class Module
    {
        private static readonly List<MBSubModuleBase> SubModules = new List<MBSubModuleBase>();

        /// <summary>
        /// Reads a module's SubModule.xml, loads each DLL it names from the same folder, creates
        /// its SubModuleClassType and calls OnBeforeInitialModuleScreenSetAsRoot, as the game does
        /// before its main menu.
        /// </summary>
        public static void LoadModule(string subModuleXmlPath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(subModuleXmlPath));
            foreach (XElement subModule in XDocument.Load(subModuleXmlPath).Root.Element("SubModules").Elements("SubModule"))
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, ValueOf(subModule, "DLLName")));
                Type type = assembly.GetType(ValueOf(subModule, "SubModuleClassType"), true);
                MBSubModuleBase instance = (MBSubModuleBase)Activator.CreateInstance(type, true);
                SubModules.Add(instance);
                instance.OnBeforeInitialModuleScreenSetAsRoot();
            }
        }

        /// <summary>
        /// Starts a game in the game's order; a campaign also gets its behaviors, the save's data
        /// when one is loaded, and its default policies before initialization finishes.
        /// </summary>
        public static Game StartGame(GameType gameType, CampaignSaveData save = null)
        {
            Game game = Game.Current = new Game(gameType);
            foreach (MBSubModuleBase subModule in SubModules)
                subModule.BeginGameStart(game);

            Campaign campaign = gameType as Campaign;
            IGameStarter starter = campaign != null ? new CampaignGameStarter() : (IGameStarter)new BasicGameStarter();
            foreach (MBSubModuleBase subModule in SubModules)
                subModule.OnGameStart(game, starter);

            campaign?.Initialize((CampaignGameStarter)starter, game.ObjectManager, save);
            foreach (MBSubModuleBase subModule in SubModules)
                subModule.OnGameInitializationFinished(game);
            return game;
        }

        private static string ValueOf(XElement element, string name) => element.Element(name)?.Attribute("value")?.Value;
    }
}

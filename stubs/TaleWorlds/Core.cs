// Stand-in for the game's TaleWorlds.Core and TaleWorlds.ObjectSystem assemblies: a plain
// replacement that lets the mod run, not the game.
using System;
using System.Collections.Generic;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public abstract class GameType
    {
    }

    public interface IGameStarter
    {
    }

    public class BasicGameStarter : IGameStarter
    {
    }

    public class Game
    {
        public Game(GameType gameType)
        {
            GameType = gameType;
        }

        public static Game Current { get; internal set; }

        public GameType GameType { get; }

        public MBObjectManager ObjectManager { get; } = new MBObjectManager();
    }

    public static class GameTexts
    {
        /// <summary>
        /// This stub knows just these two ids and turns any other into an error text, while the
        /// game looks ids up among all the texts it loads.
        /// </summary>
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["str_loyalty_drift"] = "Loyalty drift",
            ["str_security_drift"] = "Security drift",
        };

        /// <summary>
        /// The variation is ignored in this stub; the game uses it to pick one variant of the text.
        /// </summary>
        public static TextObject FindText(string id, string variation = null) =>
            new TextObject(Texts.TryGetValue(id, out string text) ? text : "ERROR: " + id + " not found");
    }

    public static class MBRandom
    {
        private static readonly Random Random = new Random();

        public static float RandomFloat => (float)Random.NextDouble();

        /// <summary>
        /// Rounds up with the chance of the fraction: 3.4 gives 4 four times in ten, else 3.
        /// </summary>
        public static int RoundRandomized(float f)
        {
            int floor = (int)Math.Floor(f);
            return floor + (RandomFloat < f - floor ? 1 : 0);
        }
    }

    public struct UniqueTroopDescriptor
    {
        private static int _lastId;
        private readonly int _id;

        private UniqueTroopDescriptor(int id)
        {
            _id = id;
        }

        internal static UniqueTroopDescriptor Create() => new UniqueTroopDescriptor(++_lastId);
    }

    public class WeaponComponentData
    {
    }

    public class SkillObject : MBObjectBase
    {
        public SkillObject(string stringId) : base(stringId)
        {
        }
    }

    public static class DefaultSkills
    {
        public static SkillObject Charm { get; } = new SkillObject("Charm");
    }
}

namespace TaleWorlds.ObjectSystem
{
    public struct MBGUID
    {
        private readonly uint _id;

        internal MBGUID(uint id)
        {
            _id = id;
        }

        public override string ToString() => _id.ToString();
    }

    public abstract class MBObjectBase
    {
        private static uint _lastId;

        protected MBObjectBase(string stringId)
        {
            StringId = stringId;
            Id = new MBGUID(++_lastId);
        }

        public string StringId { get; }

        public MBGUID Id { get; }
    }

    public class MBObjectManager
    {
        private readonly Dictionary<string, MBObjectBase> _objects = new Dictionary<string, MBObjectBase>();

        /// <summary>
        /// Stores the object under its string id; an object already there under that id is kept
        /// and returned instead.
        /// </summary>
        public T RegisterPresumedObject<T>(T obj) where T : MBObjectBase
        {
            if (_objects.TryGetValue(obj.StringId, out MBObjectBase existing) && existing is T registered)
                return registered;
            _objects[obj.StringId] = obj;
            return obj;
        }

        public T GetObject<T>(string stringId) where T : MBObjectBase =>
            _objects.TryGetValue(stringId, out MBObjectBase obj) ? obj as T : null;
    }
}

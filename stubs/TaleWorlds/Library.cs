// Stand-in for the game's TaleWorlds.Library assembly: a plain replacement that lets the mod run,
// not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TaleWorlds.Library
{
    public static class MathF
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float Max(float a, float b) => Math.Max(a, b);

        public static float Min(float a, float b) => Math.Min(a, b);

        public static float Pow(float x, float y) => (float)Math.Pow(x, y);
    }

    public static class MBMath
    {
        public static float ClampFloat(float value, float minValue, float maxValue) =>
            Math.Max(minValue, Math.Min(maxValue, value));
    }

    public class MBList<T> : List<T>
    {
        public MBList()
        {
        }

        public MBList(IEnumerable<T> collection) : base(collection)
        {
        }
    }

    public static class Extensions
    {
        public static MBList<T> ToMBList<T>(this IEnumerable<T> source) => new MBList<T>(source);
    }

    public struct Vec2
    {
        public float x;
        public float y;

        public Vec2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float Length => (float)Math.Sqrt(x * x + y * y);

        public float Distance(Vec2 v) => new Vec2(v.x - x, v.y - y).Length;
    }

    public struct Color
    {
        public float Red;
        public float Green;
        public float Blue;

        public Color(float red, float green, float blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    public static class Colors
    {
        public static readonly Color Cyan = new Color(0f, 1f, 1f);
        public static readonly Color Red = new Color(1f, 0f, 0f);
    }

    public class InformationMessage
    {
        /// <summary>
        /// The color is ignored in this stub, while the game's InformationMessage keeps it as its
        /// Color.
        /// </summary>
        public InformationMessage(string information, Color color)
        {
            Information = information;
        }

        public string Information { get; }
    }

    public class InquiryData
    {
        public InquiryData(string titleText, string text, bool isAffirmativeOptionShown, bool isNegativeOptionShown,
            string affirmativeText, string negativeText, Action affirmativeAction, Action negativeAction)
        {
            TitleText = titleText;
            Text = text;
            IsAffirmativeOptionShown = isAffirmativeOptionShown;
            IsNegativeOptionShown = isNegativeOptionShown;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
        }

        public string TitleText { get; }
        public string Text { get; }
        public bool IsAffirmativeOptionShown { get; }
        public bool IsNegativeOptionShown { get; }
        public string AffirmativeText { get; }
        public string NegativeText { get; }
        public Action AffirmativeAction { get; }
        public Action NegativeAction { get; }
    }

    /// <summary>
    /// The game's messages and pop-ups, shown on the console; the host answers the open inquiry.
    /// </summary>
    public static class InformationManager
    {
        public static InquiryData ActiveInquiry { get; private set; }

        /// <summary>
        /// This stub prints the inquiry to the console and records it for AnswerInquiry instead of
        /// opening the game's pop-up, and it ignores the pause and priority flags.
        /// </summary>
        public static void ShowInquiry(InquiryData data, bool pauseGameActiveState = false, bool prioritize = false)
        {
            ActiveInquiry = data;
            Console.WriteLine(data.TitleText);
            Console.WriteLine(data.Text);
            if (data.IsAffirmativeOptionShown)
                Console.WriteLine("[" + data.AffirmativeText + "]");
            if (data.IsNegativeOptionShown)
                Console.WriteLine("[" + data.NegativeText + "]");
        }

        /// <summary>
        /// This takes the place of the player's click on the game's pop-up. The inquiry is cleared
        /// before the chosen action runs, so that action can open another inquiry. With no open
        /// inquiry, nothing runs.
        /// </summary>
        public static void AnswerInquiry(bool affirmative)
        {
            InquiryData data = ActiveInquiry;
            ActiveInquiry = null;
            (affirmative ? data?.AffirmativeAction : data?.NegativeAction)?.Invoke();
        }

        /// <summary>
        /// This stub writes the message to the console, not to the game's on-screen message log.
        /// </summary>
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }
}

namespace TaleWorlds.Library.CommandLineFunctionality
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandLineArgumentFunctionAttribute : Attribute
    {
        public CommandLineArgumentFunctionAttribute(string name, string groupName)
        {
            Name = name;
            GroupName = groupName;
        }

        public string Name { get; }

        public string GroupName { get; }
    }

    /// <summary>
    /// The developer console: runs "group.name arg..." by the static methods that carry
    /// CommandLineArgumentFunction in the loaded assemblies.
    /// </summary>
    public static class DeveloperConsole
    {
        public static string Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";

            MethodInfo command = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == typeof(DeveloperConsole).Assembly.GetName().Name))
                .SelectMany(TypesOf)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.GetCustomAttribute<CommandLineArgumentFunctionAttribute>() is { } a
                    && a.GroupName + "." + a.Name == words[0]);
            if (command == null)
                return "Unknown command: " + words[0];

            return (string)command.Invoke(null, new object[] { words.Skip(1).ToList() });
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

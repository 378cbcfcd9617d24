// Stand-in for the game's TaleWorlds.Localization assembly: a plain replacement that lets the mod
// run, not the game.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TaleWorlds.Localization
{
    /// <summary>
    /// A text with an optional "{=id}" localization key, "{NAME}" variables and "{newline}".
    /// </summary>
    public class TextObject
    {
        private readonly string _value;
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();

        public TextObject(string value = "")
        {
            _value = value ?? "";
        }

        public TextObject SetTextVariable(string tag, string variable)
        {
            _variables[tag] = variable;
            return this;
        }

        public override string ToString()
        {
            string text = Regex.Replace(_value, @"^\{=[^}]*\}", "").Replace("{newline}", "\n");
            foreach (KeyValuePair<string, string> variable in _variables)
                text = text.Replace("{" + variable.Key + "}", variable.Value);
            return text;
        }
    }
}

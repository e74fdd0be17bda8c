// Stand-in for the Godot 3 engine's C# API: ConfigFile, reading Godot's .cfg text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Godot
{
    public class ConfigFile : Reference
    {
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, object>>>> _sections =
            new List<KeyValuePair<string, List<KeyValuePair<string, object>>>>();

        public Error Load(string path)
        {
            var tmpFile = ResourceLoader.GlobalPath(path);
            if (!File.Exists(tmpFile))
                return Error.FileNotFound;
            _sections.Clear();
            List<KeyValuePair<string, object>> tmpSection = null;
            var tmpLines = File.ReadAllLines(tmpFile);
            for (var i = 0; i < tmpLines.Length; i++)
            {
                var tmpLine = tmpLines[i].Trim();
                if (tmpLine.Length == 0 || tmpLine.StartsWith(";"))
                    continue;
                if (tmpLine.StartsWith("[") && tmpLine.EndsWith("]") && !tmpLine.Contains("="))
                {
                    tmpSection = new List<KeyValuePair<string, object>>();
                    // A repeated section header adds a second entry here, so GetSections lists the
                    // name twice; Godot merges both into one section.
                    _sections.Add(new KeyValuePair<string, List<KeyValuePair<string, object>>>(tmpLine.Substring(1, tmpLine.Length - 2).Trim(), tmpSection));
                    continue;
                }
                var tmpEquals = tmpLine.IndexOf('=');
                if (tmpEquals < 0 || tmpSection == null)
                    return Error.ParseError;
                var tmpKey = tmpLine.Substring(0, tmpEquals).Trim().Trim('"');
                var tmpValue = tmpLine.Substring(tmpEquals + 1).Trim();
                // An array may go on over the next lines until its brackets close.
                while (tmpValue.StartsWith("[") && !_isClosed(tmpValue) && i + 1 < tmpLines.Length)
                    tmpValue += "\n" + tmpLines[++i].Trim();
                var tmpPosition = 0;
                // A repeated key is kept twice here and GetValue finds the first; Godot keeps only
                // the last value set.
                tmpSection.Add(new KeyValuePair<string, object>(tmpKey, _parseValue(tmpValue, ref tmpPosition)));
            }
            return Error.Ok;
        }

        private static bool _isClosed(string inValue)
        {
            var tmpDepth = 0;
            var tmpInString = false;
            for (var i = 0; i < inValue.Length; i++)
            {
                var tmpChar = inValue[i];
                if (tmpInString)
                {
                    if (tmpChar == '\\') i++;
                    else if (tmpChar == '"') tmpInString = false;
                }
                else if (tmpChar == '"') tmpInString = true;
                else if (tmpChar == '[') tmpDepth++;
                else if (tmpChar == ']') tmpDepth--;
            }
            return tmpDepth == 0;
        }

        private static object _parseValue(string inText, ref int inPosition)
        {
            while (inPosition < inText.Length && char.IsWhiteSpace(inText[inPosition]))
                inPosition++;
            if (inPosition >= inText.Length)
                return null;
            if (inText[inPosition] == '"')
            {
                var tmpBuilder = new StringBuilder();
                for (inPosition++; inPosition < inText.Length && inText[inPosition] != '"'; inPosition++)
                {
                    if (inText[inPosition] == '\\' && inPosition + 1 < inText.Length)
                        inPosition++;
                    tmpBuilder.Append(inText[inPosition]);
                }
                inPosition++;
                return tmpBuilder.ToString();
            }
            if (inText[inPosition] == '[')
            {
                var tmpArray = new Collections.Array();
                inPosition++;
                while (true)
                {
                    while (inPosition < inText.Length && (char.IsWhiteSpace(inText[inPosition]) || inText[inPosition] == ','))
                        inPosition++;
                    if (inPosition >= inText.Length || inText[inPosition] == ']')
                    {
                        inPosition++;
                        return tmpArray;
                    }
                    tmpArray.Add(_parseValue(inText, ref inPosition));
                }
            }
            var tmpStart = inPosition;
            while (inPosition < inText.Length && inText[inPosition] != ',' && inText[inPosition] != ']')
                inPosition++;
            var tmpToken = inText.Substring(tmpStart, inPosition - tmpStart).Trim();
            if (tmpToken == "true") return true;
            if (tmpToken == "false") return false;
            if (int.TryParse(tmpToken, NumberStyles.Integer, CultureInfo.InvariantCulture, out var tmpInt)) return tmpInt;
            if (float.TryParse(tmpToken, NumberStyles.Float, CultureInfo.InvariantCulture, out var tmpFloat)) return tmpFloat;
            // Anything else, such as a Vector2 or a dictionary, comes back here as its raw text;
            // Godot parses the full variant syntax.
            return tmpToken;
        }

        public string[] GetSections()
        {
            return _sections.Select(inItem => inItem.Key).ToArray();
        }

        public string[] GetSectionKeys(string section)
        {
            return _sections.Where(inItem => inItem.Key == section).SelectMany(inItem => inItem.Value).Select(inItem => inItem.Key).ToArray();
        }

        public object GetValue(string section, string key, object @default = null)
        {
            foreach (var tmpSection in _sections.Where(inItem => inItem.Key == section))
            {
                foreach (var tmpEntry in tmpSection.Value)
                {
                    if (tmpEntry.Key == key)
                        return tmpEntry.Value;
                }
            }
            // A missing key with no default quietly gives null here; Godot also gives null but
            // prints an error.
            return @default;
        }
    }
}

// Stand-in for the Ink dialogue runtime: plays a compiled-story JSON, reading a small subset of its format.
// The "root" container is an array run in order; nested arrays are containers run in place; an object as the
// last element of a container holds its named sub-containers. Elements understood: "^text" (text), "\n" (end of
// line), "ev" / "/ev" (evaluation on / off), "str" / "/str" (text between them becomes a string value),
// "done" / "end" (stop), {"->": path} (divert) and {"*": path, "flg": flags} (choice point; with flag 4 its text
// is the string value made just before it). Paths are absolute, dot-separated indices and names from the root.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace Ink.Runtime
{
    public class Choice
    {
        public string text;
        public int index;
        internal string targetPath;
    }

    public class Story
    {
        readonly JsonArray root;
        // The containers being run, innermost last, each with the index of its next element.
        readonly List<(JsonArray container, int next)> frames = new List<(JsonArray, int)>();
        readonly Stack<string> values = new Stack<string>();
        StringBuilder stringValue;   // non-null between "str" and "/str"

        public List<Choice> currentChoices { get; } = new List<Choice>();
        public bool canContinue => frames.Count > 0;

        public Story(string json)
        {
            root = JsonNode.Parse(json)["root"].AsArray();
            frames.Add((root, 0));
        }

        /// Runs the story up to the end of the next line and returns that line.
        public string Continue()
        {
            var line = new StringBuilder();
            while (canContinue && !line.ToString().EndsWith("\n"))
                Step(line);
            // Run on over whatever writes no text (choice points, diverts, "done"), so that canContinue turns false
            // once only choices are left.
            while (canContinue && !StartsText())
                Step(line);
            return line.ToString();
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            Choice choice = currentChoices[choiceIdx];
            currentChoices.Clear();
            Divert(choice.targetPath);
        }

        bool StartsText()
        {
            var (container, next) = frames[^1];
            if (next >= container.Count)
                return false;
            return stringValue == null && container[next] is JsonValue value && value.TryGetValue(out string s)
                && (s.StartsWith("^") || s == "\n");
        }

        void Step(StringBuilder line)
        {
            var (container, next) = frames[^1];
            if (next >= container.Count)
            {
                frames.RemoveAt(frames.Count - 1);
                return;
            }
            frames[^1] = (container, next + 1);
            JsonNode element = container[next];
            switch (element)
            {
                case null:
                    break;
                case JsonArray inner:
                    frames.Add((inner, 0));
                    break;
                case JsonObject obj when obj["->"] != null:
                    Divert((string)obj["->"]);
                    break;
                case JsonObject obj when obj["*"] != null:
                    int flags = (int?)obj["flg"] ?? 0;
                    currentChoices.Add(new Choice
                    {
                        text = (flags & 4) != 0 ? values.Pop() : "",
                        index = currentChoices.Count,
                        targetPath = (string)obj["*"],
                    });
                    break;
                case JsonObject:
                    break;   // named sub-containers: reached only by paths
                default:
                    Command(element.GetValue<string>(), line);
                    break;
            }
        }

        void Command(string s, StringBuilder line)
        {
            if (s.StartsWith("^"))
                (stringValue ?? line).Append(s, 1, s.Length - 1);
            else if (s == "\n")
                line.Append('\n');
            else if (s == "str")
                stringValue = new StringBuilder();
            else if (s == "/str")
            {
                values.Push(stringValue.ToString());
                stringValue = null;
            }
            else if (s == "done" || s == "end")
                frames.Clear();
            else if (s != "ev" && s != "/ev")
                throw new FormatException("Ink stand-in: unknown story element \"" + s + "\"");
        }

        /// Moves to the container at the path: each step goes into an element by index or a named sub-container,
        /// and leaves the outer container to go on after it once the inner one ends.
        void Divert(string path)
        {
            frames.Clear();
            JsonArray container = root;
            foreach (string part in path.Split('.'))
            {
                if (int.TryParse(part, out int i))
                {
                    frames.Add((container, i + 1));
                    container = container[i].AsArray();
                }
                else
                {
                    frames.Add((container, container.Count));
                    container = container[^1][part].AsArray();
                }
            }
            frames.Add((container, 0));
        }
    }
}

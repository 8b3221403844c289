// The Unity player's part: builds the scene, runs the player loop at 60 frames a second, takes the
// mouse as typed commands (one a line, from standard input) and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace LD40.Example
{
    public static class Program
    {
        /// <summary>
        /// Builds the scene once, then hands each line of standard input to Host.Run until ReadLine
        /// returns null at the end of input.
        /// </summary>
        public static void Main()
        {
            Scene.Build();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Host.Run(line);
            }
        }
    }

    /// <summary>
    /// Keeps no state beyond its two constants. Each command either writes Input's mouse fields or
    /// calls GAME's arrow handlers, and most commands then advance the game by one Player.Frame.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// The step passed to every Player.Frame call; wait divides its seconds by this to count
        /// frames.
        /// </summary>
        private const float FRAME_TIME = 1f / 60f;
        /// <summary>
        /// Tags that mark an item for ItemRoot, which lets ShowScreen print a whole item as one
        /// line from its outermost tagged object.
        /// </summary>
        private static readonly string[] ItemTags = { "LootBox", "Loot", "Decorative", "TextWithPhysics" };

        /// <summary>
        /// Runs one command. Each pointer, button, wheel and arrow command runs one frame.
        /// </summary>
        public static void Run(string line)
        {
            // Splits into at most two parts, the command word and everything after it, so a label
            // with a space, as in "point Main Camera", stays whole.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            string[] numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float x = 0f;
            float y = 0f;
            // Numbers are parsed with the invariant culture, so "wait 0.5" reads the dot as a
            // decimal point on any machine locale. A failed parse leaves x at 0 and isNumber
            // false.
            bool isNumber = numbers.Length > 0 && float.TryParse(numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
            bool isPair = isNumber && numbers.Length > 1 && float.TryParse(numbers[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            // A case whose when guard fails falls on to the later cases. So "wait soon", "mouse
            // 10" with no second number and "arrow left" all reach default, which prints the
            // unknown-command line without running a frame.
            switch (words[0])
            {
                case "wait" when isNumber:
                    // Seconds become a rounded frame count: "wait 0.5" gives 0.5 × 60 = 30 frames,
                    // "wait 0.005" rounds 0.3 to 0 and runs none, and a negative time also runs
                    // none. The case returns at once, so no extra frame follows.
                    for (int i = Mathf.RoundToInt(x / FRAME_TIME); i > 0; i--)
                    {
                        Player.Frame(FRAME_TIME);
                    }
                    return;
                case "mouse" when isPair:
                    // The pair is taken as pixels, in the same space that the point command
                    // computes.
                    Input.mousePosition = new Vector3(x, y, 0f);
                    break;
                case "point":
                    // Labels are the names that ShowScreen and Show print, such as "Lid#2". For an
                    // unknown label Find prints a note and nothing else happens, not even a frame.
                    GameObject target = Find(argument);
                    if (target == null)
                    {
                        return;
                    }
                    // The target's world position goes through the camera to viewport coordinates,
                    // 0 to 1 across the screen, and is then scaled to pixels. For example,
                    // viewport (0.5, 0.25) on an 800 × 600 screen gives (400, 150).
                    Vector3 v = GAME.game.mainCamera.WorldToViewportPoint(target.transform.position);
                    Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0f);
                    break;
                case "press":
                case "release":
                    // press and release share one case, and the held state is whether the word is
                    // "press". The frame at the end of Run is the first one to see the change.
                    Input.SetMouseButton(0, words[0] == "press");
                    break;
                case "rpress":
                case "rrelease":
                    // The same as above for mouse button 1.
                    Input.SetMouseButton(1, words[0] == "rpress");
                    break;
                case "wheel" when isNumber:
                    // Only the vertical scroll is set; x holds the wheel amount.
                    Input.mouseScrollDelta = new Vector2(0f, x);
                    break;
                case "arrow" when argument == "up" || argument == "down":
                    GameObject arrow = argument == "up" ? GAME.game.ButtonArrowUp : GAME.game.ButtonArrowDown;
                    // A hidden arrow prints why and returns without a click or a frame. A shown
                    // arrow calls GAME's click handler directly rather than going through the
                    // mouse, then runs a frame.
                    if (!arrow.activeSelf)
                    {
                        Console.WriteLine("the " + argument + " arrow is hidden");
                        return;
                    }
                    if (argument == "up")
                    {
                        GAME.game.OnArrowUpClick();
                    }
                    else
                    {
                        GAME.game.OnArrowDownClick();
                    }
                    break;
                // Both show forms return early, so inspecting the scene never advances the game.
                case "show" when argument == string.Empty:
                    ShowScreen();
                    return;
                case "show":
                    GameObject shown = Find(argument);
                    if (shown != null)
                    {
                        // Prints the object and its whole subtree, starting with no indent.
                        Show(shown, Labels(), string.Empty);
                    }
                    return;
                default:
                    Console.WriteLine("unknown command: " + line.Trim());
                    return;
            }
            // Reached only by the mouse, point, button, wheel and arrow commands, since those
            // break out of the switch instead of returning.
            Player.Frame(FRAME_TIME);
        }

        /// <summary>
        /// Every active text, and every loot box, loot, coin and floating text with its position.
        /// </summary>
        private static void ShowScreen()
        {
            // Labels are computed once for the whole listing, so every line uses the same
            // numbering.
            Dictionary<GameObject, string> labels = Labels();
            foreach (GameObject go in Player.Objects)
            {
                // Skips inactive objects and anything whose parent lies inside an item. An item
                // therefore appears once, from its outermost tagged object, with the texts of all
                // its children gathered into that one line.
                if (!go.activeInHierarchy || ItemRoot(go.transform.parent) != null)
                {
                    continue;
                }
                if (ItemRoot(go.transform) != null)
                {
                    Console.WriteLine(labels[go] + " " + go.GetComponent<MeshFilter>().mesh.name + " " + go.transform.position + " " + Texts(go.transform));
                }
                else if (go.GetComponent<TextMesh>() != null)
                {
                    // A text with no parent prints its own label. A nested text prints its plain
                    // name after its ancestors' labels, such as "ImprovementButton#2/Cost: ...".
                    string path = go.transform.parent == null ? labels[go] : go.name;
                    for (Transform t = go.transform.parent; t != null; t = t.parent)
                    {
                        path = labels[t.gameObject] + "/" + path;
                    }
                    Console.WriteLine(path + ": " + Texts(go.transform));
                }
            }
        }

        private static void Show(GameObject go, Dictionary<GameObject, string> labels, string indent)
        {
            Transform t = go.transform;
            Vector3 v = GAME.game.mainCamera.WorldToViewportPoint(t.position);
            // Position is in world space, while rotation and scale are local. The pixel pair uses
            // the same camera mapping as the point command, so it can be fed back to mouse.
            string line = indent + labels[go] + (go.activeSelf ? string.Empty : " (inactive)") + " position " + t.position + " rotation " + t.localEulerAngles + " scale " + t.localScale
                + string.Format(CultureInfo.InvariantCulture, " pixel ({0:0}, {1:0})", v.x * Screen.width, v.y * Screen.height);
            foreach (Component c in go.GetComponents<Component>())
            {
                // Each component adds its own field. A renderer is printed only when its material
                // has a value set, and line breaks in text become "|" so each object stays on one
                // line.
                line += c is TextMesh tm ? " text \"" + tm.text.Replace("\n", "|") + "\""
                    : c is Renderer r && r.material.ToString() != string.Empty ? " material " + r.material
                    : c is AudioSource a ? " volume " + a.volume.ToString("0.###", CultureInfo.InvariantCulture)
                    : c is Bloom b ? " bloom " + b.bloomIntensity.ToString("0.###", CultureInfo.InvariantCulture)
                    : c is Rigidbody rb ? (rb.isKinematic ? " held" : string.Empty) + " velocity " + rb.velocity
                    : string.Empty;
            }
            Console.WriteLine(line);
            // Children follow their parent in child order, two spaces deeper per level.
            for (int i = 0; i < t.childCount; i++)
            {
                Show(t.GetChild(i).gameObject, labels, indent + "  ");
            }
        }

        /// <summary>
        /// Joins the object's own text and every descendant's, depth first, putting " / " between
        /// non-empty pieces. For example, own text "Sword" with children "" and "+3" gives "Sword /
        /// +3".
        /// </summary>
        private static string Texts(Transform t)
        {
            string s = t.GetComponent<TextMesh>() != null ? t.GetComponent<TextMesh>().text.Replace("\n", "|") : string.Empty;
            for (int i = 0; i < t.childCount; i++)
            {
                string child = Texts(t.GetChild(i));
                s += s != string.Empty && child != string.Empty ? " / " + child : child;
            }
            return s;
        }

        /// <summary>
        /// Walks up from t and returns the first object that has an item tag and whose parent
        /// doesn't carry the same tag. In a chain of same-tagged objects the outermost one
        /// therefore wins. Returns null when neither t nor any ancestor has an item tag.
        /// </summary>
        private static Transform ItemRoot(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (Array.IndexOf(ItemTags, t.tag) >= 0 && (t.parent == null || t.parent.tag != t.tag))
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Each object's name, numbered NAME#1, NAME#2... in the order they were made where
        /// several share it.
        /// </summary>
        private static Dictionary<GameObject, string> Labels()
        {
            // The first pass counts each name, and the second numbers repeated names in
            // Player.Objects order. Two objects called "Lid" become "Lid#1" and "Lid#2", while a
            // lone "GAME" stays "GAME". Labels are rebuilt from the current objects on every call,
            // so a numbered label can name a different object after objects are made or removed.
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (GameObject go in Player.Objects)
            {
                counts[go.name] = counts.TryGetValue(go.name, out int n) ? n + 1 : 1;
            }
            Dictionary<string, int> seen = new Dictionary<string, int>();
            Dictionary<GameObject, string> labels = new Dictionary<GameObject, string>();
            foreach (GameObject go in Player.Objects)
            {
                seen[go.name] = seen.TryGetValue(go.name, out int k) ? k + 1 : 1;
                labels[go] = counts[go.name] > 1 ? go.name + "#" + seen[go.name] : go.name;
            }
            return labels;
        }

        /// <summary>
        /// Returns the object whose label equals the text exactly; otherwise prints a note and
        /// returns null.
        /// </summary>
        public static GameObject Find(string label)
        {
            foreach (KeyValuePair<GameObject, string> pair in Labels())
            {
                if (pair.Value == label)
                {
                    return pair.Key;
                }
            }
            Console.WriteLine("no object named " + label);
            return null;
        }
    }
}

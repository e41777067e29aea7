// The start: does the host's part of Unity. It builds the scene (scene.cs), registers it as build index 0,
// runs the frame loop, and takes typed taps, one command a line (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GARTAREN.Eleven.Monopoly;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Set by the quit command and by Application.quitting; Main checks it before reading each
        /// line, so input after quit is left unread.
        /// </summary>
        static bool quit;

        public static int Main(string[] args)
        {
            // With no argument the edition is Business; Begin parses it case-insensitively as a
            // MonopolyConstants.Skins name, and an unknown name throws out of Main, outside
            // Execute's error handling.
            string edition = args.Length > 0 ? args[0] : "Business";
            // One preferences file per edition, e.g. Business-PlayerPrefs.json in a Monopoly
            // folder under local application data; SpecialFolderOption.Create makes the
            // application data folder if it is missing.
            string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Monopoly", edition + "-PlayerPrefs.json");
            Application.quitting += () => quit = true;
            Begin(edition, prefs);
            // Each variable named RemoteSettings_ plus a key sets that remote string setting, e.g.
            // RemoteSettings_Foo=bar sets Foo to bar; this runs after the scene is loaded but
            // before the first frame step.
            foreach (System.Collections.DictionaryEntry variable in Environment.GetEnvironmentVariables())
                if (((string)variable.Key).StartsWith("RemoteSettings_")) RemoteSettings.SetString(((string)variable.Key).Substring("RemoteSettings_".Length), (string)variable.Value);
            string reachability = Environment.GetEnvironmentVariable("InternetReachability");
            // The optional InternetReachability variable must name a NetworkReachability member,
            // matched case-insensitively; an unknown name throws.
            if (reachability != null) Application.internetReachability = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), reachability, true);
            Frames.Step();
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                string output = Execute(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            return 0;
        }

        /// <summary>A fresh start of the program: the edition, the preferences file, the scene loaded (no frame run yet).</summary>
        public static void Begin(string edition, string prefsFile)
        {
            Frames.Reset();
            LocalPlayerProfile.IsProfileLoaded = false;
            MonopolyConstants.Skin = (MonopolyConstants.Skins)Enum.Parse(typeof(MonopolyConstants.Skins), edition, true);
            PlayerPrefs.UseFile(prefsFile);
            SceneManager.Register(0, Scene.Build);
            // Build index 1 is an empty scene, so loading it creates no objects.
            SceneManager.Register(1, () => { });
            SceneManager.LoadScene(0);
        }

        /// <summary>Runs one typed command and returns what it prints.</summary>
        public static string Execute(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0) return string.Empty;
            // Only the exception types in the filter become "error:" lines; any other exception
            // leaves Execute and ends the program. Too few words, e.g. "tap X", surface as
            // ArgumentOutOfRangeException from the word list.
            try
            {
                switch (words[0])
                {
                    case "tap":
                        // Words after the method name are its arguments, converted by Convert; one
                        // frame runs after the call even if the method threw.
                        Call(words[1], words[2], words.Skip(3).ToArray());
                        Frames.Step();
                        return string.Empty;
                    case "set":
                        // Needs an object name, Component.member and a value, e.g. set Field
                        // TMP_InputField.text "Ann"; one frame runs afterwards.
                        Set(words[1], words[2], words[3]);
                        Frames.Step();
                        return string.Empty;
                    case "key":
                        Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        Frames.Step();
                        return string.Empty;
                    case "wait":
                        // Seconds are parsed with the invariant culture, so "0.5" works under any
                        // system locale.
                        Frames.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                        return string.Empty;
                    case "screen":
                        return Screen(words.Count > 1 ? words[1] : null);
                    case "quit":
                        quit = true;
                        return string.Empty;
                    default:
                        return "unknown command: " + words[0];
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException || e is FormatException || e is InvalidOperationException || e is OverflowException || e is InvalidCastException)
            {
                return "error: " + e.Message;
            }
        }

        /// <summary>The component of that type on the object of that name, active ones first.</summary>
        public static T Find<T>(string objectName) where T : Component { return (T)Find(objectName, typeof(T).Name); }

        /// <summary>
        /// Searches every root depth-first and collects all matches, then returns the first one
        /// active in the hierarchy, or the first found if none is active; because base type names
        /// also match, "Selectable" finds Button components.
        /// </summary>
        static Component Find(string objectName, string componentType)
        {
            var found = new List<Component>();
            foreach (GameObject root in Frames.Roots) Collect(root, objectName, componentType, found);
            if (found.Count == 0) throw new ArgumentException("no object '" + objectName + "' with a " + componentType);
            return found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found[0];
        }

        static void Collect(GameObject go, string objectName, string componentType, List<Component> found)
        {
            // The inner loop walks the component's type chain and stops at the first name match,
            // so each component is added at most once; e.g. a TextMeshProUGUI matches both
            // "TMP_Text" and "Graphic".
            if (go.name == objectName)
                foreach (Component c in go.GetComponents<Component>())
                    for (Type t = c.GetType(); t != null; t = t.BaseType)
                        if (t.Name == componentType) { found.Add(c); break; }
            foreach (Transform child in go.transform) Collect(child.gameObject, objectName, componentType, found);
        }

        static void Call(string objectName, string target, string[] args)
        {
            // target is Component.Method; without a dot, parts[1] throws IndexOutOfRangeException,
            // which Execute reports as an error.
            string[] parts = target.Split('.');
            Component component = Find(objectName, parts[0]);
            // Picks the first public instance method of that name whose required parameters are no
            // more than the given arguments and whose total parameters are no fewer; e.g. M(int a,
            // int b = 2) accepts one or two words, and missing ones take their declared defaults.
            MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
            if (method == null) throw new ArgumentException("no method " + target + " taking " + args.Length + " argument(s)");
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            // An exception inside the called method is logged with Debug.LogException instead of
            // failing the command.
            try { method.Invoke(component, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void Set(string objectName, string target, string value)
        {
            string[] parts = target.Split('.');
            Component component = Find(objectName, parts[0]);
            Type type = component.GetType();
            // A public field of that name is tried before a public property; a property without a
            // setter makes SetValue throw ArgumentException.
            FieldInfo field = type.GetField(parts[1]);
            if (field != null) field.SetValue(component, Convert(value, field.FieldType));
            else
            {
                PropertyInfo property = type.GetProperty(parts[1]);
                if (property == null) throw new ArgumentException("no member " + target);
                property.SetValue(component, Convert(value, property.PropertyType));
            }
            // Setting an input field's text also raises onEndEdit with the new text, as when
            // typing ends.
            if (component is TMP_InputField input && parts[1] == "text") input.onEndEdit.Invoke(input.text);
        }

        /// <summary>
        /// GameObject and Component parameters take an object name resolved through Find; enums
        /// parse case-insensitively; anything else goes through Convert.ChangeType with the
        /// invariant culture, so bool takes "true" or "False" and a type without a conversion
        /// throws InvalidCastException.
        /// </summary>
        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            // Every object has a Transform, so this finds any object of that name, active ones
            // first.
            if (type == typeof(GameObject)) return Find(text, "Transform").gameObject;
            if (typeof(Component).IsAssignableFrom(type)) return Find(text, type.Name);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits on whitespace outside double quotes and drops the quotes, e.g. tap A "B C" gives
        /// tap, A and B C; quotes inside a word join its parts, and an unclosed quote runs to the
        /// end of the line.
        /// </summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line.Trim())
            {
                // any marks a started word, so "" yields an empty word, e.g. for setting an empty
                // text.
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(ch); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        /// <summary>The active objects under one (the whole scene by default), with their text, value or state.</summary>
        public static string Screen(string objectName)
        {
            var text = new StringBuilder();
            if (objectName == null)
            {
                foreach (GameObject root in Frames.Roots) Describe(root, 0, text);
            }
            else Describe(Find(objectName, "Transform").gameObject, 0, text);
            // TrimEnd drops the last newline; a named object that is inactive gives an empty
            // string.
            return text.ToString().TrimEnd();
        }

        static void Describe(GameObject go, int depth, StringBuilder text)
        {
            // An inactive object and everything beneath it are left out.
            if (!go.activeInHierarchy) return;
            // Each object is one line indented two spaces per level, followed by a tag for each
            // recognised component in attached order.
            text.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_Text label: text.Append(" \"").Append(label.text).Append('"'); break;
                    case TMP_InputField input: text.Append(" [input \"").Append(input.text).Append("\"").Append(input.interactable ? "" : " disabled").Append(']'); break;
                    case Slider slider: text.Append(" [slider ").Append(slider.value).Append(']'); break;
                    case Toggle toggle: text.Append(" [toggle ").Append(toggle.isOn ? "on" : "off").Append(']'); break;
                    // A button shows as disabled when it is not interactable or the component
                    // itself is disabled.
                    case Button button: text.Append(button.interactable && button.enabled ? " [button]" : " [button disabled]"); break;
                    case Image image when image.sprite != null: text.Append(" [").Append(image.sprite.name).Append(']'); break;
                }
            }
            text.Append('\n');
            foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, text);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The screen as text: every active object that shows something, by its path, with its texts,
    /// buttons, fields and values. Siblings that share a name are told apart as name[i].
    /// </summary>
    public static class View
    {
        /// <summary>How each kind of component shows; null shows nothing.</summary>
        public static readonly List<Func<Component, string>> Describers = new List<Func<Component, string>>
        {
            c => c is Text t && t.text.Length > 0 ? Quote(t.text) : null,
            c => c is TMP_Text t && t.text.Length > 0 ? Quote(t.text) : null,
            c => c is InputField f ? "saisie " + Quote(f.text) + Off(f.interactable) + (f.isFocused ? " (focus)" : "") : null,
            c => c is TMP_InputField f ? "saisie " + Quote(f.text) + Off(f.interactable) : null,
            c => c is Button b ? "bouton" + Off(b.interactable) : null,
            c => c is Toggle t ? "case " + (t.isOn ? "[x]" : "[ ]") + Off(t.interactable) : null,
            c => c is Slider s ? "jauge " + Num(s.value) + " [" + Num(s.minValue) + ".." + Num(s.maxValue) + "]" : null,
            c => c is Image i && i.sprite != null ? "image " + i.sprite.name : null,
            c => c is AudioSource a && a.isPlaying ? "son " + a.clip.name + (a.loop ? " (boucle)" : "") + " volume " + Num(a.volume) : null,
            c => c is CellColorationManager m ? "cellule " + Cell(m.transform) + (m.isAccessible != ModelGridObject.IsAccessibleEnum.yes ? " non accessible" : "")
                + (m.teamFight > 0 ? " départ équipe " + m.teamFight : "") + Colour(m.GetComponent<Renderer>().sharedMaterial.color) : null,
            c => c is AnimatedEntity e ? "personnage en " + Cell(e.transform) : null,
        };

        public static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }

        public static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

        private static string Cell(Transform t) { return Mathf.RoundToInt(t.position.x) + "," + Mathf.RoundToInt(t.position.z); }

        private static string Colour(Color c) { return c.a > 0 ? " couleur " + ColorUtility.ToHtmlStringRGB(c) : ""; }

        private static string Off(bool interactable) { return interactable ? "" : " (inactif)"; }

        public static IEnumerable<string> Describe()
        {
            List<string> lines = new List<string>();
            foreach (GameObject root in Engine.Roots()) Walk(root.transform, Name(root.transform), lines);
            return lines;
        }

        private static string Name(Transform t)
        {
            IEnumerable<Transform> siblings = t.parent != null ? t.parent.Cast<Transform>() : Engine.Roots().Select(g => g.transform);
            List<Transform> same = siblings.Where(s => s.gameObject.name == t.gameObject.name).ToList();
            return same.Count > 1 ? t.gameObject.name + "[" + same.IndexOf(t) + "]" : t.gameObject.name;
        }

        private static void Walk(Transform t, string path, List<string> lines)
        {
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                foreach (Func<Component, string> describe in Describers)
                {
                    string d = describe(c);
                    if (d != null) lines.Add(path + ": " + d);
                }
            }
            foreach (Transform child in t) Walk(child, path + "/" + Name(child), lines);
        }

        /// <summary>The active object at that path (name[i] picks among same-named siblings).</summary>
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = Engine.Roots().Where(g => g.activeSelf).Select(g => g.transform);
            Transform found = null;
            foreach (string part in path.Trim().Split('/'))
            {
                string name = part;
                int index = 0;
                int bracket = part.LastIndexOf('[');
                if (bracket > 0 && part.EndsWith("]") && int.TryParse(part.Substring(bracket + 1, part.Length - bracket - 2), out int i))
                {
                    name = part.Substring(0, bracket);
                    index = i;
                }
                found = level.Where(t => t.gameObject.name == name).Skip(index).FirstOrDefault();
                if (found == null || !found.gameObject.activeSelf) return null;
                level = found.Cast<Transform>();
            }
            return found?.gameObject;
        }
    }
}

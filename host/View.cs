/*
 * Renders the hierarchy as lines of the form path: description. Describe walks each root
 * depth-first, skipping inactive objects and disabled behaviours, and runs every entry of
 * Describers on every remaining component. One component can therefore yield several lines; for
 * example an enabled SkinnedMeshRenderer gives both a maillage line and a corps line. Lines are
 * ordered by component order, then by list order. Find reads the same name[i] form that Name
 * writes.
 */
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
            c => c is Image i && i.sprite != null && i.color != Color.white ? "couleur " + ColorUtility.ToHtmlStringRGB(i.color) : null,
            c => c is AudioSource a && a.isPlaying ? "son " + a.clip.name + (a.loop ? " (boucle)" : "") + " volume " + Num(a.volume) : null,
            c => c is SkinnedMeshRenderer r && r.enabled ? "maillage" + (r.sharedMaterial != null ? " peau " + ColorUtility.ToHtmlStringRGB(r.sharedMaterial.GetColor("_SKINCOLOR")) + " cheveux " + ColorUtility.ToHtmlStringRGB(r.sharedMaterial.GetColor("_HAIRCOLOR")) : "") : null,
            c => c is Outline o ? "contour " + ColorUtility.ToHtmlStringRGB(o.effectColor) : null,
            // The dev scenes: the trailer, the animation test, the map tools and the scene effects.
            c => Posed.Contains(c.GetType()) ? c.GetType().Name + " " + Pose(c.transform) : null,
            c => c is Animator a && (!string.IsNullOrEmpty(a.playedState) || a.triggers.Count + a.bools.Count > 0) ? "animation" + (!string.IsNullOrEmpty(a.playedState) ? " " + a.playedState : "")
                + (a.triggers.Count > 0 ? " déclencheurs " + string.Join(",", a.triggers) : "") + string.Concat(a.bools.Select(b => " " + b.Key + "=" + (b.Value ? "oui" : "non"))) : null,
            c => c is Light l ? "lumière " + Num(l.intensity) + " " + l.color + " rotation " + Angles(l.transform.eulerAngles) : null,
            c => c is Camera k ? "caméra " + (k.orthographic ? "orthographique" : "perspective") + " rect " + Num(k.rect.x) + "," + Num(k.rect.y) + " " + Num(k.rect.width) + "x" + Num(k.rect.height) + " " + Pose(k.transform) : null,
            c => c is CanvasScaler s ? "ajustement largeur/hauteur " + Num(s.matchWidthOrHeight) : null,
            c => c is SizeReporter && c.transform.parent is RectTransform p ? "taille du parent " + Num(p.sizeDelta.x) + "x" + Num(p.sizeDelta.y) : null,
            c => c is FPSCounter ? "compteur " + Quote(GUI.lastLabel ?? "") : null,
            c => c is RotateSkybox && RenderSettings.skybox != null ? "ciel " + RenderSettings.skybox.name + " rotation " + Num(RenderSettings.skybox.GetFloat("_Rotation")) : null,
            c => c is SkinnedMeshRenderer r && r.enabled ? "corps " + r.sharedMesh?.name : null,
            c => c is MeshFilter f && f.sharedMesh != null && f.sharedMesh.parts.Count > 0 ? "maillage combiné de " + f.sharedMesh.parts.Count : null,
            c => c is MapInstantiator m ? "grille " + m.GetComponentsInChildren<BoxCollider>().Length + " cases" : null,
            c => c is GridPreview && Gizmos.lines.Count > 0 ? "grille gizmo " + Gizmos.lines.Count + " lignes de " + Vec(Corner(Math.Min)) + " à " + Vec(Corner(Math.Max)) : null,
            c => c is TrailerPanelManager p && p.GetComponent<Image>() != null ? "fondu " + Num(p.GetComponent<Image>().color.a) : null,
            c => c is ParticleSystem p ? "particules" + (p.isPlaying ? " en cours" : "") : null,
            c => c is Rotate360 r ? "tourne " + Num(r.transform.localEulerAngles.y) + "°" : null,
            c => c is UnityEngine.Video.VideoPlayer v ? "vidéo " + System.IO.Path.GetFileName(v.url) : null,
            c => c is SettingsManager m && m.mixer != null ? "mixeur musique " + Mixer(m, "musicVolume") + " sorts " + Mixer(m, "spellVolume") + ", qualité " + QualitySettings.qualityLevel
                + " (" + QualitySettings.renderPipeline?.name + "), " + Application.targetFrameRate + " ips, vsync " + QualitySettings.vSyncCount : null,
            c => c is CellColorationManager m ? "cellule " + Cell(m.transform) + (m.isAccessible != ModelGridObject.IsAccessibleEnum.yes ? " non accessible" : "")
                + (m.teamFight > 0 ? " départ équipe " + m.teamFight : "") + Colour(m.GetComponent<Renderer>().sharedMaterial.color) : null,
            c => c is AnimatedEntity e ? "personnage en " + Cell(e.transform) : null,
            // The battle: spells on the action bar, the timer bar, floating numbers, spell sounds, the zoom.
            c => c is DuloGames.UI.UISpellSlot s && s.GetSpellInfo() != null ? "sort " + s.GetSpellInfo().Name : null,
            c => c is DuloGames.UI.UIProgressBar b ? "barre " + Num(b.fillAmount) : null,
            c => c is DamageNumbersPro.DamageNumber d ? "nombre " + d.GetText() : null,
            c => c is AudioSource a && a.oneShots.Count > 0 ? "sons joués " + string.Join(",", a.oneShots.Select(o => o.name)) : null,
            c => c is Camera k && k.orthographic ? "zoom " + Num(k.orthographicSize) : null,
        };

        /// <summary>The scripts whose object shows its position, rotation and scale (when not 1).</summary>
        public static readonly HashSet<Type> Posed = new HashSet<Type>
        {
            typeof(TestAnimation), typeof(TestMove), typeof(PlayerController), typeof(PlaceGridObject), typeof(PlaceDecorationObject), typeof(Rotate360),
            typeof(WindSimulation), typeof(RotateCamera), typeof(EmptyTile), typeof(RemoveAfterDelay), typeof(Effect11Script), typeof(BreakPrefabConnection),
            typeof(DependantObjectsManager), typeof(CameraAutoDisable), typeof(CameraAutoTarget),
        };

        /// <summary>
        /// Each component is rounded to two decimals, so (1.234, -0.004, 2) prints as (1.23, 0, 2).
        /// </summary>
        public static string Vec(Vector3 v) { return "(" + Num(Round(v.x)) + ", " + Num(Round(v.y)) + ", " + Num(Round(v.z)) + ")"; }

        /// <summary>
        /// Adding 0f turns a rounded -0 into +0, so "-0" never prints. When Angles uses it, 359.999
        /// rounds to 360 and the modulo then gives 0.
        /// </summary>
        private static float Round(float f) { return (float)Math.Round(f, 2) + 0f; }

        /// <summary>Euler angles in [0, 360), as the Inspector shows them.</summary>
        private static string Angles(Vector3 e) { return Vec(new Vector3(Round(e.x) % 360, Round(e.y) % 360, Round(e.z) % 360)); }

        private static string Pose(Transform t)
        {
            // Scale is shown only when its squared distance from (1, 1, 1) is at least 1e-10.
            return "position " + Vec(t.position) + " rotation " + Angles(t.eulerAngles) + ((t.localScale - Vector3.one).sqrMagnitude >= 1e-10f ? " échelle " + Vec(t.localScale) : "");
        }

        private static Vector3 Corner(Func<float, float, float> pick)
        {
            // Every gizmo endpoint is folded component by component with Math.Min or Math.Max,
            // giving a bounding box corner. Aggregate throws on an empty sequence, which is why
            // the describer first checks that lines exist.
            return Gizmos.lines.SelectMany(l => l).Aggregate((a, b) => new Vector3(pick(a.x, b.x), pick(a.y, b.y), pick(a.z, b.z)));
        }

        /// <summary>
        /// Newlines are written as \n so each description stays on one output line.
        /// </summary>
        public static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }

        /// <summary>
        /// Prints at most two decimals with an invariant point: 0.8 gives 0.8, 2 gives 2, and 0.333
        /// gives 0.33.
        /// </summary>
        public static string Num(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Prints "-" when the mixer does not return the parameter.
        /// </summary>
        private static string Mixer(SettingsManager m, string parameter) { return m.mixer.GetFloat(parameter, out float v) ? Num(v) : "-"; }

        /// <summary>
        /// Only x and z are used, each rounded, so (2.6, 0.5, 1.4) gives 3,1.
        /// </summary>
        private static string Cell(Transform t) { return Mathf.RoundToInt(t.position.x) + "," + Mathf.RoundToInt(t.position.z); }

        /// <summary>
        /// A fully transparent colour adds nothing to the line.
        /// </summary>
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
            // Root objects count as siblings of each other; every other object's siblings are its
            // parent's children.
            IEnumerable<Transform> siblings = t.parent != null ? t.parent.Cast<Transform>() : Engine.Roots().Select(g => g.transform);
            List<Transform> same = siblings.Where(s => s.gameObject.name == t.gameObject.name).ToList();
            // The index counts among all same-named siblings, active or not. With siblings A, B,
            // A, the second A is named A[1]; a unique name gets no suffix.
            return same.Count > 1 ? t.gameObject.name + "[" + same.IndexOf(t) + "]" : t.gameObject.name;
        }

        private static void Walk(Transform t, string path, List<string> lines)
        {
            // Returning here also stops the recursion, so an inactive object hides its whole
            // subtree.
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                // Only Behaviours are filtered here. In Unity, renderers and other plain
                // components are not Behaviours, which is why their describers check enabled
                // themselves.
                if (c is Behaviour b && !b.enabled) continue;
                foreach (Func<Component, string> describe in Describers)
                {
                    string d = describe(c);
                    if (d != null) lines.Add(path + ": " + d);
                }
            }
            // Each child's path is its parent's path, a slash, then its own Name.
            foreach (Transform child in t) Walk(child, path + "/" + Name(child), lines);
        }

        /// <summary>The active object at that path (name[i] picks among same-named siblings).</summary>
        public static GameObject Find(string path)
        {
            // Only active roots are considered, so at root level the index counts active roots
            // only.
            IEnumerable<Transform> level = Engine.Roots().Where(g => g.activeSelf).Select(g => g.transform);
            Transform found = null;
            foreach (string part in path.Trim().Split('/'))
            {
                string name = part;
                int index = 0;
                int bracket = part.LastIndexOf('[');
                // The bracket must come after the first character and hold an integer, so
                // "Item[2]" splits into Item and 2. A part such as "Item[x]" is looked up whole,
                // as a literal name.
                if (bracket > 0 && part.EndsWith("]") && int.TryParse(part.Substring(bracket + 1, part.Length - bracket - 2), out int i))
                {
                    name = part.Substring(0, bracket);
                    index = i;
                }
                // Skip counts all same-named children, active or not, so an index lands on the
                // same child that Name numbered.
                found = level.Where(t => t.gameObject.name == name).Skip(index).FirstOrDefault();
                // An inactive match ends the search with null rather than trying the next sibling
                // with that name.
                if (found == null || !found.gameObject.activeSelf) return null;
                level = found.Cast<Transform>();
            }
            return found?.gameObject;
        }
    }
}

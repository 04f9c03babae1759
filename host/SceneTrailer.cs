using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Scene 1: the trailer. Its clips' animation events drive it: the character powers up and its
    /// animator stops, the title panel goes away, the last panel fades in, then the menu comes back.
    /// </summary>
    public class SceneTrailer
    {
        public void Build()
        {
            GameObject camera = Kit.Obj("Main Camera", (Transform)null);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 1.5f, -6);

            GameObject character = Kit.Obj("Character", (Transform)null);
            Animator clip = Clip(character, "Trailer", 1f, "PlayPower", 3f, "DisableAnimator");
            TrailerControlCharacter control = Kit.Add<TrailerControlCharacter>(character);
            control.characterAnimator = Kit.Add<Animator>("Model", character);
            control.AuraPrefab = Kit.Prefab("Aura", aura => aura.AddComponent<Light>().intensity = 2);

            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            GameObject title = Kit.Label(canvas, "Title", "Bande-annonce").gameObject;
            Clip(title, "Title", 2f, "DisableGO");
            Kit.Add<TrailerPanelManager>(title);
            GameObject fade = Kit.Add<Image>("Fade", canvas).gameObject;
            fade.GetComponent<Image>().color = Color.clear;
            Clip(fade, "Fade", 4f, "FadeOut");
            Kit.Add<TrailerPanelManager>(fade);

            GameObject end = Kit.Obj("End", (Transform)null);
            Clip(end, null, 5.5f, "GoToMenu");
            Kit.Add<TrailerEndManager>(end);
        }

        /// <summary>An Animator playing its default state, whose clip calls functions at times (time, function, time, function...).</summary>
        private static Animator Clip(GameObject go, string state, params object[] events)
        {
            Animator animator = Kit.Add<Animator>(go);
            animator.playedState = state;
            for (int i = 0; i < events.Length; i += 2) Animation.AddEvent(animator, (float)events[i], (string)events[i + 1]);
            return animator;
        }
    }
}

/*
 * Builds the effects scene. It starts with a main camera that forces its aspect ratio and a
 * separate menu camera. A map object carries the light, skybox and decor scripts, and a canvas
 * carries a panel with oversized content. An Effects root holds the spell effect objects. These
 * objects are linked only through the fields set here: the launcher's fireball prefab, the
 * portal's dependent light, the objects effect 11 hides, and the spell camera's reference to the
 * menu camera.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Scene 5: the scene effect scripts, each on the object it drives: a map (its light, skybox,
    /// torch, swaying tree, spinning crystal, hidden tile and decor merged by material), the cameras,
    /// the canvas, and spell effects (a launcher, an aura, effect 11 and its spell camera, a portal).
    /// </summary>
    public class SceneEffects
    {
        public void Build()
        {
            GameObject main = Kit.Obj("Main Camera", (Transform)null);
            main.tag = "MainCamera";
            main.AddComponent<Camera>();
            main.transform.position = new Vector3(0, 3, -8);
            main.transform.rotation = Quaternion.Euler(20, 30, 0);
            Kit.Add<ForceAspectRatio>(main);
            // This camera sits on its own root, apart from the main camera, and is only passed on
            // to the spell camera's auto-disable script.
            Camera menuCamera = Kit.Add<Camera>("MenuCamera", (GameObject)null);
            Kit.Add<RotateCamera>("Compass", (GameObject)null);
            Kit.Add<FPSCounter>("FPS", (GameObject)null);
            Kit.Obj("Directional Light", (Transform)null).AddComponent<Light>();

            GameObject map = Kit.Obj("Map", (Transform)null);
            LightManagement light = Kit.Add<LightManagement>(map);
            // These settings are handed to LightManagement as plain values; this line does not
            // attach them to a Light component.
            light.rotation = new Vector3(50, 330, 0);
            light.color = new Color(1, 0.9f, 0.8f);
            light.intensity = 0.8f;
            // The skybox material is set on the same map object that RotateSkybox is added to
            // next.
            Kit.Add<SkyboxManagement>(map).mapSkybox = new Material { name = "ciel_nuit" };
            Kit.Add<RotateSkybox>(map);
            GameObject torch = Kit.Obj("Torch", map);
            torch.AddComponent<Light>().intensity = 1.5f;
            LightVariation flicker = Kit.Add<LightVariation>(torch);
            // The torch's Light is added before LightVariation, so the flicker script finds a
            // light already present on its object.
            flicker.variationDelta = 0.5f;
            flicker.variationSpeed = 2;
            GameObject tree = Kit.Obj("Tree", map);
            Kit.Add<WindSimulation>(tree);
            Kit.Add<BreakPrefabConnection>(tree);
            Kit.Add<Rotate360>("Crystal", map);
            Kit.Add<EmptyTile>("EmptyTile", map);
            GameObject decor = Kit.Obj("Decor", map);
            Material stone = new Material { name = "pierre" };
            // The two rocks and the sign share one Material instance, while the bush gets its own.
            Decoration(decor, "rock_1", stone);
            Decoration(decor, "rock_2", stone);
            Decoration(decor, "bush_1", new Material { name = "feuilles" });
            // Decoration returns the object, which is what lets the sign's tag be set on the same
            // line.
            Decoration(decor, "sign_1", stone).tag = "not_optimized";
            // The optimizer is added only after all four decorations exist under decor.
            Kit.Add<BigMeshOptimizer>(decor);

            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            Kit.Add<UICanvasAspectRatioManager>(canvas);
            GameObject panel = Kit.Obj("Panel", canvas);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(300, 100);
            SizeReporter content = Kit.Add<SizeReporter>("Content", panel);
            ((RectTransform)content.transform).sizeDelta = new Vector2(280, 420);

            GameObject effects = Kit.Obj("Effects", (Transform)null);
            CreateProjectile launcher = Kit.Add<CreateProjectile>("Launcher", effects);
            // The fireball prefab removes itself after 0.5 seconds. The Rigidbody is added to the
            // object Prefab returns, and the launcher keeps that Rigidbody.
            launcher.Fireball = Kit.Prefab("Fireball", fireball => fireball.AddComponent<RemoveAfterDelay>().delay = 0.5f).AddComponent<Rigidbody>();
            GameObject aura = Kit.Obj("Aura", effects);
            aura.transform.localScale = new Vector3(2, 2, 2);
            Kit.Add<ResizeAnimationChildren>(aura);
            // The Spark child of the aura, which is scaled 2, removes itself after 3 seconds.
            Kit.Add<RemoveAfterDelay>("Spark", aura).delay = 3;
            GameObject glow = Kit.Obj("Glow", effects);
            glow.AddComponent<Light>();
            GameObject portal = Kit.Obj("Portal", effects);
            // The portal light is a sibling of the portal under Effects, not its child, and is
            // tied to the portal only through the dependency list.
            GameObject portalLight = Kit.Obj("PortalLight", effects, false);
            portalLight.AddComponent<Light>();
            Kit.Add<DependantObjectsManager>(portal).dependancies = new List<GameObject> { portalLight };
            GameObject effect11 = Kit.Obj("Effect11", effects);
            // At 2 seconds the Animator's event calls hide on effect11, where Effect11Script is
            // added next with glow and portal as the objects to hide.
            Animation.AddEvent(Kit.Add<Animator>(effect11), 2f, "hide");
            Kit.Add<Effect11Script>(effect11).gameObjectToHide = new List<GameObject> { glow, portal };
            GameObject spellCamera = Kit.Obj("SpellCamera", effect11);
            spellCamera.AddComponent<Camera>();
            // The spell camera is a child of effect11, and its auto-disable script is given the
            // menu camera.
            Kit.Add<CameraAutoDisable>(spellCamera).menuCamera = menuCamera;
            Kit.Add<CameraSwitching>(spellCamera);
        }

        /// <summary>A decoration of the map: its mesh and material, and the marker the map loader gives it.</summary>
        private static GameObject Decoration(GameObject parent, string name, Material material)
        {
            GameObject go = Kit.Obj(name, parent);
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            go.AddComponent<PlaceDecorationObject>();
            return go;
        }
    }
}

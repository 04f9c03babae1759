/*
 * Builds the animation test scene in a fixed order: a light, an orthographic camera on a tilted
 * rig, the 10 by 10 map with two tile prefabs and two target entities, the development-mode hero
 * with two spell prefabs and a swappable body, then a dragon and a cube with their movement
 * scripts. Entity gives each animated character an Animator and the name of its damage state.
 * Spell builds each spell prefab the same way: a caster trigger, then a damage animation on the
 * targets at 0.3 seconds. Only the second spell also gets a camera shake and a light cut.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Scene 3: the animation test. MapInstantiator lays its grid; the hero in development mode casts
    /// the spell that keys 1 to 9 choose on the tile clicked, at MapInstantiator's targets; a dragon
    /// steps with the arrow keys, a cube slides, and D swaps the hero's body.
    /// </summary>
    public class SceneAnimationTest
    {
        public void Build()
        {
            // A bare directional light; nothing else in the scene refers to it.
            Kit.Obj("Directional Light", (Transform)null).AddComponent<Light>();
            GameObject rig = Kit.Obj("CameraRig", (Transform)null);
            rig.transform.rotation = Quaternion.Euler(60, 45, 0);
            // The rig's forward vector is read after the rotation is set, which is why the
            // rotation line comes first. The rig then stands 20 units back from (4.5, 0, 4.5), the
            // middle of coordinates 0 to 9, so the camera looks straight at that point.
            rig.transform.position = new Vector3(4.5f, 0, 4.5f) - rig.transform.forward * 20;
            GameObject camera = Kit.Obj("Main Camera", rig);
            camera.tag = "MainCamera";
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            // An orthographic size of 6 is half the visible height, so 12 world units fit top to
            // bottom.
            cam.orthographicSize = 6;
            // The shake script is handed the rig rather than the camera itself, and the camera is
            // a child of that rig.
            Kit.Add<CameraShaking>(camera).cameraTarget = rig;

            MapInstantiator map = Kit.Add<MapInstantiator>("Map", (GameObject)null);
            map.Width = 10;
            map.Height = 10;
            map.Camera = camera;
            map.Ground = Tile("Ground", "herbe");
            map.Wall = Tile("Wall", "pierre");
            // Both targets are full animated entities, so the damage animation has an Animator and
            // a state name to play on each of them.
            map.Targets = new[] { Entity("Target1", new Vector3(3, 0.5f, 5)).gameObject, Entity("Target2", new Vector3(6, 0.5f, 3)).gameObject };

            HeroController hero = Entity("Hero", new Vector3(2, 0.5f, 2)).gameObject.AddComponent<HeroController>();
            hero.isDevelopment = true;
            // The ClassesSpells component is fetched from the hero object after HeroController is
            // added. The list holds two spells, and only the second one carries a shake.
            hero.GetComponent<ClassesSpells>().spells = new List<ClassesSpellModel>
            {
                new ClassesSpellModel { animationPrefab = Spell("Spell1", "Attack1", 1.5f, null) },
                new ClassesSpellModel { animationPrefab = Spell("Spell2", "Attack2", 2f, new CameraShakeAnimation { duration = 1, magnitude = 0.3f }) },
            };
            RuntimeStuffAssoc stuff = Kit.Add<RuntimeStuffAssoc>(hero.gameObject);
            // The default body is built in place under the hero, with the warrior mesh and no
            // material.
            stuff.defaultBody = Body(Kit.Obj("Body", hero.gameObject), "corps_guerrier", null);
            // The replacement is a prefab instead, with the mage mesh and a material named tissu.
            stuff.bodyReplacement = Kit.Prefab("Body2", body => Body(body, "corps_mage", new Material { name = "tissu" }));

            GameObject dragon = Kit.Obj("Dragon", (Transform)null);
            dragon.transform.position = new Vector3(7, 0.5f, 7);
            // The dragon gets a plain Animator and no AnimatedEntity, so it never receives a
            // damage state name.
            Kit.Add<Animator>(dragon);
            Kit.Add<PlayerController>(dragon);
            GameObject cube = Kit.Obj("Cube", (Transform)null);
            cube.transform.position = new Vector3(0, 2, -3);
            Kit.Add<TestMove>(cube);
        }

        private static GameObject Tile(string name, string material)
        {
            // The tile prefab's only content is a MeshRenderer whose material carries the given
            // name.
            return Kit.Prefab(name, tile => tile.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = material });
        }

        /// <summary>A character the spells play on: its animator and the state its damage animation plays.</summary>
        private static AnimatedEntity Entity(string name, Vector3 position)
        {
            GameObject go = Kit.Obj(name, (Transform)null);
            go.transform.position = position;
            Kit.Add<Animator>(go);
            AnimatedEntity entity = Kit.Add<AnimatedEntity>(go);
            // The damage state name is set on the AnimationNameMapping read back from the object
            // once AnimatedEntity is on it.
            go.GetComponent<AnimationNameMapping>().TakeDamageStr = "Hit";
            return entity;
        }

        /// <summary>A spell's animation: the caster's trigger, the targets' damage animation, a camera shake.</summary>
        private static GameObject Spell(string name, string trigger, float duration, CameraShakeAnimation shake)
        {
            return Kit.Prefab(name, go =>
            {
                TestAnimation animation = go.AddComponent<TestAnimation>();
                // The duration is 1.5 seconds for Spell1 and 2 seconds for Spell2.
                animation.TotalDuration = duration;
                animation.sourceAnimations.Add(new SourceAnimation { animationType = AnimationTypeEnum.TRIGGER, triggerName = trigger });
                // The damage animation starts 0.3 seconds into the spell, and its target list
                // starts empty.
                animation.targetAnimations.Add(new TargetAnimation { startTime = 0.3f, animationType = AnimationTypeEnum.TAKE_DAMAGE, targets = new List<AnimatedEntity>() });
                // A null shake, as Spell1 passes, leaves the light alone as well.
                if (shake != null)
                {
                    animation.shakes.Add(shake);
                    // The light goes off with the shake and comes back on at the one-second mark.
                    animation.turnOffTheLight = true;
                    animation.turnOnTheLightTime = 1;
                }
            });
        }

        private static GameObject Body(GameObject go, string mesh, Material material)
        {
            SkinnedMeshRenderer skin = go.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMesh = new Mesh { name = mesh };
            skin.sharedMaterial = material;
            // Returning the same object lets the default body use the result directly and the
            // prefab builder use it as a callback body.
            return go;
        }
    }
}

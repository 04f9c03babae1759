using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ClassesSpells))]
public class HeroController : MonoBehaviour
{
    /// <summary>
    /// When true, Update lets a left click on the map play the selected spell and the digit keys
    /// choose which one.
    /// </summary>
    public bool isDevelopment;

    private AnimatedEntity animatedEntity;
    private ClassesSpells spells;

    /// <summary>
    /// Starts at 0, so the first spell plays until a digit key selects another.
    /// </summary>
    private int currentSpellIndex;

    private void Start()
    {
        animatedEntity = GetComponent<AnimatedEntity>();
        spells = GetComponent<ClassesSpells>();
    }

    /// <summary>
    /// L'animation lancée ne se termine pas obligatoirement avec cette méthode
    /// La durée correspond à la durée des effets sur le terrain, le temps que les élements atteignent leur cible etc...
    /// </summary>
    public float LaunchSpell(int index, Vector3 targettedPosition, 
        IEnumerable<ISpellLauncher> damagedEntities, IEnumerable<ISpellLauncher> affectedEntities, 
        IEnumerable<ISpellLauncher> healedEntities, List<CharacterLaunchSpellAction.MovedEntityData> movedEntityData,
        ModelEntity modelEntity = null)
    {
        float animationDuration = 0f;
        // An index at or past the spell count plays nothing and returns 0.
        if (index < spells.spells.Count)
        {
            var toInstantiate = Instantiate(spells.spells[index].animationPrefab); // On instancie en premier car ainsi 
                                                                                   // le Start() de TestAnimation est appelé. L'inverse est impossible car le prefab
                                                                                   // serait instancié en tapant toujours au même endroit. 

            targettedPosition.y += 0.5f; // On offset légèrement sur la hauteur de l'animation pour que les pieds ne soient pas dans le sol.
            toInstantiate.transform.position = targettedPosition;
            TestAnimation testAnimation = toInstantiate.GetComponent<TestAnimation>();

            // Animation from
            // Il y a une variable de plus : l'animatedEntity (ici this.animatedEntity) qui est l'entité qui lance l'animation
            // Le lancement de monstre pourrait ignorer cette paramètre car un monstre lance toujours son animation au même endroit.
            // il suffit de récupérer l'entité a l'emplacement bas droit

            List<AnimatedEntity> damageReceivers = new List<AnimatedEntity>();
            foreach (var damaged in damagedEntities)
            {
                if (damaged.getVisualPrefab() != null)
                {
                    // This local hides the field only inside the loop; the Initialize call below
                    // passes the field, which is the caster's own entity.
                    AnimatedEntity animatedEntity = damaged.getVisualPrefab().GetComponent<AnimatedEntity>();
                    if(animatedEntity != null)
                    {
                        damageReceivers.Add(animatedEntity);
                    }
                }
            }

            List<AnimatedEntity> affectedBigEntities = new List<AnimatedEntity>();
            List<AnimatedEntity> ennemyAffectedWindow = new List<AnimatedEntity>();
            foreach (var affected in affectedEntities)
            {
                if (affected.getVisualPrefab() != null)
                {
                    AnimatedEntity animatedEntity = affected.getVisualPrefab().GetComponent<AnimatedEntity>();
                    if (animatedEntity != null)
                    {
                        affectedBigEntities.Add(animatedEntity);
                        // Only affected entities sharing modelEntity's team id go here; without a
                        // modelEntity this list stays empty.
                        if (modelEntity != null && affected.getTeamId() == modelEntity.getTeamId())
                        {
                            ennemyAffectedWindow.Add(animatedEntity);
                        }
                    }
                }
            }

            List<AnimatedEntity> healReceivers = new List<AnimatedEntity>();
            foreach (var healed in healedEntities)
            {
                if (healed.getVisualPrefab() != null)
                {
                    AnimatedEntity animatedEntity = healed.getVisualPrefab().GetComponent<AnimatedEntity>();
                    if (animatedEntity != null)
                    {
                        healReceivers.Add(animatedEntity);
                    }
                }
            }

            // La grid dans ce cas est issue de l'entité qui lance le sort, c'est à dire le héro.
            ModelEntity.Orientation orientation = ModelEntity.Orientation.BOTTOM_RIGHT;
            // Without a modelEntity, as in the debug click, the animation faces bottom-right.
            if (modelEntity != null)
            {
                orientation = modelEntity.getOrientation();
            }
            // Le jouer est normalement positionné bas droit
            // L'animation va intégrer le positionnement de entité lanceuse au moment du lancement d'animation.
            animationDuration = testAnimation.TotalDuration; // Indispensable de l'avoir avant le Initialize qui peut déclencher des déplacements / d'autres sorts avec un temps d'animation.
            testAnimation.Initialize(animatedEntity, orientation, damageReceivers, affectedBigEntities, ennemyAffectedWindow, healReceivers, movedEntityData);
            // The instance outlives the returned duration by 4 seconds: a 2.5 s animation is
            // destroyed after 6.5 s.
            Destroy(toInstantiate, testAnimation.TotalDuration + 4f);
        }
        return animationDuration;
    }

    private void Update()
    {
        if(isDevelopment)
        {
            // Because of the else-if chain, a click takes precedence and a digit key pressed in
            // the same frame is ignored.
            if(Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // Only colliders on layer 8 are hit.
                int layerMask = 1 << 8;
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                {
                    if(hit.collider != null)
                    {
                        Debug.Log("Hit position : " + hit.point.ToString());
                        List<ISpellLauncher> spellLaunchers = new List<ISpellLauncher>();
                        List<ISpellLauncher> bigSpellLaunchers = new List<ISpellLauncher>();
                        // Needs a MapInstantiator in the scene, since FindObjectOfType returns
                        // null otherwise. Each target gets two separate wrappers, one as damaged
                        // and one as affected, while the heal and move lists stay empty.
                        foreach (var target in GameObject.FindObjectOfType<MapInstantiator>().Targets)
                        {
                            spellLaunchers.Add(new EntityForAnimationTest(target));
                            bigSpellLaunchers.Add(new EntityForAnimationTest(target));
                        }

                        // The spell is aimed at the hit object's transform position, not the exact
                        // hit point, and no modelEntity is passed.
                        LaunchSpell(currentSpellIndex, hit.collider.gameObject.transform.position, spellLaunchers, bigSpellLaunchers, new List<ISpellLauncher>(), new List<CharacterLaunchSpellAction.MovedEntityData>());

                    }
                }
            }
            // 0 a 8
            else if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Keys 1 to 9 map to indices 0 to 8; an index past the spell count makes clicks
                // play nothing.
                currentSpellIndex = 0;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                currentSpellIndex = 1;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                currentSpellIndex = 2;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                currentSpellIndex = 3;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                currentSpellIndex = 4;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                currentSpellIndex = 5;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                currentSpellIndex = 6;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                currentSpellIndex = 7;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                currentSpellIndex = 8;
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the animation prefabs; needs an AnimatedEntity on the same object.
/// </summary>
[RequireComponent(typeof(AnimatedEntity))]
public class ClassesSpells : MonoBehaviour
{

    public List<ClassesSpellModel> spells;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

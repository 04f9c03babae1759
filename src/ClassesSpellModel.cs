/*
 * Serializable so each spell's animation prefab can be assigned in inspector lists.
 */
using UnityEngine;

[System.Serializable]
public class ClassesSpellModel
{

    public GameObject animationPrefab;

}

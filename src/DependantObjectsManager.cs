/*
 * Keeps each listed object active exactly while this component is enabled; a null list is skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class DependantObjectsManager : MonoBehaviour
{
    public List<GameObject> dependancies;

    void OnEnable()
    {
        setEnableDependantObjects(true);
    }

    private void OnDisable()
    {
        setEnableDependantObjects(false);
    }

    private void setEnableDependantObjects(bool enabled)
    {
        if (dependancies != null)
        {
            foreach (GameObject dep in dependancies)
            {
                // Sets every entry to the new state, whatever state it had before.
                dep.SetActive(enabled);
            }
        }
    }
}

/*
 * Editor helper for a grid container that removes children sharing a local position and makes sure
 * every child carries a PlaceGridObject.
 */
using System.Collections.Generic;
using UnityEngine;


public class GridDefaultSetter : MonoBehaviour
{
    private HashSet<string> grid;

    public void checkDuplicate()
    {
        grid = new HashSet<string>();
        List<GameObject> toRemove = new List<GameObject>();
        foreach (Transform o in transform)
        {
            // Positions are keyed by their float text, so only exactly equal coordinates count as
            // duplicates, and the first child seen is kept.
            string key = o.localPosition.x.ToString() + "_" + o.localPosition.y.ToString() + "_" + o.localPosition.z.ToString();
            if (grid.Contains(key))
            {
                toRemove.Add(o.gameObject);
            }
            else
            {
                grid.Add(key);
            }

        }
        // Children are destroyed after the scan so the child list does not change while it is
        // being enumerated.
        foreach (GameObject o in toRemove)
        {
            DestroyImmediate(o);
        }
    }

    private void OnDrawGizmos()
    {
        foreach (Transform o in transform)
        {
            if (o.gameObject.GetComponent<PlaceGridObject>() == null)
            {
                o.gameObject.AddComponent<PlaceGridObject>(); // mets un script par défaut à ton décor car jelai oublié
            }
        }
    }
}

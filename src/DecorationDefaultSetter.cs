/*
 * Editor helper that deletes decoration children stacked on one local position and gives every
 * child a PlaceDecorationObject whenever gizmos are drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorationDefaultSetter : MonoBehaviour {

    HashSet<string> grid;

    public void checkDuplicate (GameObject tile) {

        grid = new HashSet<string>();

        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            // The key is the printed x, y and z, so only positions equal as text match; the first
            // child keeps its spot, and later ones are destroyed after the loop.
            string key = child.localPosition.x.ToString () + "_" + child.localPosition.y.ToString () + "_" + child.localPosition.z.ToString ();
            if (grid.Contains (key)) {
                children.Add(child.gameObject);
            } else {
                grid.Add (key);
            }
        }

        foreach (GameObject child in children) {
            DestroyImmediate (child);
        }
    }
    
    void OnDrawGizmos()
    {
        foreach (Transform child in transform) {
            if (child.gameObject.GetComponent<PlaceDecorationObject> () == null) {
                child.gameObject.AddComponent<PlaceDecorationObject>();
            }
        }
    }
}

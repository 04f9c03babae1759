/*
 * Merges the renderable children of a transform into one combined mesh per shared material, so
 * each material is drawn and collided as a single static object. Start does this for the
 * component's own children; OptimizeGameObject does it for any transform and also skips children
 * on layer 8, the layer given to merged groups, so a second run does not regroup them. For each
 * eligible child it forces LOD 0, takes the material of the first MeshRenderer on or below it, and
 * reparents it under a new group object for that material. Each group's descendant meshes are then
 * combined in world space, assigned to the group's filter, renderer and collider, and the source
 * children are destroyed. forceLod applies only the LOD step.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigMeshOptimizer : MonoBehaviour {

    // Start is called before the first frame update
    void Start () {

        Dictionary<Material, GameObject> meshByMaterial = new Dictionary<Material, GameObject>();

        List<GameObject> children = new List<GameObject>();
        // Children are copied to a list first because reparenting them while enumerating the
        // transform would change the collection being walked.
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }

        foreach (GameObject child in children) {

            // Children tagged not_optimized are left where they are.
            if (!child.tag.Equals("not_optimized")) {
                LODGroup lodGr = child.GetComponent<LODGroup>();
                if (lodGr != null) {
                    lodGr.ForceLOD(0);
                }

                MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();

                // Falls back to the first MeshRenderer below the child, so that renderer's shared
                // material alone picks the group; every mesh under the child is later merged with
                // this one material.
                if (meshRenderer == null) {
                    meshRenderer = child.GetComponentInChildren<MeshRenderer>();
                }

                if (meshRenderer != null) {
                    Material mat = meshRenderer.sharedMaterial;
                    if (mat != null) {
                        GameObject globalMesh;
                        // One group per distinct Material object; the group gets a filter,
                        // renderer and collider, layer 8 and the static flag.
                        if (!meshByMaterial.ContainsKey(mat)) {
                            GameObject newObj = new GameObject();
                            newObj.transform.parent = this.transform;
                            meshByMaterial.Add(mat, newObj);
                            newObj.AddComponent<MeshFilter>();
                            newObj.AddComponent<MeshRenderer>();
                            newObj.AddComponent<MeshCollider>();
                            newObj.layer = 8;
							newObj.isStatic = true;
                        }
                        globalMesh = meshByMaterial[mat];
                        child.transform.parent = globalMesh.transform;
                    }
                }
            }
        }

        foreach (Material mat in meshByMaterial.Keys) {

            GameObject globalMesh = meshByMaterial[mat];

            MeshFilter[] children2 = globalMesh.GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[children2.Length];
            // Index 0 is the group's own empty MeshFilter, which GetComponentsInChildren lists
            // first; it is not combined and its entry stays default. Each used source is
            // deactivated so it no longer draws next to the combined mesh.
            for (int i = 1; i < children2.Length; i++) {
                if (children2[i].gameObject.activeSelf) {
                    combine[i].mesh = children2[i].sharedMesh;
                    combine[i].transform = children2[i].transform.localToWorldMatrix;
                    children2[i].gameObject.SetActive(false);
                }
            }

            MeshFilter existingMesh = globalMesh.GetComponent<MeshFilter>();
            if (existingMesh != null) {
                // UInt32 indices let the merged mesh exceed 65535 vertices; CombineMeshes merges
                // into one submesh and applies each source's localToWorldMatrix.
                existingMesh.mesh = new Mesh();
                existingMesh.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                existingMesh.mesh.CombineMeshes(combine, true, true);
                MeshRenderer mr = globalMesh.GetComponent<MeshRenderer>();
                if (mr != null) {
                    mr.material = mat;
                }

                MeshCollider mc = globalMesh.GetComponent<MeshCollider>();
                if (mc != null) {
                    // The collider shares the filter's combined mesh instance.
                    mc.sharedMesh = existingMesh.mesh;
                }
            }

            // Source objects are removed after combining; Destroy takes effect at the end of the
            // frame.
            List<GameObject> globalMeshChildren = new List<GameObject>();
            foreach (Transform child in globalMesh.transform) {
                globalMeshChildren.Add(child.gameObject);
            }

            foreach (GameObject child in globalMeshChildren) {
                Destroy(child);
            }
        }
    }

    /// <summary>
    /// Forces LOD 0 on direct children with the same tag and layer-8 exclusions, without merging
    /// anything.
    /// </summary>
    public static void forceLod(Transform transform) {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform) {
            children.Add(child.gameObject);
        }

        foreach (GameObject child in children) {

            if (!child.tag.Equals("not_optimized") && child.layer != 8) {
                LODGroup lodGr = child.GetComponent<LODGroup>();
                if (lodGr != null) {
                    lodGr.ForceLOD(0);
                }
            }
        }
    }

    public static void OptimizeGameObject (Transform transform) {

        Dictionary<Material, GameObject> meshByMaterial = new Dictionary<Material, GameObject>();

        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }

        foreach (GameObject child in children) {

            if (!child.tag.Equals("not_optimized") && child.layer != 8) {
                LODGroup lodGr = child.GetComponent<LODGroup>();
                if (lodGr != null) {
                    lodGr.ForceLOD(0);
                }

                MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();

                if (meshRenderer == null) {
                    meshRenderer = child.GetComponentInChildren<MeshRenderer>();
                }

                if (meshRenderer != null) {
                    Material mat = meshRenderer.sharedMaterial;
                    if (mat != null) {
                        GameObject globalMesh;
                        if (!meshByMaterial.ContainsKey(mat)) {
                            GameObject newObj = new GameObject();
                            newObj.transform.parent = transform;
                            meshByMaterial.Add(mat, newObj);
                            newObj.AddComponent<MeshFilter>();
                            newObj.AddComponent<MeshRenderer>();
                            newObj.AddComponent<MeshCollider>();
                            newObj.layer = 8;
							newObj.isStatic = true;
                        }
                        globalMesh = meshByMaterial[mat];
                        child.transform.parent = globalMesh.transform;
                    }
                }
            }
        }

        foreach (Material mat in meshByMaterial.Keys) {

            GameObject globalMesh = meshByMaterial[mat];

            MeshFilter[] children2 = globalMesh.GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[children2.Length];
            for (int i = 1; i < children2.Length; i++) {
                if (children2[i].gameObject.activeSelf) {
                    combine[i].mesh = children2[i].sharedMesh;
                    combine[i].transform = children2[i].transform.localToWorldMatrix;
                    children2[i].gameObject.SetActive(false);
                }
            }

            MeshFilter existingMesh = globalMesh.GetComponent<MeshFilter>();
            if (existingMesh != null) {
                existingMesh.mesh = new Mesh();
                existingMesh.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                existingMesh.mesh.CombineMeshes(combine, true, true);
                MeshRenderer mr = globalMesh.GetComponent<MeshRenderer>();
                if (mr != null) {
                    mr.material = mat;
                }

                MeshCollider mc = globalMesh.GetComponent<MeshCollider>();
                if (mc != null) {
                    mc.sharedMesh = existingMesh.mesh;
                }
            }

            List<GameObject> globalMeshChildren = new List<GameObject>();
            foreach (Transform child in globalMesh.transform) {
                globalMeshChildren.Add(child.gameObject);
            }

            foreach (GameObject child in globalMeshChildren) {
                Destroy(child);
            }
        }
    }

    // Update is called once per frame
    void Update () {

    }
}

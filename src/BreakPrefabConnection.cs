using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Break Prefab Connection")]
public class BreakPrefabConnection : MonoBehaviour
{
    //Start shortly after all creation is complete
    void Start()
    {
        //Prefabs are editable, but instantiated clipboard prefabs are not.
        //Break the connection to the original prefab so the prefab bank(s) can be destroyed successfully without affecting the scene.
        DestroyImmediate(this);
    }
}

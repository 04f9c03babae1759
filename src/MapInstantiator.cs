/*
 * Builds a Width by Height test grid of tiles once two Resources prefabs finish loading
 * asynchronously; border cells become walls and the rest become ground. Start allocates the tile
 * and metadata arrays and starts the loads. Update polls the loads each frame, logs the percentage
 * done, and calls the build one time. Each tile is placed at its grid coordinates, given a trigger
 * collider, and grouped under a child object per shared material. mapMetadata records 0 for walls
 * and 1 for ground at the same index as map.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapInstantiator : MonoBehaviour
{
    public GameObject Camera;
    public GameObject MobTest;
    public GameObject PlayerTest;

    public int Width;
    public int Height;

    private GameObject[] map;
    private int[] mapMetadata;
    private GameObject mobInstance;
    private GameObject playerInstance;

    public GameObject Ground;
    public GameObject Wall;
    public GameObject[] Targets;

    // All of this to test the animations
    public AnimatedEntity spellSourceEntity;
    public List<AnimatedEntity> spellTargets;
    public GameObject FatAnimationTestPrefab;

    /// <summary>
    /// One holder object per shared material; tiles with that material are parented under it.
    /// Cleared at the start of each build.
    /// </summary>
    Dictionary<Material, GameObject> materialToSubCombinedMesh = new Dictionary<Material, GameObject>();

    /// <summary>
    /// Row-major index with x within a row of Width cells: with Width 10, cell (3, 2) is 2 * 10 + 3
    /// = 23. Callers must keep x below Width and y below Height.
    /// </summary>
    int GetIndexFromCoordinates(int x, int y)
    {
        return y * this.Width + x;
    }

    List<string> resourcesToLoad;
    Dictionary<string, ResourceRequest> loadWaiting;
    /// <summary>
    /// True from Start until the grid is built, so Update builds it only once.
    /// </summary>
    bool loadingPhase;

    // Start is called before the first frame update
    void Start()
    {
        loadingPhase = true;
        
        // Stuff to load
        resourcesToLoad = new List<string>();
        resourcesToLoad.Add("Ground/ground_cube_grass");
        resourcesToLoad.Add("Stone/stone_cube_1");
        loadWaiting = new Dictionary<string, ResourceRequest>();
        
        this.map = new GameObject[this.Width * this.Height];
        // useful to check if a tile is a wall or not for exemple
        this.mapMetadata = new int[this.Width * this.Height];
        foreach (string s in resourcesToLoad){
            var loadRequest = Resources.LoadAsync<GameObject>(s);
            loadWaiting.Add(s, loadRequest);
        }
    }

    void InstantiateMapAfterResourcesLoaded(){
        
        materialToSubCombinedMesh.Clear();
        Vector3 newPosition = new Vector3();
        // Shared across all cells rather than reset per cell, so each wall turns 90 degrees more
        // than the wall built before it.
        float rotation = 0.0f;
        for (int i = 0; i < this.Width; i++)
        {
            for (int j = 0; j < this.Height; j++)
            {
                bool rotate = false;
                newPosition.x = i;
                newPosition.z = j;
                newPosition.y = 0;

                int resourceType = 1;
                
                // Create a wall
                if (i == 0 || j == 0 || i == this.Width - 1 || j == this.Height - 1)
                {
                    newPosition.y = 0.7f;
                    resourceType = 0;
                    // Walking the first column, walls (0,0), (0,1), (0,2) and (0,3) get 90, 180,
                    // 270 and 0 degrees; at 0 no turn is applied, leaving the identity rotation.
                    rotation += 90.0f;
                    rotation %= 360;
                    rotate = true;
                }

                int ind = GetIndexFromCoordinates(i, j);
                // The instance is stored at the cell's index so that metadata and rotation below
                // use the same slot.
                map[ind] = Instantiate(resourceType == 0 ? Wall : Ground, newPosition, Quaternion.identity);
                GameObject mapElement = map[ind];
                mapElement.layer = 8; // set layer to PlayZone
                BoxCollider collider = mapElement.AddComponent<BoxCollider>();
                // A trigger collider reports contacts without blocking physical movement.
                collider.isTrigger = true;

                mapElement.isStatic = true;
                LODGroup lodGroup = mapElement.GetComponent<LODGroup>();
                LODGroup[] lodGroupArray = mapElement.GetComponentsInChildren<LODGroup>();
                if (lodGroup != null){
                    // Pins the tile to its most detailed level of detail instead of switching by
                    // distance.
                    lodGroup.ForceLOD(0);
                }
                
                /*** start sub-combining meshes ***/
                MeshRenderer meshRenderer = mapElement.GetComponent<MeshRenderer>();
                if (meshRenderer == null){
                    // Falls back to the first renderer among the children. A tile with no renderer
                    // or no shared material is left at the scene root, outside any material group.
                    meshRenderer = mapElement.GetComponentInChildren<MeshRenderer>();
                }
                
                if (meshRenderer != null){
                    Material mat = meshRenderer.sharedMaterial;
                    if (mat != null){
                        GameObject parentCm;
                        if (!materialToSubCombinedMesh.ContainsKey(mat)){ 
                            // create new combined mesh
                            GameObject tmpGo = new GameObject();
                            tmpGo.transform.parent = this.transform;
                            materialToSubCombinedMesh.Add(mat, tmpGo);
                            tmpGo.AddComponent<MeshFilter>();
                            tmpGo.AddComponent<MeshRenderer>();
                            tmpGo.AddComponent<MeshCollider>();
                            tmpGo.layer = 8; // set layer to PlayZone
                            tmpGo.isStatic = true;
                        } 
                        parentCm = materialToSubCombinedMesh[mat];
                        mapElement.transform.parent = parentCm.transform;
                    }
                }
                /*** end sub-combining meshes ***/
                
                mapMetadata[ind] = resourceType;
                // rotation is 0 for the first cell and after every fourth wall, and nothing turns
                // then; ground cells have rotate false and never turn.
                if (rotation > 0.0f)
                {
                    if (rotate)
                    {
                        map[ind].transform.Rotate(Vector3.up, rotation);
                    }
                }
            }
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // Wait for the loading, then just construct the map once and forever ;)
        if (loadingPhase){
            bool hasLoad = true;
            int progressValuesDone = 0;
            foreach (ResourceRequest rr in loadWaiting.Values){
                if (!rr.isDone){
                    hasLoad = false;
                } else {
                    progressValuesDone++;
                }
            }
            // With the two requests, one finished gives 1 / 2, which is logged as 50 %.
            float progress = (float)progressValuesDone / (float)loadWaiting.Count;
            Debug.Log("Loading progress = " + (progress * 100.0f).ToString() + " %");
            // Builds only when every request reports isDone; loadingPhase then stays false so the
            // build never runs again.
            if (hasLoad){
                InstantiateMapAfterResourcesLoaded();
                loadingPhase = false;
            }
        }
    }
}

using UnityEngine;

// This class disable the gameObject when the game starts
public class EmptyTile : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Hides placeholder tiles while the game runs, leaving them visible in the editor.
        if (Application.isPlaying) {
            this.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

using System.Collections.Generic;
using UnityEngine;

public class Effect11Script : MonoBehaviour
{
    public List<GameObject> gameObjectToHide;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void hide()
    {
        // Hides this object before the listed ones; a null entry in the list stops the loop with
        // an exception.
        gameObject.SetActive(false);

        foreach (GameObject go in gameObjectToHide)
            go.SetActive(false);
    }
}

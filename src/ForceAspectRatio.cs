using UnityEngine;

public class ForceAspectRatio : MonoBehaviour {
    // Start is called before the first frame update
    private void Start() {
    }

    // Update is called once per frame
    private void Update() {
        Vector2 targetRatio = new Vector2(1920f, 1080f);
        Vector2 currentRatio = new Vector2((float)Screen.width, (float)Screen.height);

        Vector2 r = targetRatio / currentRatio;

        // Keeps 16:9 by shrinking one axis. A 1920x1200 screen gives width 1 and height 0.9,
        // centred.
        Vector2 ror = r / Mathf.Max(r.x, r.y);

        Camera.main.rect = new Rect(default(Vector2), ror) {
            center = new Vector2(0.5f, 0.5f)
        };
    }
}

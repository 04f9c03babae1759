using UnityEngine;

/// <summary>
/// Moves an effect in a straight line from source to destination over a set number of seconds, then
/// optionally spawns a final object.
/// </summary>
public class SpellTrajectoryAnimation : MonoBehaviour
{
    public GameObject objectAtTheEnd;
    public Vector3 scaleObject;
    public float yObject;
    private Vector3 source;
    private Vector3 diff;
    private float seconds;
    private float timer;
    private float percent;
    private bool started;
    private bool done;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void setTrajectory(Vector3 posSource, Vector3 posDest, float seconds)
    {
        this.source = posSource;
        // The offset is stored instead of the destination, so each frame the position is source
        // plus diff times percent.
        this.diff = (posDest - posSource);
        this.seconds = seconds;
        this.started = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!done)
        {
            // Until setTrajectory is called the else branch runs, so the end object spawns on the
            // first frame.
            if (started && timer <= seconds)
            {
                timer += Time.deltaTime;
                // The timer can overshoot by one frame; percent stops at 1, so the flight ends on
                // the destination.
                percent = Mathf.Clamp01(timer / seconds);
                transform.position = source + (diff * percent);
            }
            else
            {
                if (objectAtTheEnd)
                {
                    GameObject newObj = Instantiate(objectAtTheEnd, transform);
                    newObj.transform.localScale = scaleObject;
                    // Only the height is forced to yObject; x and z follow the position where the
                    // flight ended.
                    newObj.transform.position = new Vector3(transform.position.x, yObject, transform.position.z);
                }
                done = true;
            }
        }
    }
}

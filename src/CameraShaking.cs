/*
 * Coroutines that move the camera, run through StartCoroutine. Shake jitters this transform's
 * local x and y around where it started. Move and MoveStatic reposition and rotate the separate
 * cameraTarget and set the orthographic size of this object's Camera. Move spreads the change over
 * frames, while MoveStatic applies it at once and yields one frame; neither changes the target's
 * y.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraShaking : MonoBehaviour
{
    public GameObject cameraTarget;

    public IEnumerator Shake(float duration, float magnitude)
    {
        Vector3 originalPos = transform.localPosition;

        // Each frame picks a fresh random offset within plus or minus magnitude on x and y instead
        // of adding to the last one, so the shake does not drift; z is kept.
        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            float x = UnityEngine.Random.Range(-1f, 1f) * magnitude;
            float y = UnityEngine.Random.Range(-1f, 1f) * magnitude;

            transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);

            elapsed += UnityEngine.Time.deltaTime;

            yield return null;
        }

        // Restores the starting position so the shake leaves no offset behind, whatever the last
        // frame's offset was.
        transform.localPosition = originalPos;
    }

    /// <summary>
    /// dest.y is not a height: it is the orthographic size to reach, while the target keeps its own
    /// y. With centerBySource, dest is an absolute position; otherwise it is an offset from source.
    /// Angles turn the short way, and the destination is set once the time is up.
    /// </summary>
    public IEnumerator Move(AnimatedEntity source, float duration, Vector3 dest, Vector3 rot, Boolean centerBySource = false)
    {
        Camera camMain = this.GetComponent<Camera>();
        // If any of the three is missing, the coroutine ends at once without moving anything.
        if(cameraTarget != null && camMain != null && source != null)
        {
            Vector3 originalPos = cameraTarget.transform.localPosition;
            Vector3 originalRot = cameraTarget.transform.localEulerAngles;
            float originalOrthoSize = camMain.orthographicSize;

            Vector3 destPos = source.transform.localPosition + dest;

            if(centerBySource)
            {
                destPos = dest;
            }


            float elapsed = 0.0f;
            float t = 0;

            float step = Time.deltaTime / duration;
            
            Debug.Log(originalRot.x + " " + rot.x);

            // t grows by each frame's share of the duration, so with duration 0.5 and frames of
            // 0.1 s it passes 0, 0.2, 0.4, 0.6, 0.8 and the loop ends after roughly five frames.
            while (t < 1)
            {
                float x = Mathf.Lerp(originalPos.x, destPos.x, t);
                float z = Mathf.Lerp(originalPos.z, destPos.z, t);
                float rotx = Mathf.LerpAngle(originalRot.x, rot.x, t);
                float roty = Mathf.LerpAngle(originalRot.y, rot.y, t);
                float rotz = Mathf.LerpAngle(originalRot.z, rot.z, t);

                cameraTarget.transform.localPosition = new Vector3(x, originalPos.y, z);
                cameraTarget.transform.localEulerAngles = new Vector3(rotx, roty, rotz);
                camMain.orthographicSize = Mathf.Lerp(originalOrthoSize, dest.y, t);

                elapsed += Time.deltaTime;
                t += Time.deltaTime/duration;
                yield return null;
            }
            cameraTarget.transform.localPosition = new Vector3(destPos.x, originalPos.y, destPos.z);
            cameraTarget.transform.localEulerAngles = rot;
            camMain.orthographicSize = dest.y;
        }
    }

    /// <summary>
    /// Returns the target's local position with y replaced by the orthographic size, the same
    /// packing Move reads from dest when centerBySource is true.
    /// </summary>
    public Vector3 getCameraTargetPosition()
    {
        Vector3 pos = cameraTarget.transform.localPosition;
        Camera cam = this.GetComponent<Camera>();
        if (cam != null)
        {
            pos.y = cam.orthographicSize;
        }
        return pos;
    }

    public IEnumerator MoveStatic(AnimatedEntity source, Vector3 dest, Vector3 rot, Boolean faceOrientation, ModelEntity.Orientation orientation, Boolean centerBySource = false)
    {
        
        Camera camMain = this.GetComponent<Camera>();
        if (cameraTarget != null && camMain != null && source != null)
        {
            Vector3 originalPos = cameraTarget.transform.localPosition;
            Vector3 finalRot = rot;
            Vector3 destPos = source.transform.localPosition + dest;

            if (!centerBySource)
            {
                destPos = dest;
            }

            // Facing BOTTOM_RIGHT replaces only the y angle with -45; the x and z of rot are kept,
            // and other orientations use rot unchanged.
            if (faceOrientation && orientation == ModelEntity.Orientation.BOTTOM_RIGHT)
            {
                finalRot.y = -45;
            }

            cameraTarget.transform.localPosition = new Vector3(destPos.x, originalPos.y, destPos.z);
            cameraTarget.transform.localEulerAngles = new Vector3(finalRot.x, finalRot.y, finalRot.z);
            camMain.orthographicSize = dest.y;

            yield return null;
        }
    }
}

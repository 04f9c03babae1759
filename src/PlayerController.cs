/*
 * Moves the object one unit along a grid axis per arrow-key press, turns it to face the move, and
 * plays a flight animation while it travels. Update accepts a key only when no move is in
 * progress. SetTargetPosition fixes the destination and facing, and later frames step toward the
 * target until it is passed, then snap onto it.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    Animator animator;

    /// <summary>
    /// In units per second, one step of 1 takes 0.4 s, or about 0.042 units per frame at 60 frames
    /// per second.
    /// </summary>
    private float speed = 2.5f;

    Vector3 position, movement, targetPosition;
    Vector3 rotation;
    bool moving;
    
    // Start is called before the first frame update
    void Start()
    {
        movement = Vector3.zero;

        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Needs movement to be set first. Yaw 0 faces +z, 90 faces +x, 180 faces -z and 270 faces -x;
    /// a zero movement keeps the previous rotation.
    /// </summary>
    void SetTargetPosition() {
        targetPosition = this.transform.position + movement;
        moving = true;

        if (movement.z > 0.0f)
        {
            rotation.Set(0.0f, 0.0f, 0.0f);
        }
        else if (movement.z < 0.0f)
        {
            rotation.Set(0.0f, 180.0f, 0.0f);
        }
        else if (movement.x > 0.0f)
        {
            rotation.Set(0.0f, 90.0f, 0.0f);
        }
        else if (movement.x < 0.0f)
        {
            rotation.Set(0.0f, 270.0f, 0.0f);
        }
        this.transform.eulerAngles = rotation;

        if (animator != null)
        {
            animator.SetBool("Fly Forward", true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        position = this.transform.position;

        if (!moving)
        {
            // The else-if chain takes one key per frame, in the order up, down, left, right.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                movement.Set(0, 0, 1); // North
                SetTargetPosition();
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                movement.Set(0, 0, -1); // South
                SetTargetPosition();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                movement.Set(-1, 0, 0); // West
                SetTargetPosition();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                movement.Set(1, 0, 0); // East
                SetTargetPosition();
            }
        }

        if (moving)
        {
            this.transform.position += movement * Time.deltaTime * speed;

            // Only the moving axis is compared; any overshoot in the last frame is undone by
            // snapping to the target.
            if (movement.z > 0.0f)
            {
                if (this.transform.position.z > targetPosition.z)
                {
                    moving = false;
                    this.transform.position = targetPosition;
                }
            }
            else if (movement.z < 0.0f)
            {
                if (this.transform.position.z < targetPosition.z)
                {
                    moving = false;
                    this.transform.position = targetPosition;
                }
            }
            else if (movement.x > 0.0f)
            {
                if (this.transform.position.x > targetPosition.x)
                {
                    moving = false;
                    this.transform.position = targetPosition;
                }
            }
            else if (movement.x < 0.0f)
            {
                if (this.transform.position.x < targetPosition.x)
                {
                    moving = false;
                    this.transform.position = targetPosition;
                }
            }

            if (!moving && animator != null)
            {
                animator.SetBool("Fly Forward", false);
            }

        }
    }
}

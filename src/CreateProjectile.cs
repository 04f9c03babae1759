/*
 * Spawns a copy of the Fireball body every Time seconds, but only while no earlier copy exists.
 * Update reopens spawning once the previous instance has been destroyed.
 */
using UnityEngine;

public class CreateProjectile : MonoBehaviour
{
    public Rigidbody Fireball;
    public float Time = 1f;
    bool CreateInstances = true;
    Rigidbody Instance;

    void Start()
    {
        InvokeRepeating("Create", Time, Time);

    }
    void Update()
    {
        //Allow another instance to be created when this one is destroyed
        if (Instance == null)
        {
            CreateInstances = true;
        }

    }
    void Create()
    {
        if (CreateInstances)
        {
            Instance = (Rigidbody)Instantiate(Fireball, transform.position, transform.rotation);
            CreateInstances = false;
            // Parenting makes the projectile follow this spawner's transform.
            Instance.transform.SetParent(transform);
        }
    }
}

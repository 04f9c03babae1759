/*
 * Trailer hooks for a character: PlayPower fires the Trailer1 trigger and spawns an aura under the
 * animator, and DisableAnimator stops this object's own Animator.
 */
using UnityEngine;

public class TrailerControlCharacter : MonoBehaviour
{
    public Animator characterAnimator;
    public GameObject AuraPrefab;

    public void PlayPower()
    {
        characterAnimator.SetTrigger("Trailer1");
        GameObject Aura = GameObject.Instantiate(AuraPrefab, characterAnimator.transform);
    }

    public void DisableAnimator()
    {
        Animator myAnimator = GetComponent<Animator>();
        myAnimator.enabled = false;
    }
   
}

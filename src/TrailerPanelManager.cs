/*
 * Panel hooks: DisableGO hides the panel, and FadeOut switches off its Animator, then raises the
 * Image alpha from 0 to 1 over about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrailerPanelManager : MonoBehaviour
{

    void DisableGO()
    {
        gameObject.SetActive(false);
    }

    public void FadeOut()
    {
        Animator myAnimator = GetComponent<Animator>();
        myAnimator.enabled = false;

        StartCoroutine(FadeOutCoroutine());
    }

    private IEnumerator FadeOutCoroutine()
    {
        Debug.Log("Start fade out");
        float ellapsedTime = 0;
        // Alpha follows elapsed time and is clamped at 1, so the last frame lands on fully opaque
        // before the loop exits.
        while (ellapsedTime < 1)
        {
            ellapsedTime += Time.deltaTime;
            if(ellapsedTime > 1)
            {
                ellapsedTime = 1;
            }
            Color alpha = GetComponent<Image>().color;
            alpha.a = ellapsedTime;
            GetComponent<Image>().color = alpha;
            yield return null;
        }
    }

}

/*
 * Maps animation types to Animator state names set in the inspector. Start fills only TAKE_DAMAGE,
 * so getAnimationName returns null for every other type and for any call made before Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationNameMapping : MonoBehaviour
{
    public string TakeDamageStr;
    private Dictionary<AnimationTypeEnum, string> mapping = new Dictionary<AnimationTypeEnum, string>();

    // Start is called before the first frame update
    void Start()
    {
        mapping.Add(AnimationTypeEnum.TAKE_DAMAGE, TakeDamageStr);
    }

    public string getAnimationName(AnimationTypeEnum type)
    {
        if (mapping.ContainsKey(type))
        {
            return mapping[type];
        }
        return null;
    }
}

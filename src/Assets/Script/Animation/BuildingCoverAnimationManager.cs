/*
 * Walks every descendant depth-first and plays its default Animation clip if it is active and not
 * named Cat; children of Cat and of inactive objects are still visited.
 */
using UnityEngine;

public class BuildingCoverAnimationManager : MonoBehaviour 
{

    public void AnimateChildren(Transform parentObj)
    {
        foreach(Transform child in parentObj)
        {
            if(child.animation != null && child.gameObject.activeSelf && child.name != "Cat")
            {
                child.animation.Play(child.animation.clip.name);
            }
            AnimateChildren(child);
        }
    }
}

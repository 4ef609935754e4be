using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TapSound : DecopartsManager
{
    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    
    [SerializeField]
    protected List<SoundManager.SE> actionSE;
    
    [SerializeField]
    private Renderer objectRenderer;
    
    public override void TapAction()
    {
        var rand = Random.Range(0, tapSE.Count);
        SoundManager.GetInstance().Play(tapSE[rand]);
        if (animation.GetClip("DecopartsTap2") != null)
        {
            if (!animation.isPlaying)
            {
                animation.Play("DecopartsTap2");
            }
        }
    }

    public void PlaySE()
    {
        var rand = Random.Range(0, actionSE.Count);
        if(objectRenderer.isVisible != false)
        {
            SoundManager.GetInstance().Play(actionSE[rand]);
        }
    }
}

/*
 * Sets up its fish shadow on start and plays the stay animation.
 */
using UnityEngine;

public class TutorialFish : MonoBehaviour {
    [SerializeField]
    public FishShadow shadow;

    void Start() {
        shadow.Setup();
        shadow.SetAnime(FishShadow.AnimeType.stay);
    }
}

/*
 * Staggers the south and west wave animations by the digit at the end of the object's name, then
 * removes this component. A name ending in 3 starts both clips at 8 seconds, with 4 seconds per
 * step. int.Parse throws if the last character is not a digit, and missing clips are skipped.
 */
using UnityEngine;

public class WaveAnimationManager : MonoBehaviour
{
	void Awake ()
  {
    string name = transform.name;
    int serial = int.Parse(name.Substring(name.Length - 1));

    float serialTime = (serial - 1) * 4;

    string[] playAnimationNames = new string[] { "WaveAnimationSouth", "WaveAnimationWest" };

    foreach (string playAnimationName in playAnimationNames)
    {
      AnimationState state = animation[playAnimationName];
      if (state == null)
      {
        continue;
      }

      state.time = serialTime;
      animation.Play(playAnimationName);
    }

    Destroy(this);
	}
}

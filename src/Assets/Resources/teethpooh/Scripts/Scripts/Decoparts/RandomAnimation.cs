/*
 * Replays an exSpriteAnimation's default clip at random whole-second intervals.
 */
using UnityEngine;

public class RandomAnimation : MonoBehaviour 
{
	
	private exSpriteAnimation spriteAnimation;
	
	[SerializeField] private float minTime = 10;
	[SerializeField] private float maxTime = 30;
	
	private float deltaTime;
	private float randomTime;
	
	void Start () 
	{
		spriteAnimation = GetComponent<exSpriteAnimation>();
	}
	
	void Update () 
	{
		if (spriteAnimation == null)
		{
			return;
		}
		
		deltaTime += Time.deltaTime;
		// randomTime starts at 0, so the first play happens on the first frame.
		if (deltaTime >= randomTime)
		{
			spriteAnimation.Play(spriteAnimation.defaultAnimation.name);
			SetRandomTime();
			ReSetDeltaTime();
		}
	}
	
	private void SetRandomTime()
	{
		// The integer Random.Range excludes its maximum, so with 10 and 30 the wait is 10 to 29
		// seconds.
		randomTime = Random.Range((int)minTime, (int)maxTime);
	}
	
	private void ReSetDeltaTime()
	{
		deltaTime = 0;
	}
}

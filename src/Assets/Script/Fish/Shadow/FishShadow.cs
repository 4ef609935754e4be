/*
 * Plays frame-by-frame bone animations on a fish shadow. Each frame holds one rotation per bone,
 * and Update pushes the current frame's array into the FishShadowAnimeSprite on the same object,
 * which rotates its bones. The colour, head and line-point accessors pass straight through to that
 * sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class FishShadow : MonoBehaviour {

	private FishShadowAnimeSprite sprite;
	[SerializeField]
	private float frameTime = 0.5f;
	[SerializeField]
	public List<Frame> frames;
	private float time = 0.0f;
	private int frameCount = 0;
	private int beforeFrameCount = -1;
	private float[] baseBone;
	private float[] bone;
	[SerializeField]
	public List<Anime> animes = new List<Anime>(); 
	
	public void SetCenterToHead() {
		sprite.SetCenterToHead();
	}
	
	void OnEnable() {
		sprite = GetComponent<FishShadowAnimeSprite>();
	}
	
	public void Setup() {
		sprite.Setup();
	}
	
	public enum AnimeType {
		stay,
		swim,
	}
	
	/// <summary>
	/// Matches by the enum's name. If several entries match, the last one wins; if none match, the
	/// current frames are kept. frameCount is not reset.
	/// </summary>
	public void SetAnime(AnimeType animeType) {
		foreach (var anime in animes) {
			if (anime.animeName == animeType.ToString()) {
				frames = anime.frames;
			}
		}
	}
	
	void Update() {
		time += Time.deltaTime;
		if (frames != null && frames.Count > 0) {
			// At most one frame advances per Update, carrying over the leftover time.
			if(time >= frameTime) {
				frameCount = (frameCount + 1) % frames.Count;
				time -= frameTime;
			}
			// The bounds check covers a switch to a shorter frame list. The bones are pushed only
			// when the frame index changes.
			if(frameCount < frames.Count && beforeFrameCount != frameCount) {
				bone = frames[frameCount].rotateArray;
				beforeFrameCount = frameCount;
				sprite.boneRotate = bone;
				sprite.UpdateBone();
			}
		}
	}
	
	[System.Serializable]
	public class Frame {
		public float[] rotateArray;
	}
	
	public UnityEngine.Color color {
		get{
			return sprite.color;
		}
		set{
			sprite.color = value;
		}
	}
	
	public Transform HeadTransform {
		get {
			return sprite.HeadTransform;
		}
	}
	
	public Transform FishingLinePoint {
		get {
			return sprite.FishingLinePoint;
		}
	}
	
	[System.Serializable]
	public class Anime {
		[SerializeField]
		public string animeName;
		[SerializeField]
		public List<Frame> frames;
	}
}

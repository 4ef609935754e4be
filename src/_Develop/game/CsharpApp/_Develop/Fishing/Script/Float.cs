/*
 * Animates a fishing float in three modes driven by Update. Throwing follows a quadratic Bezier
 * from the rod to the water, Float stays still, and Catchup flies back toward the rod tip with a
 * starting velocity bent by gravity. Throw stores a landing callback that fires once on arrival,
 * when the collider is also re-enabled and the water sprite is shown. While the float sits in the
 * water, trigger events register fish in approachFish and notify them; Hit and ClearApproachFish
 * release them all. Reset chooses the float and water sprites for the equipped rod from floatList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Float : MonoBehaviour
{
	public enum WaterType
	{
		type_1,
		type_2
	}

	[Serializable]
	public class FloatImage
	{
		public ItemList		rod	= ItemList.NONE;
		public Vector2		scale	= new Vector2(0.01f, 0.01f);
	}
	
	[SerializeField]
	GameObject						littleRipple;
	[SerializeField]
	public FloatImage[]				floatList;
	
	public exAtlas					floatAtlas;
	GameObject						image;
	GameObject						water;
	
	FishingPoint					fishingPoint;
	
	[SerializeField]
	float							throwSpeed;
	Bezier2							throwPath;
	float							throwTime;
	float							throwTimeCounter;
	Vector3							beforePosition;
	Action							onLanding;	
	[SerializeField]
	Vector3							middleOffset;
	
	FishingRod						fishingRod;
	Vector3							catchForce;
	[SerializeField]
	Vector3							scale	= Vector3.one;
	Vector3							inverseScale = Vector3.one;
	[SerializeField]
	Vector3							gravity	= new Vector3(0.0f, -2.0f, 0.0f);
	[SerializeField]
	float							firstPower = 20.0f;
	
	enum Mode
	{
		Throwing,
		Float,
		Catchup,
	}
	Mode							mode	= Mode.Float;
	
	HashSet<Fish>					approachFish		= new HashSet<Fish>();
	
	void		Awake()
	{
		image = transform.Find("image").gameObject;
		water = transform.Find("water").gameObject;
	}
	
	public void	CreateRipple()
	{
		GameObject ripple = Instantiate(littleRipple) as GameObject;
		ripple.transform.parent = transform.parent;
		ripple.transform.position = transform.position + new Vector3(0f, 0f, -1f);
		
	}
	
	public void	Feint()
	{
		image.animation.Play("UkiFeintAnimation");
		CreateRipple();
	}
	
	public void		Reset(FishingPoint point)
	{
		fishingPoint = point;
		gameObject.SetActive(true);
		mode = Mode.Float;
		
		SetFloatImage();
	}
	
	public void		Throw(Vector3 begin, Vector3 end, Action onLanding)
	{
		// The path is built in scaled space, and each sampled point is scaled back with these
		// reciprocals. A zero component in scale would make its reciprocal infinite.
		inverseScale.x = 1.0f / scale.x;
		inverseScale.y = 1.0f / scale.y;
		inverseScale.z = 1.0f / scale.z;
		this.onLanding = onLanding;
		Vector3 middle = begin - end;
		// The control point is end plus the end-to-begin offset scaled per axis by middleOffset.
		// For example, begin (0,0,0), end (4,0,0) and middleOffset (0.5,1,1) give middle (2,0,0).
		middle = Vector3.Scale(middle, middleOffset) + end;
		throwPath = new Bezier2(Vector3.Scale(begin, scale), Vector3.Scale(middle, scale), Vector3.Scale(end, scale));
		mode = Mode.Throwing;
		throwTimeCounter = 0.0f;
		// Duration is the scaled curve length divided by throwSpeed, so the average speed stays
		// roughly the same for any throw distance.
		throwTime = throwPath.GetLength() / throwSpeed;
		// Reflecting middle through begin seeds the previous position, so the first frame's
		// heading points roughly from begin toward middle.
		beforePosition = begin + begin - middle;
		
		// The collider stays off during flight, so fish triggers cannot fire before the float
		// lands.
		if(collider != null) {
			collider.enabled = false;
		}
		transform.position = begin;

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishCast);
	}
	
	public void		Catchup(FishingRod fishingRod)
	{
		mode = Mode.Catchup;
		this.fishingRod = fishingRod;
		CreateRipple();
		// The starting catch-up velocity is firstPower along the 2D direction from the float to
		// the rod tip; the Vector2 conversion drops z.
		Vector2 pos = fishingRod.GetTopPointTransform().position - transform.position;
		catchForce = pos.normalized * firstPower;
		SetFloatWater(false);
	}
	
	void		Update()
	{
		switch(mode)
		{
		case Mode.Float:
			break;
		case Mode.Catchup:
			{
			float deltaTime = Time.deltaTime;
			Vector3 position = transform.position;
			Vector3 toPosition = fishingRod.GetTopPointTransform().position;
			Vector3 newPosition = position + catchForce * deltaTime;
			// catchForce works as a velocity that gravity bends each frame, in a simple Euler
			// step.
			catchForce += gravity * deltaTime;	//Physic.gravity has world gravity.
			
			Vector2 direction = newPosition - toPosition;
			transform.position = newPosition;
			
			// The float is tilted along the vector from the rod tip to the float; because that
			// vector is not normalized here, the test compares its raw y component with 0.99.
			if(Vector2.Dot(direction, Vector2.up) > 0.99f) {
				transform.localRotation = Quaternion.identity;
			} else {
				transform.localRotation = Quaternion.FromToRotation(Vector2.up, direction);
			}
			
			}
			break;
		case Mode.Throwing:
			{
			throwTimeCounter += Time.deltaTime;
			float t = Mathf.Clamp01(throwTimeCounter / throwTime);
			Vector3 point = throwPath.GetPointAtTime(t);
			point = Vector3.Scale(point, inverseScale);
			transform.position = point;
			
			if(t >= 1.0f) {
				mode = Mode.Float;
				
				transform.localRotation = Quaternion.identity;
				if(collider != null) {
					collider.enabled = true;
				}
				if(onLanding != null) {
					// The callback is cleared before it is invoked, so it runs only once, and a
					// new callback set by calling Throw from inside it is not wiped.
					Action tmp = onLanding;
					onLanding = null;
					tmp();
				}
				
				SetFloatWater(true);
			} else {
				Vector2 direction = point - beforePosition;
				direction.Normalize();
				// With a normalized direction, anything within about 8° of straight up snaps the
				// rotation to identity.
				if(Vector2.Dot(direction, Vector2.up) > 0.99f) {
					transform.localRotation = Quaternion.identity;
				} else {
					transform.localRotation = Quaternion.FromToRotation(Vector2.up, direction);
				}
			}
			
			beforePosition = point;
			
			}
			break;
		}
	}
	
	public void		Hit()
	{
		gameObject.SetActive(false);
		ClearApproachFish();
		CreateRipple();
	}
	
	public void		ClearApproachFish()
	{
		foreach(Fish fish in approachFish)
		{
			if(fish != null) {
				fish.ApproachFloat(false, null, null);
			}
		}
		approachFish.Clear();
	}
	
	Fish _TryGetFish(Collider collider)
	{
		FishHead fishHead = collider.GetComponent<FishHead>();
		if(fishHead == null) {
			return null;
		}
		return fishHead.fish.IsEscaping ? null : fishHead.fish;
	}
	
	void		OnTriggerEnter(Collider collider)
	{
		Fish fish = _TryGetFish(collider);
		if(fish != null && !fish.IsEscaping)
		{
			fish.ApproachFloat(true, this, fishingPoint);
			// The HashSet ignores a repeated enter from the same fish, and ClearApproachFish later
			// releases each member.
			approachFish.Add(fish);
		}
	}
	
	void		OnTriggerExit(Collider collider)
	{
		Fish fish = _TryGetFish(collider);
		if(fish != null) {
			fish.ApproachFloat(false, null, null);
			approachFish.Remove(fish);
		}
	}
	
	private void		SetFloatImage()
	{
		ItemList rod = FishingController.GetEquipRod();
		exSprite f_sprite = image.GetComponent<exSprite>();
		exSprite w_sprite = water.GetComponent<exSprite>();
		// SingleOrDefault returns null when no entry matches the rod and throws if more than one
		// does, so each rod may appear at most once in floatList.
		FloatImage floatImage = floatList.Where(c => c.rod == rod).SingleOrDefault();

		if (floatImage != null && floatImage.rod != ItemList.NONE)
		{
			FishingRodParam.Param type = FishingController.GetRodParam(rod);
			
			SpriteUtility.SpriteInfo SpInfo = SpriteUtility.SearchAtlas(type.FloatImageKey);
			if (SpInfo != null)
			{
				// If the key is not found in any atlas, the previously assigned floatAtlas is
				// used.
				floatAtlas = SpInfo.atlas;
			}

			f_sprite.scale = floatImage.scale;
			w_sprite.scale = floatImage.scale;
			f_sprite.SetSprite(floatAtlas, floatAtlas.GetIndexByName(type.FloatImageKey));
			w_sprite.SetSprite(floatAtlas, floatAtlas.GetIndexByName(type.WaterImageKey));
			// The water sprite stays hidden until the float lands, when SetFloatWater(true) shows
			// it.
			water.SetActive(false);
		}
	}

	private void		SetFloatWater(bool flag)
	{
		ItemList rod = FishingController.GetEquipRod();
		// Uses the same rod lookup as SetFloatImage, so the water is toggled only for rods that
		// have a float entry.
		FloatImage image = floatList.Where(c => c.rod == rod).SingleOrDefault();

		if (image != null && image.rod != ItemList.NONE)
		{
			water.SetActive(flag);
		}
	}
}

/*
 * Steers a fish around a fishing circle during a fight. Setup wires in the cat, circle and rod,
 * then merges the rod's parameters into the fish's fight parameters. _ResetMoveParam picks a
 * weighted random ring level and a target point on that ring's ellipse. Each Update recomputes
 * speed and turns the fish toward the target in four substeps, then drags it toward the cat. It
 * picks a new target when the fish arrives or when CollideBlock is called. Setup must run before
 * the first Update, because Update reads the circle, the cat and the fight parameters.
 */
using UnityEngine;

public class FishMover7 : MonoBehaviour {
	[SerializeField]
	private iTween.EaseType easeType = iTween.EaseType.linear;
	private Tween.EasingFunctionVector3 easeFunction = new Tween.EasingFunctionVector3(Tween.linear);
	/// <summary>
	/// Unit-circle lookup with 1024 entries, filled by the constructor: entry i holds the cos and
	/// sin of 2πi/1024, so one random index gives a random direction.
	/// </summary>
	private static float[] cosTable, sinTable;
	private Fish fish;
	private LookToFront lookToFront;
	private FishingCircleController circle;
	[SerializeField]
	private float offsetRadiusScale = 1.0f;
	/// <summary>
	/// Original emission range of the ripple particle, kept because _UpdateMoveSpeed overwrites
	/// maxEmission every frame.
	/// </summary>
	private float minRippleEmission, maxRippleEmission;
	/// <summary>
	/// Fish position relative to the circle centre, in unscaled path space. Targets and distances
	/// are measured in this space, and Update multiplies it by pathScale only when placing the
	/// transform.
	/// </summary>
	private Vector2 positionOffset;
	public FishFightParam.Param fightParam;
	private FishingPoint point;
	private Character cat;
	private CharacterState_Fishing2 fishingCat;
	private Vector2 catToCircle;
	public Vector2 toPosition;

	[SerializeField]
	private float curveCosineLimit = 0.2f;
	/// <summary>
	/// Level picked by the previous _ResetMoveParam; -1 until the first pick. It prevents two
	/// level-0 moves in a row.
	/// </summary>
	private int beforeLevel = -1;
	[SerializeField]
	private int loopCount = 20;
	[SerializeField]
	private float maxLimitSpeedFromAngleGap = 0.3f;

	[SerializeField]
	private float maxGapAngle = 30.0f;
	[SerializeField]
	private Vector2 pathScale = new Vector2(0.5f, 0.5f);
	[SerializeField]
	private float moveSpeed = 4.0f;
	[SerializeField]
	private float limitNextMoveDistance = 0.5f;
	[SerializeField]
	private float minMoveSpeedSpan = 0.8f, maxMoveSpeedSpan = 2.0f;
	[SerializeField]
	private float minMoveSpeed = 2.0f, maxMoveSpeed = 6.0f;
	[SerializeField]
	private iTween.EaseType moveEaseType = iTween.EaseType.linear;
	[SerializeField]
	private float minMoveLength = 2.0f;
	[SerializeField]
	private float slowSpeedLimit = 0.1f;
	[SerializeField]
	private float slowSpeedMultiplier = 0.25f;

	[SerializeField]
	private float pullTimer = 2.0f, pullInterval = 2.0f;
	[SerializeField]
	private float catPullPowerMultipier = 2.0f;
	[SerializeField]
	private float rotateLimit = 180.0f;
	private float moveSpeedSpanUpdateTimer;
	[SerializeField]
	private float moveSpeedSpan;
	[SerializeField]
	private ParticleEmitter rippleParticle;
	private float moveTime;
	public float minSpeed;
	private float quickTurnTimer;
	private bool forceQuickTurn;
	[SerializeField]
	private float catPower;

	private FishMover7(){
		int size = 1024;
		cosTable = new float[size];
		sinTable = new float[size];
		for(int i = 0, count = cosTable.Length; i < count; i++){
			float radian = Mathf.PI * 2 * i / size;
			cosTable[i] = Mathf.Cos(radian);
			sinTable[i] = Mathf.Sin(radian);
		}
	}

	void Awake(){
		fish = GetComponent<Fish>();
		lookToFront = GetComponent<LookToFront>();
		minRippleEmission = rippleParticle.minEmission;
		maxRippleEmission = rippleParticle.maxEmission;
	}

	/// <summary>
	/// Order matters here: the position is normalised before positionOffset is captured, the fish's
	/// base speeds are loaded before _SetFightParam adds the rod's offsets, and _SetFightParam must
	/// fill Ratio and SumRatio before _ResetMoveParam draws a level.
	/// </summary>
	public void Setup(FishingPoint point, FishingCircleController fishingCircle, string[] fightTypes, Character cat, FishingRod rod){
		this.point = point;
		this.cat = cat;
		fishingCat = cat.GetStateClass<CharacterState_Fishing2>();
		lookToFront.enabled = false;
		circle = fishingCircle;
		fightParam = FishingController.GetFishFightParam(fightTypes[0]);

		_NormalizePosition();
		positionOffset = (Vector2)(transform.position - circle.transform.position);

		Fish fish = GetComponent<Fish>();
		minMoveSpeed = fish.m_FishInfo.MinSpeed;
		maxMoveSpeed = fish.m_FishInfo.MaxSpeed;
		_SetFightParam(rod);

		_ResetMoveParam();
		catToCircle = ((Vector2)(circle.transform.position - cat.transform.position)).normalized;
	}

	/// <summary>
	/// Ties local z to local y plus the point's zOffset, so depth follows vertical position on the
	/// water.
	/// </summary>
	private void _NormalizePosition(){
		Vector3 localPosition = transform.localPosition;
		localPosition.z = localPosition.y + this.point.zOffset;
		transform.localPosition = localPosition;
	}

	/// <summary>
	/// Chooses a new toPosition. collideBlock asks for a target that heads back inward, away from
	/// the fish's current outward direction.
	/// </summary>
	private void _ResetMoveParam(bool collideBlock = false){
		Vector2 tmpPosition = Vector2.zero;
		Vector2 forward = (Vector2)(transform.localRotation * Vector2.up);
		bool skipCheckDodge = false;
		int level;
		{
			do{
				level = 0;
				// Weighted pick: subtract each ratio until the remainder falls inside one. For
				// example, Ratio {2,3,5} and rand 4 gives 4≥2, so the remainder is 2 and the level
				// is 1; 2<3 stops there.
				for(int rand = Random.Range(0, fightParam.SumRatio); rand >= fightParam.Ratio[level]; rand -= fightParam.Ratio[level], level++){
				}
			}while(beforeLevel == 0 && level == 0);
			// The centre-dodge check is skipped when moving to or from the centre, since such a
			// path must cross it.
			skipCheckDodge = beforeLevel == 0 || level == 0;
			beforeLevel = level;
		}

		float radiusScale = 0;
		if(level > 0){
			// Level 0 leaves the radius at 0, so the target is the circle centre. Level n uses
			// ring n-1 plus offsetRadiusScale.
			radiusScale = circle.GetRadius(level - 1) + offsetRadiusScale;
		}
		radiusScale *= fightParam.MoveRadiusScale;
		Vector2 beforePosition = positionOffset;
		Vector2 beforeDirection = beforePosition.normalized;

		for(int loop = 0; loop < loopCount; loop++){
			{
				int tableIndex = Random.Range(0, cosTable.Length);
				// Candidate on an ellipse whose vertical radius is half the horizontal one.
				tmpPosition = new Vector2(cosTable[tableIndex], sinTable[tableIndex] * 0.5f) * radiusScale;
			}
			Vector2 toVector = tmpPosition - beforePosition;
			// This holds the plain length, so the dot tests below compare cosines: dot > k·length
			// means cos(angle) > k.
			float toSqrMagnitude = toVector.magnitude;

			// After a collision, accept only moves whose direction has cosine at most -0.3 against
			// the fish's outward direction from the centre.
			if(collideBlock && Vector2.Dot(beforeDirection, toVector) > -0.3f * toSqrMagnitude){
				continue;
			}
			if(toSqrMagnitude < minMoveLength){
				continue;
			}

			// Normally a candidate must lie within the forward cone where the cosine exceeds
			// curveCosineLimit. If all loopCount tries fail, the last candidate is used anyway.
			if(collideBlock || Vector2.Dot(forward, toVector) > curveCosineLimit * toSqrMagnitude){
				if(!skipCheckDodge && Random.value <= fightParam.DodgeCenter && _IsThroughCenter(tmpPosition, beforePosition)){
					continue;
				}
				break;
			}
		}

		this.toPosition = tmpPosition;
	}

	/// <summary>
	/// Restores the ellipse to a circle by doubling y. It reports whether the centre lies ahead on
	/// the line from b toward a, closer to that line than the innermost ring's radius. The cross
	/// product gives that perpendicular distance.
	/// </summary>
	private bool _IsThroughCenter(Vector2 a, Vector2 b){
		a = Vector2.Scale(a, new Vector2(1, 2));
		b = Vector2.Scale(b, new Vector2(1, 2));
		Vector2 rayDir = (a - b).normalized;
		Vector2 toVector = -b;
		return Vector2.Dot(rayDir, toVector) > 0 &&
			Mathf.Abs(rayDir.x * toVector.y - rayDir.y * toVector.x) < circle.GetRadius(0);
	}

	/// <summary>
	/// Adds the rod's ratios to the fish's ratios with a floor of 1, so every level stays
	/// selectable and SumRatio equals their total. For example, a fish ratio of 2 plus a rod ratio
	/// of -5 gives 1.
	/// </summary>
	private void _SetFightParam(FishingRod rod){
		int sum = 0;
		FishingRodParam.Param param = rod.param;
		for(int i = 0; i < rod.param.Ratio.Length; i++){
			int ratio = param.Ratio[i] + fightParam.Ratio[i];
			ratio = Mathf.Max(ratio, 1);
			fightParam.Ratio[i] = ratio;
			sum += ratio;
		}
		fightParam.SumRatio = sum;
		fightParam.DodgeCenter += param.DodgeCenter;
		fightParam.MinSpeedOffset += param.MinSpeedOffset;
		fightParam.MoveRadiusScale *= param.MoveRadiusScale;

		minMoveSpeed = Mathf.Max(minMoveSpeed + param.MinSpeed, FishingController.sInstance.LimitMinSpeed);
		maxMoveSpeed = Mathf.Max(maxMoveSpeed + param.MaxSpeed, FishingController.sInstance.LimitMaxSpeed);
	}

	/// <summary>
	/// rate is a triangle wave over moveSpeedSpan: with a span of 2, moveTime 0.5 gives 0.5, 1.0
	/// gives 1, and 1.5 gives 0.5 again.
	/// </summary>
	private void _UpdateMoveSpeed(){
		moveSpeedSpanUpdateTimer -= Time.deltaTime;
		if(moveSpeedSpanUpdateTimer < 0){
			moveSpeedSpan = Random.Range(minMoveSpeedSpan, maxMoveSpeedSpan);
			moveSpeedSpanUpdateTimer = moveSpeedSpan;
		}
		float rate;
		if(moveSpeedSpan != 0){
			moveTime = (moveTime + Time.deltaTime) % moveSpeedSpan;
			rate = moveTime / moveSpeedSpan;
		}else{
			moveTime = 0;
			rate = 0;
		}
		rate *= 2;
		if(rate > 1){
			rate = 2 - rate;
		}
		// The speed floor falls from maxMoveSpeed at the centre to minMoveSpeed at the outer
		// radius, shifted by MinSpeedOffset.
		minSpeed = Mathf.Lerp(maxMoveSpeed, minMoveSpeed, Mathf.Clamp01(positionOffset.magnitude / circle.GetMaxRadius() + fightParam.MinSpeedOffset));
		moveSpeed = Tween.GetEasingFunction(moveEaseType)(minSpeed, maxMoveSpeed, rate);

		rippleParticle.maxEmission = Mathf.Lerp(minRippleEmission, maxRippleEmission, rate);
	}

	void Update(){
		_UpdateMoveSpeed();

		float deltaTime = Time.deltaTime;
		pullTimer -= deltaTime;
		quickTurnTimer -= deltaTime;
		if(moveSpeed < slowSpeedLimit){
			deltaTime *= slowSpeedMultiplier;
		}

		float catPowerOffset = catPower;
		// The rod is pulled while the cat is already pulling, or once pullTimer expires while the
		// fish faces the cat's direction away from the circle (cosine over 0.9). A pull doubles
		// the drag toward the cat by catPullPowerMultipier.
		if(fishingCat.IsPulling() ||
				(pullTimer < 0 && !fishingCat.IsPulling() && Vector2.Dot((Vector2)(transform.rotation * Vector2.up), catToCircle) > 0.9f)){
			fishingCat.PullFishingRod();
			pullTimer = pullInterval;
			catPowerOffset *= catPullPowerMultipier;
		}

		float limitAngle = rotateLimit;
		// A quick turn multiplies the turn limit by 10 for one frame. It happens after a
		// collision, or every QuickTurnFreq seconds while speed is above the midpoint of the min
		// and max speeds.
		if(forceQuickTurn || (quickTurnTimer < 0 && moveSpeed > (minMoveSpeed + maxMoveSpeed) * 0.5f)){
			quickTurnTimer = fightParam.QuickTurnFreq;
			limitAngle *= 10;
			forceQuickTurn = false;
		}

		if((positionOffset-toPosition).sqrMagnitude < limitNextMoveDistance * limitNextMoveDistance){
			_ResetMoveParam();
		}

		// The frame is split into four substeps so the turn and the movement interleave and the
		// path curves smoothly.
		int loop = 4;
		deltaTime /= loop;
		Vector2 totalMove = Vector2.zero;
		Quaternion quaternion = transform.localRotation;
		float angle = quaternion.eulerAngles.z;
		float totalSpeed = 0;
		for(int count = 0; count < loop; count++){
			Vector2 to = toPosition - positionOffset;
			// Heading in degrees, 0 = up, counter-clockwise. It is shifted by 360 so the gap to
			// the current angle is at most 180, and the fish turns the short way.
			float toAngle = (Mathf.Atan2(-to.x, to.y) * Mathf.Rad2Deg + 360) % 360;
			if(Mathf.Abs(toAngle - angle) > 180.0f){
				toAngle += Mathf.Sign(toAngle - angle) * -360.0f;
			}
			float speed = moveSpeed * deltaTime;
			// The turn allowance scales with the distance moved: limitAngle degrees per unit.
			float clampAngle = speed * limitAngle;
			float rotateAngle = Mathf.Clamp(toAngle, angle - clampAngle, angle + clampAngle);
			float gapAngle = Mathf.Abs(rotateAngle - toAngle);
			quaternion = Quaternion.Euler(0, 0, rotateAngle);
			// A large remaining turn slows the fish. For example, a gap of 15 with maxGapAngle 30
			// and maxLimitSpeedFromAngleGap 0.3 gives a factor of 1 - 0.5·0.3 = 0.85.
			float speedMultiplierWithGapAngle = 1.0f - (Mathf.Min(gapAngle, maxGapAngle) / maxGapAngle) * maxLimitSpeedFromAngleGap;
			totalSpeed += speed * speedMultiplierWithGapAngle;
			Vector2 moveVector = (Vector2)(quaternion * Vector2.up) * (speed * speedMultiplierWithGapAngle);
			positionOffset += moveVector;
			totalMove += moveVector;
			angle = rotateAngle;
		}

		// ----- 猫に向けて動作 -----

		Vector2 catDirection = (Vector2)(cat.transform.position - circle.transform.position) - positionOffset;
		// deltaTime is still the per-substep value here, so the drag toward the cat covers a
		// quarter of the frame time.
		positionOffset += (catDirection).normalized * (catPowerOffset * deltaTime);

		transform.position = circle.transform.position + (Vector3)Vector2.Scale(positionOffset, pathScale);
		transform.localRotation = quaternion;
		_NormalizePosition();
	}

	/// <summary>
	/// Forces a quick turn on the next Update and picks a target heading inward.
	/// </summary>
	public void CollideBlock(){
		forceQuickTurn = true;
		_ResetMoveParam(true);
	}
}

/*
 * A water drop particle driven by a RippleManager, which supplies its random settings and takes it
 * back through Release. Setup picks a lifetime, a start offset scaled and rotated by the manager's
 * transform, a start velocity and a scale range, then draws the first frame. Each later frame
 * applies gravity and moves the drop. It also turns the drop to face its direction of travel and
 * blends color and scale by the share of lifetime used.
 */
using UnityEngine;

public class Drop : MonoBehaviour
{
	[SerializeField]
	private exSprite sprite;
	private Vector3 beforePosition = Vector3.zero;

	private float t;
	private float lifeTime;
	private float beginScale;
	private float lastScale;
	private Vector3 basePosition;
	private Vector3 position;
	private Vector3 speed;
	private RippleManager manager;
	private Vector2 baseScale;

	void Awake()
	{
		baseScale = sprite.scale;
	}

	public void Setup(RippleManager manager)
	{
		this.manager = manager;
		t = 0f;
		lifeTime = Random.Range(manager.minLifeTime, manager.maxLifeTime);
		basePosition = manager.transform.position;
		position = new Vector3(Random.Range(-manager.beginPositionX, manager.beginPositionX) + manager.beginPositionOffsetX,
					Random.Range(-manager.beginPositionY, manager.beginPositionY) + manager.beginPositionOffsetY, 0);
		// スケールを設定
		position = Vector3.Scale(position, manager.transform.lossyScale);

		var rot = manager.transform.rotation;
		speed = rot * manager.speed + Random.insideUnitSphere * manager.randomRange;
		position = rot * position;

		// The sign of the y scale follows the sign of speed.x, so the sprite is mirrored
		// vertically while it moves to the left.
		baseScale.y = Mathf.Sign(speed.x) > 0 ? Mathf.Abs(baseScale.y) : -Mathf.Abs(baseScale.y);
		beginScale = Random.Range(manager.minFirstScale, manager.maxFirstScale);
		lastScale = beginScale * manager.lastScale;

		// The previous position is set one velocity step behind the base point, so the first
		// rotation already has a direction.
		beforePosition = basePosition - manager.worldRotate * speed;

		// A zero time step shows the start color, scale and position without moving the drop.
		_Update(0,0);
	}

	private void _Update(float dt, float a)
	{
		var color = Color.Lerp(manager.beginColor, manager.endColor, a);
		sprite.scale = baseScale * Mathf.Lerp(beginScale, lastScale, a);
		sprite.color = color;
		speed += manager.gravity * dt;
		position += speed * dt;
		transform.position = basePosition + manager.worldRotate * position;

		// Converting to Vector2 drops the z part, so the rotation only turns the sprite within the
		// plane.
		Vector2 v = transform.position - beforePosition;
		transform.rotation = Quaternion.FromToRotation(Vector3.right, v);
		beforePosition = transform.position;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		t += dt;

		if (t > lifeTime)
		{
			manager.Release(this);
			return;
		}
		_Update(dt, t / lifeTime);
	}
}

/*
 * Drives a choppable tree on the map. SetChopAction makes Update swing the trunk sprite's
 * horizontal shear back and forth with shrinking amplitude. SetFallsDownAction makes Update rotate
 * the trunk toward ±80 degrees with accelerating progress while dust emitters start. When the fall
 * completes, the map cell is marked removed, experience stars and the timber pickup are spawned,
 * and after one second all sprites fade until the object destroys itself. m_Timber is assigned
 * only in DestroyReserve, and the end of the fall reads it.
 */
using UnityEngine;
using System.Collections;

public class ObstacleTreeManager : MonoBehaviour {
	public exSprite m_Root;
	public exSprite m_Shadow;
	public exSprite m_ThisSprite;
	public ParticleEmitter m_CloudOfDustForward;
	public ParticleEmitter m_CloudOfDustBack;
	public GameObject m_StarSpawnPoint;

	public ExplorerTimber m_ExplorerTimberPrefab;

	private float m_ShakeRate = 10.0f;

	/// <summary>
	/// Timber drop item and count, assigned in DestroyReserve and read when the fall finishes.
	/// </summary>
	private Pair<ItemList,int> m_Timber;

	private bool m_ChopAnimaFlag = false;
	private float m_ChopAnimaDeltaTime = 0.0f;
	private float m_ToShear = 0.0f;
	private float m_TurnVal = 0.0f;
	private float m_AttenuationVal = 0.0f;

	private bool m_FallsDownAnimaFlag = false;
	private float m_FallsDownAnimaDeltaTime = 0.0f;
	private float m_ToAngle = 0.0f;
	private bool m_OppositeFlag = false;
	private bool m_AlphaFlag = false;

	private bool m_RightFlag = false;
	private float m_ShakeDeltaTime;
	private Vector2 m_ShakeFromShear;
	private Vector2 m_ShakeToShear;

	// Use this for initialization
	void Start () {
		m_ShakeRate		= 10.0f;
	}

	/// <summary>
	/// Marks the map cell with the tree type and adds the timber to the player's item count at
	/// once. The later pickup animation is started with this same pair.
	/// </summary>
	public void DestroyReserve () {
		MapController.SetObjectType(GetComponent<ObjectManager>().m_MapId, 1, ItemTable.ItemID.EXPLORERTREE, GetComponent<ObjectManager>());
		m_Timber = new Pair<ItemList, int>(ItemList.EXPLORERTIMBER, ExplorerParameterSettings.DROP_TIMBER_COUNT);
		if (m_Timber.Value > 0) {
			PlayerController.AddItemCount(m_Timber.Key, m_Timber.Value);
		}
	}

	// Update is called once per frame
	void Update () {
		if (m_ChopAnimaFlag == true) {
			ChopAction();
			// Clamps progress to 1 so the equality test below catches the end of each swing even
			// when a frame step overshoots.
			if (m_ChopAnimaDeltaTime > 1.0f) {
				m_ChopAnimaDeltaTime = 1.0f;
			}
			// At the end of a swing, direction reverses and amplitude is multiplied by 0.9.
			// Starting at 0.02, it is 0.0106 after six swings and 0.0096 after seven, so the
			// seventh swing ends the wobble and shear resets to zero.
			if (m_ChopAnimaDeltaTime == 1.0f) {
				m_ChopAnimaDeltaTime = 0.0f;
				m_TurnVal *= -1;
				m_ToShear *= m_AttenuationVal;

				if (m_ToShear < 0.01f) {
					m_ChopAnimaFlag = false;
					m_ThisSprite.shear = new Vector2(0.0f, 0.0f);
				}
			}
		}
		if (m_FallsDownAnimaFlag == true) {
			// Speed is scaled by m_AttenuationVal, which FallsDownAction raises by 10% every frame
			// from 0.05, so the fall starts slowly and accelerates.
			m_FallsDownAnimaDeltaTime += Time.deltaTime * m_AttenuationVal;
			// Dust emission starts once the fall is 10% through; the emitter objects are activated
			// past 60%.
			if (m_FallsDownAnimaDeltaTime > 0.1f && !m_CloudOfDustForward.emit) {
				m_CloudOfDustForward.emit = true;
                m_CloudOfDustBack.emit = true;
			}
			if (m_FallsDownAnimaDeltaTime > 0.6f) {
				m_CloudOfDustForward.gameObject.SetActive(true);
				m_CloudOfDustBack.gameObject.SetActive(true);
            }
			if (m_FallsDownAnimaDeltaTime > 1.0f) {
				m_FallsDownAnimaDeltaTime = 1.0f;
			}
			FallsDownAction();
			// Runs once per fall because the flag is cleared here. The map cell is marked removed
			// only if an ObjectManager is present.
			if (m_FallsDownAnimaDeltaTime == 1.0f) {
				m_FallsDownAnimaDeltaTime = 0.0f;
				m_FallsDownAnimaFlag = false;
				StartCoroutine(CreateExpStar());
				m_CloudOfDustForward.emit = false;
                m_CloudOfDustBack.emit = false;
				int id = 0;
				ObjectManager om = GetComponent<ObjectManager>();
				if (om != null) {
					id = om.m_MapId;
					MapController.SetObjectType (id, 1, ItemTable.ItemID.REMOVED, om);
				}
				if (m_Timber.Value > 0) {
					StartCoroutine(_AutoGetTimberAnimation(m_Timber));
				}
				StartCoroutine(Destroy());
			}
		}
		if (m_AlphaFlag == true) {
			AlphaAttenuation();
		}
	}

	/// <summary>
	/// Restarts the wobble with amplitude 0.02, direction +1 and decay 0.9 per swing. A call
	/// mid-wobble resets the amplitude rather than stacking on it.
	/// </summary>
	public void SetChopAction () {
		m_ChopAnimaDeltaTime = 0.0f;
		m_ToShear = 0.02f;
		m_TurnVal = 1.0f;
		m_AttenuationVal = 0.9f;
		m_ChopAnimaFlag = true;
	}

	void ChopAction () {
		// Progress grows 100 per second, so at 60 frames per second one step is about 1.67. The
		// swing reaches its target within one frame, and the shear flips sign each frame.
		m_ChopAnimaDeltaTime += Time.deltaTime * 100.0f;
		m_ThisSprite.shear = new Vector2(Mathf.Lerp(m_ThisSprite.shear.x, m_ToShear * m_TurnVal, m_ChopAnimaDeltaTime), m_ThisSprite.shear.y);
	}

	/// <summary>
	/// True tips the tree to +80 degrees, false to -80. m_AttenuationVal is reused as the fall's
	/// speed factor, replacing the chop's 0.9.
	/// </summary>
	public void SetFallsDownAction (bool oppositeFlag) {
		m_OppositeFlag = oppositeFlag;
		m_FallsDownAnimaFlag = true;
		m_AttenuationVal = 0.05f;
		if (oppositeFlag) {
			m_ToAngle = 80.0f;
		} else {
			m_ToAngle = -80.0f;
		}
	}

	void FallsDownAction () {
		m_ThisSprite.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(m_ThisSprite.transform.localRotation.z, m_ToAngle, m_FallsDownAnimaDeltaTime));
		// Root and shadow are reset to zero world rotation every frame so only the trunk appears
		// to tip.
		m_Root.transform.rotation = Quaternion.Euler(0, 0, 0);
		m_Shadow.transform.rotation = Quaternion.Euler(0, 0, 0);
		m_AttenuationVal *= 1.1f;
	}

	void AlphaAttenuation () {
		// Alpha moves 10% of the way to zero each frame; from 1.0 it is 0.0108 after 43 frames and
		// 0.0097 after 44, when the object is destroyed. Root and shadow copy the trunk's
		// already-faded color and fade it one step further.
		m_ThisSprite.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0.0f, 0.1f));
		m_Root.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0.0f, 0.1f));
		m_Shadow.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0.0f, 0.1f));
		if (m_ThisSprite.color.a < 0.01f) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Spawns five experience stars at the spawn point, 0.1 s apart.
	/// </summary>
	IEnumerator CreateExpStar() {
		for(int i = 0; i < 5; i++){
			yield return new WaitForSeconds(0.1f);
			GameController.CreateExpStar(m_StarSpawnPoint, ItemList.TREE1);
		}
	}

	/// <summary>
	/// Waits one second after the fall, then turns on the per-frame fade in Update.
	/// </summary>
	IEnumerator Destroy () {
		yield return new WaitForSeconds(1.0f);
		m_AlphaFlag = true;
	}

	void ShakeAnimation () {
		m_ThisSprite.shear	= Vector2.Lerp(m_ShakeFromShear, m_ShakeToShear, m_ShakeDeltaTime);
	}

	/// <summary>
	/// Spawns the timber pickup at the tree's position with the drop's item and count.
	/// </summary>
	IEnumerator _AutoGetTimberAnimation (Pair<ItemList,int> timber) {
		ExplorerTimber timberObject = (ExplorerTimber)Instantiate(m_ExplorerTimberPrefab);
		timberObject.transform.position = transform.position;
		timberObject.transform.localScale = Vector3.one;
		timberObject.gameObject.SetActive(true);
		timberObject.SetItem(timber.Key, timber.Value);

		timberObject.StartToShutterAnimation(timber);

		yield return new WaitForSeconds(0.2f);
	}
}

/*
 * Reuses AnimalAction's state switching for a beehive but replaces its behaviour. Hungry shows
 * three bees playing hungry clips over an empty box, and growing shows only bee B over a full box.
 * The start overrides do not call the base, and the update and end overrides are empty, so the
 * hive never walks, never pauses and never takes a move point.
 */
using UnityEngine;

/// <summary>
/// 飼料置いていれば成長 置いていなければ空腹 
/// </summary>
public class Bee : AnimalAction 
{

	private exSprite m_Honey;
	private exSpriteAnimation m_Bee_A;
	private exSpriteAnimation m_Bee_B;
	private exSpriteAnimation m_Bee_C;


	protected override void Awake() 
	{
		base.Awake();
		
		// Children named Honey, BEE_A, BEE_B and BEE_C must exist.
		m_Honey = transform.FindChild("Honey").GetComponent<exSprite>();
		m_Bee_A = transform.FindChild("BEE_A").GetComponent<exSpriteAnimation>();
		m_Bee_B = transform.FindChild("BEE_B").GetComponent<exSpriteAnimation>();
		m_Bee_C = transform.FindChild("BEE_C").GetComponent<exSpriteAnimation>();
	}

	// Hungry
	protected override void StartHungry()
	{
		m_Honey.gameObject.SetActive(false);
		m_Bee_A.gameObject.SetActive(true);
		m_Bee_B.gameObject.SetActive(true);
		m_Bee_C.gameObject.SetActive(true);
		
		m_Bee_A.Play("bee_a_hungry");
		m_Bee_B.Play("bee_b_hungry");
		m_Bee_C.Play("bee_c_hungry");

        sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("bee_box_empty"), false);
    }

	protected override void StartWalk()
	{
		m_Honey.gameObject.SetActive(false);
		m_Bee_A.gameObject.SetActive(false);
		m_Bee_B.gameObject.SetActive(true);
		m_Bee_C.gameObject.SetActive(false);
		
		m_Bee_B.Play("bee_b_walk");
		
        sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("bee_box"), false);
	}
	
	protected override void EndHungry() {}
	protected override void EndWalk() {}
	protected override void UpdateHungry(){}
	protected override void UpdateWalk(){}
}

/*
 * Runs a flower that one character at a time can water. A single used flag covers the whole
 * flower, so every entry point reports busy together. IsUsable first rolls against
 * wateringParsent. It then takes the first entry point near the character, marks the flower used
 * and returns the matching watering point. Finish clears the flag.
 */
using UnityEngine;
using System;

public class Flower : DecopartsManager {
	private bool used;
	[SerializeField] public float wateringParsent = 0.5f;
	/// <summary>
	/// By default there are two entry points at x = -2 and 2, each paired by index with a watering
	/// point at x = -1.6 and 1.6.
	/// </summary>
	[SerializeField] public Vector3[] entryPoints     = new Vector3[]{new Vector3(-2, 1, -0.01f), new Vector3(2, 1, -0.01f)};
	[SerializeField] public Vector3[] wateringPoints  = new Vector3[]{new Vector3(-1.6f, 1, -0.01f), new Vector3(1.6f, 1, -0.01f)};

	protected override void Awake() {
		base.Awake();
		this.used  = false;
	}
	
	public override bool IsBusy() {
		return this.used;
	}
	
	public override bool IsAllBusy() {
		return this.used;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return IsAllBusy ();
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(this.entryPoints);
	}

	public void Finish() {
		this.used = false;
	}

    protected override Param IsUsable(Character chara) {
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        if(this.used) {
            return null;
        }
		
		// Random.value is in 0 to 1, so with 0.5 about half of the calls go on. The roll comes
		// before the distance check, so a nearby character can still be refused on a given call.
		if(UnityEngine.Random.value > this.wateringParsent) {
			return null;
		}
			
		for(int i = 0; i < this.entryPoints.Length; ++i) {
			Vector3 entryPoint2 = RevisionTurn(this.entryPoints[i]);

			if((entryPoint2 - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
				
			// Marking used before returning keeps a second character from being accepted until
			// Finish.
			this.used = true;

            RoutineParam rp = new RoutineParam();
			rp.wateringPoint       = RevisionTurn(this.wateringPoints[i]);
			rp.entryPoint          = entryPoint2;
			
			return CreateParam(CharacterState.Decoparts_Flower, rp);
		}
			
		return null;
	}

	public class RoutineParam {
		public Vector3  entryPoint;
		public Vector3  wateringPoint;
	}
}

/*
 * Moves a marker through a sequence of positions as a booth scores. Awake reads the local
 * positions of children named Target0, Target1 and so on. Update places this object at the
 * position indexed by the success container's child count, holding at the last position once the
 * count passes the end of the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallTossGameTarget : MonoBehaviour {

	[SerializeField]
	private BallTossGame m_Decoparts;	// 参照して色からTargetを出す

	[SerializeField]
	private List<Vector3> m_Poses = new List<Vector3>();

	private Transform m_CachedTranf;

	private void Awake() {
		m_Poses = new List<Vector3>();
		for(int i = 0; i < transform.childCount; i++) {
			m_Poses.Add(transform.FindChild("Target" + i).localPosition);
		}
	}

	private void Update() {
		if(m_CachedTranf == null) {
			m_CachedTranf = this.transform;
		}
		if(m_Decoparts.m_SuccessBallPool == null) {
			m_CachedTranf.localPosition = m_Poses[0];
			return;
		}
		if (m_Decoparts.m_SuccessBallPool.transform.childCount < m_Poses.Count) {
			m_CachedTranf.localPosition = m_Poses[ m_Decoparts.m_SuccessBallPool.transform.childCount ];
		} else {
			m_CachedTranf.localPosition = m_Poses[ m_Poses.Count - 1 ];
		}
	}
}

/*
 * Plays "FlashAnimation" each frame with probability m_RandomValue, so 0.01 gives about once per
 * hundred frames.
 */
using UnityEngine;
using System;

public class FlashAnimationController : MonoBehaviour {
    public float m_RandomValue;

	void Start () {
	}
	
	void Update () {
        if (UnityEngine.Random.value < m_RandomValue) { base.animation.Play("FlashAnimation"); }
	}
}

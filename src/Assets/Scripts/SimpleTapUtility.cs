/*
 * Tracks which SimpleTapObject colliders the first touch is over, using a ray from each registered
 * camera. Each CheckTouch call sends TouchStart to newly hit objects, Touching to objects still
 * hit and TouchEnd to objects no longer hit, so one call per frame gives per-frame events once
 * cameras are added.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleTapUtility {

	public delegate void TapDelegate(UnityEngine.GameObject obj);
	public event TapDelegate OnTapBegin;
	public event TapDelegate OnTapEnd;

	public bool					EnabledTap = true;

	private List<UnityEngine.Camera>		cameras = new List<Camera>();
	private List<SimpleTapObject>	touchingObject = new List<SimpleTapObject>();
	private Vector3					prevPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	private TouchPhase				prevPhase = TouchPhase.Ended;

	public void AddCamera(Camera camera) {
		if(camera == null) {
			return;
		}

		cameras.Add(camera);
	}

	private bool _Tap(out Vector3 outPos , out TouchPhase outPhase) {
		TouchPhase tphase = TouchPhase.Canceled;
		Vector3 vpos = Vector3.zero;
		bool b = true;

		if(Input.touchCount > 0) {
			tphase = Input.GetTouch(0).phase;
			vpos = Input.GetTouch(0).position;
		} else {
			b = false;
		}

		outPos = vpos;
		outPhase = tphase;

		prevPhase = tphase;

		return b;
	}


	public void CheckTouch() {
		// While tapping is disabled, tracked objects get no end event and stay tracked.
		if(!EnabledTap) {
			return;
		}

		Vector3 pos;
		TouchPhase phase;
		var hitCross = new List<SimpleTapObject>();

		//タップしてる場合
		if(_Tap (out pos, out phase)) {
			// An ending or cancelled touch leaves hitCross empty, so every tracked object gets
			// TouchEnd below.
			if(phase != TouchPhase.Ended && phase != TouchPhase.Canceled){
				foreach(var camera in cameras) {
					if(camera == null) {
						continue;
					}

					//Rayを飛ばす
					var ray = camera.ScreenPointToRay(pos);
					var hits = Physics.RaycastAll(ray);
					foreach(var hit in hits){
						var g	 = hit.collider.gameObject;
						var simpleTapObject = g.GetComponent<SimpleTapObject>();

						//チェック対象じゃないものは無視
						if(simpleTapObject == null){
							continue;
						}

						hitCross.Add(simpleTapObject);
					}
				}
			}
		}

		//だめなものを除外する
		var nexts = new List<SimpleTapObject>();
		foreach(var obj in touchingObject) {
			if(obj == null) {
				continue;
			}

			int no = hitCross.IndexOf(obj);
			if(no != -1) {

				obj.Touching();
				// Removing the match leaves hitCross holding only objects that were not touched
				// before.
				hitCross.RemoveAt(no);
			}else{
				//end
				obj.TouchEnd();

				//リストから外す
				nexts.Add(obj);
			}
		}

		// Also drops one null entry, which the loop above skipped.
		nexts.Add(null);
		foreach(var obj in nexts) {
			touchingObject.Remove(obj);
		}


		foreach(var obj in hitCross){
			if(obj == null) {
				continue;
			}

			obj.TouchStart();
			touchingObject.Add(obj);
		}
	}
}

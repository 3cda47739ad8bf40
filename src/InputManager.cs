/*
 * Wraps Unity's Input and Physics calls so callers can ask which colliders lie under touches or
 * the mouse. A screen position becomes a ray from the given camera, and the first physics hit
 * within 10000 units is reported. The multi-touch helpers loop over touch indices and call the
 * single-touch helpers for each one. When GConst.IsTouch is false, touchCount folds the mouse
 * buttons into one pseudo-touch, and the button-state helpers return integer codes instead of
 * booleans.
 */
using UnityEngine;

public class InputManager : MonoBehaviour{
	/// <summary>
	/// Pairs a collider with the index of the touch that hit it; nothing in this file fills it.
	/// </summary>
	public struct CollIdPair{
		public Collider col;
		public int touchId;
	}
	
	static public int touchCount{
		get{
			if( GConst.IsTouch){
				return Input.touchCount;
			} else { // computer
				// Counting GetMouseButtonUp(0) keeps the count at 1 on the frame the left button
				// is released, when GetMouseButton(0) is already false, so the release still reads
				// as a touch.
				if( Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButtonUp(0) ) return 1;
				return 0;
			}
		}
	}

	
	static public Collider GetHitCollider( Vector2 screenPosition, Camera currentCamera ){
		Ray ray = currentCamera.ScreenPointToRay(screenPosition);
		
		Debug.DrawLine(ray.origin, ray.direction * 10);
		RaycastHit hit;
		
		// Only the nearest collider along the ray is returned; a miss within 10000 units gives
		// null.
		if (Physics.Raycast(ray, out hit, 10000)){
			return hit.collider;	
		}
			
		return null;
	}
	
	static public Collider GetSingleTouchCollider(Camera camera, int touchId){
		// This checks only that some touch exists, so touchId must still be below
		// Input.touchCount.
		if(Input.touchCount>0){
			return GetHitCollider(Input.GetTouch(touchId).position,camera);
		}
		return null;
	}
	
	static public Collider GetSingleTouchColliderBegin(Camera camera, int touchId){
		if(Input.touchCount>0){
			if(Input.GetTouch(touchId).phase == TouchPhase.Began){
				return GetHitCollider(Input.GetTouch(touchId).position,camera);
			}
		}
		return null;
	}
	
	static public int MouseButtonState(){
		// The codes are -1 when GConst.IsPcMac is false and 0 when no checked button is held.
		// Otherwise the code is 1, 2 or 3 for the first of buttons 0, 1 or 3 found held.
		int value = -1;
		if( GConst.IsPcMac ){
			if( Input.GetMouseButton(0) )value = 1;
			else if(Input.GetMouseButton(1) )value = 2;
			else if(Input.GetMouseButton(3) )value = 3;
			else value = 0;
		}
		return value;
	}

	static public int MouseButtonStateBegin(){
		int value = -1;
		if( GConst.IsPcMac ){
			if( Input.GetMouseButtonDown(0) ) value = 1;
			else if(Input.GetMouseButtonDown(1) )value = 2;
			else if(Input.GetMouseButtonDown(3) )value = 3;
			else value = 0;
		}
		return value;
	}
	
	static public Collider[] GetMultiTouchColliders(Camera camera){
		// The array has at least three slots, and hits are packed from index 0, so trailing slots
		// stay null. For example, if touches 0 and 2 hit and touch 1 misses, the result is [col0,
		// col2, null].
		Collider[] colliders = new Collider[Mathf.Max(3, Input.touchCount)];
		
		int touchCount = Input.touchCount;
		int indexCounter = 0;
		
		for(int i = 0; i < touchCount; i++){
			Collider col = GetSingleTouchCollider(camera, i);
			if( col != null ){
				colliders[indexCounter] = col;
				indexCounter++;
			}
		}
		
		return colliders;
	}
	
	static public Collider[] GetMultiTouchCollidersBegin(Camera camera){
		Collider[] colliders = new Collider[Mathf.Max(3, Input.touchCount)];
		
		int touchCount = Input.touchCount;
		int indexCounter = 0;
		
		for(int i = 0; i < touchCount; i++){
			Collider col = GetSingleTouchColliderBegin(camera, i);
			if( col != null ){
				colliders[indexCounter] = col;
				indexCounter++;
			}
		}
		
		return colliders;
	}
	
	static public Vector2[] Touchpositions(){
		int touchCount = Input.touchCount;
		
		Vector2[] touchPositions = new Vector2[touchCount];
				
		for( int i = 0; i < touchCount; i++){
			touchPositions[i] = Input.touches[i].position;
		}
		
		return touchPositions;
	}
	
	static public Vector2[] TouchBeginPositions(){
		int touchCount = Input.touchCount;
	
		// Positions stay aligned with touch indices. Touches not in the Began phase get (-1, -1)
		// as a marker rather than being dropped.
		Vector2[] touchPositions = new Vector2[touchCount];
				
		for( int i = 0; i < touchCount; i++){
			if(Input.touches[i].phase == TouchPhase.Began ){
				touchPositions[i] = Input.touches[i].position;
			} else {
				touchPositions[i] = new Vector2( -1.0f, -1.0f );
			}
		}
		
		return touchPositions;
	}
	
	static public Rect TranslateButtonPoz(Collider col, Camera cam){
		
		Vector3 minB = col.bounds.min;
		Vector3 maxB = col.bounds.max;
		
		// Both corners are projected at the bounds' centre depth. This yields a Rect whose origin
		// is the lower-left corner in Unity screen space, where y grows upward.
		Vector3 screenMax = cam.WorldToScreenPoint(new Vector3(maxB.x,maxB.y, col.bounds.center.z));
		Vector3 screenMin = cam.WorldToScreenPoint(new Vector3(minB.x,minB.y, col.bounds.center.z));
		
		return new Rect(screenMin.x, screenMin.y, screenMax.x-screenMin.x, screenMax.y - screenMin.y);
		
	}
}

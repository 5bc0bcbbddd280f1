/*
 * Receives NGUI fall-through touches, meaning touches that hit no UI, and reaches all its helpers
 * through one static instance. A press raycasts into the world and forwards press and drag
 * messages to the collider it hits. Otherwise, drags build momentum that Update spends scrolling
 * the world camera along x, bouncing back at the left and right DoorStopper, and drags can also
 * raise swipe callbacks. Static helpers clamp positions into the union of the MovableArea
 * colliders, which must not be empty, and keep nonStackable Draggables layered so lower items get
 * higher layer numbers.
 */
using UnityEngine;

/// <summary>
/// Result of CloseWalkable: canWalk is false when the retries ran out, and position is then the
/// last point tried.
/// </summary>
public struct Walkable{
	public bool canWalk;
	public Vector3 position;

	public Walkable(bool c, Vector3 p){
		canWalk = c;
		position = p;
	}
}

public class TouchBackground : MonoBehaviour {
	public Camera worldCam;
	public DoorStopper left;
	public DoorStopper right;
	Transform CamTrans;
	/// <summary>
	/// By the code: 1 or -1 after rebounding from the right or left stopper; 2 or -2 after the
	/// rebound ended, ignoring drags that push toward that side until a drag goes the other way.
	/// </summary>
	int bounce = 0; //=1 means bounce off left side of screen =-1 otherwise
	/// <summary>
	/// momentum is camera x movement still to be applied, in world units; dragTime is when the last
	/// drag arrived.
	/// </summary>
	float momentum = 0, dragTime = 0;
	Collider touchedObject;
	bool touched 		 = false;
	public bool DragEnabled = true;
	public float CamSpeed = 1;
	public float MaxSpeed = 1;
	/// <summary>
	/// nonStackable item i gets layer draggableMinLayer+i, capped at draggableMaxLayer.
	/// </summary>
	public int topLayer = 10, draggableMinLayer = 10, draggableMaxLayer = 21;
	/// <summary>
	/// Index of the one adjacent pair compared each frame.
	/// </summary>
	int swapIdx = 0; 
	public int layerMask = 1;
	public Collider[] MovableArea = new Collider[0];
	public System.Collections.Generic.List<Draggable> nonStackable = new System.Collections.Generic.List<Draggable>();
	static TouchBackground instance;

	void Awake(){
		instance = this;
	}

	void Start () {
		// Unhandled touches now arrive here as OnPress/OnDrag; GetFallThrough reclaims this after
		// another object took it.
		UICamera.fallThrough = gameObject;
		CamTrans = worldCam.transform;
	}

	public static void GetFallThrough(){
		UICamera.fallThrough = instance.gameObject;
	}


	public static void AddNonStackable(Draggable d){
		// The new item takes the next layer after the listed ones; e.g. min 10 with 3 items gives
		// 13, capped at the max.
		d.InitLayer(Mathf.Min(instance.draggableMinLayer + instance.nonStackable.Count, instance.draggableMaxLayer));
		instance.nonStackable.Add(d);
	}

	public static void RemoveNonStackable(Draggable d){
		instance.nonStackable.Remove(d);
	}

	/// <summary>
	/// Highest top edge across all MovableArea bounds; MinY mirrors this for the lowest bottom
	/// edge.
	/// </summary>
	public static float MaxY{
	    get{
	    		float max = 	instance.MovableArea[0].bounds.max.y;
	    		for(int i=1; i<instance.MovableArea.Length; i++){
					if(instance.MovableArea[i].bounds.max.y > max)
						max = instance.MovableArea[i].bounds.max.y;
	    		}
	    		return max;
	    }
	}

	public static float MinY{
	    get{
	    		float min = 	instance.MovableArea[0].bounds.min.y;
	    		for(int i=1; i<instance.MovableArea.Length; i++){
					if(instance.MovableArea[i].bounds.min.y < min)
						min = instance.MovableArea[i].bounds.min.y;
	    		}
	    		return min;
	    }
	}

	public static int TopLayer{
		get{
			return instance.topLayer;
		}    
	}
	
	/// <summary>
	/// Union of all area bounds, packed in the order (maxX, minX, maxY, minY).
	/// </summary>
	public static Vector4 MovableBound{
		get{
			float maxX = 	instance.MovableArea[0].bounds.max.x;
			float minX = 	instance.MovableArea[0].bounds.min.x;
			float maxY = 	instance.MovableArea[0].bounds.max.y;
			float minY = 	instance.MovableArea[0].bounds.min.y;
    		for(int i=1; i<instance.MovableArea.Length; i++){
				if(instance.MovableArea[i].bounds.max.x > maxX)
					maxX = instance.MovableArea[i].bounds.max.x;
				if(instance.MovableArea[i].bounds.min.x < minX)
					minX = instance.MovableArea[i].bounds.min.x;
				if(instance.MovableArea[i].bounds.max.y > maxY)
					maxY = instance.MovableArea[i].bounds.max.y;
				if(instance.MovableArea[i].bounds.min.y < minY)
					minY = instance.MovableArea[i].bounds.min.y;
    		}
    		return new Vector4(maxX, minX, maxY, minY);
		}
	}

	/// <summary>
	/// Returns obj unchanged when any area's bounds contain it. Otherwise it fires
	/// OutOfBoundTrigger unless ignoreTrigger is set, then moves obj to the nearest bounds point
	/// and beyond it by inwards; e.g. x=12 against an edge at 10 with inwards 0.5 gives 9.5.
	/// Overlap with other items is not checked.
	/// </summary>
	public static Vector3 ClosestMovableCanStack(Draggable nonStack, Vector3 obj, float inwards, bool ignoreTrigger=false){
		foreach(Collider c in instance.MovableArea){
			if(c.bounds.Contains(obj))
				return obj;
		}
		if(!ignoreTrigger) nonStack.OutOfBoundTrigger();

		Collider closest = instance.MovableArea[0];
		Vector3 closestPoint = closest.ClosestPointOnBounds(obj);
		float min = (closestPoint-obj).sqrMagnitude;
		Vector3 p;
		float temp = 0;
		for(int i=1; i<instance.MovableArea.Length; i++){
			p = instance.MovableArea[i].ClosestPointOnBounds(obj);
			if((temp=(p-obj).sqrMagnitude) < min){
				min = temp;
				closestPoint = p;
				closest = instance.MovableArea[i];
			}
		}
		Vector3 go = closestPoint - obj;
		go = obj + go.normalized*(go.magnitude+inwards);
		return go;
	}
		
	/// <summary>
	/// Clamps like ClosestMovableCanStack, then tests a box of this item's collider size at the
	/// result against every other nonStackable item. On overlap it retries from a random offset, at
	/// most ttl times; at ttl 0 it returns the clamped point without the overlap test.
	/// </summary>
	public static Vector3 ClosestMovableNonStack(Draggable nonStack, Vector3 obj, float inwards, int ttl = 8, bool ignoreTrigger=false){
		bool found = false;
		foreach(Collider c in instance.MovableArea){
			if(c.bounds.Contains(obj)){
				found = true;
				break;
			}
		}
		Vector3 go = obj;
		if(!found){
			if(!ignoreTrigger) nonStack.OutOfBoundTrigger();
			Collider closest = instance.MovableArea[0];
			Vector3 closestPoint = closest.ClosestPointOnBounds(obj);
			float min = (closestPoint-obj).sqrMagnitude;
			Vector3 p;
			float temp = 0;
			for(int i=1; i<instance.MovableArea.Length; i++){
				p = instance.MovableArea[i].ClosestPointOnBounds(obj);
				if((temp=(p-obj).sqrMagnitude) < min){
					min = temp;
					closestPoint = p;
					closest = instance.MovableArea[i];
				}
			}
			go = closestPoint - obj;
			go = obj + go.normalized*(go.magnitude+inwards);
		}
		if(ttl == 0)
			return go;

		Bounds nonBounds = new Bounds(go, nonStack.collider.bounds.size);
		foreach(Draggable nsDrgg in instance.nonStackable){
			if(nonStack != nsDrgg && nsDrgg.collider.bounds.Intersects(nonBounds)){
				// Random direction in the xy plane scaled by 1.1 times the blocker's x size; e.g.
				// width 2 jumps 2.2, and z is kept.
				Vector2 add = Random.insideUnitCircle.normalized * nsDrgg.collider.bounds.size.x*1.1f;
				return ClosestMovableNonStack(nonStack, new Vector3(go.x+add.x, go.y+add.y, go.z), inwards, ttl-1, ignoreTrigger);
			}
		}
		return go;	
	}

	/// <summary>
	/// Same search as ClosestMovableNonStack but without OutOfBoundTrigger, and it reports failure
	/// instead of returning an unchecked point. The ttl test comes first, so a call with ttl 0
	/// returns obj unclamped.
	/// </summary>
	public static Walkable CloseWalkable(Draggable nonStack, Vector3 obj, float inwards, int ttl = 8){
		if(ttl == 0)
			return new Walkable(false, obj);

		bool found = false;
		foreach(Collider c in instance.MovableArea){
			if(c.bounds.Contains(obj)){
				found = true;
				break;
			}
		}
		Vector3 go = obj;
		if(!found){
			Collider closest = instance.MovableArea[0];
			Vector3 closestPoint = closest.ClosestPointOnBounds(obj);
			float min = (closestPoint-obj).sqrMagnitude;
			Vector3 p;
			float temp = 0;
			for(int i=1; i<instance.MovableArea.Length; i++){
				p = instance.MovableArea[i].ClosestPointOnBounds(obj);
				if((temp=(p-obj).sqrMagnitude) < min){
					min = temp;
					closestPoint = p;
					closest = instance.MovableArea[i];
				}
			}
			go = closestPoint - obj;
			go = obj + go.normalized*(go.magnitude+inwards);
		}
		Bounds nonBounds = new Bounds(go, nonStack.collider.bounds.size);
		foreach(Draggable nsDrgg in instance.nonStackable){
			if(nonStack != nsDrgg && nsDrgg.collider.bounds.Intersects(nonBounds)){
				Vector2 add = Random.insideUnitCircle.normalized * nsDrgg.collider.bounds.size.x*1.1f;
				return CloseWalkable(nonStack, new Vector3(go.x+add.x, go.y+add.y, go.z), inwards, ttl-1);
			}
		}
		return new Walkable(true, go);
	}

	/// <summary>
	/// Screen depth 0 is passed to the camera; the overload below replaces the resulting z.
	/// </summary>
	public static Vector3 WorldPoint(){
		return instance.worldCam.ScreenToWorldPoint(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0));
	}

	public static Vector3 WorldPoint(float z){
		Vector3 v = instance.worldCam.ScreenToWorldPoint(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0));
		v.z = z;
		return v;
	}

	void Update () {
		// One bubble-sort step per frame swaps a pair when the first item is lower, so over
		// several frames higher items move toward the front; pairs with a dragged item stay put.
		if(nonStackable.Count > 1){
			if(swapIdx+1>=nonStackable.Count)
				swapIdx = 0;
			if(!nonStackable[swapIdx].isDragged && !nonStackable[swapIdx+1].isDragged){
				if(nonStackable[swapIdx].transform.position.y < nonStackable[swapIdx+1].transform.position.y){
					Draggable d = nonStackable[swapIdx];
					nonStackable[swapIdx] = nonStackable[swapIdx+1];
					nonStackable[swapIdx+1] = d;
				}
			}
			swapIdx++;
		}
		// Layers are reassigned from list order every frame; a dragged item keeps its layer.
		for(int i=0; i<nonStackable.Count; i++){
			if(!nonStackable[i].isDragged)
				nonStackable[i].InitLayer(Mathf.Min(draggableMaxLayer, draggableMinLayer + i));
		}
		/////////////////////////////////////////////////////////////////
		//// Simulate momentum for Lock transition and infinite scroll //
		/////////////////////////////////////////////////////////////////
		if(!DragEnabled)
			return;
		if(momentum == 0)
			return;

		//do bounce if header is triggered
		if(momentum > 0 && right.stop){
			if(bounce < 2){
				momentum = -momentum*0.2f;
				bounce = 1;
			}
		}else if(momentum < 0 && left.stop){
			if(bounce > -2){	
				momentum = -momentum*0.2f;
				bounce = -1;
			}

		}
		//stop bounce
		if(bounce == 1 && !right.stop){
			momentum = 0;
			bounce = 2;
		}
		if(bounce == -1 && !left.stop){
			momentum = 0;
			bounce = -2;
		}

		float MoveAmount = momentum;
		//cap the max speed
		if(MoveAmount>0 && MoveAmount > MaxSpeed*Time.deltaTime)
			MoveAmount = MaxSpeed*Time.deltaTime;
		if(MoveAmount<0 && MoveAmount < -MaxSpeed*Time.deltaTime)
			MoveAmount = -MaxSpeed*Time.deltaTime;
			
		CamTrans.position += new Vector3(MoveAmount,0,0);
		momentum -= MoveAmount;		

	}

	void OnPress(bool pressed) {
		if (!touched && pressed) { 
			Ray ray = worldCam.ScreenPointToRay(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0));
			RaycastHit hit;
			// A hit within 132 units on layerMask claims the touch; drags then go to that
			// collider, and also to gesture detection only when GestureAlwaysOn is set.
			if (Physics.Raycast(ray, out hit, 132, layerMask)){
				setTouch(hit.collider);
				if(GestureAlwaysOn)
					tapPos = UICamera.lastTouchPosition;
				return;
			}
		} 
		if(!pressed){
			// A release more than 0.1 s after the last drag stops scrolling; a quicker release
			// keeps momentum as a fling.
			if(Time.time - dragTime > 0.1f){
				momentum = 0;
			}
			unsetTouch();
		}else{
			tapPos = UICamera.lastTouchPosition;
		}
	}

	public GenericCallback<bool> GestureVertical = null;
	Vector2 tapPos;
	public GenericCallback<bool> GestureHorizontal = null;
	public bool GestureAlwaysOn = false;
	public bool UpIsRight = true;
	float cooldownTimer = 0;
	void OnDrag(Vector2 delta) {
		if (touched){
			touchedObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			if(!GestureAlwaysOn)
				return;
		}

		// tapPos zero means no gesture is pending; each gesture fired clears it, so a press yields
		// at most one swipe, and the one-second cooldown spans presses.
		if(tapPos != Vector2.zero){
			Vector2 dir = UICamera.lastTouchPosition-tapPos;
			// Mostly vertical. With UpIsRight it fires GestureHorizontal by the sign of dir.x once
			// the length passes 10% of sqrt(width*height), e.g. 144 px on 1080x1920. Otherwise a
			// move beyond 10% of the screen height fires GestureVertical: false for up, true for
			// down.
			if(dir.x*dir.x < dir.y*dir.y){
				if(UpIsRight){
					if(dir.x>0 && dir.sqrMagnitude > Screen.height*Screen.width*0.01f){
						if(Time.time - cooldownTimer > 1){
					 		cooldownTimer = Time.time;
							if(GestureHorizontal != null)
								GestureHorizontal(false);
							tapPos = Vector2.zero;
						}
					}else if(dir.x<0 && dir.sqrMagnitude > Screen.height*Screen.width*0.01f){
						if(Time.time - cooldownTimer > 1){
					 		cooldownTimer = Time.time;
							if(GestureHorizontal != null)
								GestureHorizontal(true);
							tapPos = Vector2.zero;
						}
					}
				}else{
					if(dir.y>0.1f*Screen.height){
						if(Time.time - cooldownTimer > 1){
					 		cooldownTimer = Time.time;
							if(GestureVertical != null)
								GestureVertical(false);
							tapPos = Vector2.zero;
						}
					}else if(dir.y<-0.1f*Screen.height){
						if(Time.time - cooldownTimer > 1){
					 		cooldownTimer = Time.time;
							if(GestureVertical != null)
								GestureVertical(true);
							tapPos = Vector2.zero;
						}
					}
				}
			}else{
				if(dir.x>0.1f*Screen.width){
					if(Time.time - cooldownTimer > 1){
				 		cooldownTimer = Time.time;
						if(GestureHorizontal != null)
							GestureHorizontal(false);
						tapPos = Vector2.zero;
					}	
				}else if(dir.x<-0.1f*Screen.width){
					if(Time.time - cooldownTimer > 1){
				 		cooldownTimer = Time.time;
						if(GestureHorizontal != null)
							GestureHorizontal(true);
						tapPos = Vector2.zero;
					}
				}	
			}
		}

		if(bounce == 2) {
			if(delta.x < 0f)
				return;
			else
				bounce = 0;
		}
		
		if(bounce == -2) {
			if(delta.x > 0f)
				return;
			else
				bounce = 0;
		}
		
		// A drag that reverses direction replaces the momentum, and a drag in the same direction
		// adds to it; e.g. momentum 3 with delta.x 1 becomes -1, and with delta.x -1 becomes 4.
		if(momentum*delta.x > 0)
			momentum = -delta.x*CamSpeed;
		else 
			momentum -= delta.x*CamSpeed;
		dragTime = Time.time;
	}

	/// <summary>
	/// Pairs with unsetTouch: OnPress true on the hit collider now and OnPress false on release.
	/// </summary>
	void setTouch(Collider col) {
		touched = true;
		touchedObject = col;
		col.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
	}
	
	void unsetTouch() {
		if(!touched) return;
		touchedObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		touched = false;
		touchedObject = null;
	}

	public void SetDraggable(bool on){
		// Clearing momentum stops an old scroll from resuming when dragging is enabled again.
		momentum = 0;
		DragEnabled = on;
	}

}

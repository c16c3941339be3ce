/*
 * Moves a sprite object in a straight line at constant speed to a destination after an optional
 * wait, telling a registered callback once when motion starts and setting DoneMoving on arrival.
 * Awake sets the sprite's origin to its center.
 */
using UnityEngine;

public class SgoMove : MonoBehaviour {
	
	public float waitTime;
	public Vector3 destination;
	SpriteGameObject sgo = null;
	Vector3 direction;
	bool doneMoving = false;
	bool moving = false;
	float velocity = 500.0f;
	bool isInMotion = false;
	
	public bool IsInMotion { get { return isInMotion; } }

	public int userVar = -1;	// extra data a user of this class can stuff
	
	IMoveStartedCallBack callBack = null;

	void Awake ()
	{
		sgo = gameObject.GetComponent<SpriteGameObject>();
		sgo.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;
	}
	
	public void RegisterMoveStarted(IMoveStartedCallBack cb)
	{
		callBack = cb;
	}
	
	public bool DoneMoving
	{	
		get { return doneMoving; }
	}
	
	public void ShowHide(bool show)
	{
		sgo.Visible = show;
	}

	public void MoveCard(Vector3 fromPos, Vector3 toPos, float velocity, float waitTime) {
		
		transform.position = fromPos;
		destination = toPos;
		// Direction is fixed at the start; if both points match it is zero, and the first moving
		// frame snaps to the destination.
		direction = toPos - fromPos;
		direction.Normalize();
		this.velocity = velocity;
		this.waitTime = waitTime;
		moving = true;		
		doneMoving = false;
		isInMotion = false;
	}
	
	public void MoveCardFromCurrent(Vector3 toPos, float velocity, float waitTime) {

		Vector3 fromPos = gameObject.transform.position; 
		
		MoveCard(fromPos, toPos, velocity, waitTime);
	}

	// Update is called once per frame
	void Update () {
		if( moving ) {
			if( waitTime > 0 ) {
				waitTime -= Time.deltaTime;
			} else {
				// isInMotion is false only on the first moving frame, so MoveStarted fires once
				// per MoveCard.
				if (!isInMotion && callBack != null) {
					callBack.MoveStarted(this);
				}
				isInMotion = true;
				float distance = Vector3.Distance( destination,  gameObject.transform.position );
				float moveDistance = velocity * Time.deltaTime;
				// At 500 units per second and a 0.02-second frame, a step is 10 units, so with 6
				// left the sprite snaps to the destination rather than overshooting.
				if( moveDistance >= distance) {
					gameObject.transform.position = destination;
					moving = false;
					doneMoving = true;
					isInMotion = false;
				} else {
					Vector3 dirMove = direction * moveDistance;
					gameObject.transform.position += dirMove;
				}
			}
		}
	}
}

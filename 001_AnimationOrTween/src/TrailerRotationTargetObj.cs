/*
 * During gameplay and tutorial states, each physics step turns this object toward target and
 * advances it by moving units along its forward axis if it was over 12 units away on the previous
 * step. ResetPosition restores the position recorded in Start, and ResetFromSpawnPoint places it
 * behind target by the original z gap.
 */
using UnityEngine;

public class TrailerRotationTargetObj : MonoBehaviour 
{
    public Transform target;
    public float moving;
    private bool shouldBeMoving = false;
    private Vector3 startPosition;
    private Vector3 targetStartPosition;
	
	// Use this for initialization
	void Start () 
    {
        startPosition = transform.position;
        targetStartPosition = target.position;
	}
	
	void FixedUpdate () 
    {
		if(GameManager.Instance.currState == GameManager.GameState.GAME ||
		   GameManager.Instance.currState == GameManager.GameState.TUTORIAL_PART_1 ||
		   GameManager.Instance.currState == GameManager.GameState.TUTORIAL_PART_2 ||
		   GameManager.Instance.currState == GameManager.GameState.TUTORIAL_PART_3 ||
		   GameManager.Instance.currState == GameManager.GameState.TUTORIAL_PART_4
		)
		{
	        transform.LookAt( target );
	        if(shouldBeMoving)
	        {
	            transform.position += transform.forward * moving;
	        }
	
	        if(Vector3.Distance(transform.position, target.position ) < 12.0f )
	        {
	            shouldBeMoving = false;
	        } else
	        {
	            shouldBeMoving = true;
	        }
		}
	}
    
    public void ResetPosition()
    {
        transform.position = startPosition;

    }
    
    public void ResetFromSpawnPoint()
    {
        // With start z 0 and target start z 15, diff is 15, so a target now at z 100 puts this
        // object at z 85.
        float diff = Mathf.Abs(targetStartPosition.z - startPosition.z);
        Vector3 pos = target.position;
        pos.z -= diff;
        transform.position = pos;
        transform.LookAt( target );
    }
}

using UnityEngine;


// 캐릭터의 후광(ShineBG)의 회전 
public class ShineRotate : MonoBehaviour
{
	public float xSpeed = 0;
	public float ySpeed = 0;
	public float zSpeed = 0;
		
	// Update is called once per frame
	void Update () 
	{
		// Each speed is in degrees per second, scaled by frame time so the rotation does not
		// depend on frame rate.
		transform.Rotate(xSpeed * Time.deltaTime, ySpeed * Time.deltaTime, zSpeed * Time.deltaTime);	
	}
}

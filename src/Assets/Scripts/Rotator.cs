using UnityEngine;

public class Rotator : MonoBehaviour 
{
	private Transform		_cachedTransform		= null;
	public Vector3 			_rotatingSpeed 			= Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		_cachedTransform							= base.transform;
	}
	
	// Rotates in world space every physics step
	void FixedUpdate () 
	{
		// Degrees per second around the world axes, scaled by the physics step.
		_cachedTransform.Rotate(_rotatingSpeed * Time.deltaTime, Space.World);
	}
}

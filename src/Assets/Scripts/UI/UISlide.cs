using UnityEngine;

/// 끌어서 돌리는 회전판: 끈 만큼 돌고, 놓으면 힘이 줄어들며 계속 돈다.
public class UISlide
{
	/// 끈 거리(픽셀)당 회전 각도
	private const float DEGREE_PER_PIXEL = 0.5f;
	/// 프레임마다 남는 힘의 비율
	private const float FORCE_DAMPING = 0.9f;

	public Vector2 _Result = Vector2.zero;

	private Vector2 _force = Vector2.zero;
	private Vector2 _lastPoint = Vector2.zero;

	public void Reset( Vector2 point )
	{
		_lastPoint = point;
		_force = Vector2.zero;
	}

	public void Slide( Vector2 point, bool isVertical )
	{
		Vector2 delta = ( point - _lastPoint ) * DEGREE_PER_PIXEL;
		_lastPoint = point;

		if( isVertical ) _force = new Vector2( delta.y, 0 );
		else _force = new Vector2( delta.x, 0 );
	}

	public void Update()
	{
		_Result += _force;
		_force *= FORCE_DAMPING;
		if( _force.sqrMagnitude < 0.0001f ) _force = Vector2.zero;
	}

	public Vector2 Force { get { return _force; } }
}

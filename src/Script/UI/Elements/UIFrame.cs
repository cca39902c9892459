using System;
using UnityEngine;

/// @brief UIFrame 클래스
[Serializable]
public class UIFrame
{
	/// @brief UIClip에 표시되는 이전 프레임
	public UIFrame _Previous = null;
	/// @brief UIClip에 표시되는 다음 프레임
	public UIFrame _Next = null;
	/// @brief UIClip에 표시될 재생 시간
	public float _Time = 0.0f;
	/// @brief UIClip에 표시될 값
	public Vector3 _Value = Vector3.zero;

	/// @brief 매개변수를 이용해 초기화하는 생성자
	/// @param time 재생 시간
	/// @param value 표시될 값
	public UIFrame(float time, Vector3 value)
	{
		// _Previous and _Next stay null here; UIClip.AddFrame links frames as they are appended.
		_Value = value;
		_Time = time;
	}

	/// @brief 매개변수를 이용해 초기화하는 생성자
	/// @param time 재생 시간
	/// @param x 표시 될 x값
	/// @param y 표시 될 y값
	/// @param z 표시 될 z값
	public UIFrame(float time, float x, float y, float z)
	{
		// Single-value clips such as alpha, speed and sprite read only x.
		_Value = new Vector3(x, y, z);
		_Time = time;
	}

	/// @return x값을 반환한다.
	public float X
	{
		get { return _Value.x; }
		set { _Value.x = value; }
	}

	/// @return y값을 반환한다.
	public float Y
	{
		get { return _Value.y; }
		set { _Value.y = value; }
	}

	/// @return z값을 반환한다.
	public float Z
	{
		get { return _Value.z; }
		set { _Value.z = value; }
	}
}

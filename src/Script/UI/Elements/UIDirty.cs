using UnityEngine;
using System;

/// @brief UI 업데이트에 필요한 정보의 변경 여부 클래스
[Serializable]
public class UIDirty
{
	public bool _IsDirtyPosition = false;	///< 위치 변경 여부
	public bool _IsDirtyScale = false;	///< 배율 상수 변경 여부
	/// <summary>
	/// In UIBoard a dirty size also makes UpdatePivot recompute the pivot.
	/// </summary>
	public bool _IsDirtySize = false;	///< 크기 변경 여부
	public bool _IsDirtyColour = false;	///< 색상값 변경 여부
	public bool _IsDirtyAlpha = false;	///< 투명도 변경 여부
	public bool _IsDirtyType = false;	///< 텍스처 타입 변경 여부
	public bool _IsDirtyMesh = false;	///< 메쉬 변경 여부

	/// <summary>
	/// Same as UIDirty(false).
	/// </summary>
	public UIDirty()
	{
		_IsDirtyPosition = false;
		_IsDirtyScale = false;
		_IsDirtySize = false;
		_IsDirtyColour = false;
		_IsDirtyAlpha = false;
		_IsDirtyType = false;
		_IsDirtyMesh = false;
	}

	/// <summary>
	/// AllTrue and AllFalse build a new instance on every read, so changing the flags of one result
	/// never affects another.
	/// </summary>
	public UIDirty(bool isDirty)
	{
		_IsDirtyPosition = isDirty;
		_IsDirtyScale = isDirty;
		_IsDirtySize = isDirty;
		_IsDirtyColour = isDirty;
		_IsDirtyAlpha = isDirty;
		_IsDirtyType = isDirty;
		_IsDirtyMesh = isDirty;
	}

	/// @brief 변경 여부 중 하나라도 true인 경우 true 반환
	/// @return 변경 여부 중 하나라도 true인 경우 true 반환
	public bool CheckTrue()
	{
		if (_IsDirtyPosition || _IsDirtyScale || _IsDirtySize || _IsDirtyColour || _IsDirtyAlpha || _IsDirtyType || _IsDirtyMesh)
		{
			return true;
		}
		return false;
	}

	/// @brief 변경 여부의 모든 값을 true로 갖는 UIDirty 반환
	/// @return 변경 여부의 모든 값을 true로 갖는 UIDirty 반환
	public static UIDirty AllTrue { get { return new UIDirty(true); } }
	/// @brief 변경 여부의 모든 값을 false로 갖는 UIDirty 반환
	/// @return 변경 여부의 모든 값을 false로 갖는 UIDirty 반환
	public static UIDirty AllFalse { get { return new UIDirty(false); } }
}

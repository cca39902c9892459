using UnityEngine;

/// @brief UI 클래스가 사용하는 가변 변수 정적 클래스
public static class UIVariable
{
	/// @brief 전투 화면의 세로 길이
	public static float _BattleViewHeight = 0.0f;
	/// @brief 입력 화면의 세로 길이
	public static float _InputViewHeight = 0.0f;

	/// @brief 전투 화면 세로 길이의 절반
	public static float _BattleViewHalf = 0.0f;
	/// @brief 입력 화면 세로 길이의 절반
	public static float _InputViewHalf = 0.0f;

	/// @brief 화면 크기 대비 유니티 유닛의 비율
	public static float _UnitPerScreen = 1.0f;
	/// @brief 유니티 유닛 대비 스크린 픽셀 크기의 비율
	public static float _ScreenPerUnit = 1.0f;
	/// @brief 기본 화면 크기 대비 크기 비율
	public static float _RelativeScale = 1.0f;
	/// @brief 기본 화면 비율 대비 비율
	public static float _AspectRatioRelativeScale = 1.0f;
	/// @brief 기본 화면 너비 대비 비율
	public static float _ScreenWidthRelativeScale = 1.0f;
	/// @brief 기본 화면 높이 대비 비율
	public static float _ScreenHeightRelativeScale = 1.0f;
}

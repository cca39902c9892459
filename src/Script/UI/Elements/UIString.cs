using UnityEngine;

/// @brief UI 클래스가 사용하는 문자열 정적 클래스
public static class UIString
{
	/// @brief UI 매니저
	public static string UI_MANAGER
	{
		get { return "ui_manager"; }
	}

	/// @brief UI 레이어
	public static string LAYER_UI
	{
		// Layer names are looked up with LayerMask.NameToLayer, which returns -1 for a name the
		// project does not define.
		get { return "layer_ui"; }
	}

	/// @brief 버튼 레이어
	public static string LAYER_UI_BUTTON
	{
		get { return "layer_ui_button"; }
	}

	/// @brief 폰트 경로
	public static string FONT_PATH
	{
		get { return "Fonts/NanumBarunGothic"; }
	}
}

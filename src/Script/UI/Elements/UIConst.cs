using UnityEngine;

/// @brief UI 클래스가 사용하는 상수 정적 클래스
public static class UIConst
{
	/// @brief 문자 크기의 기본 배율값
	public const float CHARACTER_SCALE = 0.01f;
	/// @brief 깊이 기본 배율값
	public const float POSITION_DEPTH = 10.0f;

	/// @brief 해상도 설정을 하지 않았을 때의 해상도
	public const float BASE_SCREEN_WIDTH = 640;
	/// @brief 해상도 설정을 하지 않았을 때의 해상도 (화면 비율에 따른 상대값)
	public const float BASE_SCREEN_HEIGHT = 1136;
	/// @brief 해상도 설정을 하지 않았을 때의 상대 화면 비율
	public const float BASE_ASPECT_RATIO = 0.5633803f;

	/// @brief 모바일에서 MainCamera가 이동할 영역
	public static Rect MAIN_CAMERA_VIEWPORT_RECT
	{
		// This is a normalised viewport (x, y, width, height) covering the upper 47.5% of the
		// screen, since 0.525 + 0.475 = 1. It is a property because a C# const cannot hold a Rect.
		get { return new Rect(0.0f, 0.525f, 1.0f, 0.475f); }
	}

	/// @brief 버튼이 눌렸을 경우 버튼 크기에서 감소시킬 비율
	public const float DOWNED_BUTTON_SIZE_RATIO = 0.02f;

	/// @brief 애니메이션 재생 가능한 최소 배속
	public const float ANIMATION_PLAYBACK_MINIMUM_SPEED = 0.01f;

	/// @brief 스타일 텍스트 기본 z축 위치
	public const float STYLE_TEXT_DEFAULT_DEPTH = 0.005f;
	/// @brief 스타일 텍스트의 x축, y축 위치
	public static Vector2 STYLE_TEXT_DEFAULT_POSITION
	{
		// This is a property for the same reason: a Vector2 cannot be a const.
		get { return new Vector2(2.0f, 2.0f); }
	}

	/// @brief 기본 렌더링 큐 번호
	public const int BASE_RENDER_QUEUE = 4000;
}

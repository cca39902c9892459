using UnityEngine;

/// 게임 전체에서 쓰는 상수
public static class Const
{
	/// 빌드 버전
	public const string BUNDLE_VERSION = "1.0.0";

	/// 라인 출발 지점을 보간하는 기준점 (라인 원의 중심 기준)
	public static Vector3 SPAWN_BEGIN_POINT { get { return Vector3.zero; } }
	/// 라인 원의 중심: 도착 지점이 성벽(x = -7.5) 위에 온다
	public static Vector3 LINE_CIRCLE_BEGIN_POINT { get { return new Vector3(25.0f, 0.0f, 4.0f); } }

	/// 패턴 버튼 크기 (3x3 패드가 화면 아래 596 픽셀을 채운다)
	public static Vector2 PATTERN_BUTTON_SIZE { get { return new Vector2(150.0f, 150.0f); } }
	/// 패턴 버튼 사이 간격
	public static Vector2 PATTERN_BUTTON_INTERVAL { get { return new Vector2(200.0f, 190.0f); } }
	/// 패턴 버튼 기본 색
	public static Color DEFAULT_PATTERN_BUTTON_COLOUR { get { return Color.white; } }
	/// 눌린 패턴 버튼 색
	public static Color TOUCHED_PATTERN_BUTTON_COLOUR { get { return new Color(1.0f, 0.8f, 0.4f); } }
	/// 패턴 선 색
	public static Color PATTERN_LINE_COLOUR { get { return new Color(1.0f, 0.9f, 0.5f); } }

	/// 팝업 위치 (화면 가운데)
	public static Vector3 POPUP_POSITION { get { return Vector3.zero; } }

	/// 낙하산 모델 경로
	public const string PARACHUTE_MODEL_PATH = "model/parachute";
}

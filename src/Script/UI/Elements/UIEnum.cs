using UnityEngine;

/// @brief UI 객체의 종류
public enum UI_TYPE
{
	Pin,
	Board,
	Image,
	Sprite,
	FilledSprite,
	Round,
	RoundImage,
	Text,
	StyledText,
}

/// @brief 화면 기준 축
public enum UI_PIVOT
{
	TopLeft,
	Top,
	TopRight,
	Left,
	Centre,
	Right,
	BottomLeft,
	Bottom,
	BottomRight,
}

/// @brief 채워지는 스프라이트의 채움 방식
public enum UI_FILLED_TYPE
{
	Horizontal,
	Vertical,
	Radial,
}

/// @brief 애니메이션 반복 방식
public enum UI_WRAP_MODE
{
	Once,
	Infinite,
	PingPong,
}

/// @brief 애니메이션 재생 상태
public enum UI_PLAYBACK_TYPE
{
	Stop,
	Play,
	Rewind,
}

/// @brief 한 번 재생한 애니메이션이 끝났을 때 할 일
public enum UI_WHENDONE_TYPE
{
	None,
	DisenableRenderer,
	DeactiveEntity,
	DestroyEntity,
	DestroyAnimation,
	CallDelegate,
}

/// @brief 애니메이션 클립의 종류
public enum UI_CLIP_TYPE
{
	None,
	Position,
	WorldPosition,
	Angles,
	Scale,
	Colour,
	Alpha,
	Sprite,
	Speed,
}

/// @brief 애니메이션이 끝났을 때 부르는 함수
public delegate void DoneDelegate();

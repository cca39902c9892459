using System;
using System.Collections.Generic;
using UnityEngine;

/// @brief UIClip 클래스
[Serializable]
public class UIClip
{
	/// @brief 현재 반영되고 있는 프레임
	public UIFrame _CurrentFrame = null;
	/// @brief 클립 재생 시간
	public float _ElapsedTime = 0.0f;
	/// @brief 클립 지속 시간
	public float _Duration = 0.0f;

	/// @brief 애니메이션을 이용해 갱신하는 클립 타입
	private UI_CLIP_TYPE _type = UI_CLIP_TYPE.None;
	/// @brief 연결된 애니메이션
	private UIAnimation _linkedAnimation = null;
	/// @brief 첫 번째 프레임
	private UIFrame _beginFrame = null;
	/// @brief 마지막 프레임
	private UIFrame _endFrame = null;
	/// @brief UIFrame 리스트
	private List<UIFrame> _frames = new List<UIFrame>();
	
	/// @brief 생성자
	/// @param animation 연결된 애니메이션
	/// @param clipType 클립 타입
	public UIClip(UIAnimation animation, UI_CLIP_TYPE clipType)
	{
		_linkedAnimation = animation;
		_type = clipType;
	}

	/// @brief 원본 객체를 복사해 반환한다.
	/// @param animation 연결된 애니메이션
	/// @param original 원본 객체
	public UIClip(UIAnimation animation, UIClip original)
	{
		_linkedAnimation = animation;
		_type = original._type;

		UIFrame originalFrame = null;
		// Frames are rebuilt as new UIFrame objects with fresh links, so the copy shares no frames
		// with the original. _CurrentFrame and the timing fields start over.
		for (int index = 0; index < original.FrameCount; ++index)
		{
			originalFrame = original.GetFrame(index);
			AddFrame(originalFrame._Time, originalFrame._Value);
		}
	}

	/// @brief 프레임을 추가한다.
	/// @param frame 추가할 프레임
	public void AddFrame(UIFrame frame)
	{
		if (_frames.Count > 0)
		{
			UIFrame lastFrame = _frames[_frames.Count - 1];
			// Frames must be added in non-decreasing time; an earlier frame is dropped without
			// notice. Equal times are accepted.
			if (frame._Time < lastFrame._Time)
			{
				return;
			}
			// 연결 교체
			lastFrame._Next = frame;
			frame._Previous = lastFrame;

			// _Duration is the length of the last segment, not of the whole clip: frames at 0, 0.5
			// and 1.5 leave 1.0. Two frames at the same time leave 0, which makes UpdateClip
			// return early.
			_Duration = frame._Time - lastFrame._Time;

			_endFrame = frame;
		}
		else
		{
			_beginFrame = frame;
			_endFrame = frame;
		}
		_frames.Add(frame);
	}

	/// @brief 벡터를 값으로 하는 프레임을 추가한다.
	/// @param time 재생 시간
	/// @param value 값
	public void AddFrame(float time, Vector3 value)
	{
		AddFrame(new UIFrame(time, value));
	}

	/// @brief  3개의 float형을 값으로 하는 프레임을 추가한다.
	/// @param time 재생 시간
	/// @param x 값 x
	/// @param y 값 y
	/// @param z 값 z
	public void AddFrame(float time, float x, float y = 0.0f, float z = 0.0f)
	{
		AddFrame(new UIFrame(time, x, y, z));
	}

	/// @brief int형을 값으로 하는 프레임을 추가한다.
	/// @param time 재생 시간
	/// @param x 값 x
	public void AddFrame(float time, int x)
	{
		AddFrame(new UIFrame(time, (float)x, 0.0f, 0.0f));
	}

	/// @brief 값이 0인 프레임을 추가한다.
	/// @param time 재생 시간
	public void AddFrame(float time)
	{
		AddFrame(new UIFrame(time, 0.0f, 0.0f, 0.0f));
	}

	/// @brief 가지고 있는 UIFrame 리스트를 초기화한다.
	public void ClearFrames()
	{
		// _Duration is not reset here.
		_frames.Clear();
		_CurrentFrame = null;
		_beginFrame = null;
		_endFrame = null;
	}

	/// @brief 인덱스로 UIFrame을 얻는다.
	/// @param index 인덱스
	/// @return 인덱스로 찾은 UIFrame을 반환한다.
	public UIFrame GetFrame(int index)
	{
		if (index < 0)
		{
			return null;
		}
		if (index > (_frames.Count - 1))
		{
			return null;
		}

		return _frames[index];
	}

	/// @brief 재생시간으로 UIFrame을 얻는다.
	/// @param time 재생시간
	/// @return 재생시간으로 찾은 UIFrame을 반환한다.
	public UIFrame GetFrame(float time)
	{
		UIFrame frame = _frames.Find(
			delegate(UIFrame aFrame)
			{
				// Matching uses exact float equality, so a time that differs in the last bit finds
				// no frame and null is returned.
				return aFrame._Time == time;
			});

		return frame;
	}

	/// @brief 클립을 갱신한다.
	public void UpdateClip()
	{
		if (FrameCount < 2)
		{
			return;
		}

		// With no current frame the segment is picked afresh. If the animation time lies before
		// the first frame or after the last, none is found and the clip holds its values.
		if (_CurrentFrame == null)
		{
			PickCurrentFrame(_linkedAnimation.ElapsedTime);
			if (_CurrentFrame == null)
			{
				return;
			}
		}
		if (_Duration == 0.0f)
		{
			return;
		}
		// This is the local time within the current segment; a segment from 0.5 to 1.5 at
		// animation time 1.0 gives 0.5.
		_ElapsedTime = _linkedAnimation.ElapsedTime - _CurrentFrame._Time;

		// 재생
		if (_linkedAnimation.PlayBackType == UI_PLAYBACK_TYPE.Play)
		{
			// Moves forward one segment at a time until the local time fits, recomputing local
			// time and segment length at each step.
			while (_ElapsedTime >= _Duration)
			{
				_CurrentFrame = _CurrentFrame._Next;
				if (_CurrentFrame._Next == null)
				{
					// At the last frame, if the segment length differs from the end frame's time,
					// the value is pinned to the end of the last segment. The current frame is
					// then cleared, so the next update picks a segment afresh.
					if (_Duration != EndFrame._Time)
					{
						_CurrentFrame = EndFrame._Previous;
						_ElapsedTime = _Duration;

						AnimateFrame();
						_CurrentFrame = null;
						return;
					}
					else if (_linkedAnimation._WrapMode == UI_WRAP_MODE.Once)
					{
						_CurrentFrame = EndFrame._Previous;
						_ElapsedTime = _Duration;
						break;
					}
					else if (_linkedAnimation._WrapMode == UI_WRAP_MODE.PingPong)
					{
						_CurrentFrame = EndFrame._Previous;
						_ElapsedTime = _Duration - (_ElapsedTime - _Duration);
						break;
					}
					else if (_linkedAnimation._WrapMode == UI_WRAP_MODE.Infinite)
					{
						// Infinite continues from the first frame, and local time is then measured
						// from that frame's time.
						_CurrentFrame = BeginFrame;
					}
				}
				_ElapsedTime = _linkedAnimation.ElapsedTime - _CurrentFrame._Time;
				_Duration = _CurrentFrame._Next._Time - _CurrentFrame._Time;
			}
		}
		// 롤백
		else if (_linkedAnimation.PlayBackType == UI_PLAYBACK_TYPE.Rewind)
		{
			while (_ElapsedTime <= 0.0f)
			{
				_CurrentFrame = _CurrentFrame._Previous;
				if (_CurrentFrame == null)
				{
					// At the first frame with a non-zero start time, the value is pinned to the
					// first frame and the current frame is cleared.
					if (BeginFrame._Time != 0.0f)
					{
						_CurrentFrame = BeginFrame;
						_ElapsedTime = 0.0f;

						AnimateFrame();
						_CurrentFrame = null;
						return;
					}
					else if (_linkedAnimation._WrapMode == UI_WRAP_MODE.Once)
					{
						_CurrentFrame = BeginFrame;
						_ElapsedTime = 0.0f;
						break;
					}
					else if (_linkedAnimation._WrapMode == UI_WRAP_MODE.PingPong)
					{
						_CurrentFrame = BeginFrame;
						_ElapsedTime *= -1;
						break;
					}
					else if (_linkedAnimation._WrapMode == UI_WRAP_MODE.Infinite)
					{
						_CurrentFrame = EndFrame._Previous;
					}
				}
				_ElapsedTime = _linkedAnimation.ElapsedTime - _CurrentFrame._Time;
				_Duration = _CurrentFrame._Next._Time - _CurrentFrame._Time;
			}
		}
		AnimateFrame();
	}

	/// @brief 프레임 정보를 이용해 객체 상태를 갱신한다.
	private void AnimateFrame()
	{
		var entity = _linkedAnimation.LinkedEntity;
		switch (_type)
		{
		case UI_CLIP_TYPE.Position:
			// Position keeps the entity's own z; the clip's z is ignored.
			float z = entity._Position.z;
			entity._Position = Lerp3();
			entity._Position.z = z;
			break;
		case UI_CLIP_TYPE.WorldPosition:
			entity.WorldToUIPosition(Lerp3());
			break;
		case UI_CLIP_TYPE.Angles:
			entity._Angles = Lerp3();
			break;
		case UI_CLIP_TYPE.Scale:
			entity._Scale = Lerp3();
			break;

		case UI_CLIP_TYPE.Alpha:
			entity._Colour.a = Lerp();
			break;

		case UI_CLIP_TYPE.Speed:
			_linkedAnimation._PlayingSpeed = Lerp();
			break;

		case UI_CLIP_TYPE.Colour:
			Vector3 vColour = Lerp3();
			entity._Colour.r = vColour.x;
			entity._Colour.g = vColour.y;
			entity._Colour.b = vColour.z;
			break;

		case UI_CLIP_TYPE.Sprite:
			if (entity.Type != UI_TYPE.Sprite)
			{
				break;
			}
			var sprite = entity as UISprite;
			// The sprite index is not interpolated; it is the current frame's x truncated to int.
			sprite._SpriteIndex = (int)(_CurrentFrame._Value.x);
			break;
		default:
			break;
		}
	}

	/// @brief 재생 시간에 맞는 CurrentFrame을 뽑는다.
	/// @param animationElapsedTime 애니메이션 재생 가중치
	private void PickCurrentFrame(float animationElapsedTime)
	{
		// Segment i spans frames i and i+1. Candidates are checked from both ends toward the
		// middle, so for 4 frames the order is 0, 2, 1, 1 and every segment is covered. A time
		// exactly on a shared frame takes whichever segment is checked first.
		for (int index = 0; index < (_frames.Count / 2); ++index)
		{
			if (PickFrame(index, animationElapsedTime))
			{
				break;
			}
			else if (PickFrame(_frames.Count - 2 - index, animationElapsedTime))
			{
				break;
			}
		}
	}

	/// @brief 선형 보간하고, 보간된 벡터를 반환한다.
	/// @return 보간된 벡터를 반환한다.
	private Vector3 Lerp3()
	{
		// A local time of 0.25 in a 1.0 segment gives a ratio of 0.25; Vector3.Lerp clamps the
		// ratio to 0 to 1.
		float ratio = _ElapsedTime / _Duration;

		Vector3 start = _CurrentFrame._Value;
		Vector3 end = _CurrentFrame._Next._Value;

		return Vector3.Lerp(start, end, ratio);
	}

	/// @brief 선형 보간하고, 보간된 수를 반환한다.
	/// @return 보간된 수를 반환한다.
	private float Lerp()
	{
		float ratio = _ElapsedTime / _Duration;

		float start = _CurrentFrame._Value.x;
		float end = _CurrentFrame._Next._Value.x;

		return Mathf.Lerp(start, end, ratio);
	}

	/// @brief 재생 시간을 이용해 선택한 프레임을 CurrentFrame에 등록한다.
	/// @param index 프레임 인덱스
	/// @param animationElapsedTime 재생 시간
	/// @return 선택한 프레임을 등록했으면 true를 반환한다.
	private bool PickFrame(int index, float animationElapsedTime)
	{
		float frameTime = _frames[index]._Time;
		if (animationElapsedTime < frameTime)
		{
			return false;
		}
		// Callers pass at most Count - 2, so index + 1 always exists. Both segment ends are
		// inclusive.
		float nextTime = _frames[index + 1]._Time;
		if (animationElapsedTime > nextTime)
		{
			return false;
		}
		_CurrentFrame = _frames[index];
		_Duration = nextTime - frameTime;

		return true;
	}

	/// @return 클립 타입을 반환한다.
	public UI_CLIP_TYPE Type
	{
		get { return _type; }
	}

	/// @return 첫 번째 프레임을 반환한다.
	public UIFrame BeginFrame
	{
		get { return _beginFrame; }
	}

	/// @return 마지막 프레임을 반환한다.
	public UIFrame EndFrame
	{
		get { return _endFrame; }
	}

	/// @return 프레임 개수를 반환한다.
	public int FrameCount
	{
		get { return _frames.Count; }
	}
}

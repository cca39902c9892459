using System;
using UnityEngine;

/// @brief UI 애니메이션 클래스
[Serializable]
public class UIAnimation
{
	/// @brief 재생 방식
	public UI_WRAP_MODE _WrapMode = UI_WRAP_MODE.Once;
	/// @brief 재생 타입
	private UI_PLAYBACK_TYPE _playbackType = UI_PLAYBACK_TYPE.Stop;
	/// @brief 재생이 끝났을 떄 수행될 동작
	public UI_WHENDONE_TYPE _WhenDoneType = UI_WHENDONE_TYPE.None;
	/// @brief 재생이 끝났을 떄 수행될 동작
	public DoneDelegate _DoneDelegate = null;

	/// @brief 애니메이션 이름
	private string _name = "none";
	/// @brief 애니메이션 연결 객체
	private UIPin _linkedEntity = null;
	/// @brief 위치 변화 클립
	private UIClip _positionClip = null;
	/// @brief 월드 위치 변화 클립
	private UIClip _worldPositionClip = null;
	/// @brief 회전 변화 클립
	private UIClip _anglesClip = null;
	/// @brief 크기 변화 클립
	private UIClip _scaleClip = null;
	/// @brief 색상 변화 클립
	private UIClip _colourClip = null;
	/// @brief 투명도 변화 클립
	private UIClip _alphaClip = null;
	/// @brief 스프라이트 변화 클립
	private UIClip _spriteClip = null;
	/// @brief 속도 변화 클립
	private UIClip _speedClip = null;

	/// @brief 애니메이션 재생 시간
	private float _elapsedTime = 0.0f;
	/// @brief 애니메이션 재생 길이
	public float _Duration = 0.0f;

	/// @brief 애니메이션 재생 속도
	public float _PlayingSpeed = 1.0f;
	/// @brief 마지막 애니메이션 재생 속도
	private float _lastPlayingSpeed = 1.0f;

	/// @brief 애니메이션을 초기화한다.
	/// @param linkingEntity 애니메이션이 연결될 객체
	/// @param name 애니메이션 이름
	public void Initialise(UIPin linkingEntity, string name)
	{
		// Creates an empty clip for each property. Other methods use these clips without a null
		// check, so this overload or the copying one must run before Play, ResetDuration or
		// UpdateAnimation, and again after Clear.
		_linkedEntity = linkingEntity;
		_name = name;

		// 클립을 초기화한다.
		_positionClip = new UIClip(this, UI_CLIP_TYPE.Position);
		_worldPositionClip = new UIClip(this, UI_CLIP_TYPE.WorldPosition);
		_anglesClip = new UIClip(this, UI_CLIP_TYPE.Angles);
		_scaleClip = new UIClip(this, UI_CLIP_TYPE.Scale);
		_colourClip = new UIClip(this, UI_CLIP_TYPE.Colour);
		_alphaClip = new UIClip(this, UI_CLIP_TYPE.Alpha);
		_spriteClip = new UIClip(this, UI_CLIP_TYPE.Sprite);
		_speedClip = new UIClip(this, UI_CLIP_TYPE.Speed);
	}

	/// @brief 애니메이션을 복사한다.
	/// @param linkingEntity 애니메이션이 연결될 객체
	/// @param original 복제할 애니메이션
	/// @param name 복제한 애니메이션에 설정할 이름
	public void Initialise(UIPin linkingEntity, UIAnimation original, string name)
	{
		// A null original leaves this animation untouched, so its clips stay null unless
		// Initialise ran before.
		if (original == null)
		{
			return;
		}

		// 기본 변수를 설정한다.
		_WrapMode = original._WrapMode;
		_WhenDoneType = original._WhenDoneType;
		_DoneDelegate = original._DoneDelegate;
		// Elapsed time is copied, but the playback type and _lastPlayingSpeed are not, so a fresh
		// copy stays stopped until Play. The clips below are rebuilt frame by frame, so editing
		// the copy's frames never changes the original's.
		_elapsedTime = original._elapsedTime;
		_Duration = original._Duration;
		_PlayingSpeed = original._PlayingSpeed;
		_name = name;
		_linkedEntity = linkingEntity;

		// 클립을 복사한다.
		_positionClip = new UIClip(this, original._positionClip);
		_worldPositionClip = new UIClip(this, original._worldPositionClip);
		_anglesClip = new UIClip(this, original._anglesClip);
		_scaleClip = new UIClip(this, original._scaleClip);
		_colourClip = new UIClip(this, original._colourClip);
		_alphaClip = new UIClip(this, original._alphaClip);
		_spriteClip = new UIClip(this, original._spriteClip);
		_speedClip = new UIClip(this, original._speedClip);
	}

	/// @brief 애니메이션을 소멸시킨다.
	public void Clear()
	{
		_WrapMode = UI_WRAP_MODE.Once;
		_playbackType = UI_PLAYBACK_TYPE.Stop;
		_WhenDoneType = UI_WHENDONE_TYPE.None;
		_DoneDelegate = null;
		_linkedEntity = null;
		_Duration = 0.0f;
		_elapsedTime = 0.0f;
		_PlayingSpeed = 1.0f;
		// Clear leaves _name null rather than the initial "none" and nulls every clip, so
		// Initialise must run before this animation is used again.
		_name = null;
		_positionClip = null;
		_worldPositionClip = null;
		_anglesClip = null;
		_scaleClip = null;
		_colourClip = null;
		_alphaClip = null;
		_spriteClip = null;
		_speedClip = null;
		_lastPlayingSpeed = 1.0f;
	}

	// 외부 코드에서 호출할 수 있는 함수
	/// @brief 애니메이션을 재생시킨다.
	/// @param playbackType 재생 방향
	/// @param beginTime 재생을 시작할 시간
	public void Play(UI_PLAYBACK_TYPE playbackType = UI_PLAYBACK_TYPE.Play, float beginTime = 0.0f)
	{
		// Play does nothing for Stop, for a missing or destroyed entity, or for an animation that
		// is not the entity's CurrentUIAnimation. In those cases nothing changes, _elapsedTime
		// included.
		if ((playbackType == UI_PLAYBACK_TYPE.Stop)
		    || ((_linkedEntity == false)
		        || (this != _linkedEntity.CurrentUIAnimation)))
		{
			return;
		}
		_playbackType = playbackType;
		_elapsedTime = beginTime;

		// Order matters. The duration is widened first so a rewind start can use it. The entity is
		// then snapped to the first frames (Play) or last frames (Rewind). Finally the clips drop
		// their current frame, so each re-picks its segment from _elapsedTime on the next update.
		ResetDuration();
		ResetEntity();
		ResetClip();

		// A begin time of zero means the start of this direction: Play starts at 0 and Rewind
		// starts at _Duration. Any other begin time is used as given.
		if (Mathf.Approximately(0.0f, _elapsedTime))
		{
			ResetElapsedTime();
		}

		// 객체를 활성화한다.
		_linkedEntity.SetActive(true);
		if (_linkedEntity.renderer)
		{
			_linkedEntity.renderer.enabled = true;
		}
	}

	/// @brief 애니메이션을 재생시킨다.
	/// @param beginTime 재생을 시작할 시간
	/// @param playbackType 재생 방향
	public void Play(float beginTime, UI_PLAYBACK_TYPE playbackType = UI_PLAYBACK_TYPE.Play)
	{
		Play(playbackType, beginTime);
	}

	/// @brief 애니메이션을 멈춘다.
	public void Stop()
	{
		// Only the flag changes; the entity keeps its current values and _elapsedTime is kept.
		_playbackType = UI_PLAYBACK_TYPE.Stop;
	}

	/// @brief 애니메이션의 재생 시간을 설정한다.
	/// @details 애니메이션의 재생 시간이 클립 변화의 최대 재생 시간보다 짧은 경우 애니메이션의 재생 시간을 클립의 재생 시간으로 수정한다.
	public void ResetDuration()
	{
		// 클립의 재생 시간이 긴 경우 애니메이션의 재생 시간을 클립의 재생 시간으로 변경한다.
		if ((_positionClip.FrameCount > 1)
		    && (_Duration < _positionClip.EndFrame._Time))
		{
			// Clips with fewer than two frames are ignored, and _Duration only grows. With
			// _Duration 0.5 and clips ending at 1.2 and 0.8 it becomes 1.2, and removing frames
			// later never shortens it.
			_Duration = _positionClip.EndFrame._Time;
		}
		if ((_worldPositionClip.FrameCount > 1)
		    && (_Duration < _worldPositionClip.EndFrame._Time))
		{
			_Duration = _worldPositionClip.EndFrame._Time;
		}
		if ((_anglesClip.FrameCount > 1)
		    && (_Duration < _anglesClip.EndFrame._Time))
		{
			_Duration = _anglesClip.EndFrame._Time;
		}
		if ((_scaleClip.FrameCount > 1)
		    && (_Duration < _scaleClip.EndFrame._Time))
		{
			_Duration = _scaleClip.EndFrame._Time;
		}
		if ((_colourClip.FrameCount > 1)
		    && (_Duration < _colourClip.EndFrame._Time))
		{
			_Duration = _colourClip.EndFrame._Time;
		}
		if ((_alphaClip.FrameCount > 1)
		    && (_Duration < _alphaClip.EndFrame._Time))
		{
			_Duration = _alphaClip.EndFrame._Time;
		}
		if ((_spriteClip.FrameCount > 1)
		    && (_Duration < _spriteClip.EndFrame._Time))
		{
			_Duration = _spriteClip.EndFrame._Time;
		}
		if ((_speedClip.FrameCount > 1)
		    && (_Duration < _speedClip.EndFrame._Time))
		{
			_Duration = _speedClip.EndFrame._Time;
		}
	}

	/// @brief 애니메이션을 갱신한다.
	public void UpdateAnimation()
	{
		// The Unity object test also treats a destroyed entity as missing.
		if (_linkedEntity == false)
		{
			return;
		}
		// The speed is settled before time advances, so a speed written by the speed clip or by
		// callers takes effect on the following update.
		UpdatePlayingSpeed();
		Animate();
	}

	/// @brief 재생 속도를 갱신한다.
	private void UpdatePlayingSpeed()
	{
		if (_lastPlayingSpeed == _PlayingSpeed)
		{
			return;
		}

		// Speeds below 0.01, zero and negatives included, are raised to 0.01, so time always moves
		// in the playback direction. The clamp runs only when the value changed.
		if (_PlayingSpeed < UIConst.ANIMATION_PLAYBACK_MINIMUM_SPEED)
		{
			_PlayingSpeed = UIConst.ANIMATION_PLAYBACK_MINIMUM_SPEED;
		}
		_lastPlayingSpeed = _PlayingSpeed;
	}


	/// @brief 재생 시간과 재생 가중치를 계산하고
	/// @brief 클립의 값을 갱신한다.
	private void Animate()
	{
		// 이동 중이지 않으면 애니메이션을 갱신할 필요 없음
		if ((_playbackType == UI_PLAYBACK_TYPE.Stop)
		    || (_Duration == 0.0f))
		{
			// With a zero duration the clips are not updated and the entity keeps its values; the
			// playback type is left as it is.
			return;
		}
		// 재생 중이면 애니메이션을 순행한다.
		else if (_playbackType == UI_PLAYBACK_TYPE.Play)
		{
			_elapsedTime += (Time.deltaTime * _lastPlayingSpeed);
			if (_elapsedTime >= _Duration)
			{
				switch (_WrapMode)
				{
				// 무한대로 반복
				case UI_WRAP_MODE.Infinite:
					// The overshoot is kept: with _Duration 1.0 and _elapsedTime 1.05 the next
					// loop starts at 0.05. The clips drop their current frame so they re-pick from
					// the start.
					_elapsedTime -= _Duration;
					ResetClip();
				break;
				// 한 번 재생
				case UI_WRAP_MODE.Once:
					// Playback stops, then the done action runs. The clip updates below still run
					// this frame, except after DestroyAnimation, which returns first.
					_playbackType = UI_PLAYBACK_TYPE.Stop;
					switch (_WhenDoneType)
					{
					// 렌더러 비활성화
					case UI_WHENDONE_TYPE.DisenableRenderer:
						if (_linkedEntity.renderer)
						{
							_linkedEntity.renderer.enabled = false;
						}
					break;
					// UIEntity 비활성화
					case UI_WHENDONE_TYPE.DeactiveEntity:
						_linkedEntity.SetActive(false);
					break;
					// 객체 파괴
					case UI_WHENDONE_TYPE.DestroyEntity:
						// GameObject.Destroy takes effect at the end of the frame, so the clip
						// updates below still reach the entity.
						GameObject.Destroy(_linkedEntity.gameObject);
					break;
					// 애니메이션 파괴
					case UI_WHENDONE_TYPE.DestroyAnimation:
						_linkedEntity.RemoveAnimation(this);
						return;
					case UI_WHENDONE_TYPE.CallDelegate:
						if (_DoneDelegate != null)
						{
							_DoneDelegate();
						}
						break;
					}
				break;
				// 왕복
				case UI_WRAP_MODE.PingPong:
					// The overshoot is reflected: _Duration 1.0 and _elapsedTime 1.1 give 0.9, and
					// playback turns to Rewind. The clips keep their current frame and walk
					// backwards from it.
					_elapsedTime = _Duration - (_elapsedTime - _Duration);
					_playbackType = UI_PLAYBACK_TYPE.Rewind;
				break;
				}
			}
		}
		// 롤백 중이면 애니메이션을 롤백한다.
		else if (_playbackType == UI_PLAYBACK_TYPE.Rewind)
		{
			_elapsedTime -= (Time.deltaTime * _lastPlayingSpeed);
			if (_elapsedTime <= 0.0f)
			{
				switch (_WrapMode)
				
				{
				// 무한대로 반복
				case UI_WRAP_MODE.Infinite:
					// Time wraps to the end and keeps the overshoot: -0.05 with _Duration 1.0
					// becomes 0.95.
					_elapsedTime += _Duration;
					ResetClip();
				break;
				// 한 번 재생
				case UI_WRAP_MODE.Once:
					// Reaching zero in Rewind only stops; _WhenDoneType is applied only at the end
					// of forward play.
					_playbackType = UI_PLAYBACK_TYPE.Stop;
				break;
				// 왕복
				case UI_WRAP_MODE.PingPong:
					// The overshoot below zero is reflected: -0.05 becomes 0.05, and playback
					// turns to Play.
					_elapsedTime *= -1;
					_playbackType = UI_PLAYBACK_TYPE.Play;
				break;
				}
			}
		}

		// Clips run after time has advanced, so each one interpolates at the new _elapsedTime. The
		// speed clip writes _PlayingSpeed, which UpdatePlayingSpeed applies on the next update.
		_positionClip.UpdateClip();
		_worldPositionClip.UpdateClip();
		_anglesClip.UpdateClip();
		_scaleClip.UpdateClip();
		_colourClip.UpdateClip();
		_alphaClip.UpdateClip();
		_spriteClip.UpdateClip();
		_speedClip.UpdateClip();
	}

	/// @brief 경과 시간을 초기화한다.
	private void ResetElapsedTime()
	{
		if (_playbackType == UI_PLAYBACK_TYPE.Rewind)
		{
			_elapsedTime = _Duration;
		}
		else
		{
			_elapsedTime = 0.0f;
		}
	}

	/// @brief 연결 객체의 상태를 초기화한다.
	private void ResetEntity()
	{
		// 롤백
		if (_playbackType == UI_PLAYBACK_TYPE.Rewind)
		{
			if (_positionClip.FrameCount > 1)
			{
				_linkedEntity._Position = _positionClip.EndFrame._Value;
			}
			if (_worldPositionClip.FrameCount > 1)
			{
				_linkedEntity.WorldToUIPosition(_worldPositionClip.EndFrame._Value);
			}
			if (_anglesClip.FrameCount > 1)
			{
				_linkedEntity._Angles = _anglesClip.EndFrame._Value;
			}
			if (_scaleClip.FrameCount > 1)
			{
				_linkedEntity._Scale = _scaleClip.EndFrame._Value;
			}
			if (_colourClip.FrameCount > 1)
			{
				// The colour clip stores red, green and blue in x, y and z; alpha comes only from
				// the alpha clip's x.
				_linkedEntity._Colour.r = _colourClip.EndFrame._Value.x;
				_linkedEntity._Colour.g = _colourClip.EndFrame._Value.y;
				_linkedEntity._Colour.b = _colourClip.EndFrame._Value.z;
			}
			if (_alphaClip.FrameCount > 1)
			{
				_linkedEntity._Colour.a = _alphaClip.EndFrame._Value.x;
			}
			// The sprite index is the frame's x cast to int, which truncates, so 2.9 becomes 2.
			// Entities that are not sprites ignore the sprite clip.
			if ((_linkedEntity.Type == UI_TYPE.Sprite)
			    && (_spriteClip.FrameCount > 1))
			{
				(_linkedEntity as UISprite)._SpriteIndex = (int)_spriteClip.EndFrame._Value.x;
			}
			if (_speedClip.FrameCount > 1)
			{
				_PlayingSpeed = _speedClip.EndFrame._Value.x;
			}
		}
		// 재생
		else
		{
			if (_positionClip.FrameCount > 1)
			{
				_linkedEntity._Position = _positionClip.BeginFrame._Value;
			}
			if (_worldPositionClip.FrameCount > 1)
			{
				_linkedEntity.WorldToUIPosition(_worldPositionClip.BeginFrame._Value);
			}
			if (_anglesClip.FrameCount > 1)
			{
				_linkedEntity._Angles = _anglesClip.BeginFrame._Value;
			}
			if (_scaleClip.FrameCount > 1)
			{
				_linkedEntity._Scale = _scaleClip.BeginFrame._Value;
			}
			if (_colourClip.FrameCount > 1)
			{
				_linkedEntity._Colour.r = _colourClip.BeginFrame._Value.x;
				_linkedEntity._Colour.g = _colourClip.BeginFrame._Value.y;
				_linkedEntity._Colour.b = _colourClip.BeginFrame._Value.z;
			}
			if (_alphaClip.FrameCount > 1)
			{
				_linkedEntity._Colour.a = _alphaClip.BeginFrame._Value.x;
			}
			if ((_linkedEntity.Type == UI_TYPE.Sprite)
				&& (_spriteClip.FrameCount > 1))
			{
				(_linkedEntity as UISprite)._SpriteIndex = (int)_spriteClip.BeginFrame._Value.x;
			}
			if (_speedClip.FrameCount > 1)
			{
				_PlayingSpeed = _speedClip.BeginFrame._Value.x;
			}
		}
		_linkedEntity.UpdateEntity(null); // 변경 사항을 갱신한다.
	}

	/// @brief 재생 시간을 초기화하고 클립을 초기화한다.
	private void ResetClip()
	{
		// A null current frame makes UIClip.UpdateClip search for the segment that contains the
		// animation's elapsed time.
		_positionClip._CurrentFrame = null;
		_worldPositionClip._CurrentFrame = null;
		_anglesClip._CurrentFrame = null;
		_scaleClip._CurrentFrame = null;
		_colourClip._CurrentFrame = null;
		_alphaClip._CurrentFrame = null;
		_spriteClip._CurrentFrame = null;
		_speedClip._CurrentFrame = null;
	}

	/// @return 애니메이션 이름을 반환한다.
	public string Name
	{
		get { return _name; }
	}

	/// @return 재생 타입을 반환한다.
	public UI_PLAYBACK_TYPE PlayBackType
	{
		get { return _playbackType; }
	}

	/// @return 애니메이션 연결 객체를 반환한다.
	public UIPin LinkedEntity
	{
		get { return _linkedEntity; }
	}

	/// @return 위치 변화 클립을 반환한다.
	public UIClip Position
	{
		get { return _positionClip; }
	}

	/// @return 월드 위치 변화 클립을 반환한다.
	public UIClip WorldPosition
	{
		get { return _worldPositionClip; }
	}

	/// @return 회전 변화 클립을 반환한다.
	public UIClip Angles
	{
		get { return _anglesClip; }
	}

	/// @return 크기 변화 클립을 반환한다.
	public UIClip Scale
	{
		get { return _scaleClip; }
	}

	/// @return 색상 변화 클립을 반환한다.
	public UIClip Colour
	{
		get { return _colourClip; }
	}

	/// @return 투명도 변화 클립을 반환한다.
	public UIClip Alpha
	{
		get { return _alphaClip; }
	}

	/// @return 스프라이트 변화 클립을 반환한다.
	public UIClip Sprite
	{
		get { return _spriteClip; }
	}

	/// @return 속도 변화 클립을 반환한다.
	public UIClip Speed
	{
		get { return _speedClip; }
	}

	/// @return 애니메이션 경과 시간을 반환한다.
	public float ElapsedTime
	{
		get { return _elapsedTime; }
	}
}

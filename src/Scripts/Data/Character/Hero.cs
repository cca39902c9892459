/// <summary>
/// Runs the single hero that patrols back and forth between two points, alternating walk and rest
/// phases, and plays reaction animations. Initialise builds one "hero" object with this component,
/// a shadow and a model, then calls Reset and ChangeModel. All state is static, so every public
/// call acts on that one instance and does nothing until Initialise has run, because each checks
/// _hero first. FixedUpdate counts down a phase timer, sets a target position and yaw, and Move
/// eases the real transform toward them. Clear, fail and party animations freeze the patrol facing
/// forward until SetAnimation(idle) is called.
/// </summary>
public class Hero : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Moving from one point to the other takes 2.5 s of walking. Each walk phase lasts 1.25 s, so
    /// a full crossing spans two walk phases with a rest in between.
    /// </summary>
    const float MOVE_DURATION = 2.5f;
    const float WALK_DURATION = 1.25f;
    const float REST_DURATION = 2.5f;
    /// <summary>
    /// Used as a per-step easing factor: with a deltaTime of 0.02, each step closes 7% of the
    /// remaining gap.
    /// </summary>
    const float INTERPOLATION_SPEED = 3.5f;

    static CHARACTER_TYPE    _type = CHARACTER_TYPE.Novice;
    static UnityEngine.GameObject _heroObject = null;
    static UnityEngine.GameObject _modelObject = null;
    static UnityEngine.Transform  _cachedTransform = null;
    static UnityEngine.Transform  _cachedHeadTransform = null;
    static Hero             _hero = null;
    static UnityEngine.Animation  _modelAnimation = null;

    // move
    static UnityEngine.Vector3 _leftPoint   = UnityEngine.Vector3.zero;
    static UnityEngine.Vector3 _rightPoint  = UnityEngine.Vector3.zero;
    /// <summary>
    /// Target position set by the patrol logic. The transform only follows it through Move.
    /// </summary>
    static UnityEngine.Vector3 _position    = UnityEngine.Vector3.zero;
    /// <summary>
    /// The clip most recently started. SetPause changes this clip's speed.
    /// </summary>
    static string    _lastAnimationName = "idle";

    static float _viewAngle   = 0f;
    static float _targetAngle = 0f;
    static float _moveTimer    = 0f;
    static float _moveProgress = 0f;
    static float _stateTimer = 0f;

    static bool _isMoveLeft = false;
    static bool _isWalk  = false;
    static bool _isWait = false;
    static bool _isPause = false;

    public static void Initialise(CHARACTER_TYPE characterType)
    {
        // Only one hero is ever built; later calls are ignored.
        if(_hero)
        {
			return;
		}
		
		_heroObject = new UnityEngine.GameObject("hero");
		_cachedTransform = _heroObject.transform;
		_position = new UnityEngine.Vector3(-7.5f, 2f, 4.5f);

		// The patrol spans 6.5 units along Z: 3 units to one side of the start and 3.5 to the
		// other.
		_leftPoint  = _position + new UnityEngine.Vector3(0f, 0f, 3f);
		_rightPoint = _position + new UnityEngine.Vector3(0f, 0f, -3.5f);
        _hero = _heroObject.AddComponent<Hero>();

		// shadow
        UnityEngine.GameObject shadowPrefab = Loader.LoadPrefab("sceneries/shadow", false);
        shadowPrefab.GetComponent<ShadowPlacer>()._ShadowHeight = 2.01f;
        shadowPrefab.transform.parent = _heroObject.transform;
        shadowPrefab.transform.localPosition = UnityEngine.Vector3.zero;
		
		// hero
		Reset();
		
		// model
        ChangeModel(characterType, true);
	}

	public static void Reset()
	{
		if(!_hero)
		{
			return;
		}
		
		_viewAngle = 0f;
        _targetAngle = 0f;
		
        _moveTimer = 0f;
        _moveProgress = 0f;
		
		_stateTimer = 0f;
		
        _isMoveLeft = false;
		_isWalk  = true;
		_isWait = false;
        _isPause = false;

		// Snaps both the target and the transform to the left point so Move does not ease in from
		// elsewhere. With _isWalk true and a zero timer, the first FixedUpdate flips into a 2.5 s
		// rest, and the first walk then heads from left to right.
		_cachedTransform.position = _position = _leftPoint;
		_cachedTransform.localEulerAngles = UnityEngine.Vector3.zero;
	}

    // character
    public static void ChangeModel(CHARACTER_TYPE characterType, bool isForce = false)
    {
        if(!_hero)
        {
			return;
		}
		
        // Initialise forces a load because the static _type can already equal the requested type
        // while no model exists yet.
        if(_type == characterType && !isForce)
        {
			return;
		}

        if(_modelObject)
        {
			UnityEngine.Object.Destroy(_modelObject);
		}

        _type = characterType;
        _modelObject = Loader.LoadPrefab(string.Format("heroes/{0}", _type.ToString()), false);
        _modelObject.transform.parent = _heroObject.transform;
        _modelObject.transform.localPosition = UnityEngine.Vector3.zero;
        _modelObject.transform.localEulerAngles = new UnityEngine.Vector3(0f, -90f, 0f);
		
		// animation
        _modelAnimation = _modelObject.GetComponent<UnityEngine.Animation>();

        // head
        _cachedHeadTransform = _modelObject.transform.Find("Armature/root/body/neck/head");

        // animation
        SetAnimation(HERO_ANIMATION_TYPE.idle);
    }

    // animation
    public static void SetAnimation(HERO_ANIMATION_TYPE animationType)
    {
        if(!_hero)
        {
			return;
		}

        // Any type not listed below, including idle, plays "idle".
        _lastAnimationName = "idle";
        switch(animationType)
        {
            case HERO_ANIMATION_TYPE.clear:
                _lastAnimationName = "clear";
                break;
            case HERO_ANIMATION_TYPE.fail:
                _lastAnimationName = "fail";
                break;
            case HERO_ANIMATION_TYPE.party:
                _lastAnimationName = "party";
                break;
            case HERO_ANIMATION_TYPE.attack:
                _lastAnimationName = "attack";
                break;
            case HERO_ANIMATION_TYPE.walk:
                _lastAnimationName = "walk";
                break;
            case HERO_ANIMATION_TYPE.skill:
                // The clip name comes from the character type, so Novice plays "skill_novice".
                _lastAnimationName = string.Format("skill_{0}", _type.ToString()).ToLower();
                break;
        }

        _modelAnimation[_lastAnimationName].speed = 1f;
        _modelAnimation.CrossFade(_lastAnimationName);

        switch(animationType)
        {
            case HERO_ANIMATION_TYPE.clear:
            case HERO_ANIMATION_TYPE.fail:
            case HERO_ANIMATION_TYPE.party:
                // These reactions face the camera and enter the wait state, which halts the
                // patrol.
                SetForwardTurn(true);
                break;
            case HERO_ANIMATION_TYPE.attack:
            case HERO_ANIMATION_TYPE.skill:
                // Attack and skill play once, and idle is queued to follow them. The hero turns
                // forward without waiting, so the patrol resumes after the timer set in
                // SetForwardTurn.
                _lastAnimationName = "idle";
                SetForwardTurn(false);
                _modelAnimation[_lastAnimationName].speed = 1f;
                _modelAnimation.CrossFadeQueued(_lastAnimationName);
                break;
            case HERO_ANIMATION_TYPE.idle:
                // Releases the wait state so FixedUpdate resumes the patrol.
                _isWait = false;
                break;
        }
    }

    public static void SetPause(bool pause)
    {
        if(!_hero)
        {
			return;
		}

        _isPause = pause;

        // Skips the speed change when the model has no clip by that name.
        if(!_modelAnimation[_lastAnimationName])
        {
			return;
		}
		
        if(_isPause)
        {
            // A pause slows the clip to 1/40 speed instead of stopping it.
            _modelAnimation[_lastAnimationName].speed = 1f / 40f;
        }
        else
        {
            _modelAnimation[_lastAnimationName].speed = 1f;
        }
    }

    static void SetForwardTurn(bool isWait)
    {
        // A hero that was walking rests for the full 2.5 s. One that was already resting gets only
        // 0.5 s before the next walk.
        if(_isWalk)
        {
            _stateTimer = REST_DURATION;
        }
        else
        {
            _stateTimer = 0.5f;
        }
        
        _isWait = isWait;
        _isWalk = false;
        _targetAngle = 0f;
    }

    void FixedUpdate()
    {
        if(_isPause)
        {
            return;
        }
		
        // While waiting, the phase and move timers are frozen, and only the easing toward the
        // current target runs.
        if(_isWait)
        {
            Move();
            return;
        }

        _stateTimer -= UnityEngine.Time.deltaTime;
        if(_stateTimer < 0f)
        {
            // The timer is reassigned rather than reduced, so any overshoot below zero is dropped.
            _isWalk = !_isWalk;
            if(_isWalk)
            {
                _stateTimer = WALK_DURATION;
                SetAnimation(HERO_ANIMATION_TYPE.walk);
            }
            else
            {
                _targetAngle = 0f;
                _stateTimer = REST_DURATION;
                SetAnimation(HERO_ANIMATION_TYPE.idle);
            }
        }

        if(_isWalk)
        {
            _moveTimer += UnityEngine.Time.deltaTime;
            // For example, a _moveTimer of 1.25 gives a progress of 0.5, which puts the target
            // halfway along.
            _moveProgress = _moveTimer / MOVE_DURATION;
            // Yaw is -90 when heading left and 90 when heading right. Rest and forward turns reset
            // it to 0.
            _targetAngle = _isMoveLeft ? -90f : 90f;

            if(_isMoveLeft)
            {
                // Lerp clamps progress at 1, so an overshoot lands exactly on the end point.
                _position = UnityEngine.Vector3.Lerp(_rightPoint, _leftPoint, _moveProgress);
            }
            else
            {
                _position = UnityEngine.Vector3.Lerp(_leftPoint, _rightPoint, _moveProgress);
            }

            if(_moveProgress >= 1f)
            {
                // Subtracting the duration carries any overshoot into the next leg, and the
                // direction flips.
                _moveTimer -= MOVE_DURATION;
                _isMoveLeft = !_isMoveLeft;
            }
        }

        Move();
    }

    void Move()
    {
        // Both control values are the target, so the angle is pulled toward _targetAngle by a
        // factor of deltaTime times 3.5.
        _viewAngle = Math.QuadraticBezierCurves(_viewAngle, _targetAngle, _targetAngle, UnityEngine.Time.deltaTime * INTERPOLATION_SPEED);
        _cachedTransform.position = UnityEngine.Vector3.Lerp(_cachedTransform.position, _position, UnityEngine.Time.deltaTime * INTERPOLATION_SPEED);
        // Only yaw is set; the two-argument Vector3 leaves z at 0.
        _cachedTransform.localEulerAngles = new UnityEngine.Vector3(0f, _viewAngle);
    }

    // get
    public static UnityEngine.Vector3 HeroPosition
    {
        get { return _cachedTransform.position; }
    }
    
    public static UnityEngine.Vector3 HeadPosition
    {
        get { return _cachedHeadTransform.position; }
    }
}

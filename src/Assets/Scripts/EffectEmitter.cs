/*
 * Spawns effects from an object placed in the scene. After a play delay it runs for _Duration,
 * once or repeatedly, and every _Interval emits _NumberOfEmit effects. Each effect is built by
 * copying _BaseState and randomising the groups that _OffsetState enables, then placed and
 * oriented from this transform and handed to EffectManager.PlayEffect. FixedUpdate drives Play,
 * which calls Emit, which calls PlayEffect; Destroy runs its own timer and can remove the
 * component or the whole object. Start must run first, since it creates the manager and sets the
 * timers.
 */
using UnityEngine;

/// <summary>
/// Basically attached to Prefabs for editing.
/// </summary>
public class EffectEmitter : MonoBehaviour 
{
	/* Just a parameters */
	private const float				EPSILON						= 0.9999995f;


	#region Attributes
	public						EMITTER_PLAY_TYPE _PlayType						= EMITTER_PLAY_TYPE.None;
	public						AUDIO_EFFECT _EffectAudio						= AUDIO_EFFECT.None;
	public						CAMERA_WIGGLE_PRESET _CameraWiggle				= CAMERA_WIGGLE_PRESET.None;

	public						EMITTER_DESTROY_TYPE _DestroyType				= EMITTER_DESTROY_TYPE.None;

	/// <summary>
	/// Made negative in Start so playing and emitting wait this many seconds; its sign is ignored.
	/// </summary>
	public						float _PlayDelay								= 0;
	public						float _DestructionDelay							= 0;

	public						float _Duration									= 5;
	public						float _Interval									= 0.25f;
	public						int _NumberOfEmit								= 1;

	/// <summary>
	/// True places each effect in world space at this object's position; false links the effect to
	/// this transform so it follows it.
	/// </summary>
	public						bool _IsUseSelfBase								= true;
	public						bool _IsUseSelfDirection						= true;

	public						EffectState _BaseState							= new EffectState();
	public						EffectState _OffsetState						= new EffectState();

	/// <summary>
	/// Reused for every emission; EffectManager hands it to a pooled effect, whose Reset copies it.
	/// </summary>
	private						EffectState _resultState						= new EffectState();

	private						Transform _cachedTransform						= null;

	/// <summary>
	/// Negative during the play delay; Emit does nothing until it reaches zero.
	/// </summary>
	private						float _playTimer								= 0;
	private						float _emitTimer								= 0;
	private						float _destructionTimer							= 0;

	private						float _playProgress								= 0;
	private						float _emitProgress								= 0;
	private						float _destructionProgress						= 0;
	#endregion


	/// <summary>
	/// Initialise EffectManager singleton and setup base time information.
	/// </summary>
	private void Start()
	{
		EffectManager.Initialise();

		_cachedTransform							= base.transform;
		_playTimer									= -Mathf.Abs(_PlayDelay);
		// Starting full means the first emission happens on the first playing step instead of one
		// interval later.
		_emitTimer									= _Interval;
	}

	private void FixedUpdate()
	{
		if (EffectManager._IsPauseEffects) return;

		Play();
		Destroy();
	}

	/// <summary>
	/// Check play time and count current time.
	/// </summary>
	private void Play()
	{
		if (_PlayType == EMITTER_PLAY_TYPE.None) return;
		// Clamped so progress never divides by zero or a tiny number.
		if (_Duration < EffectVariable.EMIT_INTERVAL_MINIMUM) _Duration = EffectVariable.EMIT_INTERVAL_MINIMUM;

		_playTimer									+= Time.deltaTime;
		_playProgress								= _playTimer / _Duration;

		// Emit runs before the completion check, so the step that finishes the duration still
		// emits.
		Emit();

		if (_playProgress < EPSILON) return;

		// Subtracting one duration keeps the overshoot for the next cycle; types other than
		// Infinity then stop playing.
		_playTimer									-= _Duration;
		if (_PlayType != EMITTER_PLAY_TYPE.Infinity) _PlayType = EMITTER_PLAY_TYPE.None;
	}

	/// <summary>
	/// Check interval time and count current time and emit effect.
	/// </summary>
	private void Emit()
	{
		if (_playProgress < 0f) return;
		if (_Interval < EffectVariable.EMIT_INTERVAL_MINIMUM) _Interval = EffectVariable.EMIT_INTERVAL_MINIMUM;

		_emitTimer									+= Time.deltaTime;
		_emitProgress								= _emitTimer / _Interval;

		// Example: with a 0.25 s interval and 0.02 s steps, the timer starts at 0.25, reaches 0.27
		// on the first step, emits and drops to 0.02. At most one burst fires per step.
		if (_emitProgress < EPSILON) return;
		_emitTimer									-= _Interval;

		for (int i = 0 ; i < _NumberOfEmit ; i++) PlayEffect();

		// Sound and camera wiggle are triggered once per burst, not once per effect.
		Audio.PlayEffect(_EffectAudio);
		Wiggler.MakeWiggle(_CameraWiggle);
	}

	/// <summary>
	/// Calculate result effect and random compare between base state and offset state(add if operation).
	/// And initialise effect's position, direction.
	/// </summary>
	private void PlayEffect()
	{
		// Starting from a copy of the base means groups whose offset type is None keep the base
		// values and type.
		EffectState.Copy(_resultState, _BaseState);

		/* state compare */
		if (_OffsetState._MovingType		!= EFFECT_PLAY_TYPE.None)
		{
			_resultState._MovingType		= _OffsetState._MovingType;

			// Each value is picked by Math.RandomRange between the base and offset values.
			_resultState._Position			= Math.RandomRange(_BaseState._Position, _OffsetState._Position);
			_resultState._Velocity			= Math.RandomRange(_BaseState._Velocity, _OffsetState._Velocity);
			_resultState._Acceleration		= Math.RandomRange(_BaseState._Acceleration, _OffsetState._Acceleration);
		}

		if (_OffsetState._RotatingType		!= EFFECT_PLAY_TYPE.None)
		{
			_resultState._RotatingType		= _OffsetState._RotatingType;

			_resultState._EulerAngle		= Math.RandomRange(_BaseState._EulerAngle, _OffsetState._EulerAngle);
			_resultState._AngularVelocity	= Math.RandomRange(_BaseState._AngularVelocity, _OffsetState._AngularVelocity);
			_resultState._AngularAcceleration	= Math.RandomRange(_BaseState._AngularAcceleration, _OffsetState._AngularAcceleration);
		}

		if (_OffsetState._ScalingType		!= EFFECT_PINGPONG_TYPE.None)
		{
			_resultState._ScalingType		= _OffsetState._ScalingType;

			_resultState._BeginScale		= Math.RandomRange(_BaseState._BeginScale, _OffsetState._BeginScale);
			_resultState._EndScale			= Math.RandomRange(_BaseState._EndScale, _OffsetState._EndScale);
		}

		if (_OffsetState._ColouringType		!= EFFECT_PINGPONG_TYPE.None)
		{
			_resultState._ColouringType		= _OffsetState._ColouringType;

			_resultState._BeginColour.r		= Random.Range(_BaseState._BeginColour.r, _OffsetState._BeginColour.r);
			_resultState._BeginColour.g		= Random.Range(_BaseState._BeginColour.g, _OffsetState._BeginColour.g);
			_resultState._BeginColour.b		= Random.Range(_BaseState._BeginColour.b, _OffsetState._BeginColour.b);

			_resultState._EndColour.r		= Random.Range(_BaseState._EndColour.r, _OffsetState._EndColour.r);
			_resultState._EndColour.g		= Random.Range(_BaseState._EndColour.g, _OffsetState._EndColour.g);
			_resultState._EndColour.b		= Random.Range(_BaseState._EndColour.b, _OffsetState._EndColour.b);
		}

		if (_OffsetState._AlphaingType		!= EFFECT_PINGPONG_TYPE.None)
		{
			_resultState._AlphaingType		= _OffsetState._AlphaingType;

			_resultState._BeginColour.a		= Random.Range(_BaseState._BeginColour.a, _OffsetState._BeginColour.a);
			_resultState._EndColour.a		= Random.Range(_BaseState._EndColour.a, _OffsetState._EndColour.a);
		}

		/* Only Random range is needed */
		if (_BaseState._TextureIndex		> -1) _resultState._TextureIndex	= Random.Range(_BaseState._TextureIndex, _OffsetState._TextureIndex + 1);

		/* initialisation */		
		if (_IsUseSelfBase)
		{
			// _Position was relative to the emitter; adding the world position makes it absolute
			// for an unlinked effect.
			_resultState._Position			+= _cachedTransform.position;
			_resultState._parent			= null;
		}
		else
			_resultState._parent			= _cachedTransform;
		
		if (_IsUseSelfDirection)
		{
			Vector3 tempVelocityVector		= _resultState._Velocity;
			Vector3 tempAccelerationVector	= _resultState._Acceleration;

			Vector3 tempRightVector				= _cachedTransform.right;
			Vector3 tempUpVector				= _cachedTransform.up;
			Vector3 tempForwardVector			= _cachedTransform.forward;

			// Local components become emitter axes: a velocity of (0, 0, 2) becomes twice this
			// transform's forward vector. Position and angles are not rotated.
			_resultState._Velocity			= tempVelocityVector.x * tempRightVector 
											+ tempVelocityVector.y * tempUpVector 
											+ tempVelocityVector.z * tempForwardVector; 

			_resultState._Acceleration		= tempAccelerationVector.x * tempRightVector 
											+ tempAccelerationVector.y * tempUpVector 
											+ tempAccelerationVector.z * tempForwardVector; 
		}

		EffectManager.PlayEffect(_resultState);
	}

	/// <summary>
	/// Calculate destruct time and if it is right time to do, then destroy this emitter or object itself.
	/// </summary>
	private void Destroy()
	{
		if (_DestroyType == EMITTER_DESTROY_TYPE.None) return;

		_destructionTimer							+= Time.deltaTime;
		_destructionProgress						= _destructionTimer / _DestructionDelay;

		// A delay of 0 gives infinite progress once any time has passed, so destruction happens on
		// the first step.
		if (_destructionProgress < EPSILON) return;

		if (_DestroyType == EMITTER_DESTROY_TYPE.Emitter)
		{
			// Removes only this component; the object and any effects already playing stay.
			Destroy(this);
		}
		else if (_DestroyType == EMITTER_DESTROY_TYPE.Object)
		{
			Destroy(base.gameObject);
		}
	}
}

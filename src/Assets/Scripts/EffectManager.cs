using UnityEngine;

/* For effect numbers */
public static class EffectVariable
{
	/* It works only for realtime playing */
	public static float EMIT_INTERVAL_MINIMUM	= 0.02f;
}

/// <summary>
/// Serializable, so the emitter's EffectState fields show in the inspector and are saved with
/// prefabs.
/// </summary>
[System.Serializable]
public class EffectState
{
	/// <summary>
	/// Effect translating type
	/// </summary>
	public EFFECT_PLAY_TYPE _MovingType		= EFFECT_PLAY_TYPE.None;
	/// <summary>
	/// Effect rotating type
	/// </summary>
	public EFFECT_PLAY_TYPE _RotatingType	= EFFECT_PLAY_TYPE.None;
	/// <summary>
	/// Effect scaling type
	/// </summary>
	public EFFECT_PINGPONG_TYPE _ScalingType= EFFECT_PINGPONG_TYPE.None;
	/// <summary>
	/// Effect look at target type
	/// </summary>
	public EFFECT_LOOKAT_TYPE _LookAtType	= EFFECT_LOOKAT_TYPE.None;

	/// <summary>
	/// Effect changing colour?
	/// </summary>
	public EFFECT_PINGPONG_TYPE	_ColouringType	= EFFECT_PINGPONG_TYPE.None;
	/// <summary>
	/// Effect changing alpha?
	/// </summary>
	public EFFECT_PINGPONG_TYPE _AlphaingType	= EFFECT_PINGPONG_TYPE.None;

	/// <summary>
	/// Effect linked transform
	/// </summary>
	public Transform _parent				= null;

	/// <summary>
	/// Effect texture uv index. It works only for spritesheet.
	/// </summary>
	public int _TextureIndex				= 0;
	/// <summary>
	/// Effect texture src
	/// </summary>
	public string _Texture					= "entities/particle";

	/// <summary>
	/// Effect translation distance
	/// </summary>
	public Vector3 _Position				= Vector3.zero;
	/// <summary>
	/// Effect translating speed
	/// </summary>
	public Vector3 _Velocity				= Vector3.zero;
	/// <summary>
	/// Effect translating acceleration rate
	/// </summary>
	public Vector3 _Acceleration			= Vector3.zero;

	/// <summary>
	/// Effect rotation angle
	/// </summary>
	public Vector3 _EulerAngle				= Vector3.zero;
	/// <summary>
	/// Effect rotating speed
	/// </summary>
	public Vector3 _AngularVelocity			= Vector3.zero;
	/// <summary>
	/// Effect rotating acceleration rate
	/// </summary>
	public Vector3 _AngularAcceleration		= Vector3.zero;

	/// <summary>
	/// Effect start size
	/// </summary>
	public Vector2 _BeginScale				= Vector2.one;
	/// <summary>
	/// Effect end size
	/// </summary>
	public Vector2 _EndScale				= Vector2.one;
	/// <summary>
	/// Effect texture spritesheet's information(width, height)
	/// </summary>
	public Vector2 _SpriteSize				= Vector2.one * 4;

	/// <summary>
	/// Effect start colour
	/// </summary>
	public Color _BeginColour				= Color.white;
	/// <summary>
	/// Effect end colour
	/// </summary>
	public Color _EndColour					= Color.white;

	/// <summary>
	/// Effect duration time
	/// </summary>
	public float _Duration					= 0.5f;

	/// <summary>
	/// The destination comes first. A field added to EffectState must also be copied here, or
	/// pooled effects keep stale values. _parent is copied as a reference.
	/// </summary>
	public static void Copy(EffectState copy, EffectState original)
	{
		// If either argument is null, nothing happens.
		if (copy == null || original == null) return;

		copy._MovingType				= original._MovingType;
		copy._RotatingType				= original._RotatingType;
		copy._ScalingType				= original._ScalingType;
		copy._LookAtType				= original._LookAtType;
		copy._ColouringType				= original._ColouringType;
		copy._AlphaingType				= original._AlphaingType;
		copy._parent					= original._parent;

		copy._Texture					= original._Texture;
		copy._Position					= original._Position;
		copy._EulerAngle				= original._EulerAngle;
		copy._Velocity					= original._Velocity;
		copy._Acceleration				= original._Acceleration;
		copy._AngularVelocity			= original._AngularVelocity;
		copy._AngularAcceleration		= original._AngularAcceleration;
		copy._BeginScale				= original._BeginScale;
		copy._EndScale					= original._EndScale;
		copy._SpriteSize				= original._SpriteSize;
		copy._BeginColour				= original._BeginColour;
		copy._EndColour					= original._EndColour;
		copy._Duration					= original._Duration;
		copy._TextureIndex				= original._TextureIndex;
	}
}

/// <summary>
/// An class to control effects
/// </summary>
public class EffectManager : MonoBehaviour
{
	/// <summary>
	/// Size of the effect pool
	/// </summary>
	private const int				EFFECT_POOL_SIZE	= 300;

	/* It is for interrupt emitter processing */
	public static bool _IsPauseEffects = false;

	/// <summary>
	/// Effect containers
	/// </summary>
	private static Effect[]			_effects		= null;
	/// <summary>
	/// It will be EffectManager singleton's gameObject
	/// </summary>
	private static GameObject 		_managerObject	= null;
	/// <summary>
	/// EffectManager singleton
	/// </summary>
	private static EffectManager	_effectManager	= null;

	/// <summary>
	/// Effect play index. It was needed for distribution playing effects.
	/// </summary>
	private static int				_effectPlayIndex= 0;

	#region Initialisation
	/// <summary>
	/// Check EffectManager's singleton is exist or not.
	/// If it ain't, make a singleton.
	/// </summary>
	public static void Initialise()
	{
		// Unity's null check also counts a destroyed manager as missing, so it is rebuilt.
		if (_effectManager) return;

		_managerObject								= new GameObject("effect_manager");
		_effectManager								= _managerObject.AddComponent<EffectManager>();
		_effectManager.Create();

		// Camera look-at calls Camera.main every tick, so a camera tagged MainCamera is made if
		// none exists.
		if (Camera.main) return;

		GameObject tempMainCameraObject				= new GameObject("main_camera");

		tempMainCameraObject.AddComponent<Camera>();
		tempMainCameraObject.tag					= "MainCamera";
	}
	#endregion

	#region Attribute Functions
	/// <summary>
	/// Loading emitter and emit effect that you wanted.
	/// </summary>
	/// <param name="emitterName">Emitter name, It searchs file list at resources/effects</param>
	/// <param name="position">Emit position(World space, or local to the parent when there is one)</param>
	/// <param name="forward">Emit forward direction</param>
	/// <param name="parent">Emitter parent object. It can be NULL</param>
	/// <returns>Instantiated emitter object(GameObject class)</returns>
	public static GameObject PlayEmitter(string emitterName, Vector3 position, Vector3 forward, Transform parent = null)
	{
		GameObject tempResult				= Loader.LoadPrefab(string.Format("effects/{0}", emitterName), false);
		// The parent is set before localPosition, so the position is relative to the parent. With
		// no parent, it is in world space.
		tempResult.transform.parent			= parent;
		tempResult.transform.forward		= forward;
		tempResult.transform.localPosition	= position;

		return tempResult;
	}

	/// <summary>
	/// Loading emitter and emit effect that you wanted. However forward direction is Vector3.forward.
	/// </summary>
	/// <param name="emitterName">Emitter name, It searchs file list at resources/effects</param>
	/// <param name="position">Emit position(World space, or local to the parent when there is one)</param>
	/// <param name="parent">Emitter parent object. It can be NULL</param>
	/// <returns>Instantiated emitter object(GameObject class)</returns>
	public static GameObject PlayEmitter(string emitterName, Vector3 position, Transform parent = null)
	{
		return PlayEmitter(emitterName, position, Vector3.forward, parent);
	}

	/// <summary>
	/// Play an effect.
	/// </summary>
	/// <param name="state">A state of effect which they have an effect information to process.</param>
	public static void PlayEffect(EffectState state)
	{
		Initialise();
		Effect tempEffect = _effectManager.GetEffect();
		// GetEffect returns null when the pool has not been built.
		if (!tempEffect) return;

		tempEffect.Reset(state);
	}

	/// <summary>
	/// Stop every effects that they are now playing.
	/// </summary>
	public static void StopAllEffect()
	{
		Initialise();
		for (int i = 0 ; i < _effects.Length ; i++) _effects[i].TurnOff();
	}

	#endregion

	#region Main Function
	/// <summary>
	/// Get the effect which can be playable now.
	/// </summary>
	/// <returns>Return effect object which can play an effect.</returns>
	private Effect GetEffect()
	{
		if (_effects == null) return null;

		// Slots are handed out round-robin whether or not they are still playing. With more than
		// 300 live effects, the one issued 300 calls earlier restarts.
		Effect tempResult					= _effects[_effectPlayIndex];
		_effectPlayIndex++;

		/* It is not real infinity. */
		if (_effectPlayIndex > EFFECT_POOL_SIZE - 1) _effectPlayIndex = 0;
		return tempResult;
	}

	/// <summary>
	/// Create effects pool for singleton.
	/// </summary>
	private void Create()
	{
		_effects						= new Effect[EFFECT_POOL_SIZE];

		for (int i = 0 ; i < EFFECT_POOL_SIZE ; i++) _effects[i] = CreateEffect();

		// Clears the pause each time a pool is built.
		_IsPauseEffects					= false;
	}

	/// <summary>
	/// Create one effect
	/// </summary>
	/// <returns>Return effect object instantiated by this function.</returns>
	private Effect CreateEffect()
	{
		GameObject tempEffectObject		= new GameObject("effect");
		// Child of the manager and hidden, so 300 pooled objects stay out of the hierarchy.
		tempEffectObject.transform.parent	= _effectManager.transform;
		tempEffectObject.hideFlags		= HideFlags.HideInHierarchy;

		Effect tempEffectComponent		= tempEffectObject.AddComponent<Effect>();
		// Initialise leaves the effect inactive until PlayEffect resets it.
		tempEffectComponent.Initialise();

		return tempEffectComponent;
	}
	#endregion
}

/*
 * Animates one pooled sprite quad. Reset copies an EffectState in, shows the object and lays out
 * its position, vertices, UVs and colour. After that, each physics step advances a timer to a 0–1
 * progress, which drives the sprite frame, movement, facing, rotation, size and vertex colour
 * until progress passes 1 and the effect hides itself. Initialise must run once before Reset,
 * because Reset and every step write to the mesh and renderer it creates. EffectManager's pause
 * flag freezes every step.
 */
using UnityEngine;

/// <summary>
/// Basically attached to new game object
/// </summary>
public class Effect : MonoBehaviour
{
	#region Component Variables
	private Transform			_cachedTransform = null;
	/// <summary>
	/// When set, the effect's position is this transform's position plus _State._Position, so it
	/// follows a moving parent.
	/// </summary>
	private Transform			_linkedTransform = null;

	private MeshRenderer		_cachedMeshRenderer = null;
	private Mesh				_cachedMesh = null;
	#endregion

	#region State Variables
	/// <summary>
	/// Private properties for init
	/// </summary>
	private float				_uvFPS				= 0f;
	/// <summary>
	/// Seconds since Reset; divided by _State._Duration to give _progress, which drives frame
	/// choice, scaling and colouring.
	/// </summary>
	private float				_timer				= 0f;
	private float				_progress			= 0f;

	/// <summary>
	/// Public attribute to setup effect.
	/// </summary>	
	public EffectState			_State				= new EffectState();
	#endregion

	#region Processing Variables
	/// <summary>
	/// Private properties for calculation
	/// </summary>
	private Vector3				_lastPosition		= Vector3.zero;
	private Vector2				_dividedIndex		= Vector2.zero;
	private Color				_resultColour		= Color.white;
	/// <summary>
	/// Last cell written to the mesh UVs; -1 means none yet, so the next CalculateUV always writes.
	/// </summary>
	private int					_lastUVIndex		= -1;
	#endregion

	#region MonoFunction
	/// <summary>
	/// Make new mesh and link material for plane
	/// </summary>
	public void Initialise()
	{
		_cachedTransform						= base.transform;

		MeshFilter tempMeshFilter				= base.gameObject.AddComponent<MeshFilter>();
		// The 0.5 size is temporary: ResetTransform and Scale overwrite the vertices from the
		// state's scales.
		tempMeshFilter.sharedMesh				= _cachedMesh = Geometry.CreateRectangle(new Vector2(0.5f, 0.5f), true, true);
		
		_cachedMeshRenderer						= base.gameObject.AddComponent<MeshRenderer>();
		_cachedMeshRenderer.sharedMaterial		= Loader.LoadMaterial("effect", _State._Texture);

		base.gameObject.layer					= LayerMask.NameToLayer("layer_level");

		// Stays hidden in the pool until Reset hands it a state.
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Setup a new effect.
	/// </summary>
	/// <param name="state">Setup attribute.</param>
	public void Reset(EffectState state)
	{
		if (state == null) return;

		// Copying into this effect's own _State matters because Move and Rotate change its
		// velocity, position and angles each step, while the caller's state object, such as an
		// emitter's reused result state, must stay untouched.
		EffectState.Copy(_State, state);
		_linkedTransform				= _State._parent;
		_lastPosition					= Vector3.zero;
		// Resetting to -1 forces CalculateUV below to write UVs even if the new cell equals the
		// one the previous use ended on.
		_lastUVIndex					= -1;

		base.gameObject.SetActive(true);
		_cachedMeshRenderer.sharedMaterial	= Loader.LoadMaterial("effect", _State._Texture);

		/* If naturally sprite value was not inserted, it should be 1 * 1 */
		if (_State._SpriteSize.x == 0) _State._SpriteSize.x		= 1;
		// Done before _uvFPS and CalculateUV, which divide by the sheet width.
		if (_State._SpriteSize.y == 0) _State._SpriteSize.y		= 1;

		_progress						= 0f;
		_timer							= 0f;
		// Number of cells, so an animated sheet steps through every cell once over the duration: a
		// 4 by 4 sheet has 16 cells, and progress 0.5 shows cell 8.
		_uvFPS							= _State._SpriteSize.x * _State._SpriteSize.y;

		// First UVs, then position and base-size vertices, then the begin colour, so the first
		// drawn frame is complete before any step runs.
		CalculateUV();
		ResetTransform();
		ResetColour();
	}

	/// <summary>
	/// Turn off this effect.
	/// </summary>
	public void TurnOff()
	{
		base.gameObject.SetActive(false);
		// Dropping the link stops this pooled effect from following, or holding on to, that
		// transform.
		_linkedTransform				= null;
	}

	/// <summary>
	/// Reset effect's transform
	/// </summary>
	private void ResetTransform()
	{
		// Unlinked effects keep _lastPosition at zero, so _Position is used as a world position.
		if (_linkedTransform) 
			_lastPosition				= _linkedTransform.position;

		_cachedTransform.position		= _lastPosition + _State._Position;
		_cachedTransform.localEulerAngles		= _State._EulerAngle;

		// Vertices span the scale centred on the origin: a begin scale of (2, 1) gives corners at
		// ±1 on x and ±0.5 on y.
		Vector2 tempHalfScale			= _State._BeginScale * 0.5f;
		Vector3[] tempVertices			= new Vector3[4];
		tempVertices[0]					= new Vector3(-tempHalfScale.x, tempHalfScale.y);
		tempVertices[1]					= new Vector3(tempHalfScale.x, tempHalfScale.y);
		tempVertices[2]					= new Vector3(-tempHalfScale.x, -tempHalfScale.y);
		tempVertices[3]					= new Vector3(tempHalfScale.x, -tempHalfScale.y);

		_cachedMesh.vertices			= tempVertices;

		switch (_State._LookAtType)
		{
			case EFFECT_LOOKAT_TYPE.Camera:
				// LookAt turns the object's +Z toward the camera; the half turn about its own Y
				// then points the opposite side at it.
				_cachedTransform.LookAt(Camera.main.transform);
				_cachedTransform.Rotate(0f, 180f, 0f, Space.Self);
			break;
		}
	}

	/// <summary>
	/// Reset effect's colour
	/// </summary>
	private void ResetColour()
	{
		_resultColour						= _State._BeginColour;

		switch (_State._ColouringType)
		{
			case EFFECT_PINGPONG_TYPE.Play:
			case EFFECT_PINGPONG_TYPE.PingPong:
				_resultColour.r				= _State._BeginColour.r;
				_resultColour.g				= _State._BeginColour.g;
				_resultColour.b				= _State._BeginColour.b;
			break;
		}

		switch (_State._AlphaingType)
		{
			case EFFECT_PINGPONG_TYPE.Play:
			case EFFECT_PINGPONG_TYPE.PingPong:
				_resultColour.a				= _State._BeginColour.a;
			break;
		}

		// Mesh.colors hands back a copy, so the array is filled and assigned back; the loop relies
		// on the mesh already holding one colour per vertex.
		Color[] tempColourArray				= _cachedMesh.colors;
		for (int i = 0 ; i < _cachedMesh.vertexCount ; i++) tempColourArray[i] = _resultColour;
		
		_cachedMesh.colors					= tempColourArray;
	}
	#endregion

	#region Effect Functions
	/// <summary>
	/// Processing effect's state.
	/// </summary>
	private void FixedUpdate()
	{
		// Skips the whole step, so timers do not advance while paused.
		if (EffectManager._IsPauseEffects) return;

		// Check runs first so every later step uses this step's progress.
		Check();
		CalculateUV();

		Move();
		// LookAt precedes Rotate because, with camera facing, Rotate adds the state's angles on
		// top of the fresh look rotation.
		LookAt();
		Rotate();
		Scale();
		Colouring();
	}

	/// <summary>
	/// Check this effect is over or not.
	/// </summary>
	private void Check()
	{
		_timer								+= Time.deltaTime;
		// Example: a 0.5 s duration reached after 25 steps of 0.02 s gives progress 1; the next
		// step pushes it over 1 and turns the effect off.
		_progress							= _timer / _State._Duration;

		if (_progress > 1f) TurnOff();
	}

	/// <summary>
	/// Calculate material's texture's uv (for animation).
	/// </summary>
	private void CalculateUV()
	{
		int tempUVIndex						= _State._TextureIndex;
		// A negative texture index means animate by progress; zero or more pins one fixed cell.
		if (tempUVIndex < 0) tempUVIndex	= (int)(_progress * _uvFPS);
		if (_lastUVIndex == tempUVIndex) return;

		_lastUVIndex						= tempUVIndex;
		
		// Integer division splits the cell index row by row: in a 4-wide sheet, index 6 gives row
		// 1, column 2.
		_dividedIndex.y						= _lastUVIndex / (int)_State._SpriteSize.x;
		_dividedIndex.x						= _lastUVIndex - _dividedIndex.y * (int)_State._SpriteSize.x;

		Vector2 tempReverseSpriteSize		= (Vector2)Math.Divide(1f, (Vector3)_State._SpriteSize);
		
		// Shifts right by one cell width per column and down by one cell height per row, since row
		// 0 starts at the top of the texture (v = 1).
		Vector2 tempOffsetVector			= new Vector2( tempReverseSpriteSize.x * _dividedIndex.x, 
															-tempReverseSpriteSize.y * _dividedIndex.y);

		Vector2[] tempVector2Array			= new Vector2[4];
		// Corners follow the vertex order top-left, top-right, bottom-left, bottom-right used by
		// ResetTransform and Scale.
		tempVector2Array[0]					= new Vector2(0f, 1f) + tempOffsetVector;
		tempVector2Array[1]					= new Vector2(tempReverseSpriteSize.x, 1f) + tempOffsetVector;
		tempVector2Array[2]					= new Vector2(0f, 1f - tempReverseSpriteSize.y) + tempOffsetVector;
		tempVector2Array[3]					= new Vector2(tempReverseSpriteSize.x, 1f - tempReverseSpriteSize.y) + tempOffsetVector;

		_cachedMesh.uv						= tempVector2Array;
	}

	/// <summary>
	/// Check translating type and Move effect.
	/// </summary>
	private void Move()
	{
		switch (_State._MovingType)
		{
			case EFFECT_PLAY_TYPE.None:
				// Returning here also skips the position update, so an effect with no movement
				// does not follow its linked transform.
				return;

			case EFFECT_PLAY_TYPE.Play:
				// Velocity is updated before position, so this step already moves at the new
				// speed: an acceleration of (0, -10, 0) with 0.02 s steps first adds -0.2 to the y
				// velocity.
				_State._Velocity			+= _State._Acceleration * Time.deltaTime;
				_State._Position			+= _State._Velocity * Time.deltaTime;
			break;
		}

		if (_linkedTransform) _lastPosition	= _linkedTransform.position;
		_cachedTransform.position			= _lastPosition + _State._Position;
	}

	/// <summary>
	/// Calculate effect direction.
	/// </summary>
	private void LookAt()
	{
		switch (_State._LookAtType)
		{
			case EFFECT_LOOKAT_TYPE.None:
				return;

			case EFFECT_LOOKAT_TYPE.Camera:
				_cachedTransform.LookAt(Camera.main.transform);
				_cachedTransform.Rotate(0f, 180f, 0f, Space.Self);
			break;
		}
	}

	/// <summary>
	/// Calculate effect's angular velocity and euler angle, and Rotate effect.
	/// </summary>
	private void Rotate()
	{
		switch (_State._RotatingType)
		{
			case EFFECT_PLAY_TYPE.None:
				return;

			case EFFECT_PLAY_TYPE.Play:
				_State._AngularVelocity			+= _State._AngularAcceleration * Time.deltaTime;
				_State._EulerAngle				+= _State._AngularVelocity * Time.deltaTime;
			break;
		}

		switch (_State._LookAtType)
		{
			case EFFECT_LOOKAT_TYPE.Camera:
				// With camera facing, LookAt has just reset the rotation, so the state's angles
				// are added as a spin on top; otherwise they are the whole local rotation.
				_cachedTransform.localEulerAngles	+= _State._EulerAngle;
			break;

			default:
				_cachedTransform.localEulerAngles	= _State._EulerAngle;
			break;
		}
	}

	/// <summary>
	/// Check scaling type and Scale effect.
	/// </summary>
	private void Scale()
	{
		// None leaves the vertices as ResetTransform laid them out from the begin scale.
		if (_State._ScalingType == EFFECT_PINGPONG_TYPE.None) return;

		Vector2 tempBeginScale				= _State._BeginScale;
		Vector2 tempMiddleScale				= tempBeginScale;
		Vector2 tempEndScale				= tempBeginScale;

		switch (_State._ScalingType)
		{
			case EFFECT_PINGPONG_TYPE.Play:
				// Play passes the end scale as both later control points, moving one way from
				// begin to end.
				tempMiddleScale				= tempEndScale = _State._EndScale;
			break;

			case EFFECT_PINGPONG_TYPE.PingPong:
				// PingPong passes the begin scale as first and last control point, with the end
				// scale in the middle.
				tempMiddleScale				= _State._EndScale;
			break;
		}

		// Halved because the vertices below are half-extents around the centre.
		Vector2 tempResultScale				= Math.QuadraticBezierCurves(tempBeginScale, tempMiddleScale, tempEndScale, _progress) * 0.5f;

		Vector3[] tempVertices				= new Vector3[4];
		tempVertices[0]						= new Vector3(-tempResultScale.x, tempResultScale.y);
		tempVertices[1]						= new Vector3(tempResultScale.x, tempResultScale.y);
		tempVertices[2]						= new Vector3(-tempResultScale.x, -tempResultScale.y);
		tempVertices[3]						= new Vector3(tempResultScale.x, -tempResultScale.y);
		
		_cachedMesh.vertices				= tempVertices;
	}

	/// <summary>
	/// Check colouring type, alphaing type and Change hardware colour of effect.
	/// </summary>
	private void Colouring()
	{
		// Starts from the begin colour, so a None colouring type keeps the begin RGB.
		_resultColour						= _State._BeginColour;

		switch (_State._ColouringType)
		{
			case EFFECT_PINGPONG_TYPE.Play:
				_resultColour				= Math.QuadraticBezierCurves(_State._BeginColour, 
																			_State._BeginColour, 
																			_State._EndColour, 
																			_progress);
			break;

			case EFFECT_PINGPONG_TYPE.PingPong:
				// The doubled end colour is the middle control point, with the begin colour as
				// first and last.
				_resultColour				= Math.QuadraticBezierCurves(_State._BeginColour, 
																			_State._EndColour * 2f, 
																			_State._BeginColour, 
																			_progress);
			break;
		}

		switch (_State._AlphaingType)
		{
			case EFFECT_PINGPONG_TYPE.Play:
				_resultColour.a				= Math.QuadraticBezierCurves(_State._BeginColour.a, 
																			_State._BeginColour.a, 
																			_State._EndColour.a, 
																			_progress);
			break;

			case EFFECT_PINGPONG_TYPE.PingPong:
				_resultColour.a				= Math.QuadraticBezierCurves(_State._BeginColour.a, 
																			_State._EndColour.a * 2f, 
																			_State._BeginColour.a, 
																			_progress);
			break;

			default:
				// Without an alpha animation the alpha goes back to the begin alpha, even when the
				// colour curve moved it.
				_resultColour.a				= _State._BeginColour.a;
			break;
		}
		
		Color[] tempColourArray				= _cachedMesh.colors;
		for (int i = 0 ; i < _cachedMesh.vertexCount ; i++) tempColourArray[i] = _resultColour;
		
		_cachedMesh.colors					= tempColourArray;
	}
	#endregion
}

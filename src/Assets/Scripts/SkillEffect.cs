using UnityEngine;
using System.Collections;

/// <summary>
/// SkillEffect class can control skill effect
/// </summary>
public class SkillEffect : MonoBehaviour 
{
	/// <summary>
	/// Just above Unity's Geometry queue of 2000, so the fog draws after opaque objects.
	/// </summary>
	private const int			FOG_RENDER_QUEUE	= 2001;				//convention for game

	/// <summary>
	/// Singleton for behaviours and SkillEffect
	/// </summary>
	private static GameObject 	_skillEffectObject	= null;
	private static GameObject 	_upperFogObject		= null;
	private static GameObject 	_lowerFogObject		= null;
	private static GameObject	_linkedEmitter		= null;

	private static SkillEffect	_skillEffect		= null;

	/// <summary>
	/// Meshes and materials for fog effect
	/// </summary>
	private static Mesh			_upperFogMesh		= null;
	private static Mesh			_lowerFogMesh		= null;
	private static Material		_upperFogMaterial	= null;
	private static Material		_lowerFogMaterial	= null;

	/// <summary>
	/// Fog information
	/// </summary>
	private static Color		_fogColour			= Color.white;
	private static float		_offset				= 0f;
	private static float		_fadeSpeed			= 0.5f;
	private static float		_pushSpeed			= 0.05f;

	#region Mono Functions
	/// <summary>
	/// Initial settings for SkillEffect singleton
	/// </summary>
	public static void Initialise()
	{
		if (_skillEffect) return;

		_skillEffectObject						= new GameObject("skill_effect");
		_skillEffect							= _skillEffectObject.AddComponent<SkillEffect>();

		_skillEffect.CreateFog();
	}
	#endregion

	#region Effect Functions
	/// <summary>
	/// Set skill effect around hero's head
	/// </summary>
	/// <param name="type">Skill effect type which want to play</param>
	public static void SetSkillEffect(CC_TYPE type)
	{
		// Only one linked emitter exists at a time. The previous one is destroyed first.
		ClearEmitter();

		switch (type)
		{
		  case CC_TYPE.Stun:
			// Placed at the head position with no parent, so it does not follow the hero.
			_linkedEmitter				= EffectManager.PlayEmitter("hammering", Hero.HeadPosition);
		  	break;  
		
		  case CC_TYPE.Fusrodah:
			_linkedEmitter				= EffectManager.PlayEmitter("fusrodah", Hero.HeadPosition);
		  	break;  
		
		  case CC_TYPE.Freeze:
			// Loaded directly, so it keeps the prefab's own transform.
			_linkedEmitter				= Loader.LoadPrefab("effects/frozen", false);
		  	break;  
		  
		  case CC_TYPE.Poison:
			_linkedEmitter				= Loader.LoadPrefab("effects/poison", false);

			// The colour is set before the fade, but FadeFog resets alpha to 0 and raises it
			// itself.
			SetFogColor(new Color(0.75f, 0.25f, 0.75f));
			SetFogHeight(1.95f, 1f);
			SetFogPushSpeed(0.05f);
			SetFogFade(true);
		  	break;  
		}
	}
	#endregion

	#region Fog Functions
	/// <summary>
	/// Get fog object's activation
	/// </summary>
	/// <returns>Return fog-effect's actication information. (true or false)</returns>
	public static bool GetFogActive()
	{
		Initialise();
    	return _upperFogObject.activeInHierarchy;
	}
	
	/// <summary>
	/// Set fog object's activation
	/// </summary>
	/// <param name="isActive">Fog-effect's actication value</param>
	public static void SetFogActive(bool isActive = true)
	{
		Initialise();

		_upperFogObject.SetActive(isActive);
    	_lowerFogObject.SetActive(isActive);

		// Turning the fog off also removes the linked emitter.
		if (!isActive) ClearEmitter();
	}

	/// <summary>
	/// Clear fog emitter effect
	/// </summary>
	public static void ClearEmitter()
	{
		if (!_linkedEmitter) return;
		
		// Destroys the emitter's whole GameObject, not only a component.
		Destroy(_linkedEmitter);
		_linkedEmitter							= null;
	}

	/// <summary>
	/// Run fading fog effect
	/// </summary>
	/// <param name="isIn">Fog-effect's actication value</param>
	public static void SetFogFade(bool isIn = true)
	{
		Initialise();
		
		// The name-based stop only affects coroutines started by name, so both calls must use the
		// string form. Only one fade runs at a time.
		_skillEffect.StopCoroutine("FadeFog");
		_skillEffect.StartCoroutine("FadeFog", isIn);
	}

	/// <summary>
	/// Set fog colour
	/// </summary>
	/// <param name="colour">Surround fog colour</param>
	public static void SetFogColor(Color colour)
	{
		Initialise();
		
		_fogColour 								= colour;
    	// One colour for each of the quad's 4 vertices.
    	Color[] colours 						= Geometry.GetColourArray(4, _fogColour);
    	_upperFogMesh.colors 					= colours;
    	_lowerFogMesh.colors 					= colours;
	}
	
	/// <summary>
	/// Set fog height
	/// </summary>
	/// <param name="upperHeight">Upper surround-fog sheet height</param>
	/// <param name="lowerHeight">Lower surround-fog sheet height</param>
	public static void SetFogHeight(float upperHeight = 1.0f, float lowerHeight = 0.5f)
	{
		Initialise();
		
		// x stays at 25, matching CreateFog.
		_upperFogObject.transform.localPosition	= new Vector3(25f, upperHeight);
    	_lowerFogObject.transform.localPosition	= new Vector3(25f, lowerHeight);
	}

	/// <summary>
	/// Set fog pushing speed
	/// </summary>
	/// <param name="speed">Pushing speed value</param>
	public static void SetFogPushSpeed(float speed = 0.05f)
	{
		// Only sets a static value, so it does not need Initialise.
		_pushSpeed								= speed;
	}

	/// <summary>
	/// Create fog meshes and materials
	/// </summary>
	private void CreateFog()
	{
		//upper fog
    	_upperFogObject 						= new GameObject("upper_fog");
    	_upperFogObject.transform.parent 		= transform;
    	_upperFogObject.transform.localPosition = new Vector3(25.0f, 1.0f);
    	MeshFilter upperFogFilter 				= _upperFogObject.AddComponent<MeshFilter>();
    	MeshRenderer upperFogRenderer 			= _upperFogObject.AddComponent<MeshRenderer>();
    	
		_upperFogMesh 							= Geometry.CreateRectangle(new Vector2(30.0f, 30.0f), false, true);
       	_upperFogMaterial 						= Loader.LoadMaterial("ui_add_alpha", "entities/cloud");
       	_upperFogMaterial.SetTextureScale("_MainTex", new Vector2(2.0f, 2.0f));
    	
		upperFogFilter.sharedMesh 				= _upperFogMesh;
    	upperFogRenderer.sharedMaterial 		= _upperFogMaterial;
    	upperFogRenderer.sharedMaterial.renderQueue = FOG_RENDER_QUEUE;
    	
		//lower fog
    	_lowerFogObject 						= Instantiate(_upperFogObject, new Vector3(0.0f, 0.5f), Quaternion.Euler(0.0f, 90.0f, 0.0f)) as GameObject;
    	_lowerFogObject.name 					= "lower_fog";
    	_lowerFogObject.transform.parent 		= transform;
    	_lowerFogMesh 							= _lowerFogObject.GetComponent<MeshFilter>().sharedMesh;
    	// Renderer.material makes a separate material instance, so the lower fog can scroll on V
    	// while the upper scrolls on U.
    	_lowerFogMaterial 						= _lowerFogObject.GetComponent<MeshRenderer>().material;
       	_lowerFogMaterial.SetTextureScale("_MainTex", new Vector2(2.0f, 2.0f));
    	
		// Both start hidden until a fade or SetFogActive shows them.
		_upperFogObject.SetActive(false);
    	_lowerFogObject.SetActive(false);
	}
	#endregion

	#region Main Function
	/// <summary>
	/// Migrate pushing fog effect function to update
	/// </summary>
	private void FixedUpdate()
	{
		PushFogOffset();
	}
	
	/// <summary>
	/// This function processes surround effect
	/// </summary>
	private void PushFogOffset()
	{
		// Only the upper object is checked because both are always switched together.
		if (!_upperFogObject.activeInHierarchy) return;

		_offset									+= Time.deltaTime * _pushSpeed;
		// Wraps the offset into 0 to 1 so it does not grow without bound.
		if (_offset > 1) _offset--;

    	_upperFogMaterial.SetTextureOffset("_MainTex", new Vector2(_offset, 0));
		_lowerFogMaterial.SetTextureOffset("_MainTex", new Vector2(0, _offset));
	}
	#endregion

	#region Coroutine Function
	/// <summary>
	/// Fading fog effect coroutine
	/// </summary>
	/// <param name="parameter">bool type parameter</param>
	/// <returns>Coroutine returns always NULL value</returns>
	private IEnumerator FadeFog(object parameter)
	{
		// Arrives boxed, because of the string overload of StartCoroutine.
		bool isIn								= (bool)parameter;
		float timer								= 0;

		_upperFogObject.SetActive(true);
		_lowerFogObject.SetActive(true);
		
		if (isIn)
		{
			_fogColour.a						= 0;
			
			while (true)
			{
				// With _fadeSpeed at 0.5, a fade takes about 2 seconds.
				timer							+= Time.deltaTime * _fadeSpeed;
				_fogColour.a					= timer;
				
				// The loop breaks before SetFogColor, so the meshes keep the last alpha at or
				// below 1.
				if (timer > 1) break;
				SetFogColor(_fogColour);
				
				yield return null;
			}
		}
		else
		{
			timer								= 1;
			_fogColour.a						= 1;

			while (true)
			{
				timer							-= Time.deltaTime * _fadeSpeed;
				_fogColour.a					= timer;

				if (timer < 0) break;
				SetFogColor(_fogColour);

				yield return null;
			}

			// Only a fade-out hides the fog. A fade-in leaves it active.
			_upperFogObject.SetActive(false);
			_lowerFogObject.SetActive(false);
		}
	}
	#endregion
}

/// <summary>
/// Builds the battle scenery once under a "scenery_manager" object: a land quad, a wall prefab and
/// a theme scenery prefab. Theme indices are 0-based, but asset names are 1-based. Initialise
/// returns false once the scenery exists. ChangeTheme builds it on the first call; after that, it
/// swaps the land and wall materials and replaces the scenery prefab whenever the theme differs
/// from the last one.
/// </summary>
public class SceneryManager : UnityEngine.MonoBehaviour
{
    private static UnityEngine.GameObject    _managerObject;
    private static SceneryManager            _sceneryManager;

    private static UnityEngine.GameObject             _sceneryObject;
    private static UnityEngine.MeshRenderer 	      _landRenderer;
	private static UnityEngine.MeshRenderer           _wallRenderer; 
    private static int                _previousThemeIndex = -1;

    public static bool Initialise(int themeIndex)
	{
        if(_sceneryManager)
        {
			return false;
		}
		
        _managerObject = new UnityEngine.GameObject("scenery_manager");
        _sceneryManager = _managerObject.AddComponent<SceneryManager>();
        _sceneryManager.Create(themeIndex);
		return true;
	}

    public static void ChangeTheme(int themeIndex)
    {
		// The first call builds the scenery with the requested theme, so there is nothing to swap.
		if(Initialise(themeIndex))
		{
			return;
		}

		// Asking for the theme already shown does nothing.
		if(_previousThemeIndex == themeIndex)
		{
			return;
		}

        // land
        _landRenderer.sharedMaterial = Loader.LoadMaterial("land", string.Format("entities/land_theme_{0}", (themeIndex + 1)));
        
        // wall
        _wallRenderer.sharedMaterial = Loader.LoadMaterial("wall", string.Format("entities/wall_theme_{0}", (themeIndex + 1)));
        
        // scenery
        if(_sceneryObject)
        {
			// Destroyed immediately rather than at the end of the frame, so the old scenery is
			// gone before its replacement loads.
			UnityEngine.Object.DestroyImmediate(_sceneryObject);
		}

        _sceneryObject = Loader.LoadPrefab(string.Format("sceneries/scenery_theme_{0}", (themeIndex + 1)), false);
        _sceneryObject.transform.parent = _managerObject.transform;
		
		_previousThemeIndex = themeIndex;
    }

    private void Create(int themeIndex)
    {
        // land
        UnityEngine.GameObject landObject = new UnityEngine.GameObject("land");
        landObject.transform.parent = transform;
        _landRenderer = landObject.AddComponent<UnityEngine.MeshRenderer>();
        _landRenderer.sharedMaterial = Loader.LoadMaterial("land", string.Format("entities/land_theme_{0}", (themeIndex + 1)));
        // The land is a 32×32 rectangle mesh created in code, not loaded from a prefab.
        landObject.AddComponent<UnityEngine.MeshFilter>().sharedMesh = Geometry.CreateRectangle(new UnityEngine.Vector2(32f, 32f), false, false);
        
        // wall
        UnityEngine.GameObject wallObject = Loader.LoadPrefab("sceneries/wall", false);
        wallObject.transform.parent = transform;
        _wallRenderer = wallObject.GetComponent<UnityEngine.MeshRenderer>();
        _wallRenderer.sharedMaterial = Loader.LoadMaterial("wall", string.Format("entities/wall_theme_{0}", (themeIndex + 1)));

        // scenery
        _sceneryObject = Loader.LoadPrefab(string.Format("sceneries/scenery_theme_{0}", (themeIndex + 1)), false);
        _sceneryObject.transform.parent = transform;
		
        // Recording the theme lets ChangeTheme skip repeat requests.
        _previousThemeIndex = themeIndex;
    }
}

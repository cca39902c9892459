/// <summary>
/// Floating sign that shows a 3×3 dot grid on a backing card, with an ink splash quad in front.
/// Create builds everything once: back, front, nine point quads and eight line quads. SetPattern
/// shows only the pattern's dots and joins consecutive ones with lines sized and rotated to fit.
/// SetPointsAlpha fades the dots and lines. SetInk shows the splash and runs GetInk, which grows
/// it, holds it, then shrinks it. SetPattern and SetPointsAlpha return early until Create has run,
/// and SetInk needs the front object that Create makes.
/// </summary>
public class Sign : UnityEngine.MonoBehaviour
{
    private const int NUMBER_OF_POINT = 9;

    private UnityEngine.Transform _front;
    private UnityEngine.Transform _back;

    private UnityEngine.Mesh _frontMesh;

    /// <summary>
    /// Records an ink request made while the sign was inactive, so that OnEnable can start the
    /// animation later.
    /// </summary>
    private bool _isGetInk = false;

    private UnityEngine.Transform[] _points = new UnityEngine.Transform[NUMBER_OF_POINT];
    /// <summary>
    /// A path of at most nine points has at most eight segments.
    /// </summary>
    private UnityEngine.Transform[] _lines  = new UnityEngine.Transform[NUMBER_OF_POINT - 1];

    private UnityEngine.Mesh[] _pointMeshes = new UnityEngine.Mesh[NUMBER_OF_POINT];
    private UnityEngine.Mesh[] _lineMeshes  = new UnityEngine.Mesh[NUMBER_OF_POINT - 1];

    private UnityEngine.Color BASE_COLOUR
    {
        get { return UnityEngine.Color.grey; }
    }

    public void Create()
    {
        // The back object only exists after Create, so it serves as the "already built" check.
        if(_back)
        {
            return;
        }

        UnityEngine.Transform transform = base.transform;
        
        UnityEngine.GameObject pGameObject = new UnityEngine.GameObject("back");
        _back = pGameObject.transform;
        _back.parent = transform;
        // Layers are separated along local z: front at -0.001, points at 0, lines at +0.001 and
        // the back at +0.002.
        _back.localPosition = new UnityEngine.Vector3(0f, 0f, 0.002f);

        UnityEngine.MeshFilter pMeshFilter = pGameObject.AddComponent<UnityEngine.MeshFilter>();
        UnityEngine.MeshRenderer pMeshRenderer = pGameObject.AddComponent<UnityEngine.MeshRenderer>();

        pMeshFilter.mesh = Geometry.CreateRectangle(new UnityEngine.Vector2(1f, 1.1904761f) * 1.08f, true, true);
        pMeshRenderer.sharedMaterial = Loader.LoadMaterial("ui_alpha", "entities/sign_back");

        pGameObject = new UnityEngine.GameObject("front");
        _front = pGameObject.transform;
        _front.parent = transform;
        _front.localPosition = new UnityEngine.Vector3(0f, 0f, -0.001f);

        pMeshFilter = pGameObject.AddComponent<UnityEngine.MeshFilter>();
        pMeshRenderer = pGameObject.AddComponent<UnityEngine.MeshRenderer>();

        pMeshFilter.mesh = Geometry.CreateRectangle(UnityEngine.Vector2.one * 0.9f, true, true);
        pMeshRenderer.sharedMaterial = Loader.LoadMaterial("ui_alpha", "entities/sign_ink");

        // Kept so that GetInk can reassign its UVs each time the ink appears.
        _frontMesh = pMeshFilter.mesh;
        _frontMesh.colors = Geometry.GetColourArray(4, BASE_COLOUR);

        int x = 0;
        int y = 0;
        for(int i = 0; i < NUMBER_OF_POINT; i++)
        {
            // Point i sits at column i % 3 and row i / 3, 0.65 apart. For example, i = 5 gives
            // (0.65, 0), and row 0 is at the top.
            x = i % 3;
            y = i / 3;

            // point object
            pGameObject = new UnityEngine.GameObject(string.Format("point_{0}", i));
            _points[i] = pGameObject.transform;
            _points[i].parent = base.transform;
            _points[i].localPosition = new UnityEngine.Vector3(0.65f * (x - 1), -0.65f * (y - 1));

            pMeshFilter = pGameObject.AddComponent<UnityEngine.MeshFilter>();
            pMeshRenderer = pGameObject.AddComponent<UnityEngine.MeshRenderer>();

            _pointMeshes[i] = Geometry.CreateRectangle(UnityEngine.Vector2.one * 0.2f, true, true);
            _pointMeshes[i].colors = Geometry.GetColourArray(4, BASE_COLOUR);

            pMeshFilter.mesh = _pointMeshes[i];
            pMeshRenderer.sharedMaterial = Loader.LoadMaterial("ui_alpha", "entities/point");

            // line object
            if(i < NUMBER_OF_POINT - 1)
            {
                pGameObject = new UnityEngine.GameObject(string.Format("line_{0}", i));
                _lines[i] = pGameObject.transform;
                _lines[i].parent = base.transform;

                pMeshFilter = pGameObject.AddComponent<UnityEngine.MeshFilter>();
                pMeshRenderer = pGameObject.AddComponent<UnityEngine.MeshRenderer>();

                _lineMeshes[i] = Geometry.CreateRectangle(UnityEngine.Vector2.one, true, true);
                _lineMeshes[i].colors = Geometry.GetColourArray(4, BASE_COLOUR);

                pMeshFilter.mesh = _lineMeshes[i];
                pMeshRenderer.sharedMaterial = Loader.LoadMaterial("ui_alpha", "ui/white");
            }
        }

        // position
        transform.localPosition = new UnityEngine.Vector3(0.15f, 4.25f, -0.5f);
        transform.localEulerAngles = new UnityEngine.Vector3(30f, -18f);

        // The front is active at this point, so this hides it and scales it to zero.
        SetInk(false);
    }

    public void SetPattern(byte[] pattern)
    {
        if(!_back)
        {
            return;
        }

        if(pattern == null)
        {
            return;
        }

        // Everything is hidden first so that a shorter pattern leaves no stale dots or lines.
        for(int i = 0; i < _points.Length; i++)
        {
            _points[i].gameObject.SetActive(false);
            if(i < _points.Length - 1)
            {
                _lines[i].gameObject.SetActive(false);
            }
        }

        UnityEngine.Transform currentPoint = null;
        UnityEngine.Transform nextPoint = null;
        UnityEngine.Transform line = null;
        float angle = 0f;
        float distance = 0f;

        for(int i = 0; i < pattern.Length; i++)
        {
            // Pattern values are 1 to 9, as PatternManager produces them.
            currentPoint = _points[pattern[i] - 1];
            currentPoint.gameObject.SetActive(true);

            if(i < pattern.Length - 1)
            {
                nextPoint = _points[pattern[i + 1] - 1];
                line = _lines[i];
                line.gameObject.SetActive(true);

                // calculate the angle of the line
                angle = Math.Angle(UnityEngine.Vector3.up, nextPoint.localPosition - currentPoint.localPosition, -UnityEngine.Vector3.forward);
                distance = UnityEngine.Vector3.Distance(currentPoint.localPosition, nextPoint.localPosition);

                // set position and rotation
                line.localPosition = (currentPoint.localPosition + nextPoint.localPosition) * 0.5f + new UnityEngine.Vector3(0f, 0f, 0.001f);
                line.localEulerAngles = new UnityEngine.Vector3(0f, 0f, -angle);

                // SetMeshSize takes half-extents, so the line is 0.2 wide and exactly spans the
                // gap. For adjacent points 0.65 apart, the half-length is 0.325.
                SetMeshSize(_lineMeshes[i], new UnityEngine.Vector2(0.1f, distance * 0.5f));
            }
        }
    }

    public void SetPointsAlpha(float alpha)
    {
        if(!_back)
        {
			return;
		}

        for(int i = 0; i < NUMBER_OF_POINT; i++)
        {
            SetMeshAlpha(_pointMeshes[i], alpha);
            if(i < NUMBER_OF_POINT - 1)
            {
                SetMeshAlpha(_lineMeshes[i], alpha);
            }
        }
    }

    public void SetInk(bool isActive = true)
    {
        // A repeated call with the same state does nothing, so calling SetInk(true) again does not
        // restart the animation.
        if(_front.gameObject.activeSelf == isActive)
        {
			return;
		}

        _front.gameObject.SetActive(isActive);
        if(isActive)
        {
            // Coroutines cannot start while the sign is inactive. In that case, the front is shown
            // at full scale and the request is left for OnEnable.
            if(_front.gameObject.activeInHierarchy)
            {
                StopCoroutine("GetInk");
                StartCoroutine("GetInk");
            }
            else
            {
                _isGetInk = true;
                _front.localScale = UnityEngine.Vector3.one;	
            }
        }
        else
        {
            _front.localScale = UnityEngine.Vector3.zero;
        }
    }
    
    private void SetMeshSize(UnityEngine.Mesh mesh, UnityEngine.Vector2 size)
    {
        if(!mesh)
        {
			return;
		}
		
        UnityEngine.Vector3[] vertices = mesh.vertices;
        // Assumes the four-vertex quad order from Geometry.CreateRectangle: top-left, top-right,
        // bottom-left, bottom-right.
        vertices[0] = new UnityEngine.Vector3(-size.x, size.y);
        vertices[1] = new UnityEngine.Vector3(size.x, size.y);
        vertices[2] = new UnityEngine.Vector3(-size.x, -size.y);
        vertices[3] = new UnityEngine.Vector3(size.x, -size.y);
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }
	

    private void SetMeshAlpha(UnityEngine.Mesh mesh, float alpha)
    {
        if(!mesh)
        {
			return;
		}

        UnityEngine.Color[] cs = mesh.colors;
        for(int i = 0; i < mesh.vertexCount; i++)
        {
            cs[i].a = alpha;
        }
        mesh.colors = cs;
    }
	
    System.Collections.IEnumerator GetInk()
    {
        float timer = 0f;

        // uv
        _frontMesh.uv = Geometry.GetTileUVArray(UnityEngine.Vector2.one * 2f, UnityEngine.Random.Range(0, 4));

        while(timer < 1f)
        {
            _front.localScale = UnityEngine.Vector3.one * Math.QuadraticBezierCurves(0f, 1f, 1f, timer);
            // The grow phase takes about 0.25 s, the hold 1 s, and the shrink about 10 s.
            timer += UnityEngine.Time.deltaTime * 4f;
            yield return null;
        }

        // initialize timer
        timer = 0f;

        while(timer < 1f)
        {
            timer += UnityEngine.Time.deltaTime;
            yield return null;
        }

        // initialize timer
        timer = 0f;

        while(timer < 1f)
        {
            _front.localScale = UnityEngine.Vector3.one * Math.QuadraticBezierCurves(1f, 1f, 0f, timer);
            timer += UnityEngine.Time.deltaTime * 0.1f;
            yield return null;
        }

        // Deactivating the front here lets the next SetInk(true) pass its guard.
        _front.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if(!_isGetInk)
        {
			return;
		}

        _isGetInk = false;
        StopCoroutine("GetInk");
        StartCoroutine("GetInk");
    }

    public bool IsActive
    {
        get
        {
            return base.gameObject.activeInHierarchy; 
        }
        set
        { 
            base.gameObject.SetActive(value); 
        }
    }
}

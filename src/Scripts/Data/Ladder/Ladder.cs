/// <summary>
/// Ladder tied to a Line that goes through None, Setup, then Complete or FallDown. In Setup, the
/// framework is shown and SetProgress raises it according to _BuildingProgress. Complete enables
/// the collider, sinks the framework in a coroutine, and makes the model blink once every 4 s.
/// SetFallDown drops climbing enemies on the line, swings the model back down and then hides the
/// ladder. Coroutines are started by name so that Reset's name-based StopCoroutine can cancel them.
/// </summary>
public class Ladder : UnityEngine.MonoBehaviour
{
	public float _BuildingProgress;
    public bool _IsPause;

	private LADDER_STATE _state = LADDER_STATE.None;
	private Line _line;
	
	private UnityEngine.Transform _cachedTransform;
	private UnityEngine.Transform _modelTransform;
    private UnityEngine.Transform _shadowTransform;
	private UnityEngine.Transform _frameworkTransform;

    private float _blinkTimer;
    private float _blinkSubTimer;
    /// <summary>
    /// Each 4 s cycle is visible for 3 s, and the last second blinks.
    /// </summary>
    private float _blinkDuration = 4f;
    private float _blinkSubDuration = 1f;
    
	public void Initialise(Line line)
	{
		_line = line;
		_cachedTransform = transform;
		// The prefab must have children named "model", "shadow" and "framework".
		_modelTransform = _cachedTransform.FindChild("model");
        _shadowTransform = _cachedTransform.FindChild("shadow");
		_frameworkTransform = _cachedTransform.FindChild("framework");
		
		Reset();
	}
	
	public void Reset()
	{
		_state = LADDER_STATE.None;
		_BuildingProgress = 0f;

		_modelTransform.localEulerAngles = new UnityEngine.Vector3(0f, 90f);

		_frameworkTransform.localPosition = new UnityEngine.Vector3(0f, -3f);

        // The collider is only enabled in the Complete state.
        GetComponent<UnityEngine.Collider>().enabled = false;
		
		StopCoroutine("FallDown");
		StopCoroutine("Complete");
		
		// Deactivating the object also halts any coroutine still running on it.
		gameObject.SetActive(false);
	}
	
	public void SetState(LADDER_STATE state)
	{
		_state = state;
		switch(_state)
		{
            case LADDER_STATE.Complete:
				GetComponent<UnityEngine.Collider>().enabled = true;
                StartCoroutine("Complete");
				break;
			case LADDER_STATE.Setup:
				// Renderers are re-enabled because blinking or a fall can leave them switched off.
				_modelTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
				_shadowTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
				gameObject.SetActive(true);
				_frameworkTransform.gameObject.SetActive(true);
				break;
		}
	}
	
	public void SetPosition(UnityEngine.Vector3 position)
	{
		_cachedTransform.position = position;
	}
	
	public void SetProgress()
	{
        // Progress from 0 to 1 tilts the model from 0 to -100 degrees and raises the framework
        // from -3 to 0. At 0.5, that gives -50 degrees and a height of -1.5.
        float modelAngle = UnityEngine.Mathf.Lerp(0f, -100f, _BuildingProgress);
        float heightAngle = UnityEngine.Mathf.Lerp(-3f, 0f, _BuildingProgress);
		
        _modelTransform.localEulerAngles = new UnityEngine.Vector3(modelAngle, 90f);
		_frameworkTransform.localPosition = new UnityEngine.Vector3(0f, heightAngle);
	}
	
	public void SetFallDown()
	{
        if(_line != null)
        {
            // Walks from the newest enemy forward through FrontEnemy until it reaches null, and
            // drops only those still climbing.
            for(Enemy enemy = _line._LatestEnemy; enemy; enemy = enemy.FrontEnemy)
            {
                if(enemy.State == ENEMY_STATE.Climb)
                {
                    enemy.SetFallOff();
                }
            }
        }

        GetComponent<UnityEngine.Collider>().enabled = false;
        _modelTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
        _shadowTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
		_state = LADDER_STATE.FallDown;
		_BuildingProgress = 0f;
        _frameworkTransform.localPosition = new UnityEngine.Vector3(0f, -3f);
		StartCoroutine("FallDown");
	}

    System.Collections.IEnumerator FallDown()
    {
        float timer = 0f;
        float angle = 0f;
        while(timer < 1f)
        {
            if(!_IsPause)
            {
                // Three times speed makes the swing from -100 back to 0 degrees last about a third
                // of a second.
                timer += UnityEngine.Time.deltaTime * 3f;
                angle = UnityEngine.Mathf.LerpAngle(-100f, 0f, timer);
                _modelTransform.localEulerAngles = new UnityEngine.Vector3(angle, 90f);
            }
            yield return null;
        }

        // Deactivates without calling Reset. The collider was already disabled in SetFallDown.
        _state = LADDER_STATE.None;
        gameObject.SetActive(false);
    }

	System.Collections.IEnumerator Complete()
	{
		float timer = 0f;
        float height = 0f;
		while(timer < 1f)
		{
            if(!_IsPause)
            {
                // Over about 1 s, the framework sinks from 0 back to -3.
                timer += UnityEngine.Time.deltaTime;
                height = UnityEngine.Mathf.Lerp(0f, -3f, timer);
                _frameworkTransform.localPosition = new UnityEngine.Vector3(0f, height);
            }
			yield return null;
		}
        _frameworkTransform.gameObject.SetActive(false);
	}
	
	private void FixedUpdate()
	{
        if(_state != LADDER_STATE.Complete)
        {
			return;
		}

        _blinkTimer += UnityEngine.Time.deltaTime;
        if(_blinkTimer > _blinkDuration)
        {
			_blinkTimer -= _blinkDuration;
		}

        if(_blinkTimer > _blinkDuration - _blinkSubDuration)  // 3
        {
            // The sub-timer runs from 1 down to 0 over the last second, and its quarters give off,
            // on, off, on. For example, a blink timer of 3.1 gives 0.9 (hidden), 3.6 gives 0.4
            // (hidden) and 3.9 gives 0.1 (shown).
            _blinkSubTimer = (_blinkDuration - _blinkTimer) / _blinkSubDuration;
            if(_blinkSubTimer > 0.75f)
            {
                _modelTransform.GetComponent<UnityEngine.Renderer>().enabled = false;
                _shadowTransform.GetComponent<UnityEngine.Renderer>().enabled = false;
            }
            else if(_blinkSubTimer > 0.5f)
            {
                _modelTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
                _shadowTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
            }
            else if(_blinkSubTimer > 0.25f)
            {
                _modelTransform.GetComponent<UnityEngine.Renderer>().enabled = false;
                _shadowTransform.GetComponent<UnityEngine.Renderer>().enabled = false;
            }
            else
            {
                _modelTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
                _shadowTransform.GetComponent<UnityEngine.Renderer>().enabled = true;
            }
        }
    }
	
	public LADDER_STATE State
	{
		get
		{ 
			return _state; 
		}
	}
}

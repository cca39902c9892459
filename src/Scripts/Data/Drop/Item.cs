/// <summary>
/// Dropped pickup that counts its lifetime down each fixed step unless paused. It blinks during its
/// last 5 seconds, then unregisters from BattleScene.Logic and destroys itself once the lifetime
/// reaches zero.
/// </summary>
public class Item : UnityEngine.MonoBehaviour
{
    public DROP_ITEM  _Type;
    public int        _Value;
    public float      _LifeTime;
    public bool       _IsUse;
    public bool       _IsPause;
    private UnityEngine.GameObject _modelObject;
    private UnityEngine.Transform  _modelTransform;

    private float _blinkTimer;

    void Start()
    {
        // Requires a child named "model"; blinking toggles that child only.
        _modelObject = transform.FindChild("model").gameObject;
        _modelTransform = _modelObject.transform;
    }

    void FixedUpdate()
    {
        if(_IsPause)
        {
			return;
		}
		
        _LifeTime -= UnityEngine.Time.deltaTime;

        if(_LifeTime < 5f)
        {
            Blinking();
        }

        if(_LifeTime > 0f)
        {
			return;
		}

        BattleScene.Logic.RemoveItem(this);
        UnityEngine.Object.Destroy(gameObject);
    }

    void Blinking()
    {
        _blinkTimer += UnityEngine.Time.deltaTime;
        // The blink interval is a tenth of the remaining life, so blinking speeds up: every 0.4 s
        // with 4 s left, and every 0.1 s with 1 s left.
        if(_blinkTimer < _LifeTime * 0.1f)
        {
			return;
		}
		
        _blinkTimer -= _LifeTime * 0.1f;
        _modelObject.SetActive(!_modelObject.activeSelf);

        if(_Type == DROP_ITEM.Bomb)
        {
            // A bomb swells on each toggle, more as time runs out. With 2 s left, each toggle adds
            // (10 - 2) × 0.0035 = 0.028 to every axis.
            _modelTransform.localScale += UnityEngine.Vector3.one * (10f - _LifeTime) * 0.0035f;
        }
    }
}

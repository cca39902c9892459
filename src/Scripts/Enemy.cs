/*
 * Drives one pooled enemy along a lane: it walks toward the ladder at the lane's end, sets the
 * ladder up and climbs it, or drops in by parachute, or flies as a rocket, while showing a sign
 * pattern that the player must match. The pool owner calls Initialise once, then Setup and SetLine
 * on each reuse. After that, FixedUpdate runs crowd control, the sign effects, one handler for the
 * current state and position easing, in that order. Enemies on a lane form a doubly linked list
 * through _frontEnemy and _laterEnemy, sorted by _movementProgress, and the lane's _LatestEnemy is
 * its rearmost end. Hits, crowd control and Touch come in from outside and change state, HP and
 * the pattern.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Enemy : MonoBehaviour, IComparable<Enemy>
{   
    // 게임 중 변하지 않는 데이터
    public ENEMY_TYPE _Type;
    public Line _Line;
    public float _FlyingSpeed;
    public float _ForwardingSpeed;
    public float _SettingUpSpeed;
    public float _ClimbingSpeed;

    // 게임 중 값이 변하는 데이터
    private ENEMY_STATE _state = ENEMY_STATE.Stand;
    /// <summary>
    /// Current sign pattern, taken from PatternManager. It is swapped by party time and by Changer
    /// hits.
    /// </summary>
    private byte[] _pattern = null;
    private Transform _cachedTransform = null;
    private Transform _cachedModelTransform = null;
    private Transform _cachedSignTransform = null;
    private Animation _cachedModelAnimation = null;
    /// <summary>
    /// Neighbour further along the lane, with higher _movementProgress. It is null for the
    /// frontmost enemy.
    /// </summary>
    private Enemy _frontEnemy = null;
    /// <summary>
    /// Neighbour further back, with lower _movementProgress. It is null when this is the lane's
    /// _LatestEnemy.
    /// </summary>
    private Enemy _laterEnemy = null;
    private Sign _sign = null;
    private List<GameObject> _emitters = new List<GameObject>();
    private CC_INFO _ccInfo = new CC_INFO();
    /// <summary>
    /// Target position worked out by the state handlers. UpdatePosition eases the real transform
    /// toward it.
    /// </summary>
    private Vector3 _position = Vector3.zero;
    private string _lastAnimationName = "walk";
    /// <summary>
    /// Shared by several users: a cycle phase in Blink, a sawtooth fall-speed factor in Drop, and
    /// elapsed seconds in Die. Remove resets it to 0 before Die starts counting.
    /// </summary>
    private float _movementTimer = 0.0f;
    private float _movementTimer2 = 0.0f;
    /// <summary>
    /// Runs from 0 at the sublane's departure to 1 at its destination. 0.95 marks the ladder foot,
    /// and 0.95 to 1 is the climb.
    /// </summary>
    private float _movementProgress = 0.0f;
    /// <summary>
    /// Progress at which a Rocket leaves the ground. It flies for a further 0.5 of progress.
    /// </summary>
    private float _launchPoint = 0.0f;
    /// <summary>
    /// Speed multiplier set by Freeze, where lower is slower. It returns to 1 when the freeze
    /// expires.
    /// </summary>
    private float _speedRatio = 1.0f;
    private int _subLineIndex = 0;
    private int _divideLevel = 0;
    private int _patternLev = 0;
    private bool _isAI = false;
    private bool _isPause = false;

    public ENEMY_STATE State { get { return _state; } }
    public Enemy FrontEnemy { get { return _frontEnemy; } }
    public Sign PatternSign { get { return _sign; } }
    public Vector3 Position { get { return _cachedTransform.position; } }
    public float MovementProgress { get { return _movementProgress; } }
    public int Hp { get; private set; }
    public int MaxHp { get; private set; }
    public int Score { get; private set; }
    public int DivideLevel { get { return _divideLevel; } }
    public int PatternCount { get { return _pattern.Length; } }

    /// <summary>
    /// Bosses map to fixed prefab paths. Every other type loads the prefab named after the enum
    /// value, so Stealth loads "enemies/Stealth".
    /// </summary>
    public static GameObject GetModel(ENEMY_TYPE type, bool isJustLoad = false)
    {
        string path = "none";
        switch (type)
        {
            case ENEMY_TYPE.Rotator: path = "enemies/boss_01"; break;
            case ENEMY_TYPE.RotateDivision: path = "enemies/boss_02"; break;
            case ENEMY_TYPE.RotateDivideChanger: path = "enemies/boss_03"; break;
            default: path = string.Format("enemies/{0}", type.ToString()); break;
        }

        return Loader.LoadPrefab(path, isJustLoad);
    }

    /// <summary>
    /// Must run once before Setup, which uses the sign and transform cached here. It adds a child
    /// object holding the Sign component.
    /// </summary>
    public void Initialise()
    {
        _cachedTransform = transform;

        GameObject go = new GameObject("sign");
        _cachedSignTransform = go.transform;
        _cachedSignTransform.parent = transform;
        _sign = go.AddComponent<Sign>();
        _sign.Create();

        _ccInfo.Reset();
    }

    /// <summary>
    /// Re-initialises a pooled enemy for a new spawn. The HP, speeds and pattern come from the
    /// spawn info, and the previous model is replaced.
    /// </summary>
    public void Setup(EnemySpwan.ENEMY_INFO enemyInfo)
    {
        // 게임 중 변하지 않는 데이터
        Hp = enemyInfo.Hp;
        MaxHp = enemyInfo.Hp;
        Score = (int)enemyInfo.Score;
        _Type = enemyInfo.EnemyType;
        _Line = null;
        _FlyingSpeed = enemyInfo.FlyingSpeed;
        _ForwardingSpeed = enemyInfo.ForwardingSpeed;
        _SettingUpSpeed = enemyInfo.SettingUpSpeed;
        _ClimbingSpeed = enemyInfo.ClimbingSpeed;
        _isAI = false;
        _isPause = false;
        _divideLevel = enemyInfo.DivideLevel;
        _patternLev = enemyInfo.PatternLev;
        _pattern = PatternManager.Get(_patternLev);
        _lastAnimationName = "walk";

        // 게임 중 값이 변하는 데이터
        _movementProgress = enemyInfo.StartingPoint;
        _speedRatio = 1.0f;
        _sign.SetPattern(_pattern);
        _sign.SetPointsAlpha(1.0f);
        _sign.SetInk(false);

        ClearEmitters();

        // The start is capped at 0.85 so a spawn always has some lane left before the 0.95 ladder
        // foot.
        if (_movementProgress > 0.85f) { _movementProgress = 0.85f; }

        // Parachute and Engineer start with their sign hidden and their collider on, so they must
        // be touched first; Touch then shows the sign and turns the collider off.
        if (_Type == ENEMY_TYPE.Parachute || _Type == ENEMY_TYPE.Engineer)
        {
            _sign.IsActive = false;
            collider.enabled = true;
        }
        else
        {
            _sign.IsActive = true;
            collider.enabled = false;
        }

        if (_Type == ENEMY_TYPE.Parachute)
        {
            (collider as BoxCollider).center = new Vector3(0, 2);
            (collider as BoxCollider).size = new Vector3(3, 4, 3);
        }
        else
        {
            (collider as BoxCollider).center = new Vector3(0, 1.5f);
            (collider as BoxCollider).size = new Vector3(3, 3, 3);
        }

        // Rotator and Scaler types rotate and scale the sign in CheckPattern, so a reused object
        // has both reset here.
        Vector3 eulerAngles = _cachedSignTransform.localEulerAngles;
        eulerAngles.z = 0;
        _cachedSignTransform.localEulerAngles = eulerAngles;
        _cachedSignTransform.localScale = Vector3.one;

        // On reuse, the previous model child is destroyed before a new one is loaded.
        if (_cachedModelTransform) { Destroy(_cachedModelTransform.gameObject); }

        GameObject modelAsset = GetModel(_Type);
        _cachedModelTransform = modelAsset.transform;
        _cachedModelTransform.parent = _cachedTransform;
        _cachedModelTransform.localPosition = Vector3.zero;
        _cachedModelTransform.localEulerAngles = new Vector3(0, 90);
        Transform model = _cachedModelTransform.FindChild("model");
        _cachedModelAnimation = model.GetComponent<Animation>();
        _cachedModelAnimation.Play(_lastAnimationName);
    }

    /// <summary>
    /// Places the enemy on one of three sublanes and picks its first state. It also links the enemy
    /// into the lane's order.
    /// </summary>
    public void SetLine(Line line)
    {
        _Line = line;
        // The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2.
        _subLineIndex = UnityEngine.Random.Range(0, 3);

        if (_Type == ENEMY_TYPE.Parachute)
        {
            SetState(ENEMY_STATE.Drop);
            // Parachutists start 17 units up at a random point from 0.3 to 0.6 along the lane. A
            // random timer phase means they do not all sway and sink in step.
            _movementTimer = UnityEngine.Random.Range(0.0f, 1.0f);
            _movementProgress = UnityEngine.Random.Range(0.3f, 0.6f);
            _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
            _position.y = 17.0f;
            _cachedTransform.position = _position;
        }
        else
        {
            if (_Type == ENEMY_TYPE.Rocket)
            {
                SetState(ENEMY_STATE.Launch);
                _launchPoint = UnityEngine.Random.Range(0.1f, 0.3f);
            }
            else
            {
                SetState(ENEMY_STATE.Forward);
            }

            // These types snap to their spawn point and then get a target jittered by up to ±0.1
            // progress, toward which UpdatePosition glides. Because the result can land anywhere
            // among other enemies, AdjustOrder inserts it by progress instead of appending it.
            if (_Type == ENEMY_TYPE.RotateDivision || _Type == ENEMY_TYPE.RotateDivideChanger)
            {
                _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
                _cachedTransform.position = _position;
                _movementProgress = UnityEngine.Random.Range(_movementProgress - 0.1f, _movementProgress + 0.1f);
                _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
                AdjustOrder();
            }
            else
            {
                // Other types are appended as the rearmost enemy. The previous rearmost becomes
                // the enemy in front.
                _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
                _cachedTransform.position = _position;
                _frontEnemy = _Line._LatestEnemy;
                _Line._LatestEnemy = this;

                if (_frontEnemy) { _frontEnemy._laterEnemy = this; }
            }
        }
    }

    /// <summary>
    /// Only a climbing enemy can be knocked off the ladder. FallOff later reinserts it into the
    /// walking order.
    /// </summary>
    public void SetFallOff()
    {
        if (_state != ENEMY_STATE.Climb) { return; }
        SetState(ENEMY_STATE.FallOff);
    }

    /// <summary>
    /// Party time swaps in the level 0 pattern. Ending it restores the spawn's level, which undoes
    /// any Changer swaps. Dead enemies are left alone.
    /// </summary>
    public void SetPartyTime(bool isStart)
    {
        if (_state == ENEMY_STATE.Die) { return; }

        if(isStart)
        {
            _pattern = PatternManager.Get(0);
        }
        else
        {
            _pattern = PatternManager.Get(_patternLev);
        }

        _sign.SetPattern(_pattern);
    }

    /// <summary>
    /// Pausing slows the current clip to 0.025 speed instead of stopping it. The clip lookup is
    /// null-checked because SetState records names even for clips the model lacks.
    /// </summary>
    public void SetPause(bool pause)
    {
        _isPause = pause;

        if (!_cachedModelAnimation[_lastAnimationName]) { return; }

        if (_isPause) { _cachedModelAnimation[_lastAnimationName].speed = 0.025f; }
        else { _cachedModelAnimation[_lastAnimationName].speed = 1.0f; }
    }

    public void SetAI()
    {
        // 인게임에서 보여주는 패턴을 비활성화시킨다.
        _isAI = true;
        _sign.IsActive = false;
    }

    /// <summary>
    /// Applies one crowd-control effect. A different active effect is cleared first, so at most one
    /// effect is recorded at a time.
    /// </summary>
    public void SetCC(CC_TYPE type, float duration, float dmg)
    {
        if (_state == ENEMY_STATE.Die) { return; }
        if (_ccInfo.CCType != CC_TYPE.None && _ccInfo.CCType != type) { ResetCC(); }

        switch (type)
        {
            // Knockback has no effect on enemies in the air: Drop, Fall and Fly.
            case CC_TYPE.Fusrodah:
            {
                switch(_state)
                {
                    case ENEMY_STATE.Drop:
                    case ENEMY_STATE.Fall:
                    case ENEMY_STATE.Fly: return;
                    default: SetState(ENEMY_STATE.Backward); break;
                }
                
                break;
            }

            case CC_TYPE.Stun:
            {
                // A stun shorter than the time left on the current one is ignored.
                if (duration < _ccInfo.RemainTime) { return; }
                switch(_state)
                {
                    // An airborne parachutist is touched instead, which cuts the parachute. The
                    // early return leaves no stun recorded.
                    case ENEMY_STATE.Drop:
                    case ENEMY_STATE.Fall: Touch(); return;
                    case ENEMY_STATE.Fly: return;
                    default:
                    {
                        // An Engineer whose sign is still hidden is touched instead of stunned.
                        if (_Type == ENEMY_TYPE.Engineer && !_sign.IsActive)
                        {
                            Touch(); return;
                        }

                        SetState(ENEMY_STATE.Stun);
                        GameObject emitter = EffectManager.PlayEmitter("stun", Vector3.up * 3.0f, _cachedTransform);
                        _emitters.Add(emitter);
                        break;
                    }
                }
                
                break;
            }

            case CC_TYPE.Freeze:
            {
                // For Freeze, dmg is the new speed ratio. A weaker slow, meaning a ratio above the
                // current one, is ignored. Starting at 1, a 0.6 freeze applies, and a later 0.8
                // freeze does not.
                if (dmg > _speedRatio) { return; }
                GameObject emitter = EffectManager.PlayEmitter("freezing", Vector3.zero, _cachedTransform);
                _emitters.Add(emitter);
                _speedRatio = dmg;
                break;
            }
        }

        _ccInfo.CCType = type;
        _ccInfo.Duration = duration;
        _ccInfo.RemainTime = duration;
        _ccInfo.Dmg = dmg;
    }

    /// <summary>
    /// Shows a "+Score" popup just above the enemy's target position. If the pool is empty, nothing
    /// is shown.
    /// </summary>
    public void SetStackText()
    {
        UIText stackText = StackTextPool.Pop();
        if (stackText == null) { return; }

        Vector3 position = _position + Vector3.up;
        stackText._Text = "+" + Score;
        stackText.WorldToUIPosition(position);
        stackText.SetActive(true);
        stackText.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play, 0.0f);
        StackTextPool.Push(stackText);
    }

    /// <summary>
    /// Each character type applies its side effect before the damage. For Wizard skills, Hp 7 gives
    /// ceil(3.5) = 4 damage. For Launcher skills, the damage equals the current Hp.
    /// </summary>
    public void Hit(CHARACTER_TYPE charType, int dmg, bool isSkill = false)
    {
        switch (charType)
        {
            case CHARACTER_TYPE.Knight: { SetCC(CC_TYPE.Stun, 2.0f, 0); break; }
            case CHARACTER_TYPE.Sorceress: { SetCC(CC_TYPE.Freeze, 3.0f, 0.6f); break; }
            case CHARACTER_TYPE.Wizard: { dmg = isSkill ? Mathf.CeilToInt(Hp * 0.5f) : dmg; break; }
            case CHARACTER_TYPE.Launcher: { dmg = isSkill ? Hp : dmg; break; }
        }

        SimpleHit(dmg);
        // Only normal hits make Changer types swap their pattern.
        if(isSkill) { return; }
        
        if(_Type == ENEMY_TYPE.Changer || _Type == ENEMY_TYPE.RotateDivideChanger)
        {
            // The pattern level asked for is the current pattern's length minus 2.
            _pattern = PatternManager.Get(_pattern.Length - 2);
            _sign.SetPattern(_pattern);
        }
    }

    /// <summary>
    /// HP is clamped at 0. Once HP is at or below half of MaxHp (for example 5 of 10), the headgear
    /// child is deleted. Repeat calls are harmless because DeleteChildObject skips missing
    /// children.
    /// </summary>
    public void SimpleHit(int dmg)
    {
        Hp -= dmg;
        if (Hp < 1) { Hp = 0; }

        if (Hp > MaxHp * 0.5f) { return; }

        DeleteChildObject("model/Armature/root/body/neck/head/headgear");
    }

    /// <summary>
    /// Only Parachute and Engineer react. Touching reveals the sign, unless the enemy runs under
    /// AI, and turns off the collider so it cannot be touched twice.
    /// </summary>
    public void Touch()
    {
        if (_state == ENEMY_STATE.Die) { return; }
        if (_Type != ENEMY_TYPE.Parachute && _Type != ENEMY_TYPE.Engineer) { return; }
        if (!_isAI) { _sign.IsActive = true; }
        collider.enabled = false;
        
        if (_Type == ENEMY_TYPE.Parachute)
        {
            SetState(ENEMY_STATE.Fall);
            DeleteChildObject(Const.PARACHUTE_MODEL_PATH);
        }
        else if (_Type == ENEMY_TYPE.Engineer)
        {
            DeleteChildObject("model/Armature/root/body/neck/head/headgear/effect");
        }
    }

    /// <summary>
    /// Unlinks the enemy from the lane order in every case. A non-instant removal of an enemy with
    /// a divide level below 1 plays the Die state first. Die then calls this again with instant
    /// removal after one second, which pools the object.
    /// </summary>
    public void Remove(bool isInstantRemove = true)
    {
        PopOrder();
        _ccInfo.Reset();
        DeleteChildObject(Const.PARACHUTE_MODEL_PATH);
        
        if(!isInstantRemove && _divideLevel < 1)
        {
            SetState(ENEMY_STATE.Die);
            _sign.IsActive = false;
            _movementTimer = 0;
            return;
        }

        ClearEmitters();
        EnemyPool.Push(this);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Orders by descending progress, so a sort puts the most advanced enemy first. 0.8 against 0.5
    /// gives -1.
    /// </summary>
    public int CompareTo(Enemy obj)
    {
        if (_movementProgress < obj._movementProgress)
            return 1;
        else if (_movementProgress > obj._movementProgress)
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// Accepts the drawn pattern if it equals this enemy's pattern either forwards or reversed, so
    /// [1,2,3] matches [3,2,1]. A hidden sign never matches.
    /// </summary>
    public bool IsPattern(byte[] pattern)
    {
        if(!_sign.IsActive) { return false; }
        if(_pattern.Length != pattern.Length) { return false; }

        bool checkAllSameness = true;
        for(int i = 0; i < _pattern.Length; i++)
        {
            if(_pattern[i] != pattern[i])
            {
                checkAllSameness = false;
                break;
            }
        }
        if(checkAllSameness) { return true; }

        int count = _pattern.Length - 1;
        int i2 = 0;
        while(count >= 0)
        {
            if(_pattern[count] != pattern[i2]) { return false; }
            count--;
            i2++;
        }

        return true;
    }

    /// <summary>
    /// Per fixed step, crowd control is checked before the state handler, so an expiring stun can
    /// change the state in the same step. States without a handler also skip position easing.
    /// </summary>
    private void FixedUpdate()
    {
        if (_isPause) { return; }
        
        CheckCC();
        CheckPattern();

        switch (_state)
        {
            case ENEMY_STATE.Stand: { Stand(); break; }
            case ENEMY_STATE.Forward: { Forward(); break; }
            case ENEMY_STATE.SetupIdle: { SetupIdle(); break; }
            case ENEMY_STATE.SetLadder: { SetLadder(); break; }
            case ENEMY_STATE.Climb: { Climb(); break; }
            case ENEMY_STATE.FallOff: { FallOff(); break; }
            case ENEMY_STATE.Drop: { Drop(); break; }
            case ENEMY_STATE.Fall: { Fall(); break; }
            case ENEMY_STATE.Launch: { Launch(); break; }
            case ENEMY_STATE.Fly: { Fly(); break; }
            case ENEMY_STATE.Stun: { Stun(); break; }
            case ENEMY_STATE.Backward: { Backward(); break; }
            case ENEMY_STATE.Die: { Die(); break; }
            default: return;
        }

        UpdatePosition();
    }

    /// <summary>
    /// Forces the current effect to end now. Setting RemainTime to 0 makes CheckCC take its expiry
    /// branch, which restores the state or speed and resets the info.
    /// </summary>
    public void ResetCC()
    {
        _ccInfo.RemainTime = 0;
        CheckCC();
        ClearEmitters();
    }

    /// <summary>
    /// Ticks the active effect. Each full second it applies poison damage and checks for death, and
    /// once the time runs out it restores movement.
    /// </summary>
    private void CheckCC()
    {
        if (_state == ENEMY_STATE.Die) { return; }
        if (_ccInfo.CCType == CC_TYPE.None) { return; }

        // 상태이상 데미지 처리 및 사망 확인
        _ccInfo.Interval += Time.deltaTime;
        // The interval is decremented rather than zeroed, so leftover fractions carry over. Poison
        // with MaxHp 40 and Dmg 0.1 deals RoundToInt(4) = 4 per second.
        if (_ccInfo.Interval > 1.0f)
        {
            if (_ccInfo.CCType == CC_TYPE.Poison)
            {
                SimpleHit(Mathf.RoundToInt(MaxHp * _ccInfo.Dmg));
            }

            // Death is reported here for any active effect, not only poison. The report goes to
            // the main-scene logic for AI enemies and to the battle logic otherwise.
            if (Hp < 1)
            {
                if (_isAI) { MainScene.Logic.EnemyKill(this, ATTACK_TYPE.Skill); }
                else { BattleScene.Logic.EnemyKill(this, ATTACK_TYPE.Skill); }
                return;
            }

            _ccInfo.Interval--;
        }

        // 상태이상 종료시 상태 변경
        _ccInfo.RemainTime -= Time.deltaTime;
        if (_ccInfo.RemainTime > 0) { return; }

        switch (_ccInfo.CCType)
        {
            case CC_TYPE.Fusrodah:
            case CC_TYPE.Stun:
            {
                // A stunned or knocked-back enemy near the ladder resumes according to the
                // ladder's state. Further back, it simply walks on.
                if (_movementProgress > 0.95f)
                {
                    switch (_Line._Ladder.State)
                    {
                        case LADDER_STATE.Complete: SetState(ENEMY_STATE.Climb); break;
                        case LADDER_STATE.FallDown: SetState(ENEMY_STATE.SetupIdle); break;
                        default: SetState(ENEMY_STATE.SetLadder); break;
                    }
                }
                else
                {
                    SetState(ENEMY_STATE.Forward);
                }
                
                break;
            }

            case CC_TYPE.Freeze: { _speedRatio = 1.0f; break; }
            case CC_TYPE.Poison: break;
        }

        _ccInfo.Reset();
    }

    /// <summary>
    /// Per-type sign effects. Rotators spin the sign 10 degrees per second. Stealth fades the
    /// sign's points, and Scaler pulses the sign's size, both using the Blink output.
    /// </summary>
    private void CheckPattern()
    {
        switch (_Type)
        {
            case ENEMY_TYPE.Rotator:
            case ENEMY_TYPE.RotateDivision:
            case ENEMY_TYPE.RotateDivideChanger:
                _cachedSignTransform.Rotate(0, 0, Time.deltaTime * 10.0f, Space.Self);
                break;

            case ENEMY_TYPE.Stealth:
                Blink(0.125f, 0.01f);
                _sign.SetPointsAlpha(_movementTimer2);
                break;

            case ENEMY_TYPE.Scaler:
                Blink(0.125f, 0.1f);
                _cachedSignTransform.localScale = Vector3.one * _movementTimer2;
                break;
        }
    }

    /// <summary>
    /// Produces a 0 to 1 visibility value in _movementTimer2 from a phase in _movementTimer that
    /// wraps every 1/speed seconds, which is 8 seconds at 0.125. The value is 1 in the first half
    /// and fades to 0 over the last interval before 0.5. It stays 0 in the second half and fades
    /// back to 1 over the last interval before 1. With interval 0.01 and phase 0.495, the value is
    /// 1 - 0.005/0.01 = 0.5.
    /// </summary>
    private void Blink(float speed, float interval)
    {
        _movementTimer += Time.deltaTime * speed;
        if (_movementTimer > 1.0f) { _movementTimer--; }

        _movementTimer2 = _movementTimer;

        if (_movementTimer > 0.5f - interval && _movementTimer < 0.5f)
        {
            _movementTimer2 = 1.0f - (_movementTimer2 - (0.5f - interval)) / interval;
        }
        else if (_movementTimer > 1.0f - interval && _movementTimer < 1.0f)
        {
            _movementTimer2 = (_movementTimer2 - (1.0f - interval)) / interval;
        }
        else if (_movementTimer > 0.5f)
        {
            _movementTimer2 = 0.0f;
        }
        else
        {
            _movementTimer2 = 1.0f;
        }
    }

    /// <summary>
    /// Sets the state and cross-fades to its clip only when the clip name changes and the model has
    /// that clip. A random start offset keeps enemies out of step with each other. Falling and
    /// dying clips start within their first quarter, and fly starts at the beginning.
    /// </summary>
    private void SetState(ENEMY_STATE state)
    {
        _state = state;

        string animationName = "walk";
        float normalized = UnityEngine.Random.Range(0, 1.0f);
        switch (_state)
        {
            case ENEMY_STATE.Climb: animationName = "climb"; break;
            case ENEMY_STATE.SetLadder: animationName = "ladder"; break;
            case ENEMY_STATE.Drop: animationName = "fall"; break;
            case ENEMY_STATE.Fall: animationName = "fall"; break;
            case ENEMY_STATE.FallOff: animationName = "die"; normalized *= 0.25f; break;
            case ENEMY_STATE.Backward: animationName = "die"; normalized *= 0.25f; break;
            case ENEMY_STATE.Die: animationName = "die"; normalized *= 0.25f; break;
            case ENEMY_STATE.Fly: animationName = "fly"; normalized = 0; break;
            case ENEMY_STATE.Stand: animationName = "idle"; break;
            case ENEMY_STATE.SetupIdle: animationName = "idle"; break;
            case ENEMY_STATE.Stun: animationName = "stun"; break;
        }

        if (_lastAnimationName != animationName && _cachedModelAnimation[animationName])
        {
            _cachedModelAnimation[animationName].speed = 1.0f;
            _cachedModelAnimation[animationName].normalizedTime = normalized;
            _cachedModelAnimation.CrossFade(animationName);
        }

        _lastAnimationName = animationName;
    }

    /// <summary>
    /// Queued behind a halted enemy. It walks on once the gap exceeds 0.1, and backs off at double
    /// speed if the gap drops below 0.095. The band between the two keeps it from flickering
    /// between states.
    /// </summary>
    private void Stand()
    {
        if (!_frontEnemy)
        {
            SetState(ENEMY_STATE.Forward);
            return;
        }

        float interval = _frontEnemy._movementProgress - _movementProgress;
        if (interval > 0.1f)
        {
            SetState(ENEMY_STATE.Forward);
        }
        else if (interval < 0.095f)
        {
            _movementProgress -= Time.deltaTime * _ForwardingSpeed * 2.0f * _speedRatio;
            _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
        }
    }

    /// <summary>
    /// At the ladder foot, it climbs if the ladder is complete. With no one ahead, it starts
    /// setting the ladder up within the same step; otherwise it queues.
    /// </summary>
    private void Forward()
    {
        CheckOrder();
        if (_movementProgress >= 0.95f)
        {
            if(_Line._Ladder.State == LADDER_STATE.Complete)
            {
                SetState(ENEMY_STATE.Climb);
            }
            else if (!_frontEnemy)
            {
                SetState(ENEMY_STATE.SetupIdle);
                SetupIdle();
            }
            else
            {
                SetState(ENEMY_STATE.Stand);
            }
            return;
        }

        float speedRatio = 1.0f;

        // Closing on a same-speed enemy within 0.1 progress cuts speed to a quarter. At
        // ForwardingSpeed 0.05 under a 0.6 freeze, that gives 0.05 × 0.6 × 0.25 = 0.0075 progress
        // per second.
        if(_frontEnemy && _frontEnemy._ForwardingSpeed == _ForwardingSpeed)
        {
            float interval = _frontEnemy._movementProgress - _movementProgress;

            if (interval < 0.1f)
            {
                speedRatio = 0.25f;
            }
        }

        _movementProgress += Time.deltaTime * _ForwardingSpeed * _speedRatio * speedRatio;
        _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
    }

    /// <summary>
    /// Waits while the ladder has fallen down. Otherwise it starts building the ladder and marks
    /// the ladder as being set up.
    /// </summary>
    private void SetupIdle()
    {
        if(_Line._Ladder.State == LADDER_STATE.FallDown) { return; }

        SetState(ENEMY_STATE.SetLadder);
        _Line._Ladder.SetState(LADDER_STATE.Setup);
    }

    private void SetLadder()
    {
        if(_Line._Ladder._BuildingProgress >= 1)
        {
            SetState(ENEMY_STATE.Climb);
            _Line._Ladder.SetState(LADDER_STATE.Complete);
            return;
        }

        float speedRatio = 1.0f;
        // An Engineer that has already been touched, with its collider off, builds at half speed.
        if(_Type == ENEMY_TYPE.Engineer && !collider.enabled) { speedRatio = 0.5f; }

        _Line._Ladder._BuildingProgress += Time.deltaTime * _SettingUpSpeed * _speedRatio * speedRatio;
        _Line._Ladder.SetProgress();
    }

    /// <summary>
    /// Keeps climbing until progress reaches 1, then reports the arrival to the scene logic in
    /// every step.
    /// </summary>
    private void Climb()
    {
        if(_movementProgress >= 1.0f)
        {
            if (_isAI) { MainScene.Logic.EnemyClimbCompleteAI(this); }
            else { BattleScene.Logic.EnemyClimbComplete(this); }
            return;
        }

        _movementProgress += Time.deltaTime * _ClimbingSpeed * _speedRatio;
        _position.x = Mathf.Lerp(_Line._Departures[_subLineIndex].x, _Line._Destinations[_subLineIndex].x, _movementProgress);
        _position.z = Mathf.Lerp(_Line._Departures[_subLineIndex].z, _Line._Destinations[_subLineIndex].z, _movementProgress);
        // Height rises from 0 at progress 0.95 to 2 at 1, and Mathf.Lerp clamps it. Progress 0.975
        // gives height 1.
        _position.y = Mathf.Lerp(0, 2.0f, (_movementProgress - 0.95f) * 20);
    }

    /// <summary>
    /// Slides back down at 3 progress per second. Below 0.85 it is reinserted into the lane order
    /// and walks again.
    /// </summary>
    private void FallOff()
    {
        if (_movementProgress < 0.85f) { AdjustOrder(); SetState(ENEMY_STATE.Forward); return; }

        _movementProgress -= Time.deltaTime * 3.0f;
        _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
        _position.y = Mathf.Lerp(0, 2.0f, (_movementProgress - 0.95f) * 20);
    }

    /// <summary>
    /// The parachute descent speed is FlyingSpeed scaled by a sawtooth that wraps every second. A
    /// slower timer, wrapping every 4 seconds, sways progress by up to 0.0025 per step, completing
    /// two sine cycles per wrap. On landing, the enemy rejoins the order, loses the parachute and
    /// shows its sign.
    /// </summary>
    private void Drop()
    {
        if (_position.y < 0)
        {
            _position.y = 0;
            AdjustOrder();
            SetState(ENEMY_STATE.Forward);
            DeleteChildObject(Const.PARACHUTE_MODEL_PATH);
            collider.enabled = false;
            if (!_isAI) { _sign.IsActive = true; }
            return;
        }

        _movementTimer -= Time.deltaTime;
        _movementTimer2 -= Time.deltaTime * 0.25f;
        if (_movementTimer < 0) { _movementTimer++; }
        if (_movementTimer2 < 0) { _movementTimer2++; }

        _movementProgress += Mathf.Sin((_movementTimer2 - 0.5f) * 720 * Mathf.Deg2Rad) * 0.0025f;
        _position.x = Mathf.Lerp(_Line._Departures[_subLineIndex].x, _Line._Destinations[_subLineIndex].x, _movementProgress);
        _position.z = Mathf.Lerp(_Line._Departures[_subLineIndex].z, _Line._Destinations[_subLineIndex].z, _movementProgress);
        _position.y -= Time.deltaTime * _FlyingSpeed * _movementTimer;
    }

    /// <summary>
    /// Free fall after the parachute is cut, with the speed growing by 100 per second. Landing
    /// costs half the current HP, rounded up: Hp 5 takes 3 and leaves 2.
    /// </summary>
    private void Fall()
    {
        if (_position.y < 0)
        {
            SimpleHit(Mathf.CeilToInt(Hp * 0.5f));
            _position.y = 0;
            AdjustOrder();
            SetState(ENEMY_STATE.Forward);
            return;
        }

        _FlyingSpeed += Time.deltaTime * 100.0f;
        _position.y -= Time.deltaTime * _FlyingSpeed;
    }

    /// <summary>
    /// A Rocket walks like Forward until it reaches its launch point, then switches to Fly.
    /// </summary>
    private void Launch()
    {
        if (_movementProgress >= _launchPoint) { SetState(ENEMY_STATE.Fly); return; }

        CheckOrder();
        
        float speedRatio = 1.0f;

        if(_frontEnemy && _frontEnemy._ForwardingSpeed == _ForwardingSpeed)
        {
            float interval = _frontEnemy._movementProgress - _movementProgress;

            if (interval < 0.1f)
            {
                speedRatio = 0.25f;
            }
        }

        _movementProgress += Time.deltaTime * _ForwardingSpeed * _speedRatio * speedRatio;
        _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);
    }

    /// <summary>
    /// Flies 0.5 of progress past the launch point, then lands, walks on and deletes the flight
    /// effect. The height comes from a quadratic Bézier with control values 0, 5, 0 over the flown
    /// fraction.
    /// </summary>
    private void Fly()
    {
        if(_movementProgress >= _launchPoint + 0.5f) { SetState(ENEMY_STATE.Forward); DeleteChildObject("model/Armature/root/body/effect"); return; }

        CheckOrder();

        _movementProgress += Time.deltaTime * _FlyingSpeed * _speedRatio;
        _position.x = Mathf.Lerp(_Line._Departures[_subLineIndex].x, _Line._Destinations[_subLineIndex].x, _movementProgress);
        _position.z = Mathf.Lerp(_Line._Departures[_subLineIndex].z, _Line._Destinations[_subLineIndex].z, _movementProgress);

        float interval = (_movementProgress - _launchPoint) / 0.5f;
        _position.y = Math.QuadraticBezierCurves(0, 5, 0, interval);
    }

    /// <summary>
    /// A stunned enemy creeps forward at up to half its walking speed, ramping up as the stun wears
    /// off. With duration 2 and 0.5 left, the factor is 0.75 × 0.5 = 0.375. It stays still at an
    /// unfinished ladder or within 0.1 of the enemy ahead.
    /// </summary>
    private void Stun()
    {
        if (_Line._Ladder.State != LADDER_STATE.Complete && _movementProgress >= 0.95f ) { return; }

        if(_frontEnemy)
        {
            float interval = _frontEnemy._movementProgress - _movementProgress;

            if (interval < 0.1f)
            {
                return;
            }
        }
        
        _movementProgress += Time.deltaTime * _ForwardingSpeed * (1.0f - _ccInfo.RemainTime / _ccInfo.Duration) * 0.5f;
        _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);

        // On a completed ladder, a stunned enemy keeps climbing and can still reach the top.
        if (_Line._Ladder.State == LADDER_STATE.Complete)
        {
            _position.y = Mathf.Lerp(0, 2.0f, (_movementProgress - 0.95f) * 20);

            if (_movementProgress >= 1.0f)
            {
                if (_isAI) { MainScene.Logic.EnemyClimbCompleteAI(this); }
                else {BattleScene.Logic.EnemyClimbComplete(this); }
                return;
            }
        }
    }

    /// <summary>
    /// Knockback pushes the enemy back at a speed that fades as the effect runs out. Progress is
    /// clamped at the lane start.
    /// </summary>
    private void Backward()
    {
        float interval = _ccInfo.RemainTime / _ccInfo.Duration;
        _movementProgress -= Time.deltaTime * interval * 0.5f;
        if (_movementProgress < 0) { _movementProgress = 0; }
        _position = Vector3.Lerp(_Line._Departures[_subLineIndex], _Line._Destinations[_subLineIndex], _movementProgress);

        if (_Line._Ladder.State == LADDER_STATE.Complete)
        {
            _position.y = Mathf.Lerp(0, 2.0f, (_movementProgress - 0.95f) * 20);
        }
    }

    /// <summary>
    /// The dead body falls with growing speed to the ground. One second after the death started, it
    /// is removed for good.
    /// </summary>
    private void Die()
    {
        _movementTimer += Time.deltaTime;

        if(_position.y > 0)
        {
            _FlyingSpeed += Time.deltaTime * 100.0f;
            _position.y -= Time.deltaTime * _FlyingSpeed;
        }
        else if (_position.y < 0)
        {
            _position.y = 0;
        }

        if(_movementTimer < 1.0f) { return; }

        Remove();
    }

    /// <summary>
    /// Destroys every effect emitter attached by crowd control and skips any already destroyed.
    /// </summary>
    private void ClearEmitters()
    {
        for (int i = 0; i < _emitters.Count; i++)
        {
            if (!_emitters[i]) { continue; }
            Destroy(_emitters[i]);
        }

        _emitters.Clear();
    }

    /// <summary>
    /// Called each moving step. If this enemy has passed the one in front, the two swap places in
    /// the list: front→back X, F, this, L becomes X, this, F, L, and the lane's rearmost is updated
    /// if needed. It then queues behind a halted enemy ahead within 0.1 progress.
    /// </summary>
    private void CheckOrder()
    {
        if (!_frontEnemy) { return; }

        if (_movementProgress > _frontEnemy._movementProgress)
        {
            if (_laterEnemy)
            {
                _frontEnemy._laterEnemy = _laterEnemy;
                _laterEnemy._frontEnemy = _frontEnemy;

            }
            else
            {
                _frontEnemy._laterEnemy = null;
                _Line._LatestEnemy = _frontEnemy;
            }

            _laterEnemy = _frontEnemy;
            _frontEnemy = _laterEnemy._frontEnemy;
            _laterEnemy._frontEnemy = this;

            if (_frontEnemy)
            {
                _frontEnemy._laterEnemy = this;
            }
            else
            {
                return;
            }
        }

        switch (_frontEnemy._state)
        {
            case ENEMY_STATE.Stand:
            case ENEMY_STATE.SetupIdle:
            case ENEMY_STATE.SetLadder: break;
            default: return;
        }

        float interval = _frontEnemy._movementProgress - _movementProgress;
        if (interval > 0.1f) { return; }
        SetState(ENEMY_STATE.Stand);
    }

    /// <summary>
    /// Reinserts the enemy by progress, walking from the rearmost enemy forward. It goes just
    /// behind the first enemy at or ahead of it, or in front of all of them. For a chain of 0.7,
    /// 0.5, 0.3, an enemy at 0.6 ends up between 0.7 and 0.5.
    /// </summary>
    private void AdjustOrder()
    {
        PopOrder();

        Enemy buffer = null;
        Enemy buffer2 = null;
        buffer = _Line._LatestEnemy;
        if (buffer)
        {
            buffer2 = buffer._frontEnemy;
        }
        else
        {
            _Line._LatestEnemy = this;
            return;
        }
        
        while (true)
        {
            if(_movementProgress <= buffer._movementProgress)
            {
                _frontEnemy = buffer;
                _laterEnemy = _frontEnemy._laterEnemy;
                _frontEnemy._laterEnemy = this;
                
                if(_laterEnemy)
                {
                    _laterEnemy._frontEnemy = this;
                }
                else
                {
                    _Line._LatestEnemy = this;
                }

                break;
            }
            else
            {
                if (null == buffer2)
                {
                    buffer._frontEnemy = this;
                    _laterEnemy = buffer;
                    break;
                }
            }

            buffer = buffer2;
            buffer2 = buffer._frontEnemy;
        }
    }

    /// <summary>
    /// Unlinks the enemy and joins its neighbours directly. If it was the rearmost, its front
    /// neighbour takes over that role.
    /// </summary>
    private void PopOrder()
    {
        if (this == _Line._LatestEnemy)
        {
            _Line._LatestEnemy = _frontEnemy;
        }

        if (_frontEnemy) { _frontEnemy._laterEnemy = _laterEnemy; }
        if (_laterEnemy) { _laterEnemy._frontEnemy = _frontEnemy; }
        _frontEnemy = null;
        _laterEnemy = null;
    }

    /// <summary>
    /// Moves a quarter of the remaining distance each fixed step, so snaps in _position show as
    /// smooth glides.
    /// </summary>
    private void UpdatePosition()
    {
        _cachedTransform.position = Vector3.Lerp(_cachedTransform.position, _position, 0.25f);
    }

    private void DeleteChildObject(string path)
    {
        Transform target = _cachedModelTransform.Find(path);
        if (target) { Destroy(target.gameObject); }
    }
}

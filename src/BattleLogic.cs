/*
 * Runs one battle on a fixed-step loop, either as a played stage (STATE.Play) or as an automated
 * menu demo (STATE.Menu). Init resets the shared lists and managers and builds the ladder lines,
 * then loads character and stage data; FixedUpdate sends each tick to BattleFixedUpdate or
 * UpdateFixedMenuAI. Enemies come from EnemySpwan into _spawnList, are placed on a line and moved
 * to _enemyList, and leave through EnemyKill, EnemyRemove or EnemyClimbComplete. Every attack
 * fills the shared _attackList, and Attack or AttackCC then consume and clear it, so choosing
 * targets and attacking must run back to back. Life, skill gauge, score, items and a lasting
 * crowd-control state are kept here and reported to the BattleScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleLogic : MonoBehaviour
{
	public STAGEINFO _StageInfo = new STAGEINFO();
	
	/// <summary>
	/// Ladder lines, created once by SetLines and only repositioned on later resets.
	/// </summary>
	private Line[] _line;
	
	/// <summary>
	/// Enemies waiting to be placed on a line; they become active on the next spawn pass, so
	/// anything queued here appears one tick later.
	/// </summary>
	private List<Enemy> _spawnList;
	private List<Enemy> _enemyList;
	/// <summary>
	/// Scratch target buffer: filled just before Attack or AttackCC, which both clear it.
	/// </summary>
	private List<Enemy> _attackList;
	private List<Item> _itemList;
	
	private byte _climbEnemy;
	
	private int _enemyWaveIndex;
	
	/// <summary>
	/// Lasting crowd-control effect, reapplied to each newly spawned enemy until CheckCC lets it
	/// run out.
	/// </summary>
	private CC_INFO _ccInfo = new CC_INFO();
	
	// 데모AI 관련
	private float _skillTimerAI;
	private float _attackTimerAI;
	
	private BattleScene _battleScene;
	
	public STATE State { get; private set; }
	public BATTLE_STATE BattleState { get; private set; }
	
	public int TotalLifeCount { get; private set; }
	public int NowLifeCount { get; private set; }
	
	public int NowStackCount { get; private set; }
	public int TotalStackCount { get; private set; }
	
	public CHARACTER_INFO Character { get; private set; }
	
	public float PartyTime { get; private set; }
	public float GameTimer { get; private set; }
	
	public int Score { get; private set; }
	public int EnemyKillCount { get; private set; }
	
	/// <summary>
	/// Lists are allocated once and reused across sessions; only their contents are cleared in
	/// Reset.
	/// </summary>
	private void Init()
	{
		// 리스트 초기화
		if (_spawnList == null)
			_spawnList = new List<Enemy>(30);
		
		if (_enemyList == null)
			_enemyList = new List<Enemy>(50);
		
		if (_attackList == null)
			_attackList = new List<Enemy>(30);
			
		if (_itemList == null)
			_itemList = new List<Item>(30);
		
		_enemyWaveIndex = 0;
		_climbEnemy = 0;
		
		GameTimer = 0;
		PartyTime = 0;
		
		Score = 0;
		EnemyKillCount = 0;
		
		NowStackCount = 0;
		// Placeholder gauge size; the battle Init overwrites it from the character, while the menu
		// Init keeps 50.
		TotalStackCount = 50;
		
		_ccInfo.Reset();
		
		EnemyPool.Init();
		EnemySpwan.Init();
		PatternManager.Init();
		
		EffectManager.StopAllEffect();
		SkillEffect.SetFogActive(false);
		
		Reset();
	}
	
	/// <summary>
	/// Starts a played stage in Play/Intro, so no enemies spawn until BattleState is switched to
	/// Battle from outside.
	/// </summary>
	public bool Init(int themeNo, int levelNo, CHARACTER_TYPE charType, BattleScene scene, LEVEL_DIFFICULTY difficulty)
	{
		Init();
		
		Character = CharacterInfo.GetChar(charType);
		
		_StageInfo = StageInfo.Get(themeNo, levelNo);
		
		EnemySpwan.SetStageEnemy(_StageInfo, difficulty);
		
		TotalLifeCount = Character.Hp;
		TotalStackCount = Character.SkillGauge;
		NowLifeCount = TotalLifeCount;
		
		ItemSpawn.Init(charType);
		
		SetState(STATE.Play);
		
		SetBattleState(BATTLE_STATE.Intro);
		
		_battleScene = scene;
		
		return true;
	}
	
	/// <summary>
	/// Menu demo setup: life totals are not set and _battleScene stays unassigned, which is why
	/// scene callbacks elsewhere are guarded by State != STATE.Menu.
	/// </summary>
	public bool Init(int themeNo, int levelNo, CHARACTER_TYPE charType, MainScene scene)
	{
		Init();
		
		Character = CharacterInfo.GetChar(charType);
		
		_StageInfo = StageInfo.Get(themeNo, levelNo);
		
		EnemySpwan.SetStageEnemyAI(_StageInfo);
		
		SetState(STATE.Menu);
		
		return true;
	}
	
	/// <summary>
	/// Removes every active enemy, destroys every on-field item and puts the lines and hero back to
	/// their start.
	/// </summary>
	private void Reset()
	{
		_spawnList.Clear();
		_attackList.Clear();
		
		for (int i = 0; i < _enemyList.Count; i++)
			_enemyList[i].Remove(true);
		
		_enemyList.Clear();
		
		for (int i = 0; i < _itemList.Count; i++)
			Object.Destroy(_itemList[i].gameObject);
		
		_itemList.Clear();
		
		SetLines(5);
		
		Hero.Reset();
	}
	
	// 현재 게임 상태 설정
	public void SetState(STATE state)
	{
		// 상태에 따른 처리
		switch (state)
		{
			// Leaving Pause for Play resumes all paused objects; other transitions only store the
			// new state.
			case STATE.Play:
				if (State == STATE.Pause)
					SetPause(false);
					
				break;
			
			case STATE.Pause:
				SetPause(true);
				
				break;
		}
		
		State = state;
	}
	
	/// <summary>
	/// Pushes the pause flag to the hero, every enemy, every ladder and every item; _line must
	/// already exist, which Reset guarantees.
	/// </summary>
	private void SetPause(bool isPause)
	{
		Hero.SetPause(isPause);
		
		for (int i = 0; i < _enemyList.Count; i++)
		{
			Enemy enemy = _enemyList[i];
			
			if (enemy == null)
				continue;
			
			enemy.SetPause(isPause);
		}
		
		for (int i = 0; i < _line.Length; i++)
			_line[i]._Ladder._IsPause = isPause;
		
		
		for (int i = 0; i < _itemList.Count; i++)
			_itemList[i]._IsPause = isPause;
	}
	
	//배틀 진행 상태 설정
	public void SetBattleState(BATTLE_STATE state)
	{
		// The switch on the current state takes no action, so only the assignment below has
		// effect.
		switch (BattleState)
		{
			case BATTLE_STATE.Intro:
				break;
				
			case BATTLE_STATE.Battle:
				break;
		}
		
		BattleState = state;
	}

	/// <summary>
	/// Clears crowd control from all enemies; setting RemainTime to 0 makes the CheckCC call below
	/// expire and reset _ccInfo at once. isInstant true fires the demo skill on the next menu tick,
	/// otherwise after 5 seconds.
	/// </summary>
	public void SetCharacterModel(CHARACTER_TYPE charType, bool isInstant)
	{
		Character = CharacterInfo.GetChar(charType);
		
		Hero.ChangeModel(charType, false);
		
		for (int i = 0; i < _enemyList.Count; i++)
			_enemyList[i].ResetCC();
		
		_ccInfo.RemainTime = 0;
		
		CheckCC();
		
		SkillEffect.SetFogActive(false);
		EffectManager.StopAllEffect();
		
		if (isInstant)
			_skillTimerAI = 0;
		else
			_skillTimerAI = 5;
			
	}

	/// <summary>
	/// Pause and Result take no branch, so timers, spawning and crowd-control countdowns all freeze
	/// in those states. Time.deltaTime inside FixedUpdate returns the fixed step.
	/// </summary>
	public void FixedUpdate()
	{
		switch (State)
		{
			case STATE.Menu:
				UpdateFixedMenuAI();
				break;
			
			case STATE.Play:
				BattleFixedUpdate();
				break;
		}
	}
	
	public void BattleFixedUpdate()
	{
		switch (BattleState)
		{
			case BATTLE_STATE.Intro:
				break;
			
			case BATTLE_STATE.Battle:
				CheckCC();
				SpawnEnemy();
				break;
		}
	}
	
	/// <summary>
	/// 게임 플레이시 사용되는 줄(사다리) 생성/초기화
	/// </summary>
	private void SetLines(int lineMax)
	{
		// On later calls only the first lineMax lines are reset; no ladders are reloaded.
		if (_line != null)
		{
			// 이미 생성된 라인은 위치 초기화
			for (int i = 0; i < lineMax; i++)
				_line[i].Reset();
			
			return;
		}
		
		_line = new Line[lineMax];
		
		// With lineMax 5 the steps sit 37/4 = 9.25 degrees apart, at 0, 9.25, 18.5, 27.75 and 37
		// degrees around the y axis.
		float stepGab = 37f / (lineMax - 1f);		// 라인 사이 단계별 간격
		// For 5 lines divGab = 37/5*0.5 = 3.7 and halfGab = 1.85, so the three branches sit at
		// -1.85, 0 and +1.85 degrees from the step direction.
		float divGab = 37f / lineMax * 0.5f;	// 라인 안 분기 사이 간격
		float halfGab = divGab / 2;		// 라인 분기의 반
		
		Quaternion frontRot = Quaternion.identity;		// 라인 생성 기준 쿼터니언
		Quaternion leftOffsetRot = Quaternion.AngleAxis(-divGab / 2, Vector3.up); // 라인 생성 전 왼쪽으로 약간 이동 쿼터니언
		
		Vector3 stepStandardPos = Vector3.zero; // 라인 단계별 생성 기준 좌표
		
		Vector3 frontCenterPos = Quaternion.AngleAxis(73f, Vector3.up) * new Vector3(0f, 0f, -33f); // 라인 생성 전 이동된 중앙으로부터 이격된 정면
		
		for (int i = 0; i < lineMax; i++)
		{
			// 단계별 기준 좌표 저장
			frontRot = Quaternion.AngleAxis(stepGab * i, Vector3.up);
			stepStandardPos = frontRot * frontCenterPos;
			
			_line[i] = new Line();
			
			_line[i]._Departures = new Vector3[3];
			_line[i]._Destinations = new Vector3[3];
			
			// 라인 분기 시작 설정
			for (int j = 0; j < 3; j++)
			{
				// j = 1 cancels the left offset exactly, so branch 1 is the line centre where the
				// ladder is placed.
				frontRot = leftOffsetRot * Quaternion.AngleAxis(halfGab * j, Vector3.up);
				_line[i]._Destinations[j] = frontRot * stepStandardPos;
				
				// 도착지점에서 보간하여 출발지점 계산 후
				_line[i]._Departures[j] = Vector3.Lerp(Const.SPAWN_BEGIN_POINT,
														_line[i]._Destinations[j],
														0.55f);
				// 오브제 원점이 중앙이 아니므로 이동 보정
				_line[i]._Departures[j] += Const.LINE_CIRCLE_BEGIN_POINT;
				// The departure is interpolated from the unshifted destination and then shifted by
				// the same offset, so both points share one frame.
				_line[i]._Destinations[j] += Const.LINE_CIRCLE_BEGIN_POINT;
			}
			
			GameObject ladderObj = Loader.LoadPrefab("sceneries/ladder", false);
			_line[i]._Ladder = ladderObj.GetComponent<Ladder>();
			_line[i]._Ladder.Initialise(_line[i]);
			_line[i]._Ladder.SetPosition(_line[i]._Destinations[1]);
		}
	}
	
	// 몬스터 출현
	private void SpawnEnemy()
	{
		// 소환 대기 중인 몬스터 출현(이벤트, 미사일 때문에 소환 대기)
		for (int i = 0; i < _spawnList.Count; i++)
		{
			Enemy enemy = _spawnList[i];
			
			// A line already set on the enemy (division children) skips random line selection.
			Line targetLine = enemy._Line;
			
			if (targetLine == null)
			{
				// 라인 선택 : 가장 선두의 몬스터가 어떠한 진행차이 이상 인 라인 혹은 지정된 라인
				for (int j = 0; j < _line.Length; j++)
				{
					// Makes up to _line.Length random picks and accepts a line that is empty or
					// whose leading enemy has moved past 0.1 progress, so new enemies do not stack
					// on a leader; if every pick fails, any random line is used.
					targetLine = _line[Random.Range(0, _line.Length)];
					
					if ((targetLine._LatestEnemy == false)		// 라인 안에 선두 몬스터가 없거나
						|| ((targetLine._LatestEnemy != false)
						&& (targetLine._LatestEnemy.MovementProgress > 0.1f)))	// 진행차이가 설정치를 넘어서면
					{
						break;
					}
					
					targetLine = null;
				}
				
				if (targetLine == null)
				{
					targetLine = _line[Random.Range(0, _line.Length)];
				}
			}
			
			enemy.SetLine(targetLine);
			
			// Enemies that arrive during a party or a lasting crowd-control effect join that state
			// straight away; they get the remaining CC time, not the full duration.
			if (PartyTime > 0)
				enemy.SetPartyTime(true);
			
			if (_ccInfo.CCType != CC_TYPE.None)
				enemy.SetCC(_ccInfo.CCType, _ccInfo.RemainTime, _ccInfo.Dmg);
			
			enemy.gameObject.SetActive(true);
			
			_enemyList.Add(enemy);
		}
		_spawnList.Clear();
		
		// Once PlayTime passes, GameTimer stops advancing and no new waves or enemies come; the
		// stage succeeds on the first tick with no active enemy. Stage number 16 reports
		// OnStageClear instead of OnStageSuccess.
		if (GameTimer > _StageInfo.PlayTime)
		{
			// 게임 종료시 몬스터 다 잡으면 종료
			if (State == STATE.Play && _enemyList.Count < 1)
			{
				State = STATE.Result;
				BattleState = BATTLE_STATE.Success;
				Hero.SetAnimation(HERO_ANIMATION_TYPE.clear);
				
				if (_StageInfo.No != 16)
					_battleScene.OnStageSuccess();
				else
					_battleScene.OnStageClear();
			}
			
			return;
		}
		
		GameTimer += Time.deltaTime;
		
		// 일정시간마다 몬스터 소환
		bool isParty = false;
		// At most one wave starts per tick, because the index moves forward once.
		if (_enemyWaveIndex < _StageInfo.WaveGenTime.Length && _StageInfo.WaveGenTime[_enemyWaveIndex] < GameTimer)
		{
			isParty = true;
			
			_enemyWaveIndex++;

			SetPartyTime(true);

			// 몬스터 등장 메시지
			_battleScene.OnEnemyWave(true);
			
			Hero.SetAnimation(HERO_ANIMATION_TYPE.party);
		}
		
		// 몬스터 등장 파티 유지 시간
		if (PartyTime > 0)
		{
			// 몬스터 등장 메시지는 초에 비해 길기때문에 조기 삭제
			PartyTime -= Time.deltaTime;
			if (PartyTime < 0)
			{
				SetPartyTime(false);
				
				_battleScene.OnEnemyWave(false);
				
				Hero.SetAnimation(HERO_ANIMATION_TYPE.idle);
			}
		}
		
		List<Enemy> tempEnemyList = null;
		// Stage 16 draws random enemies by theme and wave flag; other stages follow the time-based
		// schedule.
		if (_StageInfo.No == 16)
			tempEnemyList = EnemySpwan.GetEnemyRandom(_StageInfo.Theme, GameTimer, isParty);
		else
			tempEnemyList = EnemySpwan.GetEnemy(GameTimer);
		
		if (tempEnemyList == null)
			return;
			
		_spawnList.AddRange(tempEnemyList);
	}
	
	/// <summary>
	/// Also toggles party mode on every active enemy; newcomers are handled in SpawnEnemy.
	/// </summary>
	private void SetPartyTime(bool isStart)
	{
		if (isStart)
			PartyTime = 9f;	// 몬스터 등장 파티 유지 시간
		else
			PartyTime = 0; // 몬스터 등장 파티 종료(True => False시)
		
		for (int i = 0; i < _enemyList.Count; i++)
			_enemyList[i].SetPartyTime(isStart);
	}
	
	/// <summary>
	/// Splits a dying enemy into two children one level lower that start at the parent's progress
	/// on its line. For example, a level 2 parent gives two level 1 children, and each of those
	/// gives two level 0 children, which split no further. In the menu demo, SpawnEnemyAI ignores
	/// the preset line.
	/// </summary>
	public void SpawnDivision(Enemy parent)
	{
		if (parent.DivideLevel < 1)
			return;
		
		EnemySpwan.ENEMY_INFO info;
		
		if (parent._Type == ENEMY_TYPE.RotateDivision)
			info = EnemySpwan.BossInfos[1];
		else if (parent._Type == ENEMY_TYPE.RotateDivideChanger)
			info = EnemySpwan.BossInfos[2];
		else
			return;
		
		info.DivideLevel = parent.DivideLevel - 1;
		info.StartingPoint = parent.MovementProgress;
		
		List<Enemy> divisionList = EnemySpwan.GetEnemy(info, 2);
		
		if (divisionList == null)
			return;
		
		for (int i = 0; i < divisionList.Count; i++)
			divisionList[i]._Line = parent._Line;
		
		_spawnList.AddRange(divisionList);
	}
	
	/// <summary>
	/// Only Normal kills refill the skill gauge, by the enemy's Score; Skill and Bomb kills do not.
	/// Score, kill count and item drops count only outside the menu demo.
	/// </summary>
	public void EnemyKill(Enemy enemy, ATTACK_TYPE attackType)
	{
		if (enemy == null)
			return;
		
		if (attackType == ATTACK_TYPE.Normal)
			SetRecoveryStack(enemy.Score);
		
		switch (enemy._Type)
		{
			case ENEMY_TYPE.Ink:
				SetInk(enemy);
				break;
			
			case ENEMY_TYPE.Mine:
				if (State != STATE.Menu)
					_battleScene.OnGetInk();
				break;
			
			case ENEMY_TYPE.RotateDivision:		// 분열 몬스터까지는 분열이 있지만
			case ENEMY_TYPE.RotateDivideChanger:
				SpawnDivision(enemy);
				break;
		}
		
		if (State != STATE.Menu)
		{
			enemy.SetStackText();
			
			Score += enemy.Score;
			
			EnemyKillCount++;
			
			_battleScene.OnEnemyKill();
			
			DropItem(enemy);
		}
		
		EnemyRemove(enemy, false);
	}
	
	public void EnemyRemove(Enemy enemy, bool isInstantRemove = true)
	{
		if (enemy == null)
			return;
		
		enemy.Remove(isInstantRemove);
		
		_enemyList.Remove(enemy);
	}
	
	/// <summary>
	/// Each enemy that finishes climbing costs one life; the guard ignores climbs after life
	/// reaches 0, so failure is reported once. For example, a Knight with 5 HP fails on the fifth
	/// climb.
	/// </summary>
	public void EnemyClimbComplete(Enemy enemy)
	{
		if (NowLifeCount < 1)
			return;
		
		_climbEnemy++;
		NowLifeCount--;
		
		_battleScene.OnEnemyClimb();
		
		EnemyRemove(enemy);
		
		if (NowLifeCount < 1)
		{
			State = STATE.Result;
			BattleState = BATTLE_STATE.Fail;
			Hero.SetAnimation(HERO_ANIMATION_TYPE.fail);
			
			if (_StageInfo.No != 16)
				_battleScene.OnStageFail();
			else
				_battleScene.OnStageClear();
		}
	}
	
	// AI 용 몬스터 제거
	public void EnemyClimbCompleteAI(Enemy enemy)
	{
		EnemyRemove(enemy);
	}
	
	/// <summary>
	/// Outside the menu the skill needs a full gauge (NowStackCount at TotalStackCount); in the
	/// menu demo it always fires. The gauge drops to 0 afterwards.
	/// </summary>
	public void AttackSkill()
	{
		if ((State != STATE.Menu) && (NowStackCount < TotalStackCount))
			return;
		
		// 몬스터 공격 설정
		if (Character.Type == CHARACTER_TYPE.Launcher)
		{
			// Launcher hits only the first two enemies in sorted order; every other character
			// targets all active enemies.
			_enemyList.Sort();
			
			for (int i = 0; i < _enemyList.Count; i++)
			{
				_attackList.Add(_enemyList[i]);
				
				if (_attackList.Count >= 2)
					break;
			}
		}
		else
		{
			_attackList.AddRange(_enemyList);
		}
		
		Hero.SetAnimation(HERO_ANIMATION_TYPE.skill);
		
		// 몬스터 공격
		switch (Character.Type)
		{
			case CHARACTER_TYPE.Novice:
				AttackCC(CC_TYPE.Fusrodah, 0.5f, 0);
				break;
			
			case CHARACTER_TYPE.Knight:
				AttackCC(CC_TYPE.Stun, 7.5f, 0);
				break;
			
			case CHARACTER_TYPE.Wizard:
				EffectManager.PlayEmitter("shockwave", Hero.HeroPosition);
				Attack(ATTACK_TYPE.Skill);
				break;
			
			case CHARACTER_TYPE.Launcher:
				EffectManager.PlayEmitter("shot", Hero.HeroPosition);
				Attack(ATTACK_TYPE.Skill);
				break;
			
			case CHARACTER_TYPE.Sorceress:
				AttackCC(CC_TYPE.Freeze, 11.5f, 0.7f);
				break;
			
			case CHARACTER_TYPE.Alchemist:
				AttackCC(CC_TYPE.Poison, 5f, 0.1f);
				break;
		}
		
		if (State != STATE.Menu)
			Wiggler.MakeWiggle(CAMERA_WIGGLE_PRESET.Skill);

		NowStackCount = 0;
	}
	
	/// <summary>
	/// Stun is applied to current targets only; other non-None effects are stored so later spawns
	/// receive them too.
	/// </summary>
	private void AttackCC(CC_TYPE ccType, float duration, float dmg)
	{
		for (int i = 0; i < _attackList.Count; i++)
			_attackList[i].SetCC(ccType, duration, dmg);
		
		// 지속 타입의 경우 CCInfo에 정보 저장(몬스터 웨이브마다 설정 재호출하기 위하여)
		if ((ccType != CC_TYPE.None)
			&& (ccType != CC_TYPE.Stun))
		{
			_ccInfo.CCType = ccType;
			_ccInfo.RemainTime = duration;
			_ccInfo.Dmg = dmg;
		}
		
		_attackList.Clear();
		
		// 화면 이펙트
		SkillEffect.SetSkillEffect(ccType);
	}
	
	/// <summary>
	/// Counts the stored effect down each tick; when it expires, Freeze and Poison fade the fog if
	/// it is shown, then the state is cleared.
	/// </summary>
	private void CheckCC()
	{
		// 상태이상 체크(없으면 패스)
		if (_ccInfo.CCType == CC_TYPE.None)
			return;
		
		_ccInfo.RemainTime -= Time.deltaTime;
		
		// 상태이상 지속시간이 지나는 경우 화면처리 제거
		if (_ccInfo.RemainTime > 0f)
			return;
		
		switch (_ccInfo.CCType)
		{
			case CC_TYPE.Freeze:
			case CC_TYPE.Poison:
				if (SkillEffect.GetFogActive())
					SkillEffect.SetFogFade(false);
				
				break;
			
			default:
				break;
		}
		
		_ccInfo.Reset();
	}
	
	// 일반 공격
	public bool AttackPattern(byte[] pattern)
	{
		// Picks the first enemies in sorted order whose pattern matches, up to 1, or up to 2 for
		// Wizard; returns false and attacks nothing if none match.
		int attackCount = 1;
		
		// 마법사는 각 라인 몬스터 선두 2마리 공격
		if (Character.Type == CHARACTER_TYPE.Wizard)
			attackCount = 2;
		
		_enemyList.Sort();
		
		for (int i = 0; i < _enemyList.Count; i++)
		{
			Enemy enemy = _enemyList[i];
			
			if (enemy == null)
				continue;
			
			if (!enemy.IsPattern(pattern))
				continue;
			
			_attackList.Add(enemy);
			
			if (_attackList.Count >= attackCount)
				break;
		}
		
		if (_attackList.Count < 1)
			return false;
		
		Attack(ATTACK_TYPE.Normal);
		
		Hero.SetAnimation(HERO_ANIMATION_TYPE.attack);
		
		Wiggler.MakeWiggle(CAMERA_WIGGLE_PRESET.Soft);
		
		return true;
	}
	
	
	/// <summary>
	/// Dead enemies are handled inside the loop; EnemyKill removes them from _enemyList, not from
	/// _attackList, so the iteration stays valid. Bomb hits deal a flat 50 instead of the
	/// character's attack.
	/// </summary>
	private void Attack(ATTACK_TYPE attackType)
	{
		for (int i = 0; i < _attackList.Count; i++)
		{
			Enemy enemy = _attackList[i];
			
			if (enemy == null)
				continue;
			
			EffectManager.PlayEmitter("pow", enemy.Position + Vector3.up * 2);
			
			switch (attackType)
			{
				case ATTACK_TYPE.Normal:
				case ATTACK_TYPE.Skill:	// 시각적 표현 외 같은 처리
					enemy.Hit(Character.Type, Character.Atk, attackType == ATTACK_TYPE.Skill);
					break;
				
				case ATTACK_TYPE.Bomb:
					enemy.SimpleHit(50);
					break;
			}
			
			// 데미지 처리 결과 사망하였으면 후처리
			if (enemy.Hp < 1)
				EnemyKill(enemy, attackType);
		}
		
		_attackList.Clear();
	}
	
	// 몬스터 근접으로 인한 데미지 처리
	public void AttackTouchEnemy(Enemy enemy)
	{
		// Only Parachute and Engineer enemies react to contact.
		if ((enemy == null)
			|| ((enemy._Type != ENEMY_TYPE.Parachute)
			&& (enemy._Type != ENEMY_TYPE.Engineer)))
		{
			return;
		}
		
		enemy.Touch();
	}
	
	// 아이템 드랍 계산
	private void DropItem(Enemy enemy)
	{
		ITEM_INFO itemData = ItemSpawn.GetItem();
		
		if (itemData.Type == DROP_ITEM.None)
			return;
		
		SpawnItem(itemData, enemy.transform.position);
	}
	
	/// <summary>
	/// Items are placed on the ground (y = 0), expire after 10 seconds and are tracked so that
	/// pause and Reset reach them.
	/// </summary>
	private void SpawnItem(ITEM_INFO itemData, Vector3 spawnPosition)
	{
		if (itemData.Type == DROP_ITEM.None)
			return;
		
		string url = string.Empty;
		
		switch (itemData.Type)
		{
			case DROP_ITEM.Stack:
				url = "items/item";
				break;
			
			case DROP_ITEM.Bomb:
				url = "items/bomb";
				break;
				
			default:
				return;
		}
		
		GameObject itemObj = Loader.LoadPrefab(url, false);
		spawnPosition.y = 0;
		itemObj.transform.position = spawnPosition;
		
		Item item = itemObj.AddComponent<Item>();
		item._Type = itemData.Type;
		item._Value = itemData.Value;
		item._LifeTime = 10;
		
		_itemList.Add(item);
	}
	
	public DROP_ITEM SetTakeItem(Item item)
	{
		switch (item._Type)
		{
			case DROP_ITEM.Stack:
				SetRecoveryStack(item._Value);
				break;
			
			case DROP_ITEM.Bomb:
				SetBomb(item);
				break;
			
			default:
				break;
		}
		
		// Marking the item as used stops RemoveItem from detonating a collected bomb a second
		// time.
		item._IsUse = true;
		
		_itemList.Remove(item);
		
		Object.Destroy(item.gameObject);
		
		return item._Type;
	}
	
	/// <summary>
	/// A bomb that reaches RemoveItem without having been collected explodes where it lies.
	/// </summary>
	public void RemoveItem(Item item)
	{
		if (!item)
			return;
		
		// 폭탄의 경우 수명 종료시 폭발
		if (!item._IsUse && item._Type == DROP_ITEM.Bomb)
			SetBomb(item);
		
		_itemList.Remove(item);
	}
	
	private void SetBomb(Item item)
	{
		// Enemies in Drop, Fall or Die state are skipped; the rest within 5 units of the bomb take
		// the blast.
		for (int i = 0; i < _enemyList.Count; i++)
		{
			Enemy enemy = _enemyList[i];
			
			if ((enemy.State == ENEMY_STATE.Drop) 
				|| (enemy.State == ENEMY_STATE.Fall)
				|| (enemy.State == ENEMY_STATE.Die))
			{
				continue;
			}
			
			// 폭탄과 몬스터의 거리를 구하여 폭발 효과가 발생 가능한 몬스터 리스트에 추가
			// 폭발은 맵 내부에서만 되므로 몬스터 남아있지만 안보일 수 있음 고려
			if (Vector3.Distance(item.transform.position, enemy.transform.position) > 5f)
				continue;
			
			_attackList.Add(enemy);
		}
		
		Attack(ATTACK_TYPE.Bomb);
		
		Audio.PlayEffect(AUDIO_EFFECT.ItemBomb);
			
		Wiggler.MakeWiggle(CAMERA_WIGGLE_PRESET.Bomb);
	}
	
	public void SetRecoveryHP(int val)
	{
		// Life is capped at TotalLifeCount.
		NowLifeCount += (byte)val;
		
		if (NowLifeCount > TotalLifeCount)
			NowLifeCount = TotalLifeCount;
	}

	public void SetRecoveryStack(int val)
	{
		// For example, with a total of 45 and a current 40, adding 10 gives 45.
		NowStackCount += val;
		
		if (NowStackCount > TotalStackCount)
			NowStackCount = TotalStackCount;
	}
	
	private void SetInk(Enemy centreEnemy)
	{
		if (!centreEnemy)
			return;
		
		// Every enemy within 5 units, including the centre enemy itself, gets its pattern sign
		// inked.
		for (int i = 0; i < _enemyList.Count; i++)
		{
			Enemy enemy = _enemyList[i];
			
			if (Vector3.Distance(centreEnemy.transform.position, enemy.transform.position) > 5f)
				continue;
			
			enemy.PatternSign.SetInk(true);
		}
	}
	
	#region AI

	private void UpdateFixedMenuAI()
	{
		// The demo only runs for themes 1 to 3 or lower; higher themes stay idle.
		if (_StageInfo.Theme > 3)
			return;
		
		CheckCC();
		
		SpawnEnemyAI();
		
		AttackAI();
		
		ActiveSkillAI();
	}
	
	private void SpawnEnemyAI()
	{
		// With more than 20 active enemies the whole pass is skipped, including the timer advance.
		if (_enemyList.Count > 20)
			return;
		
		// 소환 대기 중인 몬스터 출현(이벤트, 미사일 때문에 소환 대기)
		for (int i = 0; i < _spawnList.Count; i++)
		{
			Enemy enemy = _spawnList[i];
			
			Line targetLine = null;
			
			// 라인 선택 : 가장 선두의 몬스터가 어떠한 진행차이 이상 인 라인 혹은 지정된 라인
			for (int j = 0; j < _line.Length * 2; j++)
			{
				targetLine = _line[Random.Range(0, _line.Length)];
				
				if ((targetLine._LatestEnemy == false)		// 라인 안에 선두 몬스터가 없거나
					|| ((targetLine._LatestEnemy != false)
					&& (targetLine._LatestEnemy.MovementProgress > 0.1f)))	// 진행차이가 설정치를 넘어서면
				{
					break;
				}
				
				targetLine = null;
			}
			
			if (targetLine == null)
			{
				targetLine = _line[Random.Range(0, _line.Length)];
			}
			
			enemy.SetLine(targetLine);
			
			enemy.SetAI();
			
			enemy.gameObject.SetActive(true);
			
			_enemyList.Add(enemy);
		}
		_spawnList.Clear();
		
		GameTimer += Time.deltaTime;
		
		List<Enemy> tempEnemyList = EnemySpwan.GetEnemyRandom(_StageInfo.Theme, GameTimer, false);
		
		if (tempEnemyList == null)
			return;
		
		_spawnList.AddRange(tempEnemyList);
	}
	
	/// <summary>
	/// AI교체시 자동 공격
	/// </summary>
	private void AttackAI()
	{
		_attackTimerAI -= Time.deltaTime;
		
		if (_attackTimerAI > 0f)
			return;
		
		// The attack interval shrinks as enemies build up: under 3 enemies it is 10 s, under 7 it
		// is 2 s, under 10 it is 1.5 s, otherwise 1 s. For example, 5 enemies give one attack
		// every 2 seconds.
		if (_enemyList.Count < 3)
			_attackTimerAI = 10.0f;
		else if (_enemyList.Count < 7)
			_attackTimerAI = 2.0f;
		else if (_enemyList.Count < 10)
			_attackTimerAI = 1.5f;
		else
			_attackTimerAI = 1.0f;
		
		// Hits the first enemy in list order that is not in Drop or Fall; if none qualifies,
		// Attack runs on an empty list and only the animation plays.
		for (int i = 0; i < _enemyList.Count; i++)
		{
			if ((_enemyList[i].State == ENEMY_STATE.Drop)
				|| (_enemyList[i].State == ENEMY_STATE.Fall))
			{
				continue;
			}
			
			_attackList.Add(_enemyList[i]);
			
			break;
		}
		
		Attack(ATTACK_TYPE.Normal);
		
		Hero.SetAnimation(HERO_ANIMATION_TYPE.attack);
	}
	
	/// <summary>
	/// AI교체시 자동 스킬
	/// </summary>
	private void ActiveSkillAI()
	{
		_skillTimerAI -= Time.deltaTime;

		if (_skillTimerAI > 0f)
			return;
		
		// Skill interval per character; AttackSkill bypasses the gauge check in the menu state.
		switch (Character.Type)
		{
			case CHARACTER_TYPE.Sorceress:
				_skillTimerAI = 15.0f;
				break;
			case CHARACTER_TYPE.Knight:
			case CHARACTER_TYPE.Alchemist:
				_skillTimerAI = 12.5f;
				break;
			case CHARACTER_TYPE.Novice:
			case CHARACTER_TYPE.Wizard:
			case CHARACTER_TYPE.Launcher:
				_skillTimerAI = 9.0f;
				break;
		}
		
		AttackSkill();
	}	
	#endregion
}

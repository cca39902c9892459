/*
 * Drives the battle scene through typed wait and tap lines and through BattleLogic calls such as
 * AttackPattern, AttackSkill and SetRecoveryStack. It then checks enemy states, lives, score,
 * stack, saves and which UI entities are shown. Most tests begin with StartBattle, which loads a
 * chosen level, character and theme on Hard. Game time moves only when a "wait" line or
 * Engine.Frame runs, so each check follows a wait long enough for enemies to spawn or an effect to
 * end. Helpers find objects by walking Engine.RootObjects, turn world positions into tap
 * coordinates through the main camera, and poll in bounded loops so a stuck battle fails an
 * assertion instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The battle run by BattleLogic as BattleScene sets it up, over frames.
public class BattleTests : Fresh
{
	/// <summary>
	/// Projects the object's world position through Camera.main and joins x and y with a space, so
	/// the result can follow "tap " in a typed line; the depth is dropped.
	/// </summary>
	private static string ScreenPoint(Transform transform)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
		return point.x + " " + point.y;
	}

	/// Kills the walking enemies one by one with their own patterns until the condition holds.
	private static void KillUntil(BattleLogic logic, System.Func<bool> condition)
	{
		// Each pass fires the current pattern of every walking enemy and rechecks the condition
		// before each shot, so no more enemies are killed than needed, then lets half a second
		// pass; 240 passes cap the loop at 120 s of game time, after which the assertion fails.
		for (int i = 0; i < 240 && !condition(); i++)
		{
			foreach (Enemy enemy in Enemies(ENEMY_STATE.Forward)) if (!condition()) logic.AttackPattern(ScreenText.PatternOf(enemy));
			Type("wait 0.5");
		}
		Assert.True(condition());
	}

	[Fact]
	public void EnemiesSpawnInWavesClimbAndEachClimbCostsALifeUntilTheBattleFails()
	{
		// Level index 1 with the Knight; the battle is already running once StartBattle's tap has
		// been handled.
		BattleLogic logic = StartBattle(1, CHARACTER_TYPE.Knight);
		Assert.Equal(BATTLE_STATE.Battle, logic.BattleState);
		// Three seconds let the first wave appear before a walking enemy is required.
		Type("wait 3");
		Assert.NotEmpty(Enemies(ENEMY_STATE.Forward));

		bool swarm = false, climbed = false;
		int lives = logic.TotalLifeCount;
		// Steps of 0.1 s for at most 120 s of game time, stopping as soon as the battle reaches
		// its result.
		for (int i = 0; i < 1200 && logic.State != STATE.Result; i++)
		{
			Type("wait 0.1");
			// The swarm image only counts while PartyTime is above zero, so the image alone does
			// not satisfy the check.
			swarm |= logic.PartyTime > 0 && Shown("img_swarm");
			climbed |= Enemies(ENEMY_STATE.Climb).Count > 0;
			// Lives may fall by at most one in any 0.1 s step and never rise, and the life label
			// follows each change, e.g. 3 lives read "x3".
			Assert.InRange(lives - logic.NowLifeCount, 0, 1);
			lives = logic.NowLifeCount;
			Assert.Equal("x" + lives, ((UIText)UIManager.GetEntity("text_life"))._Text);
		}
		Assert.True(swarm);
		Assert.True(climbed);
		Assert.Equal(0, logic.NowLifeCount);
		Assert.Equal(STATE.Result, logic.State);
		Assert.Equal(BATTLE_STATE.Fail, logic.BattleState);
		Assert.True(Shown("img_stageFail"));
	}

	[Fact]
	public void APatternHitsItsEnemyEitherWayRoundAndWigglesTheCameraAndAWrongPatternMisses()
	{
		// Six seconds at level 2 leave at least one walking enemy for First to take.
		BattleLogic logic = StartBattle(2, CHARACTER_TYPE.Launcher);
		Type("wait 6");
		Enemy target = Enemies(ENEMY_STATE.Forward).First();
		// The enemy's pattern is drawn backwards, so the hit shows that a pattern matches in
		// either direction.
		byte[] reversed = ScreenText.PatternOf(target).Reverse().ToArray();
		// Stack, score and kills are noted before the hit, so the checks below can expect one more
		// kill and a rise of the enemy's Score in both score and stack.
		int stack = logic.NowStackCount, score = logic.Score, kills = logic.EnemyKillCount;
		Vector3 camera = Camera.main.transform.position;

		Assert.True(logic.AttackPattern(reversed));
		Assert.Equal(ENEMY_STATE.Die, target.State);
		Assert.Equal(kills + 1, logic.EnemyKillCount);
		Assert.Equal(score + target.Score, logic.Score);
		Assert.Equal(stack + target.Score, logic.NowStackCount);

		// This pattern is expected to match no walking enemy, so the call returns false and the
		// kill count stays where the hit left it.
		Assert.False(logic.AttackPattern(new byte[] { 1, 2, 3, 6, 9, 8, 7, 4, 5 }));
		Assert.Equal(kills + 1, logic.EnemyKillCount);

		// The camera shake from the hit is visible 0.1 s later and is over 0.5 s after that, with
		// the camera exactly back at its earlier position.
		Type("wait 0.1");
		Assert.NotEqual(camera, Camera.main.transform.position);
		Type("wait 0.5");
		Assert.Equal(camera, Camera.main.transform.position);
	}

	/// <summary>
	/// Presses finger 0 on the first pad button and moves it over each further button, with one
	/// frame per step so the caster sees every position. The pattern is read while the finger is
	/// still down; the finger is then lifted and one more frame runs, so the next drag starts from
	/// a released finger.
	/// </summary>
	private static byte[] DragPattern(params int[] buttons)
	{
		Input.FingerDown(0, PadButton(buttons[0]));
		Engine.Frame();
		foreach (int n in buttons.Skip(1))
		{
			Input.FingerMove(0, PadButton(n));
			Engine.Frame();
		}
		byte[] pattern = SpellCaster.GetPattern();
		Input.FingerUp(0);
		Engine.Frame();
		return pattern;
	}

	[Fact]
	public void ADragJoinsTheMiddleButtonItSkipsUnlessItWasTouchedAlready()
	{
		StartBattle(0);
		// From 7 to 9 the drag passes 8, from 9 to 1 it passes 5, and from 1 to 3 it passes 2, so
		// all three are joined in. In the second drag 2 was touched first, so the move from 1 to 3
		// does not add it again, giving 2, 1, 3.
		Assert.Equal(new byte[] { 7, 8, 9, 5, 1, 2, 3 }, DragPattern(7, 9, 1, 3));
		Assert.Equal(new byte[] { 2, 1, 3 }, DragPattern(2, 1, 3));
	}

	[Fact]
	public void TheSkillWaitsForAFullStackAndThenDoesEachCharactersSkill()
	{
		// Each character type gets its own battle at level 3, because StartBattle loads the scene
		// again on every pass.
		foreach (CHARACTER_TYPE character in System.Enum.GetValues(typeof(CHARACTER_TYPE)))
		{
			BattleLogic logic = StartBattle(3, character);
			// Twelve seconds give more than two walking enemies, so each skill has several
			// targets.
			Type("wait 12");
			List<Enemy> walking = Enemies(ENEMY_STATE.Forward);
			Assert.True(walking.Count > 2);
			int[] hp = walking.Select(enemy => enemy.Hp).ToArray();

			// Before the stack is full the skill does nothing: the same enemies walk on with
			// unchanged Hp.
			logic.AttackSkill();
			Assert.Equal(walking, Enemies(ENEMY_STATE.Forward));
			Assert.Equal(hp, walking.Select(enemy => enemy.Hp).ToArray());

			// SetRecoveryStack fills the stack to TotalStackCount, and the cast then spends all of
			// it, back to 0.
			logic.SetRecoveryStack(logic.TotalStackCount);
			int kills = logic.EnemyKillCount;
			logic.AttackSkill();
			Assert.Equal(0, logic.NowStackCount);
			switch (character)
			{
			case CHARACTER_TYPE.Novice: Assert.All(walking, enemy => Assert.Equal(ENEMY_STATE.Backward, enemy.State)); break;
			case CHARACTER_TYPE.Knight: Assert.All(walking, enemy => Assert.Equal(ENEMY_STATE.Stun, enemy.State)); break;
			// Hp is an int, so halving truncates, e.g. 5 becomes 2.
			case CHARACTER_TYPE.Wizard: for (int i = 0; i < hp.Length; i++) Assert.Equal(hp[i] / 2, walking[i].Hp); break;
			// The Launcher's skill kills exactly two enemies.
			case CHARACTER_TYPE.Launcher: Assert.Equal(kills + 2, logic.EnemyKillCount); break;
			case CHARACTER_TYPE.Sorceress:
				// Only the enemy with no FrontEnemy is measured. Over one second its
				// MovementProgress must grow by 0.7 times _ForwardingSpeed to three decimals, e.g.
				// 0.7 for a speed of 1.
				Enemy lead = walking.First(enemy => enemy.FrontEnemy == null);
				float before = lead.MovementProgress;
				Type("wait 1");
				Assert.Equal(lead._ForwardingSpeed * 0.7f, lead.MovementProgress - before, 3);
				break;
			case CHARACTER_TYPE.Alchemist:
				// After 1.5 s the fog is active, its two sheets have scrolled on different axes,
				// and every walking enemy has lost Hp.
				Type("wait 1.5");
				Assert.True(SkillEffect.GetFogActive());
				// the upper sheet scrolls sideways, the lower one the other way
				Vector2 upper = GameObject.Find("upper_fog").GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset;
				Vector2 lower = GameObject.Find("lower_fog").GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset;
				Assert.True(upper.x > 0 && upper.y == 0 && lower.x == 0 && lower.y > 0);
				Assert.All(walking, enemy => Assert.True(enemy.Hp < enemy.MaxHp));
				break;
			}
		}
	}

	[Fact]
	public void AStunOrFreezeEndsTheOtherKindBeforeIt()
	{
		StartBattle(3);
		Type("wait 6");
		Enemy lead = Enemies(ENEMY_STATE.Forward).First(enemy => enemy.FrontEnemy == null);

		// A 2 s stun followed by a 1 s freeze: 1.5 s later the enemy walks again, which only
		// happens if the freeze ended the stun, because the stun alone would last until 2 s.
		lead.SetCC(CC_TYPE.Stun, 2f, 0);
		lead.SetCC(CC_TYPE.Freeze, 1f, 0.6f);
		Type("wait 1.5");
		Assert.Equal(ENEMY_STATE.Forward, lead.State);

		// A 3 s freeze followed by a 0.5 s stun: between 1 and 2 s the enemy covers its full
		// _ForwardingSpeed per second, so the stun ended the freeze and is itself over by then.
		lead.SetCC(CC_TYPE.Freeze, 3f, 0.6f);
		lead.SetCC(CC_TYPE.Stun, 0.5f, 0);
		Type("wait 1");
		float before = lead.MovementProgress;
		Type("wait 1");
		Assert.Equal(lead._ForwardingSpeed, lead.MovementProgress - before, 3);
	}

	[Fact]
	public void ItemsDropEverySixToEightKillsAndEachRoundOfThreeHoldsOneBomb()
	{
		// ItemSpawn is driven without a battle, with one GetItem call per kill; 90 calls give at
		// least eleven drops even if every gap is eight.
		ItemSpawn.Init(CHARACTER_TYPE.Novice);
		List<DROP_ITEM> drops = new List<DROP_ITEM>();
		int sinceLast = 0;
		for (int kill = 0; kill < 90; kill++)
		{
			sinceLast++;
			ITEM_INFO item = ItemSpawn.GetItem();
			if (item.Type == DROP_ITEM.None) continue;
			// sinceLast includes the call that dropped, so a gap of 6 to 8 means five to seven
			// empty calls in between.
			Assert.InRange(sinceLast, 6, 8);
			sinceLast = 0;
			drops.Add(item.Type);
		}
		// Drops are checked in whole groups of three from the first drop, and a trailing group of
		// one or two is skipped; each group must hold exactly one Bomb.
		for (int round = 0; round + 3 <= drops.Count; round += 3)
		{
			Assert.Equal(1, drops.Skip(round).Take(3).Count(type => type == DROP_ITEM.Bomb));
		}
	}

	[Fact]
	public void ATouchedStackItemAddsPointsAndATouchedBombHitsTheEnemiesWithinFive()
	{
		BattleLogic logic = StartBattle(7, CHARACTER_TYPE.Knight);
		// Returns the first Item of the given type under any root object, or null when there is
		// none on the field.
		System.Func<DROP_ITEM, Item> dropped = type => Engine.RootObjects().SelectMany(root => root.GetComponentsInChildren<Item>()).FirstOrDefault(item => item._Type == type);

		// Kills continue until a Stack item lies on the field.
		KillUntil(logic, () => dropped(DROP_ITEM.Stack) != null);
		int stack = logic.NowStackCount;
		Type("tap " + ScreenPoint(dropped(DROP_ITEM.Stack).transform));
		// A touched Stack adds 10 but is capped at TotalStackCount, e.g. 95 of 100 becomes 100;
		// the item is then gone.
		Assert.Equal(System.Math.Min(stack + 10, logic.TotalStackCount), logic.NowStackCount);
		Assert.Null(dropped(DROP_ITEM.Stack));

		// Each call looks the bomb up again and counts an enemy within 5 units of it as near.
		System.Func<Enemy, bool> near = enemy => Vector3.Distance(dropped(DROP_ITEM.Bomb).transform.position, enemy.transform.position) <= 5f;
		// The condition needs a bomb and at least one walking enemy near it, so the tap has
		// something to hit.
		KillUntil(logic, () => dropped(DROP_ITEM.Bomb) != null && Enemies(ENEMY_STATE.Forward).Any(near));
		Item bomb = dropped(DROP_ITEM.Bomb);
		List<Enemy> walking = Enemies(ENEMY_STATE.Forward);
		// The near flags are taken before the tap, so they describe the positions the bomb acted
		// on.
		bool[] hit = walking.Select(near).ToArray();
		Type("tap " + ScreenPoint(bomb.transform));
		// Exactly the enemies within 5 units die, and none further away.
		Assert.Equal(hit, walking.Select(enemy => enemy.State == ENEMY_STATE.Die).ToArray());
	}

	[Fact]
	public void ATouchedLadderFallsAndItsClimbersFallOff()
	{
		StartBattle(0, CHARACTER_TYPE.Knight);
		// Polls in 0.1 s steps for up to 60 s until an enemy climbs.
		for (int i = 0; i < 600 && Enemies(ENEMY_STATE.Climb).Count == 0; i++) Type("wait 0.1");
		Enemy climber = Enemies(ENEMY_STATE.Climb).First();
		// The ladder is reached through the climber's line, so it is the one being climbed.
		Ladder ladder = climber._Line._Ladder;
		Assert.Equal(LADDER_STATE.Complete, ladder.State);
		// A tap on a Complete ladder makes it fall and throws its climber off.
		Type("tap " + ScreenPoint(ladder.transform));
		Assert.Equal(LADDER_STATE.FallDown, ladder.State);
		Assert.Equal(ENEMY_STATE.FallOff, climber.State);

		// a ladder touched while its blink has it hidden falls in sight
		System.Func<Ladder> blinking = () => Engine.RootObjects().SelectMany(root => root.GetComponentsInChildren<Ladder>()).FirstOrDefault(each => each.State == LADDER_STATE.Complete && !each.transform.Find("shadow").GetComponent<Renderer>().enabled);
		for (int i = 0; i < 1000 && blinking() == null; i++) Type("wait 0.02");
		Ladder blinked = blinking();
		Renderer shadow = blinked.transform.Find("shadow").GetComponent<Renderer>();
		Type("tap " + ScreenPoint(blinked.transform));
		Assert.Equal(LADDER_STATE.FallDown, blinked.State);
		// After the tap both the shadow and the model renderers are on, so the falling ladder can
		// be seen.
		Assert.True(shadow.enabled && blinked.transform.Find("model").GetComponent<Renderer>().enabled);

		// one reset while hidden, as its line is at a new battle, is whole when it is set up again
		for (int i = 0; i < 1000 && blinking() == null; i++) Type("wait 0.02");
		blinked = blinking();
		// Reset while the shadow is hidden, then Setup, must turn the shadow back on.
		blinked.Reset();
		blinked.SetState(LADDER_STATE.Setup);
		Assert.True(blinked.transform.Find("shadow").GetComponent<Renderer>().enabled);
	}

	private static Enemy WaitFor(ENEMY_TYPE type)
	{
		// Searches every root for an enemy of the type, in any state.
		System.Func<Enemy> find = () => Engine.RootObjects().SelectMany(root => root.GetComponentsInChildren<Enemy>()).FirstOrDefault(enemy => enemy._Type == type);
		// Polls for up to 60 s, then waits half a second more; the result is still null if no such
		// enemy appeared.
		for (int i = 0; i < 600 && find() == null; i++) Type("wait 0.1");
		Type("wait 0.5");
		return find();
	}

	private static bool HasChild(Enemy enemy, string name)
	{
		// GetComponentsInChildren includes the enemy's own transform, so a match on the enemy's
		// own name also counts.
		return enemy.gameObject.GetComponentsInChildren<Transform>().Any(child => child.name == name);
	}

	[Fact]
	public void ParachuteAndEngineerEnemiesOpenUpWhenTouched()
	{
		// Level 8 of theme 0 supplies a parachute enemy, and level 2 of theme 1 further down
		// supplies an engineer; in both cases the pattern stays hidden until the enemy is tapped.
		StartBattle(8, CHARACTER_TYPE.Knight);
		Enemy parachute = WaitFor(ENEMY_TYPE.Parachute);
		Assert.False(parachute.PatternSign.IsActive);
		Assert.True(HasChild(parachute, "parachute"));
		Type("tap " + ScreenPoint(parachute.transform));
		Assert.Equal(ENEMY_STATE.Fall, parachute.State);
		Assert.True(parachute.PatternSign.IsActive);
		Assert.False(HasChild(parachute, "parachute"));

		StartBattle(2, CHARACTER_TYPE.Knight, 1);
		Enemy engineer = WaitFor(ENEMY_TYPE.Engineer);
		Assert.False(engineer.PatternSign.IsActive);
		Assert.True(HasChild(engineer, "effect"));
		Type("tap " + ScreenPoint(engineer.transform));
		Assert.True(engineer.PatternSign.IsActive);
		Assert.False(HasChild(engineer, "effect"));
	}

	/// A value read every 0.1 s for the given seconds.
	private static List<T> Sample<T>(float seconds, System.Func<T> value)
	{
		// Takes seconds × 10 samples, one after each 0.1 s wait, e.g. 100 for 10 s; a fractional
		// count rounds up because the int is compared with the float.
		List<T> values = new List<T>();
		for (int i = 0; i < seconds * 10; i++) { Type("wait 0.1"); values.Add(value()); }
		return values;
	}

	/// <summary>
	/// An enemy counts as inked when the "front" child of its pattern sign is active.
	/// </summary>
	private static bool Inked(Enemy enemy) { return enemy.PatternSign.transform.Find("front").gameObject.activeSelf; }

	[Fact]
	public void TheSpecialEnemiesChangeSplitFadeScaleBlotAndFly()
	{
		BattleLogic logic = StartBattle(4, CHARACTER_TYPE.Knight);
		// The Changer survives its first pattern and gets a new one; a hit with the new pattern
		// kills it.
		Enemy changer = WaitFor(ENEMY_TYPE.Changer);
		byte[] first = ScreenText.PatternOf(changer);
		Assert.True(logic.AttackPattern(first));
		Assert.NotEqual(ENEMY_STATE.Die, changer.State);
		Assert.NotEqual(first, ScreenText.PatternOf(changer));
		Assert.True(logic.AttackPattern(ScreenText.PatternOf(changer)));
		Assert.Equal(ENEMY_STATE.Die, changer.State);

		logic = StartBattle(14, CHARACTER_TYPE.Knight, 2);
		// Lists the walking RotateDivideChanger enemies whose DivideLevel is at most the given
		// value.
		System.Func<int, List<Enemy>> divisions = most => Enemies(ENEMY_STATE.Forward).Where(enemy => enemy._Type == ENEMY_TYPE.RotateDivideChanger && enemy.DivideLevel <= most).ToList();
		// Kills continue until a divider of level 2 or below is walking.
		KillUntil(logic, () => divisions(2).Count > 0);
		// Each hit is on the first divider at or below the current level. 0.1 s later exactly two
		// dividers at most one level lower walk on the parent's line.
		for (int level = 2; level > 0; level--)
		{
			Enemy parent = divisions(level)[0];
			logic.AttackPattern(ScreenText.PatternOf(parent));
			Type("wait 0.1");
			Assert.Equal(2, divisions(level - 1).Count(child => child._Line == parent._Line));
		}
		// A divider of level 0 dies without splitting, so the count drops by one.
		Enemy last = divisions(0)[0];
		int children = divisions(0).Count;
		logic.AttackPattern(ScreenText.PatternOf(last));
		Assert.Equal(ENEMY_STATE.Die, last.State);
		Type("wait 0.1");
		Assert.Equal(children - 1, divisions(0).Count);

		StartBattle(4, CHARACTER_TYPE.Knight, 2);
		// The alpha of the first point mesh on a Stealth sign is sampled for 10 s and must reach 0
		// and, after that, 1 again.
		Mesh point = WaitFor(ENEMY_TYPE.Stealth).PatternSign.transform.Find("point_0").GetComponent<MeshFilter>().sharedMesh;
		List<float> alphas = Sample(10, () => point.colors[0].a);
		Assert.Contains(0f, alphas);
		Assert.Contains(1f, alphas.Skip(alphas.IndexOf(0f)));

		StartBattle(4, CHARACTER_TYPE.Knight, 1);
		Transform sign = WaitFor(ENEMY_TYPE.Scaler).PatternSign.transform;
		// The Scaler's sign must pass through a size strictly between 0 and 1, reach 0, and reach
		// 1 again afterwards.
		List<float> scales = Sample(10, () => sign.localScale.x);
		Assert.Contains(scales, scale => scale > 0f && scale < 1f);
		Assert.Contains(0f, scales);
		Assert.Contains(1f, scales.Skip(scales.IndexOf(0f)));

		logic = StartBattle(8, CHARACTER_TYPE.Knight, 1);
		Enemy ink = null, neighbour = null;
		// Polls for up to 60 s for an Ink enemy with another walking enemy within 5 units of it.
		for (int i = 0; i < 600 && neighbour == null; i++)
		{
			Type("wait 0.1");
			foreach (Enemy enemy in Enemies(ENEMY_STATE.Forward).Where(enemy => enemy._Type == ENEMY_TYPE.Ink))
			{
				ink = enemy;
				neighbour = Enemies(ENEMY_STATE.Forward).FirstOrDefault(other => other != enemy && Vector3.Distance(other.transform.position, enemy.transform.position) <= 5f);
				if (neighbour != null) break;
			}
		}
		Assert.False(Inked(neighbour));
		// Killing the Ink enemy turns on the front of its neighbour's sign.
		logic.AttackPattern(ScreenText.PatternOf(ink));
		Assert.Equal(ENEMY_STATE.Die, ink.State);
		Assert.True(Inked(neighbour));

		logic = StartBattle(8, CHARACTER_TYPE.Knight, 2);
		// Killing a Mine shows the ink image, which is gone 3.5 s later.
		logic.AttackPattern(ScreenText.PatternOf(WaitFor(ENEMY_TYPE.Mine)));
		Assert.True(Shown("img_ink"));
		Type("wait 3.5");
		Assert.False(Shown("img_ink"));

		StartBattle(0, CHARACTER_TYPE.Knight, 2);
		Enemy rocket = WaitFor(ENEMY_TYPE.Rocket);
		// Over 15 s the first three distinct states of the rocket must be Launch, Fly and Forward,
		// in that order.
		List<ENEMY_STATE> states = Sample(15, () => rocket.State);
		Assert.Equal(new[] { ENEMY_STATE.Launch, ENEMY_STATE.Fly, ENEMY_STATE.Forward }, states.Distinct().Take(3));
	}

	[Fact]
	public void TheMenuAISpawnsAttacksAndCastsTheSkillOnItsOwn()
	{
		// The main menu runs its own battle in STATE.Menu. Over 30 s its enemies must be seen
		// walking, dying and walking back, and no walking enemy may show its pattern.
		Scenes.Start("main");
		HashSet<ENEMY_STATE> seen = new HashSet<ENEMY_STATE>();
		for (int i = 0; i < 300; i++)
		{
			Type("wait 0.1");
			foreach (ENEMY_STATE state in new[] { ENEMY_STATE.Forward, ENEMY_STATE.Die, ENEMY_STATE.Backward }) if (Enemies(state).Count > 0) seen.Add(state);
			Assert.All(Enemies(ENEMY_STATE.Forward), enemy => Assert.False(enemy.PatternSign.IsActive));
		}
		Assert.Equal(3, seen.Count);
		Assert.Equal(STATE.Menu, GameObject.Find("main").GetComponent<BattleLogic>().State);
	}

	[Fact]
	public void TimeUpWithTheFieldClearIsASuccessThatOpensTheNextLevel()
	{
		BattleLogic logic = StartBattle(0, CHARACTER_TYPE.Knight);
		// The battle reaches Result with Success only after GameTimer has passed the stage's
		// PlayTime; the clear is then written to the encrypted saves, which default to 0 when
		// missing.
		KillUntil(logic, () => logic.State == STATE.Result);
		Assert.Equal(BATTLE_STATE.Success, logic.BattleState);
		Assert.True(logic.GameTimer > logic._StageInfo.PlayTime);
		Assert.True(Shown("img_stageSuccess"));
		Assert.Equal(1, PlayerPrefsCrypt.GetInt("stage_lastClear_level_0", 0));
		Assert.Equal(1, PlayerPrefsCrypt.GetInt("stage_Clear_level_0_1", 0));
		Assert.Equal(3, PlayerPrefsCrypt.GetInt("stage_Clear_level_0_0", 0));
	}

	[Fact]
	public void TheChallengeLevelEndsWithItsRecordsKept()
	{
		BattleLogic logic = StartBattle(15, CHARACTER_TYPE.Knight);
		KillUntil(logic, () => logic.EnemyKillCount >= 3);
		for (int i = 0; i < 1200 && logic.State != STATE.Result; i++) Type("wait 0.1");
		Assert.Equal(BATTLE_STATE.Fail, logic.BattleState);
		Assert.True(Shown("img_stageSuccess"));
		Assert.Equal(1, PlayerPrefsCrypt.GetInt("challenge_play_0", 0));
		Assert.Equal(logic.EnemyKillCount, PlayerPrefsCrypt.GetInt("challenge_kill_0", 0));
		Assert.Equal(logic.Score, PlayerPrefsCrypt.GetInt("challenge_score_0", 0));
		// The saved time must match GameTimer to three decimals.
		Assert.Equal(logic.GameTimer, PlayerPrefsCrypt.GetFloat("challenge_time_0", 0f), 3);
	}

	[Fact]
	public void AnEmitterPlaysPooledEffectsThatRiseAndFadeAndStopWhileTheBattleIsPaused()
	{
		StartBattle(0);
		// The emitter spawns effects under effect_manager; after 0.2 s one exists, and 0.2 s later
		// it is higher and more transparent.
		GameObject emitter = EffectManager.PlayEmitter("pow", new Vector3(0, 1, 4));
		Type("wait 0.2");
		System.Func<Effect[]> playing = () => GameObject.Find("effect_manager").GetComponentsInChildren<Effect>();
		System.Func<float[]> heights = () => playing().Select(effect => effect.transform.position.y).ToArray();
		System.Func<float[]> alphas = () => playing().Select(effect => effect.GetComponent<MeshFilter>().sharedMesh.colors[0].a).ToArray();
		Assert.NotEmpty(playing());
		Effect first = playing()[0];
		float height = first.transform.position.y, alpha = first.GetComponent<MeshFilter>().sharedMesh.colors[0].a;
		Type("wait 0.2");
		Assert.True(first.transform.position.y > height);
		Assert.True(first.GetComponent<MeshFilter>().sharedMesh.colors[0].a < alpha);

		// This tap pauses the battle: during the next half second no effect moves or fades.
		Type("tap 603 1099");
		float[] pausedHeights = heights(), pausedAlphas = alphas();
		Type("wait 0.5");
		Assert.Equal(pausedHeights, heights());
		Assert.Equal(pausedAlphas, alphas());

		// This tap lets the battle run again, since two seconds later every effect has ended and
		// the emitter object is gone.
		Type("tap 320 508");
		Type("wait 2");
		Assert.Empty(playing());
		Assert.True(emitter == null);

		// a pooled effect starts in its begin colour, and a new grid gives new UVs at the same index
		EffectManager.PlayEffect(new EffectState { _TextureIndex = 1, _BeginColour = Color.red, _EndColour = Color.black });
		// A pooled effect is taken and its mesh colour starts at _BeginColour.
		Effect effect = playing()[0];
		Assert.Equal(Color.red, effect.GetComponent<MeshFilter>().sharedMesh.colors[0]);
		// With a 2 by 2 sprite grid, index 1 is the second cell of the first row, so its first UV
		// is (0.5, 1).
		effect.Reset(new EffectState { _TextureIndex = 1, _SpriteSize = new Vector2(2, 2) });
		Assert.Equal(new Vector2(0.5f, 1f), effect.GetComponent<MeshFilter>().sharedMesh.uv[0]);
	}

	[Fact]
	public void TheHerosShadowStaysOnTheGroundBelowIt()
	{
		StartBattle(0);
		Type("wait 2");
		// The shadow stays at height 2.01 under the hero's x, and its alpha falls as the hero
		// rises, e.g. 1 − 3/10 = 0.7 at height 3.
		Transform hero = GameObject.Find("hero").transform;
		ShadowPlacer shadow = hero.gameObject.GetComponentsInChildren<ShadowPlacer>()[0];
		Assert.Equal(2.01f, shadow.transform.position.y, 3);
		Assert.Equal(hero.position.x, shadow.transform.position.x, 3);
		Assert.Equal(1f - hero.position.y / 10f, shadow.GetComponent<MeshFilter>().sharedMesh.colors[0].a, 3);
	}
}

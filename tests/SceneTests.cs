/*
 * Plays whole scenes through Scenes.Start and typed commands such as wait, tap, drag and press,
 * then checks the loaded level, saved choices, battle state, audio, recording and the log console.
 * Each test reads state straight from engine objects between commands, so every assert depends on
 * the order and timing of the commands before it. Most tests end with NoExceptions, which fails on
 * any logged line starting with "Exception".
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The scenes loaded as the player loads them, driven by the player's typed lines.
public class SceneTests : Fresh
{
	private void NoExceptions() { Assert.DoesNotContain(_log, line => line.StartsWith("Exception")); }

	[Fact]
	public void TheLogoLoadsTheMainSceneAfterAboutFourSeconds()
	{
		Scenes.Start();
		// The logo must still be showing at 3.5 seconds and gone by 4.5, so both sides of the
		// switch are checked.
		Type("wait 3.5");
		Assert.Equal("logo", Engine.LoadedLevelName);
		Type("wait 1");
		// The whole log is the failure message, so a missed switch shows what the logo scene did.
		Assert.True("main" == Engine.LoadedLevelName, string.Join("\n", _log));
		Assert.Equal("bgm_main", GameObject.Find("audio").GetComponent<AudioSource>().clip.name);
		NoExceptions();
	}

	[Fact]
	public void PlayLevelOneNormalSavesTheChoiceAndFadesIntoTheBattle()
	{
		Scenes.Start("main");
		Type("wait 1");
		Type("tap 320 508");
		Type("wait 1");
		Type("tap 320 188");
		Type("wait 1");
		Type("tap 98 533");
		Type("wait 1");
		// Before a difficulty is picked, the popup is the difficulty one and its cancel sprite
		// does not take taps.
		Assert.Equal(POPUP_TYPE.Difficulty, Popup.Type);
		Assert.False(((UISprite)UIManager.GetEntity("popup_cancle"))._IsButton);
		Type("tap 158 476");
		Type("wait 3");
		Assert.Equal("battle", Engine.LoadedLevelName);
		Assert.Equal(LEVEL_DIFFICULTY.Normal, Variable.LevelDifficulty);
		// The -1 default tells an unset key from a saved 0.
		Assert.Equal(0, PlayerPrefsCrypt.GetInt("stage_lastPlay_level", -1));
		NoExceptions();
	}

	[Fact]
	public void ABattleOpensWithHelpAndReadyACastKillsTheEnemyShowingThatPatternAndAFullStackCastsTheSkill()
	{
		Scenes.Start("battle");
		Type("wait 1");
		Assert.True(Shown("img_help_0"));
		for (int i = 0; i < 5; i++) { Type("tap 320 300"); Type("wait 1"); }
		BattleLogic logic = GameObject.Find("battle").GetComponent<BattleLogic>();
		Type("wait 5");

		// The last forward-walking enemy is the target; each byte of its pattern adds one pad
		// button's x and y to a single drag.
		Enemy target = Enemies(ENEMY_STATE.Forward).Last();
		byte[] pattern = ScreenText.PatternOf(target);
		string drag = "drag";
		foreach (byte b in pattern) drag += " " + PadButton(b).x + " " + PadButton(b).y;
		int kills = logic.EnemyKillCount;
		// The stack is set one short of the total, so the kill from this drag fills it and the
		// skill button shows.
		logic.SetRecoveryStack(logic.TotalStackCount - 1);
		Type(drag);
		Type("wait 0.5");
		Assert.True(logic.EnemyKillCount > kills);
		Assert.True(Shown("button_skillActive"));

		// The forward walkers are taken before the skill tap, since the cast turns every one of
		// them to Backward and empties the stack.
		List<Enemy> walking = Enemies(ENEMY_STATE.Forward);
		Type("tap 320 620");
		Assert.Equal(0, logic.NowStackCount);
		Assert.All(walking, enemy => Assert.Equal(ENEMY_STATE.Backward, enemy.State));
		NoExceptions();
	}

	[Fact]
	public void PauseHoldsTheBattleResumeGoesOnResetStartsOverAndMenuLeaves()
	{
		BattleLogic logic = StartBattle(1);
		Type("wait 5");
		Type("tap 603 1099");
		Assert.Equal(STATE.Pause, logic.State);
		Assert.True(Shown("button_resume"));
		// GameTimer is read while paused and must not move over a second of waiting.
		float timer = logic.GameTimer;
		Type("wait 1");
		Assert.Equal(timer, logic.GameTimer);

		Assert.Contains("music bgm_battle volume 0.50 muted", ScreenText.Describe());
		Type("tap 485 53");
		Assert.False(Audio.IsTurnUpMusic);
		Type("tap 485 53");
		Assert.True(Audio.IsTurnUpMusic);
		Type("tap 385 53");
		Assert.True(Shown("img_help_0"));
		Type("tap 320 300");
		Assert.False(Shown("img_help_0"));
		Assert.True(Shown("img_help_1"));
		// Taps step through the help pages until help_pin goes; the bound of 8 stops the loop if
		// the help never closes.
		for (int i = 0; i < 8 && Shown("help_pin"); i++) Type("tap 320 300");

		Type("tap 320 508");
		Assert.Equal(STATE.Play, logic.State);
		Type("wait 1");
		Assert.True(logic.GameTimer > timer);

		Type("pause");
		Assert.Equal(STATE.Pause, logic.State);
		// The typed pause and resume leave State at Pause, so the audio switches below are tried
		// while the battle stays held.
		Type("resume");
		Type("wait 1");
		Assert.Equal(STATE.Pause, logic.State);
		// the switches turned off and on again: their fade-in plays at full pitch, and a reset during it still changes the music
		AudioSource[] sources = GameObject.Find("audio").GetComponents<AudioSource>();
		Type("tap 485 53");
		Type("tap 585 53");
		Type("wait 1");
		Type("tap 585 53");
		Type("tap 485 53");
		Assert.Equal(1f, sources[0].pitch);
		Assert.Equal(1f, sources[1].pitch);
		Type("tap 320 348");
		// The reset tap zeroes the timer and returns the battle to its intro with the ready image
		// shown.
		Assert.Equal(0, logic.GameTimer);
		Assert.Equal(BATTLE_STATE.Intro, logic.BattleState);
		Assert.True(Shown("img_ready"));
		Type("wait 1");
		Assert.Contains("music bgm_ready volume 0.50", ScreenText.Describe());
		// a change back to the track still playing cancels the change under way
		Audio.ChangeMusic(AUDIO_MUSIC.Battle);
		Audio.ChangeMusic(AUDIO_MUSIC.Ready);
		Type("wait 1");
		Assert.Contains("music bgm_ready volume 0.50", ScreenText.Describe());

		Type("wait 1");
		Type("tap 320 300");
		Type("tap 603 1099");
		Type("wait 1");
		Type("tap 320 188");
		Type("wait 3");
		Assert.Equal("main", Engine.LoadedLevelName);
		NoExceptions();
	}

	[Fact]
	public void EveryplayRecordsPausesWithTheGameStopsWithMetadataAtAResetOrTheResultAndPlaysTheLastRecording()
	{
		BattleLogic logic = StartBattle(0);
		Type("wait 1");
		Type("tap 37 1099");
		Assert.True(Everyplay.IsRecording());
		Type("tap 603 1099");
		Assert.True(Everyplay.IsPaused());
		Type("wait 1");
		Type("tap 320 508");
		Assert.True(Everyplay.IsRecording());

		Type("tap 603 1099");
		Type("wait 1");
		Type("tap 320 348");
		Assert.False(Everyplay.IsRecording() || Everyplay.IsPaused());
		// A reset stops the recording and fills its metadata from the battle begun with
		// StartBattle(0).
		Assert.Equal(1, Everyplay.Metadata["Theme"]);
		Assert.Equal("Hard", Everyplay.Metadata["Difficulty"]);

		int plays = Everyplay.PlayCount;
		Type("wait 1");
		Type("tap 320 300");
		Type("tap 603 1099");
		Type("wait 1");
		Type("tap 285 53");
		Assert.Equal(plays + 1, Everyplay.PlayCount);
		Assert.Contains("Everyplay: playing the last recording", _log);

		Type("tap 320 508");
		Type("tap 37 1099");
		// A new recording starts with no metadata, so the values read at the result come from this
		// battle alone.
		Assert.Null(Everyplay.Metadata);
		// Waits at most 120 seconds for the result, then one more second before the stop and the
		// metadata are checked.
		for (int i = 0; i < 120 && logic.State != STATE.Result; i++) Type("wait 1");
		Type("wait 1");
		Assert.False(Everyplay.IsRecording());
		Assert.Equal(new object[] { 1, 1, "Hard" }, new[] { "Theme", "Level", "Difficulty" }.Select(key => Everyplay.Metadata[key]));
	}

	[Fact]
	public void TheConsoleCollectsLogsInColourCollapsesShowsStacksAndAThreeFingerTapTogglesIt()
	{
		Scenes.Start("main");
		Type("wait 1");
		Debug.LogWarning("low ink");
		Debug.LogWarning("low ink");
		Debug.Log("hello");
		Type("wait 0.1");
		// The same warning logged twice shows twice until collapse is pressed; warnings show
		// yellow and plain logs white.
		Assert.Equal(2, GUI.Shown.Count(line => line == "low ink"));
		Assert.Equal(Color.yellow, GUI.ShownColours[GUI.Shown.IndexOf("low ink")]);
		Assert.Equal(Color.white, GUI.ShownColours[GUI.Shown.IndexOf("hello")]);

		Type("press collapse");
		Type("wait 0.1");
		Assert.Equal(1, GUI.Shown.Count(line => line == "low ink"));
		Type("press log stack");
		Type("wait 0.1");
		// With log stack on, each entry's stack trace is shown, so this test method's name appears
		// in it.
		Assert.Contains(GUI.Shown, line => line.Contains("TheConsoleCollectsLogs"));

		// A tap with three finger positions hides the console, and a second one shows the kept
		// logs again.
		Type("tap 200 800 320 800 440 800");
		Assert.Empty(GUI.Shown);
		Type("tap 200 800 320 800 440 800");
		Assert.Contains("hello", GUI.Shown);
	}
}

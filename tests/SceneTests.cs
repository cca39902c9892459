using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The scenes loaded as the player loads them, driven by the player's typed lines.
public class SceneTests : Fresh
{
	private readonly List<string> _log = new List<string>();

	public SceneTests()
	{
		Engine.LogPrinted = line => _log.Add(line);
	}

	private static Vector2 PadButton(int index)
	{
		return new Vector2(120 + 200 * ((index - 1) % 3), 488 - 190 * ((index - 1) / 3));
	}

	private void NoExceptions() { Assert.DoesNotContain(_log, line => line.StartsWith("Exception")); }

	[Fact]
	public void TheLogoLoadsTheMainSceneAfterAboutFourSeconds()
	{
		Scenes.Start();
		Type("wait 3.5");
		Assert.Equal("logo", Engine.LoadedLevelName);
		Type("wait 1");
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
		Assert.Equal(POPUP_TYPE.Difficulty, Popup.Type);
		Assert.False(((UISprite)UIManager.GetEntity("popup_cancle"))._IsButton);
		Type("tap 158 476");
		Type("wait 3");
		Assert.Equal("battle", Engine.LoadedLevelName);
		Assert.Equal(LEVEL_DIFFICULTY.Normal, Variable.LevelDifficulty);
		Assert.Equal(0, PlayerPrefsCrypt.GetInt("stage_lastPlay_level", -1));
		NoExceptions();
	}

	[Fact]
	public void ABattleOpensWithHelpAndReadyAndACastKillsTheEnemyShowingThatPattern()
	{
		Scenes.Start("battle");
		Type("wait 1");
		Assert.True(UIManager.GetEntity("img_help_0").Active);
		for (int i = 0; i < 5; i++) { Type("tap 320 300"); Type("wait 1"); }
		BattleLogic logic = GameObject.Find("battle").GetComponent<BattleLogic>();
		Type("wait 5");

		Enemy target = null;
		foreach (GameObject root in Engine.RootObjects()) foreach (Enemy enemy in root.GetComponentsInChildren<Enemy>()) if (enemy.State == ENEMY_STATE.Forward) target = enemy;
		Assert.NotNull(target);
		byte[] pattern = ScreenText.PatternOf(target);
		string drag = "drag";
		foreach (byte b in pattern) drag += " " + PadButton(b).x + " " + PadButton(b).y;
		int kills = logic.EnemyKillCount;
		Type(drag);
		Type("wait 0.5");
		Assert.True(logic.EnemyKillCount > kills);
		NoExceptions();
	}
}

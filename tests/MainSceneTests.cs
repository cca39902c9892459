/*
 * Loads the main menu scene and drives it with typed tap, drag and wait lines at fixed screen
 * points. It checks which UI entities show, their texts, sprites and colours, the popup type, the
 * loaded level, the saves and the log. Saves are written before StartMain so the menu reads them
 * on load, and a one-second wait after a panel tap lets the panel finish sliding before the next
 * check. One test starts the player program twice as a separate dotnet process with the same home
 * folder, so the second run reads what the first one saved.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The main scene loaded as the player loads it, driven by taps and drags at screen points.
public class MainSceneTests : Fresh
{
	/// <summary>
	/// The cast requires the entity to be a UIText.
	/// </summary>
	private static string TextOf(string entity) { return ((UIText)UIManager.GetEntity(entity))._Text; }

	private static void StartMain()
	{
		Scenes.Start("main");
		Type("wait 1");
	}

	[Fact]
	public void PlayShopAndInfoSlideTheirPanelsInAndBackSlidesThemOut()
	{
		StartMain();
		// Each pair holds a tap point and an entity of its panel. After each slide the play button
		// is hidden and the back button at 55 53 shows; tapping back slides the panel out again.
		foreach (string[] panel in new[] { new[] { "320 508", "button_stage_select" }, new[] { "320 348", "button_shopChar" }, new[] { "320 188", "button_infoMore" } })
		{
			Type("tap " + panel[0]);
			Assert.True(Shown(panel[1]));
			Assert.True(Shown("button_mainPlay"));
			Type("wait 1");
			Assert.False(Shown("button_mainPlay"));
			Assert.True(Shown("button_back"));

			Type("tap 55 53");
			Type("wait 1");
			Assert.False(Shown(panel[1]));
			Assert.True(Shown("button_mainPlay"));
		}
	}

	[Fact]
	public void ADragTurnsTheCarouselsAndTheChoiceChangesTextsSceneryAndHero()
	{
		StartMain();
		Type("tap 320 508");
		Type("wait 1");
		// Two drags of different lengths at two heights turn the two carousels; the tap at 320 800
		// confirms the choice that the descriptions, hero, scenery and button colours then
		// reflect.
		Type("drag 480 528 400 528 300 528 200 528");
		Type("drag 480 338 400 338 300 338");
		Type("wait 1");
		Type("tap 320 800");
		Assert.Equal(Text.GetString(103), TextOf("text_charDesc"));
		Assert.Equal(Text.GetString(202), TextOf("text_themeDesc"));
		Assert.NotNull(GameObject.Find("Sorceress(Clone)"));
		Assert.NotNull(GameObject.Find("scenery_theme_3(Clone)"));
		// Every normal of the land mesh points straight up.
		Assert.All(GameObject.Find("land").GetComponent<MeshFilter>().sharedMesh.normals, normal => Assert.Equal(Vector3.up, normal));
		Assert.Equal(Color.gray, ((UISprite)UIManager.GetEntity("button_character_3"))._Colour);
		Assert.Equal(Color.white, ((UISprite)UIManager.GetEntity("button_character_0"))._Colour);
	}

	/// Play, then the button that chooses the theme and character.
	private static void ChooseThemeAndCharacter()
	{
		Type("tap 320 508");
		Type("wait 1");
		Type("tap 320 188");
		Type("wait 1");
	}

	[Fact]
	public void ALockedCharacterOffersTheShopAndThemesFourAndFiveAreComingSoon()
	{
		StartMain();
		Type("tap 320 508");
		Type("wait 1");
		Type("drag 480 528 400 528 300 528 200 528");
		Type("tap 320 800");
		Type("tap 320 188");
		Type("wait 1");
		// The text table writes <w> where the popup shows a line break; the tap at 158 450 then
		// leads to the shop's buy button.
		Assert.Equal(Text.GetString(1000), PopupText().Replace("\n", "<w>"));
		Type("tap 158 450");
		Type("wait 1");
		Assert.True(Shown("button_shopCharBuy"));

		// Theme 3 with character 0 is saved before the menu loads again, so choosing gives an Ok
		// popup with text 997 and no level grid.
		PlayerPrefsCrypt.SetInt("stage_lastPlay_theme", 3);
		PlayerPrefsCrypt.SetInt("stage_lastPlay_char", 0);
		StartMain();
		ChooseThemeAndCharacter();
		Assert.Equal(POPUP_TYPE.Ok, Popup.Type);
		Assert.Equal(Text.GetString(997), PopupText().Replace("\n", "<w>"));
		Assert.False(Shown("button_stageLevel_0"));
	}

	[Fact]
	public void TheLevelGridShowsClearedMarksLocksAndTheChallengeRecordFromTheSaves()
	{
		PlayerPrefsCrypt.SetInt("stage_lastClear_level_0", 2);
		PlayerPrefsCrypt.SetInt("stage_Clear_level_0_0", 3);
		PlayerPrefsCrypt.SetInt("stage_Clear_level_0_1", 2);
		StartMain();
		ChooseThemeAndCharacter();
		UISprite[] levels = Enumerable.Range(0, 16).Select(i => (UISprite)UIManager.GetEntity("button_stageLevel_" + i)).ToArray();
		// With last clear 2 and clears of 3 and 2 saved for levels 0 and 1, the first four sprites
		// are 2, 1, 0, 0. Levels up to the last clear are buttons, level 3 is grey, and the last
		// level uses sprite 3.
		Assert.Equal(new[] { 2, 1, 0, 0 }, levels.Take(4).Select(level => level._SpriteIndex));
		Assert.Equal(3, levels[15]._SpriteIndex);
		Assert.Equal(new[] { true, true, true, false }, levels.Take(4).Select(level => level._IsButton));
		Assert.Equal(Color.gray, levels[3]._Colour);
		Assert.False(Shown("text_stageLevelChallenge"));

		PlayerPrefsCrypt.SetInt("stage_lastClear_level_0", 15);
		PlayerPrefsCrypt.SetInt("challenge_play_0", 2);
		PlayerPrefsCrypt.SetInt("challenge_score_0", 120);
		StartMain();
		ChooseThemeAndCharacter();
		// levels still holds the entities from the first load, so button_stageLevel_15 is looked
		// up again to see the reloaded grid.
		Assert.True(levels.Length == 16 && ((UISprite)UIManager.GetEntity("button_stageLevel_15"))._IsButton);
		Assert.True(Shown("text_stageLevelChallenge"));
		Assert.Contains("Play:2", TextOf("text_stageLevelChallenge"));
		Assert.Contains("BestScore:120", TextOf("text_stageLevelChallenge"));
	}

	[Fact]
	public void HardIsCancelOnceTheLevelWasCleared()
	{
		PlayerPrefsCrypt.SetInt("stage_lastClear_level_0", 15);
		PlayerPrefsCrypt.SetInt("stage_Clear_level_0_0", 2);
		StartMain();
		ChooseThemeAndCharacter();
		// With level 0 cleared, the difficulty popup's cancel entity is a button; the tap at 478
		// 470 then starts the battle on Hard.
		Type("tap 98 533");
		Type("wait 1");
		Assert.True(((UISprite)UIManager.GetEntity("popup_cancle"))._IsButton);
		Type("tap 478 470");
		Type("wait 3");
		Assert.Equal("battle", Engine.LoadedLevelName);
		Assert.Equal(LEVEL_DIFFICULTY.Hard, Variable.LevelDifficulty);
	}

	[Fact]
	public void LevelSixteenGoesStraightToHard()
	{
		PlayerPrefsCrypt.SetInt("stage_lastClear_level_0", 15);
		StartMain();
		ChooseThemeAndCharacter();
		// Level index 15 skips the difficulty popup, starts on Hard and saves 15 as the last
		// played level.
		Type("tap 548 173");
		Type("wait 3");
		Assert.Equal("battle", Engine.LoadedLevelName);
		Assert.Equal(LEVEL_DIFFICULTY.Hard, Variable.LevelDifficulty);
		Assert.Equal(15, PlayerPrefsCrypt.GetInt("stage_lastPlay_level", 0));
	}

	/// Runs the player program as a user starts it, with its saves under the given home folder.
	private static string RunPlayer(string home, string lines)
	{
		// Starts the test assembly under dotnet with HOME set so the saves land in the given
		// folder. Each ";" becomes a line, and "quit" is appended so the process ends and
		// ReadToEnd returns.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		start.Environment["HOME"] = home;
		using (Process player = Process.Start(start))
		{
			player.StandardInput.Write(lines.Replace(";", "\n") + "\nquit\n");
			string output = player.StandardOutput.ReadToEnd();
			player.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void TheSoundSwitchesGoGreyWhenOffAndStaySoAfterARestart()
	{
		string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "castleofduck-tests", System.Guid.NewGuid().ToString())).FullName;
		// The first run turns both sound switches off; the second run's show output lists both
		// grey at 0.5 and the main music at volume 0.
		RunPlayer(home, "wait 5;tap 485 53;tap 585 53;wait 1");
		string shown = RunPlayer(home, "wait 5;show");
		Assert.Contains("ui button_bgm at 485,53 size 90x87 texture ui_alpha(ui/main_menu_small_button) sprite 1 colour RGBA(0.50, 0.50, 0.50, 1.00) button", shown);
		Assert.Contains("ui button_effect at 585,53 size 90x87 texture ui_alpha(ui/main_menu_small_button) sprite 2 colour RGBA(0.50, 0.50, 0.50, 1.00) button", shown);
		Assert.Contains("music bgm_main volume 0.00", shown);
	}

	[Fact]
	public void HomeOpensTheStudioPageAndEveryplayOpensOrSaysItIsNotSupported()
	{
		StartMain();
		// The home button logs an OpenURL line, and the Everyplay button raises ShowCount by one.
		Type("tap 385 53");
		Assert.Contains("OpenURL: http://studio.example", _log);
		int shows = Everyplay.ShowCount;
		Type("tap 285 53");
		Assert.Equal(shows + 1, Everyplay.ShowCount);
		Assert.Contains("Everyplay: the Everyplay window opens", _log);

		// Supported is static, so the finally restores it for the tests that follow.
		Everyplay.Supported = false;
		try
		{
			StartMain();
			Assert.False(Shown("button_everyPlay"));
		}
		finally
		{
			Everyplay.Supported = true;
		}
	}

	[Fact]
	public void TheShopDescribesThePickedCharacterSaysWhatIsOwnedAndAPurchaseFails()
	{
		StartMain();
		Type("tap 320 348");
		Type("wait 1");
		Type("tap 320 508");
		Type("wait 1");
		Type("tap 245 508");
		Assert.Equal(Text.GetString(101), TextOf("text_charDesc"));
		Type("tap 320 188");
		// A purchase first shows a Loading popup; half a second later the failure text replaces
		// it, and the tap at 320 450 closes the popup.
		Assert.Equal(POPUP_TYPE.Loading, Popup.Type);
		Type("wait 0.5");
		Assert.StartsWith("The purchase failed.", PopupText());
		Type("tap 320 450");
		Type("wait 1");
		Assert.False(Popup.CheckActive());

		// Tapping buy for the character at 95 508 gives text 1012 instead of a purchase.
		Type("tap 95 508");
		Type("tap 320 188");
		Assert.Equal(Text.GetString(1012), PopupText());

		// Once the Knight is marked bought, its shop button is white after reload, while the
		// Wizard and slot 6 stay grey.
		ShopInfo.SetBuyItem(ShopInfo.GetItem(CHARACTER_TYPE.Knight).ProductID);
		StartMain();
		Assert.Equal(Color.white, ((UISprite)UIManager.GetEntity("button_shopChar_Knight"))._Colour);
		Assert.Equal(Color.gray, ((UISprite)UIManager.GetEntity("button_shopChar_Wizard"))._Colour);
		Assert.Equal(Color.gray, ((UISprite)UIManager.GetEntity("button_shopChar_6"))._Colour);
	}

	[Fact]
	public void InfoOpensTheFlipDuckStorePageAndEitherCreditText()
	{
		StartMain();
		Type("tap 320 188");
		Type("wait 1");
		Type("tap 320 508");
		Type("wait 1");
		Type("tap 320 348");
		// The first info entry logs an OpenURL line for the store page.
		Assert.Contains("OpenURL: https://itunes.apple.com/kr/app/flipflipduck/idYOUR_APP_STORE_ID", _log);

		Type("tap 55 53");
		Type("wait 1");
		Type("tap 320 348");
		Type("wait 1");
		// The two credit buttons fill text_credit with different texts.
		Assert.StartsWith("Directed by", TextOf("text_credit"));
		Type("tap 55 53");
		Type("wait 1");
		Type("tap 320 188");
		Type("wait 1");
		Assert.StartsWith("ixraLor", TextOf("text_credit"));
	}

	[Fact]
	public void BackFromABattleAtLevelTwoTheBannerFailsAndTheGamesOwnAdShowsUntilClosed()
	{
		// From a level index 1 battle, the pause menu leads back to main, where the game's own ad
		// image shows. The tap at 45 1093 closes it, and a tap at 98 533 then opens the Difficulty
		// popup.
		StartBattle(1);
		Type("tap 603 1099");
		Type("wait 1");
		Type("tap 320 188");
		Type("wait 3");
		Assert.Equal("main", Engine.LoadedLevelName);
		Assert.True(Shown("button_localAdsImg"));

		Type("tap 45 1093");
		Type("wait 1");
		Assert.False(Shown("button_localAdsImg"));
		Type("tap 98 533");
		Assert.Equal(POPUP_TYPE.Difficulty, Popup.Type);
	}
}

using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// Starts every test as the app starts: no scene loaded (what the game keeps with DontDestroyOnLoad stays), its own saves file,
/// the values passed between scenes and the stand-ins' states as at launch.
public abstract class Fresh
{
	/// The log lines printed during the test.
	protected readonly List<string> _log = new List<string>();

	protected Fresh()
	{
		// Hooked before the reset, so anything logged while resetting is captured too.
		Engine.LogPrinted = line => _log.Add(line);
		// A new file per test keeps one test's saves out of the next.
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "castleofduck-tests", System.Guid.NewGuid() + ".txt");
		Engine.Reset(null);
		// A fixed seed keeps random choices the same on every run.
		Random.seed = 7;
		// These statics outlive scene loads, so each test sets them back.
		Variable.LevelDifficulty = LEVEL_DIFFICULTY.Normal;
		Variable.IsBattleScene = Variable.IsBattleSuccess = Variable.IsHaveReplay = false;
		AdmobPlug.Get().State = AdmobPlug.STATE_ADMOB.None;
		Everyplay.StopRecording();
	}

	/// One typed line of the player.
	protected static void Type(string line) { Program.Run(line.Split(' ')); }

	/// The enemies in the scene that are in the given state.
	protected static List<Enemy> Enemies(ENEMY_STATE state)
	{
		List<Enemy> enemies = new List<Enemy>();
		foreach (GameObject root in Engine.RootObjects()) foreach (Enemy enemy in root.GetComponentsInChildren<Enemy>()) if (enemy.State == state) enemies.Add(enemy);
		return enemies;
	}

	/// The screen point of pad button n (1 to 9).
	protected static Vector2 PadButton(int index)
	{
		// Buttons run 1 to 3 left to right from the top row: 1 is (120, 488), 5 is (320, 298), 9
		// is (520, 108).
		return new Vector2(120 + 200 * ((index - 1) % 3), 488 - 190 * ((index - 1) / 3));
	}

	protected static bool Shown(string entity) { return UIManager.GetEntity(entity).Active; }

	protected static string PopupText() { return UIManager.GetEntity("popup_text").GetComponent<TextMesh>().text; }

	/// A battle at a theme and level index on Hard (no help pages): the tap on the ready image starts it.
	protected static BattleLogic StartBattle(int level, CHARACTER_TYPE character = CHARACTER_TYPE.Novice, int theme = 0)
	{
		PlayerPrefsCrypt.SetInt("stage_lastPlay_theme", theme);
		PlayerPrefsCrypt.SetInt("stage_lastPlay_level", level);
		PlayerPrefsCrypt.SetInt("stage_lastPlay_char", (int)character);
		Variable.LevelDifficulty = LEVEL_DIFFICULTY.Hard;
		Scenes.Start("battle");
		Type("wait 1");
		Type("tap 320 300");
		return GameObject.Find("battle").GetComponent<BattleLogic>();
	}
}

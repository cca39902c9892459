using System.IO;
using UnityEngine;

/// Starts every test as the app starts: no scene loaded (what the game keeps with DontDestroyOnLoad stays), its own saves file,
/// the values passed between scenes and the stand-ins' states as at launch.
public abstract class Fresh
{
	protected Fresh()
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "castleofduck-tests", System.Guid.NewGuid() + ".txt");
		Engine.Reset(null);
		Random.seed = 7;
		Variable.LevelDifficulty = LEVEL_DIFFICULTY.Normal;
		Variable.IsBattleScene = Variable.IsBattleSuccess = Variable.IsHaveReplay = false;
		AdmobPlug.Get().State = AdmobPlug.STATE_ADMOB.None;
		Everyplay.StopRecording();
	}

	/// One typed line of the player.
	protected static void Type(string line) { Program.Run(line.Split(' ')); }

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

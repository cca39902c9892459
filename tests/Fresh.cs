using System.IO;
using UnityEngine;

/// Starts every test with no scene loaded (what the game keeps with DontDestroyOnLoad stays) and its own saves file.
public abstract class Fresh
{
	protected Fresh()
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "castleofduck-tests", System.Guid.NewGuid() + ".txt");
		Engine.Reset(null);
		Random.seed = 7;
		Variable.LevelDifficulty = LEVEL_DIFFICULTY.Normal;
		Variable.IsBattleScene = Variable.IsBattleSuccess = Variable.IsHaveReplay = false;
	}

	/// One typed line of the player.
	protected static void Type(string line) { Program.Run(line.Split(' ')); }
}

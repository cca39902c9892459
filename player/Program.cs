// The player: runs the game on the engine stand-in, reads typed lines and prints what the screen shows.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// Each line the engine logs goes to standard output with a "log: " prefix, mixed in with
		// the replies to commands.
		Engine.LogPrinted = line => System.Console.WriteLine("log: " + line);
		Scenes.Start();
		System.Console.WriteLine("CastleOfDuck: wait S | tap X Y [X Y ...] | drag X1 Y1 X2 Y2 ... | show | press TEXT | pause | resume | quit");
		string line;
		// Reading stops at end of input or when Run returns false on "quit"; Main returns 0 either
		// way.
		while ((line = System.Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			try
			{
				if (!Run(words)) break;
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				System.Console.WriteLine("? " + line);
			}
		}
		return 0;
	}

	private static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	/// Runs one typed line; false ends the player.
	public static bool Run(string[] words)
	{
		switch (words[0])
		{
		case "wait":
			Engine.Run(Number(words[1]));
			break;
		case "tap":
			// Each X Y pair becomes finger i / 2, so "tap 10 20 30 40" puts fingers 0 and 1 down
			// in one frame and lifts both in the next; an unpaired last word is dropped.
			for (int i = 1; i + 1 < words.Length; i += 2) Input.FingerDown(i / 2, new Vector2(Number(words[i]), Number(words[i + 1])));
			Engine.Frame();
			for (int i = 1; i + 1 < words.Length; i += 2) Input.FingerUp(i / 2);
			Engine.Frame();
			break;
		case "drag":
			Input.FingerDown(0, new Vector2(Number(words[1]), Number(words[2])));
			Engine.Frame();
			for (int i = 3; i + 1 < words.Length; i += 2)
			{
				Input.FingerMove(0, new Vector2(Number(words[i]), Number(words[i + 1])));
				Engine.Frame();
			}
			Input.FingerUp(0);
			Engine.Frame();
			break;
		case "show":
			System.Console.Write(ScreenText.Describe());
			break;
		case "press":
			GUI.Press(string.Join(" ", words, 1, words.Length - 1));
			Engine.Frame();
			break;
		case "pause":
			Engine.Pause(true);
			break;
		case "resume":
			Engine.Pause(false);
			break;
		case "quit":
			return false;
		default:
			System.Console.WriteLine("? " + string.Join(" ", words));
			break;
		}
		return true;
	}
}

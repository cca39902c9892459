using System.IO;
using UnityEngine;

/// Starts every test on an empty world with its own saves file.
public abstract class Fresh
{
	protected Fresh()
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "castleofduck-tests", System.Guid.NewGuid() + ".txt");
		Engine.Reset(null);
	}

	/// One finger pressed in one frame and lifted in the next.
	protected static void Tap(float x, float y)
	{
		Input.FingerDown(0, new Vector2(x, y));
		Engine.Frame();
		Input.FingerUp(0);
		Engine.Frame();
	}
}

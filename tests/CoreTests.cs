/*
 * Checks parts of the game without loading a scene: the encrypted saves, the touch controller, the
 * Rotator and EnableScripts behaviours, and the vertices GLDrawer emits. Each class derives from
 * Fresh, so every test gets its own saves file and a reset engine. Frames advance only through
 * Engine.Frame or Engine.Run.
 */
using UnityEngine;
using Xunit;

public class SavesTests : Fresh
{
	[Fact]
	public void PlayerPrefsCryptKeepsValuesAcrossAFreshLoad()
	{
		PlayerPrefsCrypt.SetInt("level", 7);
		PlayerPrefsCrypt.SetFloat("best_time", 12.5f);
		PlayerPrefsCrypt.SetString("name", "duck");
		// Reload reads the saves file again, so the values below come from disk rather than
		// memory.
		PlayerPrefs.Reload();

		Assert.Equal(7, PlayerPrefsCrypt.GetInt("level"));
		Assert.Equal(12.5f, PlayerPrefsCrypt.GetFloat("best_time"));
		Assert.Equal("duck", PlayerPrefsCrypt.GetString("name"));
		Assert.Equal(3, PlayerPrefsCrypt.GetInt("missing", 3));
		// PlayerPrefsCrypt does not store a value under its plain key name, and the file holds no
		// plain copy of the string value.
		Assert.False(PlayerPrefs.HasKey("level"));
		Assert.DoesNotContain("duck", System.IO.File.ReadAllText(PlayerPrefs.FilePath));
	}
}

public class ControllerTests : Fresh
{
	[Fact]
	public void FingerTouchesBecomeDownHoldMoveAndUp()
	{
		Input.FingerDown(0, new Vector2(100, 100));
		Engine.Frame();
		Assert.True(Controller.GetControl());
		Assert.Equal(ControllerState.Down, Controller.State);

		// A 5-pixel move still reads as Hold; the 50-pixel move after it becomes Move.
		Input.FingerMove(0, new Vector2(105, 100));
		Engine.Frame();
		Assert.True(Controller.GetControl());
		Assert.Equal(ControllerState.Hold, Controller.State);

		Input.FingerMove(0, new Vector2(150, 100));
		Engine.Frame();
		Assert.True(Controller.GetHoldMove());
		Assert.Equal(ControllerState.Move, Controller.State);
		Assert.Equal(new Vector2(150, 100), Controller.GetPoint());

		Input.FingerUp(0);
		Engine.Frame();
		Assert.True(Controller.GetUp());
		Assert.Equal(ControllerState.Up, Controller.State);

		// One frame after Up the controller returns to None.
		Engine.Frame();
		Assert.False(Controller.GetControl());
		Assert.Equal(ControllerState.None, Controller.State);
	}
}

public class CounterBehaviour : MonoBehaviour
{
	public int _Updates;
	void Update() { _Updates++; }
}

public class BehaviourTests : Fresh
{
	[Fact]
	public void RotatorTurnsItsObjectOverFrames()
	{
		GameObject go = new GameObject("rotator");
		go.AddComponent<Rotator>()._rotatingSpeed = new Vector3(0, 90, 0);
		// At 90 degrees per second, 0.5 s gives about 45 degrees; the 44 to 46 range allows for
		// frame timing.
		Engine.Run(0.5f);
		Assert.InRange(go.transform.eulerAngles.y, 44f, 46f);
	}

	[Fact]
	public void EnableScriptsSwitchesATreeOffAndUpdateNoLongerReachesIt()
	{
		GameObject root = new GameObject("root");
		GameObject child = new GameObject("child");
		child.transform.parent = root.transform;
		CounterBehaviour counter = child.AddComponent<CounterBehaviour>();
		Engine.Frame();
		Assert.Equal(1, counter._Updates);

		// Disabling by name reaches the child's behaviour, so its count stays at 1 through 0.1 s
		// of frames.
		Script.EnableScripts("root", false);
		Engine.Run(0.1f);
		Assert.False(counter.enabled);
		Assert.Equal(1, counter._Updates);

		// The overload taking the GameObject switches the tree back on.
		Script.EnableScripts(root, true);
		Engine.Frame();
		Assert.Equal(2, counter._Updates);
	}
}

public class GLDrawerTests : Fresh
{
	[Fact]
	public void DrawsTheVerticesOfALineASquareACircleAndADottedCircle()
	{
		GLDrawer.Initialise();
		GL.Begin(GL.LINES);
		// The line's two ends come first, followed by the square's four corners and then its first
		// corner again.
		GLDrawer.DrawLine(Vector3.zero, Vector3.one);
		GLDrawer.DrawSquare(Vector3.zero, Vector3.right, Vector3.one, Vector3.up);
		Assert.Equal(new[] { Vector3.zero, Vector3.one, Vector3.zero, Vector3.right, Vector3.one, Vector3.up, Vector3.zero }, GL.Vertices.ToArray());

		GL.Begin(GL.LINES);
		// Four segments give 8 vertices, two per segment, with shared ends. A radius of 284 is
		// 0.25 of 1136, so the first vertex is 0.25 above the centre, and x is scaled by 1136/640,
		// putting the second at 0.5 − 0.25 × 1136/640.
		GLDrawer.DrawCircle(new Vector3(0.5f, 0.5f, 1f), 4, 1136f * 0.25f);
		Assert.Equal(8, GL.Vertices.Count);
		Assert.Equal(new Vector3(0.5f, 0.75f, 1f), GL.Vertices[0]);
		Assert.All(GL.Vertices, vertex => Assert.Equal(1f, vertex.z));
		Assert.Equal(GL.Vertices[1], GL.Vertices[2]);
		Assert.Equal(0.5f - 0.25f / (640f / 1136f), GL.Vertices[1].x, 4);

		GL.Begin(GL.LINES);
		// Three dotted segments give only 4 vertices, with the third and fourth equal.
		GLDrawer.DrawDottedCircle(new Vector3(0.5f, 0.5f, 1f), 3, 100f);
		Assert.Equal(4, GL.Vertices.Count);
		Assert.All(GL.Vertices, vertex => Assert.Equal(1f, vertex.z));
		Assert.Equal(GL.Vertices[2], GL.Vertices[3]);
	}
}

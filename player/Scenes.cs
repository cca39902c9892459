// Does Unity's part for the three scenes: scene files are not written, so each scene's root
// objects are built here by name, as the scenes in the Unity project hold them.
using UnityEngine;

public static class Scenes
{
	/// Registers the scene builder and loads the first scene, "logo".
	public static void Start(string first = "logo")
	{
		Engine.SceneBuilder = Build;
		Engine.Reset(first);
	}

	public static void Build(string name)
	{
		switch (name)
		{
		case "logo":
			new GameObject("logo").AddComponent<LogoScene>();
			break;
		case "main":
			MainCamera();
			GameObject main = new GameObject("main");
			main.AddComponent<BattleLogic>();
			main.AddComponent<MainScene>();
			new GameObject("console").AddComponent<Console>();
			break;
		case "battle":
			MainCamera();
			GameObject battle = new GameObject("battle");
			battle.AddComponent<BattleLogic>();
			battle.AddComponent<BattleScene>();
			break;
		}
	}

	/// The battle camera: behind the wall, looking over it at the ladders and the enemy lines.
	private static void MainCamera()
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.fieldOfView = 60f;
		camera.farClipPlane = 200f;
		cameraObject.transform.position = new Vector3(-20f, 12f, 4f);
		cameraObject.transform.LookAt(new Vector3(2f, 0f, 4f));
	}
}

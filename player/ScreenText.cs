// What the screen shows, as text: the active UI entities, the console window's lines, the music, and the world objects a player sees.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class ScreenText
{
	private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static string Describe()
	{
		StringBuilder text = new StringBuilder();
		// UI lines need a camera named "ui_camera"; without one, every entity is skipped below.
		GameObject uiCameraObject = GameObject.Find("ui_camera");
		Camera uiCamera = uiCameraObject ? uiCameraObject.GetComponent<Camera>() : null;
		List<UIEntity> entities = new List<UIEntity>();
		foreach (GameObject root in Engine.RootObjects()) entities.AddRange(root.GetComponentsInChildren<UIEntity>());
		foreach (UIEntity entity in entities)
		{
			if (!entity.Active || entity.Type == UI_TYPE.Pin || uiCamera == null) continue;
			// Every active entity other than a Pin is read as a UIBoard.
			UIBoard board = (UIBoard)entity;
			// Positions are screen pixels from the UI camera, printed rounded to whole numbers.
			Vector3 centre = uiCamera.WorldToScreenPoint(entity.transform.position);
			Vector3 scale = entity.transform.lossyScale;
			// Printed size is _Size times _RelativeScale times the world scale on each axis: _Size
			// 100x50, relative scale 2 and scale 1 print "size 200x100".
			Vector2 size = board._Size * UIVariable._RelativeScale;
			text.AppendFormat(Inv, "ui {0} at {1:0},{2:0}", entity.name, centre.x, centre.y);
			TextMesh mesh = entity.GetComponent<TextMesh>();
			// A text entity prints its text, with newlines shown as " / ", in place of its size
			// and texture.
			if (mesh != null) text.AppendFormat(" text \"{0}\"", mesh.text.Replace("\n", " / "));
			else text.AppendFormat(Inv, " size {0:0}x{1:0}", size.x * scale.x, size.y * scale.y);
			Renderer renderer = entity.GetComponent<Renderer>();
			if (mesh == null && renderer != null && renderer.sharedMaterial != null) text.Append(" texture " + renderer.sharedMaterial.name);
			if (entity is UISprite) text.Append(" sprite " + ((UISprite)entity)._SpriteIndex);
			if (board._Colour != Color.white) text.Append(" colour " + board._Colour);
			if (board._IsButton) text.Append(" button");
			text.AppendLine();
		}

		// These are the lines OnGUI added during the last frame, since Engine.Frame empties
		// GUI.Shown before it calls OnGUI.
		for (int i = 0; i < GUI.Shown.Count; i++) text.AppendFormat("console {0} colour {1}\n", GUI.Shown[i], GUI.ShownColours[i]);

		GameObject audio = GameObject.Find("audio");
		if (audio)
		{
			foreach (AudioSource source in audio.GetComponents<AudioSource>())
			{
				// Only looping sources that have a clip count as music.
				if (source.loop && source.clip) text.AppendFormat(Inv, "music {0} volume {1:0.00}{2}\n", source.clip.name, source.volume, source.mute ? " muted" : "");
			}
		}

		Camera main = Camera.main;
		if (main == null) return text.ToString();
		foreach (GameObject root in Engine.RootObjects())
		{
			foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>())
			{
				// Only enemies, items, ladders and heroes are listed; other behaviours are
				// skipped.
				string kind = b is Enemy ? "enemy" : b is Item ? "item" : b is Ladder ? "ladder" : b is Hero ? "hero" : null;
				if (kind == null) continue;
				Vector3 p = main.WorldToScreenPoint(b.transform.position);
				text.AppendFormat(Inv, "{0} {1} at {2:0},{3:0}", kind, b.name, p.x, p.y);
				if (b is Enemy)
				{
					Enemy enemy = (Enemy)b;
					byte[] pattern = PatternOf(enemy);
					text.AppendFormat(" {0} {1} pattern {2}", enemy._Type, enemy.State, pattern == null ? "-" : string.Join("-", pattern));
				}
				text.AppendLine();
			}
		}
		return text.ToString();
	}

	/// The pattern that hits the enemy, the one its sign draws.
	public static byte[] PatternOf(Enemy enemy)
	{
		// Reads the private field _pattern by reflection; if Enemy has no such field, GetField
		// gives null and this line throws NullReferenceException.
		return (byte[])typeof(Enemy).GetField("_pattern", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy);
	}
}

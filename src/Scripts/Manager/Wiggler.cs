/*
 * Shakes the main camera for 0.3 s. MakeWiggle maps the preset to a strength, adds a Wiggler to
 * the camera on first use and restarts the timer. LateUpdate then moves the camera to its base
 * local position plus a random offset whose radius fades linearly to zero, and restores the base
 * when the time runs out.
 */
using UnityEngine;

/// 메인 카메라를 잠깐 흔든다
public class Wiggler : MonoBehaviour
{
	private const float DURATION = 0.3f;

	private Vector3 _basePosition = Vector3.zero;
	private float _strength = 0.0f;
	private float _timer = 0.0f;

	public static void MakeWiggle(CAMERA_WIGGLE_PRESET preset)
	{
		float strength = 0.0f;
		switch (preset)
		{
		case CAMERA_WIGGLE_PRESET.Soft: strength = 0.05f; break;
		case CAMERA_WIGGLE_PRESET.Skill: strength = 0.2f; break;
		case CAMERA_WIGGLE_PRESET.Bomb: strength = 0.3f; break;
		default: return;
		}

		Camera camera = Camera.main;
		if (!camera) return;

		Wiggler wiggler = camera.GetComponent<Wiggler>();
		if (!wiggler)
		{
			wiggler = camera.gameObject.AddComponent<Wiggler>();
			wiggler._basePosition = camera.transform.localPosition;
		}
		// A shake that starts during a running one keeps the stronger strength: Bomb (0.3) over
		// Soft (0.05) gives 0.3.
		wiggler._strength = Mathf.Max(wiggler._timer > 0.0f ? wiggler._strength : 0.0f, strength);
		wiggler._timer = DURATION;
	}

	void LateUpdate()
	{
		if (_timer <= 0.0f) return;

		_timer -= Time.deltaTime;
		if (_timer <= 0.0f)
		{
			transform.localPosition = _basePosition;
			return;
		}
		transform.localPosition = _basePosition + (Vector3)(Random.insideUnitCircle * _strength * (_timer / DURATION));
	}
}

// Stand-in for the Everyplay recording SDK: it keeps the recording state the game drives
// (supported, recording, paused, metadata, a last recording to play, shown); no video is made:
// opening its window or a replay logs a line.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	/// Whether this device supports Everyplay; a test may set it.
	public static bool Supported = true;
	public static bool HasLastRecording { get; private set; }
	public static int ShowCount { get; private set; }
	public static int PlayCount { get; private set; }
	public static Dictionary<string, object> Metadata { get; private set; }

	private static bool _isRecording = false;
	private static bool _isPaused = false;

	/// <summary>
	/// Both answer the one settable flag here; the real SDK asks the device.
	/// </summary>
	public static bool IsSupported() { return Supported; }
	public static bool IsRecordingSupported() { return Supported; }
	public static bool IsRecording() { return _isRecording; }
	public static bool IsPaused() { return _isPaused; }

	public static void StartRecording()
	{
		_isRecording = true;
		_isPaused = false;
		Metadata = null;
	}

	public static void StopRecording()
	{
		if (!_isRecording && !_isPaused) return;
		_isRecording = false;
		_isPaused = false;
		HasLastRecording = true;
	}

	public static void PauseRecording()
	{
		if (!_isRecording) return;
		_isRecording = false;
		_isPaused = true;
	}

	public static void ResumeRecording()
	{
		if (!_isPaused) return;
		_isPaused = false;
		_isRecording = true;
	}

	public static void SetMetadata(Dictionary<string, object> metadata) { Metadata = new Dictionary<string, object>(metadata); }

	public static void PlayLastRecording()
	{
		if (!HasLastRecording) return;
		PlayCount++;
		Debug.Log("Everyplay: playing the last recording");
	}

	public static void Show()
	{
		ShowCount++;
		Debug.Log("Everyplay: the Everyplay window opens");
	}
}

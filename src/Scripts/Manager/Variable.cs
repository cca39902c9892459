using System;

/// 장면 사이에 넘기는 값
public static class Variable
{
	/// 전투 장면에서 돌아왔는지
	public static bool IsBattleScene = false;
	/// 전투에 성공했는지
	public static bool IsBattleSuccess = false;
	/// 고른 난이도
	public static LEVEL_DIFFICULTY LevelDifficulty = LEVEL_DIFFICULTY.Normal;
	/// 다음에 광고를 보여줄 수 있는 시각
	public static DateTime AdsShowTime = DateTime.Now;
	/// 마지막 녹화가 있는지
	public static bool IsHaveReplay = false;
}

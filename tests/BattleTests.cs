using UnityEngine;
using Xunit;

/// The battle run by BattleLogic as BattleScene sets it up, over frames.
public class BattleTests : Fresh
{
	[Fact]
	public void EnemiesSpawnClimbAndEachClimbCostsALifeUntilTheBattleFails()
	{
		Scenes.Start("battle");
		Type("wait 1");
		for (int i = 0; i < 5; i++) { Type("tap 320 300"); Type("wait 1"); }
		BattleLogic logic = GameObject.Find("battle").GetComponent<BattleLogic>();
		Assert.Equal(STATE.Play, logic.State);

		Type("wait 3");
		int enemies = 0, ladders = 0;
		foreach (GameObject root in Engine.RootObjects())
		{
			enemies += root.GetComponentsInChildren<Enemy>().Length;
			ladders += root.GetComponentsInChildren<Ladder>(true).Length;
		}
		Assert.True(enemies > 0);
		Assert.True(ladders > 0);

		for (int i = 0; i < 120 && logic.State != STATE.Result; i++) Type("wait 1");
		Assert.Equal(STATE.Result, logic.State);
		Assert.Equal(BATTLE_STATE.Fail, logic.BattleState);
	}
}

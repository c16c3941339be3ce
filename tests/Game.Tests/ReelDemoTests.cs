/*
 * Builds the five-reel ReelsScene and spins it with the same value twice: the reels stop at
 * 7,7,7,2,3 and reel control logs the payline it evaluates, and a symbol given a particle trail
 * lands on the fifth reel with that trail still playing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReelDemoTests : HostTest
{
	[Fact]
	public void SpinButtonSpinsTheReelsWhichStopAndReelControlEvaluatesThePayline()
	{
		ReelsScene scene = ReelsScene.Build();
		Host.Step(2);

		scene.Spin(153);

		Assert.All(scene.reels, r => Assert.True(r.ReadyToSpin()));
		Assert.Equal("7,7,7,2,3", scene.Stops());
		// The logged triple is 10 credits on payline 1 for a match of 3.
		Assert.Contains("[Error] credits/payline/matchlen = 10,1,3", Host.Log);
		Assert.Contains("CYCLING!", Host.Log);
	}

	[Fact]
	public void ASymbolWithAParticleTrailScrollsOffAndBackIntoThePool()
	{
		ReelsScene scene = ReelsScene.Build();
		ParticleSystem trail = new GameObject("trail").AddComponent<ParticleSystem>();
		foreach (ReelGameObject reel in scene.reels)
		{
			reel.SetSymbolParticleTrails(new Dictionary<string, ParticleSystem> { { "SYM3", trail } }, new Dictionary<string, ParticleSystem>());
		}
		Host.Step(2);

		scene.Spin(153);

		Assert.Equal("7,7,7,2,3", scene.Stops());
		Assert.True(scene.reels[4].GetGameObjectAtIndex(0).GetComponentInChildren<ParticleSystem>().isPlaying);
	}
}

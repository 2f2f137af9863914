// The game's own small building blocks that every job rests on: Singleton lookup, DontDestroy across loads, Condition.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FoundationTests
	{
		[Fact]
		public void SingletonFindsTheSceneInstanceAndLooksAgainOnceItIsDestroyed()
		{
			TestGame.Start();
			var first = Object.FindObjectOfType<Fader>();
			Assert.Same(first, Fader.Instance);

			Object.Destroy(first.gameObject);
			// Destroy takes effect only at the end of the frame, so a frame must pass before
			// Instance can read as null and look again.
			TestGame.Frame();
			Assert.True(Fader.Instance == null);

			var second = new GameObject("Fader 2").AddComponent<Fader>();
			Assert.Same(second, Fader.Instance);
		}

		[Fact]
		public void DontDestroyOutlivesLoadLevelWhileTheRestGoes()
		{
			TestGame.Start();
			var kept = new GameObject("kept").AddComponent<DontDestroy>().gameObject;
			var child = new GameObject("child");
			child.transform.parent = kept.transform;
			var dropped = new GameObject("dropped");

			Application.LoadLevel(0);
			TestGame.Frame();

			Assert.True(kept != null && child != null);
			Assert.True(dropped == null);
		}

		[Fact]
		public void ConditionCountsAndReadsAsABool()
		{
			var c = new Condition();
			Assert.False(c);
			c++; c++;
			Assert.True(c);
			c--;
			Assert.True(c);
			c--; c--;
			Assert.False(c);
			// The count stops at zero: two increments and three decrements leave 0, and 3 minus 5
			// gives 0 as well.
			Assert.Equal(0, c.Value);
			c += 3;
			Assert.Equal(3, c.Value);
			c -= 5;
			Assert.Equal(0, c.Value);
		}
	}
}

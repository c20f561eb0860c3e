// Issue #19: aircraft stop at the obstacles and the arena's walls instead of flying through them.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ObstacleTests
	{
		// What the aircraft hears, beside AirCraftController2's sparks.
		class Contacts : MonoBehaviour
		{
			public List<Collider> with = new List<Collider>();
			void OnCollisionEnter(Collision info) { with.Add(info.collider); }
		}

		[Fact]
		public void AnAircraftAtFullThrottleStopsAtTheWallInsideTheArenaAndItsContactIsReportedOnce()
		{
			var log = Scene.Load("fightTest2");
			Engine.RunFrame();
			Transform air = GameObject.Find("Player").transform.Find("aircraft");
			Collider wall = GameObject.Find("boundZMin_").transform.collider;
			// 30 m from the wall at z = 0 with nothing between, the nose kept on the wall.
			air.position = new Vector3(95, 66, 31);
			Contacts heard = air.gameObject.AddComponent<Contacts>();
			GuiHost.Apply("key-down:UpArrow");
			for (int i = 0; i < 300; i++)
			{
				air.LookAt(air.position + Vector3.back);
				Engine.RunFrame();
			}

			float face = wall.bounds.max.z, front = air.collider.bounds.min.z;
			Assert.True(front >= face - 0.01f && front < face + 0.5f, "the aircraft's front is at z = " + front + ", the wall's face at " + face);
			Assert.True(air.rigidbody.velocity.z > -0.01f, "still flies into the wall at " + air.rigidbody.velocity);
			Assert.Single(heard.with, c => c == wall);
			Assert.DoesNotContain(" error: ", log.ToString());
		}
	}
}

using System;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	// The truck's own rules, and those of the ground and the bodies about it, on hand-built scenes: a static floor and
	// an inactive GameController as the scene's singleton (its Awake would build a whole level).
	public class CarTests : EngineTest
	{
		public CarTests()
		{
			GameObject controller = new GameObject("GameController");
			controller.active = false;
			GameController.singleton = controller.AddComponent<GameController>();
			GameController.singleton.deathHeight = -100;
			// Centre y -0.5 and height 1 put the top at y 0. The 2000 length runs from z -1000 to
			// 1000, so the bystander at z 500 still has ground below.
			Box("ground", Layers.groundLayer, new Vector3(0, -0.5f, 0), new Vector3(10, 1, 2000));
		}

		[Fact]
		public void APassengerInTheBedIsCaughtAndRidesInCargoAndOnceOutAndDeadOnTheGroundIsCountedNoMore()
		{
			ImmigrantManager manager = null;
			Engine.Build(delegate
			{
				manager = new GameObject("allImmigrants").AddComponent<ImmigrantManager>();
				manager.screamClips = manager.babyScreamClips = new[] { new AudioClip() };
				GameObject truck = new GameObject("Car");
				truck.AddComponent<Rigidbody>().isKinematic = true;
				// Centre y 3 and height 2 make the bed span y 2 to 4 and x, z -2 to 2. A passenger
				// dropped at y 6 falls into it.
				BoxCollider bed = Box("cargoTrigger", Layers.cargoTriggerLayer, new Vector3(0, 3, 0), new Vector3(4, 2, 4));
				bed.isTrigger = true;
				// Reparenting keeps the world position, so the bed stays at y 3 under the truck.
				bed.transform.parent = truck.transform;
				bed.gameObject.AddComponent<CargoTrigger>();
			});
			// Someone elsewhere stays alive (moving), so this death is not the last one.
			Rigidbody bystander = Passenger(new Vector3(0, 50, 500)).rigidbody;
			bystander.isKinematic = true;
			bystander.velocity = Vector3.forward;

			Immigrant passenger = Passenger(new Vector3(0, 6, 0));
			Assert.True(RunUntil(() => manager.CaughtImmigrantCount == 1));
			Assert.True(passenger.isInCargo);
			Assert.Equal(new Vector3(0, -8, 0), passenger.GetComponent<ConstantForce>().force);

			Assert.True(RunUntil(() => !passenger.alive));
			Assert.False(passenger.isInCargo);
			Assert.Equal(Vector3.zero, passenger.GetComponent<ConstantForce>().force);
			Assert.Equal(0, manager.CaughtImmigrantCount);

			// With game events off (the run is over) a passenger still takes the cargo physics but is not caught.
			GameController.singleton.gameEventsEnabled = false;
			Immigrant late = Passenger(new Vector3(0, 6, 0));
			late.ToggleInCargoPhysics(false);
			Assert.True(RunUntil(() => late.isInCargo));
			Assert.Equal(0, manager.CaughtImmigrantCount);
		}

		[Fact]
		public void APassengerLyingStillOutOfTheCargoDiesWithinHalfASecond()
		{
			Engine.Build(delegate
			{
				ImmigrantManager manager = new GameObject("allImmigrants").AddComponent<ImmigrantManager>();
				manager.screamClips = manager.babyScreamClips = new[] { new AudioClip() };
			});
			Rigidbody bystander = Passenger(new Vector3(0, 50, 500)).rigidbody;
			bystander.isKinematic = true;
			bystander.velocity = Vector3.forward;
			Immigrant still = Passenger(new Vector3(0, 50, 0));
			still.ToggleInCargoPhysics(false);
			// Kinematic with no velocity, it hangs at y 50 and never moves, so it counts as lying
			// still.
			still.rigidbody.isKinematic = true;
			// These 30 steps are the half second of the test's name.
			for (int i = 0; i < 30; i++)
				Engine.Step();
			Assert.False(still.alive);
		}

		[Fact]
		public void ABodyTurnedByRotateMeTurnsAtItsSpeed()
		{
			GameObject wheel = new GameObject("wheel");
			wheel.AddComponent<Rigidbody>().isKinematic = true;
			RotateMe rotate = wheel.AddComponent<RotateMe>();
			rotate.doRigidbody = rotate.x = true;
			rotate.speed = 10;
			for (int i = 0; i < 60; i++)
				Engine.Step();
			// 60 steps at speed 10 should give a turn of about 10 degrees; the range allows half a
			// degree either way.
			Assert.InRange(wheel.transform.eulerAngles.x, 9.5f, 10.5f);
		}

		[Fact]
		public void ABodyKeptFlatKeepsItsTurnAboutX()
		{
			GameObject board = new GameObject("board");
			board.AddComponent<Rigidbody>().isKinematic = true;
			board.transform.rotation = Quaternion.Euler(120, 0, 0);
			board.AddComponent<FixRotation2d>();
			for (int i = 0; i < 3; i++)
				Engine.Step();
			// A turn of 120 about X reads back through Euler angles as a different triple, so the
			// rotations are compared by angle.
			Assert.True(Quaternion.Angle(Quaternion.Euler(120, 0, 0), board.transform.rotation) < 0.1f);
		}

		[Fact]
		public void RenderQueueForChildrenPassesOverAChildWithoutARenderer()
		{
			Material material = (Material)Resources.Load("glass", typeof(Material));
			Engine.Build(delegate
			{
				GameObject parent = new GameObject("sign");
				new GameObject("pivot").transform.parent = parent.transform;
				GameObject face = new GameObject("face");
				face.AddComponent<MeshRenderer>().sharedMaterial = material;
				face.transform.parent = parent.transform;
				SetRenderQueue queue = parent.AddComponent<SetRenderQueue>();
				queue.applyToChildren = true;
				queue.queue = 3100;
			});
			Assert.Equal(3100, material.renderQueue);
		}

		// A ground mesh whose vertices are doubled at a seam (z 5) gives two boxes of no length in a row: both go.
		[Fact]
		public void TheGroundsBoxesLeaveOutThoseOfNoLengthEvenTwoInARow()
		{
			GameObject tile = new GameObject("groundFlat");
			Mesh mesh = new Mesh();
			// The vertex pairs sit at z 0, 5, 5, 5 and 10. That gives spans of 5, 0, 0 and 5, so
			// only two boxes are left.
			mesh.vertices = new[] { new Vector3(-4, 0, 0), new Vector3(4, 0, 0), new Vector3(-4, 0, 5), new Vector3(4, 0, 5), new Vector3(-4, 0, 5),
				new Vector3(4, 0, 5), new Vector3(-4, 0, 5), new Vector3(4, 0, 5), new Vector3(-4, 0, 10), new Vector3(4, 0, 10) };
			tile.AddComponent<MeshCollider>().sharedMesh = mesh;
			GameController.level = new Level(new LevelObject());
			GameController.level.groundTiles.Add(tile);
			new GameObject("creator").AddComponent<BoxColliderCreator>().GenerateColliders();
			Engine.Step();
			Assert.Equal(2, GameObject.Find("/GroundBoxColliders").transform.childCount);
		}

		static BoxCollider Box(string name, int layer, Vector3 position, Vector3 size)
		{
			GameObject go = new GameObject(name);
			go.layer = layer;
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			return box;
		}

		static Immigrant Passenger(Vector3 position)
		{
			GameObject go = new GameObject("immigrant");
			go.layer = Layers.immigrantLayer;
			go.transform.position = position;
			// With no mesh the box keeps its unit size, so a passenger at y 6 spans y 5.5 to 6.5.
			go.AddComponent<BoxCollider>();
			go.AddComponent<Rigidbody>();
			go.AddComponent<ConstantForce>();
			go.AddComponent<ConfigurableJoint>();
			return go.AddComponent<Immigrant>();
		}

		static bool RunUntil(Func<bool> done)
		{
			// This stops after at most 600 steps. The last check counts a condition met on the
			// final step.
			for (int i = 0; i < 600 && !done(); i++)
				Engine.Step();
			return done();
		}
	}
}

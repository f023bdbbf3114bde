using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	// The truck's own rules on hand-built scenes: a static floor and an inactive GameController as the
	// scene's singleton (its Awake would build a whole level).
	public class CarTests : EngineTest
	{
		public CarTests()
		{
			GameObject controller = new GameObject("GameController");
			controller.active = false;
			GameController.singleton = controller.AddComponent<GameController>();
			GameController.singleton.deathHeight = -100;
			Box("ground", Layers.groundLayer, new Vector3(0, -0.5f, 0), new Vector3(10, 1, 2000));
		}

		[Fact]
		public void TheAccelerationAxisDrivesTheTruckUpTheGearsThenBrakesItAndReverses()
		{
			JControlledCar car = null;
			Engine.Build(delegate
			{
				new GameObject("GameInput").AddComponent<GameInput>();
				GameObject go = new GameObject("Car");
				go.layer = Layers.carLayer;
				go.transform.position = new Vector3(0, 0.5f, 0);
				go.AddComponent<Rigidbody>().mass = 1000;
				go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
				car = go.AddComponent<JControlledCar>();
				car.audioSource = go.AddComponent<AudioSource>();
				car.wheelFR = Child("wheelFR", go.transform, new Vector3(0, 0, 1.5f));
				car.wheelBR = Child("wheelBR", go.transform, new Vector3(0, 0, -1.5f));
				car.wheelShineFront = Child("shineFront", go.transform, Vector3.zero);
				car.wheelShineBack = Child("shineBack", go.transform, Vector3.zero);
				car.carExhaust = Child("exhaust", go.transform, Vector3.zero).gameObject.AddComponent<ParticleEmitter>();
				car.truckCam = new GameObject("Camera").AddComponent<TruckCamera>();
				car.accelerationMinMax = new Vector2(-1, 1);
				car.impacts = car.impactsGround = new[] { new AudioClip() };
			});
			Rigidbody rb = car.rigidbody;

			Input.SetAxis("CarAcceleration", 1);
			Run(5);
			Assert.True(car.wheels[0].floorcontact && car.wheels[1].floorcontact);
			Assert.True(car.CurrentGear >= 2, "gear " + car.CurrentGear);
			Assert.True(rb.velocity.z > 5 && rb.position.z > 10, "velocity " + rb.velocity);

			// Pulling back first brakes in the forward gears, then reverse (gear 0) drives backwards.
			float speed = rb.velocity.z;
			Input.SetAxis("CarAcceleration", -1);
			Run(0.25f);
			Assert.True(rb.velocity.z > 0 && rb.velocity.z < speed && car.CurrentGear > 0, "velocity " + rb.velocity);
			Run(4);
			Assert.Equal(0, car.CurrentGear);
			Assert.True(rb.velocity.z < -1, "velocity " + rb.velocity);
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
				BoxCollider bed = Box("cargoTrigger", Layers.cargoTriggerLayer, new Vector3(0, 3, 0), new Vector3(4, 2, 4));
				bed.isTrigger = true;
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
		public void TheTimerCountsFromTheStartInTheUnitLevelScoreKeepsAndStopsWhenAsked()
		{
			LevelTimer timer = new GameObject("LevelTimer").AddComponent<LevelTimer>();
			Run(2.5f);
			timer.StopTimer(false);
			Run(1);

			List<MedalObject> medals = new List<MedalObject> {
				new MedalObject(0, 0, 3), new MedalObject(1, 0, 2), new MedalObject(2, 0, 1), new MedalObject(3, 0, 1), new MedalObject(4, 0, 1) };
			LevelObject level = new LevelObject("1", "me", "me", "Timed", "", "", LevelObject.StatusType.Unsubmitted, medals, LevelObject.NO_RATING);
			LevelScore score = new LevelScore(level, timer.CurrentTimeInMilliseconds, 0);
			// 2.5 s less the first frame (the timer starts in Start), in hundredths of a second.
			Assert.InRange(score.bestTime, 247, 249);
			// Within bronze's 3 s, not silver's 2 s.
			Assert.Equal(1, score.medalsCompleted);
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

		static Transform Child(string name, Transform parent, Vector3 localPosition)
		{
			Transform t = new GameObject(name).transform;
			t.parent = parent;
			t.localPosition = localPosition;
			return t;
		}

		static Immigrant Passenger(Vector3 position)
		{
			GameObject go = new GameObject("immigrant");
			go.layer = Layers.immigrantLayer;
			go.transform.position = position;
			go.AddComponent<BoxCollider>();
			go.AddComponent<Rigidbody>();
			go.AddComponent<ConstantForce>();
			go.AddComponent<ConfigurableJoint>();
			return go.AddComponent<Immigrant>();
		}

		static void Run(float seconds)
		{
			for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++)
				Engine.Step();
		}

		static bool RunUntil(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++)
				Engine.Step();
			return done();
		}
	}
}

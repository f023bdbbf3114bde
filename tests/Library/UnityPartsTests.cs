/*
 * Tests the Unity-side parts of the library: the messenger service, which moves messages from
 * other threads onto the frame loop; WaitForLock enumerators, which end on a pulse or a global
 * release; and the touch manager's handling of a touch that disappears.
 */
using System.Collections.Generic;
using System.Threading;
using ObtaNo;
using ObtaNo.Devices;
using UnityEngine;
using Xunit;
using TouchPhase = ObtaNo.Devices.TouchPhase;

namespace Tests.Library
{
	public class UnityPartsTests
	{
		class Messenger : BMInternalMessenger
		{
			public event BMInternalMessageEvent BMInternalMessage;

			/// <summary>
			/// Fires the event with the value 1, as the library would when a message comes in.
			/// </summary>
			public void Raise(string messageId)
			{
				BMInternalMessage(this, messageId, 1);
			}
		}

		[Fact]
		public void The_messenger_delivers_a_message_raised_on_another_thread_on_the_main_loop()
		{
			Engine.Reset();
			UnityMessengerService service = new GameObject("messenger").AddComponent<UnityMessengerService>();
			List<string> delivered = new List<string>();
			service.InternalMessage += (sender, messageId, values) => delivered.Add(messageId + " on " + Thread.CurrentThread.ManagedThreadId);
			Messenger messenger = new Messenger();
			service.AddMessenger(messenger);
			Thread network = new Thread(() => messenger.Raise("touches"));
			network.Start();
			network.Join();
			// Nothing is delivered on the raising thread; the message waits for the frames.
			Assert.Empty(delivered);

			for (int frame = 0; frame < 16; frame++) Engine.Step();

			// The recorded thread id shows the handler ran on the test's own thread, the one
			// stepping frames.
			Assert.Equal(new[] { "touches on " + Thread.CurrentThread.ManagedThreadId }, delivered);
		}

		[Fact]
		public void The_messenger_goes_on_after_a_message_raised_before_anyone_listened()
		{
			Engine.Reset();
			UnityMessengerService service = new GameObject("messenger").AddComponent<UnityMessengerService>();
			Messenger messenger = new Messenger();
			service.AddMessenger(messenger);
			// This message comes before any handler is attached; the service must get past it and
			// still deliver the later one.
			messenger.Raise("touches");
			for (int frame = 0; frame < 16; frame++) Engine.Step();
			List<string> delivered = new List<string>();
			service.InternalMessage += (sender, messageId, values) => delivered.Add(messageId);

			messenger.Raise("acceleration");
			for (int frame = 0; frame < 16; frame++) Engine.Step();

			Assert.Contains("acceleration", delivered);
		}

		static bool GoesOn(WaitForLock wait)
		{
			// MoveNext returning false means the wait has ended; polling allows about 3 s.
			return PhoneRig.Until(() => !wait.MoveNext());
		}

		[Fact]
		public void Waits_for_a_lock_go_on_when_it_is_pulsed_at_once_also_one_made_while_another_waits()
		{
			object locker = new object();
			WaitForLock first = new WaitForLock(locker);
			WaitForLock second = new WaitForLock(new object());

			// One pulse on locker is expected to end both waits, even though the second waits on
			// another object.
			lock (locker) Monitor.Pulse(locker);

			Assert.True(GoesOn(first));
			Assert.True(GoesOn(second));
		}

		[Fact]
		public void A_wait_for_a_lock_goes_on_when_released()
		{
			WaitForLock wait = new WaitForLock(new object());

			WaitForLock.Release();

			Assert.True(GoesOn(wait));
		}

		[Fact]
		public void The_touch_manager_ends_a_touch_left_out_of_the_next_set_and_drops_it_after_the_frame()
		{
			Engine.Reset();
			UnityTouchManager manager = new GameObject("touches").AddComponent<UnityTouchManager>();
			TouchState touch = new TouchState();
			touch.touchID = 1;
			touch.phase = TouchPhase.Began;
			manager.touches = new[] { touch };
			Engine.Step();
			Assert.Single(manager.touches);

			// An empty set marks the held touch Ended instead of dropping it at once; the next
			// Step removes it.
			manager.touches = new TouchState[0];

			Assert.Equal(TouchPhase.Ended, Assert.Single(manager.touches).phase);
			Engine.Step();
			Assert.Empty(manager.touches);
		}
	}
}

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
			Assert.Empty(delivered);

			for (int frame = 0; frame < 16; frame++) Engine.Step();

			Assert.Equal(new[] { "touches on " + Thread.CurrentThread.ManagedThreadId }, delivered);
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

			manager.touches = new TouchState[0];

			Assert.Equal(TouchPhase.Ended, Assert.Single(manager.touches).phase);
			Engine.Step();
			Assert.Empty(manager.touches);
		}
	}
}

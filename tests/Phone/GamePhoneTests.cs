using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using ObtaNo;
using Phone;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Phone
{
	// The game's side of the phone controller: the main menu as the Player builds it (its ObtaNoWebDetection listens on
	// 127.0.0.1) beside the phone stand-in run in-process, with short timers. The library works on its own threads, so
	// frames run in real time.
	public class GamePhoneTests : EngineTest
	{
		const string phoneName = "TestPhone";
		readonly object[] settings = { SettingsManager.UID, SettingsManager.BROADCAST_ADDRESS, SettingsManager.ALIVE_TIMER_FREQ,
			SettingsManager.MAX_ALIVE_TIMER, SettingsManager.MAX_KEEPALIVE_TIMER };
		readonly BlockingCollection<string> told = new BlockingCollection<string>();
		PhoneApp phone;

		public GamePhoneTests()
		{
			// The phone runs in this process: its ping timer must not wait for thread-pool threads the game keeps busy.
			ThreadPool.SetMinThreads(16, 16);
			SettingsManager.ALIVE_TIMER_FREQ = 50;
			SettingsManager.MAX_ALIVE_TIMER = 300;
			SettingsManager.MAX_KEEPALIVE_TIMER = 300;
		}

		public override void Dispose()
		{
			// Quitting closes the game's sockets; then the phone's, and the devices left in the store go.
			Commands.Run("quit");
			if (phone != null)
			{
				phone.Dispose();
			}
			Thread.Sleep(50);
			ObtaNo.Devices.DeviceStore.GetInstance().Dispose();
			SettingsManager.UID = (string)settings[0];
			SettingsManager.BROADCAST_ADDRESS = (IPAddress)settings[1];
			SettingsManager.ALIVE_TIMER_FREQ = (int)settings[2];
			SettingsManager.MAX_ALIVE_TIMER = (int)settings[3];
			SettingsManager.MAX_KEEPALIVE_TIMER = (int)settings[4];
			base.Dispose();
		}

		// Runs frames, about 60 a second, until the condition holds (at most about 5 s).
		static bool Until(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
			{
				Engine.Step();
				Thread.Sleep(15);
			}
			return condition();
		}

		static bool Drawn(string text)
		{
			return Engine.GuiDrawn.Any(g => g.text == text);
		}

		// Clicks near the right end of the GUI button drawn with this text (the menu's own buttons lie behind the
		// picker's middle, and GUI clicks reach them too).
		static void ClickGuiAtRightEnd(string text)
		{
			Rect r = Engine.GuiDrawn.First(g => g.kind == "Button" && g.text == text).rect;
			Commands.Click(r.xMax - 10, Screen.height - r.center.y);
		}

		static string Icon()
		{
			return GameObject.Find("StartScreen/BMIcon").renderer.sharedMaterial.name;
		}

		// The phone comes once the menu runs.
		void StartMenuAndPhone()
		{
			Engine.LoadScene(LevelNames.mainMenu);
			Commands.Frames(1);
			phone = new PhoneApp("ObtaNoGame", IPAddress.Loopback, "phone-1", phoneName, 50);
			phone.StringReceived += told.Add;
		}

		void Connect()
		{
			StartMenuAndPhone();
			Assert.True(Until(() => Drawn(phoneName)));
			ClickGuiAtRightEnd(phoneName);
			Assert.True(Until(() => ObtaNoWebDetection.iphone != null));
			// The phone sends once the game's connection has reached it.
			Assert.True(phone.WaitConnected(3000));
		}

		[Fact]
		public void A_pinging_phone_opens_the_picker_also_from_the_menu_icon_and_choosing_it_connects_it()
		{
			StartMenuAndPhone();

			Assert.True(Until(() => Drawn(phoneName)));
			Assert.Equal("bmLogoWithDevice", Icon());
			ClickGuiAtRightEnd("Keyboard");
			Commands.Frames(1);
			Assert.False(Drawn("Phones available"));
			Commands.Press("BMIcon");
			Commands.Frames(1);
			Assert.True(Drawn(phoneName));

			ClickGuiAtRightEnd(phoneName);
			Assert.True(Until(() => ObtaNoWebDetection.iphone != null && Icon() == "bmLogoWithConnection"));
			Assert.True(phone.WaitConnected(3000));
			Assert.False(ObtaNoWebDetection.instance.keyboardControl);
			Commands.Frames(1);
			Assert.False(Drawn("Phones available"));
		}

		// The menu, a level played without a phone, the menu again.
		static void BackFromALevel()
		{
			Engine.LoadScene(LevelNames.mainMenu);
			Commands.Run("frames 2");
			Commands.Run("load " + LevelNames.game);
			Commands.Run("load " + LevelNames.mainMenu);
		}

		// Back from a level played without a phone, the menu icon opens the picker and the menu starts discovery again: a phone
		// that comes then connects, and its strings drive the menu, a level and the menu again, where it stays connected
		// (discovery, still running, is not started a second time).
		[Fact]
		public void A_phone_that_comes_after_a_level_played_without_one_drives_the_menu_and_a_level_and_the_menu_again_and_stays_connected()
		{
			BackFromALevel();
			Commands.Press("BMIcon");
			Commands.Frames(1);
			Assert.True(Drawn("Phones available"));
			phone = new PhoneApp("ObtaNoGame", IPAddress.Loopback, "phone-1", phoneName, 50);
			Assert.True(Until(() => Drawn(phoneName)));
			ClickGuiAtRightEnd(phoneName);
			Assert.True(Until(() => ObtaNoWebDetection.iphone != null));
			Assert.True(phone.WaitConnected(3000));

			phone.SendString("selectlevel");
			Assert.True(Until(() => CameraOn("LevelSelectScreen")));
			phone.SendString("play");
			Assert.True(Until(() => Application.loadedLevelName == LevelNames.game && GameInput.singleton != null));
			phone.SendAcceleration(0, -0.5f, -0.8f);
			phone.SendString("1");
			Assert.True(Until(() => GameInput.CarAcceleration == 1 && GameInput.CarTilt == 45));
			phone.SendString("pausegame");
			Assert.True(Until(() => GameController.singleton.gamePaused));
			phone.SendString("backtomenu");
			Assert.True(Until(() => Application.loadedLevelName == LevelNames.mainMenu));

			Thread.Sleep(3 * SettingsManager.MAX_KEEPALIVE_TIMER + 2000);
			phone.SendString("selectlevel");
			Assert.True(Until(() => CameraOn("LevelSelectScreen")));
			Assert.NotNull(ObtaNoWebDetection.iphone);
		}

		// A phone that stops pinging is dropped and the keyboard takes over; the dropped phone goes the way of a released one
		// (the game reconnects): a second phone can then be chosen, drives the menu and is told the screen.
		[Fact]
		public void After_a_phone_is_dropped_another_phone_connects_and_its_strings_act()
		{
			Connect();
			phone.Dispose();
			phone = null;
			Assert.True(Until(() => ObtaNoWebDetection.iphone == null));
			Assert.True(ObtaNoWebDetection.instance.keyboardControl);
			// The drop reaches the main thread a frame or more later; game time here outruns the clock, so wait for it.
			Assert.True(Until(() => ObtaNoWebDetection.instance.IsInvoking("Reconnect")));
			Assert.True(Until(() => Icon() == "bmLogo"));
			Commands.Run("wait 7");

			phone = new PhoneApp("ObtaNoGame", IPAddress.Loopback, "phone-2", "SecondPhone", 50);
			phone.StringReceived += told.Add;
			Assert.True(Until(() => Drawn("SecondPhone")));
			ClickGuiAtRightEnd("SecondPhone");
			Assert.True(Until(() => ObtaNoWebDetection.iphone != null && ObtaNoWebDetection.iphone.GetDeviceId() == "phone-2"));
			Assert.True(phone.WaitConnected(3000));
			phone.SendString("selectlevel");
			Assert.True(Until(() => CameraOn("LevelSelectScreen")));
			string screen;
			Assert.True(told.TryTake(out screen, 3000));
			Assert.Equal("LevelSelect", screen);
		}
	}
}

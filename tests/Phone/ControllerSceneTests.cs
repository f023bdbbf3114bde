using System.IO;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Phone
{
	// The phone's side: the ObtaNoController scene as the Player builds it, over the stand-in for the phone's native
	// controller layer (stubs/PhoneNative), which prints what the phone sends and takes the game's strings.
	public class ControllerSceneTests : EngineTest
	{
		public ControllerSceneTests()
		{
			ObtaNoController.singleton = null;
		}

		public override void Dispose()
		{
			Commands.Run("game disconnect");
			base.Dispose();
		}

		[Fact]
		public void The_controller_sends_its_buttons_and_touches_and_shows_the_screen_the_game_names()
		{
			Engine.LoadScene(LevelNames.obtaNoController);
			Commands.Run("game connect");
			Commands.Run("wait 1.5");

			Commands.Press("selectlevel");
			Assert.Contains("phone sends selectlevel", output.ToString());

			Commands.Run("game says Game");
			Commands.Run("wait 0.5");
			Assert.True(CameraOn("GameScreen"));
			Commands.Run("touch 862 284");
			Commands.Run("frames 1");
			Commands.Run("touch 162 284");
			Commands.Run("frames 1");
			Assert.Contains("phone sends 1", output.ToString());
			Assert.Contains("phone sends -1", output.ToString());

			Commands.Run("game says Pause");
			Commands.Run("wait 0.5");
			Assert.True(CameraOn("PauseScreen"));
			Commands.Press("resume");
			Assert.Contains("phone sends resume", output.ToString());
		}
	}
}

using Xunit;

namespace Tests.Game
{
	// What a player may call a level, and what a level needs before it can be submitted.
	public class InputValidatorTests
	{
		[Fact]
		public void ALevelNameMustNotBeBlankOrStartWithLevelAndASubmittedLevelNeedsData()
		{
			foreach (string bad in new[] { "", "   ", "Level 3", "level up", "LEVELS" })
				Assert.False(InputValidator.IsLevelNameValid(bad), bad);
			Assert.True(InputValidator.IsLevelNameValid("My Level"));

			LevelObject level = new LevelObject("1", "20", "", "Deep Mine", "", "", LevelObject.StatusType.Unsubmitted, null, "");
			Assert.False(InputValidator.IsLevelInputValid(level));
			level.Data = "<level />";
			Assert.True(InputValidator.IsLevelInputValid(level));
			level.Name = "Level 1";
			Assert.False(InputValidator.IsLevelInputValid(level));
		}
	}
}

using UnityEngine;
using Xunit;

namespace Tests.Game
{
	// Achievements are saved under their type's name: IfHigher keeps the best value, Additive and
	// Subtractive move a rolling counter whose milestone earns its own achievement once.
	public class AchievementTests : EngineTest
	{
		[Fact]
		public void EachSaveStyleStoresItsValueAndTheTenthCatchEarnsTheMilestone()
		{
			Achievement achievement = null;
			Engine.Build(delegate
			{
				achievement = new GameObject("Achievement").AddComponent<Achievement>();
				achievement.achievementText = new GameObject("text").AddComponent<TextMesh>();
			});
			Engine.Step();

			achievement.EarnAchievement(AchievementTypes.flipAchievement, 3);
			achievement.EarnAchievement(AchievementTypes.flipAchievement, 2, AchievementSaveStyles.IfHigher);
			Assert.Equal(3, PlayerPrefs.GetInt("flipAchievement"));
			Assert.Equal("%flipAchievement", PlayerPrefs.GetString(PrefKeys.gcAchievementDelayID));

			achievement.EarnAchievement(AchievementTypes.fuzzyCatchAchievement, 9, AchievementSaveStyles.Additive);
			Assert.Equal(0, PlayerPrefs.GetInt("fuzzyCatchAchievement10"));
			achievement.EarnAchievement(AchievementTypes.fuzzyCatchAchievement, 1, AchievementSaveStyles.Additive);
			Assert.Equal(10, PlayerPrefs.GetInt("fuzzyCatchAchievement"));
			Assert.Equal(1, PlayerPrefs.GetInt("fuzzyCatchAchievement10"));
			achievement.EarnAchievement(AchievementTypes.fuzzyCatchAchievement, 4, AchievementSaveStyles.Subtractive);
			Assert.Equal(6, PlayerPrefs.GetInt("fuzzyCatchAchievement"));

			// The pop-ups queued meanwhile slide in and out one after another in real time.
			for (int i = 0; i < 60 * 12; i++)
				Engine.Step();
			Assert.StartsWith("10 ", achievement.achievementText.text);
		}
	}
}

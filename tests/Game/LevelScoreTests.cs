using System.Collections.Generic;
using Xunit;

namespace Tests.Game
{
	// A level's medals are won from the finishing time (the timer's milliseconds against whole-second
	// medal times) and the delivered cargo; the saved best keeps the better of each field.
	public class LevelScoreTests
	{
		// bronze 3 cargo in 90 s, silver 6 in 60 s, gold 9 in 40 s, visa 11 cargo at any time, smuggler's run 20 s.
		static LevelObject Level()
		{
			List<MedalObject> medals = new List<MedalObject>
			{
				new MedalObject(0, 3, 90), new MedalObject(1, 6, 60), new MedalObject(2, 9, 40),
				new MedalObject(3, 11, int.MaxValue), new MedalObject(4, 1, 20)
			};
			return new LevelObject("1", UserObject.NO_USER_ID, "", "Scored", "", "", LevelObject.StatusType.Unsubmitted, medals, "");
		}

		[Fact]
		public void MedalsComeFromTimeAndCargoAndTheBronzeSilverGoldRunStopsAtTheFirstMiss()
		{
			LevelScore silverRun = new LevelScore(Level(), 59999, 8);
			Assert.Equal(2, silverRun.medalsCompleted);
			Assert.Equal(0, silverRun.visaCardAchieved);
			Assert.Equal(0, silverRun.smugglersRunAchieved);
			Assert.Equal(5999, silverRun.bestTime);
			Assert.Equal(8, silverRun.bestAliveCargo);

			// Fast with one passenger: the smuggler's run only; gold's time alone does not make up for bronze's cargo.
			LevelScore fastRun = new LevelScore(Level(), 20000, 1);
			Assert.Equal(0, fastRun.medalsCompleted);
			Assert.Equal(1, fastRun.smugglersRunAchieved);

			LevelScore slowFullRun = new LevelScore(Level(), 500000, 11);
			Assert.Equal(0, slowFullRun.medalsCompleted);
			Assert.Equal(1, slowFullRun.visaCardAchieved);
		}

		[Fact]
		public void TheSavedBestKeepsTheBetterOfTwoRunsEarnsAMeritPerNewMedalAndSurvivesItsSavedString()
		{
			LevelScore never = new LevelScore(string.Empty);
			Assert.Equal(int.MaxValue, never.bestTime);

			LevelScore saved = new LevelScore(Level(), 30000, 3);
			LevelScore best = new LevelScore(new LevelScore(Level(), 70000, 11));
			best.AmendWithBetterScores(saved);
			Assert.Equal(1, best.medalsCompleted);
			Assert.Equal(1, best.visaCardAchieved);
			Assert.Equal(0, best.smugglersRunAchieved);
			Assert.Equal(3000, best.bestTime);
			Assert.Equal(11, best.bestAliveCargo);

			Assert.Equal(1, LevelScore.CalculateNewMerits(saved, best));
			Assert.Equal(2, LevelScore.CalculateNewMerits(never, best));
			Assert.Equal(new[] { "bronze", "visa" }, LevelScore.GetNewScoreDictionary(never, best).Keys);

			LevelScore reread = new LevelScore(best.ToPrefString());
			Assert.Equal(best.ToPrefString(), reread.ToPrefString());
			Assert.Equal(3000, reread.bestTime);
			Assert.Equal(1, reread.visaCardAchieved);
		}
	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	// The player's levels kept in PlayerPrefs: made from a shipped source, edited field by field, read
	// back after a restart (prefs saved and reloaded), and deleted.
	public class LocalStorageTests : EngineTest
	{
		[Fact]
		public void ALevelMadeFromASourceIsSavedEditedReadBackAfterARestartAndDeleted()
		{
			LocalStorage storage = new GameObject("PrimaryController").AddComponent<LocalStorage>();
			LevelObject made = storage.CreateNewLevel("20", "UndergroundSource");
			Assert.Equal("Level 1", made.Name);
			Assert.Equal(LevelObject.LevelTypes.underground, made.LevelType);
			Assert.Contains("name=\"Level 1\"", made.Data);

			made.Name = "Deep Mine";
			storage.SaveLevelName(made);
			made.Medals[2].Time = 33;
			storage.SaveMedals(made);
			LevelObject second = storage.CreateNewLevel("20", string.Empty);
			Assert.Contains("<bronze time=\"0\" cargo=\"0\" />", LevelSerializer.LevelToString(second));
			PlayerPrefs.Save();
			Engine.Reset();

			storage = new GameObject("PrimaryController").AddComponent<LocalStorage>();
			List<LevelObject> levels = storage.GetAllLevelsFromLocalStorage();
			Assert.Equal(2, levels.Count);
			LevelObject reread = levels[0];
			Assert.Equal(made.Id, reread.Id);
			Assert.Equal("20", reread.UserID);
			Assert.Equal("Deep Mine", reread.Name);
			Assert.Equal(LevelObject.StatusType.Unsubmitted, reread.Status);
			Assert.Equal(made.CeilingTiles.Count, reread.CeilingTiles.Count);
			// The medal edited after the data was written wins over the data's own medals.
			Assert.Equal(33, reread.GoldTime);
			Assert.Equal("Level 2", levels[1].Name);
			Assert.Equal(string.Empty, levels[1].Data);

			storage.DeleteLevelFromLocalStorage(made.Id);
			Assert.False(storage.DoesLocalLevelExist(made.Id));
			Assert.True(storage.DoesLocalLevelExist(second.Id));
			Assert.Single(storage.GetAllLevelsFromLocalStorage());
			// The freed Id is used again by the next new level.
			Assert.Equal(made.Id, storage.CreateNewLevel("20", "DesertSource").Id);
		}
	}
}

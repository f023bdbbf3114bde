using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Scenes
{
	// The level editor as the Player builds it (LevelEditorScene with GameLevel loaded into it), reached from the main
	// menu's My Levels and driven by the Player's commands: presses on the editor's bars, drags out of the side bar and
	// over the level, clicks on the dialogs' GUI buttons. What is saved is read back through LocalStorage.
	public class LevelEditorTests : EngineTest
	{

		static void StartMenu()
		{
			Engine.LoadScene(LevelNames.mainMenu);
			Commands.Run("frames 2");
			Commands.Run("press startgame");
			Commands.Run("press MyLevels");
		}

		// New Level in My Levels, the type's picture in the style dialog, then edit.
		static void CreateAndEdit(string type)
		{
			StartMenu();
			Commands.Run("press NewLevel");
			Commands.Run("frames 1");
			ClickGui(type + "Preview");
			Commands.Run("press edit");
			Commands.Run("wait 3");
		}

		static string[] GuiLabels()
		{
			return Engine.GuiDrawn.Where(g => g.kind == "Label").Select(g => g.text).ToArray();
		}

		// Where the HUD camera shows a bar's button, and where the level camera shows a point of the level.
		static Vector3 Hud(string button)
		{
			return LevelEditorGUIController.singleton.cam.WorldToScreenPoint(GameObject.Find(button).collider.bounds.center);
		}

		static Vector3 OnScreen(Vector3 world)
		{
			return Camera.main.WorldToScreenPoint(world);
		}

		static void Drag(Vector3 from, Vector3 to, float seconds)
		{
			Commands.Drag(from.x, from.y, to.x, to.y, seconds);
		}

		static void Drag(Vector3 from, Vector3 to)
		{
			Drag(from, to, 0.2f);
		}

		// The selection box of an object on screen (GUI coordinates, origin top left), as the editor draws it.
		static Rect Box(GameObject go)
		{
			return Utilities.BoundsYZToScreenRect(Utilities.GetBoundsContainingRenderers(go.GetComponentsInChildren<MeshRenderer>()), Camera.main);
		}

		static Vector3 Point(float guiX, float guiY)
		{
			return new Vector3(guiX, Screen.height - guiY, 0);
		}

		// The level as it was last saved, read back from PlayerPrefs.
		// A new desert level with a crate from the obstacles tab placed in it.
		static GameObject PlaceCrate()
		{
			CreateAndEdit("desert");
			Commands.Run("press ObstaclesTab");
			Drag(Hud("LevelEditorSideBar/item1"), OnScreen(new Vector3(0, 3, 15)));
			return GameObject.Find("Level/crate(Clone)");
		}

		static LevelObject Saved()
		{
			string id = PrimaryController.Singleton.selectedLevel.Id;
			return PrimaryController.Singleton.localStorage.GetAllLevelsFromLocalStorage().Single(l => l.Id == id);
		}

		static string[] TileTypes(LevelObject level)
		{
			return level.GroundTiles.Select(t => t.type).ToArray();
		}

		static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + " but was " + actual);
		}

		// Underground, the type the other tests' desert levels leave out: its source has ceiling tiles, which the editor builds.
		[Fact]
		public void AnUndergroundLevelIsCreatedFromItsSourceLevelWithItsCeilingAndTheEditorOpensOnIt()
		{
			CreateAndEdit("underground");
			Assert.Equal(LevelNames.levelEditor, Application.loadedLevelName);
			LevelObject level = GameController.levelObj;
			Assert.Same(PrimaryController.Singleton.selectedLevel, level);
			Assert.Equal("Level 1", level.Name);
			Assert.Equal(LevelObject.LevelTypes.underground, level.LevelType);
			LevelObject source = LevelLoader.LoadLevelFromResources("UndergroundSource");
			Assert.Equal(TileTypes(source), TileTypes(Saved()));
			Assert.Equal(source.GroundTiles.Count, GameController.level.groundTiles.Count);
			Assert.Equal(source.CeilingTiles.Count, GameController.level.ceilingTiles.Count);
			Assert.NotNull(GameObject.Find("undergroundBackground(Clone)"));
			Assert.True(LevelEditor.singleton.enabled);

			Commands.Run("press DecorationsTab");
			Assert.Equal(TabManager.itemPrefix + "stalagmite", GameObject.Find("LevelEditorSideBar/item1").GetComponent<Button>().action);
		}

		[Fact]
		public void AnItemFromTheSideBarIsPlacedSelectedMovedRotatedScaledAndDeletedEachChangeSaved()
		{
			CreateAndEdit("desert");
			Commands.Run("press DecorationsTab");
			Drag(Hud("LevelEditorSideBar/item1"), OnScreen(new Vector3(0, 0, 15)));
			GameObject cactus = GameObject.Find("Level/cactus(Clone)");
			Transform t = cactus.transform;
			Assert.InRange(t.position.z, 14.5f, 15.5f);
			AssertNear(t.localPosition, Saved().Decorations.Single().pos);

			// A click selects it; a drag in its box moves it, 25 pixels to the right.
			Rect box = Box(cactus);
			Commands.Click(box.center.x, Screen.height - box.center.y);
			Assert.True(Engine.GuiDrawn.Any(g => g.kind == "Button" && g.text == "delete"));
			Vector3 start = t.position;
			Vector3 grip = Point(box.center.x, box.center.y + box.height / 4);
			Drag(grip, grip + new Vector3(25, 0, 0));
			Assert.InRange(t.position.z - start.z, 9.5f, 10.5f);
			Assert.Equal(start.y, t.position.y, 3);
			AssertNear(t.localPosition, Saved().Decorations.Single().pos);

			// A drag from the centre turns it a degree a pixel, about the axis that faces the camera.
			box = Box(cactus);
			Vector3 centre = Point(box.center.x, box.center.y);
			Drag(centre, centre + new Vector3(30, 0, 0));
			AssertNear(new Vector3(30, 0, 0), t.localEulerAngles);
			AssertNear(new Vector3(30, 0, 0), Saved().Decorations.Single().rot);

			// A drag on its right edge stretches it along the level.
			box = Box(cactus);
			Vector3 edge = Point(box.xMax, box.center.y + box.height / 4);
			Drag(edge, edge + new Vector3(box.width / 2, 0, 0));
			Assert.InRange(t.localScale.z, 1.5f, 2.5f);
			Assert.Equal(1, t.localScale.y, 3);
			AssertNear(t.localScale, Saved().Decorations.Single().scale);

			// The delete button beside the box (held past a click, as a quick click on empty space deselects first).
			Rect delete = Engine.GuiDrawn.Single(g => g.kind == "Button" && g.text == "delete").rect;
			Vector3 d = Point(delete.center.x, delete.center.y);
			Drag(d, d, 0.5f);
			Assert.Null(GameObject.Find("Level/cactus(Clone)"));
			Assert.Empty(Saved().Decorations);
		}

		// A crate carries its body on itself, and still turns with the drag.
		[Fact]
		public void ACrateTurnsWithTheDragAndIsSavedSo()
		{
			Transform crate = PlaceCrate().transform;
			Rect box = Box(crate.gameObject);
			Commands.Click(box.center.x, Screen.height - box.center.y);
			Vector3 centre = Point(box.center.x, box.center.y);
			Drag(centre, centre + new Vector3(30, 0, 0));
			AssertNear(new Vector3(30, 0, 0), crate.localEulerAngles);
			AssertNear(new Vector3(30, 0, 0), Saved().Obstacles.Single().rot);
		}

		// An obstacle of the kind that may not be scaled (its tag holds the word obstacle) is saved where it is moved to.
		[Fact]
		public void AnObstacleTaggedNoScaleIsSavedWhereItIsMoved()
		{
			GameObject crate = PlaceCrate();
			crate.tag = Tags.obstacleNoScaleTag;
			Rect box = Box(crate);
			Commands.Click(box.center.x, Screen.height - box.center.y);
			Vector3 grip = Point(box.center.x, box.center.y);
			Drag(grip, grip + new Vector3(25, 0, 0));
			Assert.InRange(crate.transform.position.z, 24.5f, 25.5f);
			AssertNear(crate.transform.localPosition, Saved().Obstacles.Single().pos);
		}

		[Fact]
		public void ATileDroppedOnATilesEndIsPutThereMovingTheTilesAfterItAndOffAnEndItIsDropped()
		{
			CreateAndEdit("desert");
			Commands.Run("press GroundTab");
			Vector3 groundUp = Hud("LevelEditorSideBar/item2");
			Drag(groundUp, OnScreen(new Vector3(0, 0, 15)));
			Assert.Contains("Sound cancelDrop", output.ToString());
			Assert.Equal(new[] { "startWithCollider", "groundFlat", "EndFlag" }, TileTypes(Saved()));
			// The flag tile's end takes no tile.
			Drag(groundUp, OnScreen(new Vector3(0, 0, 30)));
			Assert.Equal(3, GameController.level.groundTiles.Count);

			// On the end of groundFlat (z 20): the new tile starts there (less 0.01, so they overlap), and the flag moves on
			// by its length and up by its rise.
			Drag(groundUp, OnScreen(new Vector3(0, 0, 20)));
			Assert.Contains("Sound drop", output.ToString());
			LevelObject saved = Saved();
			Assert.Equal(new[] { "startWithCollider", "groundFlat", "EndFlag", "groundUp" }, TileTypes(saved));
			AssertNear(new Vector3(0, 0, 19.99f), saved.GroundTiles[3].pos);
			AssertNear(new Vector3(0, 2, 29.99f), saved.GroundTiles[2].pos);
			AssertNear(new Vector3(0, 0, 10), saved.GroundTiles[1].pos);
			Assert.Equal(39.99f, GameController.level.LevelLength, 3);
		}

		[Fact]
		public void ATileDroppedBackOnTheSideBarLeavesNoTileEndsBehindForTheNextOne()
		{
			CreateAndEdit("desert");
			Commands.Run("press GroundTab");
			Vector3 groundUp = Hud("LevelEditorSideBar/item2");
			Drag(groundUp, groundUp);
			// The next one, held over the level, marks each end on screen once: startWithCollider's and groundFlat's.
			Input.SetMousePosition(groundUp);
			Input.SetMouseButton(0, true);
			Commands.Run("frames 2");
			Input.SetMousePosition(OnScreen(new Vector3(0, 0, 15)));
			Commands.Run("frames 1");
			Assert.Equal(2, Engine.GuiDrawn.Count(g => g.kind == "Texture" && g.text == "dashedLine"));
		}

		[Fact]
		public void TheSettingsDialogRenamesAndDescribesTheLevelAndRefusesAnInvalidName()
		{
			CreateAndEdit("desert");
			Commands.Run("press SettingsAndSubmission");
			Assert.False(LevelEditor.singleton.enabled);
			string refusal = "Level name should not be empty and shouldn't start with 'level'.";
			ClickGui("Save");
			Assert.Contains(refusal, GuiLabels());
			ClickGui("OK");
			for (int i = 0; i < "Level 1".Length; i++)
			{
				Commands.Run("key Backspace");
			}
			ClickGui("Save");
			Assert.Contains(refusal, GuiLabels());
			ClickGui("OK");
			Assert.Equal("Level 1", Saved().Name);

			Commands.Run("type Dunes");
			Rect description = Engine.GuiDrawn.Where(g => g.kind == "TextArea").ElementAt(1).rect;
			Commands.Click(description.center.x, Screen.height - description.center.y);
			Commands.Run("type Sand and a ramp");
			ClickGui("Save");
			Commands.Run("frames 1");
			Assert.DoesNotContain(Engine.GuiDrawn, g => g.text == "Settings & Submission");
			Assert.True(LevelEditor.singleton.enabled);
			LevelObject saved = Saved();
			Assert.Equal("Dunes", saved.Name);
			Assert.Equal("Sand and a ramp", saved.ShortDescription);
			Assert.Contains("name=\"Dunes\" description=\"Sand and a ramp\"", PlayerPrefs.GetString(PrefKeys.custLevelPrefix + saved.Id + "data"));
		}

		[Fact]
		public void PlayTestRunsTheTruckAndPassengersAndBothItsPauseButtonAndTheFlagReturnToEditingWithAllBackInPlace()
		{
			CreateAndEdit("desert");
			Commands.Run("press DecorationsTab");
			Drag(Hud("LevelEditorSideBar/item1"), OnScreen(new Vector3(0, 0, 15)));
			Transform cactus = GameObject.Find("Level/cactus(Clone)").transform;
			Vector3 cactusAt = cactus.position;
			Transform car = GameObject.Find("/Car").transform;
			Transform passenger = GameObject.Find("/allImmigrants/immigrant1").transform;
			Vector3 carStart = car.position, passengerStart = passenger.position;
			Assert.True(car.rigidbody.isKinematic);

			Commands.Run("press PlayLevel");
			Assert.False(LevelEditor.singleton.enabled);
			Assert.False(car.rigidbody.isKinematic);
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 1");
			Assert.True(car.position.z > carStart.z + 2);
			Assert.True(passenger.position.z > passengerStart.z + 2);
			// In play the editor's bars are away and the HUD's pause button ends the run.
			Commands.Run("press EndPlayMode");
			Assert.Contains("no button on screen with action EndPlayMode", output.ToString());
			Commands.Run("press pause");
			Assert.True(LevelEditor.singleton.enabled);
			Assert.True(car.rigidbody.isKinematic);
			AssertNear(carStart, car.position);
			AssertNear(passengerStart, passenger.position);

			// Driven to the flag, the run ends by itself and the editor comes back.
			Commands.Run("wait 1");
			Commands.Run("press PlayLevel");
			Commands.Run("wait 8");
			Assert.Contains("Sound victory", output.ToString());
			Assert.True(LevelEditor.singleton.enabled);
			AssertNear(carStart, car.position);
			AssertNear(passengerStart, passenger.position);
			AssertNear(cactusAt, cactus.position);
			Assert.Single(Saved().Decorations);
		}

		[Fact]
		public void ClearAsksThenPutsTheSourceLevelBackAndSavesIt()
		{
			CreateAndEdit("desert");
			Commands.Run("press GroundTab");
			Drag(Hud("LevelEditorSideBar/item2"), OnScreen(new Vector3(0, 0, 20)));
			Assert.Equal(4, Saved().GroundTiles.Count);

			Commands.Run("press ClearLevel");
			Commands.Run("frames 1");
			Assert.Contains("Are you sure you want to clear the entire level?", GuiLabels());
			ClickGui("Cancel");
			Assert.Equal(4, GameController.level.groundTiles.Count);
			Commands.Run("press ClearLevel");
			Commands.Run("frames 1");
			ClickGui("OK");
			Commands.Run("frames 1");
			Assert.Null(GameObject.Find("Level/groundUp(Clone)"));
			Assert.Equal(new[] { "startWithCollider", "groundFlat", "EndFlag" }, TileTypes(GameController.levelObj));
			Assert.Equal(new[] { "startWithCollider", "groundFlat", "EndFlag" }, TileTypes(Saved()));
			Assert.Equal("Level 1", Saved().Name);
		}

		[Fact]
		public void LeavingGoesToTheMenuAndANewRunFindsTheSavedLevelInMyLevelsAndOpensItWithItsEditsAndDeleteRemovesIt()
		{
			CreateAndEdit("desert");
			Commands.Run("press GroundTab");
			Drag(Hud("LevelEditorSideBar/item2"), OnScreen(new Vector3(0, 0, 20)));
			Commands.Run("press BackToMainMenu");
			Assert.Equal(LevelNames.mainMenu, Application.loadedLevelName);
			// In the menu's level panel: a medal edited after the editor saved the document, and a new level without a source.
			PrimaryController.Singleton.EditMedalGoldTime = "33";
			Commands.Run("frames 1");
			ClickGui("Create New");

			Commands.Run("quit");
			Engine.Reset();
			ForgetStatics();
			StartMenu();
			Assert.Equal(new[] { "Level 1", "Level 2" }, LevelSelect.myBuckets[0].levelObjects.Select(l => l.Name));
			// The medal saved after the document wins over the document's own.
			Assert.Equal(33, LevelSelect.myBuckets[0].levelObjects[0].GoldTime);
			Assert.Equal(string.Empty, LevelSelect.myBuckets[0].levelObjects[1].Data);
			Commands.Run("press edit");
			Commands.Run("wait 3");
			Assert.Equal(LevelNames.levelEditor, Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("Level/groundUp(Clone)"));
			Assert.Equal(new[] { "startWithCollider", "groundFlat", "EndFlag", "groundUp" }, TileTypes(GameController.levelObj));

			// Delete removes the selected level from My Levels and the prefs; with none left its button goes.
			StartMenu();
			Commands.Run("press deleteLevel");
			Assert.Equal("local2", PlayerPrefs.GetString(PrefKeys.customLevelID));
			Commands.Run("press deleteLevel");
			Assert.Equal("", PlayerPrefs.GetString(PrefKeys.customLevelID));
			Assert.Equal("", GameObject.Find("LevelSelectScreen/LevelSelect/TopBanner/LevelName").GetComponent<TextMesh>().text);
			Assert.Null(GameObject.Find("LevelSelectScreen/LevelSelect/BottomBanner/deleteLevel"));
		}

		[Fact]
		public void ASaveWritesTheSceneAsTheLevelsDocumentByPrefabNameAndLocalPositionWithBabiesFrontToBack()
		{
			CreateAndEdit("underground");
			Commands.Run("press ObstaclesTab");
			Drag(Hud("LevelEditorSideBar/item1"), OnScreen(new Vector3(0, 3, 15)));
			Commands.Run("press SpecialsTab");
			Drag(Hud("LevelEditorSideBar/item1"), OnScreen(new Vector3(0, 6, 16)));
			Drag(Hud("LevelEditorSideBar/item1"), OnScreen(new Vector3(0, 6, 8)));
			Drag(Hud("LevelEditorSideBar/item2"), OnScreen(new Vector3(0, 0, 12)));

			string id = PrimaryController.Singleton.selectedLevel.Id;
			string doc = PlayerPrefs.GetString(PrefKeys.custLevelPrefix + id + "data");
			Transform crate = GameObject.Find("Level/crate(Clone)").transform;
			Assert.Contains("<obstacle type=\"crate\" pos=\"" + LevelSerializer.SerializeVector(crate.localPosition) + "\" rot=\"0.000,0.000,0.000\" scale=\"1.000,1.000,1.000\" />", doc);
			Transform jump = GameObject.Find("Level/JumpPlatform(Clone)").transform;
			Assert.Contains("<special type=\"JumpPlatform\" pos=\"" + LevelSerializer.SerializeVector(jump.localPosition) + "\" />", doc);
			Assert.Contains("<ceilingTiles>", doc);
			LevelObject saved = Saved();
			Assert.Equal(3, saved.CeilingTiles.Count);
			Assert.Equal(2, saved.Babies.Count);
			Assert.True(saved.Babies[0].z < saved.Babies[1].z);

			// The Save button writes the same document.
			Commands.Run("press SaveLevel");
			Assert.Equal(doc, PlayerPrefs.GetString(PrefKeys.custLevelPrefix + id + "data"));
		}
	}
}

/*
 * Checks every shipped level resource by loading it from its XML file and requiring the serializer
 * to write back exactly the file's text, both directly and after the data is fed into a fresh
 * LevelObject. It also requires the level to be playable to an end flag along +z. A second test
 * repeats the load and write under a culture with a decimal comma and restores the thread's
 * culture afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	// The shipped level documents: each loads, is written back unchanged by LevelSerializer, and is a
	// level that can be driven to its end flag.
	public class LevelDocumentTests : EngineTest
	{
		/// <summary>
		/// Each entry is both the resource file name without ".xml" and the Name that the loader
		/// must report for that level.
		/// </summary>
		static readonly string[] shipped = { "Tutorial", "Take It Easy", "Land Of Twilight", "Into The Dark", "DesertSource", "UndergroundSource", "CaveSource", "ForestSource" };

		[Fact]
		public void EveryShippedLevelRoundTripsThroughTheSerializerAndRunsAlongZToAnEndFlag()
		{
			foreach (string name in shipped)
			{
				string document = File.ReadAllText(Path.Combine(Engine.ResourcesPath, name + ".xml"));
				LevelObject level = LevelLoader.LoadLevelFromResources(name);
				Assert.Equal(name, level.Name);
				Assert.Equal(document, LevelSerializer.LevelToString(level));

				// The copy gets only a new id, no user and the old name and description, so the
				// round trip checks that SetDataFromServerOrLocal rebuilds everything else the
				// serializer writes.
				LevelObject reloaded = new LevelObject("2", UserObject.NO_USER_ID, "", level.Name, level.ShortDescription, "", LevelObject.StatusType.Unsubmitted, null, "");
				reloaded.SetDataFromServerOrLocal(LevelSerializer.LevelToString(level));
				Assert.Equal(document, LevelSerializer.LevelToString(reloaded));

				for (int i = 0; i < LevelObject.NUM_OF_MEDALS; i++)
					Assert.NotNull(level.GetMedalWithID(i));
				// Tiles follow one another along +z and the last one carries the flag.
				List<TileInfo> tiles = level.GroundTiles;
				Assert.StartsWith("startWithCollider", tiles[0].type);
				Assert.StartsWith("EndFlag", tiles[tiles.Count - 1].type);
				for (int i = 1; i < tiles.Count; i++)
					Assert.True(tiles[i].pos.z > tiles[i - 1].pos.z, name + " tile " + i);
				foreach (Vector3 baby in level.Babies)
					Assert.True(baby.z > 0 && baby.z < tiles[tiles.Count - 1].pos.z, name + " baby at " + baby);
				// Ceiling tiles must exist exactly when the level is underground, so stray ceiling
				// tiles in another type also fail.
				Assert.Equal(level.LevelType == LevelObject.LevelTypes.underground, level.CeilingTiles.Count > 0);
			}
		}

		[Fact]
		public void UnderACultureWithADecimalCommaALevelIsReadAndWrittenAsItsDocument()
		{
			CultureInfo before = CultureInfo.CurrentCulture;
			// Comma decimals with dot grouping mean that any number parsed or printed with the
			// current culture, instead of the invariant one, changes the baby's position or the
			// written text.
			CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = comma;
			try
			{
				LevelObject level = LevelLoader.LoadLevelFromResources("Take It Easy");
				Assert.Equal(new Vector3(0, 3, 25), level.Babies[0]);
				Assert.Equal(File.ReadAllText(Path.Combine(Engine.ResourcesPath, "Take It Easy.xml")), LevelSerializer.LevelToString(level));
			}
			finally
			{
				// Runs even when an assertion throws, so later tests on this thread do not inherit
				// the comma culture.
				CultureInfo.CurrentCulture = before;
			}
		}
	}
}

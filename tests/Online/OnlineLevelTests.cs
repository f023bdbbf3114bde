/*
 * Plays the online level features through the main menu's GUI against a local level server:
 * connection check, sign-in, submitting, listing, downloading and rating levels. Each test gets a
 * fresh server on a free port. Its request log keeps only the paths, so tests can assert the exact
 * calls the game makes. Seed, Get and Post put data on the server directly, without going through
 * the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Online
{
	// Online levels through the main menu's level-select panel and PrimaryController, against the level server stand-in started
	// here on a free port of 127.0.0.1 (LEVELSERVER_URL points the game at it).
	public class OnlineLevelTests : EngineTest
	{
		static readonly HttpClient http = new HttpClient();
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with a server that has no
		/// users or levels.
		/// </summary>
		readonly LevelServer.Server server = new LevelServer.Server(FreePort());
		readonly List<string> requests = new List<string>();
		readonly string desert;

		public OnlineLevelTests()
		{
			desert = LevelLoader.LoadLevelFromResources("DesertSource").Data;
			// The third space-separated field of a log line is the request target; cutting at '?'
			// keeps the path without its query.
			server.Log = line => requests.Add(line.Split(' ')[2].Split('?')[0]);
			server.Start();
			// Set before Start runs the menu, so the menu's requests go to this server.
			Environment.SetEnvironmentVariable("LEVELSERVER_URL", server.Url);
			Start();
		}

		public override void Dispose()
		{
			server.Dispose();
			Environment.SetEnvironmentVariable("LEVELSERVER_URL", null);
			base.Dispose();
		}

		// The main menu as a new process starts it, on its level select screen.
		static void Start()
		{
			// Clearing statics makes the menu behave as in a new process, with no sign-in or level
			// lists left over from an earlier test.
			ForgetStatics();
			Engine.LoadScene(LevelNames.mainMenu);
			Commands.Run("press startgame");
			Commands.Run("wait 2");
		}

		static int FreePort()
		{
			// Port 0 lets the OS choose a free port; the listener stops at once so the server can
			// bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static PrimaryController Primary { get { return PrimaryController.Singleton; } }

		static List<string> Names(List<LevelObject> levels)
		{
			return levels.Select(l => l.Name).ToList();
		}

		// Clicks the panel's button with that text as drawn in the last frame, then lets the replies arrive.
		static void Click(string text)
		{
			ClickGui(text);
			Commands.Run("wait 0.2");
		}

		static void SignIn()
		{
			Click("Enable Internet");
			Click("Sign In User");
		}

		// A level as LevelSelect's New Level makes it (a copy of the desert source), named in the panel, then submitted.
		static void Submit(string name)
		{
			Primary.CreateNewLevel("DesertSource");
			Primary.EditName = name;
			Commands.Run("frames 1");
			Click("Submit");
		}

		string Get(string request)
		{
			return http.GetStringAsync(server.Url + request).Result;
		}

		string Post(string request, params string[] fields)
		{
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			// Fields alternate name and value, so their count must be even.
			for (int i = 0; i < fields.Length; i += 2)
				form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
			return http.PostAsync(server.Url + request, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
		}

		// Another player's level, put on the server directly.
		void Seed(string userID, string name)
		{
			Get("saveUser?userID=" + userID + "&username=Player" + userID);
			// The level data is the desert source, with a bronze medal of 2 cargo in 90 s, which
			// the user-level test reads back as BronzeCargo.
			Post("saveLevel?userID=" + userID, "name", name, "levelData", desert, "medal1Cargo", "2", "medal1Time", "90");
		}

		[Fact]
		public void EnableInternetGoesOnlineWhenTheServerAnswersAndStaysOfflineWhenItIsDown()
		{
			Click("Enable Internet");
			Assert.True(Primary.IsInternetAvailable);
			Assert.Contains(Engine.GuiDrawn, r => r.text == "Top Rated");

			Click("Disable Internet");
			// The server is stopped after going offline, so the next Enable Internet fails its
			// connection test and the game must stay offline and say so.
			server.Dispose();
			Click("Enable Internet");
			Assert.False(Primary.IsInternetAvailable);
			Assert.DoesNotContain(Engine.GuiDrawn, r => r.text == "Top Rated");
			Assert.Contains("No Internet", output.ToString());
		}

		[Fact]
		public void SignInSavesAnUnknownUserAndValidatesAKnownOneThenListsItsLevels()
		{
			SignIn();
			// The signed-in user is 20, so levels seeded under user 20 in other tests belong to
			// this user.
			Assert.Equal("20", Primary.UserObj.UserID);
			Assert.True(Primary.UserObj.DoesExistOnServer);
			Assert.Equal(new[] { "/connectionTest", "/isRegisteredUser", "/saveUser", "/getLevelList" }, requests);

			requests.Clear();
			Commands.Run("quit");
			Engine.Reset();
			Start();
			SignIn();
			// After a restart the known user is only validated, with no saveUser request.
			Assert.Equal(new[] { "/connectionTest", "/isRegisteredUser", "/getLevelList" }, requests);
		}

		[Fact]
		public void SubmitKeepsTheLevelUnderTheServersIdAndRefusesANameTakenByAnotherLevel()
		{
			SignIn();
			Submit("Canyon Run");
			LevelObject level = Primary.selectedLevel;
			// The first level on a fresh server gets id 1 in place of its local id, and its name
			// is kept in PlayerPrefs under that id.
			Assert.Equal("1", level.Id);
			Assert.Equal(LevelObject.StatusType.Submitted, level.Status);
			Assert.Equal("Canyon Run", PlayerPrefs.GetString(PrefKeys.custLevelPrefix + "1name"));
			Assert.DoesNotContain(Engine.GuiDrawn, r => r.text == "Submit");

			// A name that differs only in case counts as taken: the second level stays unsubmitted
			// under a local id, and the server still holds one level.
			Submit("canyon RUN");
			Assert.Equal(LevelObject.StatusType.Unsubmitted, Primary.selectedLevel.Status);
			Assert.StartsWith("local", Primary.selectedLevel.Id);
			Assert.Single(CustomParser.GetLevelsFromXML(Get("getNewestLevels"), "-1"));
		}

		[Fact]
		public void UserLevelsListTheSignedInUsersLevelsFromTheServerWithoutTheirData()
		{
			Seed("20", "Canyon Run");
			Seed("67", "Dune Dash");
			SignIn();
			Click("User Levels");
			Assert.Equal("User Level List", Primary.CurrLevelListName);
			Assert.Equal(new[] { "Canyon Run" }, Names(Primary.currLevelList));
			Assert.Equal(LevelObject.StatusType.Submitted, Primary.currLevelList[0].Status);
			// The user list carries only the level's details; the data itself comes with Load
			// Data.
			Assert.Equal(string.Empty, Primary.currLevelList[0].Data);
			Assert.Equal(2, Primary.currLevelList[0].BronzeCargo);
		}

		[Fact]
		public void TopRatedNewestAndSearchListTheServersLevels()
		{
			Seed("20", "Canyon Run");
			Seed("67", "Dune Dash");
			Get("setRating?userID=67&rating=4&levelID=1");
			Click("Enable Internet");

			Click("Newest");
			Assert.Equal("Newest List", Primary.CurrLevelListName);
			// Newest lists the later-seeded level first; Top Rated shows only the level that has a
			// rating.
			Assert.Equal(new[] { "Dune Dash", "Canyon Run" }, Names(Primary.currLevelList));
			Click("Top Rated");
			Assert.Equal(new[] { "Canyon Run" }, Names(Primary.currLevelList));
			Assert.Equal("4", Primary.currLevelList[0].Rating);
			Commands.Run("type dune");
			Click("Search");
			Assert.Equal("Search List", Primary.CurrLevelListName);
			Assert.Equal(new[] { "Dune Dash" }, Names(Primary.currLevelList));
		}

		[Fact]
		public void LoadDataDownloadsTheLevelIntoLocalStorage()
		{
			Seed("20", "Canyon Run");
			SignIn();
			Click("Load Data");
			Assert.Equal(desert, Primary.selectedLevel.Data);
			Assert.Equal(desert, PlayerPrefs.GetString(PrefKeys.custLevelPrefix + "1data"));
		}

		[Fact]
		public void RatingALevelShowsTheServersNewAverageAndARepeatReplacesTheUsersRating()
		{
			Seed("67", "Dune Dash");
			Get("setRating?userID=67&rating=2&levelID=1");
			SignIn();
			Click("Newest");
			Click("5");
			// Added to user 67's rating of 2, a 5 averages to 3.5; rating 1 afterwards replaces
			// that 5, giving (2 + 1) / 2 = 1.5.
			Assert.Equal("3.5", Primary.selectedLevel.Rating);
			Assert.Equal("3.5", PlayerPrefs.GetString(PrefKeys.custLevelPrefix + "1rating"));
			Assert.Contains(Engine.GuiDrawn, r => r.text == "Avg Rating:3.5");
			Click("1");
			Assert.Equal("1.5", Primary.selectedLevel.Rating);
		}
	}
}

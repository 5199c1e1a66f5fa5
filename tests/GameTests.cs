// Plays the game through the example's scenes and typed commands, each test with its own prefs folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own instance, so Out and m_folder start empty. A restart within one test
/// reuses the same folder, which is how settings and scores are carried over.
/// </summary>
public class GameTests {
	static readonly Dictionary<string, string> Links = new Dictionary<string, string> {
		{ "icon1.png", "market://details?id=com.example.sudoku" },
		{ "icon2.png", "market://details?id=com.example.shooter" },
		{ "icon3.png", "market://details?id=com.example.marble" },
	};
	readonly List<string> Out = new List<string>();
	readonly string m_folder = Directory.CreateTempSubdirectory("radialflow").FullName;

	/// <summary>
	/// The prefs folder is set before Scenes.Start so the game reads this test's file. The closing
	/// "wait 0.5" runs Math.Round(0.5 * 30) = 15 frames, letting scripts start and timed actions
	/// fire.
	/// </summary>
	void Start(bool bAds = false, string appsListURL = null) {
		Application.persistentDataPath = m_folder;
		Player.Print = Out.Add;
		Scenes.Start(bAds, appsListURL);
		Do("wait 0.5");
	}

	/// <summary>
	/// Out keeps growing for the whole test, so an exception printed by Player.Try in any earlier
	/// frame fails every later Do, not just the one that caused it.
	/// </summary>
	void Do(params string[] commands) {
		foreach(string command in commands) Program.Run(command);
		Assert.DoesNotContain(Out, line => line.StartsWith("exception"));
	}

	static GameObject Find(string name) {
		return Program.Find(name);
	}

	/// <summary>
	/// Throws if the object is missing or has no TextMesh; a test that only wants to know whether
	/// an object exists uses Find instead.
	/// </summary>
	static string Text(string name) {
		return Find(name).GetComponent<TextMesh>().text;
	}

	static string Look(string name) {
		return Find(name).renderer.material.mainTexture.name;
	}

	static List<GameObject> Boxes() {
		return Player.Objects.Where(go => go.tag == "Box" && go.activeInHierarchy).ToList();
	}

	// From the menu into the game, help closed, every box of one colour.
	GameController EnterGame(int type) {
		// The first wait covers the loading screen and the end-of-frame level load. The second
		// lets the help screen close before any tap.
		Do("click PlayButton", "wait 0.5", "click CloseButton", "wait 0.2");
		GameController game = Find("GameController").GetComponent<GameController>();
		game.m_minType = game.m_maxType = type;
		return game;
	}

	// Clears the first row (49 points), then rows drop every second until one reaches the top.
	void PlayToGameOver() {
		GameController game = EnterGame(0);
		Do("wait 3", "click Box0", "wait 3");
		// Shortening the row interval only after the first clear keeps that 49-point score, the
		// square of the seven cleared boxes, as the game's final result.
		game.m_durationForNewRow = 1f;
		Do("wait 14");
	}

	[Fact]
	public void PlayShowsTheLoadingScreenThenTheGameWithItsHelp() {
		Start();
		// Application.LoadLevel only takes effect at the end of a frame, so right after the click
		// the menu scene still shows its loading text.
		Do("click PlayButton");
		Assert.NotNull(Find("LoadingText"));
		Do("wait 0.5");
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.NotNull(Find("HelpText"));
	}

	[Fact]
	public void HelpPausesTheMenuUntilClosedOrBack() {
		Start();
		// With help open, the PlayButton click starts nothing, so no loading text appears.
		Do("click HelpButton", "click PlayButton", "wait 0.5");
		Assert.Null(Find("LoadingText"));
		Do("click CloseButton", "wait 0.2", "click HelpButton", "key escape", "wait 0.2");
		Assert.Null(Find("HelpText"));
		Assert.Null(Find("RatingScreen"));
		Do("click PlayButton");
		Assert.NotNull(Find("LoadingText"));
	}

	[Fact]
	public void SoundButtonsToggleSoundAndMusicAndTheSettingOutlivesARestart() {
		Start();
		Do("click SoundButton");
		Assert.Equal("SoundOff", Look("SoundButton"));
		Assert.Equal("audio stops: MenuMusic", Out.Last());
		// The second Start reads the sound setting back from the prefs file in m_folder.
		Start();
		Assert.Equal("SoundOff", Look("SoundButton"));
		Do("click PlayButton", "wait 0.5", "click CloseButton");
		Assert.Contains("audio stops: GameMusic", Out);
		Do("click PauseButton", "wait 0.1", "click SoundButton");
		Assert.Equal("SoundOn", Look("SoundButton"));
		Assert.Equal("audio plays: GameMusic", Out.Last());
	}

	[Fact]
	public void TappingAGroupClearsItAndScoresTheSquareOfItsSize() {
		Start();
		GameController game = EnterGame(0);
		Do("wait 3");
		Assert.Equal(7, Boxes().Count);
		Do("click Box3", "wait 3");
		Assert.Empty(Boxes());
		Assert.Equal("49", Text("Score"));
		// A tap while a row falls (here from high above) is ignored: the boxes it would clear or move stay until the row lands.
		game.m_durationForSpecialPower = 1000f;
		NextRow();
		Tap("LightningBox");
		game.m_minType = game.m_maxType = 1;
		game.m_startYPosition = 40f;
		RowFalls();
		Tap("RedBox");
		Do("wait 2");
		// Thirteen boxes are the six left after the lightning emptied its one-box column, plus the
		// seven red boxes that landed. The score gains 1², from 49 to 50.
		Assert.Equal(13, Boxes().Count);
		Assert.Equal("50", Text("Score"));
	}

	[Fact]
	public void ABoxInTheSecondToTopRowBlinksTheLightAndSoundsTheAlarmUntilCleared() {
		Start();
		GameController game = EnterGame(0);
		game.m_durationForNewRow = 1f;
		// At 30 frames a second this is 288 frames, enough for rows to stack into the
		// second-to-top row. The light is then sampled again 3 frames later to see it change.
		Do("wait 9.6");
		Assert.Contains("audio plays: Alarm", Out);
		float intensity = game.m_directionalLight.intensity;
		Do("wait 0.1");
		Assert.NotEqual(intensity, game.m_directionalLight.intensity);
		Do("click Box0", "wait 4");
		Assert.Contains("audio stops: Alarm", Out);
		Assert.Equal(0.5f, game.m_directionalLight.intensity);
	}

	[Fact]
	public void ABoxInTheTopRowEndsTheGameAndOpensTheLeaderboardWithTheScore() {
		Start();
		PlayToGameOver();
		Assert.True(Out.IndexOf("sound: FinalBlast") < Out.IndexOf("level loaded: Leaderboard"));
		Assert.Equal("49", Text("Score1"));
	}

	[Fact]
	public void ANewHighScoreTakesTheTypedNameAndIsKeptAcrossRunsAsTheBestScore() {
		Start();
		PlayToGameOver();
		Assert.Contains("keyboard opens: Your Name", Out);
		// Player.Type fills the open keyboard, marks it done and runs one frame, so the name is on
		// screen straight after the command.
		Do("type Ann");
		Assert.Equal("Ann", Text("Name1"));
		float alpha = Find("Name1").renderer.material.color.a;
		Do("wait 0.1");
		Assert.NotEqual(alpha, Find("Name1").renderer.material.color.a);
		Start();
		Do("click LeaderboardButton", "wait 0.2");
		Assert.Equal("Ann", Text("Name1"));
		Assert.Equal("49", Text("Score1"));
		Do("click MenuButton", "wait 0.2", "click PlayButton", "wait 0.5");
		Assert.Equal("49", Text("BestScore"));
	}

	[Fact]
	public void TheLeaderboardMovesOnAfterTheInterstitialAndHidesReplayFromTheMenu() {
		Start(true);
		// Program.Click refuses a target beyond Scenes.HalfWidth or HalfHeight and prints that it
		// is off the screen, so that message proves the replay button was moved out of view.
		Do("key escape", "wait 0.2", "click LeaderboardButton", "wait 0.2", "click ReplayButton");
		Assert.Equal("ReplayButton is off the screen", Out.Last());
		Do("click MenuButton", "wait 0.5");
		Assert.Equal("Leaderboard", Application.loadedLevelName);
		Assert.NotNull(Find("FullScreenAdImage"));
		Do("key escape", "wait 0.2");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void PauseStopsTheGameUntilContinueOrBackAndItsMenuButtonLeaves() {
		Start();
		EnterGame(0);
		Do("click PauseButton", "wait 4");
		Assert.Empty(Boxes());
		Do("click ContinueButton", "wait 3");
		Assert.Equal(7, Boxes().Count);
		Do("click PauseButton", "key escape", "wait 0.1");
		Assert.Null(Find("PauseScreen"));
		Assert.Null(Find("RatingScreen"));
		Do("click PauseButton", "click MenuButton", "wait 0.1");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void TheBackKeyOpensTheExitDialogWithFeaturedAppsReviewAndQuit() {
		Start(true);
		Do("key escape", "wait 0.2", "key escape", "wait 0.1");
		string[] titles = { Text("FeaturedAppTitle1"), Text("FeaturedAppTitle2"), Text("FeaturedAppTitle3") };
		// The three titles are compared after sorting, so the order the dialog picks does not
		// matter. Long titles end in "..".
		Assert.Equal(new[] { "Marble Maze Adventure", "Sudoku", "Super Space Shooter .." }, titles.OrderBy(t => t));
		Assert.Contains("Fly through the galaxy and blas..", new[] { 1, 2, 3 }.Select(i => Text("FeaturedAppDescription" + i)));
		Do("click FeaturedApp1");
		Assert.Equal("open URL: " + Links[Look("FeaturedAppImage1")], Out.Last());
		Do("click ReviewButton", "wait 0.2");
		Assert.Equal("open URL: " + Utilities.m_RATING_URL, Out.Last());
		Assert.Null(Find("RatingScreen"));
		// Quitting calls OnApplicationQuit on every awake script, which is where the session-end
		// log comes from.
		Do("click PlayButton", "wait 0.5", "click CloseButton", "wait 0.2", "key escape", "wait 0.1", "click QuitButton");
		Assert.True(Player.Quitting);
		Assert.Contains(Out, line => line.StartsWith("log: Session ended"));
	}

	[Fact]
	public void MoreFreeAppsOpensTheMakersPage() {
		Start();
		Do("click MoreFreeAppsButton");
		Assert.Equal("open URL: " + Utilities.m_MORE_APPS_URL, Out.Last());
	}

	[Fact]
	public void TheAdsBarShowsTheIconsThatLoadedWithCutTitlesAndOpensTheirLinks() {
		Start(true);
		Do("click FullScreenAdCloseButton", "wait 0.2");
		Assert.Equal(new[] { "icon1.png", "icon2.png", "icon3.png" }, new[] { Look("AppImage1"), Look("AppImage2"), Look("AppImage3") });
		Assert.Equal(new[] { "Sudoku", "Super Space..", "Marble Maze..", "" }, new[] { 1, 2, 3, 4 }.Select(i => Text("AppTitle" + i)));
		Assert.Null(Find("AppImage4"));
		Do("click AppImage2");
		Assert.Equal("open URL: " + Links["icon2.png"], Out.Last());
	}

	[Fact]
	public void TheAdTickerCyclesTheIconsEveryTwoSecondsAndOpensTheCurrentLink() {
		Start(true);
		Do("key escape", "wait 0.2", "click PlayButton", "wait 0.5");
		List<string> looks = new List<string>();
		for(int i = 0; i < 3; i++) {
			looks.Add(Look("AdTicker"));
			Do("wait 2");
		}
		Assert.Equal(Links.Keys.OrderBy(k => k), looks.OrderBy(k => k));
		Do("click AdTicker");
		Assert.Equal("open URL: " + Links[Look("AdTicker")], Out.Last());
	}

	[Fact]
	public void TheFullScreenAdShowsOnceOverThePausedMenuAndATapOpensItsApp() {
		Start(true);
		Assert.Equal("fullscreen1.png", Look("FullScreenAdImage"));
		Do("click HelpButton");
		Assert.Equal("open URL: " + Links["icon1.png"], Out.Last());
		Assert.Null(Find("FullScreenAdImage"));
		Assert.Null(Find("HelpScreen"));
		Do("wait 0.2", "click HelpButton", "click CloseButton", "wait 5");
		Assert.Null(Find("FullScreenAdImage"));
		Assert.Equal(1, Out.Count(line => line.StartsWith("open URL")));
	}

	[Fact]
	public void ChartboostShowsItsInterstitialWhenNoFullScreenImageLoadedAndCachesAgain() {
		Start(true, "file:///nonexistent/apps.txt");
		Assert.Contains("log: TGChartboost::Initialize: ", Out);
		Assert.Contains("Chartboost interstitial shown at Default", Out);
		// Two cache events: the first cache, and the re-cache after the first interstitial is
		// shown and closed.
		Assert.Equal(2, Out.Count(line => line == "log: TGChartboost::didCacheInterstitialEvent: Default"));
		Assert.Null(Find("AppImage1"));
		Do("click LeaderboardButton", "wait 0.2", "click MenuButton");
		Assert.Equal(2, Out.Count(line => line == "Chartboost interstitial shown at Default"));
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// The lightning box clears its column, columns close to the left, boxes fall, and a lone box is a wrong move.
	[Fact]
	public void TheBoardClearsColumnsClosesGapsDropsBoxesAndRefusesALoneBox() {
		Start();
		GameController game = EnterGame(0);
		game.m_durationForNewRow = 10f;
		game.m_durationForSpecialPower = 1000f;
		Do("wait 3");
		game.m_minType = game.m_maxType = 1;
		Do("wait 10");
		GameObject lightning = Boxes().Single(box => box.renderer.material.name == "LightningBox");
		game.m_minType = game.m_maxType = 0;
		// The lightning clears its two-box column, scoring 2² = 4, and leaves 12 boxes. The next
		// tap clears the six-box bottom group: 4 + 36 = 40.
		Do("click " + lightning.name, "wait 3");
		Assert.Equal("4", Text("Score"));
		Assert.Equal(12, Boxes().Count);
		Assert.All(Boxes(), box => Assert.True(box.transform.position.x < 1.5f));
		Do("click " + Boxes().First(box => box.transform.position.y < -2f).name, "wait 3");
		Assert.Equal("40", Text("Score"));
		Assert.All(Boxes(), box => Assert.Equal(-2.15f, box.transform.position.y, 3));
		// A lone box scores nothing and clears nothing, so the 13 boxes are the six left plus the
		// newly landed row of seven.
		Do("wait 4", "click Box20");
		Assert.Equal("sound: WrongMove", Out.Last());
		Assert.Equal("40", Text("Score"));
		Assert.Equal(13, Boxes().Count);
	}

	// Waits till the next row starts to fall.
	void RowFalls() {
		// Polls 3 frames at a time. If no row ever drops, this loop does not end.
		int drops = Out.Count(line => line == "sound: BringDown");
		while(Out.Count(line => line == "sound: BringDown") == drops) Do("wait 0.1");
	}

	// Lets the next row drop and land.
	void NextRow() {
		RowFalls();
		Do("wait 1");
	}

	void Tap(string material) {
		// Picks the first live box whose material has that name. The one-second wait lets the
		// clear and any falling finish.
		Do("click " + Boxes().First(box => box.renderer.material.name == material).name, "wait 1");
	}

	// A box's name moves with it: a group some of whose boxes fell into their cells is cleared whole.
	// Green falls into the red cells; the pool (first in, first out) brings red's boxes back to the thirteenth row, green.
	[Fact]
	public void AGroupWhoseBoxesFellIntoTheirCellsIsClearedWhole() {
		Start();
		GameController game = EnterGame(0);
		game.m_durationForNewRow = 4f;
		game.m_durationForSpecialPower = 1000f;
		// Rows keep coming and being tapped until a lightning box has been used ("sound:
		// Electric"), so the pool's reuse order is known.
		while(!Out.Contains("sound: Electric")) {
			NextRow();
			Tap(Boxes().Any(box => box.renderer.material.name == "LightningBox") ? "LightningBox" : "RedBox");
		}
		Tap("RedBox");
		Assert.Empty(Boxes());
		NextRow();
		game.m_minType = game.m_maxType = 1;
		NextRow();
		game.m_minType = game.m_maxType = 2;
		Tap("RedBox");
		for(int i = 0; i < 12; i++) {
			NextRow();
			Tap("BlueBox");
		}
		game.m_minType = game.m_maxType = 1;
		int score = int.Parse(Text("Score"));
		NextRow();
		Tap("GreenBox");
		// 196 is 14², so the one green tap clears fourteen boxes, including those that fell into
		// the cells.
		Assert.Equal(score + 196, int.Parse(Text("Score")));
		Assert.Empty(Boxes());
	}

	[Fact]
	public void ANewScoreTakesItsRankAndTheTableStaysAtTen() {
		// Seeds the table straight into this test's prefs file before the game starts: ranks 1 to
		// 10 hold 100 down to 10.
		Application.persistentDataPath = m_folder;
		for(int i = 0; i < 10; i++) {
			PreviewLabs.PlayerPrefs.SetString("TGHighScore" + i + "Name", "P" + i);
			PreviewLabs.PlayerPrefs.SetInt("TGHighScore" + i + "Score", 100 - 10 * i);
		}
		PreviewLabs.PlayerPrefs.Flush();
		Start();
		PlayToGameOver();
		// 49 goes in between 50 and 40 at rank 7. Ranks 5 to 10 then read 60, 50, 49, 40, 30, 20,
		// and the old 10 drops off.
		Assert.Equal(new[] { "60", "50", "49", "40", "30", "20" }, Enumerable.Range(5, 6).Select(i => Text("Score" + i)));
		Assert.Equal(20, PreviewLabs.PlayerPrefs.GetInt("TGHighScore9Score"));
		Assert.Null(PreviewLabs.PlayerPrefs.GetString("TGHighScore10Name"));
	}

	// Callers index 0..Count-1 and switch on 0..3: both ends are drawn.
	[Fact]
	public void RandomNumbersIncludeBothEnds() {
		// Random.Range with an int upper bound leaves that bound out, so RandomNumber passes max +
		// 1. Four hundred draws are expected to produce all four values.
		Assert.Equal(new[] { 0, 1, 2, 3 }, Enumerable.Range(0, 400).Select(i => TGUnityUtilities.RandomNumber(0, 3)).Distinct().OrderBy(n => n));
	}

	[Fact]
	public void WithoutTheAdsObjectTheExitDialogHidesItsAppsAndTheLeaderboardMovesOnAtOnce() {
		Start();
		Do("key escape", "wait 0.1");
		Assert.Null(Find("FeaturedApp1"));
		// Without the featured apps, the cancel button sits at y 1.5.
		Assert.Equal(1.5f, Find("CancelButton").transform.position.y, 3);
		Do("click CancelButton", "wait 0.2");
		Assert.Null(Find("RatingScreen"));
		Do("click LeaderboardButton", "wait 0.1", "click MenuButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}

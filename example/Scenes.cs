// The host's scenes: builds in code what the game's Unity scenes and prefabs hold for its scripts (the objects, tags,
// names and fields they use), with blank placeholder art: named materials, textures and clips.
// The camera looks along +z from z = -10 at a 6.4 x 9.6 screen; overlays stand nearer to it than the scene.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Program.Click refuses any object whose centre has x beyond ±3.2 or y beyond ±4.8, so clickable
/// objects here are placed inside these bounds.
/// </summary>
public static class Scenes {
	public const float HalfWidth = 3.2f;
	public const float HalfHeight = 4.8f;

	// Before the first scene: the ads object that lives across scenes (its list from stubs/ads/ unless another is named); then the menu.
	public static void Start(bool bWithAds, string appsListURL = null) {
		// Clears objects, timers, the ad cache and the prefs folder, so a second Start begins from
		// nothing rather than on top of the last run.
		Player.Reset();
		// Player.Frame calls this hook with the level name after destroying the old scene's root
		// objects, so each builder below only adds objects.
		Player.BuildScene = Build;
		if(bWithAds) {
			// At z -8 the ads lie in front of the scene (0) and the overlays (-5, -6); only their
			// close button and the camera are nearer.
			GameObject ads = Node("TGCustomAds", 0f, 0f, -8f, null);
			ads.tag = "TGCustomAds";
			TGCustomAds customAds = ads.AddComponent<TGCustomAds>();
			// The default is an absolute file: URI under the program's folder, because WWW here
			// reads only file: addresses.
			customAds.m_appsListURL = appsListURL ?? new Uri(Path.Combine(AppContext.BaseDirectory, "ads", "apps.txt")).AbsoluteUri;
			ads.AddComponent<TGChartboost>();
			TGFullScreenAdsController fullScreenAd = ads.AddComponent<TGFullScreenAdsController>();
			// The image covers the whole screen at z -8 and the close button sits at z -9 in its
			// top-right corner, so where they overlap Physics.Raycast picks the nearer close
			// button.
			fullScreenAd.m_image = Picture("FullScreenAdImage", 0f, 0f, -8f, 2f * HalfWidth, 2f * HalfHeight, ads);
			fullScreenAd.m_closeButton = Picture("FullScreenAdCloseButton", 2.8f, 4.4f, -9f, 0.6f, 0.6f, ads);
			// Hidden objects are skipped by the ray, so neither can be hit until
			// TGFullScreenAdsController.Show activates them.
			fullScreenAd.m_image.SetActive(false);
			fullScreenAd.m_closeButton.SetActive(false);
			customAds.m_fullScreenAdsController = fullScreenAd;
		}
		// LoadLevel only records the name; the Frame after it runs Awake and Start of the ads
		// scripts, then destroys root objects not kept on load and calls Build("Menu").
		Application.LoadLevel("Menu");
		Player.Frame();
	}

	/// <summary>
	/// Any other level name builds nothing, leaving only objects kept across loads.
	/// </summary>
	static void Build(string level) {
		if(level == "Menu") Menu();
		else if(level == "GamePlay") GamePlay();
		else if(level == "Leaderboard") Leaderboard();
	}

	static void Menu() {
		MainCamera();
		GameObject controller = Controller("MenuController");
		Audio(controller, "MenuMusic");
		MenuController menu = controller.AddComponent<MenuController>();
		menu.m_buttonAudioClip = Clip("ButtonClick");
		menu.m_helpScreenPrefab = HelpPrefab();
		menu.m_loadingScreenPrefab = LoadingPrefab();
		menu.m_ratingScreenPrefab = RatingPrefab();
		Text("Title", 0f, 3.2f, 0f, "RadialFlow", null);
		Button("PlayButton", 0f, 1.6f, 0f, null);
		Button("HelpButton", 0f, 0.8f, 0f, null);
		Button("LeaderboardButton", 0f, 0f, 0f, null);
		menu.m_soundButton = SoundButton(-1.6f, -1.2f, 0f, null);
		Button("MoreFreeAppsButton", 1.6f, -1.2f, 0f, null);
		// Children are placed in world coordinates and parented to the bar, so moving or
		// deactivating the bar carries all eighteen slots with it.
		GameObject bar = Node("AdsBar", 0f, -3.6f, 0f, null);
		TGAdsBarController adsBar = bar.AddComponent<TGAdsBarController>();
		// Nine slots 0.7 apart from x -2.8 to 2.8; each 0.6-wide image reaches at most x 3.1,
		// inside the 3.2 half width, with its title 0.5 below.
		adsBar.m_buttons = new GameObject[9];
		adsBar.m_titles = new TextMesh[9];
		for(int i = 0; i < 9; i++) {
			adsBar.m_buttons[i] = Button("AppImage" + (i + 1), -2.8f + 0.7f * i, -3.4f, 0f, bar, 0.6f, 0.6f);
			adsBar.m_titles[i] = Text("AppTitle" + (i + 1), -2.8f + 0.7f * i, -3.9f, 0f, "", bar);
		}
		menu.m_adsBarController = adsBar;
	}

	static void GamePlay() {
		Audio(MainCamera(), "Alarm");
		GameObject controller = Controller("GameController");
		Audio(controller, "GameMusic");
		GameController game = controller.AddComponent<GameController>();
		game.m_buttonAudioClip = Clip("ButtonClick");
		game.m_ratingScreenPrefab = RatingPrefab();
		game.m_pauseScreenPrefab = PausePrefab();
		game.m_helpPrefab = HelpPrefab();
		string[] colours = { "Red", "Green", "Blue", "Yellow", "Purple", "Lightning" };
		game.m_boxMaterials = new Material[colours.Length];
		// Six materials, the same count as BoxType's values, named RedBox to LightningBox; none
		// has a texture, so Program.Show prints the material name for a box using one.
		for(int i = 0; i < colours.Length; i++) game.m_boxMaterials[i] = new Material { name = colours[i] + "Box" };
		// m_startYPosition is read right after AddComponent, so it holds the GameController
		// field's initial value, before any Awake or Start has run.
		GameObject box = Picture("Box", 0f, game.m_startYPosition, -3f, 0.7f, 0.7f, null);
		box.tag = "Box";
		// Prefab takes the box out of Player.Objects, so it never updates or gets hit and serves
		// only as a template for Instantiate.
		game.m_boxPrefab = Player.Prefab(box);
		game.m_boxContainer = Node("Boxes", 0f, 0f, -3f, null);
		game.m_scoreTextMesh = Text("Score", -2.4f, 4.4f, 0f, "", null);
		game.m_bestScoreTextMesh = Text("BestScore", 2.4f, 4.4f, 0f, "", null);
		game.m_directionalLight = Node("DirectionalLight", 0f, 0f, 0f, null).AddComponent<Light>();
		// Zero size leaves the lightning without a collider, so clicks pass through it.
		game.m_lightningEmitter = Picture("Lightning", 0f, 0.65f, -4f, 0f, 0f, null);
		game.m_lightningEmitter.SetActive(false);
		// The corners sit at x ±3.5 and y ±5.5, just past the 3.2 and 4.8 half sizes, so they lie
		// off screen.
		game.m_topLeftEndPoint = new Vector3(-3.5f, 5.5f, 0f);
		game.m_topRightEndPoint = new Vector3(3.5f, 5.5f, 0f);
		game.m_bottomLeftEndPoint = new Vector3(-3.5f, -5.5f, 0f);
		game.m_bottomRightEndPoint = new Vector3(3.5f, -5.5f, 0f);
		game.m_rightMoveAudioClip = Clip("RightMove");
		game.m_rightMoveAudioClip1 = Clip("RightMove1");
		game.m_rightMoveAudioClip2 = Clip("RightMove2");
		game.m_wrongMoveAudioClip = Clip("WrongMove");
		game.m_bringCloseAudioClip = Clip("BringClose");
		game.m_bringDownAudioClip = Clip("BringDown");
		game.m_electricAudioClip = Clip("Electric");
		game.m_finalBlastAudioClip = Clip("FinalBlast");
		// At (2.6, -4.3) and 0.8 x 0.6, the pause button reaches x 3.0 and y -4.6, inside the
		// screen.
		Button("PauseButton", 2.6f, -4.3f, 0f, null, 0.8f, 0.6f);
		GameObject ticker = Picture("AdTicker", 0f, 4.4f, 0f, 1.2f, 0.6f, null);
		ticker.tag = "TGAdTicker";
		ticker.AddComponent<TGAdTicker>();
	}

	static void Leaderboard() {
		MainCamera();
		GameObject controller = Controller("LeaderboardController");
		LeaderboardController leaderboard = controller.AddComponent<LeaderboardController>();
		leaderboard.m_buttonAudioClip = Clip("ButtonClick");
		leaderboard.m_gameOverSoundAudioClip = Clip("GameOver");
		leaderboard.m_ratingScreenPrefab = RatingPrefab();
		leaderboard.m_title = Text("Title", 0f, 4f, 0f, "Leaderboard", null);
		// The name and score arrays are not created here, so the controller's fields must already
		// hold at least ten slots; rows step 0.6 down from y 3.2, putting row 10 at -2.2.
		for(int i = 0; i < 10; i++) {
			leaderboard.m_names[i] = Text("Name" + (i + 1), -1f, 3.2f - 0.6f * i, 0f, "", null);
			leaderboard.m_scores[i] = Text("Score" + (i + 1), 2f, 3.2f - 0.6f * i, 0f, "", null);
		}
		leaderboard.m_gameCenterButton = Button("GameCenterButton", 0f, -4.3f, 0f, null);
		Button("ReplayButton", -1.5f, -3.5f, 0f, null);
		Button("MenuButton", 1.5f, -3.5f, 0f, null);
	}

	/// <summary>
	/// Each call builds a new tree, so Menu and GamePlay hold separate help prefabs; at z -5 it
	/// stands in front of the scene's z 0 objects.
	/// </summary>
	static GameObject HelpPrefab() {
		GameObject help = Node("HelpScreen", 0f, 0f, -5f, null);
		help.AddComponent<HelpScreenController>().m_buttonAudioClip = Clip("ButtonClick");
		// With zero size the background has no collider, so a ray passes it and can reach a
		// collider behind.
		Picture("HelpBackground", 0f, 0f, -5f, 0f, 0f, help);
		Text("HelpText", 0f, 1f, -5f, "Tap two or more touching boxes of one colour to clear them. The lightning box clears its column. Keep the top row empty.", help);
		Button("CloseButton", 0f, -3f, -5f, help);
		return Player.Prefab(help);
	}

	static GameObject LoadingPrefab() {
		GameObject loading = Node("LoadingScreen", 0f, 0f, -5f, null);
		loading.AddComponent<LoadingScreenController>();
		Text("LoadingText", 0f, 0f, -5f, "Loading...", loading);
		return Player.Prefab(loading);
	}

	static GameObject PausePrefab() {
		GameObject pause = Node("PauseScreen", 0f, 0f, -5f, null);
		PauseScreenController controller = pause.AddComponent<PauseScreenController>();
		controller.m_buttonAudioClip = Clip("ButtonClick");
		Text("PausedText", 0f, 2f, -5f, "Paused", pause);
		Button("ContinueButton", 0f, 0.8f, -5f, pause);
		Button("MenuButton", 0f, 0f, -5f, pause);
		controller.m_soundButton = SoundButton(0f, -0.8f, -5f, pause);
		return Player.Prefab(pause);
	}

	// The exit dialog: three featured apps above, the question and its buttons below.
	static GameObject RatingPrefab() {
		// At z -6 the dialog lies in front of the -5 help and pause screens, so its buttons win
		// the ray where they overlap.
		GameObject root = Node("RatingScreen", 0f, 0f, -6f, null);
		RatingScreenController rating = root.AddComponent<RatingScreenController>();
		rating.m_appUX = Node("FeaturedApps", 0f, 1.6f, -6f, root);
		Text("FeaturedAppsText", 0f, 3.6f, -6f, "Featured apps", rating.m_appUX);
		rating.m_AppGOs = new RatingScreenFeaturedApp[3];
		for(int i = 0; i < 3; i++) {
			// Rows at y 2.6, 1.6 and 0.6; each 0.9-tall row spans 0.45 either side, leaving 0.1
			// between rows.
			float y = 2.6f - i;
			GameObject app = Button("FeaturedApp" + (i + 1), 0f, y, -6f, rating.m_appUX, 5.6f, 0.9f);
			RatingScreenFeaturedApp featured = app.AddComponent<RatingScreenFeaturedApp>();
			// Image and texts stand at z -6.1 with no colliders, so a tap on any of them hits the
			// row's own 5.6-wide button.
			featured.m_image = Picture("FeaturedAppImage" + (i + 1), -2.3f, y, -6.1f, 0f, 0f, app);
			featured.m_appTitle = Text("FeaturedAppTitle" + (i + 1), 0.4f, y + 0.2f, -6.1f, "", app);
			featured.m_appDescription = Text("FeaturedAppDescription" + (i + 1), 0.4f, y - 0.2f, -6.1f, "", app);
			rating.m_AppGOs[i] = featured;
		}
		rating.m_dialogUX = Node("Dialog", 0f, -1.5f, -6f, root);
		Text("DialogText", 0f, -1f, -6f, "Leave RadialFlow?", rating.m_dialogUX);
		rating.m_cancelButton = Button("CancelButton", -2f, -2f, -6f, rating.m_dialogUX);
		rating.m_quitButton = Button("QuitButton", 0f, -2f, -6f, rating.m_dialogUX);
		rating.m_reviewButton = Button("ReviewButton", 2f, -2f, -6f, rating.m_dialogUX);
		return Player.Prefab(root);
	}

	/// <summary>
	/// Camera.main finds this by its MainCamera tag, and ScreenPointToRay starts rays at its z of
	/// -10.
	/// </summary>
	static GameObject MainCamera() {
		GameObject camera = Node("MainCamera", 0f, 0f, -10f, null);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		return camera;
	}

	// A scene's controller, tagged with its name.
	static GameObject Controller(string name) {
		// Tag lookups skip inactive objects, so the controller is found by tag only while active.
		GameObject go = Node(name, 0f, 0f, 0f, null);
		go.tag = name;
		return go;
	}

	/// <summary>
	/// Coordinates are world ones: the position is set before parenting, and parenting does not
	/// move the object.
	/// </summary>
	static GameObject Node(string name, float x, float y, float z, GameObject parent) {
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		if(parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// A visible object; one with a size is also one the ray can hit.
	static GameObject Picture(string name, float x, float y, float z, float width, float height, GameObject parent) {
		GameObject go = Node(name, x, y, z, parent);
		// Material and texture both take the object's name, which Program.Show prints for it.
		go.AddComponent<Renderer>().material = new Material { name = name, mainTexture = new Texture2D { name = name } };
		// Zero width keeps scale 1 and adds no collider; otherwise the scale is the hit box, since
		// the ray tests position ± localScale/2.
		if(width > 0f) {
			go.transform.localScale = new Vector3(width, height, 1f);
			go.AddComponent<BoxCollider>();
		}
		return go;
	}

	static GameObject Button(string name, float x, float y, float z, GameObject parent, float width = 1.4f, float height = 0.5f) {
		GameObject go = Picture(name, x, y, z, width, height, parent);
		go.tag = "Button";
		ButtonState state = go.AddComponent<ButtonState>();
		// State 1 reuses the material's starting texture, so SetState(1) changes nothing visible;
		// the pressed texture is named after the button plus Pressed.
		state.m_texture1 = go.renderer.material.mainTexture;
		state.m_texture2 = new Texture2D { name = name + "Pressed" };
		return go;
	}

	// State 1 is sound off, state 2 sound on.
	static GameObject SoundButton(float x, float y, float z, GameObject parent) {
		// The material still shows the texture named SoundButton until ButtonState.SetState picks
		// SoundOff or SoundOn.
		GameObject go = Button("SoundButton", x, y, z, parent);
		go.GetComponent<ButtonState>().m_texture1 = new Texture2D { name = "SoundOff" };
		go.GetComponent<ButtonState>().m_texture2 = new Texture2D { name = "SoundOn" };
		return go;
	}

	static TextMesh Text(string name, float x, float y, float z, string text, GameObject parent) {
		GameObject go = Node(name, x, y, z, parent);
		// The enabled Renderer lets Program.Show list the text; with no collider a text is never
		// hit.
		go.AddComponent<Renderer>();
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static AudioClip Clip(string name) {
		// Each call makes a new clip; only its name is used, as AudioSource prints it.
		return new AudioClip { name = name };
	}

	static void Audio(GameObject go, string clip) {
		go.AddComponent<AudioSource>().clip = Clip(clip);
	}
}

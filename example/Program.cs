// The host example: does what the Unity player does for the scripts, from typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Scenes.Start(true);
		string line;
		while(!Player.Quitting && (line = Console.ReadLine()) != null) Run(line);
	}

	public static void Run(string line) {
		string[] words = line.Trim().Split(' ', 2);
		string argument = words.Length > 1 ? words[1].Trim() : "";
		float seconds;
		switch(words[0]) {
		case "click":
			Click(argument);
			break;
		case "key":
			if(argument == "escape") Player.Key(KeyCode.Escape);
			else if(argument == "menu") Player.Key(KeyCode.Menu);
			else Player.Print("keys: escape, menu");
			break;
		case "type":
			if(Player.Type(argument)) Player.Frame();
			else Player.Print("no keyboard is open");
			break;
		case "wait":
			if(!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Player.Print("wait SECONDS");
			for(int i = (int)Math.Round(seconds * 30f); i > 0 && !Player.Quitting; i--) Player.Frame();
			break;
		case "show":
			Show();
			break;
		case "quit":
			Application.Quit();
			break;
		case "":
			break;
		default:
			Player.Print("commands: click NAME, key escape|menu, type TEXT, wait SECONDS, show, quit");
			break;
		}
	}

	// The frontmost active object of that name.
	public static GameObject Find(string name) {
		return Player.Objects.Where(go => go.name == name && go.activeInHierarchy).OrderBy(go => go.transform.position.z).FirstOrDefault();
	}

	// Press and release at the object's place, in two frames; refused when it is not there or off the camera's view.
	static void Click(string name) {
		GameObject go = Find(name);
		if(go == null) {
			Player.Print("no " + name + " to click");
			return;
		}
		Vector3 p = go.transform.position;
		if(Math.Abs(p.x) > Scenes.HalfWidth || Math.Abs(p.y) > Scenes.HalfHeight) {
			Player.Print(name + " is off the screen");
			return;
		}
		Player.Mouse(p, true);
		Player.Mouse(p, false);
	}

	// The level, then each visible object: name, position, and its text or texture (else material).
	static void Show() {
		Player.Print("level " + Application.loadedLevelName);
		foreach(GameObject go in Player.Objects.Where(o => o.activeInHierarchy)) {
			Light light = go.GetComponent<Light>();
			if(light != null) Player.Print(go.name + " intensity " + light.intensity.ToString("0.##", CultureInfo.InvariantCulture));
			Renderer r = go.renderer;
			if(r == null || !r.enabled) continue;
			TextMesh text = go.GetComponent<TextMesh>();
			string look = text != null ? "\"" + text.text + "\"" : r.material.mainTexture != null ? r.material.mainTexture.name : r.material.name;
			Player.Print(go.name + " " + go.transform.position + " " + look);
		}
	}
}

// The start: Unity's part. It builds the scene in code (no scene file is written) and runs frames at 60 a second
// on commands read from standard input: tap, wait S, esc, or the name of a menu button (startmenu, SoundSwitch, ...).
using System;
using System.Globalization;
using UnityEngine;

public static class Program {
	public static GameController game;

	/// <summary>
	/// Sets the object's own active flag before parenting it; an inactive parent still leaves the
	/// child inactive in the hierarchy.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, bool active = true) {
		var g = new GameObject(name);
		g.SetActive(active);
		if(parent != null) g.transform.parent = parent.transform;
		return g;
	}

	/// <summary>
	/// The box has zero depth, since overlap is tested in x and y only.
	/// </summary>
	static GameObject Box(GameObject g, float width, float height) {
		g.AddComponent<BoxCollider>().size = new Vector3(width, height, 0);
		return g;
	}

	static T With<T>(string name, GameObject parent = null) where T : Component, new() {
		return Make(name, parent).AddComponent<T>();
	}

	public static void Load() {
		Physics.gravity = new Vector3(0, -600, 0);
		var cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// A child of the camera, so it moves with it: its world y is always the camera's y minus
		// 530, and the bird touching it ends the game.
		var zone = Box(Make("EnemyRecyle", cam), 2000, 100);
		zone.tag = "EnemyRecyle";
		zone.transform.localPosition = new Vector3(0, -530, 0);
		cam.transform.position = new Vector3(0, 0, -10);

		// Made inactive, so its scripts get Awake now but OnEnable only once something activates
		// the scene.
		var scene = Make("GameScene", null, false);
		var main = scene.AddComponent<MainGameController>();
		main.CameraOb = cam;
		main.GameBG = Make("GameBG", scene);
		main.ScoreOb = Make("ScoreOb", scene);
		main.BirdClip = new AudioClip { name = "bird" };
		main.Bird = Box(Make("Bird", scene), 60, 60);
		main.Bird.AddComponent<Rigidbody>();
		main.Bird.AddComponent<tk2dSpriteAnimator>();
		main.Bird.AddComponent<BirdController>();
		// Unparented and inactive, so no frame updates it, and Rows, which lists only live
		// objects, never counts it.
		main.enemy = Box(Make("Enemy", null, false), 2000, 10).AddComponent<Enemy>();
		main.enemy.Arrow = Box(With<tk2dSprite>("Arrow", main.enemy.gameObject).gameObject, 200, 40);
		main.enemy.Arrow.tag = "Arrow";
		main.enemy.left = Make("left", main.enemy.gameObject);
		main.enemy.right = Make("right", main.enemy.gameObject);

		// AddComponent sends Awake before the fields below are set; they are all in place by
		// Start, which the RunFrame at the end sends.
		game = Make("GameController").AddComponent<GameController>();
		game.GameScene = scene;
		game.CameraOb = cam;
		game.StartScene = Make("StartScene");
		game.EndScene = Make("EndScene", null, false);
		game.White = Make("White");
		game.Red = Make("Red");
		game.Green = Make("Green");
		game.RBG = Make("RBG", game.EndScene, false);
		game.SHARE = Make("SHARE", game.EndScene, false);
		game.Music1 = With<tk2dSlicedSprite>("Music1", game.StartScene).gameObject;
		game.Music2 = With<tk2dSlicedSprite>("Music2", game.EndScene).gameObject;
		game.ScoreText = With<TextMesh>("ScoreText", main.ScoreOb).gameObject;
		game.HighScore = With<tk2dTextMesh>("HighScore", game.EndScene);
		game._Score = With<tk2dTextMesh>("_Score", main.ScoreOb);
		game.BGM = new AudioClip { name = "bgm" };
		Application.RunFrame(KeyCode.None);
	}

	public static Enemy[] Rows() {
		return GameObject.Live<Enemy>().ToArray();
	}

	/// <summary>
	/// Space-separated fields in a fixed order that tests read by position: screen at 0, score at
	/// 2, best at 4, music sprite at 8, share at 10 and rows at 12.
	/// </summary>
	public static string Status() {
		string screen = game.StartScene.activeSelf ? "start" : game.GameScene.activeSelf ? "game" : game.EndScene.activeSelf ? "end" : "-";
		return screen + " score " + BirdController._score + " best " + game.HighScore.text + " bird " + Math.Round(game.GameScene.GetComponent<MainGameController>().Bird.transform.position.y)
			+ " music " + game.Music1.GetComponent<tk2dSlicedSprite>().spriteName + " share " + game.SHARE.activeSelf + " rows " + Rows().Length;
	}

	// Runs one command; false once the game has quit.
	public static bool Do(string command) {
		var w = command.Trim().Split(' ');
		if(w[0] == "tap") return Application.RunFrame(KeyCode.Mouse0);
		if(w[0] == "esc") return Application.RunFrame(KeyCode.Escape);
		if(w[0] != "wait") {
			// Any other word goes as a message to the GameController object's scripts; a word that
			// no method takes does nothing.
			game.gameObject.SendMessage(w[0]);
			return true;
		}
		bool on = true;
		// Runs round(S × 60) frames, so wait 0.3 gives 18 and wait 0.02 gives 1; it stops early
		// once a frame reports quit.
		for(int i = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60); i > 0 && on; i--) on = Application.RunFrame(KeyCode.None);
		return on;
	}

	public static void Main() {
		Load();
		string line;
		do Console.WriteLine(Status());
		while((line = Console.ReadLine()) != null && Do(line));
	}
}

/*
 * Drives the game through Program's commands under xUnit, one test at a time, since all tests
 * share one prefs file and Console output. Each public test first calls Elsewhere, which wipes the
 * prefs file and reruns that test in a fresh load of the game. That fresh load starts with new
 * statics such as BirdController._score and the PlayerPrefs cache. A Restart inside a test then
 * starts another load on the same file, so saved values carry over as across a program restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	static string prefs = Path.Combine(Path.GetTempPath(), "turkey-tests.prefs");

	/// <summary>
	/// This must run before anything touches PlayerPrefs, whose static initializer reads the
	/// variable once per load of the game.
	/// </summary>
	static GameTests() { Environment.SetEnvironmentVariable("PLAYERPREFS", prefs); }

	class Fresh : AssemblyLoadContext {
		public Fresh() : base("restart") {}
		protected override Assembly Load(AssemblyName n) {
			// Only Game and Tests are loaded anew; returning null lets every other assembly, xUnit
			// among them, resolve from the default context.
			return n.Name == "Game" || n.Name == "Tests" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, n.Name + ".dll")) : null;
		}
	}

	// Runs a test method in a new load of the game, as a new start of the program: new statics, the saved prefs kept.
	static void Restart(string test) {
		// The test assembly reloaded here finds Game through Fresh.Load, so it gets its own copy
		// with new statics.
		var t = new Fresh().LoadFromAssemblyPath(typeof(GameTests).Assembly.Location).GetType(nameof(GameTests));
		// Private methods are found too, for the second halves run after a restart; the inner
		// exception is rethrown with its stack so the runner reports the failed assertion.
		try { t.GetMethod(test, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(t), null); }
		catch(TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
	}

	// In the runner's own load: wipes the saved prefs and runs the test in a new start instead.
	static bool Elsewhere([CallerMemberName] string test = null) {
		// Inside a restarted load this returns false and the test body runs; a Restart from there
		// leaves the prefs file as it is.
		if(AssemblyLoadContext.GetLoadContext(typeof(GameTests).Assembly).Name == "restart") return false;
		File.Delete(prefs);
		Restart(test);
		return true;
	}

	static void Do(params string[] commands) { foreach(var c in commands) Program.Do(c); }
	static string Status(int field) { return Program.Status().Split(' ')[field]; }
	static GameObject Bird() { return Program.game.GameScene.GetComponent<MainGameController>().Bird; }
	static AudioSource Bgm() { return BackgroundMusicController.Instance.GetComponent<AudioSource>(); }
	static AudioSource Fx() { return EffectMusicController.Instance.GetComponent<AudioSource>(); }
	static StringWriter Output() { var o = new StringWriter(); Console.SetOut(o); return o; }

	// A game from the menu, with the forks and knives stopped out of the turkey's way.
	static void Play() {
		Program.Load();
		Do("startmenu", "wait 1");
		Enemy.speed = 0;
		// Each arrow's 200-wide box at x 320 spans 220 to 420, clear of the bird's 60-wide box at
		// x 0, and with speed 0 it stays there.
		foreach(var r in Program.Rows()) r.Arrow.transform.position = new Vector3(320, r.transform.position.y, 0);
	}

	/// <summary>
	/// Each flap is one tapped frame followed by 18 frames of waiting.
	/// </summary>
	static void Flap(int taps) { for(int i = 0; i < taps; i++) Do("tap", "wait 0.3"); }

	// Passes the first row, then falls below the screen: a new best, on the end screen.
	static void EndWithBest() {
		Play();
		Flap(3);
		// Three seconds of falling take the bird into the EnemyRecyle zone; with the prefs wiped,
		// the score of 1 beats the best of 0.
		Do("wait 3");
		Assert.StartsWith("end score 1 best 1 ", Program.Status());
	}

	[Fact]
	public void MenuPlaysMusicAndShowsItsIcon() {
		if(Elsewhere()) return;
		Program.Load();
		// Music icon 4 goes with sound on and 3 with sound off, as the switch test shows.
		Assert.Equal((60, "start", "4"), (Application.targetFrameRate, Status(0), Status(8)));
		Assert.Equal((Program.game.BGM, true, true, 0.5f), (Bgm().clip, Bgm().loop, Bgm().isPlaying, Bgm().volume));
	}

	[Fact]
	public void SoundSwitchTurnsMusicAndEffectsTogetherAndIsKept() {
		if(Elsewhere()) return;
		Program.Load();
		Do("SoundSwitch");
		Assert.Equal("button_click", Fx().clip.name);
		// SoundSwitch has saved sound off, and the new load reads that; this load's game is still
		// off, so a second switch turns it back on.
		Restart(nameof(SoundOffAfterRestart));
		Do("SoundSwitch");
		Assert.Equal((0.5f, 0.5f, "4"), (Bgm().volume, Fx().volume, Status(8)));
	}

	void SoundOffAfterRestart() {
		Program.Load();
		Assert.Equal((0f, 0f, "3"), (Bgm().volume, Fx().volume, Status(8)));
	}

	[Fact]
	public void StartMenuShowsTheGameWithFiveRows() {
		if(Elsewhere()) return;
		Program.Load();
		Do("startmenu", "wait 0.4");
		Assert.Equal("start", Status(0));
		Do("wait 0.8");
		Assert.Equal("game score 0 best 0 bird 0 music 4 share False rows 5", Program.Status());
		var ys = Program.Rows().Select(r => r.transform.position.y).OrderBy(y => y).ToArray();
		Assert.Equal(350, ys[0]);
		// The lowest row is at y 350, and each next row is 350 to 500 above the one below.
		Assert.All(ys.Zip(ys.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 350, 500));
		var text = Program.game.ScoreText.GetComponent<TextMesh>();
		Assert.Equal((5f, 100f, 50), (Program.game.Green.transform.localScale.x, text.characterSize, text.fontSize));
	}

	[Fact]
	public void RowsSpreadWiderFromTheFifthGame() {
		if(Elsewhere()) return;
		Program.Load();
		for(int game = 1; game <= 50; game++) {
			foreach(var r in Program.Rows()) r.Recycle();
			Program.game.GameScene.SetActive(false);
			Program.game.GameScene.SetActive(true);
			// Recycling every row and toggling the scene starts a new game, and count runs from 1
			// to 5 and begins again: game 7 gives (7 - 1) % 5 + 1 = 2. On games 5, 10 and so on,
			// the smallest gap rises to 370.
			Assert.Equal((game - 1) % 5 + 1, MainGameController.count);
			var ys = Program.Rows().Select(r => r.transform.position.y).OrderBy(y => y).ToArray();
			Assert.All(ys.Zip(ys.Skip(1), (a, b) => b - a), d => Assert.InRange(d, game % 5 == 0 ? 370 : 350, 500));
		}
	}

	[Fact]
	public void TapFlapsAndTheCameraFollows() {
		if(Elsewhere()) return;
		Play();
		Assert.False(Bird().rigidbody.useGravity);
		Do("tap");
		var anim = Bird().GetComponent<tk2dSpriteAnimator>();
		Assert.Equal((true, 490f, "Clip1", true), (Bird().rigidbody.useGravity, Bird().rigidbody.velocity.y, anim.clip, anim.playing));
		Assert.Equal(("bird", 0.5f), (Fx().clip.name, Fx().volume));
		Flap(3);
		Assert.InRange(Bird().transform.position.y - Program.game.CameraOb.transform.position.y, 200, 210);
	}

	[Fact]
	public void ForksAndKnivesSlideAndWrapAndRowsAreReplacedAbove() {
		if(Elsewhere()) return;
		Program.Load();
		Do("startmenu", "wait 0.5");
		foreach(var r in Program.Rows()) {
			Assert.InRange(r.Arrow.transform.position.x, -320, 320);
			r.Arrow.transform.position = new Vector3(0, r.transform.position.y, 0);
		}
		Do("wait 0.1");
		foreach(var r in Program.Rows()) {
			var s = r.Arrow.GetComponent<tk2dSprite>().spriteName;
			Assert.Contains(s.Replace(".1", ""), new[] { "叉", "刀" });
			// Six frames after being set at x 0, each fork or knife sits 20 to one side: names
			// ending in .1 at -20, the others at +20.
			Assert.Equal(s.EndsWith(".1") ? -20 : 20, r.Arrow.transform.position.x, 2);
		}
		var a = Program.Rows()[0].Arrow.transform;
		foreach(var edge in a.position.x > 0 ? new[] { 329, -329 } : new[] { -329, 329 }) {
			a.position = new Vector3(edge, a.position.y, 0);
			Do("wait 0.02");
			// Edge 329 gives -329 / 329 * 320 = -320 in integer division, so an arrow pushed just
			// past one side comes back at the other.
			Assert.Equal(-edge / 329 * 320, a.position.x);
			Enemy.speed = -200;
		}

		var rows = Program.Rows().OrderBy(r => r.transform.position.y).ToArray();
		// Moving the lowest row to the EnemyRecyle zone's height, with the camera at 0, gets it
		// replaced: there are still five rows, and the moved one is now 350 to 500 above the old
		// top row.
		rows[0].transform.position = new Vector3(0, -530, 0);
		Do("wait 0.05");
		Assert.Equal(5, Program.Rows().Length);
		Assert.InRange(rows[0].transform.position.y - rows[4].transform.position.y, 350, 500);
	}

	[Fact]
	public void PassingARowScoresOnceAKnifeEndsTheGameAndTapsAreIgnoredThen() {
		if(Elsewhere()) return;
		Play();
		Flap(3);
		Do("wait 1.3");
		Assert.InRange(Bird().transform.position.y, 0, 315);
		Flap(2);
		Assert.Equal("1", Status(2));
		var next = Program.Rows().OrderBy(r => r.transform.position.y).ElementAt(1);
		next.Arrow.transform.position = next.transform.position;
		Flap(3);
		Assert.True(BirdController.isover);
		var v = Bird().rigidbody.velocity.y;
		Do("tap");
		// After the end, a tap neither turns gravity back on nor changes the velocity.
		Assert.Equal((false, v), (Bird().rigidbody.useGravity, Bird().rigidbody.velocity.y));
		Do("wait 1");
		Assert.Equal(("end", "1", "0", 5f), (Status(0), Status(2), Status(12), Program.game.White.transform.localScale.x));
	}

	[Fact]
	public void ANewBestIsSavedAndKeptAcrossARestart() {
		if(Elsewhere()) return;
		Play();
		Flap(3);
		// The best, the in-game score text, the share flag and RBG all show the new best of 1.
		Assert.Equal(("1", "1", "True", true), (Status(4), Program.game._Score.text, Status(10), Program.game.RBG.activeSelf));
		Restart(nameof(BestKeptButNotBeatenByAnEqualScore));
	}

	void BestKeptButNotBeatenByAnEqualScore() {
		Play();
		Flap(3);
		// The best of 1 is read back from the prefs file, and equalling it shows no share panel.
		Assert.Equal(("1", "1", "False"), (Status(2), Status(4), Status(10)));
	}

	[Fact]
	public void BackToMenuWaitsForTheSharePanel() {
		if(Elsewhere()) return;
		EndWithBest();
		// backmenu has no effect on the end screen until quit has been sent.
		Do("backmenu", "wait 1");
		Assert.Equal("end", Status(0));
		Do("quit", "backmenu", "wait 1");
		Assert.Equal("start", Status(0));
		// Wiped again so that the second half also ends with a new best.
		File.Delete(prefs);
		Restart(nameof(PlayAgainWaitsForTheSharePanel));
	}

	void PlayAgainWaitsForTheSharePanel() {
		EndWithBest();
		Do("restartmenu", "wait 1");
		Assert.Equal("end", Status(0));
		Do("quit", "restartmenu", "wait 1");
		Assert.Equal("game score 0 best 1 bird 0 music 4 share False rows 5", Program.Status());
		Assert.Equal(0, Program.game.CameraOb.transform.position.y);
	}

	[Fact]
	public void ShareHidesThePanelAndHandsOnTheBestWithItsFigure() {
		if(Elsewhere()) return;
		EndWithBest();
		foreach(var (best, beats) in new[] { (1, 1), (3, 8), (4, 9), (5, 35), (15, 45), (16, 56), (59, 99), (60, 99) }) {
			// Stored straight to the prefs file; each pair gives the best and the percent that the
			// shared text must quote.
			PlayerPrefs.SetInt("13842_HighScore", best);
			var o = Output();
			Do("ShareButton");
			Assert.Contains(best + "层障碍，超过了全宇宙" + beats + "%", o.ToString());
			Assert.Equal("False", Status(10));
		}
	}

	[Fact]
	public void FeedBackCallsTheService() {
		if(Elsewhere()) return;
		Program.Load();
		var o = Output();
		Do("FeedBack");
		Assert.Equal("feedback", o.ToString().Trim());
	}

	[Fact]
	public void EscapeQuits() {
		if(Elsewhere()) return;
		Program.Load();
		Assert.True(Program.Do("wait 0.1"));
		Assert.False(Program.Do("esc"));
	}

	[Fact]
	public void SettingsDefaultsAreSavedReviewTurnsOnOnceAndSavedOnesLoad() {
		if(Elsewhere()) return;
		var p = PlayerPrefsController.Instance;
		// With the prefs wiped, the controller starts at these defaults and saves them.
		Assert.Equal((AudioState.turnOn, AudioState.turnOn, ReviewState.Off), (p.bgMusicState, p.soundEffectState, p.reviewState));
		Assert.Equal((1, 1, true), (PlayerPrefs.GetInt("13842_Game_BGMusicState"), PlayerPrefs.GetInt("13842_Game_SoundEffectState"), PlayerPrefs.HasKey("13842_Game_ReviewState")));
		p.ChangeReviewState();
		p.ChangeReviewState();
		Assert.Equal((ReviewState.On, 1), (p.reviewState, PlayerPrefs.GetInt("13842_Game_ReviewState")));
		PlayerPrefs.SetInt("13842_Game_BGMusicState", 0);
		// Music is saved off, so the new load must read it back as turnOff while the other
		// settings keep their saved values.
		Restart(nameof(SavedSettingsLoad));
	}

	void SavedSettingsLoad() {
		var p = PlayerPrefsController.Instance;
		Assert.Equal((AudioState.turnOff, AudioState.turnOn, ReviewState.On), (p.bgMusicState, p.soundEffectState, p.reviewState));
	}
}

// The engine's part for the scripts in src/: builds the scene's objects from code (blank, named
// placeholder sprites and clips), loads the tile map from text, runs frames through the engine
// stand-in, feeds the keyboard and mouse from typed commands and tells what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

public class GameScene
{
	public const string SceneName = "Main";
	/// <summary>
	/// Run accepts a button command only when every name split on '+' is in this list, so "Up+Jump
	/// 5" is accepted and "Up+Fire" is reported as unknown.
	/// </summary>
	static readonly string[] buttons = { "Up", "Down", "Left", "Right", "Jump", "Submit", "Cancel" };

	public readonly MasterScript ms;
	public readonly CamScript cam;
	public readonly Camera camera;
	public readonly LevelMusic levelMusic;
	public readonly GameLiveDisplay lifeDisplay;
	public readonly EndgameScript endgame;
	public readonly CreditsScript credits;
	public readonly Dictionary<string, MenuObject> menus = new Dictionary<string, MenuObject>();
	public bool quit;
	readonly GameObject root;

	/// <summary>
	/// Map: one line a row of tiles, the first at y = 0 and each next one lower; cells are sprite
	/// ids (0 is empty) split by spaces, a trailing # marks the tile solid.
	/// </summary>
	public GameScene(string map)
	{
		SceneManager.LoadScene(SceneName);
		// Cleared so that the first Status lists only clips started by this scene, such as the
		// title music begun below.
		AudioSource.heard.Clear();
		// Application.Quit raises quitting, which sets quit; over then turns true and the Program
		// loop stops reading commands.
		Application.quitting += () => quit = true;
		root = new GameObject("Scene");
		// Make hangs every object it is given no parent for under root, so all of them stay
		// inactive in the hierarchy and AddComponent's Awake pass skips them until root is
		// activated at the end.
		root.SetActive(false);
		Transform prefabs = Make("Prefabs", null).transform;
		// Only this holder is inactive, and the templates under it keep activeSelf true; a clone
		// made by Instantiate has no parent, so it comes out active while its template stays
		// hidden from frames, FindObjectsOfType and Look.
		prefabs.gameObject.SetActive(false);
		// Map cell ids index this array, so an id of 128 or more throws IndexOutOfRangeException.
		Sprite[] sprites = Enumerable.Range(0, 128).Select(i => Blank<Sprite>("spr" + i)).ToArray();

		GameObject camObj = Make("Main Camera", null, 0, 0, -10);
		camera = camObj.AddComponent<Camera>();
		// Shows 16 tiles from top to bottom at z = 0.
		camera.fieldOfView = 2f * MathF.Atan(8f / 10f) * 180f / MathF.PI;
		cam = camObj.AddComponent<CamScript>();
		cam.gameOverFade = Draw(Make("Fade", camObj.transform, 0, 0, 1), Blank<Sprite>("fade"));
		cam.gameOverTF = Make("GameOverView", null, -40, -8, -10).transform;
		cam.gamewonTF = Make("WinView", null, -80, -8, -10).transform;
		// The four backgrounds are children of the camera at local z 20, so they move with it;
		// Status reports the name of the first one that is active.
		cam.bgObjHolders = Enumerable.Range(0, 4).Select(i => Draw(Make("Background" + i, camObj.transform, 0, 0, 20), Blank<Sprite>("background" + i)).gameObject).ToArray();
		GameObject musicObj = Make("Music", camObj.transform);
		AudioSource musicSource = musicObj.AddComponent<AudioSource>();
		levelMusic = cam.levelMusic = musicObj.AddComponent<LevelMusic>();
		// Index 0 is "title", which the music source loops from the start.
		levelMusic.music = new[] { "title", "band0", "band1", "band2", "band3" }.Select(Blank<AudioClip>).ToArray();
		musicSource.clip = levelMusic.music[0];
		musicSource.loop = true;
		musicSource.Play();

		ms = cam.ms = Make("Master", null).AddComponent<MasterScript>();
		ms.cam = cam;
		ms.tileMap = Make("Tilemap", null).AddComponent<Tilemap>();
		ms.spriteList = sprites;
		ms.sfxList = Enumerable.Range(0, 14).Select(i => Blank<AudioClip>("sfx" + i)).ToArray();
		ms.gameOverMusic = Blank<AudioClip>("gameover");
		ms.timeupMusic = Blank<AudioClip>("timeup");
		ms.bossIdleSprite = Blank<Sprite>("boss_idle");
		ms.bossSpewSprite = Blank<Sprite>("boss_spew");
		ms.bossDeadSprite = Blank<Sprite>("boss_dead");
		// A template is a renderer object under the inactive Prefabs holder, returned as its
		// GameObject for the script fields to keep.
		GameObject Prefab(string name, Sprite sprite) => Draw(Make(name, prefabs), sprite).gameObject;
		ms.lavaA_Prefab = Prefab("LavaA", sprites[38]);
		ms.lavaADeep_Prefab = Prefab("LavaADeep", sprites[42]);
		ms.lavaB_Prefab = Prefab("LavaB", sprites[54]);
		ms.lavaBDeep_Prefab = Prefab("LavaBDeep", sprites[58]);

		GameObject actorObj = Make("Actor", prefabs);
		Actor actor = actorObj.AddComponent<Actor>();
		actor.sr = actorObj.AddComponent<SpriteRenderer>();
		GameObject blade = Make("Blade", prefabs);
		BladeAnimator bladeAnim = blade.AddComponent<BladeAnimator>();
		// In the stub's linear curve the blade rises from 0 to 1 by time 0.25 and falls back to 0
		// at 0.6; for example, Evaluate(0.4) = 1 − 0.15/0.35 ≈ 0.571.
		bladeAnim.animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.6f, 0f));
		bladeAnim.bladeRenderer = Draw(Make("BladeSprite", blade.transform), Blank<Sprite>("blade"));
		bladeAnim.blade = bladeAnim.bladeRenderer.transform;
		actor.bladeAnimPrefab = blade;
		actor.skellyAnimPrefab = Prefab("SkeletonAnim", sprites[9]);
		actor.skellyAnimPrefab.AddComponent<Animator>();
		actor.ghostAnimPrefab = Prefab("GhostAnim", sprites[7]);
		actor.ghostAnimPrefab.AddComponent<Animator>();
		ms.actorPrefab = actorObj;

		// The HUD and lives are at local z 10, which is world z 0 while the camera is at −10;
		// there the half view is 8 high and 8·1280/720 ≈ 14.2 wide, so x = −12, x = 13 and y = 7
		// are on screen.
		ms.gameTimeAndScoreText = Make("HUD", camObj.transform, -12, 7, 10).AddComponent<TextMeshPro>();
		lifeDisplay = ms.lifeDisplay = Make("Lives", camObj.transform, 13, 7, 10).AddComponent<GameLiveDisplay>();
		lifeDisplay.lifeDisplayPrefab = Prefab("LifeIcon", sprites[52]);

		GameObject end = Make("Endgame", null);
		endgame = end.AddComponent<EndgameScript>();
		endgame.ms = ms;
		TextMeshPro Text(string name) => Make(name, end.transform).AddComponent<TextMeshPro>();
		// Each element is also stored in its own named field, and the array keeps the order
		// written here.
		endgame.endTMPros = new[]
		{
			endgame.gameOverText = Text("GameOverText"), endgame.timeText = Text("TimeText"), endgame.livesText = Text("LivesText"),
			endgame.scoreText = Text("ScoreText"), endgame.resultText = Text("ResultText"), endgame.resultTextB = Text("ResultTextB"),
		};

		GameObject creditsObj = Make("Credits", camObj.transform, 0, -10, 10);
		creditsObj.AddComponent<TextMeshPro>().text = "Credits\nThanks for playing!";
		credits = creditsObj.AddComponent<CreditsScript>();
		credits.speed = 0.1f;
		credits.maxY = 10f;

		Sprite highlight = Blank<Sprite>("highlight");
		// Shared by every Menu call, with each item one unit below the last and one spare unit
		// after each menu. Title items sit at y = 1, 0, −1 and −2, Pause at −4 and −5, and
		// Credits' Back at −7.
		float menuY = 1f;
		void Menu(string name, params (string label, string select, string cancel)[] items)
		{
			MenuObject above = null;
			foreach (var item in items)
			{
				MenuObject m = Make(item.label, camObj.transform, 0, menuY--, 10).AddComponent<MenuObject>();
				m.parentMenu = name;
				m.selectAction = item.select;
				m.cancelAction = item.cancel;
				// The item's own object carries the highlight renderer, so the item and its
				// highlight share a position.
				m.highlightSprites = new[] { Draw(m.gameObject, highlight) };
				m.mouseCollision = m.gameObject.AddComponent<Collider>();
				// It is 0.8 high, against 1 unit between items, so the boxes of neighbouring items
				// never overlap for a mouse ray.
				m.mouseCollision.size = new Vector3(8f, 0.8f, 1f);
				m.menuCam = camera;
				// The first item of each menu starts selected, and items link up and down to their
				// neighbours only, with no wrap from the last back to the first.
				m.selected = above == null;
				m.itemAbove = above;
				if (above != null)
				{
					above.itemBelow = m;
				}
				// Keys are item labels, so a later item with the same label would replace the
				// earlier entry.
				menus[item.label] = above = m;
			}
			menuY--;
		}
		Menu("Title", ("New Game", "NewGame", ""), ("Controls", "Controls", ""), ("Credits", "Credits", ""), ("Quit", "QuitGame", ""));
		Menu("Pause", ("Resume", "ResumeGame", "ResumeGame"), ("Back To Title", "BackToTitle", "ResumeGame"));
		Menu("Credits", ("Back", "QuitCredits", "QuitCredits"));

		var tiles = new Dictionary<(int, bool), PicoTile>();
		// Removing "\r" lets maps with Windows line ends parse, and empty entries are dropped so
		// runs of spaces count as one separator.
		string[] rows = map.Replace("\r", "").Split('\n');
		for (int y = 0; y < rows.Length; y++)
		{
			string[] cells = rows[y].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			for (int x = 0; x < cells.Length; x++)
			{
				// For example, "12#" gives (12, true) and "7" gives (7, false). A cell with no
				// digits, such as "#", throws FormatException.
				var key = (int.Parse(cells[x].TrimEnd('#')), cells[x].EndsWith("#"));
				// Both "0" and "0#" leave the cell empty.
				if (key.Item1 == 0)
				{
					continue;
				}
				// One tile object serves every cell with the same id and solid flag; its name
				// keeps the cell text, such as "tile12#".
				if (!tiles.TryGetValue(key, out PicoTile tile))
				{
					tiles[key] = tile = new PicoTile { name = "tile" + cells[x], sprite = sprites[key.Item1], pSpriteID = key.Item1 };
					tile.pFlags[0] = key.Item2;
				}
				// Row y becomes cell y = −y, so row 2 is stored at (x, −2).
				ms.tileMap.SetTile(new Vector3Int(x, -y, 0), tile);
			}
		}
		// As for a loaded scene, every Awake runs once all the fields are set.
		root.SetActive(true);
	}

	/// <summary>
	/// Turns true on Application.Quit, or once anything loads a scene under another name, which
	/// also destroys this scene's objects.
	/// </summary>
	public bool over => quit || SceneManager.loadedScene != SceneName;

	GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		var g = new GameObject(name);
		g.transform.parent = parent ?? root.transform;
		// Position is set after parenting, so it is relative to the parent; for top-level objects
		// the parent is root at the origin.
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static SpriteRenderer Draw(GameObject g, Sprite sprite)
	{
		SpriteRenderer r = g.AddComponent<SpriteRenderer>();
		r.sprite = sprite;
		return r;
	}

	/// <summary>
	/// The asset carries nothing but its name, which is what Status and Look print.
	/// </summary>
	static T Blank<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

	/// <summary>
	/// For example, 3.14159f prints as "3.14", with a dot whatever the machine's culture.
	/// </summary>
	static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);

	public void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Frame();
		}
	}

	void Hold(string[] keys, int frames)
	{
		// Keys go down before the frames run, so each one records the current frame and GetKeyDown
		// is true during the first of them; a key already held keeps its earlier press frame.
		Array.ForEach(keys, k => Input.SetKey(k, true));
		Frames(frames);
		Array.ForEach(keys, k => Input.SetKey(k, false));
	}

	/// <summary>
	/// Runs one command: BUTTON[+BUTTON...] [N], wait N, mouse X Y [click] or look. Returns what
	/// to print.
	/// </summary>
	public string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return null;
		}
		string[] held = words[0].Split('+');
		if (words[0] == "look")
		{
			return Look();
		}
		if (words[0] == "wait" && words.Length == 2)
		{
			Frames(int.Parse(words[1]));
		}
		else if (words[0] == "mouse" && words.Length >= 3)
		{
			Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
			// Without "click" an empty key set is held, which simply runs one frame with the mouse
			// at its new place.
			Hold(words.Length > 3 && words[3] == "click" ? new[] { "mouse 0" } : new string[0], 1);
		}
		else if (held.All(buttons.Contains))
		{
			// The extra frame lets scripts see the release; "Jump 3" holds Jump for 3 frames and
			// then runs 1 more, 4 in all.
			Hold(held, words.Length > 1 ? int.Parse(words[1]) : 1);
			Frames(1);
		}
		else
		{
			return "unknown command: " + line;
		}
		return Status();
	}

	public string Status()
	{
		// The '+' joins bind before the '?:', so a non-empty menu prints as its name, " > " and
		// the name of its selected item, or the name alone if no item of it is selected.
		string menu = MenuCollection.menuName == "" ? "-" : MenuCollection.menuName + " > "
			+ MenuCollection.menuObjects.FirstOrDefault(m => m.parentMenu == MenuCollection.menuName && m.selected)?.name;
		// Only enabled texts on active objects appear, with line breaks shown as " / ".
		var texts = UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Where(t => t.enabled).Select(t => t.name + ": " + t.text.Replace("\n", " / "));
		var music = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name + " " + F(a.volume));
		Actor player = ms.actors[ms.playerindex];
		Vector3 c = camera.transform.position;
		string heard = string.Join(" ", AudioSource.heard.Select(a => a.name));
		// Clearing after reading means each Status lists only the clips started since the previous
		// one.
		AudioSource.heard.Clear();
		return $"frame {Time.frameCount} | screen {ms.screen} | menu {menu} | paused {ms.paused} | text [{string.Join("; ", texts)}]"
			+ $" | lives shown {lifeDisplay.transform.childCount} | player {F(player.x)},{F(player.y)} | camera {F(c.x)},{F(c.y)}"
			+ $" | background {cam.bgObjHolders.FirstOrDefault(b => b.activeSelf)?.name} | music {string.Join(", ", music)}"
			+ $" | heard {heard} | scene {SceneManager.loadedScene}";
	}

	/// <summary>
	/// Every enabled sprite in the camera's view: its object's name, its sprite, its position.
	/// </summary>
	public string Look()
	{
		Vector3 c = camera.transform.position;
		// The ray through the bottom-left pixel gives the view's half width and height per unit of depth.
		Vector3 corner = camera.ScreenPointToRay(Vector3.zero).direction;
		var seen = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.enabled).Select(r => (r, p: r.transform.position))
			.Where(s => s.p.z > c.z && MathF.Abs(s.p.y - c.y) <= (s.p.z - c.z) * -corner.y / corner.z && MathF.Abs(s.p.x - c.x) <= (s.p.z - c.z) * -corner.x / corner.z);
		return string.Join("\n", seen.Select(s => $"{s.r.name} {s.r.sprite?.name} {F(s.p.x)},{F(s.p.y)}"));
	}
}

/*
 * Runs a tile-based platformer from one MonoBehaviour. On Awake it scans the tilemap, turns marker
 * tiles into Actor objects or lava prefabs, erases those tiles, and resets everything through
 * BeginGame. Each Update first advances the death and win transitions and the countdown timer,
 * then calls every actor's ActorUpdate unless the game is frozen. It then positions the actors and
 * picks each one's sprite from spriteList using its frame array. The string field screen ("title",
 * "game", "gameover") and the flags dead, won and gamefrozen decide which steps run. Other code
 * reaches this object through the static instance and the tile helpers mget, mfget and mset.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;

public class MasterScript : MonoBehaviour {
	public GameLiveDisplay lifeDisplay;

	public TextMeshPro gameTimeAndScoreText;
	public List<string> patrons;
	int patronindex = 0;
	public AudioClip[] sfxList;
	AudioSource audioSource;

	/// <summary>
	/// gametime is the countdown in seconds and drops by one each time framecount reaches 60.
	/// starttime restores it on a new game and also gives the elapsed time shown at game over.
	/// </summary>
	public float gametime = 600;
	public float starttime = 600;

	public bool paused = false;

	public int lives = 3;
	public int score = 0;
	/// <summary>
	/// Respawn point used by BeginGame(false). A new game sets it to the player's start position in
	/// InitActors.
	/// </summary>
	public float checkx = 0;
	public float checky = 0;

	public int framecount = 0;
	/// <summary>
	/// Counts down from 80 to 0 in DrawNow. drawgame reads it to flash the timer.
	/// </summary>
	public int titleflash = 10;

	/// <summary>
	/// Flips on every update, so bossupdate spawns spew only on every other update.
	/// </summary>
	public bool ticktock = false;
	/// <summary>
	/// Each entry is an index into spriteList. drawgame steps an actor's frame through the array it
	/// is given.
	/// </summary>
	public int[] idleanim = {1};
	public int[] runanim = {1,2,1,3};
	public int[] riseanim = {2};
	public int[] fallanim = {3};
	public int[] deadanim = {1,19};
	public int[] winanim = {53};
	public int[] batflap = {4,5,6};
	public int[] ghostanim = {7,8};
	public int[] skelwalk = {9,10,11};
	public int[] spikeranim = {34,35,36,36,36,36,36,37,34,33,33,33,33,33,33,33,33,33};
	public int[] blobblob = {26,27,26,28};
	public int[] lavaanim = {38,39,40,41,40,39};
	public int[] sludgeanim = {54,55,56,57,56,55};
	public int[] witchcast = {43,43,43,43,43,43,43,43,44,45,45,45,46,47};
	public int[] witchspell = {59,60,61,62};
	public int[] keyanim = {16};
	public int[] keywallanim = {119};
	public int[] checkstill = {48};
	public int[] checkanim = {48,49,50,51,50,49};
	public int[] lifeanim = {52};
	public int[] coinspin = {12,13,14,15};
	public int[] crownanim = {17};
	public int[] boneparticle1 = {20};
	public int[] boneparticle2 = {21};
	public int[] boneparticle3 = {22};
	public int[] bloodparticle = {23,24,25};
	public int[] blobsplat = {29,30,31};
	public int[] sludgebubble = {32};
	public int[] spewanim = {94,95,110,111};
	public int[] shellanim = {120,121,126,127};

	/// <summary>
	/// Counts from 8 down to 0, and actor frames advance only when it reaches 0. That is one step
	/// every 9 drawn frames.
	/// </summary>
	public int animcount = 0;

	public int playerindex;
	public List<Actor> actors = new List<Actor>();
	/// <summary>
	/// airebound actors are kept out of actors, so they are never updated or drawn here. InitActors
	/// only resets their positions.
	/// </summary>
	public List<Actor> rebounds = new List<Actor>();
	public Actor boss;
	/// <summary>
	/// X positions where a retreating boss stops in stage 2 or 3. They stay -1 unless SpawnActors
	/// finds tile 91 or 92.
	/// </summary>
	public float bossx_b = -1;
	public float bossx_c = -1;
	/// <summary>
	/// Target that bossupdate picks when mouthtime is 18. addparticle("spew") reads it to aim each
	/// particle.
	/// </summary>
	public float spewaimx = 0;
	public float spewaimy = 0;

	public CamScript cam;
	public Tilemap tileMap;
	public Sprite[] spriteList;

	AudioSource musicPlayer;
	public AudioClip titleMusic;
	public AudioClip startMusic;
	public AudioClip gameOverMusic;
	public AudioClip timeupMusic;

	public bool won;
	public bool dead;
	public bool gamefrozen;
	/// <summary>
	/// Grows by 0.5 per update after a death or win. Once it passes 50 (101 updates), UpdateNow
	/// acts on the outcome.
	/// </summary>
	public float transitiontime = 0;
	public string screen = "title";
	public float playtime = 0;
	public int level = 1;
	/// <summary>
	/// Lives and remaining time recorded at the moment the run ended.
	/// </summary>
	public int finallives = 0;
	public float finaltime = 0;

	public static MasterScript instance;

	public Transform[] deleteme;

	/// <summary>
	/// Starts a fresh game and silences music, since ID 17 clears the clip.
	/// </summary>
	public void NewGameFromMenu(){
		BeginGame();
		music(17);
	}

	/// <summary>
	/// ID 24 plays clip 13. Every other ID indexes sfxList directly, so it must be in range, and
	/// audioSource only exists once Awake has added it.
	/// </summary>
	public void sfx(int sfxID){
		if(sfxID == 24){
			sfxID = 13;
		}
		audioSource.PlayOneShot(sfxList[sfxID]);
	}

	/// <summary>
	/// Creates the music AudioSource the first time it is needed. IDs 0 and 17 stop and clear it,
	/// 18 and 19 play the game-over and time-up clips once, and any other ID just stops the current
	/// music.
	/// </summary>
	public void music(int musicID){
		if(musicPlayer == null){
			musicPlayer = gameObject.AddComponent<AudioSource>();
		}
		musicPlayer.spatialize = false;
		musicPlayer.Stop();
		if(musicID == 0){
			musicPlayer.clip = null;
			musicPlayer.loop = false;
			musicPlayer.Stop();
		}
		if(musicID == 17){
			musicPlayer.clip = null;
			musicPlayer.loop = false;
			musicPlayer.Stop();
		}
		if(musicID == 18){
			musicPlayer.clip = gameOverMusic;
			musicPlayer.loop = false;
			musicPlayer.Play();
		}
		if(musicID == 19){
			musicPlayer.clip = timeupMusic;
			musicPlayer.loop = false;
			musicPlayer.Play();
		}
	}

	/// <summary>
	/// Only clearing is supported. Any nonzero v logs an error and leaves the tile unchanged.
	/// </summary>
	public void mset(int x, int y, int v){
		if(v != 0){
			Debug.LogError("MSET OTHER THAN 0");
			return;
		}
		tileMap.SetTile(new Vector3Int(x,y,0),null);
	}

	/// <summary>
	/// Returns the PicoTile's sprite ID. An empty cell, or a tile that is not a PicoTile, gives -1.
	/// </summary>
	public int mget(int x, int y){
		PicoTile tile = tileMap.GetTile<PicoTile>(new Vector3Int(x,y,0));
		if(tile){
			return tile.pSpriteID;
		}
		return -1;
	}

	/// <summary>
	/// Returns false where there is no PicoTile. flagindex must fall within pFlags.
	/// </summary>
	public bool mfget(int x, int y, int flagindex){
		PicoTile tile = tileMap.GetTile<PicoTile>(new Vector3Int(x,y,0));
		if(tile){
			return tile.pFlags[flagindex];
		}
		return false;
	}

	/// <summary>
	/// Order matters here. BeginGame needs the actors that SpawnActors builds, and it sets screen
	/// to "game", so the title screen is set again afterwards. The reset level then plays behind
	/// the title screen with a scrolling camera.
	/// </summary>
	void Awake(){
		instance = this;
		SpawnActors();
		BeginGame();
		screen = "title";
		music(0);
		audioSource = cam.gameObject.AddComponent<AudioSource>();
		Application.targetFrameRate = 60;
	}

	/// <summary>
	/// With newgame true, it resets the score, timer, level and checkpoint and sets lives to 5,
	/// replacing the field's default of 3. With false, used for respawns, these are kept and
	/// InitActors places the player at the checkpoint.
	/// </summary>
	public void BeginGame(bool newgame = true){
		if(newgame){
			checkx = 0;
			checky = 0;
			lives = 5;
			score = 0;
			gametime = starttime;
			level = 1;
		}
		InitActors(newgame);
		cam.ResetCam();
		screen = "game";
		gamefrozen = false;
		dead = false;
		won = false;
		playtime = 0;
	}

	/// <summary>
	/// The guard stops several hits in one death from costing more than one life. UpdateNow later
	/// respawns the player or ends the game once lives is below 0. Starting from 5 lives, the sixth
	/// death ends the game.
	/// </summary>
	public void Die(){
		if(dead){
			return;
		}
		sfx(1);
		lives--;
		gamefrozen = true;
		actors[playerindex].anim = deadanim;
		transitiontime = 0;
		dead = true;
		finallives = lives;
		finaltime = gametime;
	}

	/// <summary>
	/// No life is lost. Once the transition delay passes, UpdateNow converts the remaining time and
	/// lives into score.
	/// </summary>
	public void Win(){
		if(won){
			return;
		}
		gamefrozen = true;
		won = true;
		actors[playerindex].anim = winanim;
		transitiontime = 0;
		finallives = lives;
		finaltime = gametime;
	}

	/// <summary>
	/// Shares the dead flag and transition with Die but keeps lives. Because gametime is then 0,
	/// UpdateNow goes to game over.
	/// </summary>
	public void Timeout(){
		if(dead){
			return;
		}
		sfx(7);
		gamefrozen = true;
		actors[playerindex].anim = deadanim;
		transitiontime = 0;
		dead = true;
		finallives = lives;
		finaltime = gametime;
	}

	/// <summary>
	/// Scans x from -4 to 160 and y from 0 down to -80, and the tile ID picks what to create. Every
	/// tile turned into an actor is erased except keyholes, and marker tiles 91, 92, 42 and 58 are
	/// erased directly. Tile 35 yields both a coin and a spiker on the same cell. Lava and sludge
	/// tiles get an actor and a prefab each.
	/// </summary>
	void SpawnActors(){
		for(int x = -4; x <= 160; x++){
			for(int y = 0; y >= -80; y--){
				switch(mget(x,y)){
					case 1:
						AddActor("player",x,y);
						// If several player tiles exist, the last one scanned becomes the player.
						playerindex = actors.Count-1;
					break;
					case 4:
						AddActor("bat",x,y);
					break;
					case 7:
						AddActor("ghost",x,y);
					break;
					case 9:
						AddActor("skeleton",x,y);
					break;
					case 12:
						AddActor("coin",x,y);
					break;
					case 16:
						AddActor("key",x,y);
					break;
					case 118:
						AddActor("keyhole",x,y);
					break;
					case 119:
						AddActor("keywall",x,y);
					break;
					case 90:
						AddActor("pewking",x,y);
					break;
					case 91:
						bossx_b = x+0.5f;
						mset(x,y,0);
					break;
					case 92:
						bossx_c = x+0.5f;
						mset(x,y,0);
					break;
					case 18:
						AddActor("airebound",x,y);
					break;
					case 33:
						AddActor("spiker",x,y);
					break;
					case 35:
						AddActor("coin",x,y);
						AddActor("spiker",x,y);
					break;
					case 34:
						AddActor("spikertop",x,y);
					break;
					case 26:
						AddActor("blob",x,y);
					break;
					case 38:
						AddActor("lava",x,y);
						AddLava(true,false,x,y);
					break;
					case 42:
						AddLava(true,true,x,y);
						mset(x,y,0);
					break;
					case 54:
						AddActor("sludgeb",x,y);
						AddLava(false,false,x,y);
					break;
					case 55:
						AddActor("sludge",x,y);
						AddLava(false,false,x,y);
					break;
					case 58:
						AddLava(false,true,x,y);
						mset(x,y,0);
					break;
					case 43:
						AddActor("witch",x,y);
					break;
					case 44:
						AddActor("witchf",x,y);
					break;
					case 48:
						AddActor("checkpoint",x,y);
					break;
					case 52:
						AddActor("life",x,y);
					break;
					case 17:
						AddActor("finish",x,y);
					break;
				}
			}
		}
	}

	/// <summary>
	/// typeA selects the set SpawnActors uses for lava tiles; false gives the sludge set. deep
	/// picks the deep variant.
	/// </summary>
	public void AddLava(bool typeA, bool deep, float x, float y){
		MakeAndPlace(typeA ? (deep ? lavaADeep_Prefab : lavaA_Prefab) : (deep ? lavaBDeep_Prefab : lavaB_Prefab),x,y);
	}

	/// <summary>
	/// Adding 0.5 centres the object in its cell.
	/// </summary>
	void MakeAndPlace(GameObject prefab, float x, float y){
		GameObject newthing = Instantiate(prefab);
		newthing.transform.position = new Vector3(x+0.5f,y+0.5f,0);
	}

	public GameObject lavaA_Prefab;
	public GameObject lavaADeep_Prefab;
	public GameObject lavaB_Prefab;
	public GameObject lavaBDeep_Prefab;
	public GameObject actorPrefab;
	public Sprite bossIdleSprite;
	public Sprite bossSpewSprite;
	public Sprite bossDeadSprite;

	/// <summary>
	/// Places the actor at its cell centre. starty is nudged up 0.01 for walkers and 0.1 for
	/// spikertop. Spikers get a child BladeAnimator, rotated 180 degrees for spikertop, while
	/// ghosts and skeletons get a child Animator. The tile under a keyhole is kept, and every other
	/// actor erases the cell at its rounded x and y.
	/// </summary>
	public void AddActor(string typ, float x, float y){
		GameObject newActor = Instantiate(actorPrefab);
		newActor.name = "Actor_"+typ;
		Actor newa = newActor.GetComponent<Actor>();
		newa.typ = typ;
		newa.startx = x+0.5f;
		newa.starty = y+0.5f;
		if(typ == "skeleton" || typ == "witch" ||
			typ == "witchf" || typ == "blob" || typ == "ghost"){
			newa.starty += 0.01f;
		}
		if(typ == "spiker" || typ == "spikertop"){
			GameObject newAnim = Instantiate(newa.bladeAnimPrefab);
			newAnim.transform.parent = newa.transform;
			newAnim.transform.localPosition = Vector3.zero;
			newAnim.transform.localEulerAngles = Vector3.zero;
			if(typ == "spikertop"){
				newa.starty += 0.1f;
				newAnim.transform.localEulerAngles = new Vector3(0f,0f,180f);
			}
			newa.bladeAnim = newAnim.GetComponent<BladeAnimator>();
		}
		if(typ == "ghost"){
			newa.ghostAnim = Instantiate(newa.ghostAnimPrefab).GetComponent<Animator>();
			newa.ghostAnim.transform.parent = newa.transform;
			newa.ghostAnim.transform.localPosition = Vector3.zero;
		}
		if(typ == "skeleton"){
			newa.skellyAnim = Instantiate(newa.skellyAnimPrefab).GetComponent<Animator>();
			newa.skellyAnim.transform.parent = newa.transform;
			newa.skellyAnim.transform.localPosition = Vector3.zero;
		}
		if(typ != "airebound"){
			actors.Add(newa);
		}
		if(typ == "airebound"){
			rebounds.Add(newa);
		}
		if(typ != "keyhole"){
			mset(Mathf.RoundToInt(x),Mathf.RoundToInt(y),0);
		}
	}

	/// <summary>
	/// Creates a "particle" actor with a random velocity and a random bone sprite, then lets the
	/// type override sprite, life and velocity. At the end, velocity is halved and life doubled.
	/// For blood, life starts in [8,14] and ends in [16,28]. Particles go into actors, so they
	/// update and draw like everything else, and InitActors sets their life to -1 on a reset.
	/// </summary>
	public void addparticle(string typ, float x, float y){
		GameObject newActor = Instantiate(actorPrefab);
		Actor newa = newActor.GetComponent<Actor>();
		newa.typ = "particle";
		newa.ptype = typ;
		newa.startx = x;
		newa.starty = y;
		newa.x = x;
		newa.y = y;
		newa.fx = (rnd()-0.5f)*2f;
		newa.fy = -rnd()*2f-1f;
		newa.life = 100f;
		newa.frame = 1;
		if(rnd() < 0.5){
			newa.frame++;
		}
		newa.anim = boneparticle1;
		int ra = UnityEngine.Random.Range(0,3);
		if(ra == 1){
			newa.anim = boneparticle2;
		}
		if(ra == 2){
			newa.anim = boneparticle3;
		}
		if(typ == "bubblebone"){
			newa.fy = -UnityEngine.Random.Range(4f,6f);
		}
		newa.spin = UnityEngine.Random.Range(0f,360f);
		newa.spinSpeed = UnityEngine.Random.Range(-5f,5f);
		if(rnd() < 0.5){
			newa.flipped = true;
		}
		if(typ == "pewshell"){
			newa.anim = shellanim;
			newa.fx *= 2f;
		}
		if(typ == "blood"){
			newa.anim = bloodparticle;
			newa.life = rnd()*6f+8f;
			newa.fy = rnd()-0.5f;
		}
		if(typ == "blobsplat"){
			newa.anim = blobsplat;
			newa.life = rnd()*6f+4f;
			newa.fy = rnd()-0.5f;
		}
		if(typ == "bubble"){
			newa.anim = sludgebubble;
			newa.life = 120f;
			newa.fy = rnd()*-2f-2f;
			newa.fx = 0;
			newa.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.7f,1.1f);
			newa.spinSpeed = UnityEngine.Random.Range(-200f,200f);
		}
		if(typ == "witchspell"||typ=="witchspellf"){
			newa.anim = witchspell;
			newa.frame = Mathf.FloorToInt(rnd()*4);
			newa.life = 100f;
			newa.fy = 0f;
			newa.fx = 2f;
			newa.flipped = false;
			if(typ == "witchspellf"){
				// ptype becomes plain "witchspell", so later code sees one spell type. Direction
				// and flip still differ.
				newa.ptype = "witchspell";
				newa.fx = -2;
				newa.flipped = true;
			}
		}
		// Aims from the boss mouth at boss.x+0.75 and boss.y-1.4 toward spewaim. Each axis gets a
		// random error of up to 3/8. The direction is normalised and given a speed of 2 to 3,
		// which the final halving turns into 1 to 1.5.
		if(typ == "spew"){
			newa.life = 90f;
			newa.fx = -2f;
			newa.anim = spewanim;
			newa.fy = rnd()-0.5f;
			newa.flipped = true;
			float erx = rnd()*6f-3f;
			float ery = rnd()*6f-3f;
			erx *= 1f/8f;
			ery *= 1f/8f;
			float dirx = spewaimx+erx-(boss.x+0.75f);
			float diry = spewaimy+ery-(boss.y-1.4f);
			float mag = new Vector2(dirx,diry).magnitude;
			// Skips normalising when the aim point equals the mouth, which would otherwise divide
			// by zero.
			if(mag != 0f){
				dirx /= mag;
				diry /= mag;
			}
			newa.fx = dirx*(2f+rnd());
			newa.fy = diry*(2f+rnd());
			newa.fy *= -1f;
		}
		newa.fx *= 0.5f;
		newa.fy *= 0.5f;
		newa.life *= 2f;
		actors.Add(newa);
	}

	/// <summary>
	/// Returns every actor to its start state. On a respawn, collected coins and lives stay hidden,
	/// and keys keep collected and used. Keyholes keep unlocked and keywalls keep their hidden
	/// state. Position bounds are only reset on a new game.
	/// </summary>
	void InitActors(bool newgame){
		for(int i = 0; i < rebounds.Count; i++){
			rebounds[i].x = rebounds[i].startx;
			rebounds[i].y = rebounds[i].starty;
		}
		for(int i = 0; i < actors.Count; i++){
			var a = actors[i];
			bool oldNotDraw = a.dontdraw;
			a.flipped = false;
			a.flippedv = false;
			a.frame = 0;
			// Types not handled below keep this empty array, so drawgame leaves their sprite
			// unchanged.
			a.anim = new int[0];
			a.dontdraw = false;
			if(newgame){
				a.maxposx = 5000;
				a.minposx = -5000;
				a.maxposy = 5000;
				a.minposy = -5000;
				a.maxset = false;
				a.minset = false;
			}
			if(!newgame){
				if(a.typ == "coin" || a.typ == "life"){
					a.dontdraw = oldNotDraw;
				}
			}
			a.move = 0;
			a.fx = 0;
			a.fy = 0;
			a.x = a.startx;
			a.y = a.starty;
			if(a.typ == "player"){
				a.anim = idleanim;
				a.grounded = false;
				a.fy = 0;
				if(newgame){
					checkx = a.startx;
					checky = a.starty;
				} else {
					a.x = checkx;
					a.y = checky;
				}
			}
			if(a.typ == "bat"){
				a.anim = batflap;
				a.toffset = rnd()*3.14f;
			}
			if(a.typ == "ghost"){
				a.move = -0.125f;
				a.anim = ghostanim;
			}
			if(a.typ == "skeleton"){
				a.move = 0.25f;
				a.anim = skelwalk;
				a.skellyAnim.gameObject.SetActive(true);
				a.skellyAnim.playbackTime = 0;
			}
			if(a.typ == "coin"){
				a.anim = coinspin;
			}
			// The start frame depends on x, so neighbouring spikers run out of phase, and each row
			// below 0 swaps between 1000-x and x. At startx 3.5 and starty -1.5, floor gives -2,
			// two flips cancel, and the frame is 997, which wraps to 7. The loop stops at values
			// up to 18, and drawgame turns 18 into 0.
			if(a.typ == "spiker" || a.typ == "spikertop"){
				a.anim = spikeranim;
				a.frame = 1000-Mathf.FloorToInt(a.startx);
				bool flip = false;
				int starty = Mathf.FloorToInt(a.starty);
				while(starty < 0){
					starty++;
					flip = !flip;
				}
				if(flip){
					a.frame = Mathf.FloorToInt(a.startx);
				}
				while(a.frame > spikeranim.Length){
					a.frame -= spikeranim.Length;
				}
			}
			if(a.typ == "spikertop"){
				a.flippedv = true;
			}
			if(a.typ == "particle"){
				a.life = -1;
			}
			if(a.typ == "blob"){
				a.anim = blobblob;
				a.move = 0.125f;
			}
			if(a.typ == "lava"){
				a.anim = lavaanim;
				a.frame = Mathf.FloorToInt(rnd()*5);
				a.dontdraw = true;
			}
			if(a.typ == "sludge" || a.typ == "sludgeb"){
				a.anim = sludgeanim;
				a.frame = Mathf.FloorToInt(rnd()*5);
				a.spawntimer = 30;
				a.spawntype = 0;
				a.dontdraw = true;
				
			}
			if(a.typ == "witch"){
				a.anim = witchcast;
			}
			if(a.typ == "witchf"){
				a.anim = witchcast;
				a.flipped = true;
			}
			if(a.typ == "checkpoint"){
				a.anim = checkstill;
				a.checkpoint = false;
			}
			if(a.typ == "life"){
				a.anim = lifeanim;
			}
			if(a.typ == "finish"){
				a.anim = crownanim;
			}
			if(a.typ == "key"){
				a.anim = keyanim;
				if(newgame){
				a.collected = false;
				a.used = false;
				a.xa = a.x;
				a.ya = a.y;
				}
			}
			if(a.typ == "keyhole"){
				a.dontdraw = true;
				if(newgame){
				a.unlocked = false;
				}
			}
			if(a.typ == "keywall"){
				a.anim = keywallanim;
				a.toff = a.y*0.1f;
				if(newgame){
				a.dontdraw = false;
				} else {
				a.dontdraw = oldNotDraw;
				}
			}
			// Registers the boss for bossupdate and drawboss. drawgame skips pewking in its own
			// loop.
			if(a.typ == "pewking"){
				a.dontdraw = true;
				a.stage = 1;
				a.state = "fight";
				a.mouthtime = 0;
				boss = a;
			}
		}
	}

	/// <summary>
	/// While paused, nothing here runs, including the pause check itself.
	/// </summary>
	void Update () {
		if(paused){
			return;
		}

		UpdateNow();
		DrawNow();
	}

	void UpdateNow(){
		// Cancel during play pauses the game and switches MenuCollection to the "Pause" menu.
		// MenuObject items whose parentMenu matches then become active.
		if(screen == "game" && Sinput.GetButtonDown("Cancel") && !paused){
			paused = true;
			MenuCollection.menuName = "Pause";
			Sinput.ResetInputs();
		}
		// The HUD is hidden every frame. drawgame turns it back on only when it draws the HUD, so
		// the title and game-over screens show none.
		gameTimeAndScoreText.enabled = false;
		lifeDisplay.livesToShow = 0;
		ticktock = !ticktock;
		playtime += 0.0055f;
		if(Sinput.GetButtonDown("Submit")){
			if(screen == "gameover"){
				BeginGame();
				screen = "title";
				music(0);
			}
		}
		// After the delay, a death leads to game over if lives are gone or time is up. Otherwise
		// the player respawns at the checkpoint.
		if(dead){
			transitiontime += 0.5f;
			if(transitiontime > 50f){
				if(lives < 0 || gametime <= 0){
					if(screen != "gameover"){
						music(18);
						screen = "gameover";
					}
				} else {
					BeginGame(false);
				}
			}
		}
		// Tallies the score after a win. Each step removes 10 seconds and adds 10, or gametime*10
		// rounded when under 10 seconds remain. Resetting to 47 makes the next step 7 updates
		// later. At 25 seconds the steps are +10, +10 and then +50. After time is used up, each
		// remaining life gives 500, with a 61-update gap between steps. When no lives remain, the
		// game-over screen follows.
		if(won){
			transitiontime += 0.5f;
			if(transitiontime > 50f){
				if(gametime > 0){
					int bonus = 10;
					if(gametime < 10){
						bonus = Mathf.RoundToInt(gametime*10);
					}
					gametime -= 10;
					score += bonus;
					sfx(5);
					transitiontime = 47f;
					if(gametime <= 0){
						gametime = 0;
						transitiontime = 20f;
					}
				} else {
					if(lives > 0){
						lives--;
						score += 500;
						sfx(8);
						transitiontime = 20f;
					} else {
						if(screen != "gameover"){
							music(19);
						}
						screen = "gameover";
					}
				}
			}
		}
		// Freezing stops the timer and actor updates, but the transitions above keep running.
		if(gamefrozen){
			return;
		}
		framecount++;
		if(framecount == 60){
			framecount = 1;
			gametime--;
		}
		// The timer is only checked on the "game" screen, so the title demo cannot time out.
		if(gametime <= 0 && screen == "game"){
			gametime = 0;
			Timeout();
		}
		for(int i = 0; i < actors.Count; i++){
			actors[i].ms = this;
			actors[i].ActorUpdate(cam);
		}
	}

	/// <summary>
	/// While retreating, the boss moves right 0.1875 per update until it reaches the stop point for
	/// its stage, then fights again. The rest only runs while fighting and while the player is
	/// within 11.6 units to its left. mouthtime cycles from 100 down to 0. At exactly 18 it fixes
	/// the aim, and from 15 down to 0 it spews on alternate updates, which makes 8 particles per
	/// cycle.
	/// </summary>
	public void bossupdate(){
		if(boss.state == "retreat"){
			boss.x += 0.1875f;
			if(boss.stage == 2 && boss.x > bossx_b){
				boss.x = bossx_b;
				boss.state = "fight";
			}
			if(boss.stage == 3 && boss.x > bossx_c){
				boss.x = bossx_c;
				boss.state = "fight";
			}
		}
		if(actors[playerindex].x < boss.x-11.6f){
			return;
		}
		if(boss.state != "fight"){
			return;
		}
		boss.mouthtime--;
		if(boss.mouthtime < 0f){
			boss.mouthtime = 100f;
		}
		if(boss.mouthtime == 18f){
			spewaimx = actors[playerindex].x;
			spewaimy = actors[playerindex].y;
			// If the player is past the boss mouth, the spew aims far to the left at the boss's
			// height.
			if(actors[playerindex].x > boss.x-0.5f){
				spewaimx = boss.x-90f;
				spewaimy = boss.y;
			}
		}
		if(boss.mouthtime < 16f && ticktock){
			addparticle("spew",boss.x+0.75f,boss.y-1.4f);
		}
	}

	/// <summary>
	/// titleflash repeats every 81 frames. The title screen scrolls the camera and draws the level
	/// without the HUD.
	/// </summary>
	void DrawNow(){
		titleflash--;
		if(titleflash < 0){
			titleflash = 80;
		}
		if(screen == "title"){
			cam.Scroll();
			drawgame(false);
			cam.camera();
		}
		if(screen == "game"){
			drawgame();
		}
		if(screen == "gameover"){
			string t = HelpFuncs.formattime(starttime-finaltime);
			string l = HelpFuncs.livesdisplay(Mathf.Max(finallives,0));
			string s = "final score: " + score.ToString()+"0";
		}
	}

	/// <summary>
	/// Each actor's customFrame grows by about 1/6 per frame. Its frame resets once it passes the
	/// end of its animation. pewking is drawn by drawboss instead, and customDrawing hides the
	/// actor's own renderer.
	/// </summary>
	void drawgame(bool drawhud = true){
		cam.camera(cam.camx,cam.camy);
		drawboss();
		animcount--;
		if(animcount < 0){
			animcount = 8;
		}
		for(int i = 0; i < actors.Count; i++){
			actors[i].customFrame += 0.16666f;
			if(animcount == 0){
				actors[i].frame++;
			}
			if(actors[i].frame >= actors[i].anim.Length){
				actors[i].frame = 0;
				actors[i].customFrame = 0;
			}
			if(actors[i].typ != "pewking"){
				if(!actors[i].dontdraw){
					actors[i].sr.enabled = true;
					if(actors[i].frame < actors[i].anim.Length && actors[i].frame >= 0){
						actors[i].sr.sprite = spriteList[actors[i].anim[actors[i].frame]];
					}
					actors[i].transform.position = new Vector3(actors[i].x,actors[i].y,0);
					actors[i].sr.flipX = actors[i].flipped;
					actors[i].sr.flipY = actors[i].flippedv;
				} else {
					actors[i].sr.enabled = false;
				}
			}
			if(actors[i].customDrawing){
				actors[i].sr.enabled = false;
			}
		}
		if(drawhud){
			int timedraw = 6;
			// During the last 30 seconds, the timer turns red for 20 of every 81 frames while
			// titleflash is below 20.
			if(!won && gametime <= 30 && titleflash < 20){
				timedraw = 8;
			}
			string livesText = HelpFuncs.livesdisplay(lives);
			lifeDisplay.livesToShow = lives;
			string t = "time: "+HelpFuncs.formattime(gametime);
			if(timedraw == 8){
				t = "<color=red>" + t + "</color>";
			}
			// A "0" is appended to the score, so the displayed value is ten times the stored one.
			gameTimeAndScoreText.text = t + "\nscore: "+score.ToString()+"0";
			gameTimeAndScoreText.enabled = true;
		}
	}

	/// <summary>
	/// Unity's float Random.Range includes both ends, so this returns a value from 0 to 1
	/// inclusive.
	/// </summary>
	public float rnd(){
		return UnityEngine.Random.Range(0f,1f);
	}

	/// <summary>
	/// Shows the spew sprite while mouthtime is between 0 and 60, the idle sprite otherwise, and
	/// the dead sprite once state is "dead".
	/// </summary>
	void drawboss(){
		if(boss == null){
			return;
		}
		boss.transform.position = new Vector3(boss.x,boss.y,0);
		boss.sr.enabled = true;
		boss.dontdraw = false;
		if(boss.state != "dead"){
			boss.sr.sprite = bossIdleSprite;
			if(boss.mouthtime < 60f && boss.mouthtime > 0){
				boss.sr.sprite = bossSpewSprite;
			}
		} else {
			boss.sr.sprite = bossDeadSprite;
		}
	}
}

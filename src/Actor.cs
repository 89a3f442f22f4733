/*
 * Drives every kind of game object from one per-frame entry point, ActorUpdate, which picks a
 * behaviour by comparing the string typ and calls the matching private routine. The player routine
 * applies input and gravity, resolves tile collisions, and applies every contact rule against
 * other actors. Actors share game state through the MasterScript reference ms (score, lives, the
 * actor list, sound and the boss) and read the camera passed in to cull themselves. Skeleton,
 * blob, ghost and sludge update before the horizontal off-screen check, and the remaining types
 * after it.
 */
using UnityEngine;

public class Actor : MonoBehaviour 
{
	public SpriteRenderer sr;
	public MasterScript ms;
	public GameObject bladeAnimPrefab;
	/// <summary>
	/// Set outside the inspector; ActorUpdate writes its animTime for spiker actors, so it must be
	/// assigned before those actors update.
	/// </summary>
	[HideInInspector] public BladeAnimator bladeAnim;
	
	public GameObject skellyAnimPrefab;
	public Animator skellyAnim;

	public GameObject ghostAnimPrefab;
	public Animator ghostAnim;

	
	/// <summary>
	/// Horizontal mirroring flag: for the player it records the last pressed direction, and for
	/// walkers it toggles at each turn.
	/// </summary>
	public bool flipped;
	public bool flippedv;
	/// <summary>
	/// Besides hiding the actor, this marks pickups and defeated enemies as spent: most contact
	/// rules in playerupdate skip actors with it set, and unlock sets it on key walls to open them.
	/// </summary>
	public bool dontdraw;
	public bool grounded;
	
	/// <summary>
	/// Patrol bounds, wide by default; PumpCollision.getlimits is called on them before each clamp
	/// in the skeleton, blob and ghost routines.
	/// </summary>
	public float maxposx = 5000;
	public float minposx = -5000;
	public float maxposy = 5000;
	public float minposy = -5000;
	public float startx;
	public float starty;
	public string typ;
	public string ptype;
	public float x;
	public float y;
	public float fx;
	public float fy;
	public float life;
	public float move;
	/// <summary>
	/// frame indexes anim, whose entries are sprite ids; the spiker contact test reads anim[frame],
	/// and the witch fires on the last index.
	/// </summary>
	public int frame;
	public int[] anim;
	/// <summary>
	/// toff phases the key wall wobble and toffset phases the bat flight.
	/// </summary>
	public float toff;
	public float toffset;
	public int spawntimer;
	public int spawntype;

	public bool maxset;
	public bool minset;
	public bool checkpoint;
	public bool collected;
	public bool used;
	/// <summary>
	/// Smoothed follow position of a collected key, eased toward target.
	/// </summary>
	public float xa;
	public float ya;
	public Actor target;
	public bool unlocked;
	public int stage;
	public string state;
	public float mouthtime;
	/// <summary>
	/// Edge flag so a witch spawns a spell once each time its animation reaches the last frame, not
	/// on every update spent there.
	/// </summary>
	public bool canspawn;
	
	public bool customDrawing;
	public float customFrame;
	
	public float spinSpeed;
	public float spin;
	public void ActorUpdate(CamScript cam)
	{
		// Unity's overloaded bool test: a destroyed component reads as false, so a removed actor
		// that is still referenced does nothing.
		if (!this)
		{
			return;
		}
		Actor a = this;
		
		// Spikers are drawn by the BladeAnimator instead of the sprite renderer; animTime is
		// customFrame / anim.Length, e.g. frame 2 of a 4-entry anim gives 0.5.
		if (a.typ == "spiker" || a.typ == "spikertop")
		{
			customDrawing = true;
			sr.enabled = false;
			transform.position = new Vector3(x, y, 0);
			bladeAnim.animTime = (1f / anim.Length) * customFrame;
			
			if (a.typ == "spikertop")
			{
				bladeAnim.bladeRenderer.flipX = true;
			}
		}
		
		if (a.typ == "player")
		{
			playerupdate(a, cam);
		}
		if (a.typ == "particle")
		{
			particleupdate(a);
		}
		if (a.typ == "key")
		{
			keyupdate(a, cam);
		}
		// Vertical culling: anything more than 8 units from camy stops here, so only the spiker
		// drawing and the player, particle and key routines above run off screen.
		if (a.y < cam.camy - 8f)
		{
			return;
		}
		if (a.y > cam.camy + 8f)
		{
			return;
		}
		if (a.typ == "skeleton")
		{
			skeletonupdate(a);
		}
		if (a.typ == "blob")
		{
			blobupdate(a);
		}
		if (a.typ == "ghost")
		{
			ghostupdate(a);
		}
		bool offscreen = false;
		if (a.x < cam.camx - 32f)
		{
			offscreen = true;
		}
		if (a.x > cam.camx + 32f)
		{
			offscreen = true;
		}
		// Sludge runs before the horizontal cull so its spawn timer keeps counting off screen;
		// offscreen only holds back its bubbles.
		if (a.typ == "sludgeb")
		{
			sludgeupdate(a, offscreen);
		}
		if (offscreen)
		{
			return;
		}
		if (a.typ == "bat")
		{
			batupdate(a);
		}
		if (a.typ == "witch" || a.typ == "witchf")
		{
			witchupdate(a);
		}
		if (a.typ == "life")
		{
			lifeupdate(a);
		}
		if (a.typ == "finish")
		{
			finishupdate(a);
		}
		if (a.typ == "keywall")
		{
			wallupdate(a);
		}
		if (a.typ == "pewking")
		{
			ms.bossupdate();
		}
	}

	/// <summary>
	/// Gets the new position by applying input to fx and gravity to fy, then moving one axis at a
	/// time and backing out of solid tiles in 0.01 steps; after that it resolves contact with each
	/// overlapping actor and the boss, then updates the camera and level progress.
	/// </summary>
	private void playerupdate(Actor player, CamScript cam)
	{
		if (ms.screen == "title")
		{
			player.dontdraw = true;
			return;
		}
		if (!ms.dead)
		{
			if (Sinput.GetButton("Left"))
			{
				player.fx -= 0.25f;
				player.flipped = true;
			}
			if (Sinput.GetButton("Right"))
			{
				player.fx += 0.25f;
				player.flipped = false;
			}
			// Speed is capped at 0.75, so the widest horizontal step is 0.75 * 1.5 * 0.125 =
			// 0.140625 per update; with no direction held, fx decays by a factor of 0.4 each
			// update.
			player.fx = Mathf.Clamp(player.fx, -0.75f, 0.75f);
			if (!Sinput.GetButton("Left") && !Sinput.GetButton("Right"))
			{
				player.fx *= 0.4f;
			}
			if (!player.grounded)
			{
				// Positive fy means falling and y shrinks as the player goes down; gravity adds
				// 0.128 up to 3.5, so the fastest fall is 3.5 * 0.125 = 0.4375 per update.
				player.fy += 0.128f;
				player.fy = Mathf.Min(player.fy, 3.5f);
			}
			player.y -= player.fy * 0.125f;
			if (player.fy >= 0f)
			{
				// Falling or resting: push up until clear of solid tiles, landing the player; the
				// landing sound plays only on the first push of a fall.
				while (PumpCollision.overlapssolid(player.x, player.y))
				{
					player.y += 0.01f;
					if (!player.grounded)
					{
						ms.sfx(24);
					}
					player.grounded = true;
					player.fy = 0f;
				}
			}
			if (player.fy < 0f)
			{
				// Rising: push down out of ceilings, and keep y at or below 0.
				while (PumpCollision.overlapssolid(player.x, player.y) || player.y > 0f)
				{
					player.y -= 0.01f;
					player.fy = 0f;
				}
			}
			// With no solid just below the feet, the player counts as airborne and gravity applies
			// next update.
			if (!PumpCollision.overlapssolid(player.x, player.y - 0.01f))
			{
				player.grounded = false;
			}
			player.x += player.fx * 1.5f * 0.125f;
			if (player.fx < 0f)
			{
				// Horizontal moves back out of walls the same way and keep x within 0.5 to 127.5.
				while (PumpCollision.overlapssolid(player.x, player.y) || player.x < 0.5f)
				{
					player.x += 0.01f;
					player.fx = 0f;
				}
			}
			if (player.fx > 0f)
			{
				while (PumpCollision.overlapssolid(player.x, player.y) || player.x > 127.5f)
				{
					player.x -= 0.01f;
					player.fx = 0f;
				}
			}
			if (player.grounded && Sinput.GetButtonDown("Jump"))
			{
				ms.sfx(0);
				// A jump of -2.75 lifts the player 0.34375 on the first update, and gravity
				// reduces the lift on each update after.
				player.fy = -2.75f;
				player.grounded = false;
			}
			if (player.grounded)
			{
				if (Sinput.GetButton("Right") || Sinput.GetButton("Left"))
				{
					player.anim = ms.runanim;
				}
				else
				{
					player.anim = ms.idleanim;
				}
			}
			else if (player.fy < 0f)
			{
				player.anim = ms.riseanim;
			}
			else
			{
				player.anim = ms.fallanim;
			}
			// Contact rules; the dontdraw checks make a pickup or stomp count once, since spent
			// actors are skipped.
			foreach (Actor actor in PumpCollision.acollidesall(player))
			{
				if (actor.typ == "coin" && !actor.dontdraw)
				{
					actor.dontdraw = true;
					ms.score += 10;
					ms.sfx(5);
				}
				if (actor.typ == "skeleton" && !actor.dontdraw)
				{
					// Stomp when above or falling; otherwise death needs fy to be exactly 0, so a
					// rising player fails both tests and passes through.
					if (player.y > actor.y || player.fy > 0f)
					{
						ms.sfx(2);
						player.fy = -1.75f;
						// Holding Jump during a stomp bounces to full jump height instead of
						// -1.75.
						if (Sinput.GetButton("Jump"))
						{
							player.fy = -2.75f;
						}
						actor.dontdraw = true;
						actor.skellyAnim.gameObject.SetActive(false);
						ms.score += 5;
						for (int i = 0; i < 3; i++)
						{
							ms.addparticle("bone", actor.x, actor.y);
						}
					}
					else if (player.fy >= 0f)
					{
						ms.Die();
					}
				}
				if (actor.typ == "ghost" && HelpFuncs.getdist(actor.x, actor.y, player.x, player.y) < 0.625f)
				{
					ms.Die();
				}
				if (actor.typ == "finish")
				{
					ms.Win();
				}
				if (actor.typ == "bat" && !actor.dontdraw)
				{
					if (player.y > actor.y || player.fy > 0f)
					{
						ms.sfx(2);
						player.fy = -1.75f;
						if (Sinput.GetButton("Jump"))
						{
							player.fy = -2.75f;
						}
						actor.dontdraw = true;
						ms.score += 7;
						for (int j = 0; j < 3; j++)
						{
							ms.addparticle("blood", actor.x, actor.y);
						}
					}
					else
					{
						// Unlike skeletons, touching a bat without stomping always kills.
						ms.Die();
					}
				}
				// Blobs are never spent: landing on one only bounces, higher (-3.5) with Jump
				// held, and any other touch is harmless.
				if (actor.typ == "blob" && !actor.dontdraw && player.y > actor.y && player.fy > 0f)
				{
					player.fy = -1.75f;
					if (Sinput.GetButton("Jump"))
					{
						player.fy = -3.5f;
						ms.sfx(3);
					}
					else
					{
						ms.sfx(4);
					}
					for (int k = 0; k < 3; k++)
					{
						ms.addparticle("blobsplat", actor.x, actor.y);
					}
				}
				if (actor.typ == "life" && !actor.dontdraw)
				{
					ms.lives++;
					actor.dontdraw = true;
					ms.sfx(8);
				}
				// A liquid hazard kills only when its y exceeds the player's y minus 0.4.
				if ((actor.typ == "lava" || actor.typ == "sludge" || actor.typ == "sludgeb") && actor.y > player.y - 0.4f)
				{
					ms.Die();
				}
				// Particle hazards add their own radius on top of the collision query: 0.5 for
				// spells, 0.75 for bubbles and 0.6875 for spew.
				if (actor.typ == "particle" && actor.ptype == "witchspell" && HelpFuncs.getdist(actor.x, actor.y, player.x, player.y) < 0.5f)
				{
					ms.Die();
				}
				if (actor.typ == "particle" && actor.ptype == "bubble" && HelpFuncs.getdist(player.x, player.y, actor.x, actor.y) < 0.75f)
				{
					ms.Die();
				}
				if (actor.typ == "particle" && actor.ptype == "spew" && HelpFuncs.getdist(player.x, player.y, actor.x, actor.y) < 0.6875f)
				{
					ms.Die();
				}
				if (actor.typ == "keywall" && !actor.dontdraw)
				{
					ms.Die();
				}
				if ((actor.typ == "witch" || actor.typ == "witchf") && !actor.dontdraw && (player.y > actor.y || player.fy > 0f))
				{
					ms.sfx(2);
					player.fy = -1.75f;
					if (Sinput.GetButton("Jump"))
					{
						player.fy = -2.75f;
					}
					actor.dontdraw = true;
					ms.score += 5;
					for (int l = 0; l < 3; l++)
					{
						ms.addparticle("blood", actor.x, actor.y);
					}
				}
				if (actor.typ == "spiker" || actor.typ == "spikertop")
				{
					int spriteid = actor.anim[actor.frame];
					// Only the two listed sprite ids of the current frame are deadly, within
					// 0.6875 horizontally and 0.3 vertically.
					if ((spriteid == 35 || spriteid == 36) && player.x < actor.x + 0.6875f && player.x > actor.x - 0.6875f && player.y < actor.y + 0.3f && player.y > actor.y - 0.3f)
					{
						ms.Die();
					}
				}
				if (actor.typ == "checkpoint")
				{
					PumpCollision.checkpointnow(actor);
				}
				// A picked-up key starts following the player; keyupdate later hands it to a
				// keyhole.
				if (actor.typ == "key" && !actor.collected)
				{
					actor.collected = true;
					actor.target = player;
					ms.sfx(9);
				}
			}
			if (PumpCollision.acollidesboss(player))
			{
				bossbop(player);
			}
			cam.PlayerUpdate(player);
			// Descending past each 16-unit band raises ms.level and restarts the music, and level
			// 5 needs x beyond 35.75 while on level 4; the level checks keep each step from firing
			// twice.
			if (ms.level < 2 && player.y < -16f)
			{
				ms.level = 2;
				ms.music(16);
			}
			if (ms.level < 3 && player.y < -32f)
			{
				ms.level = 3;
				ms.music(16);
			}
			if (ms.level < 4 && player.y < -48f)
			{
				ms.level = 4;
				ms.music(16);
			}
			if (ms.level == 4 && player.x > 35.75f)
			{
				ms.level = 5;
				ms.music(17);
			}
		}
	}

	/// <summary>
	/// Walks by move * 0.125 per update and reverses at the patrol bounds, mirroring the animator
	/// through the sign of its x scale.
	/// </summary>
	private void skeletonupdate(Actor skel)
	{
		skel.x += skel.move * 0.125f;
		PumpCollision.getlimits(skel);
		bool atlimit = false;
		if (skel.x < skel.minposx)
		{
			atlimit = true;
			skel.x = skel.minposx;
		}
		if (skel.x > skel.maxposx)
		{
			atlimit = true;
			skel.x = skel.maxposx;
		}
		if (atlimit)
		{
			skel.move *= -1f;
			skel.flipped = !skel.flipped;
			if (skel.flipped)
			{
				skel.skellyAnim.transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				skel.skellyAnim.transform.localScale = new Vector3(1, 1, 1);
			}
		}
		
		skel.customDrawing = true;
	}

	private void blobupdate(Actor blob)
	{
		blob.x += blob.move * 0.125f;
		PumpCollision.getlimits(blob);
		bool atlimit = false;
		if (blob.x < blob.minposx)
		{
			atlimit = true;
			blob.x = blob.minposx;
		}
		if (blob.x > blob.maxposx)
		{
			atlimit = true;
			blob.x = blob.maxposx;
		}
		if (atlimit)
		{
			blob.move *= -1f;
			blob.flipped = !blob.flipped;
		}
	}

	/// <summary>
	/// Same patrol as the blob, but on the y axis and without flipping.
	/// </summary>
	private void ghostupdate(Actor ghost)
	{
		ghost.customDrawing = true;
		ghost.y += ghost.move * 0.125f;
		PumpCollision.getlimits(ghost);
		bool atlimit = false;
		if (ghost.y < ghost.minposy)
		{
			atlimit = true;
			ghost.y = ghost.minposy;
		}
		if (ghost.y > ghost.maxposy)
		{
			atlimit = true;
			ghost.y = ghost.maxposy;
		}
		if (atlimit)
		{
			ghost.move *= -1f;
		}
	}

	/// <summary>
	/// Moves by velocity and counts life down by one per update; once life is below 0, the particle
	/// is destroyed and removed from ms.actors, found by a linear search, so setting life to -1
	/// schedules removal on the next update.
	/// </summary>
	private void particleupdate(Actor part)
	{
		part.x += part.fx * 0.125f;
		part.y -= part.fy * 0.125f;
		part.life -= 1f;
		if (part.life < 0f)
		{
			for (int i = 0; i < ms.actors.Count; i++)
			{
				if (part == ms.actors[i])
				{
					Destroy(ms.actors[i].gameObject);
					ms.actors.RemoveAt(i);
					return;
				}
			}
			return;
		}
		
		if (part.ptype == "bubble")
		{
			// fy grows by 0.045 each update, pulling the bubble back down, and the bubble ends
			// once it falls below starty; its spin is time-based, while bone spin adds a fixed
			// amount per update.
			part.fy += 0.045f;
			if (part.y < part.starty)
			{
				part.life = -1f;
			}
			
			part.spin += part.spinSpeed * Time.deltaTime;
			part.transform.eulerAngles = new Vector3(0, 0, part.spin);
		}
		if (part.ptype == "bone" || part.ptype == "bubblebone")
		{
			part.fy += 0.2f;
			part.spin += spinSpeed;
			part.transform.localEulerAngles = new Vector3(0, 0, part.spin);
			if (part.ptype == "bubblebone")
			{
				part.fy += 0.03f;
			}
		}
		if (part.ptype == "pewshell")
		{
			part.fy += 0.2f;
		}
		if (part.ptype == "witchspell" && PumpCollision.overlapssolid(part.x, part.y))
		{
			part.life = -1f;
		}
	}

	/// <summary>
	/// x swings 1 unit either side of startx while y bobs 0.5 at four times the rate; facing
	/// follows the sign of cos, which is the sign of x's rate of change.
	/// </summary>
	private void batupdate(Actor bat)
	{
		bat.x = bat.startx + Mathf.Sin(Time.time * 2f + bat.toffset) * 8f * 0.125f;
		bat.y = bat.starty + Mathf.Cos((Time.time * 2f + bat.toffset) * 4f) * 4f * 0.125f;
		if (Mathf.Cos(Time.time * 2f + bat.toffset) < 0f)
		{
			bat.flipped = false;
			return;
		}
		bat.flipped = true;
	}

	private void lifeupdate(Actor life)
	{
		life.y = life.starty + Mathf.Sin(Time.time * 2f) * 4f * 0.125f;
	}

	/// <summary>
	/// Before collection the key bobs around its start; once collected or used, its base eases 10%
	/// of the remaining way to its target each update, and the same bob is added on top.
	/// </summary>
	private void keyupdate(Actor key, CamScript cam)
	{
		float basex = key.startx;
		float basey = key.starty;
		if (key.collected || key.used)
		{
			key.xa = Mathf.Lerp(key.xa, key.target.x, 0.1f);
			key.ya = Mathf.Lerp(key.ya, key.target.y, 0.1f);
			basex = key.xa;
			basey = key.ya;
		}
		if (key.collected && !key.used)
		{
			// A collected key claims a locked keyhole within 2.5 units horizontally and inside the
			// camera's vertical view, then unlocks it.
			for (int i = 0; i < ms.actors.Count; i++)
			{
				if (ms.actors[i].typ == "keyhole" && !ms.actors[i].unlocked && ms.actors[i].x > key.x - 2.5f && ms.actors[i].x < key.x + 2.5f && ms.actors[i].y > cam.camy - 8f && ms.actors[i].y < cam.camy + 8f)
				{
					key.target = ms.actors[i];
					key.used = true;
					unlock(ms.actors[i]);
				}
			}
		}
		
		key.x = basex + Mathf.Sin(Time.time * 2f) * 4f * 0.125f;
		key.y = basey + Mathf.Cos(Time.time * 2f * 4f) * 3f * 0.125f;
	}

	private void finishupdate(Actor crown)
	{
		crown.x = crown.startx + Mathf.Sin(Time.time * 2f) * 6f * 0.125f;
		crown.y = crown.starty + Mathf.Cos(Time.time * 2f * 4f) * 3f * 0.125f;
	}

	private void witchupdate(Actor witch)
	{
		if (witch.dontdraw)
		{
			return;
		}
		// Fires from the facing side on the last animation frame; flipped witches fire left with
		// witchspellf.
		if (witch.frame == witch.anim.Length - 1)
		{
			if (witch.canspawn)
			{
				if (witch.flipped)
				{
					ms.addparticle("witchspellf", witch.x - 0.25f, witch.y + 0.01f);
				}
				else
				{
					ms.addparticle("witchspell", witch.x + 0.25f, witch.y + 0.01f);
				}
			}
			witch.canspawn = false;
		}
		else
		{
			witch.canspawn = true;
		}
	}

	/// <summary>
	/// Runs a 200-update spawn cycle; each reset picks bones instead of bubbles when rnd() * 20
	/// &lt; 3, i.e. when rnd() is below 0.15. Spawning happens in the last 20 updates of a cycle,
	/// only on ticktock updates and only on screen.
	/// </summary>
	private void sludgeupdate(Actor s, bool offscreen)
	{
		s.spawntimer--;
		if (s.spawntimer < 0)
		{
			s.spawntimer = 200;
			s.spawntype = 0;
			if (ms.rnd() * 20f < 3f)
			{
				s.spawntype = 1;
			}
		}
		if (s.spawntimer < 20 && !offscreen && ms.ticktock)
		{
			if (s.spawntype == 0)
			{
				ms.addparticle("bubble", s.x + (ms.rnd() - 0.5f) * 0.5f, s.y);
				// The return keeps each update to a single spawn.
				return;
			}
			ms.addparticle("bubblebone", s.x + (ms.rnd() - 0.5f) * 0.5f, s.y);
		}
	}

	/// <summary>
	/// Opens every key wall within 6.25 units of the keyhole by marking it spent; the sound plays
	/// only the first time.
	/// </summary>
	private void unlock(Actor keyhole)
	{
		if (!keyhole.unlocked)
		{
			ms.sfx(10);
		}
		keyhole.unlocked = true;
		for (int i = 0; i < ms.actors.Count; i++)
		{
			if (ms.actors[i].typ == "keywall" && 6.25f > HelpFuncs.getdist(ms.actors[i].x, ms.actors[i].y, keyhole.x, keyhole.y))
			{
				ms.actors[i].dontdraw = true;
			}
		}
	}

	private void wallupdate(Actor wall)
	{
		// Jitters the wall up to 0.125 either side of startx.
		wall.x = wall.startx + Mathf.Sin((Time.time * 2f + wall.toff) * 3f) * 0.125f;
	}

	/// <summary>
	/// A hit counts only in the fight state; touching the boss's left part (x below boss.x + 0.45)
	/// kills instead. A hit bounces the player, adds 77, bursts 8 shells 0.5 apart, sends stages 1
	/// and 2 to retreat and ends the fight at stage 3, advancing stage every time.
	/// </summary>
	private void bossbop(Actor player)
	{
		if (ms.boss.state != "fight")
		{
			return;
		}
		if (player.x < ms.boss.x + 0.45f)
		{
			ms.Die();
			return;
		}
		ms.sfx(2);
		ms.boss.mouthtime = 0f;
		player.fy = -1.75f;
		if (Sinput.GetButton("Jump"))
		{
			player.fy = -2.75f;
		}
		ms.score += 77;
		for (int i = 0; i < 8; i++)
		{
			ms.addparticle("pewshell", ms.boss.x + i * 4f * 0.125f, ms.boss.y + 0.5f);
		}
		if (ms.boss.stage == 1)
		{
			ms.boss.state = "retreat";
		}
		if (ms.boss.stage == 2)
		{
			ms.boss.state = "retreat";
		}
		if (ms.boss.stage == 3)
		{
			ms.boss.state = "dead";
			ms.boss.y -= 2f;
		}
		ms.boss.stage++;
	}
}

/*
 * End-to-end tests that build a small tile map with Play.Start or Play.Game, drive the scene by
 * frames and scripted input through GameScene.Run, and then read the scripts' state through s.ms,
 * the camera, the HUD and the menus. Each cell is written "column,row,cell", and world y is the
 * row negated, so a marker at row 13 puts an actor at y -12.5. Play resets the scripts' static
 * menu and credits state before each scene, so within a test the order of Run calls and direct
 * field writes decides what happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	[Fact]
	public void StartSpawnsActorsFromMarkersAndTitlePansToTheMapsLimit()
	{
		GameScene s = Play.Start("2,13,1 5,13,12 8,12,118");
		// The player, coin and keyhole markers become actors; the next assertion shows the player
		// and coin cells are cleared to -1 once spawned, while the keyhole cell keeps 118, and map
		// lookups take the row negated.
		Assert.Equal(new[] { "player", "coin", "keyhole" }, s.ms.actors.Select(a => a.typ));
		Assert.Equal((-1, -1, 118), (s.ms.mget(2, -13), s.ms.mget(5, -13), s.ms.mget(8, -12)));
		// The start position is the column plus 0.5 and the negated row plus 0.5, so column 2, row
		// 13 gives (2.5, -12.5).
		Assert.Equal((2.5f, -12.5f), (s.Player().startx, s.Player().starty));
		Assert.Equal("title", s.ms.screen);
		float far = 0;
		// The title camera pans on its own; the loop records the farthest x over 1700 frames, and
		// the last check needs it to have turned back by more than 5 tiles by the end.
		for (int i = 0; i < 1700; i++)
		{
			s.Frames(1);
			far = Math.Max(far, s.camera.transform.position.x);
		}
		Assert.InRange(far, 113.4f, 113.5f);
		Assert.True(s.camera.transform.position.x < far - 5);
	}

	[Fact]
	public void TitleMenuMovesByKeysMouseAndVrRayAndActs()
	{
		GameScene s = Play.Start("2,13,1");
		// A plain Down moves one item; holding Down for 30 frames ends on Credits.
		s.Run("Down");
		Assert.Equal("Controls", Play.Selected());
		s.Run("Up");
		Assert.Equal("New Game", Play.Selected());
		s.Run("Down 30");
		Assert.Equal("Credits", Play.Selected());
		// The pointer position selects the item under it, and a click at y 360 acts on that item,
		// which here loads the SinputRebind scene.
		s.Run("mouse 640 405");
		Assert.Equal("New Game", Play.Selected());
		s.Run("mouse 640 360 click");
		Assert.Equal("SinputRebind", UnityEngine.SceneManagement.SceneManager.loadedScene);

		s = Play.Start("2,13,1");
		Vector3 eye = s.camera.transform.position;
		// Rays and their selection flags are queued together, each ray aimed from the camera at
		// the item's world position; one frame later the Quit item has acted.
		MenuCollection.vrRays.Add(new Ray(eye, s.menus["Quit"].transform.position - eye));
		MenuCollection.vrSelections.Add(true);
		// A ray on the closed pause menu's item selects nothing.
		MenuCollection.vrRays.Add(new Ray(eye, s.menus["Resume"].transform.position - eye));
		MenuCollection.vrSelections.Add(true);
		s.Run("wait 1");
		Assert.True(s.quit);
	}

	[Fact]
	public void CreditsRollBackToTitleAndNewGameStartsPlay()
	{
		GameScene s = Play.Start("2,13,1");
		// Two single-frame Down presses from New Game reach Credits, and Submit turns the credits
		// text on.
		s.Run("Down 1");
		s.Run("Down 1");
		s.Run("Submit");
		Assert.Equal(("Credits", true), (MenuCollection.menuName, s.credits.GetComponent<TMPro.TextMeshPro>().enabled));
		// After 250 frames the credits have finished and the title menu is back.
		s.Run("wait 250");
		Assert.Equal(("Title", false), (MenuCollection.menuName, CreditsScript.showCredits));
		// Whatever this Submit opens, the following Cancel must leave the title menu shown with
		// credits off.
		s.Run("Submit");
		s.Run("Cancel");
		Assert.Equal(("Title", false), (MenuCollection.menuName, CreditsScript.showCredits));
		// Two Up presses go from Credits back to New Game, and submitting it switches the screen
		// to game and clears the menu name.
		s.Run("Up 1");
		s.Run("Up 1");
		s.Run("Submit");
		Assert.Equal(("game", ""), (s.ms.screen, MenuCollection.menuName));
	}

	[Fact]
	public void PlayerRunsJumpsLandsAndFallsIntoTheNextBand()
	{
		// With 34 rows the floor sits at rows 32 and 33; the solid cells along row 14 make a ledge
		// from column 0 to 6, with a block at column 1, row 13, so walking right past column 6
		// drops the player to the lower band.
		GameScene s = Play.Game("3,13,1 1,13,64# 0,14,64# 1,14,64# 2,14,64# 3,14,64# 4,14,64# 5,14,64# 6,14,64#", 34);
		Actor p = s.Player();
		// Run returns a log of the frames it ran: the jump is heard as sfx0 and the landing within
		// 60 frames as sfx13.
		Assert.Contains("heard sfx0", s.Run("Jump"));
		s.Run("wait 10");
		Assert.True(p.y > -11f);
		Assert.Contains("heard sfx13", s.Run("wait 60"));
		p.At(3.5f, -12.5f);
		Assert.True(p.grounded);
		s.Run("Left 30");
		// Walking left stops at x 2.45, short of the block that fills x 1 to 2.
		p.At(2.45f, -12.5f);
		Assert.Equal(("Background0", "band0"), (s.cam.bgObjHolders.Single(b => b.activeSelf).name, s.levelMusic.GetComponent<AudioSource>().clip.name));
		s.Run("Right 60");
		s.Run("wait 60");
		// After the fall the camera target and the camera both sit at y -24, the player stands at
		// -30.5 on the row-32 floor, and the level, background and music all move on to the second
		// band.
		Assert.Equal((-24f, -24f), (s.cam.camytarget, s.cam.camy));
		Assert.Equal(-30.5f, p.y, 0.011f);
		Assert.Equal(2, s.ms.level);
		Assert.Equal(("Background1", "band1"), (s.cam.bgObjHolders.Single(b => b.activeSelf).name, s.levelMusic.GetComponent<AudioSource>().clip.name));
		s.Run("Right 100");
		// Moving right, the camera x leads the player by cam.camoff to within 1.5 tiles.
		Assert.InRange(s.camera.transform.position.x - p.x - s.cam.camoff, -1.5f, 1.5f);
		s.Run("Left 200");
		// Holding left for 200 frames stops the player at x 0.5.
		Assert.Equal(0.5f, p.x, 0.02f);
	}

	[Fact]
	public void LevelRisesAtEachScreenOfDepthAndThenTowardTheBoss()
	{
		// With no ledge on a 52-row map the player falls from the start, and the loop keeps each
		// distinct level in the order it first appears: 1 to 4 while falling, then walking right
		// raises it to 5.
		GameScene s = Play.Game("3,13,1", 52);
		var levels = new List<int>();
		for (int i = 0; i < 300; i++)
		{
			s.Frames(1);
			if (!levels.Contains(s.ms.level))
			{
				levels.Add(s.ms.level);
			}
		}
		Assert.Equal(new[] { 1, 2, 3, 4 }, levels);
		s.Run("Right 300");
		Assert.Equal(5, s.ms.level);
	}

	[Fact]
	public void PickupsScoreAddLivesUnlockWithTheKeyAndSetTheCheckpoint()
	{
		// From left to right: coin, life pickup, key, keyhole, a two-cell key wall, two
		// checkpoints, and lava at column 22.
		GameScene s = Play.Game("2,13,1 4,13,12 6,13,52 8,13,16 11,12,118 14,12,119 14,13,119 16,13,48 19,13,48 22,13,38");
		// The log shows "score: 100" while ms.score holds 10; the life pickup raises lives from 5
		// to 6, with one HUD icon per life.
		Assert.Contains("score: 100", s.Run("Right 40"));
		Assert.Equal((10, 6, 6), (s.ms.score, s.ms.lives, s.lifeDisplay.transform.childCount));
		Actor key = s.Find("key");
		// The collected key targets the player, and reaching the keyhole unlocks it and hides each
		// key wall.
		Assert.Same(s.Player(), key.target);
		s.Run("Right 30");
		Assert.True(s.Find("keyhole").unlocked);
		Assert.All(s.ms.actors.Where(a => a.typ == "keywall"), w => Assert.True(w.dontdraw));
		s.Run("Right 30");
		Actor[] cps = s.ms.actors.Where(a => a.typ == "checkpoint").ToArray();
		// Touching a checkpoint makes it the only active one and gives it ms.checkanim.
		Assert.Equal((true, false), (cps[0].checkpoint, cps[1].checkpoint));
		s.Run("Right 20");
		Assert.Equal((false, true), (cps[0].checkpoint, cps[1].checkpoint));
		Assert.Same(s.ms.checkanim, cps[1].anim);
		// The lava costs a life; 110 frames later the player is back at the second checkpoint's
		// cell, (19.5, -12.5), with the score kept.
		s.Run("Right 30");
		s.Run("wait 110");
		s.Player().At(19.5f, -12.5f);
		Assert.Equal((10, 5), (s.ms.score, s.ms.lives));
	}

	[Theory]
	[InlineData("9", "skeleton", 5)]
	[InlineData("4", "bat", 7)]
	[InlineData("43", "witch", 5)]
	public void StompingAnEnemyScoresAndRemovesIt(string enemy, string typ, int points)
	{
		// The player starts at row 8 straight above the enemy and lands on it, so the score rises
		// by that enemy's points, no life is lost and the enemy is no longer drawn.
		GameScene s = Play.Game("5,8,1 5,13," + enemy);
		s.Run("wait 30");
		Assert.Equal((points, 5, true), (s.ms.score, s.ms.lives, s.Find(typ).dontdraw));
	}

	[Theory]
	[InlineData("2,13,1 6,13,9", "Right 40")]
	[InlineData("2,13,1 6,12,4", "Right 20", "wait 200")]
	[InlineData("2,13,1 4,13,7", "Right 20")]
	[InlineData("8,13,1 2,13,43", "wait 200")]
	[InlineData("2,13,1 3,13,33", "Right 6", "wait 150")]
	[InlineData("2,13,1 4,13,38", "Right 20")]
	[InlineData("2,13,1 4,13,55", "Right 20")]
	[InlineData("5,11,1 5,12,64# 5,13,54", "wait 60")]
	[InlineData("2,13,1 4,13,119", "Right 20")]
	[InlineData("2,13,1 7,13,90", "Right 40")]
	public void SideContactAndHazardsKill(string cells, params string[] commands)
	{
		// Each case starts with 5 lives and must end with exactly 4, one death whether the player
		// walks into the danger or waits for it.
		GameScene s = Play.Game(cells);
		Array.ForEach(commands, c => s.Run(c));
		Assert.Equal(4, s.ms.lives);
	}

	[Fact]
	public void BlobBouncesThePlayerHigherWithJump()
	{
		float[] apex = new float[2];
		for (int jump = 0; jump < 2; jump++)
		{
			// The blob sits at row 13 between two solid cells and the player drops onto it from
			// row 10; the first pass never holds Jump, the second holds it the whole time.
			GameScene s = Play.Game("5,10,1 4,13,64# 5,13,26 6,13,64#");
			Input.SetKey("Jump", jump == 1);
			for (int i = 0; i < 60; i++)
			{
				s.Frames(1);
				// Frames up to 20 reset the apex to -99, so the drop from the start row is not
				// counted and only the rebound's highest point is kept.
				apex[jump] = i > 20 ? Math.Max(apex[jump], s.Player().y) : -99f;
			}
			Input.SetKey("Jump", false);
		}
		Assert.InRange(apex[0], -11f, -9.5f);
		Assert.True(apex[1] > -7f);
	}

	[Fact]
	public void SkeletonsAndBlobsTurnAtReboundsAndWalls()
	{
		// The skeleton at column 12 walks between the cells marked 18 at columns 10 and 15, and
		// the blob at column 20 walks between solid cells at 19 and 23.
		GameScene s = Play.Game("2,13,1 10,13,18 12,13,9 15,13,18 19,13,64# 20,13,26 23,13,64#");
		Actor skeleton = s.Find("skeleton"), blob = s.Find("blob");
		s.Run("wait 150");
		// Turning left makes move negative, sets flipped and mirrors the skeleton's animation with
		// an x scale of -1; the blob turns the same way at half the speed.
		Assert.Equal((-0.25f, true, -1f), (skeleton.move, skeleton.flipped, skeleton.skellyAnim.transform.localScale.x));
		Assert.Equal((-0.125f, true), (blob.move, blob.flipped));
		Assert.InRange(skeleton.x, 11.3f, 14.7f);
		// Sixty frames later the skeleton has turned back to the right and is still inside the
		// same span.
		s.Run("wait 60");
		Assert.Equal(0.25f, skeleton.move);
		Assert.InRange(skeleton.x, 11.3f, 14.7f);
	}

	[Fact]
	public void LavaAndSludgePoolsArePlacedAtTheirTiles()
	{
		GameScene s = Play.Game("2,13,1 4,13,38 5,13,42 6,13,54 7,13,58");
		s.Run("wait 30");
		// Look lists each drawn object as name, sprite and position, and each pool sits at its
		// tile's center, so column 4 gives x 4.5.
		string seen = s.Look();
		Assert.Contains("LavaA spr38 4.50,-12.50", seen);
		Assert.Contains("LavaADeep spr42 5.50,-12.50", seen);
		Assert.Contains("LavaB spr54 6.50,-12.50", seen);
		Assert.Contains("LavaBDeep spr58 7.50,-12.50", seen);
	}

	[Fact]
	public void BossSpewsInReachAndDiesAfterThreeStompsFromItsRight()
	{
		GameScene s = Play.Game("2,13,1 20,13,90 24,13,91 27,13,92");
		Actor boss = s.ms.boss, p = s.Player();
		// Far from the boss no spew appears; after the player walks right, one does.
		s.Run("wait 120");
		Assert.DoesNotContain(s.ms.actors, a => a.ptype == "spew");
		s.Run("Right 60");
		s.Run("wait 100");
		Assert.Contains(s.ms.actors, a => a.ptype == "spew");
		s.Run("wait 200");
		foreach (float stop in new[] { 24.5f, 27.5f, 27.5f })
		{
			(p.x, p.y, p.fy) = (boss.x + 2f, boss.y + 0.5f, 1f);
			s.Run("wait 40");
			Assert.Equal(stop, boss.x);
		}
		Assert.Equal(("dead", 231, s.ms.bossDeadSprite), (boss.state, s.ms.score, boss.sr.sprite));
	}

	[Fact]
	public void DeathCostsALifeAndRespawnsAtTheCheckpointAndTheClockEndsTheGame()
	{
		GameScene s = Play.Game("2,13,1 4,13,12 6,13,52 9,13,48 12,13,38");
		s.Run("Right 80");
		// The life pickup brings lives to 6, and the lava death leaves 5.
		Assert.Equal((true, 5), (s.ms.dead, s.ms.lives));
		s.Run("wait 110");
		s.Player().At(9.5f, -12.5f);
		// Respawning at the checkpoint does not bring back the coin or life already collected.
		Assert.Equal((10, 5, true, true), (s.ms.score, s.ms.lives, s.Find("coin").dontdraw, s.Find("life").dontdraw));

		s = Play.Game("2,13,1");
		// With one second on the clock, time runs out and the game ends with lives unchanged.
		s.ms.gametime = 1;
		s.Run("wait 70");
		s.Run("wait 110");
		Assert.Equal(("gameover", 5, "Ran Out Of Time!"), (s.ms.screen, s.ms.lives, s.endgame.resultText.text));
	}

	[Fact]
	public void CrownFreezesPlayAndTurnsTimeThenLivesIntoPoints()
	{
		GameScene s = Play.Game("2,13,1 3,13,17");
		// Touching the crown at column 3 sets won and freezes play, so Right no longer moves the
		// player.
		s.Run("Right 3");
		Assert.True(s.ms.won && s.ms.gamefrozen);
		float x = s.Player().x;
		// With 30 seconds left, the clock turns into 30 points within 25 frames; then 4 of the 5
		// lives become 2000 points, leaving 1, and the last adds 500 for 2530 on the game-over
		// screen.
		s.ms.gametime = 30;
		s.Run("Right 90");
		Assert.Equal((x, 0, 5), (s.Player().x, s.ms.score, s.ms.lives));
		s.Run("wait 25");
		Assert.Equal((0f, 30, 5), (s.ms.gametime, s.ms.score, s.ms.lives));
		s.Run("wait 290");
		Assert.Equal(("game", 2030, 1), (s.ms.screen, s.ms.score, s.ms.lives));
		s.Run("wait 80");
		Assert.Equal(("gameover", 2530, 0, "You Win!"), (s.ms.screen, s.ms.score, s.ms.lives, s.endgame.gameOverText.text));
		Assert.Equal(s.cam.gamewonTF.position, s.camera.transform.position);
	}

	[Fact]
	public void PauseFreezesPlayUntilResumedOrBackToTitle()
	{
		GameScene s = Play.Game("2,13,1 4,13,12");
		// Cancel opens the pause menu on Resume, and while paused Right does not move the player.
		s.Run("Cancel");
		Assert.Equal((true, "Pause > Resume"), (s.ms.paused, MenuCollection.menuName + " > " + Play.Selected()));
		s.Run("Right 100");
		s.Player().At(2.5f, -12.5f);
		// Submit on Resume closes the menu, and walking right then collects the coin for 10.
		s.Run("Submit");
		s.Run("Right 20");
		Assert.Equal((false, "", 10), (s.ms.paused, MenuCollection.menuName, s.ms.score));
		// A second Cancel closes the pause menu the first one opened.
		s.Run("Cancel");
		s.Run("Cancel");
		Assert.False(s.ms.paused);
		// Down to the item after Resume and Submit returns to the title, resetting the score and
		// the player's position.
		s.Run("Cancel");
		s.Run("Down");
		s.Run("Submit");
		Assert.Equal((false, "title", 0, "Title"), (s.ms.paused, s.ms.screen, s.ms.score, MenuCollection.menuName));
		s.Player().At(2.5f, -12.5f);
	}

	[Fact]
	public void GameOverScreenShowsTheResultAndSubmitGoesBackToTheTitle()
	{
		GameScene s = Play.Game("2,13,1 3,13,12 5,13,38");
		(s.ms.lives, s.ms.gametime, s.ms.framecount) = (0, 480, 1);
		// With zero lives, the lava death after the coin ends the game, and the results show the
		// time as 2:00.
		s.Run("Right 40");
		s.Run("wait 110");
		EndgameScript e = s.endgame;
		Assert.Equal(("gameover", "Game Over!", "2:00", "0", "Final Score: 100", "Ran Out Of Lives!", "Ran Out Of Lives!"),
			(s.ms.screen, e.gameOverText.text, e.timeText.text, e.livesText.text, e.scoreText.text, e.resultText.text, e.resultTextB.text));
		// Every end-screen text and the fade are enabled, and the camera moves to the game-over
		// transform.
		Assert.True(e.endTMPros.All(t => t.enabled) && s.cam.gameOverFade.enabled);
		Assert.Equal(s.cam.gameOverTF.position, s.camera.transform.position);
		// Submit returns to the title, restoring 5 lives, clearing the score and hiding the time
		// text.
		s.Run("Submit");
		Assert.Equal(("title", 5, 0, false), (s.ms.screen, s.ms.lives, s.ms.score, e.timeText.enabled));
	}

	[Fact]
	public void HudShowsTimeAndScoreFlashingRedNearTheEndAndTheLifeIcons()
	{
		GameScene s = Play.Game("2,13,1");
		// Ten minutes show as 10:00 and a score of 0 as "00".
		Assert.Equal(("time: 10:00\nscore: 00", 5), (s.ms.gameTimeAndScoreText.text, s.lifeDisplay.transform.childCount));
		s.ms.gametime = 31;
		s.ms.lives = 2;
		bool[] red = new bool[2];
		// For 81 frames the clock is held at 31 seconds and never shows red; for the next 81 it is
		// held at 30 and shows red on at least one frame.
		for (int i = 0; i < 162; i++)
		{
			s.Frames(1);
			red[i < 81 ? 0 : 1] |= s.ms.gameTimeAndScoreText.text.StartsWith("<color=red>time: 0:3");
			s.ms.gametime = i < 81 ? 31 : 30;
		}
		Assert.Equal((false, true, 2), (red[0], red[1], s.lifeDisplay.transform.childCount));
		Assert.Contains("time: 0:30</color>\nscore: 00", s.ms.gameTimeAndScoreText.text);
	}
}

/*
 * Checks single helpers on a map built by Play.Start: time formatting, the actor box test against
 * solid tiles, the per-side limit search, and the menu list after items are destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Seconds are rounded up before being split into minutes: 75.3 becomes 76, shown as 1:16.
	/// </summary>
	[Theory]
	[InlineData(125f, "2:05")]
	[InlineData(75.3f, "1:16")]
	[InlineData(9.2f, "0:10")]
	[InlineData(600f, "10:00")]
	[InlineData(0f, "0:00")]
	public void FormattimeRoundsSecondsUp(float seconds, string shown)
	{
		Assert.Equal(shown, HelpFuncs.formattime(seconds));
	}

	/// <summary>
	/// Tile 5,5 fills x 5 to 6 and y -6 to -5; the cases put the box's solid range at x from about
	/// 4.55 to 6.45 and y from about -5.4 to -3.5, so the box reaches 0.45 to each side, 1.5 below
	/// and 0.6 above the actor's point.
	/// </summary>
	[Theory]
	[InlineData(5.5f, -4.5f, true)]
	[InlineData(4.56f, -4.5f, true)]
	[InlineData(4.54f, -4.5f, false)]
	[InlineData(6.44f, -4.5f, true)]
	[InlineData(6.46f, -4.5f, false)]
	[InlineData(5.5f, -3.51f, true)]
	[InlineData(5.5f, -3.5f, false)]
	[InlineData(5.5f, -5.39f, true)]
	[InlineData(5.5f, -5.41f, false)]
	public void OverlapssolidSamplesTheFourCornersOfTheBox(float x, float y, bool solid)
	{
		Play.Start("2,13,1 5,5,64#");
		Assert.Equal(solid, PumpCollision.overlapssolid(x, y));
	}

	[Fact]
	public void GetlimitsStepsBackToTheLastOverlapOnceForEachSide()
	{
		GameScene s = Play.Start("2,13,1 10,13,18 20,13,9 5,5,64# 25,4,7");
		Actor skeleton = s.Find("skeleton"), ghost = s.Find("ghost");
		(skeleton.x, skeleton.move, skeleton.maxset) = (9.7f, 0.25f, false);
		// From 9.7 moving right, getlimits steps the skeleton back to 9.6 and records 9.61 as its
		// right limit; with maxset now true, the second call leaves x alone.
		PumpCollision.getlimits(skeleton);
		Assert.Equal(9.6f, skeleton.x, 0.006f);
		Assert.Equal(9.61f, skeleton.maxposx, 0.006f);
		Assert.True(skeleton.maxset);
		skeleton.x = 9.7f;
		PumpCollision.getlimits(skeleton);
		Assert.Equal(9.7f, skeleton.x);
		(ghost.x, ghost.y, ghost.move, ghost.minset) = (5.5f, -3.6f, -0.125f, false);
		PumpCollision.getlimits(ghost);
		Assert.Equal(-3.5f, ghost.y, 0.006f);
		Assert.Equal(-3.51f, ghost.minposy, 0.006f);
		Assert.True(ghost.minset);
	}

	[Fact]
	public void DestroyedMenuItemsAreClearedAndMatchNoNeighbour()
	{
		GameScene s = Play.Start("2,13,1");
		int count = MenuCollection.menuObjects.Count;
		Object.Destroy(s.menus["Controls"].gameObject);
		Object.Destroy(s.menus["Credits"].gameObject);
		// DeselectAll drops both destroyed entries from the list, and Down afterwards still leaves
		// New Game selected.
		MenuCollection.DeselectAll();
		Assert.Equal(count - 2, MenuCollection.menuObjects.Count);
		Assert.DoesNotContain(MenuCollection.menuObjects, m => m == null);
		s.Run("Down");
		Assert.Equal("New Game", Play.Selected());

		// Removing an item before the selected one keeps the selection on it.
		s = Play.Start("2,13,1");
		s.Run("Down 1");
		s.Run("Down 1");
		s.Run("Submit");
		Object.Destroy(s.menus["Controls"].gameObject);
		s.Run("Cancel");
		Assert.Equal(("Title", false), (MenuCollection.menuName, CreditsScript.showCredits));
	}
}

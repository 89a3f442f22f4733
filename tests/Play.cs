using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene on a small map, with the static state of a fresh program start.
/// </summary>
static class Play
{
	/// <summary>
	/// cells: "x,row,cell ..." on an empty map of 40 columns, whose last two rows are solid floor.
	/// </summary>
	public static GameScene Start(string cells, int rows = 16)
	{
		var grid = Enumerable.Range(0, rows).Select(r => Enumerable.Repeat(r >= rows - 2 ? "64#" : "0", 40).ToArray()).ToArray();
		foreach (string[] c in cells.Split(' ').Select(c => c.Split(',')))
		{
			grid[int.Parse(c[1])][int.Parse(c[0])] = c[2];
		}
		MenuCollection.menuName = "Title";
		CreditsScript.showCredits = false;
		MenuCollection.vrRays.Clear();
		MenuCollection.vrSelections.Clear();
		Input.mousePosition = Vector3.zero;
		Time.time = 0;
		UnityEngine.Random.InitState(1);
		var scene = new GameScene(string.Join("\n", grid.Select(r => string.Join(" ", r))));
		scene.Frames(1);
		return scene;
	}

	/// <summary>
	/// The map started and New Game chosen.
	/// </summary>
	public static GameScene Game(string cells, int rows = 16)
	{
		GameScene scene = Start(cells, rows);
		scene.Run("Submit");
		return scene;
	}

	public static Actor Player(this GameScene s) => s.ms.actors[s.ms.playerindex];
	/// <summary>
	/// Positions are compared to a hundredth of a tile, the step the scripts push actors out of walls by.
	/// </summary>
	public static void At(this Actor a, float x, float y)
	{
		Assert.Equal(x, a.x, 0.011f);
		Assert.Equal(y, a.y, 0.011f);
	}

	public static Actor Find(this GameScene s, string typ) => s.ms.actors.First(a => a.typ == typ);
	public static string Selected() => MenuCollection.menuObjects[MenuCollection.selectedIndex].name;
}


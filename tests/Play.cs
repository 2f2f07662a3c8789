using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The scene, input, time and console are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Helpers for driving the game through the host as a player would.
static class Play
{
	// A host that has pressed Start on the splash and loaded Level1.
	public static Host start()
	{
		Host host = new Host();
		host.hold("Start", 1);
		untilPlaying(host);
		return host;
	}

	public static void untilPlaying(Host host)
	{
		for(int i = 0; i < 200 && host.gc.getState() != GameController.gameState.playing; i++)
		{
			host.frame();
		}
		Assert.Equal(GameController.gameState.playing, host.gc.getState());
	}

	public static Mob player(Host host) { return host.gc.getCurrentPlayer(); }

	public static Vector3 pos(Host host) { return host.gc.getPlayerPos(); }

	// Puts the player on a cell and lets the double-tap window pass.
	public static void place(Host host, int row, int col)
	{
		player(host).setPos(16*col, 16*row);
		host.frames(10);
	}

	public static bool dryFloor(Level level, int row, int col)
	{
		return level.getTraversible(row, col, 1);
	}

	// The first cell, row by row, that the test accepts; fails when there is none.
	public static int[] find(Level level, Func<int, int, bool> test)
	{
		for(int row = 0; row < level.getRows(); row++)
		{
			for(int col = 0; col < level.getCols(); col++)
			{
				if(test(row, col))
				{
					return new int[] {row, col};
				}
			}
		}
		throw new Xunit.Sdk.XunitException("no such cell");
	}

	public static string terrain(Level level)
	{
		string text = "";
		for(int row = 0; row < level.getRows(); row++)
		{
			for(int col = 0; col < level.getCols(); col++)
			{
				text += level.getTraversible(row, col, Level.WATER_LAYERS + 1) ? (char)('0' + level.getWaterDepth(row, col)) : '#';
			}
		}
		return text;
	}

	// The player's active part quads.
	public static List<GameObject> quads(Host host)
	{
		List<GameObject> found = new List<GameObject>();
		Transform t = player(host).transform;
		for(int i = 0; i < t.childCount; i++)
		{
			GameObject g = t.GetChild(i).gameObject;
			if(g.name.StartsWith("MobQuad_") && g.active)
			{
				found.Add(g);
			}
		}
		return found;
	}

	public static GameObject named(string name)
	{
		foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if(o.name == name)
			{
				return (GameObject)o;
			}
		}
		return null;
	}

	// Runs the action with standard output captured.
	public static string output(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter text = new StringWriter();
		Console.SetOut(text);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(old);
		}
		return text.ToString();
	}

	public static VoxelItem item(ulong seed)
	{
		PseudoRandom pr = new PseudoRandom();
		pr.Init(seed);
		VoxelItem v = new VoxelItem();
		v.Init(pr);
		return v;
	}
}

/*
 * Checks the level-building pieces on their own. PseudoRandom is compared with the raw bytes of
 * the table it reads, PseudoPerlin with draws from a PseudoRandom of the same seed, and TileDist's
 * searches run on small grids drawn as strings, where '.' is floor and anything else is wall.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The rules that levels rest on: the random table, the noise maps and the searches.
public class LevelRuleTests
{
	[Fact]
	public void PseudoRandomReadsFourTableBytesAndReseedsOnTheLow16Bits()
	{
		byte[] table = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "data", "rand", "file.bytes"));
		PseudoRandom pr = new PseudoRandom();
		// After Init(5), a draw assembles bytes 5 to 8 of the table little-endian, yet the state
		// only moves to 6: each draw advances one byte.
		pr.Init(5);
		uint fifth = (uint)(table[5] | table[6] << 8 | table[7] << 16 | table[8] << 24);
		Assert.Equal(fifth, pr.rand());
		Assert.Equal(6UL, pr.getCurrentStateSeed());
		// A seed of 65536 + 5 draws the same value as 5, so only the low 16 bits are kept.
		pr.reseed(65536 + 5);
		Assert.Equal(fifth, pr.rand());
		// From 65535 the read wraps to bytes 0, 1 and 2, and the state returns to 0.
		pr.reseed(65535);
		Assert.Equal((uint)(table[65535] | table[0] << 8 | table[1] << 16 | table[2] << 24), pr.rand());
		Assert.Equal(0UL, pr.getCurrentStateSeed());
	}

	[Fact]
	public void PseudoPerlinCountsBitsOfLayersWithWiderCells()
	{
		PseudoPerlin one = new PseudoPerlin();
		// Five columns, three rows, one layer. Each row consumes width+1 draws, so the sixth draw
		// of each row and the whole fourth row fall outside the map.
		one.Init(7UL, 5, 3, 1);
		PseudoRandom pr = new PseudoRandom();
		pr.Init(7);
		// One layer: a draw's low bit a cell, in rows of width+1 draws.
		for(int row = 0; row < 4; row++)
		{
			for(int col = 0; col < 6; col++)
			{
				uint bit = pr.rand() % 2;
				if(row < 3 && col < 5)
				{
					Assert.Equal(bit, one.getValue(row, col));
				}
			}
		}
		// A second layer adds one bit to each 2x2 block.
		PseudoPerlin two = new PseudoPerlin();
		// With a second layer each cell gains 0 or 1, and every cell of a 2x2 block gains the
		// same: cell (1,3) matches its block's corner (0,2).
		two.Init(7UL, 5, 3, 2);
		for(int row = 0; row < 3; row++)
		{
			for(int col = 0; col < 5; col++)
			{
				int added = two.getValue(row, col) - one.getValue(row, col);
				Assert.InRange(added, 0, 1);
				Assert.Equal(two.getValue(row - row%2, col - col%2) - one.getValue(row - row%2, col - col%2), added);
			}
		}
	}

	[Fact]
	public void PseudoPerlinReadsOutsideTheMapAsZero()
	{
		PseudoPerlin map = new PseudoPerlin();
		// On a 4x4 map, index -1 or 4 on either axis reads 0 and is never above a threshold, not
		// even 0.
		map.Init(3UL, 4, 4, 4);
		Assert.Equal(0, map.getValue(-1, 0));
		Assert.Equal(0, map.getValue(0, -1));
		Assert.Equal(0, map.getValue(4, 0));
		Assert.Equal(0, map.getValue(0, 4));
		Assert.False(map.isAboveThreshold(-1, 0, 0));
		Assert.False(map.isAboveThreshold(0, 4, 0));
	}

	/// <summary>
	/// Each row must be at least as long as the first; '.' becomes 1 and every other character 0.
	/// </summary>
	static byte[,] grid(params string[] rows)
	{
		byte[,] g = new byte[rows.Length,rows[0].Length];
		for(int r = 0; r < rows.Length; r++)
		{
			for(int c = 0; c < rows[0].Length; c++)
			{
				g[r,c] = (byte)(rows[r][c] == '.' ? 1 : 0);
			}
		}
		return g;
	}

	static HashSet<byte> FLOOR = new HashSet<byte> {1};

	[Fact]
	public void ConnectedFindsTheEndOrTheClosestCellReached()
	{
		byte[,] g = grid("#######", "#..#..#", "#..#..#", "#######");
		// When the end can be reached, the result is the end itself at distance 0.
		TileDist reached = TileDist.connected(1, 1, 2, 2, g, FLOOR);
		Assert.Equal(new[] {2, 2, 0}, new[] {reached.row, reached.col, reached.dist});
		// Column 3 walls the two rooms apart, so (1,2) is the closest cell reached: |5 - 2| = 3
		// from the end.
		TileDist closest = TileDist.connected(1, 1, 1, 5, g, FLOOR);
		Assert.Equal(new[] {1, 2, 3}, new[] {closest.row, closest.col, closest.dist});
	}

	[Fact]
	public void AStarFindsAShortestPathAroundWalls()
	{
		byte[,] g = grid("######", "#....#", "#.##.#", "#.#..#", "######");
		// A wall at (3,2) sits between the ends, so the path climbs column 1, crosses row 1 and
		// descends column 4: nine cells.
		List<Vector2> path = TileDist.AStar(3, 1, 3, 3, g, FLOOR);
		Assert.Equal(9, path.Count);
		Assert.Equal(new Vector2(3, 1), path[0]);
		Assert.Equal(new Vector2(3, 3), path[8]);
		for(int i = 1; i < path.Count; i++)
		{
			Assert.Equal(1f, Mathf.Abs(path[i].x - path[i-1].x) + Mathf.Abs(path[i].y - path[i-1].y));
			Assert.Equal(1, g[(int)path[i].x,(int)path[i].y]);
		}
		// A walled-off end gives the way to the closest cell reached.
		byte[,] shut = grid("######", "#..#.#", "######");
		// (1,3) is wall, so the path stops at (1,2), the reachable cell nearest to (1,4).
		Assert.Equal(new Vector2(1, 2), TileDist.AStar(1, 1, 1, 4, shut, FLOOR)[1]);
	}

	[Fact]
	public void SortedUniqueSortsByDistanceAndDropsRepeats()
	{
		// The second (1,1,5) is dropped as a repeat, and the rest are ordered 2, 5, 9.
		List<TileDist> l = new List<TileDist> {new TileDist(1, 1, 5), new TileDist(0, 0, 2), new TileDist(1, 1, 5), new TileDist(2, 2, 9)};
		Assert.Equal(new[] {2, 5, 9}, TileDist.sortedUnique(l).ConvertAll(t => t.dist));
	}
}

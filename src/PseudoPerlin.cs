/*
 * Builds a fixed grid of small integer noise values from seeded random bits, layered at several
 * block sizes, and answers point and threshold queries on it. Init must run before getValue or
 * isAboveThreshold. The shorter Init overloads fill in defaults of 4 levels, height 10, width 10
 * and seed 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class PseudoPerlin
{
	List<List<byte>> data;

	public PseudoPerlin()
	{
        
    }

    public void Init(ulong seed, int width, int height, int numlevels)
	{
		PseudoRandom rand = new PseudoRandom();
		rand.Init(seed);
		
		// Holds one grid of random bits per level. Level i covers blocks of (i+1)x(i+1) cells, so
		// it needs height/(i+1)+1 rows and width/(i+1)+1 columns to cover every cell.
		List<List<List<bool>>> random = new List<List<List<bool>>>();
		List<List<bool>> rrow = new List<List<bool>>();
		List<bool> rpix = new List<bool>();
		for ( int i = 0; i < numlevels; i++ )
		{
			rrow = new List<List<bool>>();
			for ( int row = 0; row < height/(i+1) + 1; row++ )
			{
				rpix = new List<bool>();
				for ( int col = 0; col < (width)/(i+1) + 1; col++ )
				{
					// Only the lowest bit of each generator result is kept.
					rpix.Add( rand.rand()%2 != 0 );
				}
				rrow.Add( rpix );
			}
			random.Add( rrow );
		}

		data = new List<List<byte>>();
		List<byte> dcol = new List<byte>();
		for ( int row = 0; row < height; row++ )
		{
			dcol = new List<byte>();
			for ( int col = 0; col < width; col++ )
			{
				byte val = 0;
				// Each cell counts the levels whose block bit is set, giving 0 to numlevels. With
				// 4 levels, cell (5,2) reads blocks [5][2], [2][1], [1][0] and [1][0].
				for ( int i = 0; i < numlevels; i++ ) 
				{
					if ( random[i][row/(i+1)][col/(i+1)] ) val++;
				}
				dcol.Add( val );
			}
			data.Add( dcol );
		}
	}


    public void Init(uint seed, int width, int height)
	{
		Init(seed, width, height, 4);
    }

	public void Init(uint seed, int width)
	{
		Init(seed,width,10);
	}

	public void Init(uint seed)
	{
		Init(seed,10);
	}

	public void Init()
	{
		Init(0);
	}

	public byte getValue(int row, int col)
	{
		// Out-of-range coordinates read as 0 instead of throwing.
		if ( row < 0 || col < 0 || row >= data.Count || col >= data[row].Count )
		{
			return 0;
		}
		return data[row][col];
	}

	public bool isAboveThreshold(int row, int col, byte thresh)
	{
		// The threshold test is strict, and out-of-range cells count as below it.
		if ( row < 0 || col < 0 || row >= data.Count || col >= data[row].Count )
		{
			return false;
		}
		return data[row][col] > thresh;
	}

}

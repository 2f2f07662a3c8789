/*
 * Provides grid search helpers over a byte terrain map, where a tile is passable when its byte is
 * in the traversible set. connected runs a greedy best-first walk and reports the reached tile
 * nearest the goal. AStar returns a row/column path toward the goal. Both order their work with an
 * array of buckets indexed by an integer priority and pop from the lowest non-empty bucket.
 * TileDist carries a position and that priority, and sortedUnique orders such records by it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TileDist
{
	public static bool DEBUG = false;

	public int row;
	public int col;
	public int dist;
	
	public TileDist()
	{
		row = 0;
		col = 0;
		dist = 0;
	}
	
	public TileDist( int nrow, int ncol, int ndist )
	{
		row = nrow;
		col = ncol;
		dist = ndist;
	}
	
	public TileDist( TileDist other )
	{
		row = other.row;
		col = other.col;
		dist = other.dist;
	}
	
	/// <summary>
	/// Orders by dist only, ignoring rows and columns, so records with equal dist have no defined
	/// order after sorting.
	/// </summary>
	static public int Compare(TileDist self, TileDist other)
	{
		return self.dist - other.dist;
	}
	
	public bool Equals(TileDist other)
	{
		return dist == other.dist && row == other.row && col == other.col;
	}
	
	static public TileDist connected( int startrow, int startcol, int endrow, int endcol, byte[,] terr, HashSet<byte> traversible )
	{
		bool[,] visited = new bool[terr.GetLength(0),terr.GetLength(1)];
		
		// Works as a bucket queue: list k holds tiles with priority k, and there is one bucket per
		// terrain cell.
		List<List<TileDist>> to_visit = new List<List<TileDist>>();
		
		TileDist closest = new TileDist(startrow, startcol, Mathf.Abs(endrow-startrow)+Mathf.Abs(endcol-startcol));
		
		for ( int row = 0; row < terr.GetLength(0); row++ )
		{
			for ( int col = 0; col < terr.GetLength(1); col++ )
			{
				visited[row,col] = false;
				to_visit.Add(new List<TileDist>());
			}
		}
		
		to_visit[closest.dist].Add( new TileDist(closest) );
		
		bool found = false;
		
		// Counts queued entries. A tile may sit in several buckets, and the visited test after
		// popping skips the repeats.
		int work_left = 1;
		
		while ( !found && work_left > 0 )
		{
			int curr = 0;
			
			// Scans up from bucket 0 to find the smallest priority. The loop runs only while
			// work_left is positive, so a non-empty bucket exists.
			for ( curr = 0; to_visit[curr].Count == 0; curr++ );
			
			TileDist next = new TileDist(to_visit[curr][0]);
			
			// closest ends as the popped tile with the smallest Manhattan distance to the goal,
			// which is dist 0 when the goal was reached.
			if ( next.dist < closest.dist )
				closest = next;
			
			to_visit[curr].RemoveAt(0);
			--work_left;
			
			int r = next.row;
			int c = next.col;
			if ( !visited[r,c] )
			{			
				visited[r,c] = true;

				// Neighbours are read at r±1 and c±1 without bounds checks, so every tile reached
				// must have all four neighbours inside terr.
				if ( traversible.Contains(terr[r-1,c]) && !visited[r-1,c] )
				{
					int val = Mathf.Abs(endrow-r+1)+Mathf.Abs(endcol-c);
					to_visit[val].Add( new TileDist(r-1,c,val) );
					++work_left;
				}

				if ( traversible.Contains(terr[r,c+1]) && !visited[r,c+1] )
				{
					int val = Mathf.Abs(endrow-r)+Mathf.Abs(endcol-c-1);
					to_visit[val].Add( new TileDist(r,c+1,val) );
					++work_left;
				}

				if ( traversible.Contains(terr[r+1,c]) && !visited[r+1,c] )
				{
					// The priority is only the neighbour's Manhattan distance to the goal. With
					// the goal at (5,5), stepping from (3,5) to (4,5) files the new tile under
					// bucket 1.
					int val = Mathf.Abs(endrow-r-1)+Mathf.Abs(endcol-c);
					to_visit[val].Add( new TileDist(r+1,c,val) );
					++work_left;
				}

				if ( traversible.Contains(terr[r,c-1]) && !visited[r,c-1] )
				{
					int val = Mathf.Abs(endrow-r)+Mathf.Abs(endcol-c+1);
					to_visit[val].Add( new TileDist(r,c-1,val) );
					++work_left;
				}

				// The goal test comes after expansion, so the goal's neighbours are still queued,
				// but the loop stops before popping them.
				if ( r == endrow && c == endcol )
				{
					found = true;
				}

				if ( DEBUG )
					Debug.Log( "processed.  found=" + found );
				
			}
			
		}
		
		return closest;
	}
	
	static public List<Vector2> AStar( int startrow, int startcol, int endrow, int endcol, byte[,] terr, HashSet<byte> traversible )
	{
		// visited[r,c] holds the path from the start to that tile, inclusive, as Vector2(row,
		// col). An empty list means the tile is not yet reached, and each tile's path is set only
		// once.
		List<Vector2>[,] visited = new List<Vector2>[terr.GetLength(0),terr.GetLength(1)];
		
		List<List<TileDist>> to_visit = new List<List<TileDist>>();
		
		TileDist closest = new TileDist(startrow, startcol, Mathf.Abs(endrow-startrow)+Mathf.Abs(endcol-startcol));
		
		for ( int row = 0; row < terr.GetLength(0); row++ )
		{
			for ( int col = 0; col < terr.GetLength(1); col++ )
			{
				visited[row,col] = new List<Vector2>();
				to_visit.Add(new List<TileDist>());
			}
		}
		
		to_visit[closest.dist].Add( new TileDist(closest) );
		// The start's path is just itself, so a path's Count is the number of steps taken plus
		// one.
		visited[closest.row,closest.col].Add( new Vector2( closest.row, closest.col ) );
		
		bool found = false;
		
		int work_left = 1;
		
		while ( !found && work_left > 0 )
		{
			int curr = 0;
			
			for ( curr = 0; to_visit[curr].Count == 0; curr++ );
			
			TileDist next = new TileDist(to_visit[curr][0]);
			
			// dist here includes the path length, so nearness to the goal is recomputed from
			// coordinates.
			if ( Mathf.Abs(endrow-next.row)+Mathf.Abs(endcol-next.col) <
			    Mathf.Abs(endrow-closest.row)+Mathf.Abs(endcol-closest.col) )
				closest = next;
			
			to_visit[curr].RemoveAt(0);
			--work_left;
			
			// The goal is tested before expansion, so the search ends as soon as the goal is
			// popped.
			if (next.row == endrow && next.col == endcol)
			{
				found = true;
			}
			else
			{
				int r = next.row-1;
				int c = next.col;
				if ( traversible.Contains(terr[r,c]) && visited[r,c].Count == 0 )
				{
					visited[r,c] = new List<Vector2>(visited[next.row,next.col]);
					visited[r,c].Add( new Vector2( r, c ) );
					// The priority is the Manhattan distance plus the path length.
					int val = Mathf.Abs(endrow-r)+Mathf.Abs(endcol-c) + visited[r,c].Count;
					to_visit[val].Add( new TileDist(r,c,val) );
					++work_left;
				}

				r = next.row;
				c = next.col+1;
				if ( traversible.Contains(terr[r,c]) && visited[r,c].Count == 0 )
				{
					visited[r,c] = new List<Vector2>(visited[next.row,next.col]);
					visited[r,c].Add( new Vector2( r, c ) );
					// From start (2,2) to goal (2,5), the step to (2,3) has a two-entry path and
					// distance 2, so it goes to bucket 4.
					int val = Mathf.Abs(endrow-r)+Mathf.Abs(endcol-c) + visited[r,c].Count;
					to_visit[val].Add( new TileDist(r,c,val) );
					++work_left;
				}
				
				r = next.row+1;
				c = next.col;
				if ( traversible.Contains(terr[r,c]) && visited[r,c].Count == 0 )
				{
					visited[r,c] = new List<Vector2>(visited[next.row,next.col]);
					visited[r,c].Add( new Vector2( r, c ) );
					int val = Mathf.Abs(endrow-r)+Mathf.Abs(endcol-c) + visited[r,c].Count;
					to_visit[val].Add( new TileDist(r,c,val) );
					++work_left;
				}
				
				r = next.row;
				c = next.col-1;
				if ( traversible.Contains(terr[r,c]) && visited[r,c].Count == 0 )
				{
					visited[r,c] = new List<Vector2>(visited[next.row,next.col]);
					visited[r,c].Add( new Vector2( r, c ) );
					int val = Mathf.Abs(endrow-r)+Mathf.Abs(endcol-c) + visited[r,c].Count;
					to_visit[val].Add( new TileDist(r,c,val) );
					++work_left;
				}
			}
			
			if ( DEBUG )
				Debug.Log( "processed.  found=" + found );
			
		}
		
		// Returns the path to the goal when the goal was found; otherwise it returns the path to
		// the popped tile nearest the goal. The list is the one stored in visited.
		return visited[closest.row,closest.col];
	}

	
	static public List<TileDist> sortedUnique(List<TileDist> l)
	{
		// Sorts the caller's list in place. An entry is then kept only when it differs in row,
		// column or dist from the last kept entry.
		l.Sort( Compare );
		
		List<TileDist> result = new List<TileDist>();
		
		TileDist prev = null;
		
		for ( int i = 0; i < l.Count; i++ )
		{
			if ( prev == null || !prev.Equals(l[i]) )
			{
				result.Add(l[i]);
				prev = new TileDist(l[i]);
			}
		}
		
		return result;
	}

}

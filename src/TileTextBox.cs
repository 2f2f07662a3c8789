/*
 * Lays out a string as a hierarchy of 16x16 glyph tiles under this object. It wraps by word inside
 * an optional box and stops at the box height. Each call destroys the previous text and rebuilds
 * it. Characters go into a word holder, which is emptied onto the current line object at each
 * space or newline. When the line overflows, the word holder moves to a new line.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileTextBox : MonoBehaviour 
{

	private GameObject textRoot;
	private List<GameObject> lineRoots;

	/// <summary>
	/// A zero width or height means no limit on that axis.
	/// </summary>
	private Rect box = new Rect(0,0,0,0);

	// Use this for initialization
	void Start () 
	{

	}

	public void setBox( Rect _box )
	{
		box = _box;
	}

	public void SetString( string s, TileFont f )
	{
		SetString( s, f, box );
	}

	public void SetString( string s, TileFont f, Rect _box )
	{
		box = _box;

		if ( textRoot != null )
        {
            Destroy(textRoot);
        }

		textRoot = new GameObject();
		textRoot.name = "Text: " + s;
		textRoot.transform.parent = transform;
		textRoot.transform.localPosition = new Vector3(box.xMin,box.yMin,0);
		textRoot.transform.localEulerAngles = Vector3.zero;
		textRoot.transform.localScale = Vector3.one;

		// Each line is its own object, offset 16 units per line from textRoot.
		lineRoots = new List<GameObject>();
		lineRoots.Add(new GameObject());
		lineRoots[lineRoots.Count-1].transform.parent = textRoot.transform;
		lineRoots[lineRoots.Count-1].transform.localPosition = Vector3.zero;
		lineRoots[lineRoots.Count-1].transform.localScale = Vector3.one;


		int i;

		int horizOff = 0;

		int numlines = 0;

		int horiz_bump = 0;

		// currLine holds the word being typed. Its tiles use offsets within the word, and the
		// object itself sits at the line's current x.
		GameObject currLine = new GameObject();
		currLine.transform.parent = textRoot.transform;
		currLine.transform.localPosition = Vector3.zero;
		currLine.transform.localScale = Vector3.one;

		// With a height of 32 only two lines fit: once a third line starts, (2+1)*16 exceeds 32
		// and the loop ends.
		for ( i = 0; i < s.Length && ( box.height == 0 || (numlines+1)*16 <= box.height ); i++ )
		{
			char c = s[i];

			if ( f.GetCharTex(c) != null )
			{
				GameObject tile = TileUtils.NewTile(16,16,currLine.transform,true,Color.white);
				tile.name = "Char " + c;
				tile.transform.localPosition = new Vector3( horizOff, 0, 0 );
				
				tile.renderer.material.mainTexture = f.GetCharTex(c);
			}

			horizOff += f.GetCharWidth(c);

			if ( c == ' ' || c == '\n' )
			{
				// Adds the finished word, space included, to the line width. Its tiles move to the
				// line object and keep their world positions.
				horiz_bump += horizOff;
				horizOff = 0;
				while ( currLine.transform.GetChildCount() > 0 )
				{
					currLine.transform.GetChild(0).parent = lineRoots[lineRoots.Count-1].transform;
				}
				currLine.transform.localPosition = new Vector3(horiz_bump, 0, 0);
			}

			// A word that pushes the line past the width wraps, unless it is the first on the
			// line. With width 20, "abc " brings horiz_bump to 20, and a 5-wide "d" makes 25, so
			// the holder with "d" moves to a new line at x 0.
			if ( ( box.width != 0 && horiz_bump + horizOff > box.width && horiz_bump != 0) || c == '\n' )
			{
				numlines++;
				lineRoots.Add(new GameObject());
				lineRoots[lineRoots.Count-1].transform.parent = textRoot.transform;
				lineRoots[lineRoots.Count-1].transform.localPosition = new Vector3(0,numlines*16,0);
				lineRoots[lineRoots.Count-1].transform.localScale = Vector3.one;
				currLine.transform.parent = lineRoots[lineRoots.Count-1].transform;
				currLine.transform.localPosition = Vector3.zero;
				horiz_bump = 0;
			}
			
			// Once a line beyond the height is opened, the pending word's tiles are dropped along
			// with their holder.
			if ( box.height != 0 && (numlines + 1) * 16 > box.height)
			{
				Object.Destroy(currLine);
				currLine = new GameObject();
			}


		}

		// Flushes the last word, which has no trailing space, onto the final line.
		while ( currLine.transform.GetChildCount() > 0 )
		{
			currLine.transform.GetChild(0).parent = lineRoots[lineRoots.Count-1].transform;
		}

		Object.Destroy(currLine);
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}

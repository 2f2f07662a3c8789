/*
 * Creates quad tiles and builds transformed copies of 16x16 textures: half-scaling, rotation,
 * translation and desaturation. The resampling methods flip the source vertically with mirrorV
 * first and flip the result back, so their row loops run from the image's top row down. They also
 * fill the result with transparent white before copying pixels. Each transform returns a new
 * applied texture, while mirrorV changes the pixels of the texture it is given.
 */
using UnityEngine;

public class TileUtils
{
	public enum rotate_mode { ccw90, ccw45, cw90, cw45, cw180, arbitrary }

	public enum scale_mode { horizontal, vertical, both }

	public TileUtils()
	{		
	}


	public static GameObject NewTile( int width, int height, Transform parent, bool transparent, Color color )
	{
		
		// Instantiates the quad prefab and stretches it to width by height along its x and z axes.
		GameObject tile = Object.Instantiate(Resources.Load("models/simpleQuad", typeof(GameObject))) as GameObject;
		
		tile.transform.localScale = new Vector3( width, 1, height );
		
		// Scale is set before parenting, and assigning transform.parent keeps the world scale, so
		// width and height stay world-space sizes.
		tile.transform.parent = parent;
		
		if ( transparent )
		{
			// Transparent tiles blend by alpha and take half the colour as their tint. Opaque
			// tiles use a self-lit shader with the plain colour.
			tile.renderer.material.shader = Shader.Find("Particles/Alpha Blended");
			tile.renderer.material.SetColor("_TintColor",color*0.5f);
		}
		else
		{
			tile.renderer.material.shader = Shader.Find("Self-Illumin/VertexLit");
			tile.renderer.material.color = color;
		}
		
		return tile;
	}

	public static Texture2D mirrorV(Texture2D source)
	{
		// Swaps rows i and 15-i for i from 0 to 7, in place on the passed texture and without
		// Apply. The returned object is the argument itself.
		Color[] storeRow;
		//loop through the rows which we have to go through (up to halfway)
		for(int i = 0; i < 8; i++)
		{
			//get the colours of the current row
			storeRow = source.GetPixels (0, i, 16, 1); 
			
			//set the current row the the colours of the bottom row
			source.SetPixels (0, i, 16, 1, source.GetPixels(0, 15-i, 16, 1));
			
			//set the bottom row's colours to the colours stored from the current row
			source.SetPixels(0, 15-i, 16, 1, storeRow);
		}
		
		return source;
	}

	public static Texture2D halfScale( Texture2D source  )
	{
		return halfScale(source, scale_mode.both);
	}
	public static Texture2D halfScale( Texture2D source, scale_mode mode )
	{
		return halfScale(source, mode, false);
	}

	public static Texture2D halfScale( Texture2D source, scale_mode mode, bool aa )
	{
		source = mirrorV(source);
		
		Texture2D result = new Texture2D(16,16,source.format,false);
		result.filterMode = source.filterMode;
		result.wrapMode = source.wrapMode;

		Color[] c = new Color[4];

		Color transparent = Color.white;

		Color[] hmp = new Color[2];
		Color[] vmp = new Color[2];
		Color bop = Color.white;

		transparent = Color.white;
		transparent.a = 0;
		
		for ( int row = 0; row < 16; row++ )
		{
			for ( int col = 0; col < 16; col++ )
			{
				result.SetPixel(col,row,transparent);
			}
		}
		
		// Each pass reads one 2x2 block: c[0] and c[1] from this row, and c[2] and c[3] from the
		// next.
		for ( int row = 0; row < 16; row+=2 )
		{
			for ( int col = 0; col < 16; col+=2 )
			{
				c[0] = source.GetPixel(col,row);
				c[1] = source.GetPixel(col+1,row);
				c[2] = source.GetPixel(col,row+1);
				c[3] = source.GetPixel(col+1,row+1);
				if ( mode == scale_mode.horizontal )
				{
					hmp[0] = Color.white;
					hmp[1] = Color.white;
					for ( int i = 0; i < 4; i++ )
					{
						// Alpha is the plain mean, while colour channels are averaged weighted by
						// alpha, so transparent pixels add no colour. An opaque red next to a
						// fully transparent blue gives red at alpha 0.5.
						if ( i == 3 )
						{
							hmp[0][i] = ( c[0][i]+c[1][i] ) / 2;
						}
						else
						{
							float num = 0;
							float den = 0;
							num += c[0][i] * c[0][3];
							den += c[0][3];
							num += c[1][i] * c[1][3];
							den += c[1][3];
							hmp[0][i] = num / den;
						}

						if ( i == 3 )
						{
							hmp[1][i] = ( c[2][i] + c[3][i] ) / 2;
						}
						else
						{
							float num = 0;
							float den = 0;
							num += c[2][i] * c[2][3];
							den += c[2][3];
							num += c[3][i] * c[3][3];
							den += c[3][3];
							hmp[1][i] = num / den;
						}
					}

					// Merged columns land in x 4 to 11, centring the 8-wide result, while rows
					// keep their place.
					int x = col/2 + 4;
					// Without anti-aliasing, alpha snaps to 0 or 1 and only values strictly above
					// 0.5 become 1. The red example above therefore becomes fully transparent.
					if ( !aa )
					{
						if ( hmp[0][3] > .5f )
						{
							hmp[0][3] = 1;
						}
						else
						{
							hmp[0][3] = 0;
						}
						if ( hmp[1][3] > .5f )
						{
							hmp[1][3] = 1;
						}
						else
						{
							hmp[1][3] = 0;
						}
					}

					result.SetPixel(x,row,hmp[0]);
					result.SetPixel(x,row+1,hmp[1]);

				}
				if ( mode == scale_mode.vertical )
				{
					vmp[0] = Color.white;
					vmp[1] = Color.white;
					for ( int i = 0; i < 4; i++ )
					{
						if ( i == 3 )
						{
							vmp[0][i] = ( c[0][i]+c[2][i] ) / 2;
						}
						else
						{
							float num = 0;
							float den = 0;
							num += c[0][i] * c[0][3];
							den += c[0][3];
							num += c[2][i] * c[2][3];
							den += c[2][3];
							vmp[0][i] = num / den;
						}
						
						if ( i == 3 )
						{
							vmp[1][i] = ( c[1][i] + c[3][i] ) / 2;
						}
						else
						{
							float num = 0;
							float den = 0;
							num += c[1][i] * c[1][3];
							den += c[1][3];
							num += c[3][i] * c[3][3];
							den += c[3][3];
							vmp[1][i] = num / den;
						}
					}
					
					// Vertical mode merges rows into y 4 to 11 and keeps columns in place.
					int y = row/2 + 4;
					if ( !aa )
					{
						if ( vmp[0][3] > .5f )
						{
							vmp[0][3] = 1;
						}
						else
						{
							vmp[0][3] = 0;
						}
						if ( vmp[1][3] > .5f )
						{
							vmp[1][3] = 1;
						}
						else
						{
							vmp[1][3] = 0;
						}
					}
					
					result.SetPixel(col,y,vmp[0]);
					result.SetPixel(col+1,y,vmp[1]);
				}
				if ( mode == scale_mode.both )
				{
					bop = Color.white;
					for ( int i = 0; i < 4; i++ )
					{
						if ( i == 3 )
						{
							bop[i] = ( c[0][i]+c[1][i]+c[2][i]+c[3][i] ) / 4;
						}
						else
						{
							float num = 0;
							float den = 0;
							num += c[0][i] * c[0][3];
							den += c[0][3];
							num += c[1][i] * c[1][3];
							den += c[1][3];
							num += c[2][i] * c[2][3];
							den += c[2][3];
							num += c[3][i] * c[3][3];
							den += c[3][3];
							bop[i] = num / den;
						}
					}
					
					// Both axes are halved into the centred 8x8 block from (4,4) to (11,11).
					int x = col/2 + 4;
					int y = row/2 + 4;
					if ( !aa )
					{
						if ( bop[3] > .5f )
						{
							bop[3] = 1;
						}
						else
						{
							bop[3] = 0;
						}
					}

					result.SetPixel(x,y,bop);
				}

			}
		}
		
		// Flipping back restores the normal row order before Apply uploads the pixels.
		result = mirrorV(result);
		
		result.Apply();
		
		return result;
	}

	public static Texture2D rotate( Texture2D source, rotate_mode mode )
	{
		return rotate(source,mode,0);
	}

	public static Texture2D rotate( Texture2D source, rotate_mode mode, float angle )
	{
		return rotate(source,mode,angle,false);
	}

	public static Texture2D rotate( Texture2D source, rotate_mode mode, float angle, bool wrap )
	{
		source = mirrorV(source);
		
		Texture2D result = new Texture2D(16,16,source.format,false);
		result.filterMode = source.filterMode;
		result.wrapMode = source.wrapMode;

		Color transparent;
		float a, m, an;
		
		int n, l;

		// ccw45 and cw45 fix the angle at plus or minus a quarter pi. Other modes take angle in
		// degrees, which the 90 and 180 modes ignore.
		if ( mode == rotate_mode.ccw45 )
			an = Mathf.PI/4;
		else if ( mode == rotate_mode.cw45 )
			an = -Mathf.PI/4;
		else
			an = angle*Mathf.Deg2Rad;

		transparent = Color.white;
		transparent.a = 0;
		for ( int row = 0; row < 16; row++ )
		{
			for ( int col = 0; col < 16; col++ )
			{
				result.SetPixel(col,row,transparent);
			}
		}


		bool doPix;
		
		// Works backwards: for each result pixel (col,row), n and l give the source x and y to
		// copy.
		for ( int row = 0; row < 16; row++ )
		{
			for ( int col = 0; col < 16; col++ )
			{
				doPix = true;
								
				switch ( mode )
				{
				case rotate_mode.ccw90:
					// ccw90 fills result (col,row) from source (15-row, col), so the result's
					// top-left pixel takes the source's top-right one.
					n = 15-row;
					l = col;
					break;
				case rotate_mode.cw90:
					n = row;
					l = 15-col;
					break;
				case rotate_mode.cw180:
					n = 15-col;
					l = 15-row;
					break;
				default:
					// Converts the pixel to polar form about the centre 7.5, with rows negated so
					// that angles turn counterclockwise on screen. It then subtracts the angle and
					// rounds back to the nearest source pixel.
					a = Mathf.Atan2( -(row-7.5f), (col-7.5f) );
					m = Mathf.Sqrt( (row-7.5f)*(row-7.5f) + (col-7.5f)*(col-7.5f) );
					a -= an;
					n = Mathf.RoundToInt( m*Mathf.Cos(a)+7.5f );
					// C# % keeps the sign, so 16 is added back to wrap negative coordinates.
					if ( wrap )
						n = (n%16+16)%16;
					else
						doPix = doPix && ( n >= 0 && n < 16 );
					l = Mathf.RoundToInt( -m*Mathf.Sin(a)+7.5f );
					if ( wrap )
						l = (l%16+16)%16;
					else
						doPix = doPix && ( l >= 0 && l < 16 );
					break;
				}
				// doPix stays true for the fixed rotations. Without wrap, the angle path clears it
				// when either source coordinate falls outside 0..15, which leaves that result
				// pixel transparent.
				if ( doPix )
					result.SetPixel(col,row,source.GetPixel(n,l));
			}
		}		
		
		result = mirrorV(result);
		
		result.Apply();
		
		return result;
	}

	public static Texture2D translate( Texture2D source, int x, int y )
	{
		return translate(source,x,y,false);
	}

	public static Texture2D translate( Texture2D source, int x, int y, bool wrap )
	{
		// Shifts content x pixels right and y pixels down in image rows. With wrap, pixels pushed
		// off one side re-enter on the other; otherwise the gap stays transparent.
		source = mirrorV(source);
		
		Texture2D result = new Texture2D(16,16,source.format,false);
		result.filterMode = source.filterMode;
		result.wrapMode = source.wrapMode;

		Color transparent = Color.white;
		transparent.a = 0;

		for ( int row = 0; row < 16; row++ )
		{
			for ( int col = 0; col < 16; col++ )
			{
                // Result (col,row) copies source (col-x,row-y). With x 3 and no wrap, columns 0 to
                // 2 stay transparent and column 3 takes source column 0.
                if (wrap || ( col - x <= 15 && col - x >= 0 && row - y <= 15 && row - y >= 0 ))
				    result.SetPixel(col,row,source.GetPixel(((col-x)%16+16)%16,((row-y)%16+16)%16));
				else
					result.SetPixel(col,row,transparent);
			}
		}
		
		result = mirrorV(result);
		
		result.Apply();
		
		return result;
	}

	public static Texture2D desaturate( Texture2D source )
	{
		Texture2D result = new Texture2D(16,16,source.format,false);
		result.filterMode = source.filterMode;
		result.wrapMode = source.wrapMode;

		for ( int row = 0; row < 16; row++ )
		{
			for ( int col = 0; col < 16; col++ )
			{
				Color pix = source.GetPixel(col,row);
				// Each pixel becomes grey at its largest colour channel and keeps its alpha, so
				// (0.2, 0.6, 0.4) becomes 0.6 grey. No flip is needed because pixels map one to
				// one.
				float a = Mathf.Max(pix[0],Mathf.Max(pix[1],pix[2]));
				pix[0] = a;
				pix[1] = a;
				pix[2] = a;
				result.SetPixel(col,row,pix);
			}
		}
		
		result.Apply();
		
		return result;
	}
}

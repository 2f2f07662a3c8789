using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A piece of junk made of a metal: a solid turned about an axis, slice by slice. Each slice is a
/// 16x16 grid of cells around the axis at 7.5,7.5; a cell is solid when its distance from the axis
/// is within both the slice's lathe height and the radial height of its 45 degree sector.
/// </summary>
public class VoxelItem
{
	public enum metal {tin, copper, brass, iron, steel, aluminum, titanium, gold, mithril, star};
	public enum rotation_axis {x_right, y_up, z_towards};
	public enum projection_side {top};
	public enum projection_angle {pitch_down, pitch_up, yaw_ccw};

	static Color[] metalColors = {
		new Color(0.75f, 0.75f, 0.7f), new Color(0.85f, 0.5f, 0.3f), new Color(0.85f, 0.75f, 0.35f),
		new Color(0.5f, 0.5f, 0.55f), new Color(0.7f, 0.75f, 0.8f), new Color(0.85f, 0.87f, 0.9f),
		new Color(0.6f, 0.6f, 0.7f), new Color(1f, 0.85f, 0.2f), new Color(0.7f, 0.9f, 1f), new Color(1f, 1f, 0.6f)
	};

	private ulong seed;
	private metal mat;
	private int length;
	private int[] latheHeights;
	private int[] radialHeights = new int[8];
	//x = column, y = row, z = slice
	private bool[,,] solid = new bool[16,16,16];
	private int[] crossSections = new int[16];
	private Dictionary<int, Texture2D> frames = new Dictionary<int, Texture2D>();

	public void Init(PseudoRandom pr)
	{
		// The seed is the table position before any draw, so the same position makes the same item.
		seed = pr.getCurrentStateSeed();
		mat = (metal)(pr.rand() % 10);
		length = 2 + (int)(pr.rand() % 15);

		latheHeights = new int[length];
		latheHeights[0] = 1 + (int)(pr.rand() % 8);
		for(int z = 1; z < length; z++)
		{
			latheHeights[z] = Mathf.Min(8, Mathf.Max(1, latheHeights[z-1] + (int)(pr.rand() % 3) - 1));
		}
		for(int k = 0; k < 8; k++)
		{
			radialHeights[k] = 1 + (int)(pr.rand() % 8);
		}

		for(int z = 0; z < length; z++)
		{
			for(int y = 0; y < 16; y++)
			{
				for(int x = 0; x < 16; x++)
				{
					float dx = x - 7.5f;
					float dy = y - 7.5f;
					float angle = Mathf.Atan2(dy, dx) / Mathf.Deg2Rad;
					int sector = (Mathf.FloorToInt(angle / 45f) + 8) % 8;
					solid[x,y,z] = Mathf.Sqrt(dx*dx + dy*dy) <= Mathf.Min(latheHeights[z], radialHeights[sector]);
					if(solid[x,y,z])
					{
						crossSections[z]++;
					}
				}
			}
		}
	}

	public ulong getSeed() { return seed; }

	public int getLength() { return length; }

	public metal getMetal() { return mat; }

	public string getMetalName() { return mat.ToString(); }

	public Color getColor() { return metalColors[(int)mat]; }

	public int getLatheHeightMax() { return max(latheHeights); }

	public float getLatheHeightAvg() { return avg(latheHeights); }

	public int getLatheHeightSpan() { return max(latheHeights) - min(latheHeights); }

	public float getRadialHeightAvg() { return avg(radialHeights); }

	public int getRadialHeightSpan() { return max(radialHeights) - min(radialHeights); }

	public int getLatheSpikeWidth() { return spikeWidth(latheHeights, false); }

	// Sectors wrap around, so a round slice has width 8.
	public int getRadialSpikeWidth() { return spikeWidth(radialHeights, true); }

	public int getCrossSection(byte slice)
	{
		return slice < 16 ? crossSections[slice] : 0;
	}

	public int getMaxCrossSection() { return max(crossSections); }

	public int getVolume()
	{
		int volume = 0;
		for(int z = 0; z < 16; z++)
		{
			volume += crossSections[z];
		}
		return volume;
	}

	public Texture2D getProjection(projection_side side, projection_angle angle)
	{
		return getDirtyProjection(new List<rotation_axis>(), new List<float>(), side, angle);
	}

	/// <summary>
	/// Turns every solid cell about each axis in turn, through the grid's centre, by its angle in
	/// degrees, and rounds it to the nearest cell: cells may merge or leave holes, and those that
	/// leave the grid are dropped. Then projects from the side: pitch_down lays the length down
	/// the picture with the tip at the bottom, pitch_up turns it over, yaw_ccw lays it across.
	/// </summary>
	public Texture2D getDirtyProjection(List<rotation_axis> axes, List<float> angles, projection_side side, projection_angle angle)
	{
		List<rotation_axis> turnAxes = new List<rotation_axis>(axes);
		List<float> turnAngles = new List<float>(angles);
		if(angle == projection_angle.pitch_up)
		{
			turnAxes.Add(rotation_axis.x_right);
			turnAngles.Add(180);
		} else if(angle == projection_angle.yaw_ccw)
		{
			turnAxes.Add(rotation_axis.y_up);
			turnAngles.Add(90);
		}

		bool[,,] turned = new bool[16,16,16];
		for(int z = 0; z < 16; z++)
		{
			for(int y = 0; y < 16; y++)
			{
				for(int x = 0; x < 16; x++)
				{
					if(!solid[x,y,z])
					{
						continue;
					}
					float px = x - 7.5f, py = y - 7.5f, pz = z - 7.5f;
					for(int n = 0; n < turnAxes.Count; n++)
					{
						float c = Mathf.Cos(turnAngles[n]*Mathf.Deg2Rad);
						float s = Mathf.Sin(turnAngles[n]*Mathf.Deg2Rad);
						float a, b;
						switch(turnAxes[n])
						{
						case rotation_axis.x_right:
							a = py*c - pz*s; b = py*s + pz*c; py = a; pz = b;
							break;
						case rotation_axis.y_up:
							a = pz*c - px*s; b = pz*s + px*c; pz = a; px = b;
							break;
						default:
							a = px*c - py*s; b = px*s + py*c; px = a; py = b;
							break;
						}
					}
					int tx = Mathf.RoundToInt(px + 7.5f), ty = Mathf.RoundToInt(py + 7.5f), tz = Mathf.RoundToInt(pz + 7.5f);
					if(tx >= 0 && tx < 16 && ty >= 0 && ty < 16 && tz >= 0 && tz < 16)
					{
						turned[tx,ty,tz] = true;
					}
				}
			}
		}

		// Seen from the top: picture column x, picture row z counted from the top, the nearest
		// cell the highest y. Picture rows count from the top, texture rows from the bottom.
		Texture2D tex = new Texture2D(16, 16, TextureFormat.ARGB32, false);
		tex.filterMode = FilterMode.Point;
		tex.wrapMode = TextureWrapMode.Clamp;
		for(int z = 0; z < 16; z++)
		{
			for(int x = 0; x < 16; x++)
			{
				Color pix = new Color(0f, 0f, 0f, 0f);
				for(int y = 15; y >= 0; y--)
				{
					if(turned[x,y,z])
					{
						float b = 1f - (15 - y)/32f;
						pix = new Color(b, b, b, 1f);
						break;
					}
				}
				tex.SetPixel(x, 15 - z, pix);
			}
		}
		tex.Apply();
		return tex;
	}

	// The item spinning about its up axis by 15 degrees a frame; each frame is made once.
	public Texture2D getFrameTexture(int frame)
	{
		if(!frames.ContainsKey(frame))
		{
			List<rotation_axis> axes = new List<rotation_axis>();
			axes.Add(rotation_axis.y_up);
			List<float> angles = new List<float>();
			angles.Add(frame*15);
			frames[frame] = getDirtyProjection(axes, angles, projection_side.top, projection_angle.pitch_down);
		}
		return frames[frame];
	}

	static int max(int[] values)
	{
		int m = values[0];
		for(int i = 1; i < values.Length; i++)
		{
			m = Mathf.Max(m, values[i]);
		}
		return m;
	}

	static int min(int[] values)
	{
		int m = values[0];
		for(int i = 1; i < values.Length; i++)
		{
			m = Mathf.Min(m, values[i]);
		}
		return m;
	}

	static float avg(int[] values)
	{
		float sum = 0;
		for(int i = 0; i < values.Length; i++)
		{
			sum += values[i];
		}
		return sum / values.Length;
	}

	// The longest run of neighbours at the maximum; with wrap the run may go round the end.
	static int spikeWidth(int[] values, bool wrap)
	{
		int m = max(values);
		int best = 0;
		int run = 0;
		int count = wrap ? 2*values.Length : values.Length;
		for(int i = 0; i < count; i++)
		{
			run = values[i % values.Length] == m ? run + 1 : 0;
			best = Mathf.Max(best, run);
		}
		return Mathf.Min(best, values.Length);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules that items and equipment rest on.
public class ItemRuleTests
{
	[Fact]
	public void AnItemsMeasuresFollowItsProfiles()
	{
		// Table position 444 makes gold, 4 slices with lathe heights 2,1,2,2 and radial heights
		// 8,8,5,7,6,7,7,8 in its eight sectors.
		VoxelItem v = Play.item(444);
		Assert.Equal(444UL, v.getSeed());
		Assert.Equal(VoxelItem.metal.gold, v.getMetal());
		Assert.Equal("gold", v.getMetalName());
		Assert.Equal(4, v.getLength());
		Assert.Equal(2, v.getLatheHeightMax());
		Assert.Equal(1.75f, v.getLatheHeightAvg());
		Assert.Equal(1, v.getLatheHeightSpan());
		Assert.Equal(2, v.getLatheSpikeWidth());
		Assert.Equal(7f, v.getRadialHeightAvg());
		Assert.Equal(3, v.getRadialHeightSpan());
		// Sectors 7, 0 and 1 are at the maximum: the run wraps around.
		Assert.Equal(3, v.getRadialSpikeWidth());
		Assert.Equal(new[] {12, 4, 12, 12, 0}, new[] {v.getCrossSection(0), v.getCrossSection(1), v.getCrossSection(2), v.getCrossSection(3), v.getCrossSection(4)});
		Assert.Equal(12, v.getMaxCrossSection());
		Assert.Equal(40, v.getVolume());
	}

	static void assertSamePixels(Texture2D a, Texture2D b)
	{
		Assert.Equal(a.GetPixels(0, 0, 16, 16), b.GetPixels(0, 0, 16, 16));
	}

	[Fact]
	public void ProjectionsShowTheItemFromTheirSide()
	{
		VoxelItem v = Play.item(444);
		Texture2D down = v.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down);
		Texture2D up = v.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_up);
		Texture2D across = v.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.yaw_ccw);
		SortedSet<int> downRows = new SortedSet<int>();
		SortedSet<int> acrossCols = new SortedSet<int>();
		for(int y = 0; y < 16; y++)
		{
			for(int x = 0; x < 16; x++)
			{
				Assert.Equal(down.GetPixel(x, y).a, up.GetPixel(x, 15 - y).a);
				if(down.GetPixel(x, y).a > 0)
				{
					downRows.Add(15 - y);
				}
				if(across.GetPixel(x, y).a > 0)
				{
					acrossCols.Add(x);
				}
			}
		}
		// The four slices lie down the picture from its top, and across it from its left.
		Assert.Equal(new[] {0, 1, 2, 3}, downRows);
		Assert.Equal(new[] {0, 1, 2, 3}, acrossCols);
		// Grey, fully opaque, and brighter the nearer: slice 0's top cell in column 7 is row 9.
		Assert.Equal(new Color(0.8125f, 0.8125f, 0.8125f, 1f), down.GetPixel(7, 15));

		List<VoxelItem.rotation_axis> axes = new List<VoxelItem.rotation_axis> {VoxelItem.rotation_axis.x_right};
		assertSamePixels(down, v.getDirtyProjection(axes, new List<float> {0}, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down));
		Assert.Same(v.getFrameTexture(6), v.getFrameTexture(6));
		assertSamePixels(across, v.getFrameTexture(6));
	}

	[Fact]
	public void EquipmentTypesFollowTheItemsShape()
	{
		HashSet<Equipment.equipType> seen = new HashSet<Equipment.equipType>();
		for(ulong seed = 0; seed < 600; seed += 6)
		{
			VoxelItem v = Play.item(seed);
			Equipment e = new Equipment();
			e.Init(v);
			Equipment.equipType type = e.getType();
			seen.Add(type);
			bool shield = v.getLength() <= 5 && Mathf.Min(v.getLatheHeightMax(), (int)v.getRadialHeightAvg()) >= v.getLength()/2;
			Assert.Equal(shield, type == Equipment.equipType.shield);
			if(v.getLength() > 8)
			{
				Assert.DoesNotContain(type, new[] {Equipment.equipType.shield, Equipment.equipType.sword, Equipment.equipType.club});
			}
			if(type == Equipment.equipType.fist)
			{
				Assert.True(v.getLatheHeightAvg() > 2 && v.getRadialHeightAvg() > 2);
			}
			if(type == Equipment.equipType.axe || type == Equipment.equipType.hammer)
			{
				// A later facing's basic poses are only yawed, as the first facing's are.
				List<VoxelItem.rotation_axis> axes = new List<VoxelItem.rotation_axis> {VoxelItem.rotation_axis.x_right, VoxelItem.rotation_axis.z_towards, VoxelItem.rotation_axis.y_up};
				assertSamePixels(v.getDirtyProjection(axes, new List<float> {0, 0, 80}, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down), (Texture2D)e.getLeftTex()[1,0]);
			}
			// Every facing and pose of both hands has its picture.
			foreach(Texture[,] hand in new[] {e.getLeftTex(), e.getRightTex()})
			{
				Assert.Equal(new[] {4, 6}, new[] {hand.GetLength(0), hand.GetLength(1)});
				foreach(Texture t in hand)
				{
					Assert.NotNull(t);
				}
			}
		}
		Assert.True(seen.Count >= 5 && (seen.Contains(Equipment.equipType.axe) || seen.Contains(Equipment.equipType.hammer)));
	}
}

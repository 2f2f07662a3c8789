/*
 * Checks tile picture transforms, glyph widths and text layout against hand-worked pixel
 * positions. The Pictures helpers build 16x16 pictures with red marks and read them back as
 * col,row pairs, so each transform is judged by where a mark lands. Font tests first write glyph
 * PNGs under the program's Resources folder and then load them through TileFont. The layout test
 * builds a TileTextBox and collects the positions of its 'Char A' children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// 16x16 test pictures; places are picture columns and rows counted from the top.
static class Pictures
{
	static Color RED = new Color(1f, 0f, 0f, 1f);

	public static Texture2D marked(params int[] places)
	{
		Texture2D t = new Texture2D(16, 16, TextureFormat.ARGB32, false);
		for(int i = 0; i < places.Length; i += 2)
		{
			// Texture rows count from the bottom, so picture row r is texture row 15 - r, and row
			// 1 becomes texture row 14.
			t.SetPixel(places[i], 15 - places[i+1], RED);
		}
		return t;
	}

	public static bool isMarked(Texture2D t, int col, int row)
	{
		// Colour equality is exact, so a pixel counts as marked only if it is fully opaque pure
		// red.
		return t.GetPixel(col, 15 - row).Equals(RED);
	}

	// The marked places of a picture, as col,row pairs in reading order.
	public static List<int> marks(Texture2D t)
	{
		List<int> found = new List<int>();
		for(int row = 0; row < 16; row++)
		{
			for(int col = 0; col < 16; col++)
			{
				if(isMarked(t, col, row))
				{
					found.Add(col);
					found.Add(row);
				}
			}
		}
		return found;
	}
}

public class TileRuleTests
{
	[Fact]
	public void MirrorAndRightAngleTurnsMoveAMark()
	{
		// Worked: mirroring row 1 gives 15 - 1 = 14; ccw90 maps (3,1) to (1, 15-3); cw90 maps it
		// to (15-1, 3); cw180 maps it to (15-3, 15-1).
		Assert.Equal(new[] {3, 14}, Pictures.marks(TileUtils.mirrorV(Pictures.marked(3, 1))));
		Assert.Equal(new[] {1, 12}, Pictures.marks(TileUtils.rotate(Pictures.marked(3, 1), TileUtils.rotate_mode.ccw90)));
		Assert.Equal(new[] {14, 3}, Pictures.marks(TileUtils.rotate(Pictures.marked(3, 1), TileUtils.rotate_mode.cw90)));
		Assert.Equal(new[] {12, 14}, Pictures.marks(TileUtils.rotate(Pictures.marked(3, 1), TileUtils.rotate_mode.cw180)));
		// Arbitrary mode at 90 degrees is expected to match ccw90 exactly, checked with two marks.
		Assert.Equal(Pictures.marks(TileUtils.rotate(Pictures.marked(3, 1, 9, 6), TileUtils.rotate_mode.ccw90)),
			Pictures.marks(TileUtils.rotate(Pictures.marked(3, 1, 9, 6), TileUtils.rotate_mode.arbitrary, 90)));
	}

	[Fact]
	public void HalfScaleTurnsA2x2BlockIntoOneCentredPixel()
	{
		// The 8x8 result is centred with a 4-pixel margin: column 2/2 + 4 = 5 and row 0/2 + 4 = 4.
		// Halving one axis leaves the other at full size.
		Assert.Equal(new[] {5, 4}, Pictures.marks(TileUtils.halfScale(Pictures.marked(2, 0, 3, 0, 2, 1, 3, 1))));
		Assert.Equal(new[] {5, 0, 5, 1}, Pictures.marks(TileUtils.halfScale(Pictures.marked(2, 0, 3, 0, 2, 1, 3, 1), TileUtils.scale_mode.horizontal)));
		Assert.Equal(new[] {2, 4, 3, 4}, Pictures.marks(TileUtils.halfScale(Pictures.marked(2, 0, 3, 0, 2, 1, 3, 1), TileUtils.scale_mode.vertical)));
	}

	[Fact]
	public void HalfScaleWeighsColourByAlphaAndSnapsAlphaWithoutAA()
	{
		Texture2D source = Pictures.marked(2, 0, 3, 0, 2, 1);
		// Texture row 14 is picture row 1, so this makes the block's fourth pixel transparent
		// blue.
		source.SetPixel(3, 14, new Color(0f, 0f, 1f, 0f));
		// Texture row 11 is picture row 4, where the result pixel sits. Without antialiasing, the
		// transparent blue adds no colour and alpha snaps to full.
		Assert.Equal(new Color(1f, 0f, 0f, 1f), TileUtils.halfScale(source).GetPixel(5, 11));

		source = Pictures.marked(2, 0, 3, 0, 2, 1);
		source.SetPixel(3, 14, new Color(0f, 0f, 1f, 0f));
		// With antialiasing, alpha is the block's mean, (1 + 1 + 1 + 0) / 4 = 0.75, while colour
		// still ignores the transparent pixel.
		Assert.Equal(new Color(1f, 0f, 0f, 0.75f), TileUtils.halfScale(source, TileUtils.scale_mode.both, true).GetPixel(5, 11));
	}

	[Fact]
	public void TranslateShiftsAndWrapsOnlyWhenAsked()
	{
		Assert.Equal(new[] {5, 4}, Pictures.marks(TileUtils.translate(Pictures.marked(3, 1), 2, 3)));
		Assert.Empty(Pictures.marks(TileUtils.translate(Pictures.marked(15, 1), 2, 0)));
		// Column 15 + 2 = 17 falls off the picture and is lost; with wrapping it lands on 17 - 16
		// = 1.
		Assert.Equal(new[] {1, 1}, Pictures.marks(TileUtils.translate(Pictures.marked(15, 1), 2, 0, true)));
	}

	[Fact]
	public void DesaturateTakesTheBrightestChannelAndKeepsAlpha()
	{
		Texture2D source = new Texture2D(16, 16, TextureFormat.ARGB32, false);
		source.SetPixel(4, 4, new Color(0.2f, 0.6f, 0.4f, 0.5f));
		// 0.6 is the largest of 0.2, 0.6 and 0.4.
		Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 0.5f), TileUtils.desaturate(source).GetPixel(4, 4));
	}

	// Writes a 16x16 glyph into the program's Resources, opaque from one column to another.
	static void glyph(string font, int code, int firstCol, int lastCol)
	{
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "data", "font", font);
		Directory.CreateDirectory(dir);
		byte[] pixels = new byte[16*16*4];
		for(int y = 0; y < 16; y++)
		{
			for(int x = firstCol; x <= lastCol; x++)
			{
				// Pixels are four bytes in RGBA order, so red and alpha become 255 while green and
				// blue stay 0.
				pixels[(y*16 + x)*4] = 255;
				pixels[(y*16 + x)*4 + 3] = 255;
			}
		}
		// The char code goes into the file name as its number, so 'A' is written as 65.png.bytes.
		using(FileStream file = File.Create(Path.Combine(dir, code + ".png.bytes")))
		{
			new ImageWriter().WritePng(pixels, 16, 16, ColorComponents.RedGreenBlueAlpha, file);
		}
	}

	// 'A' is opaque in columns 2 to 6, a newline and a space are blank, other codes have no glyph.
	static TileFont testFont()
	{
		glyph("testfont", 'A', 2, 6);
		// A last column below the first leaves the loop empty, which gives a fully transparent
		// glyph.
		glyph("testfont", '\n', 0, -1);
		glyph("testfont", ' ', 0, -1);
		TileFont font = new TileFont();
		font.LoadFont("testfont");
		return font;
	}

	[Fact]
	public void AGlyphsWidthRunsToTheFirstEmptyColumnAfterIt()
	{
		TileFont font = testFont();
		// 'A' fills columns 2 to 6, so its width covers columns 0 to 7, including the first empty
		// one: 8. A missing 'B' gets the space's width of 5 but no texture.
		Assert.Equal(8, font.GetCharWidth('A'));
		Assert.Equal(0, font.GetCharWidth('\n'));
		Assert.Equal(5, font.GetCharWidth(' '));
		Assert.Equal(5, font.GetCharWidth('B'));
		Assert.Null(font.GetCharTex('B'));
	}

	// The places of the text's 'A' tiles relative to the box, in the order they were laid.
	static List<Vector3> laid(string text, Rect box)
	{
		GameObject root = new GameObject("box");
		root.AddComponent<TileTextBox>().SetString(text, testFont(), box);
		List<Vector3> places = new List<Vector3>();
		collect(root.transform, root.transform, places);
		return places;
	}

	static void collect(Transform t, Transform root, List<Vector3> places)
	{
		for(int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if(child.gameObject.name == "Char A")
			{
				// Positions are taken relative to the root, so where the box itself sits doesn't
				// matter.
				places.Add(child.position - root.position);
			}
			collect(child, root, places);
		}
	}

	[Fact]
	public void TextWrapsWholeWordsStartsLinesAtNewlinesAndDropsWhatOverflows()
	{
		// Each 'A' is 8 wide. "AAA " ends at 24 + 5 = 29, and the second word would end at 53,
		// past the 40-wide box, so the whole word moves to the next line, 16 lower.
		List<Vector3> words = laid("AAA AAA", new Rect(0, 0, 40, 0));
		Assert.Equal(new[] {0f, 8f, 16f, 0f, 8f, 16f}, words.ConvertAll(p => p.x));
		Assert.Equal(new[] {0f, 0f, 0f, 16f, 16f, 16f}, words.ConvertAll(p => p.y));

		// A box 32 high holds two 16-high lines, so the third 'A' is dropped.
		List<Vector3> lines = laid("A\nA\nA", new Rect(0, 0, 0, 32));
		Assert.Equal(new[] {0f, 0f}, lines.ConvertAll(p => p.x));
		Assert.Equal(new[] {0f, 16f}, lines.ConvertAll(p => p.y));
	}
}

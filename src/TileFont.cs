/*
 * Loads a bitmap font of up to 256 glyph images from resources and measures each glyph's advance
 * width from its opaque pixels. Characters are mapped to table slots through ASCII, so lookups by
 * char and by byte share the same arrays. LoadFont must run before any lookup.
 */
using UnityEngine;

public class TileFont {

    private Texture2D[] chars = new Texture2D[256];
	private byte[] widths = new byte[256];

	void Start () {		
	}
	
	public void LoadFont( string fontname )
	{
		for ( int i = 0; i < chars.Length; i++ )
		{
			// Reads glyph i as raw image bytes from the file named by its code; LoadImage then
			// decodes those bytes into the texture.
			TextAsset resource = Resources.Load("data/font/"+fontname+"/"+i+".png", typeof(TextAsset)) as TextAsset;
            if (resource != null)
            {
                chars[i] = new Texture2D(16 , 16, TextureFormat.ARGB32 , false);
                chars[i].wrapMode = TextureWrapMode.Clamp;
                chars[i].filterMode = FilterMode.Point;
                chars[i].LoadImage( resource.bytes );
                bool opaqueSeen = false;
                bool opaqueColumn = false;
                byte pixels = 0;
                bool found = false;
                // Scans columns left to right and stops after the first fully transparent column
                // that follows any opaque pixel, counting that column. Ink in columns 0-3 with
                // column 4 empty gives width 5, which leaves a one-pixel gap. Leading empty
                // columns are counted too.
                for ( int j = 0; j < chars[i].width && !found; j++ )
                {
                    opaqueColumn = false;
                    for ( int k = 0; k < chars[i].height; k++ )
                    {
                        Color color = chars[i].GetPixel(j,k);
                        if (!opaqueSeen)
                            opaqueSeen = opaqueSeen || color.a > 0;
                        opaqueColumn = opaqueColumn || color.a > 0;
                    }
                    pixels++;
                    if ( opaqueSeen )
                    {
                        if ( !opaqueColumn )
                        {
                            found = true;
                        }
                        opaqueColumn = false;
                    }


                }

                // Blank glyphs advance 5 pixels, except codes 10 and 13, which advance 0.
                if (opaqueSeen)
                {
                    widths[i] = pixels;
                } else if (i == 10 || i == 13)
                {
                    widths[i] = 0;
                }
                else
                {
                    widths[i] = 5;
                }
            }
            else
            {
                // A missing image still advances 5 pixels but draws nothing.
                chars[i] = null;
                widths[i] = 5;
            }
		}
	}

	public Texture2D GetCharTex( byte b )
	{
		return chars[b];
	}
	
	public Texture2D GetCharTex( char c )
	{
		return GetCharTex(CharToByte(c));
	}

	public byte GetCharWidth( byte b )
	{
		return widths[b];
	}
	
	public byte GetCharWidth( char c )
	{
		return GetCharWidth(CharToByte(c));
	}

    private byte CharToByte(char c)
    {
        // Non-ASCII characters encode to no bytes under the empty replacement fallback, so they
        // map to slot 0.
        string s = "" + c;
        System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("us-ascii",
                                                                            new System.Text.EncoderReplacementFallback(string.Empty),
                                                                            new System.Text.DecoderExceptionFallback());
        byte[] bytes = encoding.GetBytes(s);
        if (bytes.Length > 0)
            return bytes[0];
        return 0;
    }

	void Update () {
	
	}
}

/*
 * Hands out 32-bit pseudo-random values read from a byte table that is loaded from a resource once
 * per instance. The seed only chooses the start position in that table.
 */
using UnityEngine;

public class PseudoRandom
{
	private byte[] pregens;
	private int index;
	private bool initialized = false;

	public PseudoRandom()
	{

    }

	public void Init(ulong seed)
	{
		if ( !initialized )
		{
			pregens = new byte[65539];
			TextAsset gens = Resources.Load("data/rand/file", typeof(TextAsset)) as TextAsset;
			byte[] bytes = gens.bytes;
			for ( int i = 0; i < 65539; i++ )
			{
				pregens[i] = bytes[i];
			}
		}
		reseed(seed);

		initialized = true;

	}

	public void Init()
	{
		Init( 1324576890 );
	}

	public void reseed( ulong seed )
	{
        // Only the low 16 bits of the seed count, so 0x12345 and 0x2345 give the same sequence.
        // Passing getCurrentStateSeed back in restores the position.
        index = (int)(seed & 0xFFFF);
    }

	public void reseed()
	{
		reseed(1324576890);
	}

	public ulong getCurrentStateSeed()
	{
		return (ulong)index;
	}

	public uint rand()
	{
		// Four consecutive table bytes form a little-endian value, with indices wrapping at 65536.
		// The index then moves by one, so successive results share three bytes.
		uint result = (uint)( pregens[index] | pregens[((index+1) & 0xFFFF) ] << 8 | pregens[((index+2) & 0xFFFF)] << 16 | pregens[(index+3) & 0xFFFF] << 24 );
		index = (index+1) & 0xFFFF;
		return result;
	}

	void Start () 
	{
		Init();
	}
	
	void Update () {
	
	}
}

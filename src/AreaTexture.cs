/*
 * Builds two 160×560 single-channel lookup textures from one byte table in which each pixel takes
 * two bytes: the even byte goes to alphaTex and the odd byte to luminTex. Both textures use point
 * filtering and repeat wrapping, so they are sampled as exact per-texel lookups.
 */
using UnityEngine;


public class AreaTexture : MonoBehaviour {

	public Texture2D alphaTex;
	public Texture2D luminTex;
	
	void Awake()
	{
		alphaTex = new Texture2D ( 160, 560, TextureFormat.Alpha8, false );
		alphaTex.wrapMode = TextureWrapMode.Repeat;
		alphaTex.anisoLevel = 0;
		alphaTex.filterMode = FilterMode.Point;
		
		luminTex= new Texture2D ( 160, 560, TextureFormat.Alpha8, false );
		luminTex.wrapMode = TextureWrapMode.Repeat;
		luminTex.anisoLevel = 0;
		luminTex.filterMode = FilterMode.Point;
		
		for( int i = 0; i < 160 * 560; ++i )
		{
			// Pixels are filled row by row. For example, i = 161 gives x = 1, y = 1 and reads
			// bytes 322 and 323.
			int x = i % 160;
			int y = i / 160;
			float alpha = areaTexBytes[ i * 2 + 0 ] / 255.0f;
			float lumina = areaTexBytes[ i * 2 + 1] / 255.0f;
			alphaTex.SetPixel( x, y, new Color( 0.0f, 0.0f, 0.0f, alpha ) );
			luminTex.SetPixel( x, y, new Color( 0.0f, 0.0f, 0.0f, lumina ) );
		}
		
		// Apply uploads the SetPixel writes to the GPU; until it runs, shaders sampling these
		// textures see none of the table data.
		alphaTex.Apply();
		luminTex.Apply();
	}
	
	void Update () {
	}


	static readonly byte[] areaTexBytes;

}

/*
 * Keeps a 16x16 point-filtered texture for a tile and shows it on a child quad only while the tile
 * overlaps the main orthographic camera's view. Init must run before setColor or getColor. Update
 * creates the quad when the tile enters view and destroys the children when it leaves, and the
 * constructed flag records which state it is in.
 */
using UnityEngine;

public class LevelTile : MonoBehaviour {
	
	Texture2D tileTex;
	
	bool constructed;
	

	// Use this for initialization
	void Start () {
	
	}
	
	public void Init (){
		tileTex = new Texture2D(16,16,TextureFormat.ARGB32,false);
		tileTex.filterMode = FilterMode.Point;
		tileTex.wrapMode = TextureWrapMode.Clamp;
		constructed = false;
	}
	
	// Update is called once per frame
	void Update () {
		Camera camera = Camera.mainCamera;
		
		Vector3 cameraPosition = camera.transform.position;
		Vector3 tilePosition = transform.position;
		
		float height = camera.orthographicSize;
		float width = height * camera.aspect;
		
		// The test treats the tile as spanning 16 units up and right from its position, and
		// orthographicSize is half the view height.
		if (tilePosition.x + 16 < cameraPosition.x-width || 
			tilePosition.x > cameraPosition.x + width ||
			tilePosition.y + 16 < cameraPosition.y - height ||
			tilePosition.y > cameraPosition.y + height ){
			if(constructed){
				Deconstruct();
			}
		} else if (!constructed){
			Construct();
		}
	}
	
	public void setColor(int j, int i, Color c){
		// Row j counts from the top, but texture rows count from the bottom, so j=0 maps to y=15.
		tileTex.SetPixel(i,15-j,c);
		if(constructed){
			tileTex.Apply();
		}
	}
	
	public Color getColor(int j, int i){
		return tileTex.GetPixel(i,15-j);
	}
	
	void Construct (){
		GameObject newQuad = Instantiate(Resources.Load ("models/simpleQuad",typeof(GameObject))) as GameObject;
		
		newQuad.name = "tileQuad";
		newQuad.transform.parent = transform;
		
		newQuad.transform.localScale = new Vector3 (16,16,16);
		newQuad.transform.localPosition = new Vector3 (0,0,0);
		
		newQuad.renderer.material.shader = Shader.Find ("Self-Illumin/VertexLit");
		newQuad.renderer.material.color = Color.white;
		newQuad.renderer.material.mainTexture = tileTex;
		
		// Uploads any pixels that were set while the quad was absent.
		tileTex.Apply();
		
		constructed = true;
	}
	
	void Deconstruct(){
		// Destroys every child, not just the quad; iterates backwards by index.
		// The quad's material was instantiated for it in Construct, so it is destroyed too.
		for(int k = transform.childCount - 1; k >= 0; k--){
			Destroy(transform.GetChild(k).gameObject.renderer.material);
			Destroy(transform.GetChild(k).gameObject);
		}
		
		constructed = false;
	}
}

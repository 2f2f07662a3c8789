/*
 * Runs the game as a per-frame state machine in which Update passes control between the splash,
 * loading, playing and inventory states; the dialogue state does nothing. Start builds a fixed
 * graph of level exits and the generation size of each level, loads the font, textures and player
 * sprites, and seeds the first level. Taking an exit seeds the target level on its first visit,
 * queues its exits on the shared Level component and switches to loading. Loading places the
 * player and scatters items once generation finishes. The frame counter gameTime drives double-tap
 * detection and supplies the seeds for levels.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;

public class GameController: MonoBehaviour
{
	public enum gameState {splash, title, loading, dialogue, playing, inventory};
	private int lastResW, lastResH;
	private float lastOrthoSize;
	[System.NonSerialized]
	public bool throttle = true; //Set false if running on hardware that can handle more than 30FPS
	[System.NonSerialized]
	public static uint DOUBLETAP_THRESHOLD = 8; //Number of frames in which a button must be tapped twice to be a DT
	[System.NonSerialized]
	public static float SPRITE_HEIGHT = 1.0f;

	// Level connectivity
	static Dictionary<string,List<Level.levelExit>> levelConnectivity;

	// Used to temporarily seed game before level is seeded
	PseudoRandom pr;
	TileFont dialogFont;
	TileTextBox cornerLabel;
	string [] buttonIDs = {"Up", "Right", "Down", "Left", "A", "B", "Start", "Select"};
	
	//Portraits
	Dictionary<string, Texture> portraits;
	
	//Level generation parameters
	Dictionary<string,Level.levelParamSet> levelParams;
	
	//Level
	public Level level;
	private Level.levelParamSet currentLevelParams;
	private string previousLevel;
	
	public Inventory inventory;
	
	string currentLevel;
	string currentPC;
	private GameObject fullscreenQuad;
	private int levWidth;
	private int levHeight;
	Level.LevelStyle levStyle;
	Level.MapAlgo levAlgo;
	
	List<Level.LevelStyle> availableRuinsStyles;
	List<Level.MapAlgo> availableRuinsAlgos;

	//Our own clock
	ulong gameTime;
	
	//State, and variables relevant to this state
	gameState state;

	/// <summary>
	/// Frame number of each button's most recent press, keyed by the names in buttonIDs.
	/// </summary>
	Dictionary<string,ulong> lastTap;
	Dictionary<string,bool> doubleTapped;
	
	Dictionary<string,GameObject> possiblePCs;
	
	
	//
	// Start
	// Initialize readonly variables
	//
	void Start()
	{
		levelConnectivity = new Dictionary<string, List<Level.levelExit>>();
		
		levelConnectivity["Outskirts"] = new List<Level.levelExit>();
		// The Outskirts lead down to Level1, down to Level5 along a yellow exit, and to Town
		// across an edge.
		levelConnectivity["Outskirts"].Add(new Level.levelExit(Level.exitDirection.down, Color.white, false, "Level1"));
		levelConnectivity["Outskirts"].Add(new Level.levelExit(Level.exitDirection.down, Color.yellow, true, "Level5"));
		levelConnectivity["Outskirts"].Add(new Level.levelExit(Level.exitDirection.edge, Color.white, false, "Town"));
		
		levelConnectivity["Town"] = new List<Level.levelExit>();
		levelConnectivity["Town"].Add(new Level.levelExit(Level.exitDirection.edge, Color.white, false, "Outskirts"));
		levelConnectivity["Town"].Add(new Level.levelExit(Level.exitDirection.door, Color.white, false, "House"));
		levelConnectivity["Town"].Add(new Level.levelExit(Level.exitDirection.edge, Color.white, false, "Palace"));
		
		levelConnectivity["House"] = new List<Level.levelExit>();
		levelConnectivity["House"].Add(new Level.levelExit(Level.exitDirection.door, Color.white, false, "Town"));

		levelConnectivity["Palace"] = new List<Level.levelExit>();
		levelConnectivity["Palace"].Add(new Level.levelExit(Level.exitDirection.edge, Color.white, false, "House"));
		
		levelConnectivity["Level1"] = new List<Level.levelExit>();
		levelConnectivity["Level1"].Add(new Level.levelExit(Level.exitDirection.up, Color.white, false, "Level1"));
		levelConnectivity["Level1"].Add(new Level.levelExit(Level.exitDirection.down, Color.white, false, "Level2"));
		
		// Chains Level2 to Level4 so that each level's up exit leads to the level above and its
		// down exit to the level below.
		for(int i = 2; i<5; i++)
		{
			levelConnectivity["Level"+i] = new List<Level.levelExit>();
			levelConnectivity["Level"+i].Add(new Level.levelExit(Level.exitDirection.up, Color.white, false, "Level"+(i-1)));
			levelConnectivity["Level"+i].Add(new Level.levelExit(Level.exitDirection.down, Color.white, false, "Level"+(i+1)));
		}
		
		levelConnectivity["Level5"] = new List<Level.levelExit>();
		levelConnectivity["Level5"].Add(new Level.levelExit(Level.exitDirection.up, Color.white, false, "Level4"));
		levelConnectivity["Level5"].Add(new Level.levelExit(Level.exitDirection.down, Color.white, false, "Level6"));
		levelConnectivity["Level5"].Add(new Level.levelExit(Level.exitDirection.up, Color.yellow, false, "Outskirts"));
		levelConnectivity["Level5"].Add(new Level.levelExit(Level.exitDirection.down, Color.yellow, true, "Level10"));
		
		for(int i = 6; i<20; i++)
		{
			levelConnectivity["Level"+i] = new List<Level.levelExit>();
			levelConnectivity["Level"+i].Add(new Level.levelExit(Level.exitDirection.up, Color.white, false, "Level"+(i-1)));
			levelConnectivity["Level"+i].Add(new Level.levelExit(Level.exitDirection.down, Color.white, false, "Level"+(i+1)));
			
			// Levels 10 and 15 also get yellow exits that jump five levels, for example from
			// Level10 up to Level5 and down to Level15.
			if (i%5 == 0)
			{
				levelConnectivity["Level"+i].Add(new Level.levelExit(Level.exitDirection.up, Color.yellow, false, "Level"+(i-5)));
				levelConnectivity["Level"+i].Add(new Level.levelExit(Level.exitDirection.down, Color.yellow, true, "Level"+(i+5)));
			}
		}
		
		levelConnectivity["Level20"] = new List<Level.levelExit>();
		levelConnectivity["Level20"].Add(new Level.levelExit(Level.exitDirection.up, Color.white, false, "Level19"));
		levelConnectivity["Level20"].Add(new Level.levelExit(Level.exitDirection.down, Color.white, true, "Level20"));


		levelConnectivity["Level20"].Add(new Level.levelExit(Level.exitDirection.up, Color.yellow, false, "Level15"));
		
		
		availableRuinsStyles = new List<Level.LevelStyle>();
		availableRuinsStyles.Add(Level.LevelStyle.vault);
		availableRuinsStyles.Add(Level.LevelStyle.cave);
		
		availableRuinsAlgos = new List<Level.MapAlgo>();
		availableRuinsAlgos.Add(Level.MapAlgo.roomsAndCorridors);
		availableRuinsAlgos.Add(Level.MapAlgo.caverns);
		
		//Level params
		levelParams = new Dictionary<string, Level.levelParamSet>();
		// Level sizes grow by a factor of the square root of two per level and are floored each
		// time: 10, 14, 19, 26, 36 for Level1 to Level5.
		levWidth=10;
		levHeight=10;		
		
		for(int i=1; i<=20; i++)
		{
			levelParams["Level"+i] = new Level.levelParamSet("Level"+i, levWidth, levHeight);
			if(i%5==0)
			{
				levelParams["Level"+i].styles.Add(Level.LevelStyle.vault);
				levelParams["Level"+i].styles.Add(Level.LevelStyle.cave);
				
				levelParams["Level"+i].algos.Add(Level.MapAlgo.roomsAndCorridors);
				levelParams["Level"+i].algos.Add(Level.MapAlgo.caverns);
			}
			else
			{
				levelParams["Level"+i].styles.Add(Level.LevelStyle.vault);
				levelParams["Level"+i].styles.Add(Level.LevelStyle.cave);
				
				levelParams["Level"+i].algos.Add(Level.MapAlgo.roomsAndCorridors);
				levelParams["Level"+i].algos.Add(Level.MapAlgo.caverns);
			}

			
			levWidth = Mathf.FloorToInt(levWidth*Mathf.Sqrt(2));
			levHeight = Mathf.FloorToInt(levHeight*Mathf.Sqrt(2));
		}

		lastResW = Screen.width;
		lastResH = Screen.height;
		// Saved so that leaving fullscreen with the f key can restore the windowed size and camera
		// zoom.
		lastOrthoSize = Camera.main.orthographicSize;
		
		// begin game initialization
		dialogFont = new TileFont();
		dialogFont.LoadFont("stillalive");
		
		GameObject label = new GameObject("Corner Label");
		label.transform.localEulerAngles = Vector3.zero;
		label.transform.parent = Camera.mainCamera.transform;
		// The offsets are half of 480 by 270, so the label sits at the same corner as the
		// fullscreen quad created below.
		label.transform.localPosition = new Vector3(-240, 135, 1);
		label.transform.localScale = Vector3.one;
		
		label.AddComponent<TileTextBox>();

		cornerLabel = label.GetComponent<TileTextBox>();
		
		pr = new PseudoRandom();
		pr.Init(0);
		gameTime = 0;
		
		Application.targetFrameRate = 30;

		
		currentLevel = "Level1";
		// The params are read out, given a seed and stored back, so later visits find seeded set
		// and reuse the same seed; Level1 gets seed 0 because gameTime is still 0 here.
		currentLevelParams = levelParams[currentLevel];
		currentLevelParams.seed = gameTime;
		currentLevelParams.seeded = true;
		levelParams[currentLevel] = currentLevelParams;
		pr.reseed(levelParams[currentLevel].seed);
		
		// Placing the player at the exit back to Level1 while Level1 loads gives the first spawn
		// point.
		previousLevel = "Level1";
		
		level.setGC(this);
		
		fullscreenQuad = TileUtils.NewTile(480, 270, Camera.main.transform, false, Color.white);
		fullscreenQuad.transform.localPosition = new Vector3(-240, 135, 2);
		
	// The quad covers 480 by 270 units but the texture is sampled as 512 square, so the UVs stop
	// at 480/512 = 0.9375 and 270/512 ≈ 0.527 to show only the image's used region.
	Mesh m = fullscreenQuad.GetComponent<MeshFilter>().mesh;
	Vector2 [] uv = new Vector2[4];
		uv[0] = new Vector2(0,0);
		uv[1] = new Vector2(0, 270.0f/512.0f);
		uv[2] = new Vector2(480.0f/512.0f, 270.0f/512.0f);
		uv[3] = new Vector2(480.0f/512.0f, 0);
		m.uv = uv;
		
		Texture2D image = Resources.Load("storyboards/splash", typeof(Texture2D)) as Texture2D;
		image.wrapMode = TextureWrapMode.Clamp;
		image.filterMode = FilterMode.Point;
		
		fullscreenQuad.renderer.material.mainTexture = image;


		Camera.main.transform.position = new Vector3(0.0f, 0.0f, Camera.main.transform.position.z) + level.transform.position;
		
		//Button status
		lastTap = new Dictionary<string,ulong>();
		doubleTapped = new Dictionary<string,bool>();
		
		// Every button starts with no double tap and a last tap at frame 0.
		for(int a = 0; a<buttonIDs.Length; a++)
		{
			lastTap[buttonIDs[a]] = 0;
			doubleTapped[buttonIDs[a]] = false;
		}

		//Load in shadow
		Texture shadow = Resources.Load("data/sprites/shadow", typeof(Texture)) as Texture;
		shadow.filterMode = FilterMode.Point;
		shadow.wrapMode = TextureWrapMode.Repeat;

		//Build mobs and add to map
		currentPC = "Martha";
		possiblePCs = new Dictionary<string,GameObject>();
		
		possiblePCs["Martha"] = new GameObject();
		possiblePCs["Martha"].name = "Martha";
		possiblePCs["Martha"].transform.parent = this.transform;
		possiblePCs["Martha"].transform.localPosition = Vector3.zero;
		possiblePCs["Martha"].transform.localEulerAngles = Vector3.zero;
		possiblePCs["Martha"].transform.localScale = Vector3.one;
		
		possiblePCs["Martha"].AddComponent("Mob");
		possiblePCs["Martha"].GetComponent<Mob>().Init(0,0,this);
		
		//Lets get us some textures damn it
		List<Texture[,]> MarthaSprites = new List<Texture[,]>();
		for(int i=0; i<5; i++)
		{
			// Each body part gets a 4 by 3 array indexed as [orientation, frame].
			MarthaSprites.Add(new Texture[4,3]);
		}
		
		//Load in the textures to the arrays one-by-one
		string [] loadstrSprite = {"Head", "LArm", "RArm", "Body", "Legs"};
		string [] loadstrOrientation = {"Up", "Right", "Down", "Left"};
		string [] loadstrFrame = {"RightStep", "Center", "LeftStep"};
	
		for(int i = 0; i < 5; i++)
		{
			for(int j=0; j<4; j++)
			{
				for(int k = 0; k<3; k++)
				{
					// For example, i=0, j=0, k=1 loads "data/sprites/Martha/Up/Center/Head"; the
					// loop loads 5 × 4 × 3 = 60 textures.
					string path = "data/sprites/Martha/"+loadstrOrientation[j]+"/"+loadstrFrame[k]+"/"+loadstrSprite[i]; 
					MarthaSprites[i][j,k] = (Resources.Load(path, typeof(Texture)) as Texture);
					MarthaSprites[i][j,k].filterMode = FilterMode.Point;
					MarthaSprites[i][j,k].wrapMode = TextureWrapMode.Repeat;
				}
			}
		}
		
		//Attach Martha's sprites to the gameObject
		possiblePCs["Martha"].GetComponent<Mob>().setHead(MarthaSprites[0]);
		possiblePCs["Martha"].GetComponent<Mob>().setLArm(MarthaSprites[1]);
		possiblePCs["Martha"].GetComponent<Mob>().setRArm(MarthaSprites[2]);
		possiblePCs["Martha"].GetComponent<Mob>().setBody(MarthaSprites[3]);
		possiblePCs["Martha"].GetComponent<Mob>().setLegs(MarthaSprites[4]);
		possiblePCs["Martha"].GetComponent<Mob>().setShadow(shadow);

		// Portraits
		
		portraits = new Dictionary<string, Texture>();
		List<string> portraitNames = new List<string>();
		portraitNames.Add("Nobody");
		portraitNames.Add("Martha");
		portraitNames.Add("Niel");
		portraitNames.Add("Kip");
		portraitNames.Add("Jim");
		
		for(int i = 0; i<portraitNames.Count; i++)
		{
			portraits[portraitNames[i]] = (Resources.Load("data/portraits/"+portraitNames[i], typeof(Texture)) as Texture);
			portraits[portraitNames[i]].filterMode = FilterMode.Point;
			portraits[portraitNames[i]].wrapMode = TextureWrapMode.Clamp;
			
		}
		
		// Inventory receives this controller only after the font and portraits exist.
		inventory.Init(this);
	}

	//Getters
	public Level getLevel()
	{
		return level;
	}
	
	//Get state
	public gameState getState()
	{
		return state;
	}
	
	// Get game time
	public ulong getTime()
	{
		return gameTime;
	}
	
	// Check if a button seen a double tap
	public bool seenDoubleTap(string id)
	{
		// An unknown button ID reports false instead of throwing.
		if(doubleTapped.ContainsKey(id))
			return doubleTapped[id];
		else
			return false;
	}
	
	//Get portrait from a label
	public Texture getPortrait(string name)
	{
		// An unknown name throws KeyNotFoundException, because the dictionary indexer is used
		// directly.
		return portraits[name];
	}
	
	//Get dialog font
	public TileFont getFont()
	{
		return dialogFont;
	}
	
	public Vector3 getPlayerPos()
	{
		return possiblePCs[currentPC].transform.localPosition;
	}
	
	public Mob getCurrentPlayer()
	{
		return possiblePCs[currentPC].GetComponent<Mob>();
	}
	
	// 
	// Update
	// Main Game Loop
	//
	void Update()
	{
		switch (state) 
		{

		case gameState.splash:
		{
			// The splash ends on Start or once more than 15 seconds have passed since launch, and
			// then begins generating the current level with its exits queued.
			if(Input.GetButtonDown("Start") || Time.time > 15)
			{
				fullscreenQuad.renderer.enabled = false;
				
				level.DelayInit(levelParams[currentLevel]);
				for(int i = 0; i<levelConnectivity[currentLevel].Count; i++)
				{
					level.QueueExit(levelConnectivity[currentLevel][i]);
				}
				
				state = gameState.loading;
			}
			
			break;
		}
		
		case gameState.dialogue:
		{
			break;			
		}
		case gameState.inventory:
		{
			// Play resumes only after Inventory reports itself closed.
			if(inventory.State == Inventory.inventoryState.closed)
			{
				state = gameState.playing;				
			}
			break;
		}

		
		case gameState.loading:
		{
			//Init player at proper spot.
			if(level.percentInitialized()>0)
			{
				possiblePCs[currentPC].GetComponent<Mob>().setPos(16*level.getExitCol(previousLevel), 16*level.getExitRow(previousLevel));
			}
			
			if(!level.isInitializing())
			{
				possiblePCs[currentPC].GetComponent<Mob>().setPos(16*level.getExitCol(previousLevel), 16*level.getExitRow(previousLevel));
				
				// waste a seed and re-seed after generating a bunch of stuff
				pr.rand();
				pr.rand();
				
				int numItems = 0;
				// The text after "Level" gives the item count, for example 12 for Level12; if that
				// text is not a number, TryParse leaves the count at 0.
				Int32.TryParse(currentLevel.Substring(5), out numItems);
				
				for(int i = 0; i < numItems; i++)
				{
					VoxelItem item = new VoxelItem();
					item.Init(pr);

					// Items that the inventory already reports holding are not placed on the map.
					if(!inventory.containsJunk(item))
					{
						level.addItem(item);
					}
				}
				
				cornerLabel.SetString("Map size: "+currentLevelParams.width+"x"+currentLevelParams.height+"\n"+"Seed: "+currentLevelParams.seed, dialogFont);
				 
				state = gameState.playing;
			}
			
			break;
		}

		case gameState.playing: 
		{
			
			// Process buttons
			for(int i = 0; i < buttonIDs.Length; i++)
			{
				if(Input.GetButtonDown(buttonIDs[i]))
				{
					if(gameTime - lastTap[buttonIDs[i]] < DOUBLETAP_THRESHOLD)
					{
						doubleTapped[buttonIDs[i]] = true;
					}
					lastTap[buttonIDs[i]] = gameTime;
				}
				else
				{
					doubleTapped[buttonIDs[i]] = false;
				}
			}
			
			if(Input.GetButtonDown("A"))
			{
				// Adding 8 tests the middle of the player's 16-unit tile. For example, x = 30
				// becomes 38, which falls in the item cell spanning 32 to 47, that is column 2.
				int positionX = Mathf.RoundToInt(possiblePCs[currentPC].transform.localPosition.x) + 8;
				int positionY = Mathf.RoundToInt(possiblePCs[currentPC].transform.localPosition.y) + 8;
				
				for(int i = 0; i<level.getNumItems(); i++)
				{
					int itemSX = 16*level.getItemColByID(i);
					int itemSY = 16*level.getItemRowByID(i);
					if(positionX >= itemSX && positionX < itemSX+16 && positionY >= itemSY && positionY < itemSY+16)
					{
						VoxelItem grabbedItem = level.pickUpItemByID(i);
						if(!inventory.addJunk(grabbedItem))
						{
							// If the inventory refuses the item, it is put back in the same row
							// and column.
							level.addItem(grabbedItem, itemSY/16, itemSX/16);
						}
					}
				}
				// Checking state stops the loop after the first exit that starts a transition, so
				// a single press loads at most one level.
				for(int i = 0; state==gameState.playing && i<level.getNumExits(); i++)
				{
					//For every exit here, test if PC is within bounds.
					int exitSX = 16*level.getExitCol(i);
					int exitSY = 16*level.getExitRow(i);
					if(positionX >= exitSX && positionX < exitSX+16 && positionY >= exitSY && positionY < exitSY+16)
					{
						//Awesome, you're gonna load a new scene.
						Level.levelExit theExit = level.getExitAt(level.getExitRow(i), level.getExitCol(i));
						// Only visible exits whose target has generation params can be taken, so
						// edge exits to Town, House or Palace never trigger here.
						if(!theExit.hidden && levelParams.ContainsKey(theExit.target))
						{
							
							previousLevel = currentLevel;
							currentLevel = theExit.target;
							
							//Seed level information before calling level builder.
							if(!levelParams[currentLevel].seeded)
							{
								currentLevelParams = levelParams[currentLevel];
								currentLevelParams.seed = gameTime;
								currentLevelParams.seeded = true;
								levelParams[currentLevel] = currentLevelParams;
							}
							currentLevelParams = levelParams[currentLevel];
							pr.reseed(levelParams[currentLevel].seed);
							
							level.DelayInit(levelParams[currentLevel]);
							
							for(int i2 = 0; i2<levelConnectivity[currentLevel].Count; i2++)
							{
								Level.levelExit exit = levelConnectivity[currentLevel][i2];
								
								//Reveal a hidden exit leading back to the previous level
								if(exit.hidden)
								{
									// A hidden exit is unhidden only if it leads back to the level
									// just left; the copy is changed and written back into the
									// list so the reveal lasts across visits.
									if(levelConnectivity[currentLevel][i2].target == previousLevel)
									{
										Level.levelExit upstairs = levelConnectivity[currentLevel][i2];
										upstairs.hidden = false;
										levelConnectivity[currentLevel][i2] = upstairs;
									}
								}
								
								level.QueueExit(levelConnectivity[currentLevel][i2]);
							}
							
							state = gameState.loading;
						}
					}
					
				}
			}
			if(Input.GetButtonDown("B"))
			{
				//Assume you're trying to open a door
				int positionX = Mathf.RoundToInt(possiblePCs[currentPC].transform.localPosition.x) + 8;  // Map offset
				int positionY = Mathf.RoundToInt(possiblePCs[currentPC].transform.localPosition.y) + 8;
			}
			if(Input.GetButtonDown("Start"))
			{
				inventory.Open();
				state = gameState.inventory;
			}
			
			// The camera is centred on the player's rounded position plus 8, then parented to the
			// player so it follows from then on; this runs again only after the parent changes.
			if(Camera.main.transform.parent != possiblePCs[currentPC].transform)
			{
				Camera.main.transform.position = new Vector3(Mathf.Round(possiblePCs[currentPC].transform.position.x) + 8.0f, Mathf.Round(possiblePCs[currentPC].transform.position.y) + 8.0f, Camera.main.transform.position.z);
				Camera.main.transform.parent = possiblePCs[currentPC].transform;
			}
			
			break;
		}
   } // endswitch statement
   
  // If a frame finished in less than 1/30 s, the thread sleeps for the rest; for example, a
  // deltaTime of 0.02 s gives floor(13.3) = 13 ms.
  if(throttle && Time.deltaTime < 1.0f/Application.targetFrameRate)
	{
		float timeRemaining = 1.0f/Application.targetFrameRate - Time.deltaTime;
		int timeMilliseconds = Mathf.FloorToInt(timeRemaining*1000);
		
		Thread.Sleep(timeMilliseconds);
	}
	
	if(Input.GetKeyDown("f"))
	{
		if(!Screen.fullScreen)
		{
			// The windowed size and zoom are saved before switching to the last entry in
			// Screen.resolutions, so the else branch can restore them.
			lastResW = Screen.width;
			lastResH = Screen.height;
			lastOrthoSize = Camera.main.orthographicSize;
			
			Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length-1].width,Screen.resolutions[Screen.resolutions.Length-1].height,true);
		}
		else
		{
			Screen.SetResolution(lastResW, lastResH, false);
			Camera.main.orthographicSize = lastOrthoSize;
		}
	}

	// Counts every frame in every state, including the splash screen.
	gameTime++;
	}

//Draw an OnGUI box with the current loading progress
void OnGUI()
{
	if(state == gameState.loading)
	{
		// A value of 0 means map generation is still running; after that the percentage tracks how
		// much of the map texture is rendered.
		if(level.percentInitialized() == 0)
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), "Generating map ("+level.getCols()+"x"+level.getRows()+") - this may take time.  Be patient.");
		else
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), "Map texture "+level.percentInitialized()+"% rendered");
	}
}
}

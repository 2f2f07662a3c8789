// The host: does the engine's part. It builds the scene Unity would have loaded and runs its
// frames: Start once for each new behaviour, Update for every live behaviour on an active game
// object, OnGUI, then game time advances by 1/30 s and this frame's input edges clear.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Host
{
	public static string[] BUTTONS = {"Up", "Right", "Down", "Left", "A", "B", "Start", "Select", "f"};

	public GameController gc;
	public Level level;
	public Inventory inventory;
	public int frameCount;

	HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
	static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

	public Host()
	{
		// Clears what an earlier scene in this process left behind.
		foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			UnityEngine.Object.Destroy(o);
		}
		foreach(string button in BUTTONS)
		{
			Input.Release(button);
		}
		Input.ClearEdges();
		Time.time = 0;
		Time.deltaTime = 1f/30f;
		Screen.resolutions = new Resolution[] {new Resolution {width = 960, height = 540}, new Resolution {width = 1920, height = 1080}};
		Screen.SetResolution(960, 540, false);

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.AddComponent<Camera>().orthographicSize = 135;
		cameraObject.transform.position = new Vector3(0, 0, -100);
		gc = new GameObject("GameController").AddComponent<GameController>();
		level = new GameObject("Level").AddComponent<Level>();
		GameObject inventoryObject = new GameObject("Inventory");
		inventoryObject.transform.parent = cameraObject.transform;
		inventory = inventoryObject.AddComponent<Inventory>();
		gc.level = level;
		gc.inventory = inventory;
	}

	public void frame()
	{
		UnityEngine.Object[] behaviours = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour));
		foreach(MonoBehaviour b in behaviours)
		{
			if(b && b.gameObject.activeInHierarchy && started.Add(b))
			{
				call(b, "Start");
			}
		}
		foreach(string message in new string[] {"Update", "OnGUI"})
		{
			foreach(MonoBehaviour b in behaviours)
			{
				if(b && b.gameObject.activeInHierarchy && started.Contains(b))
				{
					call(b, message);
				}
			}
		}
		Time.time += Time.deltaTime;
		Input.ClearEdges();
		frameCount++;
	}

	static void call(MonoBehaviour b, string message)
	{
		string key = b.GetType().FullName + "." + message;
		if(!messages.ContainsKey(key))
		{
			messages[key] = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
		}
		MethodInfo method = messages[key];
		if(method != null)
		{
			method.Invoke(b, null);
		}
	}

	public void frames(int n)
	{
		for(int i = 0; i < n; i++)
		{
			frame();
		}
	}

	// Holds a button for that many frames, then releases it in one more.
	public void hold(string button, int n)
	{
		Input.Press(button);
		frames(n);
		Input.Release(button);
		frame();
	}

	// Runs one command line; false when it is not one.
	public bool command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int n = 1;
		if(words.Length == 0 || words.Length > 2 || words.Length == 2 && !int.TryParse(words[1], out n))
		{
			return false;
		}
		if(words[0] == "wait")
		{
			frames(n);
		}
		else if(words[0] == "map" && words.Length == 1)
		{
			Console.Write(map());
		}
		else if(Array.IndexOf(BUTTONS, words[0]) >= 0)
		{
			hold(words[0], n);
		}
		else
		{
			return false;
		}
		return true;
	}

	public int playerRow() { return Mathf.FloorToInt((gc.getPlayerPos().y + 8) / 16f); }

	public int playerCol() { return Mathf.FloorToInt((gc.getPlayerPos().x + 8) / 16f); }

	// A character a cell: # wall, . floor, 1-4 water depth, < exit up, > exit down, E other exit
	// (hidden ones show as what they stand on), * item, @ the player.
	public string map()
	{
		StringBuilder text = new StringBuilder();
		for(int row = 0; row < level.getRows(); row++)
		{
			for(int col = 0; col < level.getCols(); col++)
			{
				char c = level.getTraversible(row, col, Level.WATER_LAYERS + 1) ? '.' : '#';
				if(level.getWaterDepth(row, col) > 0)
				{
					c = (char)('0' + level.getWaterDepth(row, col));
				}
				Level.levelExit e = level.getExitAt(row, col);
				if(e.target != null && !e.hidden)
				{
					c = e.direction == Level.exitDirection.up ? '<' : e.direction == Level.exitDirection.down ? '>' : 'E';
				}
				for(int i = 0; i < level.getNumItems(); i++)
				{
					if(level.getItemRowByID(i) == row && level.getItemColByID(i) == col)
					{
						c = '*';
					}
				}
				if(gc.getState() != GameController.gameState.splash && row == playerRow() && col == playerCol())
				{
					c = '@';
				}
				text.Append(c);
			}
			text.Append('\n');
		}
		return text.ToString();
	}

	public string status()
	{
		string player = gc.getState() == GameController.gameState.splash ? "-" : gc.getPlayerPos().x + "," + gc.getPlayerPos().y;
		return "frame " + frameCount + " state " + gc.getState() + " player " + player
			+ " map " + level.getCols() + "x" + level.getRows() + " items " + level.getNumItems() + " exits " + level.getNumExits()
			+ " inventory " + inventory.State + " screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed");
	}
}

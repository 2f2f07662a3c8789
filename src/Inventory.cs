/*
 * Builds and runs a slide-in inventory panel. Init creates the panes, draws the slot and cursor
 * textures, lays out the linked slot grid and reticles, then parks the panel off screen. Open
 * starts a slide-in. Update then steps a four-state machine (opening, open, closing, closed) timed
 * by gc.getTime ticks. While open, the direction buttons walk currentTarget along slot links, A
 * marks a slot and then swaps contents (pushing equip-slot changes to the player), B cancels and
 * Start closes. Init must run before Open, because Open and Update do nothing while gc is null.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
	private GameController gc;
	private Texture2D slot, cursor;
	private Texture leftHandIcon, rightHandIcon;

	/// <summary>
	/// Sixteen slots in two rows of eight: index i sits at column i%8 and row i/8.
	/// </summary>
	private InvSlot[] junk = new InvSlot[16];
	/// <summary>
	/// Any VoxelItem put here is dropped into the level on the next open frame.
	/// </summary>
	private InvSlot trash;
	private InvSlot[] equip = new InvSlot[2];
	private InvSlot[] parts = new InvSlot[2];
	private InvSlot[] workbench = new InvSlot[5];
	private InvSlot[] keys = new InvSlot[8];

	private GameObject detailPane, junkPane, characterPane, equipPane, workbenchPane, keysPane;
	private TileTextBox description;

	public enum inventoryState {opening=0, open, closing, closed};
	private inventoryState state = inventoryState.closed;
	public inventoryState State { get {return state;}}

	//The target that the shoulder buttons currently act on
	private InvSlot currentTarget;
	/// <summary>
	/// Follows currentTarget's Box and is moved by updateTarget.
	/// </summary>
	private GameObject targetReticle;
	/// <summary>
	/// Holds the first slot picked with A while it waits for a swap partner; null when nothing is
	/// picked.
	/// </summary>
	private InvSlot auxTarget;
	private GameObject auxReticle;

	/// <summary>
	/// The gc.getTime value when opening or closing began; each slide ends once more than 15 ticks
	/// have passed.
	/// </summary>
	private ulong transitionStart;
	
	private void Start()
	{
		
	}

	//Set up the interface
	public void Init(GameController _gc)
	{
		gc = _gc;

		Color uiColor = new Color(0.1f,0f,0.6f,1f);

		leftHandIcon = Resources.Load("data/icons/lefthand", typeof(Texture)) as Texture;
		rightHandIcon = Resources.Load("data/icons/righthand", typeof(Texture)) as Texture;

		//Set up the static parts of the interface
		//Detail pane
		detailPane = TileUtils.NewTile(120, 64, transform, false, uiColor);
		detailPane.transform.localPosition = new Vector3(-24f,-68f,0f);
		detailPane.name = "Inventory Detail Pane";
		GameObject desc = new GameObject();
		desc.name = "Description";
		desc.transform.parent = transform;
		desc.transform.localPosition = detailPane.transform.localPosition + new Vector3(0f,0f,1f);
		desc.transform.localScale = Vector3.one;
		desc.AddComponent("TileTextBox");
		description = desc.GetComponent("TileTextBox") as TileTextBox;
		// The 104x48 box is the 120x64 pane size less 8 on every side.
		description.setBox(new Rect(8f,8f, 104f, 48f));
		//Equipment Pane
		equipPane = TileUtils.NewTile(192, 24, transform, false, new Color(0.25f,0.25f,0.25f, 1f));
		equipPane.transform.localPosition = new Vector3(-96f,4f,0f);
		equipPane.name = "Inventory Equipment Pane";
		//Item junk Pane
		junkPane = TileUtils.NewTile(192, 48, transform, false, uiColor);
		junkPane.transform.localPosition = new Vector3(-96f,36f,0f);
		junkPane.name = "Inventory Junk Pane";
		//portrait pane
		characterPane = TileUtils.NewTile(64, 64, transform, true, Color.white);
		characterPane.transform.localPosition = new Vector3(-96f,-68f,0f);
		characterPane.renderer.material.mainTexture = gc.getPortrait("Martha");
		characterPane.name = "Inventory Portrait Pane";

		//parts pane
		workbenchPane = TileUtils.NewTile(48, 152, transform, false, new Color(0.6f, 0.4f, 0f, 1f));
		workbenchPane.transform.localPosition = new Vector3(-152f,-68f,0f);
		workbenchPane.name = "Inventory Workbench Pane";
		//key item pane
		keysPane = TileUtils.NewTile(48, 152, transform, false, uiColor);
		keysPane.transform.localPosition = new Vector3(104f,-68f,0f);
		keysPane.name = "Inventory Key Items pane";

		// SET UP ALL THE SLOTS
		//generate the slot background image
		slot = new Texture2D(32, 32, TextureFormat.ARGB32, false);
		slot.filterMode = FilterMode.Point;
		slot.wrapMode = TextureWrapMode.Clamp;
		for(int x = 0; x<32; x++)
		{
			for(int y = 0; y < 32; y++)
			{
				slot.SetPixel(x,y,new Color(0f,0f,0f,0f));
			}
		}
		for(int x = 0; x < 24; x++)
		{
			for(int y = 0; y<24; y++)
			{
				// Each edge is two pixels thick, with light and dark grey on opposite sides. The
				// light test runs first, so corner pixels such as (0,0) come out light. Pixels
				// that match neither test stay transparent.
				if(x == 0 ||  y == 23 || (x == 22 && y != 0 && y != 23) || (y == 1 &&  x != 0 && x != 23))
				{
					slot.SetPixel(x,y+8, new Color(0.8f, 0.8f, 0.8f));
				} else if (x == 23 || y == 0 || (x == 1 && y != 0 && y != 23) || (y == 22 && x != 0 && x != 23))
				{
					slot.SetPixel(x,y+8, new Color(0.5f, 0.5f, 0.5f));
				}
			}
		}
		slot.Apply();
		
		//The selection cursor
		cursor = new Texture2D(32, 32, TextureFormat.ARGB32, false);
		cursor.filterMode = FilterMode.Point;
		cursor.wrapMode = TextureWrapMode.Clamp;
		for(int x = 0; x < 32; x++)
		{
			for(int y = 0; y < 32; y++)
			{
				cursor.SetPixel(x,y,new Color(0f,0f,0f,0f));
			}
		}
		// Draws four corner brackets on a 20x20 square, shifted up by 12. Each arm is 2 pixels
		// thick and 5 long, for example columns 0-1 over rows 0-4.
		for(int x = 0; x < 20; x++)
		{
			for(int y = 0; y < 20; y++)
			{
				if(
					(x == 0 || x == 1 || x == 18 || x == 19) && (y <= 4 || y >= 16) ||
					(y == 0 || y == 1 || y == 18 || y == 19) && (x <= 4 || x >= 16)
					)
				{
					cursor.SetPixel(x,y+12,Color.white);
				}
			}
		}
		cursor.Apply();
		
		//seed all the upper slots
		float startX = junkPane.transform.position.x;
		float startY = junkPane.transform.position.y;
		for(int i = 0; i < junk.Length; i++)
		{
			int x = i % 8;
			int y = i / 8;
			// Slots step 24 units apart; the 20x20 Box is inset by 2. For example, i=9 gives
			// column 1, row 1, so the Box starts at startX+26, startY+26.
			junk[i] = new InvSlot(new Rect(startX + x*24 + 2, startY + y*24 + 2, 20, 20));
			GameObject slt = TileUtils.NewTile(32, 32, junkPane.transform, true, Color.white);
			slt.renderer.material.mainTexture = slot;
			slt.transform.position = junkPane.transform.position + new Vector3(x*24, y*24, 1);
			slt.name = "Junk slot " + i;

			// A 16x16 icon inset by 4 inside the slot tile; it stays hidden until the slot has
			// contents.
			junk[i].preview = TileUtils.NewTile(16, 16, slt.transform, true, Color.white);
			junk[i].preview.transform.position = slt.transform.position + new Vector3(4, 4, 0);
			junk[i].preview.renderer.enabled = false;
		}
		//establish the layout of the upper slots, arrows and wrapping
		for(int i = 0; i < junk.Length; i++)
		{
			int x = i%8;
			int y = i/8;
			
			// Edge links are left null, so the cursor stops at the ends of a row: slot 7 has no
			// Right, and slot 8 has no Left until the trash slot is linked below.
			if(x < 7)
			{
				junk[i].Right = junk[8*y+x+1];
			}
			
			if(x > 0)
			{
				junk[i].Left = junk[8*y + x - 1];
			}
			
			if(y > 0)
			{
				junk[i].Up = junk[8*(y-1) + x];
			}
			
			// Only row 0 gets a Down link, pointing to row 1.
			if(y < 1)
			{
				junk[i].Down = junk[8*(y+1) + x];
			}
		}

		//Seed the special workbench/junkskin slots
		startX = workbenchPane.transform.position.x;
		startY = workbenchPane.transform.position.y;

		//trash slot
		trash = new InvSlot(new Rect(startX + 12 + 2, startY + workbenchPane.transform.localScale.z - 24 + 2, 20, 20));
		GameObject trs = TileUtils.NewTile(32, 32, workbenchPane.transform, true, Color.white);
		trs.renderer.material.mainTexture = slot;
		trs.transform.position = workbenchPane.transform.position + new Vector3(12, workbenchPane.transform.localScale.z - 24, 1);
		trs.name = "Trash slot";
		
		trash.preview = TileUtils.NewTile(16, 16, trs.transform, true, Color.white);
		trash.preview.transform.position = trs.transform.position + new Vector3(4, 4, 0);
		trash.preview.renderer.enabled = true;
		trash.preview.renderer.material.mainTexture = Resources.Load("data/icons/trash", typeof(Texture)) as Texture;
		trash.preview.renderer.material.SetColor("_TintColor",Color.white*0.5f);
		// The trash slot can only be reached by pressing Left from junk[8], the first slot of the
		// second row.
		trash.Right = junk[8];
		junk[8].Left = trash;
		//all the weapon/junkskin slots
		startX = equipPane.transform.position.x;
		startY = equipPane.transform.position.y;
		
		// The two equip slots sit 48 apart. Left links down to junk[0] and right to junk[2], and
		// each of those links back up.
		equip[0] = new InvSlot(new Rect(startX + 2, startY + 2, 20f, 20f));
		GameObject eq = TileUtils.NewTile(32, 32, equipPane.transform, true, Color.white);
		eq.renderer.material.mainTexture = slot;
		eq.transform.position = equipPane.transform.position + new Vector3(0, 0, 1);
		eq.name = "Left Equip slot";
		
		equip[0].preview = TileUtils.NewTile(16, 16, eq.transform, true, Color.white);
		equip[0].preview.transform.position = eq.transform.position + new Vector3(4, 4, 0);
		// An empty hand slot shows its hand icon at half tint.
		equip[0].preview.renderer.enabled = true;
		equip[0].preview.renderer.material.mainTexture = leftHandIcon;
		equip[0].preview.renderer.material.SetColor("_TintColor",Color.white*0.5f);
		
		equip[0].Down = junk[0];
		junk[0].Up = equip[0];

		equip[1] = new InvSlot(new Rect(startX + 48 + 2, startY + 2, 20f, 20f));
		GameObject eq2 = TileUtils.NewTile(32, 32, equipPane.transform, true, Color.white);
		eq2.renderer.material.mainTexture = slot;
		eq2.transform.position = equipPane.transform.position + new Vector3(48, 0, 1);
		eq2.name = "Right Equip slot";
		
		equip[1].preview = TileUtils.NewTile(16, 16, eq2.transform, true, Color.white);
		equip[1].preview.transform.position = eq2.transform.position + new Vector3(4, 4, 0);
		equip[1].preview.renderer.enabled = true;
		equip[1].preview.renderer.material.mainTexture = rightHandIcon;
		equip[1].preview.renderer.material.SetColor("_TintColor",Color.white*0.5f);

		equip[1].Down = junk[2];
		junk[2].Up = equip[1];

		//connect the slot pairs
		equip[0].Right = equip[1];
		equip[1].Left = equip[0];

		//Set up the cursor
		currentTarget = junk[0];
		auxTarget = null;
		
		targetReticle = TileUtils.NewTile(32,32, transform, true, Color.white);
		targetReticle.renderer.material.mainTexture = cursor;
		targetReticle.transform.position = transform.position + new Vector3(currentTarget.Box.xMin, currentTarget.Box.yMin, 2);
		targetReticle.name = "Target Reticle";
		
		auxReticle = TileUtils.NewTile(32,32, transform, true, Color.gray);
		auxReticle.renderer.material.mainTexture = cursor;
		auxReticle.transform.position = transform.position + new Vector3(currentTarget.Box.xMin,currentTarget.Box.yMin, 3);
		auxReticle.name = "Aux Reticle";
		auxReticle.renderer.enabled = false;

		//hide the inventory for now
		transform.localPosition = new Vector3(transform.localPosition.x, -540, transform.localPosition.z);
	}

	//START the Transition to an open state
	public void Open()
	{
		// Calls are ignored unless the panel is closed, so repeated calls mid-slide do not restart
		// the timer.
		if(gc != null && state == inventoryState.closed)
		{
			state = inventoryState.opening;
			transitionStart = gc.getTime();
		}
	}

	//Add junk
	public bool addJunk(VoxelItem vo)
	{
		// Fills the first empty junk slot only and returns false when all 16 are full. The icon
		// appears on the next open frame.
		bool ret = false;
		for(int n = 0; !ret && n < junk.Length; n++)
		{
			if(junk[n].contents == null)
			{
				junk[n].contents = vo;
				ret = true;
			}
		}
		return ret;
	}
	
	//Check to see if the item is present
	public bool containsJunk(VoxelItem vo)
	{
		// A null item returns false.
		if(vo == null) { return false; }
		return containsJunk(vo.getSeed());

	}
	
	//Search junk by seed
	public bool containsJunk(ulong seed)
	{
		// Checks the junk slots, then the equip slots; the trash slot is not searched. The loops
		// stop at the first match, so ret cannot be reset once it is true.
		bool ret = false;
		for(int n = 0; !ret && n < junk.Length; n++)
		{
			if(junk[n].contents != null && junk[n].contents is VoxelItem)
			{
				ret = ((junk[n].contents as VoxelItem).getSeed() == seed);
			}
		}
		for(int n = 0; !ret && n < equip.Length; n++)
		{
			if(equip[n].contents != null && equip[n].contents is VoxelItem)
			{
					ret = ((equip[n].contents as VoxelItem).getSeed() == seed);
			}
		}

		return ret;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(gc != null)
		{
			switch(state)
			{
			case inventoryState.opening:
				{
					//transition to the open inventory
					ulong ticks = gc.getTime() - transitionStart;
					float pl = ticks/15f;
					if(pl > 1)
					{
						pl = 1;
						state = inventoryState.open;
						updateTarget();
					}
					transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Floor(-540f*(1-pl)), transform.localPosition.z);
				}
				
				break;
			case inventoryState.open:
				//Cursor Functions
				if(Input.GetButtonDown("Up"))
				{
					if(currentTarget.Up != null)
					{
						currentTarget = currentTarget.Up;
						updateTarget();
					}
				}
				if(Input.GetButtonDown("Right"))
				{
					if(currentTarget.Right != null)
					{
						currentTarget = currentTarget.Right;
						updateTarget();
					}
				}
				if(Input.GetButtonDown("Down"))
				{
					if(currentTarget.Down != null)
					{
						currentTarget = currentTarget.Down;
						updateTarget();
					}
				}
				if(Input.GetButtonDown("Left"))
				{
					if(currentTarget.Left != null)
					{
						currentTarget = currentTarget.Left;
						updateTarget();
					}
				}
				
				//selection functions
				if(Input.GetButtonDown("A")) //select some thing or handle a swap
				{
					// The first press marks a slot only if it is interactive. A second press on an
					// interactive slot swaps the two slots' contents. Pressing A on the same slot
					// again swaps it with itself and just clears the mark.
					if(auxTarget == null)
					{
						if(currentTarget.interactive)
						{
							auxTarget = currentTarget;
							auxReticle.transform.position = transform.position + new Vector3(auxTarget.Box.xMin,auxTarget.Box.yMin, 3);
							auxReticle.renderer.enabled = true;
						}
					} else
					{
						if(currentTarget.interactive)
						{
							System.Object tmp = currentTarget.contents;
							currentTarget.contents = auxTarget.contents;
							auxTarget.contents = tmp;
							//equip the new item
							for(int n = 0; n < equip.Length; n++)
							{
								if(auxTarget == equip[n] || currentTarget == equip[n])
								{
									if(equip[n].contents != null)
									{
										if(equip[n].contents is VoxelItem)
										{
											Equipment vEquip = new Equipment();
											vEquip.Init(equip[n].contents as VoxelItem);
											if(n == 0)
											{
												gc.getCurrentPlayer().setLeftEquip(vEquip);
											} else
											{
												gc.getCurrentPlayer().setRightEquip(vEquip);
											}
										} else
										{
											if(n == 0)
											{
												gc.getCurrentPlayer().setLeftEquip(null);
											} else
											{
												gc.getCurrentPlayer().setRightEquip(null);
											}
										}
									} else
									{
										
										if(n == 0)
										{
											gc.getCurrentPlayer().setLeftEquip(null);
										} else
										{
											gc.getCurrentPlayer().setRightEquip(null);
										}


									}
								}
							}

							auxTarget = null;
							auxReticle.renderer.enabled = false;
							updateTarget();
						}
					}
				}
				// Only clears a pending mark; the panel stays open.
				if(Input.GetButtonDown("B")) //escape, cancel select
				{
					if(auxTarget != null)
					{
						auxTarget = null;
						auxReticle.renderer.enabled = false;
					}
				}
				// No break follows, so the rest of this frame's open-state work (icons, trash)
				// still runs after closing starts.
				if(Input.GetButtonDown("Start")) //close
				{
					state = inventoryState.closing;
					transitionStart = gc.getTime();
				}
				
				
				//Load the item previews for all the junk
				int jCount = (int)(gc.getTime()/5 % 8) + 14;
				for(int n = 0; n < junk.Length; n++)
				{
					// Contents that are not a VoxelItem show an enabled icon with no texture.
					if(junk[n].contents == null)
					{
						junk[n].preview.renderer.enabled = false;
					}else if(junk[n].contents is VoxelItem) //Load a voxel Item
					{
						junk[n].preview.renderer.enabled = true;
						junk[n].preview.renderer.material.mainTexture = (junk[n].contents as VoxelItem).getFrameTexture(jCount);
						junk[n].preview.renderer.material.SetColor("_TintColor",(junk[n].contents as VoxelItem).getColor()*0.5f);
					} else
					{
						junk[n].preview.renderer.enabled = true;
						junk[n].preview.renderer.material.mainTexture = null;
					}
				}

				for(int n = 0; n < equip.Length; n++)
				{
					// An empty hand slot goes back to its hand icon each frame.
					if(equip[n].contents == null)
					{
						equip[n].preview.renderer.enabled = true;
						if(n == 0)
						{
						equip[n].preview.renderer.material.mainTexture = leftHandIcon;
						}else
						{
							equip[n].preview.renderer.material.mainTexture = rightHandIcon;
						}
						equip[n].preview.renderer.material.SetColor("_TintColor",Color.white*0.5f);
					}else if(equip[n].contents is VoxelItem) //Load a voxel Item
					{
						equip[n].preview.renderer.enabled = true;
						equip[n].preview.renderer.material.mainTexture = (equip[n].contents as VoxelItem).getFrameTexture(jCount);
						equip[n].preview.renderer.material.SetColor("_TintColor",(equip[n].contents as VoxelItem).getColor()*0.5f);
					} else
					{
						equip[n].preview.renderer.enabled = true;
						equip[n].preview.renderer.material.mainTexture = null;
					}
				}

				//Drop trashed items into the level at the player's position
				if(trash.contents != null && trash.contents is VoxelItem)
				{
					Vector3 pos = gc.getPlayerPos();
					gc.getLevel().addItem(trash.contents as VoxelItem, Mathf.RoundToInt(pos.y/16), Mathf.RoundToInt(pos.x/16));
					trash.contents = null;
					updateTarget();
				}

				break;
			case inventoryState.closing:
				{
					// Mirrors the opening slide. At 6 ticks y=floor(-540*0.4)=-216, and the panel
					// ends at -540 once more than 15 ticks have passed.
					ulong ticks = gc.getTime() - transitionStart;
					float pl = ticks/15f;
					if(pl > 1)
					{
						pl = 1;
						state = inventoryState.closed;
					}
					transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Floor(-540f*(pl)), transform.localPosition.z);
				}
				break;
			}
		}
	}

	//Update the target reticle
	private void updateTarget()
	{
		// The reticle is placed at this transform's position plus the slot Box corner, at z 2. A
		// VoxelItem shows its seed and metal name, and the text is also logged; any other
		// contents, or none, clear the text.
		targetReticle.transform.position = transform.position + new Vector3(currentTarget.Box.xMin, currentTarget.Box.yMin, 2);
		if(currentTarget.contents != null)
		{
			if(currentTarget.contents is VoxelItem)
			{
				string desc = "Junk (" + (currentTarget.contents as VoxelItem).getSeed() +")\nMade of "+ (currentTarget.contents as VoxelItem).getMetalName();
				Debug.Log(desc);
				description.SetString(desc, gc.getFont());
			} else
			{
				description.SetString(string.Empty, gc.getFont());

			}
		} else
		{
			description.SetString(string.Empty, gc.getFont());
		}
	}
}

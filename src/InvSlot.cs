/*
 * Stores one inventory slot: its screen rectangle, its optional contents and preview object, and
 * links to the neighbouring slots in four directions.
 */
using UnityEngine;

public class InvSlot {
	private Rect box;
	private InvSlot up, right, down, left;
	public object contents;
	public GameObject preview;
	public bool interactive = true;
	
	public InvSlot(Rect _box)
	{
		Init(_box, true);
	}
	
	public InvSlot(Rect _box, bool _interact)
	{
		Init(_box, _interact);
	}
	
	//Properties
	public Rect Box
	{
		get
		{
			return box;
		}
	}
	
	public InvSlot Up
	{
		get
		{
			return up;
		}
		
		set
		{
			// A link is set only while it is still null, so any later assignment is ignored;
			// Right, Down and Left follow the same rule.
			if(up == null)
			{
				up = value;
			}
		}
	}
	
	public InvSlot Right
	{
		get
		{
			return right;
		}
		
		set
		{
			if(right == null)
			{
				right = value;
			}
		}
	}
	
	public InvSlot Down
	{
		get
		{
			return down;
		}
		
		set
		{
			if(down == null)
			{
				down = value;
			}
		}
	}
	
	public InvSlot Left
	{
		get
		{
			return left;
		}
		
		set
		{
			if(left == null)
			{
				left = value;
			}
		}
	}
	
	//Methods
	void Init(Rect _box, bool _interact)
	{
		box = _box;
		up = null;
		right = null;
		down = null;
		left = null;
		contents = null;
		interactive = _interact;
	}
}

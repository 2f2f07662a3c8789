/*
 * Drives one player-controlled character. Each update it reads directional and A/B button input,
 * moves the character across level tiles with hitbox collision and water slowdown, and draws it as
 * seven stacked quads for body parts and held equipment, plus a shadow quad. Init must run first,
 * because it creates those quads and sets the starting state. The texture and equipment setters
 * then store their arrays and rebuild the picture through recomputeVisual. Update keeps a small
 * state machine in state, direction, actTime and frameDelay, turns elapsed time into an animation
 * frame, and calls recomputeVisual only when the frame or state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Init must run before any setter, because the setters loop over the quads Init creates.
/// recomputeVisual reads the level through gc, so a controller must also be given through Init or
/// setController first.
/// </summary>
public class Mob : MonoBehaviour {

	//walking is 3
	//attacking with primary is 4
	//attacking with secondary is 5

	//directions are 0 - 3, 0 = up, 1 = right, 2 = down, 3 = left
	int direction;

	/// <summary>
	/// 1 is standing; recomputeVisual then uses 1 directly as the pose column, which is the middle
	/// frame.
	/// </summary>
	int state;

	/// <summary>
	/// Seconds since the current animation began. It is reset to 0 when walking starts or an attack
	/// begins, and grows by one fixed step at the end of each playing update.
	/// </summary>
	double actTime;

	/// <summary>
	/// Seconds per animation frame. Walking at base speed gives 6 / 48 = 0.125, a dash gives 16 /
	/// 96 ≈ 0.167, and attacks set 0.125 directly.
	/// </summary>
	double frameDelay;

	/// <summary>
	/// Animation frame count, floor(actTime / frameDelay); recomputeVisual reduces it to a pose
	/// column.
	/// </summary>
	int frame;

	/// <summary>
	/// Unrounded position. The transform gets the rounded values so the sprite sits on whole units,
	/// while sub-unit motion still builds up here.
	/// </summary>
	float x, y;
	float speed;
	/// <summary>
	/// Per-direction movement speed, indexed like direction. All entries start at speed; a double
	/// tap doubles one entry, and a blocked move or a released button puts it back.
	/// </summary>
	float[] dirSpeed;

	/// <summary>
	/// Passed to every level.getTraversible check; Select toggles it between 1 and 5.
	/// </summary>
	int mobility;

	/// <summary>
	/// Source of the game state, double-tap detection and the level; both Update and
	/// recomputeVisual read through it.
	/// </summary>
	GameController gc;

	//x = dir, y = frame
	Texture[,] HeadTex;
	Texture[,] BodyTex;
	Texture[,] LArmTex;
	Texture[,] RArmTex;
	Texture[,] LegsTex;

	/// <summary>
	/// Drawn on its own quad at z 0, and only while the mob stands on dry ground.
	/// </summary>
	Texture shadowTex;

	/// <summary>
	/// Its texture and colour go to whichever slot recomputeVisual marks as frontHandSlot, while
	/// rightEquip does the same for backHandSlot. Null leaves that slot's array null, so its quad
	/// is hidden.
	/// </summary>
	Equipment leftEquip;
	Equipment rightEquip;

	/// <summary>
	/// Each part setter sets its flag when the array's [0,0] texture exists. Outside its own setter
	/// only hasLegs is read, to decide whether the mob sinks as if it were in water.
	/// </summary>
	bool hasHead, hasLArm, hasRArm, hasBody, hasLegs;

	/// <summary>
	/// Collision box relative to (x, y): Rect(2, 8, 11, 7) spans x+2 to x+13 and y+8 to y+15. At
	/// the default start (152, 112) that is 154..165 by 120..127, so tile columns 9 and 10 in row
	/// 7.
	/// </summary>
	Rect hitbox;

	/// <summary>
	/// Seven part quads. The index is the slot number recomputeVisual fills, and each quad's local
	/// z is (index + 1) * 0.1, so the slot fixes the stacking order.
	/// </summary>
	GameObject[] visual;
	GameObject shadow;

	// Use this for initialization
	void Start () {}

	/// <summary>
	/// Sets facing down (2) and standing (1), then builds the quads under this transform. Part
	/// quads start at 16 by 16 and are resized later by the setters to fit their textures.
	/// </summary>
	public void Init(int _x, int _y,GameController _gc){
		gc = _gc;

		direction = 2;
		state = 1;
		actTime = 0;
		x = _x;
		y = _y;
		transform.localPosition = new Vector3(x, y, GameController.SPRITE_HEIGHT);
		speed = 48.0f;
		dirSpeed = new float[4];
		dirSpeed[0] = speed;
		dirSpeed[1] = speed;
		dirSpeed[2] = speed;
		dirSpeed[3] = speed;
		// 0.125 seconds per walking frame at the base speed of 48.
		frameDelay = 6.0f / speed;
		mobility = 5;

		leftEquip = null;
		rightEquip = null;

		// Empty [direction, frame] arrays, so recomputeVisual finds null textures and hides those
		// quads until a setter supplies real ones.
		HeadTex = new Texture[4, 3];
		BodyTex = new Texture[4, 3];
		LArmTex = new Texture[4, 3];
		RArmTex = new Texture[4, 3];
		LegsTex = new Texture[4, 3];
		shadowTex = null;

		hasHead = false;
		hasLArm = false;
		hasRArm = false;
		hasBody = false;
		hasLegs = false;

		hitbox = new Rect(2, 8, 11, 7);

		visual = new GameObject[7];

		for (int i = 0; i < visual.Length; i++) {
			GameObject next = (GameObject)Instantiate(Resources.Load("models/simpleQuad", typeof(GameObject)));
			next.name = "MobQuad_"+i;
			next.transform.parent = transform;
			next.transform.localScale = new Vector3(16, 1, 16);
			// Slot 0 sits at z 0.1 and slot 6 at 0.7, leaving z 0 to the shadow.
			next.transform.localPosition = new Vector3 (0, 0, (i + 1) * 0.1f);
			next.renderer.material.shader = Shader.Find("Particles/Alpha Blended");
			next.renderer.material.SetColor ("_TintColor", Color.white * 0.5f);

			visual [i] = next;
		}

		shadow = (GameObject)Instantiate (Resources.Load ("models/simpleQuad", typeof(GameObject)));
		shadow.name = "MobQuad_shadow";
		shadow.transform.parent = transform;
		shadow.transform.localScale = new Vector3 (16, 1, 16);
		shadow.transform.localPosition = new Vector3 (0, 0, 0);
		shadow.renderer.material.shader = Shader.Find ("Particles/Alpha Blended");
		shadow.renderer.material.SetColor ("_TintColor", Color.white * 0.5f);
	}
	/// <summary>
	/// Places the mob at (152, 112) with no controller, so setController has to follow before
	/// anything calls recomputeVisual.
	/// </summary>
	public void Init(){
		Init (152, 112, null);
	}

	/// <summary>
	/// Stores the head array, indexed [direction, frame]. When its [0,0] texture exists, every part
	/// quad is resized to that texture's size, not only the head's. So whichever setter runs last
	/// with a texture decides the size of all seven. A null array or a missing [0,0] leaves the
	/// sizes unchanged.
	/// </summary>
	public void setHead(Texture[,] _HeadTex){
		HeadTex = _HeadTex;
		hasHead = HeadTex != null && HeadTex [0, 0] != null;
		for (int i = 0; hasHead && i < visual.Length; i++) {
			visual [i].transform.localScale = new Vector3 (HeadTex [0, 0].width, 1, HeadTex [0, 0].height);
		}
		recomputeVisual ();
	}
	public void setBody(Texture[,] _BodyTex){
		BodyTex = _BodyTex;
		hasBody = BodyTex != null && BodyTex [0, 0] != null;
		for (int i = 0; hasBody && i < visual.Length; i++) {
			visual [i].transform.localScale = new Vector3 (BodyTex [0, 0].width, 1, BodyTex [0, 0].height);
		}
		recomputeVisual ();
	}
	public void setLArm(Texture[,] _LArmTex){
		LArmTex = _LArmTex;
		hasLArm = LArmTex != null && LArmTex [0, 0] != null;
		for (int i = 0; hasLArm && i < visual.Length; i++) {
			visual [i].transform.localScale = new Vector3 (LArmTex [0, 0].width, 1, LArmTex [0, 0].height);
		}
		recomputeVisual ();
	}
	public void setRArm(Texture[,] _RArmTex){
		RArmTex = _RArmTex;
		hasRArm = RArmTex != null && RArmTex [0, 0] != null;
		for (int i = 0; hasRArm && i < visual.Length; i++) {
			visual [i].transform.localScale = new Vector3 (RArmTex [0, 0].width, 1, RArmTex [0, 0].height);
		}
		recomputeVisual ();
	}
	public void setLegs(Texture[,] _LegsTex){
		LegsTex = _LegsTex;
		hasLegs = LegsTex != null && LegsTex [0, 0] != null;
		for (int i = 0; hasLegs && i < visual.Length; i++) {
			visual [i].transform.localScale = new Vector3 (LegsTex [0, 0].width, 1, LegsTex [0, 0].height);
		}
		recomputeVisual ();
	}

	/// <summary>
	/// Equipment changes redraw at once, since slot choice and stacking depend on the item type.
	/// </summary>
	public void setLeftEquip(Equipment e){
		leftEquip = e;
		recomputeVisual ();
	}
	public void setRightEquip(Equipment e){
		rightEquip = e;
		recomputeVisual ();
	}

	Equipment getLeftEquip(){return leftEquip;}

	Equipment getRightEquip(){return rightEquip;}

	/// <summary>
	/// A null texture keeps the old shadow size, and recomputeVisual then hides the shadow quad.
	/// </summary>
	public void setShadow(Texture _shadowTex){
		shadowTex = _shadowTex;
		if (shadowTex != null) {
			shadow.transform.localScale = new Vector3 (shadowTex.width, 1, shadowTex.height);
		}
		recomputeVisual ();
	}

	public void setController(GameController _gc){
		gc = _gc;
	}

	/// <summary>
	/// Moves the mob without any traversal check; z is kept so the sprite's depth stays the same.
	/// </summary>
	public void setPos(int _x, int _y){
		x = _x;
		y = _y;
		transform.localPosition = new Vector3 (Mathf.Round (x), Mathf.Round (y), transform.localPosition.z);
	}

	/// <summary>
	/// Redraws with no extra offset, which is the form every caller in this class uses.
	/// </summary>
	void recomputeVisual(){
		recomputeVisual (0, 0);
	}

	/// <summary>
	/// Gives each of the seven slots a texture array, an offset and a water layer, then shows or
	/// hides each quad. Body parts read column visFrame, the left-hand item leftFrame and the
	/// right-hand item rightFrame. Slot layouts vary by direction, pose and sword or club type, so
	/// arms and held items change their stacking with facing and pose.
	/// </summary>
	void recomputeVisual(float xoff, float yoff){

		float drawXoff = xoff;
		float drawYoff = yoff;

		// Placeholder arrays full of nulls; a slot that no branch fills stays hidden.
		List<Texture[,]> texs = new List<Texture[,]> ();
		for (int i = 0; i < 7; i++) {
			texs.Add(new Texture[4, 3]);
		}

		int[] xoffs = new int[7];
		int[] yoffs = new int[7];

		int visFrame = state;

		if (state == 3) {
			// Walking maps frames 0,1,2,3 to columns 0,1,2,1, so the step swings out and back
			// through the middle pose.
			visFrame = frame % 4;
			if(visFrame == 3){
				visFrame = 1;
			}

		}

		int leftFrame = visFrame;
		int rightFrame = visFrame;

		// Primary attack: the body runs columns 2,1,0 when the right hand holds a sword or club,
		// and 0,1,2 otherwise. The left item follows the body, and the right item uses columns 3,
		// 4 and 5 of its own array.
		if (state == 4) { //main attack animation
			if (rightEquip != null && (rightEquip.getType() == Equipment.equipType.sword || rightEquip.getType() == Equipment.equipType.club)) {
				visFrame = 2-frame % 3;
			} else {
				visFrame = frame % 3;
			}
			rightFrame = 3+ frame % 3;
			leftFrame = visFrame;
		}

		// Secondary attack mirrors this: the body order is reversed from the primary case, and the
		// left item takes columns 3 to 5.
		if (state == 5) { //sec attack animation
			if (leftEquip != null && (leftEquip.getType() == Equipment.equipType.sword || leftEquip.getType() == Equipment.equipType.club)) {
				visFrame = frame % 3;
			} else {
				visFrame = 2-frame % 3;
			}
			leftFrame = 3+ frame % 3;
			rightFrame = visFrame;
		}

		int leftArmSlot, rightArmSlot;
		// frontHandSlot always holds the left item and backHandSlot the right one. The final loop
		// uses them to pick leftFrame or rightFrame and the matching item colour; -1 matches no
		// slot.
		int frontHandSlot = -1;
		int backHandSlot = -1;
		// The index is the water depth at which a part is still drawn: layer 4 holds the head, 3
		// the arms, 2 the hands and body, 1 the legs, and 0 starts empty.
		List<int>[] drawLists = new List<int> [5]; //new stack method!
		for (int i = 0; i < drawLists.Length; i++) { //treat it like a stack
			drawLists [i] = new List<int> ();
		}

		// Directions 0 and 2 give each pose its own slot layout. Directions 1 and 3 share one
		// layout and only move the held items per pose.
		switch (direction) {
		case 0:
			switch (visFrame) {
			case 0:
				// Facing up at column 0 with a right-hand sword, the right item moves to slot 6,
				// the top of the order, and the other parts shift down one slot.
				if (rightEquip != null && rightEquip.getType () == Equipment.equipType.sword) {
					if(rightEquip != null){
						texs [6] = rightEquip.getRightTex ();
					} else {
						texs[6] = null;
					}
					xoffs [6] = 4;
					yoffs [6] = 4;

					if(leftEquip != null){
						texs [0] = leftEquip.getLeftTex ();
					} else {
						texs[0] = null;
					}
					xoffs [0] = -4;
					yoffs [0] = -1;

					frontHandSlot = 0;
					backHandSlot = 6;

					texs [1] = LArmTex;
					texs [2] = LegsTex;
					texs [3] = BodyTex;
					texs [4] = RArmTex;
					texs [5] = HeadTex;

					xoffs [1] = 0;
					yoffs [1] = 0;
					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;
					xoffs [5] = 0;
					yoffs [5] = 0;

					drawLists [4].Add (5);

					drawLists [3].Add (1);
					drawLists [3].Add (4);

					drawLists [2].Add (0);
					drawLists [2].Add (6);
					drawLists [2].Add (3);

					drawLists [1].Add (2);
				} else {
					if(rightEquip != null){
						texs [0] = rightEquip.getRightTex ();
					} else {
						texs[0] = null;
					}
					xoffs [0] = 4;
					yoffs [0] = 4;

					if(leftEquip != null){
						texs [1] = leftEquip.getLeftTex ();
					} else {
						texs[1] = null;
					}
					xoffs [1] = -4;
					yoffs [1] = -1;

					frontHandSlot = 1;
					backHandSlot = 0;

					texs [2] = LArmTex;
					texs [3] = LegsTex;
					texs [4] = BodyTex;
					texs [5] = RArmTex;
					texs [6] = HeadTex;

					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;
					xoffs [5] = 0;
					yoffs [5] = 0;
					xoffs [6] = 0;
					yoffs [6] = 0;

					drawLists [4].Add (6);

					drawLists [3].Add (2);
					drawLists [3].Add (5);

					drawLists [2].Add (0);
					drawLists [2].Add (1);
					drawLists [2].Add (4);

					drawLists [1].Add (3);
				}
				break;
			case 1:
				if(rightEquip != null){
					texs [0] = rightEquip.getRightTex ();
				} else {
					texs[0] = null;
				}
				xoffs [0] = 5;
				yoffs [0] = 3;

				if(leftEquip != null){
					texs [1] = leftEquip.getLeftTex ();
				} else {
					texs[1] = null;
				}
				xoffs [1] = -5;
				yoffs [1] = 3;

				frontHandSlot = 1;
				backHandSlot = 0;

				texs [2] = RArmTex;
				texs [3] = LArmTex;
				texs [4] = LegsTex;
				texs [5] = BodyTex;
				texs [6] = HeadTex;

				xoffs [2] = 0;
				yoffs [2] = 0;
				xoffs [3] = 0;
				yoffs [3] = 0;
				xoffs [4] = 0;
				yoffs [4] = 0;
				xoffs [5] = 0;
				yoffs [5] = 0;
				xoffs [6] = 0;
				yoffs [6] = 0;

				drawLists [4].Add (6);

				drawLists [3].Add (2);
				drawLists [3].Add (3);

				drawLists [2].Add (0);
				drawLists [2].Add (1);
				drawLists [2].Add (5);

				drawLists [1].Add (4);
				break;
			case 2:
				// At column 2 the same swap applies to a left-hand sword, which moves to slot 6.
				if (leftEquip != null && leftEquip.getType () == Equipment.equipType.sword) {
					if(rightEquip != null){
						texs [0] = rightEquip.getRightTex ();
					} else {
						texs[0] = null;
					}
					xoffs [0] = 4;
					yoffs [0] = -1;

					if(leftEquip != null){
						texs [6] = leftEquip.getLeftTex ();
					} else {
						texs[6] = null;
					}
					xoffs [6] = -4;
					yoffs [6] = 4;

					frontHandSlot = 6;
					backHandSlot = 0;

					texs [1] = RArmTex;
					texs [2] = LegsTex;
					texs [3] = BodyTex;
					texs [4] = LArmTex;
					texs [5] = HeadTex;

					xoffs [1] = 0;
					yoffs [1] = 0;
					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;
					xoffs [5] = 0;
					yoffs [5] = 0;

					drawLists [4].Add (5);

					drawLists [3].Add (1);
					drawLists [3].Add (4);

					drawLists [2].Add (0);
					drawLists [2].Add (6);
					drawLists [2].Add (3);

					drawLists [1].Add (2);
				} else {
					if(rightEquip != null){
						texs [0] = rightEquip.getRightTex ();
					} else {
						texs[0] = null;
					}
					xoffs [0] = 4;
					yoffs [0] = -1;

					if(leftEquip != null){
						texs [1] = leftEquip.getLeftTex ();
					} else {
						texs[1] = null;
					}
					xoffs [1] = -4;
					yoffs [1] = 4;

					frontHandSlot = 1;
					backHandSlot = 0;

					texs [2] = RArmTex;
					texs [3] = LegsTex;
					texs [4] = BodyTex;
					texs [5] = LArmTex;
					texs [6] = HeadTex;

					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;
					xoffs [5] = 0;
					yoffs [5] = 0;
					xoffs [6] = 0;
					yoffs [6] = 0;

					drawLists [4].Add (6);

					drawLists [3].Add (2);
					drawLists [3].Add (5);

					drawLists [2].Add (0);
					drawLists [2].Add (1);
					drawLists [2].Add (4);

					drawLists [1].Add (3);
				}
				break;
			}
			break;
		case 1:
			// Facing right, a sword trades places with its arm in the slot order: left item 0 and
			// left arm 1 for a sword, reversed otherwise. Likewise the right item takes 6 and the
			// right arm 5 for a sword, reversed otherwise.
			if (leftEquip != null) {
				if (leftEquip.getType () == Equipment.equipType.sword) {
					frontHandSlot = 0;
					leftArmSlot = 1;
				} else {
					frontHandSlot = 1;
					leftArmSlot = 0;
				}
				texs [frontHandSlot] = leftEquip.getLeftTex ();
			} else {
				frontHandSlot = 1;
				leftArmSlot = 0;
				texs[frontHandSlot] = null;
			}
			if (rightEquip != null) {
				if (rightEquip.getType () == Equipment.equipType.sword) {
					backHandSlot = 6;
					rightArmSlot = 5;
				} else {
					backHandSlot = 5;
					rightArmSlot = 6;
				}
				texs[backHandSlot] = rightEquip.getRightTex();
			} else {
				backHandSlot = 5;
				rightArmSlot = 6;
				texs[backHandSlot] = null;
			}
			texs [leftArmSlot] = LArmTex;
			texs [2] = LegsTex;
			texs [3] = BodyTex;
			texs [4] = HeadTex;
			texs [rightArmSlot] = RArmTex;

			xoffs [leftArmSlot] = 0;
			yoffs [leftArmSlot] = 0;
			xoffs [2] = 0;
			yoffs [2] = 0;
			xoffs [3] = 0;
			yoffs [3] = 0;
			xoffs [4] = 0;
			yoffs [4] = 0;
			xoffs [rightArmSlot] = 0;
			yoffs [rightArmSlot] = 0;

			drawLists [4].Add (4);

			drawLists [3].Add (leftArmSlot);
			drawLists [3].Add (rightArmSlot);

			drawLists [2].Add (frontHandSlot);
			drawLists [2].Add (backHandSlot);
			drawLists [2].Add (3);

			drawLists [1].Add (2);

			// Only the held items move with the pose; the body parts keep zero offsets.
			switch (visFrame) {
			case 0:
				xoffs [frontHandSlot] = 4;
				yoffs [frontHandSlot] = 1;

				xoffs [backHandSlot] = 0;
				yoffs [backHandSlot] = 5;
				break;
			case 1:
				xoffs [frontHandSlot] = 1;
				yoffs [frontHandSlot] = 0;

				xoffs [backHandSlot] = 2;
				yoffs [backHandSlot] = 4;
				break;
			case 2:
				xoffs [frontHandSlot] = 0;
				yoffs [frontHandSlot] = 0;

				xoffs [backHandSlot] = 4;
				yoffs [backHandSlot] = 4;
				break;
			}
			break;
		case 2:
			switch (visFrame) {
			case 0:
				// Facing down at column 0 with a right-hand sword, the right item takes slot 0 and
				// the legs move to slot 1. Otherwise the legs keep slot 0 and the items sit in
				// slots 5 and 6.
				if (rightEquip != null && rightEquip.getType () == Equipment.equipType.sword) {
					texs [1] = LegsTex;
					texs [2] = RArmTex;
					texs [3] = BodyTex;
					texs [4] = LArmTex;
					texs [5] = HeadTex;

					xoffs [1] = 0;
					yoffs [1] = 0;
					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;
					xoffs [5] = 0;
					yoffs [5] = 0;

					if(leftEquip != null){
						texs [6] = leftEquip.getLeftTex ();
					} else {
						texs[6] = null;
					}
					xoffs [6] = 3;
					yoffs [6] = 6;

					if(rightEquip != null){
						texs [0] = rightEquip.getRightTex ();
					} else {
						texs[0] = null;
					}
					xoffs [0] = -4;
					yoffs [0] = 3;

					frontHandSlot = 6;
					backHandSlot = 0;

					drawLists [4].Add (5);

					drawLists [3].Add (2);
					drawLists [3].Add (4);

					drawLists [2].Add (6);
					drawLists [2].Add (0);
					drawLists [2].Add (3);

					drawLists [1].Add (1);
				} else {
					texs [0] = LegsTex;
					texs [1] = RArmTex;
					texs [2] = BodyTex;
					texs [3] = LArmTex;
					texs [4] = HeadTex;

					xoffs [0] = 0;
					yoffs [0] = 0;
					xoffs [1] = 0;
					yoffs [1] = 0;
					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;

					if(leftEquip != null){
						texs [5] = leftEquip.getLeftTex ();
					} else {
						texs[5] = null;
					}
					xoffs [5] = 3;
					yoffs [5] = 6;

					if(rightEquip != null){
						texs [6] = rightEquip.getRightTex ();
					} else {
						texs[6] = null;
					}
					xoffs [6] = -4;
					yoffs [6] = 3;

					frontHandSlot = 5;
					backHandSlot = 6;

					drawLists [4].Add (4);

					drawLists [3].Add (1);
					drawLists [3].Add (3);

					drawLists [2].Add (5);
					drawLists [2].Add (6);
					drawLists [2].Add (2);

					drawLists [1].Add (0);
				}
				break;
			case 1:
				texs [0] = LegsTex;
				texs [1] = LArmTex;
				texs [2] = RArmTex;
				texs [3] = BodyTex;
				texs [4] = HeadTex;

				xoffs [0] = 0;
				yoffs [0] = 0;
				xoffs [1] = 0;
				yoffs [1] = 0;
				xoffs [2] = 0;
				yoffs [2] = 0;
				xoffs [3] = 0;
				yoffs [3] = 0;
				xoffs [4] = 0;
				yoffs [4] = 0;

				if(leftEquip != null){
					texs [5] = leftEquip.getLeftTex ();
				} else {
					texs[5] = null;
				}
				xoffs [5] = 4;
				yoffs [5] = 4;

				if(rightEquip != null){
					texs [6] = rightEquip.getRightTex ();
				} else {
					texs[6] = null;
				}
				xoffs [6] = -4;
				yoffs [6] = 4;

				frontHandSlot = 5;
				backHandSlot = 6;

				drawLists [4].Add (4);

				drawLists [3].Add (1);
				drawLists [3].Add (2);

				drawLists [2].Add (5);
				drawLists [2].Add (6);
				drawLists [2].Add (3);

				drawLists [1].Add (0);
				break;
			case 2:
				// Column 2 does the same for a left-hand sword.
				if (leftEquip != null && leftEquip.getType () == Equipment.equipType.sword) {
					texs [1] = LegsTex;
					texs [2] = LArmTex;
					texs [3] = BodyTex;
					texs [4] = RArmTex;
					texs [5] = HeadTex;

					xoffs [1] = 0;
					yoffs [1] = 0;
					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;
					xoffs [5] = 0;
					yoffs [5] = 0;

					if(leftEquip != null){
						texs [0] = leftEquip.getLeftTex ();
					} else {
						texs[0] = null;
					}
					xoffs [0] = 4;
					yoffs [0] = 3;

					if(rightEquip != null){
						texs [6] = rightEquip.getRightTex ();
					} else {
						texs[6] = null;
					}
					xoffs [6] = -3;
					yoffs [6] = 6;

					frontHandSlot = 0;
					backHandSlot = 6;

					drawLists [4].Add (5);

					drawLists [3].Add (2);
					drawLists [3].Add (4);

					drawLists [2].Add (0);
					drawLists [2].Add (6);
					drawLists [2].Add (3);

					drawLists [1].Add (1);
				} else {
					texs [0] = LegsTex;
					texs [1] = LArmTex;
					texs [2] = BodyTex;
					texs [3] = RArmTex;
					texs [4] = HeadTex;

					xoffs [0] = 0;
					yoffs [0] = 0;
					xoffs [1] = 0;
					yoffs [1] = 0;
					xoffs [2] = 0;
					yoffs [2] = 0;
					xoffs [3] = 0;
					yoffs [3] = 0;
					xoffs [4] = 0;
					yoffs [4] = 0;

					if(leftEquip != null){
						texs [5] = leftEquip.getLeftTex ();
					} else {
						texs[5] = null;
					}
					xoffs [5] = 4;
					yoffs [5] = 3;

					if(rightEquip != null){
						texs [6] = rightEquip.getRightTex ();
					} else {
						texs[6] = null;
					}
					xoffs [6] = -3;
					yoffs [6] = 6;

					frontHandSlot = 5;
					backHandSlot = 6;

					drawLists [4].Add (4);

					drawLists [3].Add (1);
					drawLists [3].Add (3);

					drawLists [2].Add (5);
					drawLists [2].Add (6);
					drawLists [2].Add (2);

					drawLists [1].Add (0);
				}
				break;
			}
			break;
		case 3:
			// Facing left mirrors direction 1, with the right item near slot 0 and the left item
			// near slot 6.
			if (rightEquip != null) {
				if (rightEquip.getType () == Equipment.equipType.sword) {
					backHandSlot = 0;
					rightArmSlot = 1;
				} else {
					backHandSlot = 1;
					rightArmSlot = 0;
				}
				texs[backHandSlot] = rightEquip.getRightTex();
			} else {
				backHandSlot = 1;
				rightArmSlot = 0;
				texs[backHandSlot] = null;
			}
			if (leftEquip != null) {
				if (leftEquip.getType () == Equipment.equipType.sword) {
					frontHandSlot = 6;
					leftArmSlot = 5;
				} else {
					frontHandSlot = 5;
					leftArmSlot = 6;
				}
				texs [frontHandSlot] = leftEquip.getLeftTex ();
			} else {
				frontHandSlot = 5;
				leftArmSlot = 6;
				texs[frontHandSlot] = null;
			}
			texs [rightArmSlot] = RArmTex;
			texs [2] = LegsTex;
			texs [3] = BodyTex;
			texs [4] = HeadTex;
			texs [leftArmSlot] = LArmTex;

			xoffs [rightArmSlot] = 0;
			yoffs [rightArmSlot] = 0;
			xoffs [2] = 0;
			yoffs [2] = 0;
			xoffs [3] = 0;
			yoffs [3] = 0;
			xoffs [4] = 0;
			yoffs [4] = 0;
			xoffs [leftArmSlot] = 0;
			yoffs [leftArmSlot] = 0;

			drawLists [4].Add (4);

			drawLists [3].Add (rightArmSlot);
			drawLists [3].Add (leftArmSlot);

			drawLists [2].Add (backHandSlot);
			drawLists [2].Add (frontHandSlot);
			drawLists [2].Add (3);

			drawLists [1].Add (2);

			switch (visFrame) {
			case 0:
				xoffs [backHandSlot] = 0;
				yoffs [backHandSlot] = 0;

				xoffs [frontHandSlot] = -4;
				yoffs [frontHandSlot] = 4;
				break;
			case 1:
				xoffs [backHandSlot] = -1;
				yoffs [backHandSlot] = 0;

				xoffs [frontHandSlot] = -2;
				yoffs [frontHandSlot] = 4;
				break;
			case 2:
				xoffs [backHandSlot] = -4;
				yoffs [backHandSlot] = 1;

				xoffs [frontHandSlot] = 0;
				yoffs [frontHandSlot] = 5;
				break;
			}
			break;
		// Reached only if direction leaves 0 to 3, which the assignments in this class never do.
		// It draws the up-facing middle layout and logs an error.
		default:
			if(rightEquip != null){
				texs [0] = rightEquip.getRightTex ();
			} else {
				texs[0] = null;
			}
			if(leftEquip != null){
				texs [1] = leftEquip.getLeftTex ();
			} else {
				texs[1] = null;
			}

			frontHandSlot = 1;
			backHandSlot = 0;

			texs [2] = RArmTex;
			texs [3] = LArmTex;
			texs [4] = LegsTex;
			texs [5] = BodyTex;
			texs [6] = HeadTex;

			xoffs [2] = 0;
			yoffs [2] = 0;
			xoffs [3] = 0;
			yoffs [3] = 0;
			xoffs [4] = 0;
			yoffs [4] = 0;
			xoffs [5] = 0;
			yoffs [5] = 0;
			xoffs [6] = 0;
			yoffs [6] = 0;

			drawLists [4].Add (6);

			drawLists [3].Add (2);
			drawLists [3].Add (3);

			drawLists [2].Add (0);
			drawLists [2].Add (1);
			drawLists [2].Add (5);

			drawLists [1].Add (4);

			Debug.LogError ("Something is VERY wrong in the Mob draw routine...");

			break;
		}

		// Tile under the point 8 units past the drawn position on each axis, looked up as (row,
		// column) from the rounded transform rather than from x and y.
		int waterDepth = gc.getLevel().getWaterDepth(Mathf.FloorToInt((transform.localPosition.y + 8) / 16f),Mathf.FloorToInt((transform.localPosition.x + 8) / 16f));

		//transfer parts of the body list to the legs if the bottom of our guy is in the water
		for (int i = 4; i > 0; i--) {
			// After this merge each list holds its own parts plus every deeper list's parts.
			// Depths 0 and 1 therefore show everything, 2 drops the legs, 3 keeps the arms and
			// head, and 4 keeps only the head.
			for (int j = 0; j < drawLists [i].Count; j++) {
				drawLists [i - 1].Add (drawLists [i] [j]);
			}
		}

		// Uses the depth before the legless adjustment, so a legless mob on dry land still casts a
		// shadow. The shadow follows the draw offset, shifted by +1 on y.
		if (shadowTex && waterDepth <= 0 ) {
			shadow.active = true;
			shadow.renderer.material.mainTexture = shadowTex;
			shadow.transform.localPosition = new Vector3 (drawXoff, drawYoff + 1, 0);
		} else {
			shadow.active = false;
		}

		// A mob without legs is drawn as if two layers deep: dry ground 0 becomes 2, which hides
		// the legs layer and shifts the sprite by 3. With legs, walking columns 0 and 2 shift the
		// sprite one unit toward -y, the way Up moves, as a step bob.
		if (!hasLegs) {
			waterDepth += 2;
		} else if(state == 3 && visFrame != 1){
			drawYoff--;
		}

		// Clamped because drawLists only has indices 0 to 4.
		if (waterDepth < 0) {
			waterDepth = 0;
		}
		if (waterDepth > 4) {
			waterDepth = 4;
		}

		// Sinks the whole sprite toward +y, the way Down moves, by 1, 3, 6 or 8 units for depths 1
		// to 4.
		switch (waterDepth) {
		case 4:
			drawYoff += 8;
			break;
		case 3:
			drawYoff += 6;
			break;
		case 2:
			drawYoff += 3;
			break;
		case 1:
			drawYoff += 1;
			break;
		}

		for (int i = 0; i < 7; i++) {
			// A slot is shown only if it has an array and its layer survives the current depth; a
			// missing texture at the chosen column also hides the quad.
			if (texs [i] != null && drawLists[waterDepth].Contains(i)) {
				// leftEquip cannot be null here, because a null left item leaves this slot's array
				// null. The tint is the item colour times 0.5, the same scale as the white tint on
				// body parts.
				if (i == frontHandSlot) {
					if (texs [i] [direction, leftFrame] != null) {
						visual [i].renderer.material.mainTexture = texs [i] [direction, leftFrame];
						visual [i].active = true;
						visual [i].renderer.material.SetColor ("_TintColor", leftEquip.getColor () * 0.5f);
					} else {
						visual [i].active = false;
					}
				} else if (i == backHandSlot) {
					// Same handling for the right item, using rightFrame and the right item's
					// colour.
					if (texs [i] [direction, rightFrame] != null) {
						visual [i].renderer.material.mainTexture = texs [i] [direction, rightFrame];
						visual [i].active = true;
						visual [i].renderer.material.SetColor ("_TintColor", rightEquip.getColor () * 0.5f);
					} else {
						visual [i].active = false;
					}
				} else {
					visual [i].renderer.material.SetColor ("_TintColor", Color.white * 0.5f);
					if (texs [i] [direction, visFrame] != null) {
						visual [i].renderer.material.mainTexture = texs [i] [direction, visFrame];
						visual [i].active = true;
					} else {
						visual [i].active = false;
					}
				}

				int partXoff = xoffs [i];
				int partYoff = yoffs [i];

				// The offsets replace only x and y; z stays as Init set it, so the stacking order
				// is kept.
				visual [i].transform.localPosition = new Vector3 (drawXoff + partXoff, drawYoff + partYoff, visual [i].transform.localPosition.z);
			} else {
				visual [i].active = false;
			}
		}

	}

	// Update is called once per frame
	void Update (){
		// Nothing moves or animates unless the controller reports playing, and actTime stops too,
		// so animations pause.
		if (gc.getState () == GameController.gameState.playing) {
			int oldFrame = frame;  //if you're never updating frame, then time isn't actually being measured...

			// Read before this update's input, so a reset of actTime here shows up in frame only
			// on the next update.
			frame = Mathf.FloorToInt ((float)actTime / (float)frameDelay); //frame count adds micro errors

			int oldState = state;

			// A fixed step of one target frame, e.g. 1/60 s at 60 fps. That gives 48 / 60 = 0.8
			// units per update at base speed, whatever the real frame time.
			float ftime = 1.0f / Application.targetFrameRate;

			// Restarts the walk cycle at frame 0 when a direction is first pressed from standing.
			if (state == 1) {
				if (Input.GetButtonDown ("Up") || Input.GetButtonDown ("Right") || Input.GetButtonDown ("Down") || Input.GetButtonDown ("Left")) { //reset frametimer just for walking
					actTime = 0;
				}
			}

			// A wins if both are pressed in the same update, since it is checked second. Either
			// press restarts the attack, even mid-attack.
			if (Input.GetButtonDown ("B")) {
				actTime = 0;
				frameDelay = 0.125;
				state = 5;
			}
			if (Input.GetButtonDown ("A")) {
				actTime = 0;
				frameDelay = 0.125;
				state = 4;
			}

			if (state == 4 || state == 5) {
				// With frameDelay 0.125 the attack ends once actTime reaches 0.375, after columns
				// 0, 1 and 2. If a direction is held, actTime restarts so the walk the loop below
				// starts begins at frame 0.
				if ((int)(actTime / frameDelay) > 2) {
					state = 1;
					if (Input.GetButton ("Up") || Input.GetButton ("Right") || Input.GetButton ("Down") || Input.GetButton ("Left")) {
						actTime = 0;
					}
				}
			}

			// Attacks still turn the mob and set its speed but keep their state; only standing
			// becomes walking.
			if (state == 1 || state == 4 || state == 5) {
				bool dTap = false;
				String[] inputNames = {"Up", "Right", "Down", "Left"};
				// When several directions are held, the last one in Up, Right, Down, Left order
				// sets the facing.
				for (int t = 0; t < 4; t++) {
					if (Input.GetButton (inputNames [t])) {
						if (state == 1) {
							state = 3;
						}
						direction = t;
						// Holding a direction resets its speed each update. Only a double tap
						// reported by gc lifts it to 2 * speed, e.g. 96 with frameDelay 16 / 96 ≈
						// 0.167, and puts the other directions back to base.
						dirSpeed [t] = speed;
						if (gc.seenDoubleTap (inputNames [t])) {
							for (int u = 0; u < 4; u++) {
								dirSpeed [u] = speed;
							}
							dirSpeed [t] = 2 * speed;
							frameDelay = 16.0f / dirSpeed [t];
							dTap = true;
						}
						// dTap stays true for later directions in this loop, so their base
						// frameDelay does not replace the dash's.
						if (!dTap) {
							frameDelay = 6.0f / dirSpeed [t];
						}
					}
				}
			}

			//this fixes the double tap when you're not holding any more direcions problem
			if (state == 3) { //if player is moving
				// On release the mob stands, unless another direction is still held; then it keeps
				// walking and faces the last held one.
				if (Input.GetButtonUp ("Up") || Input.GetButtonUp ("Right") || Input.GetButtonUp ("Down") || Input.GetButtonUp ("Left")) {
					state = 1; //set player to standing
					String[] inputNames = {"Up", "Right", "Down", "Left"};
					// Directions no longer held lose any dash, so a new press starts at base
					// speed.
					for (int u = 0; u < 4; u++) {
						if (Input.GetButton (inputNames [u])) { //if player is holding any direction
							state = 3; //put back to moving
							direction = u; //and face in that direction
						} else if (dirSpeed [u] != speed) { //otherwise, slow us down to base speed
							dirSpeed [u] = speed;
							frameDelay = 6.0f / dirSpeed [u];
						}
					}
				}
			}

			// Hitbox edges in world units. They are refreshed after each axis move, so the next
			// direction tests from the new position.
			float hitboxL = x + hitbox.xMin;
			float hitboxR = x + hitbox.xMax;
			float hitboxT = y + hitbox.yMin;
			float hitboxB = y + hitbox.yMax;

			Level level = gc.getLevel();

			// Same tile lookup as in recomputeVisual, but the cast truncates toward zero where
			// FloorToInt rounds down; the two differ only for negative coordinates.
			int waterDepth = level.getWaterDepth((int)((transform.localPosition.y + 8) / 16f),(int)((transform.localPosition.x + 8) / 16f));
			if (waterDepth < 0) {
				waterDepth = 0;
			}
			// Depth 0 gives full speed, and a depth equal to Level.WATER_LAYERS cuts speed by 80
			// percent.
			float waterMod = (0.8f * waterDepth) / Level.WATER_LAYERS;

			float[] movSpeeds = new float[4];
			for (int k = 0; k < 4; k++) {
				movSpeeds [k] = dirSpeed [k] * (1.0f - waterMod);
			}

			// States 3, 4 and 5 can move, so the mob can walk while attacking; standing cannot.
			if (state >= 3) { //if character is able to move
				if (Input.GetButton ("Up")) { 
					// Tests both top corners at the proposed top edge: the row comes from the new
					// top divided by 16, the columns from the left and right edges. Either tile
					// failing cancels the step and drops a dash in that direction back to base
					// speed.
					if (level.getTraversible ((int)((hitboxT - (movSpeeds [0] * ftime)) / 16f), (int)(hitboxL / 16f), mobility) && level.getTraversible ((int)((hitboxT - (movSpeeds [0] * ftime)) / 16f), (int)(hitboxR / 16f), mobility)) { //y-(delta time * speed)
						y -= movSpeeds [0] * ftime;
						hitboxT = y + hitbox.yMin;
						hitboxB = y + hitbox.yMax;
					} else {
						if (dirSpeed [0] != speed) {
							dirSpeed [0] = speed;
							frameDelay = 6.0f / dirSpeed [0];
						}
					}
				}
				// Right, Down and Left follow the same pattern, testing the two corners on the
				// leading edge. Each axis is tested on its own, so a blocked axis does not stop
				// movement along the other.
				if (Input.GetButton ("Right")) { 
					if (level.getTraversible ((int)(hitboxT / 16f), (int)((hitboxR + (movSpeeds [1] * ftime)) / 16f), mobility) && level.getTraversible ((int)(hitboxB / 16f), (int)((hitboxR + (movSpeeds [1] * ftime)) / 16f), mobility)) {
						x += movSpeeds [1] * ftime;
						hitboxL = x + hitbox.xMin;
						hitboxR = x + hitbox.xMax;
					} else {
						if (dirSpeed [1] != speed) {
							dirSpeed [1] = speed;
							frameDelay = 6.0f / dirSpeed [1];
						}
					}
				}
				if (Input.GetButton ("Down")) { //y+(deltatime*speed)
					if (level.getTraversible ((int)((hitboxB + (movSpeeds [2] * ftime)) / 16f), (int)(hitboxL / 16f), mobility) && level.getTraversible ((int)((hitboxB + (movSpeeds [2] * ftime)) / 16f), (int)(hitboxR / 16f), mobility)) {
						y += movSpeeds [2] * ftime;
						hitboxT = y + hitbox.yMin;
						hitboxB = y + hitbox.yMax;
					} else {
						if (dirSpeed [2] != speed) {
							dirSpeed [2] = speed;
							frameDelay = 6.0f / dirSpeed [2];
						}
					}
				}
				if (Input.GetButton ("Left")) { //x-(deltatime*speed)
					if (level.getTraversible ((int)(hitboxT / 16f), (int)((hitboxL - (movSpeeds [3] * ftime)) / 16f), mobility) && level.getTraversible ((int)(hitboxB / 16f), (int)((hitboxL - (movSpeeds [3] * ftime)) / 16f), mobility)) {
						x -= movSpeeds [3] * ftime;
						hitboxL = x + hitbox.xMin;
						hitboxR = x + hitbox.xMax;
					} else {
						if (dirSpeed [3] != speed) {
							dirSpeed [3] = speed;
							frameDelay = 6.0f / dirSpeed [3];
						}
					}
				}
				// Only the rounded position reaches the transform; x and y keep the fraction.
				transform.localPosition = new Vector3 (Mathf.Round (x), Mathf.Round (y), transform.localPosition.z);
			}

			// Switches the mobility value passed to getTraversible between 1 and 5.
			if (Input.GetButtonDown ("Select")) {
				if (mobility == 1) {
					mobility = 5;
				} else {
					mobility = 1;
				}
			}

			// Redraws only on a new frame or state, so a facing change alone waits for the next
			// such change.
			if (frame != oldFrame || oldState != state) {
				recomputeVisual ();
			}

			// Advanced after all checks, so a reset earlier in this update leaves actTime at
			// exactly one step for the next update.
			actTime = actTime + ftime;
		}
	}
}

/*
 * Turns a voxel item into a piece of equipment. Init sorts the item's shape into an equipType,
 * derives HP, defense, pierce, slash, bash, weight and speed from its volume and per-slice cross
 * sections, and scales those by the item's metal. It then renders projections of the item into two
 * 4x6 texture grids, one per hand. Init must run before the getters are useful: until then getType
 * reports shield, getColor returns white and both texture getters return null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Init rewrites every derived field and allocates fresh texture arrays, so arrays handed out
/// before a second Init keep showing the earlier item.
/// </summary>
public class Equipment {
	//Base Properties and parameters
	private VoxelItem baseItem;

	//General Equipment Properties
	private int maxHP;
	/// <summary>
	/// Starts equal to maxHP at the end of Init.
	/// </summary>
	private int HP;
	private int defense;

	//Weapon Properties
	private int pierce;
	private int slash;
	private int bash;

	//Stat calcs
	private int weight;
	/// <summary>
	/// Holds the metal-adjusted speed sum. Tin, aluminum and titanium scale it by 4/3, so it can
	/// reach 170 rather than stopping at 128.
	/// </summary>
	private int speed;

	//Texture Pack
	public enum equipType { shield = 0, club, staff, hammer, axe, sword, fist, javelin, discus };
	/// <summary>
	/// Stays shield until Init picks a shape class.
	/// </summary>
	private equipType type = equipType.shield;

	/// <summary>
	/// In the rotating branches the first index is one of four yaw steps 90 degrees apart and the
	/// second is one of six views; several cells may share one Texture2D reference.
	/// </summary>
	private Texture2D[,] leftTex;
	private Texture2D[,] rightTex;

	void Start () {
	
	}

	/// <summary>
	/// v must not be null, because it is dereferenced at once; every branch below makes one or more
	/// projection calls on it.
	/// </summary>
	public void Init(VoxelItem v){
		baseItem = v;

		//Type selection
		if(baseItem.getLength() <= 5 && Mathf.Min(baseItem.getLatheHeightMax(), (int)baseItem.getRadialHeightAvg()) >= baseItem.getLength()/2){
			type = equipType.shield;
		} else if(baseItem.getLatheHeightSpan() > 2 && baseItem.getLatheHeightAvg() <= 3 && baseItem.getRadialHeightAvg() >= baseItem.getLatheHeightAvg()){
			if(baseItem.getRadialHeightSpan() > 4 || baseItem.getRadialSpikeWidth() < 4){
				type = equipType.axe;
			}else{
				type = equipType.hammer;
			}
		} else if (!(baseItem.getLatheHeightAvg() > 2 && baseItem.getRadialHeightAvg() > 2 || baseItem.getLength() <= 8)){
			if(baseItem.getRadialSpikeWidth() < 4 && baseItem.getRadialHeightSpan() > 2){
				type = equipType.javelin;
			}else{
				type = equipType.staff;
			}
		}else{
			// The remaining items are either length ≤ 8 or have both averages above 2. Any with
			// both averages above 2 become fist, even when long.
			if(!(baseItem.getLatheHeightAvg() > 2 && baseItem.getRadialHeightAvg() > 2)){
				if(baseItem.getRadialSpikeWidth() < 4){
					type = equipType.sword;
				}else{
					type = equipType.club;
				}
			}else{
				type = equipType.fist;
			}
		}

		//Max HP Calc.
		maxHP = baseItem.getVolume();

		//PDef Calc:
		weight = baseItem.getVolume();
		// The lathe spike width gives a multiplier of 1 to 3: width 0 gives 1, width 2 or more
		// gives 3.
		defense = baseItem.getMaxCrossSection() * Mathf.Min(3, baseItem.getLatheSpikeWidth()+1);
		// Example: max cross section 20 and spike width 1 give 40, then (40-4)*128/599 = 4608/599
		// = 7. Integer division truncates toward zero.
		defense = (defense - 4*1)*16*8/599;

		//Pierce Calc:
		pierce = 0;
		// Walks back from the last slice over at most four slices and stops at the first one wider
		// than 16. Each slice adds 16 minus its area, so a thinner tip scores higher.
		for(int i = baseItem.getLength()-1; i >= 0 && i >= baseItem.getLength()-4 && baseItem.getCrossSection((byte)i)<= 16; i--){
			pierce += (16 - baseItem.getCrossSection((byte)i));
		}
		// Scales to a maximum of 64*128/48 = 170. Example: tip areas 1, 4 and 9, then 20, give
		// 15+12+7 = 34, and 34*128/48 = 90.
		pierce = (pierce)*16*8/48;

		//Slash Calc:
		slash = Mathf.Max(0, 8 - baseItem.getRadialSpikeWidth());
		// Range 0..128. Example: radial spike width 3 gives (8-3)*16 = 80.
		slash *= 16;

		//Bash Calc:
		bash = 0;
		// Sums the back half of the item, from the last slice down to slice length/2 inclusive.
		for(int i = baseItem.getLength()-1; i >= baseItem.getLength()/2; i--){
			bash += baseItem.getCrossSection((byte)i); //NOTE: Formula will be dependent on item length.
		}
		// Example: a sum of 400 gives 396*128/1604 = 31.
		bash = (bash - 4*1)*16*8/1604;

		//Speed Calc:
		int speedsum = 0;
		// Builds a moment: each slice's area is multiplied by its distance from a pivot. For items
		// of 8 slices or fewer the pivot is slice 0.
		if(baseItem.getLength() <= 8){
			for(int i = 0; i < baseItem.getLength(); i++){
				speedsum += baseItem.getCrossSection((byte)i)*i;
			}
		}else{
			// For longer items the pivot is slice length-8. The last 8 slices get weights 0..7,
			// and earlier slices get weights that grow toward slice 0, starting at 0 for slice
			// start-1.
			int start = baseItem.getLength()-8;
			for(int i = start; i < baseItem.getLength(); i++){
				speedsum += baseItem.getCrossSection((byte)i)*(i-start);
			}
			for(int i = start-1; i >= 0; i--){
				speedsum += baseItem.getCrossSection((byte)i)*(start-1-i);
			}
		}
		// More area far from the pivot means less speed, on a range of 0..128. Example: a sum of
		// 5000 gives 6259*128/11259 = 71.
		speedsum = Mathf.Max(11259 - speedsum, 0)*16*8/11259;

		leftTex = new Texture2D[4,6];
		rightTex = new Texture2D[4,6];
		Texture2D tex;
		// These are parallel lists: angles[n] is the rotation about axes[n]. The branches below
		// change angles in place between projection calls, so values carry over unless they are
		// reset.
		List<VoxelItem.rotation_axis> axes = new List<VoxelItem.rotation_axis>();
		List<float> angles = new List<float>();

		//Adjust stats based on metal
		VoxelItem.metal mat = baseItem.getMetal();
		// Each factor multiplies before it divides, so truncation happens once; for example maxHP
		// 50 with tin gives 150/4 = 37. A metal with no case leaves every stat unscaled.
		switch(mat){
		case VoxelItem.metal.tin:
			//Everything is decreased
			maxHP = maxHP*3/4;
			defense = defense*3/4;
			pierce = pierce*3/4;
			slash = slash*3/4;
			bash = bash*3/4;
			weight = 3*weight/4;
			speedsum = speedsum*4/3;
			break;
		case VoxelItem.metal.copper:
			//HP, Defense, pierce, and slash are decreased, Weight is increased
			maxHP = maxHP*3/4;
			defense = defense*3/4;
			pierce = pierce*3/4;
			slash = slash*3/4;
			weight = 4*weight/3;	
			speedsum = speedsum*3/4;
			break;
		case VoxelItem.metal.brass:
			//HP, Defense, pierce, and slash are decreased, weight is increased
			maxHP = maxHP*7/8;
			defense = defense*7/8;
			pierce = pierce*7/8;
			slash = slash*7/8;
			weight = 8*weight/7;
			speedsum = speedsum*7/8;
			break;
		case VoxelItem.metal.iron:
			//Nothing is changed, weight is increased
			weight = 8*weight/7;
			speedsum = speedsum*7/8;
			break;
		case VoxelItem.metal.steel:
			//Stays the same
			break;
		case VoxelItem.metal.aluminum:
			//HP, Defense, slash and bash are decreased, Weight is decreased
			maxHP = maxHP*7/8;
			defense = defense*7/8;
			slash = slash*7/8;
			bash = 3*bash/4;
			weight = 3*weight/4;
			speedsum = speedsum*4/3;
			break;
		case VoxelItem.metal.titanium:
			//Bash and weight are decreased
			bash = bash*7/8;
			weight = 3*weight/4;
			speedsum = speedsum*4/3;
			break;
		case VoxelItem.metal.gold:
			//HP and defense are massively decreased, Weight is increased, bash is decreased
			maxHP = maxHP/2;
			defense = defense/2;
			pierce = pierce/4;
			slash = slash/4;
			bash = 3*bash/4;
			weight = 4*weight/3;
			speedsum = speedsum*3/4;
			break;
		case VoxelItem.metal.mithril:
			//HP, defense, pierce and slash are increased, bash and weight are decreased
			maxHP = maxHP*4/3;
			defense = defense*4/3;
			pierce = pierce*4/3;
			slash = slash*4/3;
			bash = 7*bash/8;
			weight = 3*weight/4;
			speedsum = speedsum*8/7;
			break;
		case VoxelItem.metal.star:
			maxHP = 3*maxHP/2;
			defense = 3*defense/2;
			pierce = 3*pierce/2;
			slash = 3*slash/2;
			bash = 3*bash/2;
			weight = weight*8/7;
			break;
		}

		// HP starts full, and speed takes the metal-adjusted sum.
		HP = maxHP;
		speed = speedsum;

		//AoE Textures
		if(type == equipType.shield){
			// A shield uses a single yaw axis, sampled in 24 steps of 15 degrees. Only the steps
			// named in the switch are stored, and the projections made for the other steps are
			// discarded.
			axes.Add(VoxelItem.rotation_axis.y_up);
			angles.Add(0);
			for(int f = 0; f < 24; f++){
				// Example: f = 6 gives a yaw of 90 degrees, and that one texture fills six cells
				// across both grids.
				angles[0] = f*15;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(f){
				case 0: 
					rightTex[1,1] = tex; rightTex[1,3] = tex; rightTex[2,5] = tex;
					
					leftTex[3,1] = tex; leftTex[2,5] = tex; leftTex[3,3] = tex;
					break;
				case 2: 
					rightTex[1,2] = tex;
					
					leftTex[3,2] = tex;
					break;
				case 3: 
					rightTex[1,4] = tex; leftTex[2,4] = tex;
					break;
				case 4: 
					rightTex[0,0] = tex;
					
					leftTex[2,0] = tex;
					break;
				case 6: 
					rightTex[0,1] = tex; rightTex[0,3] = tex; 
					rightTex[1,5] = tex;
					
					leftTex[2,1] = tex; leftTex[1,5] = tex;leftTex[2,3] = tex;
					break;
				case 8: 
					rightTex[0,2] = tex;
					
					leftTex[2,2] = tex;
					break;
				case 9: 
					rightTex[0,4] = tex; leftTex[1,4] = tex; 
					break;
				case 10: 
					rightTex[3,0] = tex;
					
					leftTex[1,0] = tex;
					break;
				case 12: 
					rightTex[3,1] = tex; rightTex[0,5] = tex; rightTex[3,3] = tex;
					
					leftTex[1,1] = tex; leftTex[0,5] = tex;leftTex[1,3] = tex;
					break;
				case 14: 
					rightTex[3,2] = tex;
					
					leftTex[1,2] = tex;
					break;
				case 15: rightTex[3,4] = tex; leftTex[0,4] = tex; break;
				case 16: 
					rightTex[2,0] = tex;
					
					leftTex[0,0] = tex;
					break;
				case 18: 
					rightTex[2,1] = tex; rightTex[2,3] = tex; rightTex[3,5] = tex;
					
					leftTex[0,1] = tex; leftTex[0,3] = tex;leftTex[3,5] = tex;
					break;
				case 20: rightTex[2,2] = tex; leftTex[0,2] = tex; break;
				case 21: rightTex[2,4] = tex; leftTex[3,4] = tex; break;
				case 22: 
					rightTex[1,0] = tex;
					
					leftTex[3,0] = tex;
					break;
				default: break;
				}
			}
		}else if(type == equipType.axe || type == equipType.hammer){
			axes.Add(VoxelItem.rotation_axis.x_right);
			angles.Add(0); //X-axis. Bank left/Bank right
			axes.Add(VoxelItem.rotation_axis.z_towards);
			angles.Add(0); //Z-axis: Up/Down
			axes.Add(VoxelItem.rotation_axis.y_up);
			angles.Add(0); //Y-axis: Yaw

			for(int i = 0; i < 4; i++){
				// Bank and pitch are reset here because the column 5 views at the end of the
				// previous row leave pitch at ±100, which would skew these views.
				angles[0] = 0; angles[1] = 0;
				for(int k = 0; k < 3; k++){
					// Columns 0..2 share the row's base yaw of 180-90i with offsets of -10, 0 and
					// +10. Example: row 1 gives 80, 90 and 100, and both hands get the same
					// textures.
					angles[2] = 180 - i*90 + (-10 + 10*k);
					tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
					switch(i){
					case 0: leftTex[0,k] = tex;rightTex[0,k] = tex;break;
					case 1: leftTex[1,k] = tex; rightTex[1,k] = tex; break;
					case 2: leftTex[2,k] = tex; rightTex[2,k] = tex; break;
					default: leftTex[3,k] = tex; rightTex[3,k] = tex; break;
					}
				}

				// From here on, left and right get separate views with opposite bank and yaw
				// offsets, one pose column at a time. The angles set here persist into the
				// following projections of this facing.
				angles[0] = -90; angles[1] = -20; angles[2] = 180 + 45 - 90*i;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(i){
					case 0: leftTex[0,3] = tex; break;
					case 1: leftTex[1,3] = tex; break;
					case 2: leftTex[2,3] = tex; break;
					default: leftTex[3,3] = tex; break;
				}
				angles[1] = 20; angles[2] = 180 - 45 - 90*i;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(i){
					case 0: rightTex[0,3] = tex; break;
					case 1: rightTex[1,3] = tex; break;
					case 2: rightTex[2,3] = tex; break;
					default: rightTex[3,3] = tex; break;
				}

				// Bank goes back to 0 because the -90 set for column 3 is still in place. Column 4
				// pairs pitch -90 with yaw +75 for the left hand and the mirrored values for the
				// right.
				angles[0] = 0; angles[1] = -90; angles[2] = 180 + 75 - 90*i;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(i){
					case 0: leftTex[0,4] = tex; break;
					case 1: leftTex[1,4] = tex; break;
					case 2: leftTex[2,4] = tex; break;
					default: leftTex[3,4] = tex; break;
				}
				angles[1] = 90; angles[2] = 180 - 75  - 90*i;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(i){
					case 0: rightTex[0,4] = tex; break;
					case 1: rightTex[1,4] = tex; break;
					case 2: rightTex[2,4] = tex; break;
					default: rightTex[3,4] = tex; break;
				}

				// Column 5 overshoots pitch to ∓100 with a 5 degree yaw lean, again mirrored
				// between the hands.
				angles[0] = 0; angles[1] = -100; angles[2] = 180 - 5 - 90*i;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(i){
					case 0: leftTex[0,5] = tex; break;
					case 1: leftTex[1,5] = tex; break;
					case 2: leftTex[2,5] = tex; break;
					default: leftTex[3,5] = tex; break;
				}
				angles[1] = 100; angles[2] = 180 + 5  - 90*i;
				tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
				switch(i){
					case 0: rightTex[0,5] = tex; break;
					case 1: rightTex[1,5] = tex; break;
					case 2: rightTex[2,5] = tex; break;
					default: rightTex[3,5] = tex; break;
				}
			}
		}else if(type == equipType.sword || type == equipType.club){
			axes.Add(VoxelItem.rotation_axis.x_right);
			angles.Add(0); //X-axis. Bank left/Bank right
			axes.Add(VoxelItem.rotation_axis.z_towards);
			angles.Add(0); //Z-axis: Up/Down
			axes.Add(VoxelItem.rotation_axis.y_up);
			angles.Add(0); //Y-axis: Yaw
			
			// j = 0 fills the left grid and j = 1 the right grid. The pitch signs flip with j, so
			// the two hands mirror each other.
			for(int j = 0; j < 2; j++){
				for(int i = 0; i < 4; i++){
					angles[0] = -45; angles[1] = 45 - 90*j;
					angles[2] = 180 - 90*i;
					tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 

					switch(i){
					case 0: 
						// The column order is reversed between hands: the +45 pitch view lands in
						// left column 0, while the -45 view lands in right column 2.
						if(j > 0){rightTex[0,2] = tex;}else{leftTex[0,0] = tex;} break;
					case 1: 
						if(j > 0){rightTex[1,2] = tex;}else{leftTex[1,0] = tex;} break;
					case 2: 
						if(j > 0){rightTex[2,2] = tex;}else{leftTex[2,0] = tex;} break;
					default: 
						if(j > 0){rightTex[3,2] = tex;}else{leftTex[3,0] = tex;} break;
					}

					angles[0] = -40; angles[1] = 30 - 60*j;
					angles[2] = 180 - 90*i;
					tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
					switch(i){
					case 0: 
						if(j > 0){rightTex[0,1] = tex;}else{leftTex[0,1] = tex;} 
						break;
					case 1:
						if(j > 0){rightTex[1,1] = tex;}else{leftTex[1,1] = tex;}
						break;
					case 2: 
						if(j > 0){rightTex[2,1] = tex;}else{leftTex[2,1] = tex;}
						break;
					default: 
						if(j > 0){rightTex[3,1] = tex;}else{leftTex[3,1] = tex;} 
						break;
					}

					// The level-pitch view goes to left column 2 but right column 0, which
					// completes the reversal.
					angles[0] = -30; angles[1] = 0;
					angles[2] = 180 - 90*i;
					tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
					switch(i){
					case 0:
						if(j > 0){rightTex[0,0] = tex;}else{leftTex[0,2] = tex;} break;
					case 1: 
						if(j > 0){rightTex[1,0] = tex;}else{leftTex[1,2] = tex;} break;
					case 2: 
						if(j > 0){rightTex[2,0] = tex;}else{leftTex[2,2] = tex;} break;
					default: 
						if(j > 0){rightTex[3,0] = tex;}else{leftTex[3,2] = tex;} break;
					}

					if(type == equipType.sword){
						for(int k = 0; k < 3; k++){
							// Sword columns 3..5 bank by 0, -5 and -10, pitch to +90 for the left
							// hand or -90 for the right, and turn back 30 degrees per step.
							// Example: row 1, k = 2 gives a yaw of 180-90-60 = 30.
							angles[0] = -(5*k); angles[1] = (90 - 180*j);
							angles[2] = 180 - 90*i - 30*k;
							tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
							switch(i){
							case 0: if(j > 0){rightTex[0,3+k] = tex;}else{leftTex[0,3+k] = tex;} break;
							case 1: if(j > 0){rightTex[1,3+k] = tex;}else{leftTex[1,3+k] = tex;} break;
							case 2: if(j > 0){rightTex[2,3+k] = tex;}else{leftTex[2,3+k] = tex;} break;
							default: if(j > 0){rightTex[3,3+k] = tex;}else{leftTex[3,3+k] = tex;} break;
							}
						}
					}else{
						for(int k = 0; k < 3; k++){
							// Club columns 3..5 instead bank through -90, -60 and -30 with level
							// pitch.
							angles[0] = (-90 + 30*k); angles[1] = (0);
							angles[2] = 180 - 90*i;
							tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down); 
							switch(i){
							case 0: if(j > 0){rightTex[0,3+k] = tex;}else{leftTex[0,3+k] = tex;} break;
							case 1: if(j > 0){rightTex[1,3+k] = tex;}else{leftTex[1,3+k] = tex;} break;
							case 2: if(j > 0){rightTex[2,3+k] = tex;}else{leftTex[2,3+k] = tex;} break;
							default: if(j > 0){rightTex[3,3+k] = tex;}else{leftTex[3,3+k] = tex;} break;
							}
						}
					}
				}
			}
		}else if(type == equipType.javelin || type == equipType.staff){
			axes.Add(VoxelItem.rotation_axis.x_right);
			angles.Add(0); //X-axis. Bank left/Bank right
			axes.Add(VoxelItem.rotation_axis.z_towards);
			angles.Add(0); //Z-axis: Up/Down
			axes.Add(VoxelItem.rotation_axis.y_up);
			angles.Add(0); //Y-axis: Yaw
			
			for(int i = 0; i < 4; i++){
				for(int k = 0; k < 3; k++){
					// Pitch is never set in this branch, so it stays at 0. Bank steps through 90,
					// 105 and 120; left columns follow k and right columns are reversed (2-k).
					angles[0] = 90+k*15;
					angles[2] = 180 - 90*i;
					tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down);
					switch(i){
					case 0: leftTex[0,k] = tex; rightTex[0,2-k] = tex; break;
					case 1: leftTex[1,k] = tex; rightTex[1,2-k] = tex; break;
					case 2: leftTex[2,k] = tex; rightTex[2,2-k] = tex; break;
					default: leftTex[3,k] = tex; rightTex[3,2-k] = tex; break;
					}
				}
				if(type == equipType.javelin){
					// A javelin renders one flat view per row and shares it across columns 3..5 of
					// both grids.
					angles[0] =0; 
					angles[2] = 180 - 90*i;
					tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down);
					for(int k = 3; k < 6; k++){
						
						switch(i){
						case 0: leftTex[0,k] = tex; rightTex[0,k] = tex; break;
						case 1: leftTex[1,k] = tex; rightTex[1,k] = tex; break;
						case 2: leftTex[2,k] = tex; rightTex[2,k] = tex; break;
						default: leftTex[3,k] = tex; rightTex[3,k] = tex; break;
						}
					}
				}else{
					angles[0] = 0;
					for(int k = 0; k < 2; k++){
						for(int j = 0; j < 3; j++){
							// For a staff, k = 0 fills the left grid with a base yaw of 90-90i,
							// and k = 1 fills the right grid turned a further 180 degrees. The
							// offsets run +15, 0, -15 on the left and -15, 0, +15 on the right.
							// Example: row 0, left, j = 0 gives 105.
							angles[2] = 90 - 90*i + 180*k;
							if(k>0){angles[2] += (-15 + 15*j);}else{angles[2] -= (-15 + 15*j);}
							tex = baseItem.getDirtyProjection(axes, angles, VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down);
							switch(i){
							case 0: if(k > 0){rightTex[0,3+j] = tex;}else{leftTex[0,3+j] = tex;} break;
							case 1: if(k > 0){rightTex[1,3+j] = tex;}else{leftTex[1,3+j] = tex;} break;
							case 2: if(k > 0){rightTex[2,3+j] = tex;}else{leftTex[2,3+j] = tex;} break;
							default: if(k > 0){rightTex[3,3+j] = tex;}else{leftTex[3,3+j] = tex;} break;
							}
						}
					}
				}
			}
		}else{
			//Fist/Discus
			tex = TileUtils.rotate(baseItem.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_up), TileUtils.rotate_mode.cw180);
			for(int k = 0; k < 6; k++){
				leftTex[0,k] = tex;
				rightTex[0,k] = tex;
			}
			tex = TileUtils.rotate(baseItem.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.yaw_ccw), TileUtils.rotate_mode.ccw90);
			for(int k = 0; k < 6; k++){
				leftTex[1,k] = tex;
				rightTex[1,k] = tex;
			}
			tex = baseItem.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.pitch_down);
			for(int k = 0; k < 6; k++){
				leftTex[2,k] = tex;
				rightTex[2,k] = tex;
			}
			tex = TileUtils.rotate(baseItem.getProjection(VoxelItem.projection_side.top, VoxelItem.projection_angle.yaw_ccw), TileUtils.rotate_mode.cw90);
			for(int k = 0; k < 6; k++){
				leftTex[3,k] = tex;
				rightTex[3,k] = tex;
			}
		}
	}

	/// <summary>
	/// Returns shield if Init has not run.
	/// </summary>
	public equipType getType(){
		return type;
	}

	/// <summary>
	/// Falls back to white when no item has been set.
	/// </summary>
	public Color getColor(){
		if(baseItem != null){
			return baseItem.getColor();
		}
		return Color.white; 
	}

	/// <summary>
	/// Returns the internal array itself, typed through array covariance. Storing a Texture that is
	/// not a Texture2D into it throws ArrayTypeMismatchException, and any other write changes this
	/// object's grid.
	/// </summary>
	public Texture[,] getRightTex(){
		return rightTex;
	}

	public Texture[,] getLeftTex(){
		return leftTex;
	}

	void Update () {
	
	}
}

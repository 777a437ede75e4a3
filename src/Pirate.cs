/*
 * Models one pirate, crew member or not, whose numbers live in a Stats object and whose visible
 * body is a prefab GameObject. Init must run after prefab and STATS.TEAM are set, because it
 * caches the ladder logic, weapon tweens and emblem that later methods use. The caller runs Update
 * every frame; it handles water and ground checks, drowning, shackles, dragged objects, pirates
 * and cannons, the emblem, walking, facing and the hover overlay. GOTO asks the Seeker for an A*
 * path, OnPathComplete stores it, and ProcessMovement walks it waypoint by waypoint until it ends,
 * times out or is blocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using System.Linq;

public class Pirate
{
	internal LineRenderer fishingpole;
	internal bool attackplayership;
	internal bool carried;
	internal Vector3 GRAPPLESHOOTLOCATION;

	/// <summary>
	/// Team, group, life, hunger, morale, sleep and target state, read and written all through this
	/// class.
	/// </summary>
	internal Stats STATS = new Stats();
	
	/// <summary>
	/// While set, Update keeps this ship item beside the pirate and, once the path ends, throws it
	/// or heads for the ship's edge.
	/// </summary>
	internal ShipItemData DragObject;
	/// <summary>
	/// A pirate being carried; Update holds it above this one and takes it to a shackle.
	/// </summary>
	internal Pirate DragPirate;
	internal GameObject DragCannon;
	
	internal string name;
	internal int prefab_index; 
	internal GameObject prefab;
	internal PirateLadderLogic ladderLogic;
	internal bool block_randompath;
	/// <summary>
	/// Last destination handed to GOTO or WalkOverEdge.
	/// </summary>
	internal Vector3 goingto;
	internal Path path;
	/// <summary>
	/// Index into path.vectorPath; OnPathComplete resets it to 0 and ProcessMovement advances it.
	/// </summary>
	int currentWaypoint;
	/// <summary>
	/// Absolute time set by GOTO; block_randompath is cleared only once the path is gone and this
	/// time has passed.
	/// </summary>
	internal float pathdelay;
	/// <summary>
	/// Deadline for reaching the next waypoint, set to one second ahead on each new path and each
	/// reached waypoint; ProcessMovement drops the path once it passes.
	/// </summary>
	internal float timetonextwaypoint;
	/// <summary>
	/// Limits underwater bubble effects to one every 0.1 seconds.
	/// </summary>
	float bubbledelay;
	
	public float speed = 3f;
	public float nextWaypointDistance = 0.1f;
	Vector3 oldposmov = Vector3.zero;
	internal float GrappleToIsland;
	/// <summary>
	/// Its from and to angles set the pose: lying, climbing, facing left or right, or walking sway.
	/// </summary>
	internal TweenRotation tween_rotate;
	internal Sliceable SPRITE_SLICE;

	internal GameObject Weapon;
	internal TweenPosition WeaponPosTween;
	internal TweenRotation WeaponRotTween;
	
	
	internal GameObject emblem;
	internal AnimateTiledTexture emblemtile;
	
	/// <summary>
	/// Team 0 shows its own group on the emblem; teams 1 and 2 force group and base group to 0 and
	/// 1; team 3 shows emblem 9 and takes a random base group from Engine's TavernClass list. The
	/// 15 to 50 second talk delay keeps a new pirate quiet at first.
	/// </summary>
	internal void Init()
	{
		AddTalkDelay(15, 50);
		ladderLogic = prefab.GetComponent<PirateLadderLogic>();
		Weapon = prefab.transform.FindChild("Weapon").gameObject;
		WeaponRotTween = Weapon.GetComponent<TweenRotation>();
		WeaponPosTween = Weapon.GetComponent<TweenPosition>();
		emblem = Object.Instantiate(Engine.instance.Emblem) as GameObject;
		emblemtile = emblem.GetComponentInChildren<AnimateTiledTexture>();

		if(STATS.TEAM == 0)
		{
			emblemtile._sprite = STATS.GROUP;
			emblemtile.name = STATS.GROUP.ToString();
		}
		else if(STATS.TEAM==1)
		{
			emblemtile._sprite = 0;
			STATS.GROUP=0;
			STATS.BASE_GROUP = 0;

		}
		else if(STATS.TEAM==2)
		{
			emblemtile._sprite = 1;	
			STATS.GROUP=1;
			STATS.BASE_GROUP = 1;
		}
		else if(STATS.TEAM==3)
		{
			emblemtile._sprite = 9;	
			STATS.GROUP=9;
			STATS.BASE_GROUP = Engine.instance.TavernClass[Random.Range(0,Engine.instance.TavernClass.Count)];
		}
		emblemtile.ApplyOffset();
	}
	
	/// <summary>
	/// With others_too, each crew member off team 0, other than this one, is made hostile with
	/// false, so the call goes only one level deep. Note that the group becomes 2 while the emblem
	/// sprite is 1.
	/// </summary>
	internal void MakeHostile(bool others_too)
	{
		if(others_too)
		{
			for(int i=0;i<Engine.instance.OurShipDATA.Crew.size;i++)
			{
				if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 0 && Engine.instance.OurShipDATA.Crew[i] != this)
				{
					Engine.instance.OurShipDATA.Crew[i].MakeHostile(false);
				}
			}
		}
		STATS.TEAM=2;
		emblemtile._sprite = 1;	
		STATS.GROUP=2;
		emblemtile.ApplyOffset();
	}
	
	/// <summary>
	/// Does nothing before Init has created the emblem; the group number doubles as the emblem
	/// sprite index.
	/// </summary>
	internal void SetGroup(int g)
	{
		Debug.Log("Group - > "+g+" "+emblemtile);
		if(emblemtile != null)
		{
			STATS.GROUP = g;
			emblemtile._sprite = g;
			emblemtile.ApplyOffset();
		}
	}
	
	/// <summary>
	/// Stores an absolute time; at Time.time 100 with a 15 to 50 range, TalkDelay lands between 115
	/// and 150.
	/// </summary>
	internal void AddTalkDelay(float minDelay, float maxDelay)
	{
		STATS.TalkDelay = Time.time + Random.Range(minDelay,maxDelay);
	}
	
	internal void Talk(string message, float minDelay, float maxDelay)
	{	
		// The "..." message is shown for one second without a voice and leaves the talk delay
		// untouched, even for animals.
		if(message == "...")
		{
			Engine.instance.DisplayText(Color.white, message, 1f, prefab.transform.position,Vector3.zero);
			return;
		}
		
		if(STATS.ANIMAL > 0)
			return;
		
		// Both checks must pass: an empty voice or "none" skips the sound but still shows the
		// text.
		if(STATS.voice != string.Empty)
		if(STATS.voice != "none")
		{
			SFX.instance.PlaySound2(STATS.voice, false, Vector3.zero, STATS.voice_pitch);
		}
		
		Engine.instance.DisplayText(Color.white, message, 3f, prefab.transform.position,Vector3.zero);
		AddTalkDelay(minDelay,maxDelay);
	}
	
	internal void Decay()
	{
		STATS.decay_eat++;
	}

	/// <summary>
	/// Animals have no weapon swing. While WeaponRotTween stays enabled, the idle and path facing
	/// code in Update leaves the rotation alone.
	/// </summary>
	internal void MakeWeaponAnimation()
	{
		if(STATS.ANIMAL > 0)
			return;
		
		WeaponRotTween.enabled =  true;
		WeaponRotTween.Reset();
		WeaponRotTween.Play(true);

		WeaponPosTween.enabled =  true;
		WeaponPosTween.Reset();
		WeaponPosTween.Play(true);
		
	}

	internal void MakeAwake()
	{
		// Frees the ship item this pirate was using, but only when the index is inside the
		// ShipItems array; the preference is cleared either way.
		if(STATS.PREFFERED_SHIPITEM != -1) 
		{
			if(Engine.instance.OurShipDATA.ShipItems.Length > STATS.PREFFERED_SHIPITEM)
			Engine.instance.OurShipDATA.ShipItems[STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
			STATS.PREFFERED_SHIPITEM=-1;
		}
		// Lifts the body 0.25 and pushes it up so it leaves the lying pose, then sets the walking
		// sway of 350 to 10 degrees.
		prefab.transform.position += new Vector3(0,0.25f,0);
		prefab.rigidbody.AddForce(new Vector3(0f,10.3f,0f),ForceMode.Impulse);
		STATS.SLEEPING = false;
		tween_rotate.from = new Vector3(0f, 0f, 350f);
		tween_rotate.to = new Vector3(0f, 0f, 10f);
	}

	internal void MakeSleep()
	{
		// The side to lie on is picked only on the first call; Random.Range(1,3) with ints gives 1
		// or 2, so each side has even odds, and repeat calls keep the pose.
		if(!STATS.SLEEPING)
		{
			if(Random.Range(1,3)==2)
			{
				tween_rotate.from = new Vector3(0f, 0f, 90f);
				tween_rotate.to = new Vector3(0f, 0f, 90f);
				
			}
			else
			{
				tween_rotate.from = new Vector3(0f, 0f, 270f);
				tween_rotate.to = new Vector3(0f, 0f, 270f);
			}
		}
		path = null;	
		STATS.SLEEPING =  true;	
		prefab.rigidbody.drag = 2;
		prefab.rigidbody.useGravity = true;
	}

	/// <summary>
	/// Sways around 90 degrees facing one way or around 270 facing the other, 10 degrees either
	/// side.
	/// </summary>
	internal void MakeClimb(bool left)
	{
		if(!left)
		{
			tween_rotate.from = new Vector3(0f, 0f, 80f);
			tween_rotate.to = new Vector3(0f, 0f, 100f);
		}
		else
		{
			tween_rotate.from = new Vector3(0f, 0f, 280f);
			tween_rotate.to = new Vector3(0f, 0f, 260f);
		}

	}

	/// <summary>
	/// Tries ShipCenter with factors 1.0, 0.98, 0.96 and so on down to 0.72, and walks to the first
	/// point reachable from here; if none is reachable nothing happens.
	/// </summary>
	internal void WalkOverEdge()
	{
		for(int i=0;i<15;i++)
		{
			Vector3 v = Engine.instance.OurShipDATA.ShipCenter((1f-(i/50f)));
			if(Engine.instance.OurShipDATA.CanTravelTo(prefab.transform.position,v)) 
			{
				GOTO(v);
				goingto = v;
				return;
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the hover overlay was drawn for this pirate this frame.
	/// </summary>
	public bool Update()
	{
		// Water and ground checks are skipped while the pirate hangs on a hook.
		if(STATS.OnHook == null)
		{
			if(prefab.transform.position.y < -7)
			{
				prefab.transform.parent = null;
				STATS.INWATER=true;
				
				// Zero means no timer is running; the first frame below y -7 starts a five second
				// grace before life is lost.
				if(inwatertime==0)
				{
					inwatertime = Time.time + 5;
					
				}
				
				if(bubbledelay < Time.time)
				{
					bubbledelay = Time.time + 0.1f;
					Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0f,0f,-2f),8);
				}
				
				// Drag 2 is the walking and falling value, so the splash plays once per entry,
				// after which drag 10 marks the pirate as already in the water.
				if(prefab.rigidbody.drag == 2)
				{
					Engine.instance.OtherEffect(prefab.transform.position,6);
					prefab.rigidbody.drag = 10;
				}
				
				// After the grace period one life point is lost each frame.
				if(inwatertime < Time.time && inwatertime != 0)
				{
					STATS.LIFE--;
				}
				
				if(STATS.LIFE <= 0)
				{
					GA.API.Design.NewEvent("GAME:STATS:DEATHS:DROWNED");
					Engine.instance.OurShipDATA.KillPirate(this);
					MakeAwake();
				}
				
				RaycastHit rt;
				if(Physics.Raycast(prefab.transform.position-new Vector3(0,1,0), prefab.transform.right, out rt, 1.5f))
				{
					
				}
				
				// Waypoint timers are set one second ahead, so this fires about 0.15 seconds later
				// if the swimmer is still more than 0.04 off the waypoint's x: it gets an upward
				// impulse and drops the path.
				if(path != null && path.vectorPath.Count > currentWaypoint)
				{
					Vector3 waypoint = path.vectorPath[currentWaypoint];
					if(timetonextwaypoint < Time.time + 0.85f)
					{
						if(Mathf.Abs(waypoint.x - prefab.transform.position.x) > 0.04f)
						{
							Debug.DrawLine(prefab.transform.position, rt.point, Color.red);
							prefab.rigidbody.AddForce(new Vector3(0f,10.35f,0f),ForceMode.Impulse);
							path = null;
						}
					}
				}
	
			}
			else
			{
				RaycastHit r;
				// No collider below on any of the three masks means nothing to stand on, so the
				// pirate is unparented and falls unless on a ladder.
				if((!Physics.Raycast (prefab.transform.position, -Vector3.up, out r, Mathf.Infinity,  (int)Engine.instance.blocklayermask))
					&& (!Physics.Raycast (prefab.transform.position, -Vector3.up, out r, Mathf.Infinity,  (int)Engine.instance.villagelayermask))
					&& (!Physics.Raycast (prefab.transform.position, -Vector3.up, out r, Mathf.Infinity,  (int)Engine.instance.destroymask)))
				{
					prefab.transform.parent = null;
					STATS.INWATER=true;
					if(!ladderLogic.onladder)
					{
						prefab.rigidbody.drag = 2;		
						prefab.rigidbody.useGravity = true;
					}
				}
				else
				{
				
					// Only team 0 is parented: the ground below is looked up on the block mask,
					// then on the destroy mask, and layer 11 or 21 ties the pirate to the ship's
					// transform.
					if(STATS.TEAM == 0)
					{
						Physics.Raycast (prefab.transform.position, -Vector3.up, out r, 200, (int)Engine.instance.blocklayermask);
						if(r.collider == null)
						{
							Physics.Raycast (prefab.transform.position, -Vector3.up, out r, 200, (int)Engine.instance.destroymask);
						}
						if(r.collider != null)
						{
							if(r.collider.gameObject.layer==11 || r.collider.gameObject.layer==21)
							{
								prefab.transform.parent=Engine.instance.OurShipDATA.transform;
							}
							else
							{
								prefab.transform.parent=null;
							}

						}
						
					}

					// Standing on something resets the drowning timer.
					inwatertime=0;
					STATS.INWATER=false;
					if(!ladderLogic.onladder || path == null)
					{
						prefab.rigidbody.drag = 2;		
						prefab.rigidbody.useGravity = true;
					}

				}
			}
		}
		
		
		
		if(DragCannon != null)
		{
			// Keeps the cannon half a unit to the facing side, 0.8 below and one unit nearer on z.
			DragCannon.transform.position = prefab.transform.position + new Vector3(prefab.transform.right.x/2f,-0.8f,-1);
		}


		// A shackled pirate binds to the first ship item with SHACKLED above 0 within 0.8 in x and
		// 2.4 in y, eases 10% toward a point just under it, stays asleep and has its release timer
		// reset.
		if(STATS.shacklepos != Vector3.zero && !carried)
		{
			bool awayFromShackles = true;
			
			for(int i=0;i<Engine.instance.OurShipDATA.ShipItems.Length;i++)
			{
				if(Engine.instance.OurShipDATA.ShipItems[i].SHACKLED > 0)
				{
					if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - prefab.transform.position.x) < 0.8f)
					if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - prefab.transform.position.y) < 2.4f)
					{
						awayFromShackles = false;
						Engine.instance.OurShipDATA.ShipItems[i].shackledpirate = this;
						STATS.shacklepos = Engine.instance.OurShipDATA.ShipItems[i].transform.position;
						prefab.transform.position = Vector3.Lerp(prefab.transform.position, STATS.shacklepos + new Vector3(0f,-0.4f,0.4f), 0.1f);
						MakeSleep();
						freedelay = 0;
						break;
					}
				}
			}
			
			if(awayFromShackles)
			{
				// The first frame away lifts the pirate 0.6 and starts a two second timer; only
				// when it runs out is it freed, with rope removed, group 1 and z set to -2 plus
				// crew size over 1000, so a crew of 12 gives -1.988.
				if(freedelay != 0 && freedelay < Time.time)
				{
					carried = false;
					STATS.shacklepos = Vector3.zero;
					prefab.GetComponentInChildren<Renderer>().material.SetTexture("_Acc2", Engine.instance.Equips.EMPTY);
					SetGroup(1);
					if(STATS.SLEEPING) MakeAwake();
					
					prefab.transform.position = new Vector3(prefab.transform.position.x, prefab.transform.position.y, -2 + Engine.instance.OurShipDATA.Crew.size/1000f);
				}
				else
				{
					if(freedelay == 0)
					{
						prefab.transform.position += new Vector3(0,0.6f,0);
						freedelay = Time.time+2f;
					}
					if(STATS.SLEEPING)
						MakeAwake();
				}
			}
			else
			{
				// While bound, the rope texture and group 11 are shown.
				prefab.GetComponentInChildren<Renderer>().material.SetTexture("_Acc2", Engine.instance.Equips.ROPE);
				SetGroup(11);
			}
		}



		if(DragObject != null)
		{
			DragObject.transform.position = prefab.transform.position + new Vector3(prefab.transform.right.x/2f,-0.4f,-1);
			if(path == null)
			{
				RaycastHit r;
				
				
				// Once the path ends, with nothing on the block layer above, the item gets a
				// rigidbody, is thrown with an impulse of 9 and 7, loses its collider and is
				// destroyed 20 seconds later; otherwise the pirate walks toward the edge and tries
				// again when that path ends.
				if((!Physics.Raycast (prefab.transform.position, Vector3.up, out r, Mathf.Infinity,  (int)Engine.instance.blocklayermask)))
				{
					DragObject.gameObject.AddComponent<Rigidbody>();
					DragObject.gameObject.AddComponent<IfAboveThenSlow>();
					DragObject.transform.rigidbody.AddForce(new Vector3(9f,7f,0f),ForceMode.Impulse);
					DragObject.transform.parent = null;
					Object.Destroy(DragObject.collider);
					DestroyAfterSomeTime d = DragObject.gameObject.AddComponent<DestroyAfterSomeTime>();
					d.manualKillTime = Time.time+20f;
					d.manual = true;
					DragObject = null;
					
				}
				else
				{
					WalkOverEdge();
				}
			}
		}

		if(DragPirate != null)
		{
			// A carried pirate whose prefab is gone is dropped here, before any other access to
			// it.
			if(DragPirate.prefab == null)
			{
				DragPirate = null;
			}
			else
			{
				DragPirate.prefab.GetComponentInChildren<Renderer>().material.SetTexture("_Acc2", Engine.instance.Equips.ROPE);
			}
			if(DragPirate != null)
			{
				// Each frame the carried pirate is held one unit above, loses its target and is
				// put back to sleep.
				DragPirate.prefab.transform.position = prefab.transform.position + new Vector3(0f,1f,-1);
				DragPirate.STATS.TARGET = null;
				DragPirate.carried = true;
				DragPirate.MakeSleep();
				
				if(path == null)
				{
					// Only the first ship item with SHACKLED equal to 1 is considered: within 0.8
					// on both axes it becomes 2 and the carried pirate is released with a lock
					// sound, otherwise the pirate walks to it.
					for(int i=0;i<Engine.instance.OurShipDATA.ShipItems.Length;i++)
					{
						if(Engine.instance.OurShipDATA.ShipItems[i].SHACKLED == 1)
						{
							if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - prefab.transform.position.x) < 0.8f)
							if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - prefab.transform.position.y) < 0.8f)
							{
								Engine.instance.OurShipDATA.ShipItems[i].SHACKLED=2;
								DragPirate.carried = false;
								DragPirate = null;
								SFX.instance.PlaySound2("lock", false, Vector3.zero, Random.Range(0.8f,1.2f));
								break;
							}
							GOTO(Engine.instance.OurShipDATA.ShipItems[i].transform.position);
							goingto = Engine.instance.OurShipDATA.ShipItems[i].transform.position;

							break;
						}
					}
				}
			}
		}

		if(emblem != null && Simulation.instance.menu == false)
		{
			emblem.transform.position = prefab.transform.position + new Vector3(0,1f,0);
		}
		

		// ProcessMovement also runs while pathdelay has not passed, but it returns at once when
		// there is no path.
		if(path == null && pathdelay < Time.time)
		{
			block_randompath = false;
		}
		else ProcessMovement();
		

		// Facing logic for ANIMAL 0 or 2, awake and off the hook; the else below belongs to the
		// path check, so it runs only when a path exists.
		if(STATS.ANIMAL == 0 || STATS.ANIMAL == 2)
		if(STATS.SLEEPING == false)
		if(STATS.OnHook == null)
		if(path == null)
		{
			if(STATS.TARGET == null)
			{
				// The else binds to the stage check, so neither pose is set while the weapon swing
				// plays; otherwise the pirate flips between facing right and left every one to
				// three seconds.
				if(WeaponRotTween.enabled == false)
				if(idleanimationstage)
				{
					tween_rotate.from = new Vector3(0f, 180f, 0f);
					tween_rotate.to = new Vector3(0f, 180f, 0f);
				}
				else
				{
					tween_rotate.from = new Vector3(0f, 0f, 0f);
					tween_rotate.to = new Vector3(0f, 0f, 0f);
				}
				if(idleanimationtimer < Time.time)
				{
					if(idleanimationstage) idleanimationstage=false;
					else idleanimationstage=true;
					idleanimationtimer = Time.time + Random.Range(1,3f);
				}
			}
			else
			{
				LookAtTarget();
			}
		}
		else
		{
			if(path.vectorPath.Count > currentWaypoint)
			{
				FaceLastPointWhenTarget();
			}
		}



		// The selected pirate never gets the hover overlay.
		bool notSelected=true;
		if(Engine.instance.selected_pirate!=-1)
		{
			if(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] == this)
			{
				notSelected=false;
			}
		}
		
		if(Camera.main != null && notSelected)
		{
			if(Simulation.instance.menu == false)
			if(!Simulation.instance.pause)
			if(!Engine.instance.dragging)
			if(Mathf.Abs(prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f )
			if(Mathf.Abs(prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f )
			{
				// Pirates off team 0 use the second overlay with a life bar and name only; bars
				// are the stat's share of its maximum times 2.5.
				if(STATS.TEAM != 0)
				{
					Engine.instance.CharOverlay2.enabled = true;
					Engine.instance.CharOverlay.enabled = false;
					Engine.instance.CharOverlay2.transform.position = new Vector3(Engine.instance.mouseposition.x, Engine.instance.mouseposition.y, -190f) + new Vector3(4f, -0.5f,0f);
					Overlay o = Engine.instance.CharOverlay2.GetComponent<Overlay>();
					o.Life.transform.localScale = new Vector3(STATS.LIFE/STATS.LIFE_MAX*2.5f, o.Life.transform.localScale.y, o.Life.transform.localScale.z);
					o.Nimi.text = name;
					Engine.instance.CharOverlay2.DrawUpdate();
				}
				else
				{

					// The open rotation plays only when the overlay sits at (1000,1000,1000) and
					// is not already rotating.
					if(Engine.instance.CharOverlay.transform.position==new Vector3(1000,1000,1000))
					if(Engine.instance.CharOverlay.GetComponent<TweenRotation>().enabled == false)
					{

						Engine.instance.CharOverlay.GetComponent<TweenRotation>().Reset();
						Engine.instance.CharOverlay.GetComponent<TweenRotation>().enabled = true;
						Engine.instance.CharOverlay.GetComponent<TweenRotation>().Play(true);
					}
					Engine.instance.CharOverlay2.enabled = false;
					Engine.instance.CharOverlay.enabled = true;
					Engine.instance.CharOverlay.transform.position = new Vector3(Engine.instance.mouseposition.x, Engine.instance.mouseposition.y, -190f) + new Vector3(4f, -0.5f,0f);
					Overlay o = Engine.instance.CharOverlay.GetComponent<Overlay>();
					o.Life.transform.localScale = new Vector3(STATS.LIFE/STATS.LIFE_MAX*2.5f, o.Life.transform.localScale.y, o.Life.transform.localScale.z);
					o.Hunger.transform.localScale = new Vector3(STATS.HUNGER/STATS.HUNGER_MAX*2.5f, o.Hunger.transform.localScale.y, o.Hunger.transform.localScale.z);
					o.Morale.transform.localScale = new Vector3(STATS.MORALE/STATS.MORALE_MAX*2.5f, o.Morale.transform.localScale.y, o.Morale.transform.localScale.z);
					o.Nimi.text = name;
				}
				return true;
			}
		}
		return false;
	}

	internal float idleanimationtimer;
	internal bool idleanimationstage;

	/// <summary>
	/// Faces right when the target is further right in x, otherwise turns 180 degrees around y.
	/// </summary>
	public void LookAtTarget()
	{
		if(STATS.TARGET != null)
		{
			if(STATS.TARGET.prefab.transform.position.x > prefab.transform.position.x)
			{
				tween_rotate.from = new Vector3(0f, 0f, 0f);
				tween_rotate.to = new Vector3(0f, 0f, 0f);
			}
			else
			{
				tween_rotate.from = new Vector3(0f, 180f, 0f);
				tween_rotate.to = new Vector3(0f, 180f, 0f);
			}
		}
	}

	/// <summary>
	/// Faces the current waypoint with the walking sway, unless the weapon swing is playing.
	/// </summary>
	public void FaceLastPointWhenTarget()
	{
		if(path!= null && path.vectorPath.Count > currentWaypoint)
		if(WeaponRotTween.enabled == false)
		{
			if(path.vectorPath[currentWaypoint].x > prefab.transform.position.x)
			{
				tween_rotate.from = new Vector3(0f, 0f, 350f);
				tween_rotate.to = new Vector3(0f, 0f, 10f);
			}
			else
			{
				tween_rotate.from = new Vector3(0f, 180f, 350f);
				tween_rotate.to = new Vector3(0f, 180f, 10f);
			}
		}
	}
		
	public void GOTO(Vector3 pos)
	{
		// Ordering the selected pirate to move wakes it first, so the sleep check below no longer
		// stops it.
		if(Engine.instance.selected_pirate!=-1)
		{
			if(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] == this)
			{
				if(STATS.SLEEPING == true)
				{
					MakeAwake();
				}
			}
		}
		
		if(pos == Vector3.zero)
			return;
		
			
		if(STATS.SLEEPING == true)
			return;
			
		// The request is dropped when the nearest graph node is unwalkable or in an area not
		// linked to the pirate's own.
		NNInfo nn = AstarPath.active.GetNearest(pos);
		if(nn.node.walkable == false)
		{
			return;
		}

		if(!CanTravelTo(pos))
		{
			return;
		}
		
		Seeker seeker = prefab.GetComponent<Seeker>();
		// With a path in progress, the new one starts at the next waypoint, or the current one
		// near the end, so the route picks up where the pirate is already going. StartPath works
		// asynchronously and hands the result to OnPathComplete.
		if(path == null)
		{
			seeker.StartPath(prefab.transform.position, pos, OnPathComplete);
		}
		else
		{
			if(currentWaypoint+1 < path.vectorPath.Count)
			{
				seeker.StartPath(path.vectorPath[currentWaypoint+1], pos, OnPathComplete);
			}
			else
			{
				if(currentWaypoint < path.vectorPath.Count)
				{
				seeker.StartPath(path.vectorPath[currentWaypoint], pos, OnPathComplete);
				}
				else seeker.StartPath(prefab.transform.position, pos, OnPathComplete);
			}
		}
		GrappleToIsland=0;
		// Holds block_randompath for three to six seconds; at time 10 pathdelay lands between 13
		// and 16.
		pathdelay = Time.time + 2f + Random.Range(1f,4f);
		goingto = pos;	
	}
	
	/// <summary>
	/// Drops the path when waypoints run out, the waypoint deadline passes, or the target is within
	/// 0.6 in x and 1.4 in y. Otherwise x eases 12% per call toward the waypoint, 15% with passive
	/// 9, unless a village or block collider lies within 0.1 ahead, which also drops the path.
	/// </summary>
	void ProcessMovement()
	{
		if(path == null ||STATS.SLEEPING || STATS.TakingDamage == true)
		{
			return;
		}

		if(currentWaypoint >= path.vectorPath.Count || (timetonextwaypoint != 0 && timetonextwaypoint < Time.time) )
		{
			path = null;
			return;
		}
		
		if(STATS.TARGET != null)
		if(Mathf.Abs(prefab.transform.position.x - STATS.TARGET.prefab.transform.position.x) < 0.6f)
		if(Mathf.Abs(prefab.transform.position.y - STATS.TARGET.prefab.transform.position.y) < 1.4f)
		{
			path = null;
			return;
		}
		
		Vector3 waypoint = path.vectorPath[currentWaypoint];
		float targetY = prefab.transform.position.y;
		float varian = 0.6f;
		bool LOOKATDIR=true;
		// On a ladder the aim is 0.5 above the waypoint with a 0.25 tolerance; elsewhere targetY
		// is the current y, so lining up in x alone reaches the waypoint.
		if(ladderLogic.onladder)
		{
			targetY=waypoint.y + 0.5f;
			varian= 0.25f;
		}
		
		
		float spea = 0.12f;
		if(STATS.PassiveID()==9)
		{
			spea *= 1.25f;
		}
		
		if(!STATS.TakingDamage)
		if(!STATS.INWATER)
		{
			RaycastHit r;
			r= new RaycastHit();
	
			Physics.Raycast(prefab.transform.position, prefab.transform.right,out r,0.1f,(int)Engine.instance.villagelayermask);
			if(r.collider==null)
			{
				Physics.Raycast(prefab.transform.position, prefab.transform.right,out r,0.1f,(int)Engine.instance.blocklayermask);	
				if(r.collider==null)
				{
					prefab.transform.position = Vector3.Lerp(prefab.transform.position,  new Vector3(waypoint.x, prefab.transform.position.y,prefab.transform.position.z),spea);
				}
				else
				{
					path = null;
					return;
				}
			}
			else
			{
				path = null;
				return;
			}
		}
		
		// Within 0.2 in x and the y tolerance the waypoint counts as reached, and the next one
		// gets a fresh one second deadline.
		if(Mathf.Abs(prefab.transform.position.x - waypoint.x) < 0.2f)
		{
			if(Mathf.Abs(prefab.transform.position.y - targetY) < varian)
			{
				currentWaypoint++;
				timetonextwaypoint = Time.time + 1;
				return;
			}
		}
		
		if(!STATS.TakingDamage)
		if(!STATS.INWATER)
		if(LOOKATDIR)
		{
			prefab.transform.position = Vector3.Lerp(prefab.transform.position,  new Vector3(prefab.transform.position.x, targetY,prefab.transform.position.z),0.1f);
		}
	}
	
	/// <summary>
	/// Returns false only without a prefab or when both nearest nodes exist and lie in unlinked
	/// areas; a missing node on either end still returns true.
	/// </summary>
	public bool CanTravelTo(Vector3 pos)
	{
		if(prefab == null)
		{
			return false;
		}

		NNInfo startnode = AstarPath.active.GetNearest(prefab.transform.position, Pathfinding.NNConstraint.Default);
		NNInfo endnode = AstarPath.active.GetNearest(pos, Pathfinding.NNConstraint.Default);
		if(endnode.node != null)
		if(startnode.node != null)
			if(PathUtilities.IsPathPossible(startnode.node, endnode.node)==false)
				{
					return false;
				}
	
		return true;
	}
	

	/// <summary>
	/// Failed paths are ignored, so any earlier path stays in use.
	/// </summary>
	public void OnPathComplete(Path p) 
	{

		if(!p.error) 
		{	
			if(ladderLogic.onladder)
			{
				// A path begun on a ladder climbs with gravity off.
				prefab.rigidbody.useGravity=false;
				
			}
			timetonextwaypoint = Time.time + 1;
			path = p;
			currentWaypoint = 0;
		}
	}	



	/// <summary>
	/// Absolute time when drowning damage starts; 0 while out of the water.
	/// </summary>
	internal float inwatertime;
	/// <summary>
	/// Absolute time when a pirate away from its shackle is freed; 0 means the timer has not
	/// started.
	/// </summary>
	float freedelay;
	
	/// <summary>
	/// Coroutine that sets TakingDamage, which pauses ProcessMovement, and fades a blue tint for
	/// team 0 or red for others over 0.25 seconds: alpha starts at 1 and reaches 0 as the time runs
	/// out. The path is cleared at every step, and the tint and flag are reset at the end.
	/// </summary>
	internal IEnumerator DamageEffect()
	{
		STATS.TakingDamage = true;
		Material ma = prefab.GetComponentInChildren<Renderer>().material;
		float delay = Time.time + 0.25f;
		while(delay > Time.time)
		{
			if(STATS.TEAM==0)
			{
				ma.SetColor("_Hit", new Color(0f,0f,1f, Mathf.Lerp(1f,0f,1f-(delay-Time.time)*4)));
			}
			else	
			{
				ma.SetColor("_Hit", new Color(1f,0f,0f, Mathf.Lerp(1f,0f,1f-(delay-Time.time)*4)));
			}
			yield return new WaitForSeconds(0.01F);
			path = null;
		}
		ma.SetColor("_Hit", new Color(1f,0f,0f, 0f));
		STATS.TakingDamage = false;
	}
	
}

/*
 * Defines a tank built from three sprite modules (hull, turret and barrel), the equipment items
 * and timed buffs that change it, and the bullets it fires. A Tank is made by get_tank from a
 * prefab; its constructor wires up the modules and stats and starts two coroutines, one for reload
 * timers and one that runs and expires buffs each frame. Items change a tank through Use, which
 * overlays their Stats, swaps a sprite and adds cloned buffs. Many buffs subscribe to the tank's
 * events (hit, free damage, death, souls, shot) and react when those fire. Shoot and bullet_fly
 * move bullets and deliver hits back into GotDamage, and Parry reflects bullets through the shared
 * all_bullets list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

public static class tank_structure {

	/// <summary>
	/// Live state of one tank: module sprites, armour and mass, personal skills, derived
	/// properties, inventory and active buffs, plus events that buffs and other code subscribe to.
	/// </summary>
	public class Tank {

		public Transform me;
		/// <summary>
		/// Child "Localer" transform placed by MoveLocal; localDir reads its local offset from the
		/// tank.
		/// </summary>
		public Transform localPoint;
		/// <summary>
		/// MonoBehaviour that hosts this tank's coroutines; GotDie stops them on it, and buffs
		/// start theirs on it.
		/// </summary>
		public MonoBehaviour mParent;
		public Module body;
		public Module tower;
		public Module barrel;
		public Stats stats;
		public PersonalStats pstats;
		public LocalProperty lProperty;
		public Inventory inventory;
		public AI_TankBar myBar;
		public AudioSource audio;
		/// <summary>
		/// Soul currency; GiveSoul adds to it, GotDie passes it to the player's tank, and some
		/// buffs add or take it directly.
		/// </summary>
		public float souls;
		/// <summary>
		/// Seconds left until Fire may shoot again; reload() counts it down, and Fire refuses while
		/// it is above zero.
		/// </summary>
		public float reloadTime;
		private float reloadParryTime;
		/// <summary>
		/// Handles to the two running coroutines, kept so GotDie can stop exactly these.
		/// </summary>
		private IEnumerator reloading, buffing;
		/// <summary>
		/// Inventory indices of the three equipped items, one per module; LoadFromFile re-applies
		/// these items after loading.
		/// </summary>
		public int[] mustUse = new int[3];

		/// <summary>
		/// Active buffs; buff_controll runs each one every frame and checkDieBuff removes the
		/// expired ones.
		/// </summary>
		public List<Buff> buffs = new List<Buff>();

		public Tank() {
		
		}

		/// <summary>
		/// Needs an AudioSource and a TankSaver on the object, and child SpriteRenderers named
		/// "tank", "tower" and "barrel"; a module whose renderer is not found stays null. Stats
		/// must exist before InitiateStat runs, and the coroutines start last, once all fields are
		/// set.
		/// </summary>
		public Tank(GameObject me, MonoBehaviour mono) {

			audio = me.GetComponent<AudioSource>() ;
			audio.clip = image_combiner.get_mainA.clips[0];

			mParent = mono;
			this.me = me.transform;

			// GetComponentsInChildren also returns a renderer on this root object, and its name is
			// now "tank", so such a renderer would be read as the hull.
			me.name = "tank";
		
			var renderers = me.GetComponentsInChildren<SpriteRenderer> ();
			foreach (var a in renderers) {
				switch (a.name) {
				case "tank":
					body = new Module (a);
					break;
				case "tower":
					tower = new Module (a);
					break;
				case "barrel":
					barrel = new Module (a);
					break;
				default:
					break;
				}
			}
			// Links the component back to this Tank so bullet_fly can find the Tank from a hit
			// collider.
			me.GetComponent<TankSaver> ().TANK = this;

			stats = new Stats ();

			inventory = new Inventory (0);

			localPoint = new GameObject ("Localer").transform;
			localPoint.SetParent (me.transform);

			InitiateStat ();

			mParent.StartCoroutine (reloading = reload ());
			mParent.StartCoroutine (buffing = buff_controll ());
		}

		/// <summary>
		/// Base values before any equipment is applied; the mass total here is 10 + 1 + 1 = 12.
		/// UpdateProperty then derives speeds, reload time and damage; with these numbers it gives
		/// about 40 damage and a reload of about 6.4 s.
		/// </summary>
		public void InitiateStat() {
			stats.BarrelArmor = 1;
			stats.BarrelMass = 1;
			stats.BodyArmor = 1;
			stats.BodyMass = 10;
			stats.TowerArmor = 1;
			stats.TowerMass= 1;

			// Creates a fresh PersonalStats, replacing any earlier value.
			pstats = new PersonalStats ();
			pstats.BodyDrive = 10;//CONTROLL TURTAIN RESPONSE!. Simple.
			pstats.TowerDrive = 10;//CONTROLL TOWER DRIVE OF AIM !
			pstats.Track = 10;//CONTROLL MAX V
			pstats.FiringMechanism = 10;//CONTROLL RELOAD BARREL v
			pstats.Crew = 1;//CONTROLL ARMOR and other multiple v 
			pstats.CombatPack = 10;//CONTROLL DAMAGE v

			lProperty = new LocalProperty ();
			lProperty.UpdateProperty (stats, pstats);
		}

		/// <summary>
		/// Sets the physics mass to the sum of the three module masses. Because it assigns the
		/// total, it replaces any earlier change to the mass, such as the multiplier from MassUp.
		/// </summary>
		public void UpdateMass() {
			if (die)
				return;
			me.gameObject.GetComponent<Rigidbody2D> ().mass = stats.BodyMass + stats.BarrelMass + stats.TowerMass;
		}

		/// <summary>
		/// Creates the floating status bar from the "AIBAR" resource. Bars 1 to 3 show the armour
		/// of hull, turret and barrel; GotDamage updates bar 0 with hull status.
		/// </summary>
		public void InitiateStatusBars() {
			myBar = ((GameObject)MonoBehaviour.Instantiate (Resources.Load ("AIBAR"))).GetComponent<AI_TankBar>();
			myBar.MakeStart (me);
			myBar.bars [1].UpdateVal (stats.BodyArmor);
			myBar.bars [2].UpdateVal (stats.TowerArmor);
			myBar.bars [3].UpdateVal (stats.BarrelArmor);
		}

		/// <summary>
		/// Starting kit: one random item for each module, each added and equipped right away, so
		/// Stats ends up holding the overlay of all three. mustUse records their positions 0, 1 and
		/// 2 so that saving and loading re-equip the same items.
		/// </summary>
		public void FillInventory() {
			Clothes i = new Clothes ();
			i.Randomize (Module_Type.BODY);

			inventory.Add (i);
			i.Use (this);

			i = new Clothes ();
			i.Randomize (Module_Type.TOWER);

			inventory.Add (i);
			i.Use (this);

			i = new Clothes ();
			i.Randomize (Module_Type.BARREL);

			inventory.Add (i);
			i.Use (this);

			mustUse [0] = 0;
			mustUse [1] = 1;
			mustUse [2] = 2;
		}

		/// <summary>
		/// With no save file the tank gets a random starting kit instead. Otherwise the object
		/// array is read back in the same order SaveToFile wrote it (stats, pstats, inventory,
		/// mustUse, souls), so both methods must change together.
		/// </summary>
		public void LoadFromFile(string file) {
			if ( !File.Exists (file)) {
				FillInventory ();
				return;
			}


			using FileStream stream = File.Open (file, FileMode.Open);

			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			object[] all = (object[])binaryFormatter.Deserialize (stream);
			stream.Close ();
		
			stats = (Stats)all [0];
			pstats = (PersonalStats)all[1];
			inventory  = (Inventory)all[2];
			mustUse = (int[])all[3];
			souls = (float)all [4];

			// Re-applies each equipped item, restoring sprites and adding cloned buffs; the stats
			// overlay is applied again on top of the loaded stats.
			foreach (var i in mustUse)
				inventory [i].Use (this);
		}

		public void SaveToFile(string file) {
			// Element order here is the contract LoadFromFile reads by index.
			object[] all = new object[] { stats, pstats, inventory, mustUse, souls};
			BinaryFormatter bf = new BinaryFormatter (); 
			FileStream stream = File.Create (file);
			bf.Serialize(stream, all);
			stream.Close (); 
		}

		/// <summary>
		/// Scales the amount by AllMultiple and rounds it: 100 souls at Crew 1 gives round(100 ×
		/// 1.0033) = 100. The rounded value is what listeners such as IncreaseSouls and HealSouls
		/// receive.
		/// </summary>
		public void GiveSoul(float amount) {
			float delt = Mathf.Round (amount * lProperty.AllMultiple);
			souls += delt;

			call_GotSouls = delt;
		}

		/// <summary>
		/// Turns a module toward a world point. The copycat sits at the module parent's origin, so
		/// setting its world rotation and reading its local z gives the aim angle relative to the
		/// parent.
		/// </summary>
		public void LookTo (Module what, Vector3 to, float speed) {
		
			if (die)
				return;

			var r = (to - what.currentT.position).normalized;
			var a = Mathf.Atan2 (r.y, r.x) * Mathf.Rad2Deg;
			what.copycat.rotation = Quaternion.Euler (0, 0, a);
			// Maps 0..360 to -180..180, so 350 becomes -10 and the clamp below can be symmetric.
			a = ((what.copycat.localRotation.eulerAngles.z) > 180) ? what.copycat.localRotation.eulerAngles.z - 360 : what.copycat.localRotation.eulerAngles.z;
			// A LiminRotate buff clamps the angle to ±angle; with a limit of 3, an aim of -10
			// becomes -3.
			if (what.lim != null)
				a = a > what.lim.angle ? what.lim.angle : ((a < -what.lim.angle) ? -what.lim.angle : a);
			// Turn rate is speed/5 per second while the module's status is positive, and ten times
			// slower (speed/50) once it is destroyed.
			what.currentT.localRotation = Quaternion.Lerp (what.currentT.localRotation, Quaternion.Euler (0, 0, a), speed  / (what.status > 0 ? 5f : 50f ) * Time.deltaTime);
		}

		/// <summary>
		/// dir.y drives forward or back along the tank's local x axis, and a positive dir.x turns
		/// it clockwise (negative z). Both steps are applied per call and are not multiplied by
		/// Time.deltaTime.
		/// </summary>
		public void MoveTo(Vector2 dir) {
			
			if (die)
				return;
			
			me.Translate (new Vector2(dir.y * lProperty.TankSpeed/5, 0), Space.Self);
			me.Rotate (new Vector3 (0, 0, -dir.x * lProperty.TankRotateSpeed / 5) );
		}

		public void MoveLocal(Vector2 pos) {
			
			if (die)
				return;
			
			localPoint.position = pos;
		}

		/// <summary>
		/// For a local offset (2, 3) the sign of x is +1, so this gives (3 × -1, 2) = (-3, 2),
		/// normalised to about (-0.83, 0.55).
		/// </summary>
		public Vector2 localDir {
			get {
				return new Vector2 (localPoint.localPosition.y * -(localPoint.localPosition.x/Mathf.Abs(localPoint.localPosition.x)), localPoint.localPosition.x).normalized;
			}
		}

		/// <summary>
		/// Manual shot. It is gated by reloadTime, starts a new reload, and raises the GotShot
		/// event that NextFire listens to.
		/// </summary>
		public void Fire(bool upp) {
			
			if (die)
				return;
			
			if (reloadTime > 0)
				return;
			
			// The BulletData carries the shooter so the target's GotDamage can report who hit it.
			var bd = new BulletData ();
			bd.damage = lProperty.Damage;
			bd.fromWho = this;
			bd.up = upp;

			// Spawns the bullet 0.8 units ahead along the barrel. The mask holds the single layer
			// named by upp, and bullet_fly's raycast excludes that layer.
			Shoot (barrel.currentT.position + barrel.currentT.right.normalized * 0.8f , barrel.currentT.right, mParent, bd, 1 << LayerMask.NameToLayer(upp ? "topTank" : "bottomTank"));
			// A destroyed barrel (status ≤ 0) makes reloading five times longer.
			reloadTime = lProperty.ReloadTime * ((barrel.status > 0) ? 1 : 5);

			call_GotShot = this;
	
		}

		/// <summary>
		/// Same shot as Fire but without the reload check, the reload reset or the GotShot event.
		/// Buffs use it, so their shots never trigger NextFire.
		/// </summary>
		public void FireFree(bool upp) {
		
			if (die)
				return;
		
			var bd = new BulletData ();
			bd.damage = lProperty.Damage;
			bd.fromWho = this;
			bd.up = upp;

			Shoot (barrel.currentT.position + barrel.currentT.right.normalized * 0.8f , barrel.currentT.right, mParent, bd, 1 << LayerMask.NameToLayer(upp ? "topTank" : "bottomTank"));

		}

		/// <summary>
		/// Reflects every live bullet within 3 units, whoever fired it. It has a 0.4 s cooldown
		/// that reload() counts down.
		/// </summary>
		public void Parry() {
			
			if (die)
				return;
			
			if (reloadParryTime > 0)
				return;

			reloadParryTime = 0.4f;

			// Each read of get_parry creates a new effect object; it is destroyed after 1 second
			// at the end of this method.
			var a = get_parry;
			a.transform.position = me.position;
			// The effect faces UI_controll.aim_pos, the same for any tank that parries.
			var r = UI_controll.aim_pos - (Vector2)me.position;
			a.transform.rotation = Quaternion.Euler(0,0, Mathf.Atan2(r.y, r.x) * Mathf.Rad2Deg);


			foreach (var b in all_bullets) {
			
				if (b.die)
					continue;

			
				if (Vector3.Distance (b.t.position, me.position) > 3)
					continue;

				// Turns the bullet round by 180 degrees and adds ParryMultiple as a fraction of
				// its damage: 20 damage at 0.4 becomes 28. fromWho is left unchanged, so a later
				// hit still names the original shooter.
				b.t.rotation *= Quaternion.Euler (0, 0, 180);
				b.damage += b.damage * lProperty.ParryMultiple;
			}

			MonoBehaviour.Destroy (a, 1);
		}

		/// <summary>
		/// Cooldown-free copy of Parry, called by AutoParry; it neither checks nor sets
		/// reloadParryTime.
		/// </summary>
		public void ParryFree() {
			
			if (die)
				return;
			
			var a = get_parry;
			a.transform.position = me.position;
			var r = UI_controll.aim_pos - (Vector2)me.position;
			a.transform.rotation = Quaternion.Euler(0,0, Mathf.Atan2(r.y, r.x) * Mathf.Rad2Deg);


			foreach (var b in all_bullets) {


				if (b.die)
					continue;

				if (Vector3.Distance (b.t.position, me.position) > 3)
					continue;

				b.t.rotation *= Quaternion.Euler (0, 0, 180);
				b.damage += b.damage * lProperty.ParryMultiple;
			}

			MonoBehaviour.Destroy (a, 1);
		}

		/// <summary>
		/// Applies a bullet hit. up selects the turret (with a chance of barrel damage) instead of
		/// the hull. It raises GotDamage with the attacker, then destroys the tank if hull status
		/// has reached zero.
		/// </summary>
		public void GotDamage(BulletData bd, bool up) {

			if (up == false) {
				// Armour reduction for the hull: with BodyArmor 60 and ArmorMultiple 1.02, k = 1 -
				// 61.2/120 = 0.49, so 49 percent of the damage gets through.
				var k =  1 - stats.BodyArmor * lProperty.ArmorMultiple / 120;
				var d = bd.damage * k;
				body.status -= d;
			
				// The last argument is the reduction in percent (51 in the example above).
				load_screeninfo.Make_DamageText ((Vector2)me.position + (Vector2)Camera.main.transform.up, -d, 100 - k * 100);

				if (myBar != null)
				myBar.bars [0].UpdateVal (body.status);

			} else {
					
				// Turret and barrel divide by 130 instead of 120, so the same armour absorbs a
				// little less.
				var k = 1 - stats.TowerArmor  * lProperty.ArmorMultiple/130;
				var d = bd.damage*k;
				tower.status -= d;

				load_screeninfo.Make_DamageText ((Vector2)tower.currentT.position + (Vector2)Camera.main.transform.up + (Vector2)Camera.main.transform.right, -d, -1f);

				k = 1 - stats.BarrelArmor  * lProperty.ArmorMultiple/130;
				d = bd.damage*k;
				// The barrel takes its reduced damage only when Random.value exceeds 0.8, about
				// one hit in five.
				barrel.status-= UnityEngine.Random.value > .8 ? d : 0;
			}

			// Raised before the death check, so hit reactions such as ReturnDamage or StealSouls
			// run even on the killing shot, and they receive the attacker, not this tank.
			call_GotDamage = bd.fromWho;

			if (body.status <= 0)
				GotDie (this);
		}

		/// <summary>
		/// Damage with no attacker, used by buffs. A negative d heals. It raises GotFreeDamage
		/// instead of GotDamage, so hit-reaction buffs do not fire again from it.
		/// </summary>
		public void GotDamageFree(float d, bool up) {

			if (up == false) {
				var k =  1 - stats.BodyArmor * lProperty.ArmorMultiple / 120;
				d = d * k;
				body.status -= d;

				load_screeninfo.Make_DamageText ((Vector2)me.position + (Vector2)Camera.main.transform.up, -d, -1f);

				if (myBar != null)
					myBar.bars [0].UpdateVal (body.status);
			} else {

				var k = 1 - stats.TowerArmor  * lProperty.ArmorMultiple/130;
				var g = d*k;
				tower.status -= g;

				load_screeninfo.Make_DamageText ((Vector2)tower.currentT.position + (Vector2)Camera.main.transform.up + (Vector2)Camera.main.transform.right, -g, -1f);

				k = 1 - stats.BarrelArmor  * lProperty.ArmorMultiple/130;
				g = d*k;
				barrel.status-= UnityEngine.Random.value > .8 ? g : 0;
			}


			if (body.status <= 0)
				GotDie (this);

			call_GotFreeDamage = this;
		}

		/// <summary>
		/// Each event below is raised by assigning its write-only call_ property, which invokes the
		/// event only when it has subscribers.
		/// </summary>
		public delegate void got_damage(Tank g);
		public event got_damage make_GotDamage;
		public Tank call_GotDamage {
			set {
				if (make_GotDamage != null)
					make_GotDamage(value);
			}
		}

		public delegate void got_FreeDamage(Tank g);
		public event got_FreeDamage make_GotFreeDamage;
		public Tank call_GotFreeDamage {
			set {
				if (make_GotFreeDamage != null)
					make_GotFreeDamage(value);
			}
		}

		public delegate void got_die(Tank g);
		public event got_die make_GotDie;
		public Tank call_GotDie {
			set {
				if (make_GotDie != null)
					make_GotDie(value);
			}
		}

		public delegate void got_souls(float g);
		public event got_souls make_GotSouls;
		public float call_GotSouls {
			set {
				if (make_GotSouls != null)
					make_GotSouls(value);
			}
		}

		public delegate void got_Shot(Tank t);
		public event got_Shot make_GotShot;
		public Tank call_GotShot {
			set {
				if (make_GotShot != null)
					make_GotShot(value);
			}
		}

		/// <summary>
		/// Death. It stops this tank's coroutines and raises GotDie. A tank not tagged Player
		/// passes its souls to the player's tank and, 30 percent of the time, a random item from
		/// its inventory.
		/// </summary>
		public void GotDie(Tank who) {
		
			mParent.StopCoroutine (reloading);
			mParent.StopCoroutine (buffing);

			call_GotDie = who;

			if (me.tag != "Player")
				ControllPlayer.myTank.GiveSoul (souls);

			if (me.tag != "Player" && UnityEngine.Random.value < .3f) {
				// The player receives the same item object, not a copy. With an empty inventory
				// Range(0, 0) returns 0 and the indexer supplies a new UnUsable.
				ControllPlayer.myTank.inventory.Add(inventory[UnityEngine.Random.Range(0, inventory.Length)]); 

				load_screeninfo.Make_BuffUse ("GOT ITEM", string.Empty, ControllPlayer.myTank, 5);
			}


			if (myBar != null)
				MonoBehaviour.Destroy (myBar.gameObject);

			// Unity destroys the object at the end of the frame; after that the die property reads
			// true.
			MonoBehaviour.Destroy (me.gameObject);
		}

		/// <summary>
		/// Counts both timers down after each frame. They stop just below zero because of the &gt;=
		/// 0 check.
		/// </summary>
		private IEnumerator reload() {
			while (true) {
				yield return new WaitForEndOfFrame ();

				if (reloadTime >= 0)
					reloadTime -= Time.deltaTime;

				if (reloadParryTime >= 0)
					reloadParryTime -= Time.deltaTime;
			}
		}

		/// <summary>
		/// Runs each buff's DO every frame and ages buffs that are not infinite; once the tank
		/// object is gone the loop ends.
		/// </summary>
		private IEnumerator buff_controll() {
			while (true) {

				yield return new WaitForEndOfFrame ();

				if(die){
					break;
				}

				foreach (var b in buffs) {

					// A buff's DO can kill the tank (Poison through GotDamageFree, for example),
					// so the remaining buffs are skipped at once.
					if (die)
						break;
					
					b.DO (this);

					if (!b.infinity)
						b.time -= Time.deltaTime;
				}

				checkDieBuff ();
			}
		}

		/// <summary>
		/// Removes buffs whose time has run out. After each removal the scan restarts, so index
		/// shifting from RemoveAt never skips an entry.
		/// </summary>
		private void checkDieBuff() {
		
			if (die)
				return;
		
			bool b = true;

			while (b) {
				b = false;
				for (int i = 0; i < buffs.Count; i++) {
				
					if (buffs [i].infinity)
						continue;

					if (buffs [i].time > 0)
						continue;

					buffs.RemoveAt (i);
					b = true;
					break;
				}
			}
		}

		/// <summary>
		/// True once the tank's transform or object has been destroyed; most actions check it first
		/// and do nothing.
		/// </summary>
		private bool die {
			get {
				return me == null || me.gameObject == null;
			}
		}
	}

	/// <summary>
	/// One sprite part of the tank with its own health (status, starting at 100) and an optional
	/// rotation limit.
	/// </summary>
	public class Module {
		public SpriteRenderer current;
		public Transform currentT;
		public float status;
		public LiminRotate lim;
		public Transform copycat;

		public Module(SpriteRenderer s) {
			current = s;
			currentT = s.gameObject.transform;
			// The helper transform is a sibling of the sprite, placed at the parent's origin;
			// LookTo rotates it to read angles in the parent's space.
			copycat = new GameObject ("copycat to " + s.name).transform;
			copycat.SetParent (currentT.parent);
			copycat.localPosition = Vector3.zero;
			status = 100;
			lim = null;
		}

	}

	/// <summary>
	/// Mass and armour for each module. Items hold only their own module's fields, and the rest
	/// stay 0.
	/// </summary>
	[Serializable]
	public struct Stats {
		public float BodyMass;
		public float BodyArmor;

		public float TowerMass;
		public float TowerArmor;

		public float BarrelMass;
		public float BarrelArmor;

		/// <summary>
		/// Overlay: each positive field of s2 replaces the one in s1, and zero or negative fields
		/// keep s1's value. With s1.BodyMass 10 and s2.BodyMass 0 the mass stays 10, while
		/// s2.BodyArmor 45 replaces the armour.
		/// </summary>
		public static Stats operator %(Stats s1, Stats s2) {
			s1.BodyMass = s2.BodyMass > 0 ? s2.BodyMass : s1.BodyMass;
			s1.BodyArmor = s2.BodyArmor > 0 ? s2.BodyArmor : s1.BodyArmor;
			s1.TowerMass = s2.TowerMass > 0 ? s2.TowerMass : s1.TowerMass;
			s1.TowerArmor = s2.TowerArmor > 0 ? s2.TowerArmor : s1.TowerArmor;
			s1.BarrelMass = s2.BarrelMass > 0 ? s2.BarrelMass : s1.BarrelMass;
			s1.BarrelArmor = s2.BarrelArmor > 0 ? s2.BarrelArmor : s1.BarrelArmor;

			return s1;
		}
	}

	/// <summary>
	/// Integer skill levels that feed LocalProperty.UpdateProperty.
	/// </summary>
	[Serializable]
	public struct PersonalStats {
		public int BodyDrive;
		public int TowerDrive;

		public int Track;
		public int FiringMechanism;

		public int Crew;
		public int CombatPack;

		/// <summary>
		/// Same overlay rule as Stats: positive fields of p2 win.
		/// </summary>
		public static PersonalStats operator %(PersonalStats p1, PersonalStats p2) {
			p1.BodyDrive = p2.BodyDrive > 0 ? p2.BodyDrive : p1.BodyDrive;
			p1.TowerDrive = p2.TowerDrive > 0 ? p2.TowerDrive : p1.TowerDrive;
			p1.Track = p2.Track > 0 ? p2.Track : p1.Track;
			p1.FiringMechanism = p2.FiringMechanism > 0 ? p2.FiringMechanism : p1.FiringMechanism;
			p1.Crew = p2.Crew > 0 ? p2.Crew : p1.Crew;
			p1.CombatPack = p2.CombatPack > 0 ? p2.CombatPack : p1.CombatPack;

			return p1;
		}

		/// <summary>
		/// Adds only the positive fields of p2, so negative entries never lower p1.
		/// </summary>
		public static PersonalStats operator *(PersonalStats p1, PersonalStats p2) {
			p1.BodyDrive += p2.BodyDrive > 0 ? p2.BodyDrive : 0;
			p1.TowerDrive += p2.TowerDrive > 0 ? p2.TowerDrive : 0;
			p1.Track += p2.Track > 0 ? p2.Track : 0;
			p1.FiringMechanism += p2.FiringMechanism > 0 ? p2.FiringMechanism : 0;
			p1.Crew += p2.Crew > 0 ? p2.Crew : 0;
			p1.CombatPack += p2.CombatPack > 0 ? p2.CombatPack : 0;

			return p1;
		}

		/// <summary>
		/// Spends num points one at a time on random skills; Range(0, 6) gives 0..5, and 5 falls to
		/// the default case, CombatPack.
		/// </summary>
		public static PersonalStats operator +(PersonalStats p1, int num) {
			for (int i = 0; i < num; i++) {
				switch (UnityEngine.Random.Range(0, 6)) {
				case 0: 
					p1.BodyDrive += 1;
					break;
				case 1:
					p1.TowerDrive += 1;
					break;
				case 2:
					p1.Track += 1;
					break;
				case 3:
					p1.FiringMechanism += 1;
					break;
				case 4:
					p1.Crew += 1;
					break;
				default:
					p1.CombatPack += 1;
					break;
				}
			}
			return p1;
		}

		/// <summary>
		/// Reading returns a two-element array {label, value} for indexes 0..5, and {"", 0} for any
		/// other index. Writing requires a boxed int and ignores indexes outside 0..5.
		/// </summary>
		public object this[int index] {
			get {
				switch (index) {
				case 0:
					return new object[]{ "Body Drive", BodyDrive};
				case 1:
					return new object[]{ "Tower Drive", TowerDrive};
				case 2:
					return new object[]{ "Track", Track};
				case 3:
					return new object[]{ "Firing Mechanism", FiringMechanism};
				case 4:
					return new object[]{ "Crew", Crew};
				case 5:
					return new object[]{ "Combat Pack", CombatPack};
				default:
					return new object[]{ string.Empty, 0};
				
				}
			}
			set {
				switch (index) {
				case 0:
					BodyDrive = (int)value;
					break;
				case 1:
					TowerDrive = (int)value;
					break;
				case 2:
					Track = (int)value;
					break;
				case 3:
					FiringMechanism = (int)value;
					break;
				case 4:
					Crew = (int)value;
					break;
				case 5:
					CombatPack = (int)value;
					break;


					
				}
			}
		}

		/// <summary>
		/// Sum of all six skills; the starting values give 10+10+10+10+1+10 = 51.
		/// </summary>
		public int get_Level {
			get {
				return BodyDrive + TowerDrive + Track + FiringMechanism + Crew + CombatPack; 
			}
		}
	}
	/// <summary>
	/// Derived combat values, recomputed from Stats and PersonalStats by UpdateProperty. StaminaMax
	/// is never set there.
	/// </summary>
	public struct LocalProperty {
		public float TowerRotateSpeed;
		public float TankRotateSpeed;
		public float TankSpeed;
		public float BarrelRotateSpeed;
		public float ArmorMultiple;
		public float ReloadTime;
		public float Damage;
		public float ParryMultiple;
		public float AllMultiple;
		public float StaminaMax;

		public void UpdateProperty(Stats s, PersonalStats ps) {
			// Crew scales almost everything: Crew 1 gives 1 + 1/300 ≈ 1.0033, and Crew 30 gives
			// 1.1.
			AllMultiple = 1f + ps.Crew/300f;
			// Skill divided by mass under a square root: TowerDrive 10 and TowerMass 1 give √30 ≈
			// 5.48 before scaling.
			TowerRotateSpeed = Mathf.Sqrt ((ps.TowerDrive / s.TowerMass * 3)) * AllMultiple;
			TankRotateSpeed = Mathf.Sqrt ((ps.BodyDrive / s.BodyMass *8f)) * AllMultiple;
			// Hull drive over mass, weighted by the square root of Track/150: for 10/10 and Track
			// 10 this is √(1 × 0.258 × 0.05) ≈ 0.114.
			TankSpeed = Mathf.Sqrt (ps.BodyDrive / s.BodyMass * Mathf.Sqrt (ps.Track / 150f) * 0.05f) * AllMultiple;
			BarrelRotateSpeed = Mathf.Sqrt ((ps.TowerDrive/ s.BarrelMass * 1.5f)) * AllMultiple;
			// Three terms: about 5 s minus a log bonus that grows with FiringMechanism, plus up to
			// 2 s from barrel armour, plus up to 1 s that shrinks as TowerDrive nears 100.
			// Starting values give about 5.00 + 0.43 + 0.97 ≈ 6.4 s.
			ReloadTime = (1 - Mathf.Log10(1 + Mathf.Pow (ps.FiringMechanism/100f, 3.5f)) * 3 ) *5 + Mathf.Pow((s.BarrelArmor / 100), 1f/3f) * 2 + Mathf.Pow(1 - (ps.TowerDrive / 100f), 1f/3f) * 1;
			ReloadTime *= AllMultiple;
			// FiringMechanism 10, BarrelArmor 1 and CombatPack 10 give (20 × 0.994 + 20) × 1.0033
			// ≈ 40.
			Damage = (ps.FiringMechanism * 2f  * (1f -( s.BarrelArmor / 180f ) ) + ps.CombatPack * 2) * AllMultiple;
			// CombatPack 10 gives 0.1^0.4 ≈ 0.40, so a parried bullet gains about 40 percent.
			ParryMultiple = Mathf.Pow(ps.CombatPack / 100f, 2f/5f) * AllMultiple;
			// Total armour of 3 gives (1 + 0.001) × 1.0033 ≈ 1.004; GotDamage multiplies armour by
			// this value.
			ArmorMultiple = (1 + ((s.BodyArmor + s.TowerArmor + s.BarrelArmor) /3000f)) * AllMultiple;
		}

		/// <summary>
		/// Field-by-field sum of two property sets.
		/// </summary>
		public static LocalProperty operator *(LocalProperty l1, LocalProperty l2) {
			l1.TowerRotateSpeed += (l2.TowerRotateSpeed);
			l1.TankRotateSpeed +=(l2.TankRotateSpeed);
			l1.TankSpeed +=(l2.TankSpeed);
			l1.BarrelRotateSpeed +=(l2.BarrelRotateSpeed);
			l1.ArmorMultiple +=(l2.ArmorMultiple);
			l1.ReloadTime +=(l2.ReloadTime);
			l1.Damage +=(l2.Damage);
			l1.ParryMultiple +=(l2.ParryMultiple);
			l1.AllMultiple +=(l2.AllMultiple);
			l1.StaminaMax +=(l2.StaminaMax);
			return l1;
		}

		/// <summary>
		/// Label/value pairs in a fixed order, for display.
		/// </summary>
		public List<object[]> get_values {
			get {
				var v = new List<object[]> ();
				v.Add (new object[]{ "Tower Rotate Speed", TowerRotateSpeed});
				v.Add (new object[]{ "Tank Rotate Speed", TankRotateSpeed});
				v.Add (new object[]{ "Tank Speed", TankSpeed});
				v.Add (new object[]{ "Barrel Rotate Speed", BarrelRotateSpeed});
				v.Add (new object[]{ "Armor Multiple", ArmorMultiple});
				v.Add (new object[]{ "Reload Time", ReloadTime});
				v.Add (new object[]{ "Damage", Damage});
				v.Add (new object[]{ "Parry Damage Multiple", ParryMultiple});
				v.Add (new object[]{ "All Stats Multiple", AllMultiple});
				v.Add (new object[]{ "Max Stamina", StaminaMax});
				return v;
			}
		}
	}
	
	/// <summary>
	/// Per-module image indexes with the same "positive value wins" overlay as Stats.
	/// </summary>
	[Serializable]
	public struct ImageSave {
		public int BodyImg;
		public int TowerImg;
		public int BarrelImg;

		public static ImageSave operator %(ImageSave i1, ImageSave i2) {
			i1.BodyImg = i2.BodyImg > 0 ? i2.BodyImg : i1.BodyImg;
			i1.TowerImg = i2.TowerImg > 0 ? i2.TowerImg : i1.TowerImg;
			i1.BarrelImg = i2.BarrelImg > 0 ? i2.BarrelImg : i1.BarrelImg;
			return i1;
		}


	}

	/// <summary>
	/// List of items held in an array. Add and + build a new array each time, so a copy of this
	/// struct made earlier keeps the old array.
	/// </summary>
	[Serializable]
	public struct Inventory {
		public Item[] items;

		/// <summary>
		/// The int parameter is unused; it only lets the constructor exist on a struct.
		/// </summary>
		public Inventory(int u) {
			items = new Item[0];
		}

		public Item this[int index] {
		
			// An index past the end reads as a new UnUsable, and writes past the end are ignored.
			get { return items.Length>index ? items [index] : new UnUsable(); }
			set { if (items.Length > index) items [index] = value; }
		
		}

		public int Length {
			get { return items.Length;}
		}

		public void Add(Item i) {
			List<Item> its = new List<Item> ();
			its.AddRange (items);
			its.Add (i);
			items = its.ToArray ();
		}

		public static Inventory operator +(Inventory i1, Inventory i2) {
			List<Item> its = new List<Item> ();
			its.AddRange (i1.items);
			its.AddRange (i2.items);
			i1.items = its.ToArray ();
			return i1;
		}
	}

	/// <summary>The values of Clothes.module_type.</summary>
	public static class Module_Type {
		public const byte BODY = 0;
		public const byte TOWER = 1;
		public const byte BARREL = 2;
	}

	/// <summary>
	/// Base for inventory entries; Use applies the item to a tank.
	/// </summary>
	[Serializable]
	public abstract class Item {
		public int rarity;
		public string name;
		public abstract void Use(tank_structure.Tank tank);
	}


	/// <summary>
	/// Equipment for one module: a sprite choice (type), a Stats overlay and buffs that are handed
	/// out on use.
	/// </summary>
	[Serializable]
	public class Clothes : Item {
		public int type;
		public byte module_type;
		public Stats s;
		public Buff[] buffs = new Buff[0];

		public Clothes(){

		}

		/// <summary>
		/// Swaps the module sprite, overlays this item's stats onto the tank, and gives the tank
		/// its own clone of each buff. Cloning keeps timers and one-shot flags separate for each
		/// tank.
		/// </summary>
		public override void Use(tank_structure.Tank tank) {

			switch(module_type) {
				case Module_Type.BODY:
					tank.body.current.sprite = get_image;
					break;
				case Module_Type.TOWER:
					tank.tower.current.sprite = get_image;
					break;
				case Module_Type.BARREL:
					tank.barrel.current.sprite = get_image;
					break;
			}

			tank.stats %= s;

			if (buffs != null && buffs.Length > 0) {
				foreach (var i in buffs)
					tank.buffs.Add ((Buff)i.Clone ());
			}
		}

		/// <summary>
		/// Picks the sprite set by type, then the part by module_type, with the hull part as the
		/// fallback.
		/// </summary>
		public Sprite get_image {
		
			get {
				var p = image_combiner.get_mainA;

				var i = p.All_Modules [type].Body;
				switch (module_type) {
					case Module_Type.TOWER:
						i = p.All_Modules [type].Tower;
						break;
					case Module_Type.BARREL:
						i = p.All_Modules [type].Barrel;
						break;
				
				}

				return i;
			}
		}

		/// <summary>
		/// Rolls a complete item: sprite set, rarity, the stats of the chosen module, a name, and
		/// then buffs. Name and buffs depend on the rarity and mass rolled first, so this order
		/// matters.
		/// </summary>
		public void Randomize(byte mType) {
			type = UnityEngine.Random.Range (0, image_combiner.get_mainA.Length);
			module_type = mType >= 0 ? mType : (byte)UnityEngine.Random.Range (0, 3);

			// Cascade of 60 percent rolls: rarity 0 at 60 percent, 1 at 24 percent, 2 at 9.6
			// percent and 3 at 6.4 percent.
			rarity = UnityEngine.Random.value < .6 ? 0 : UnityEngine.Random.value < .6 ? 1 : UnityEngine.Random.value < .6 ? 2 : 3;


		
			switch (module_type) {
				case Module_Type.BODY:
					randomize_LikeABody ();
					break;
				case Module_Type.TOWER:
					randomize_LikeATower ();
					break;
				case Module_Type.BARREL:
					randomize_LikeABarrel ();
					break;
		
			}

			randomize_name ();

			randomize_buffs ();
		}

		private void randomize_LikeABody() {
			// Armour between 1 and 100; mass then grows with armour and shrinks with rarity.
			s.BodyArmor= UnityEngine.Random.Range(1f, 100f);
			float armor = s.BodyArmor / 100F;
			// Armour 60 gives a range of 13..30, multiplied by 1.2 at rarity 0 or 0.2 at rarity 3,
			// and capped at 50 below.
			s.BodyMass = UnityEngine.Random.Range(1 + 40 * (armor/2), 50 * armor) * (1.2f - rarity / 3f);
			s.BodyMass = s.BodyMass > 50 ? 50 : s.BodyMass;
		}

		private void randomize_LikeATower() {
			s.TowerArmor= UnityEngine.Random.Range(1f, 100f);
			float armor = s.TowerArmor / 100F;
			// Turret mass: armour 60 gives a range of 2.5..6, with the same rarity factor and a
			// cap of 15.
			s.TowerMass = UnityEngine.Random.Range(1 + 5*(armor/2), 10 * armor) * (1.2f - rarity / 3f);
			s.TowerMass = s.TowerMass > 15 ? 15 : s.TowerMass;
		}

		private void randomize_LikeABarrel() {
			s.BarrelArmor= UnityEngine.Random.Range(1f, 100f);
			float armor = s.BarrelArmor / 100F;
			// Barrel mass: armour 60 gives a range of 1.6..3, with the same rarity factor and a
			// cap of 15.
			s.BarrelMass = UnityEngine.Random.Range(1 + 2*(armor/2), 5 * armor) * (1.2f - rarity / 3f);
			s.BarrelMass = s.BarrelMass > 15 ? 15 : s.BarrelMass;
		}

		/// <summary>
		/// Draws buffs for this item from a pool of 10 random rolls of each of 19 buff kinds,
		/// grouped by rolled rarity. Picks are removed from the pool, so one item never gets the
		/// same roll twice.
		/// </summary>
		private void randomize_buffs() {
			var v = new List<Buff> ();

			var allbuffs = new List<Buff> ();
			allbuffs.Add (new Poison ());
			allbuffs.Add (new AutoShoot ());
			allbuffs.Add (new AutoParry ());
			allbuffs.Add (new IncreaseBuffs ());
			allbuffs.Add (new IncreaseStatus ());
			allbuffs.Add (new IncreaseStatus2 ());
			allbuffs.Add (new GiveRandomClothes ());
			allbuffs.Add (new ReturnDamage ());
			allbuffs.Add (new ChangeSize ());
			allbuffs.Add (new IncreaseStat ());
			allbuffs.Add (new ColorSet ());
			allbuffs.Add (new IncreaseSouls ());
			allbuffs.Add (new HealSouls ());
			allbuffs.Add (new ResetReload ());
			allbuffs.Add (new StealSouls ());
			allbuffs.Add (new MassUp ());
			allbuffs.Add (new HitReact ());
			allbuffs.Add (new Fear ());
			allbuffs.Add (new NextFire ());

			var candidates = new List<Buff> ();
			for (int i = 0; i < allbuffs.Count; i++) {
				for (int j = 0; j < 10; j++) {
					candidates.Add ((Buff)allbuffs [i].Clone ());
				}
			}

			// Every candidate rolls its own parameters, and the rolled rarity decides its group.
			foreach (var i in candidates)
				i.initiate ();

			List<List<Buff>> lists  = new List<List<Buff>> ();

			// Groups 0..5 by rarity. A candidate whose rarity rounds outside 0..5 lands in no
			// group and is never picked.
			for (int i = 0; i < 6; i++) {
				var l= new List<Buff> ();
				foreach (var b in candidates) {
					if (b.rarity == i) {
						l.Add (b);
					}
				}
				lists.Add (l);
			}

			// 30 percent of items get buffs. Their count comes from Range(1, 3 × (rarity + 1)),
			// which is 1 or 2 at rarity 0.
			var count = UnityEngine.Random.value > .7f ? UnityEngine.Random.Range (1, 3 * (rarity + 1)) : 0;

			for (int i = 0; i < count; i++) {
				// Each pick takes from the item's own rarity group or the one below it, and a
				// separate 20 percent roll switches to group 5.
				int k = UnityEngine.Random.Range (rarity-1, rarity +1);
				k = k < 0 ? 0 : k > 3 ? 5 : k;
				k = UnityEngine.Random.value > .8f ? 5 : k;
				// An exhausted group makes the pick count for nothing rather than trying again.
				if (lists [k].Count == 0)
					continue;
				int j = UnityEngine.Random.Range (0, lists [k].Count);
				v.Add (lists [k] [j]);
				lists[k].RemoveAt (j );
			}
			if (module_type == Module_Type.TOWER&& UnityEngine.Random.value < .1f) {
		
				// Integer Range: a turret limit at rarity 0 is Range(1, 2) = 1 degree; at rarity 3
				// it is 1..7.
				v.Add(new LiminRotate(){type = 1, angle = UnityEngine.Random.Range(1, 2 * (rarity + 1)), infinity = true});
			
			} else  if (module_type == Module_Type.BARREL) {
				// Every barrel gets an infinite rotation limit of 1 to 4 × (rarity + 1) - 1
				// degrees.
				v.Add(new LiminRotate(){type = 0, angle = UnityEngine.Random.Range(1, 4 * (rarity + 1)), infinity = true});
			}
			

			buffs = v.ToArray ();
		}

		/// <summary>
		/// Builds the name from a weight word (light below mass 5, heavy above 30, none in
		/// between), then a rarity word, then the module word, all from the NAME_ARCHIVE.
		/// </summary>
		private void randomize_name() {
			float m = 0;
			switch(module_type) {
				case Module_Type.BODY:
					m = s.BodyMass;
					break;
				case Module_Type.TOWER:
					m = s.TowerMass;
					break;
				case Module_Type.BARREL:
					m = s.BarrelMass;
					break;
				
			}

			name = ( m < 5 ? tank_structure.load_namearc.weight[0] : m > 30 ? tank_structure.load_namearc.weight[1] : string.Empty);
			name = name + tank_structure.load_namearc.get_randomByRare(rarity) + tank_structure.load_namearc.module[module_type];
		}

	}

	/// <summary>
	/// Placeholder returned for missing inventory slots; using it only logs an error.
	/// </summary>
	[Serializable]
	public class UnUsable : Item {
		public override void Use(tank_structure.Tank tank) {
				
			Debug.LogError ("unUsable");
		}
	}

	/// <summary>
	/// Effect carried by an item and run every frame by the tank. time is in seconds and counts
	/// down unless infinity is set; strength scales the effect, and rarity selects the group
	/// Randomize draws from.
	/// </summary>
	[Serializable]
	public abstract class Buff {
	
		public float time;
		public bool infinity;
		public float strength;
		public int rarity;

		public abstract void DO(Tank tank);

		public abstract string get_descr(Tank tank);
		public abstract string get_name();
		public abstract void initiate();

		/// <summary>
		/// Each tank and each random roll needs its own copy, so items and the pool clone buffs
		/// rather than share them.
		/// </summary>
		public abstract object Clone();
	}

	/// <summary>
	/// Clamps barrel (type 0) or turret (type 1) rotation to ±angle degrees by pointing the
	/// module's lim at this buff every frame; LookTo applies the clamp.
	/// </summary>
	[Serializable]
	public class LiminRotate : Buff {
		public float angle;
		public byte type;
		public LiminRotate() {
		
		}
		public override void initiate() {
			rarity = 4;
		}
		public override string get_name() {
			return "Limit Rotation";
		}
		public override string get_descr(Tank tank) {
			return string.Format ("Rotation is limited to {0:F2} degrees", angle);
		}
		public override void DO(Tank tank) {
			switch (type) {
				case 0:
					tank.barrel.lim = this;
					break;
				case 1:
					tank.tower.lim = this;
					break;
			}
		}

		public override object Clone() {
			return new LiminRotate () { time = time, infinity = infinity, strength = strength, rarity = rarity, angle = angle, type = type };
		}
	}

	/// <summary>
	/// Repeating damage, or healing when damage is negative, on the hull or on the turret and
	/// barrel.
	/// </summary>
	[Serializable]
	public class Poison : Buff {
		public float damage;
		public float interval;
		public bool up;

		private float demoInterval;
		public Poison() {
		
		}

		public override void initiate() {
			time = UnityEngine.Random.Range (1, 3600);
			infinity = UnityEngine.Random.value > .9f ? true : false;
			strength = UnityEngine.Random.Range (0, .8f);
			// Damage lies between -2 and 2. The interval is always 5, so for a heal the rarity
			// formula multiplies by 1 - 5/5 = 0 and gives group 0; positive damage goes to group
			// 5.
			damage = UnityEngine.Random.value * (UnityEngine.Random.value > .5f ? 1 : -1) * 2f;
			interval = UnityEngine.Random.Range (5f, 5f);
			up = UnityEngine.Random.value > .5f ? true : false;
			rarity = damage >= 0 ? 5 : (int)Mathf.Round ((damage / 2 * -1) * (1 - (interval / 5)) * strength);
		}

		public override string get_name() {
			return damage < 0 ? "Heal" : "Poison";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("Taking {0:F2} ({1:F2}) {5} every {2:F2} ({3:F2}) seconds on {4}\r\n" +
				"Valid {6}",	Mathf.Abs(damage), Mathf.Abs(damage) * strength, interval, interval * (1 - strength),
				up ? "top modules" : "tank bull", damage < 0 ? "heal" : "damage",infinity ? "infinity" : string.Format("{0:F2} min.",time / 60));
		}

		/// <summary>
		/// demoInterval starts at 0, so the first tick comes on the first frame. Later ticks follow
		/// every interval × (1 - strength): 5 × 0.6 = 3 s at strength 0.4, each applying damage ×
		/// strength.
		/// </summary>
		public override void DO(Tank tank) {
			demoInterval -= Time.deltaTime;
			if (demoInterval > 0)
				return;
			demoInterval = interval * (1 - strength);

			// No tick while the targeted hull is above 100; for the top, only when both turret and
			// barrel are above 100.
			if (!up && tank.body.status > 100)
				return;

			if (up && tank.tower.status > 100 && tank.barrel.status > 100)
				return ;

			tank.GotDamageFree (damage * strength, up);

				load_screeninfo.Make_BuffUse (get_name (), string.Empty, tank, interval *( 1- strength));

			
		}

		public override object Clone() {
			return new Poison () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				damage = damage, interval = interval, up = up, demoInterval = demoInterval 
			};
		}

	}

	/// <summary>
	/// Fires automatically on a timer, bypassing reload.
	/// </summary>
	[Serializable]
	public class AutoShoot : Buff {
	
		public float interval;
		public bool up;

		private float demoInterval;

		public AutoShoot() {
		
		}

		public override void initiate() {
			time = UnityEngine.Random.Range (30, 3600);
			infinity = UnityEngine.Random.value > .9f ? true : false;
			strength = UnityEngine.Random.Range (0, .8f);
			interval = UnityEngine.Random.Range (2f, 40f);
			up = UnityEngine.Random.value > .5f ? true : false;
			// Rarity rises with strength and falls with interval: strength 0.6 and interval 8 give
			// round((0.6 - 0.2) × 3) = 1.
			rarity = (int)Mathf.Round ((strength - (interval / 40)) * 3);
		}

		public override string get_name() {
			return "Constant Shots";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("Fires every {0:F2} seconds on {1}\r\n" +
			"Valid {2}", interval * strength, up ? "top" : "down", infinity ? "infinity" : string.Format("{0:F2} min.",time / 60));
		}

		public override void DO(Tank tank) {
			demoInterval -= Time.deltaTime;
			if ( demoInterval > 0)
				return;
			// Next shot after interval × (1 - strength): 10 s at strength 0.3 gives 7 s.
			demoInterval = interval * (1 - strength);

			tank.FireFree (up);

			load_screeninfo.Make_BuffUse (get_name(), string.Empty, tank, interval * (1-strength) / 2);
		}

		public override object Clone() {
			return new AutoShoot () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				interval = interval, up = up, demoInterval = demoInterval 
			};
		}
	}

	/// <summary>
	/// Parries on a timer through ParryFree, so the manual parry cooldown does not apply.
	/// </summary>
	[Serializable]
	public class AutoParry : Buff {

		public float interval;

		private float demoInterval;

		public AutoParry() {

		}

		public override void initiate() {
			time = UnityEngine.Random.Range (30, 3600);
			infinity = UnityEngine.Random.value > .9f ? true : false;
			strength = UnityEngine.Random.value;
			// Interval between 0.05 and 2.05 seconds.
			interval = UnityEngine.Random.value * 2 + .05f;
			rarity = (int)Mathf.Round ((strength - (interval / 2.2f)) * 3);
		}

		public override string get_name() {
			return "Constant Parry";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("Parry every {0:F2} seconds\r\n" +
			"Valid {1}", interval * (1 - strength), infinity ? "infinity" : string.Format("{0:F2} min.",time / 60));
		}

		public override void DO(Tank tank) {
			demoInterval -= Time.deltaTime;
			if ( demoInterval > 0)
				return;
			demoInterval = interval * (1 - strength);

			tank.ParryFree ();
		}

		public override object Clone() {
			return new AutoParry () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				interval = interval, demoInterval = demoInterval 
			};
		}
	}

	/// <summary>
	/// One-time scaling of every other buff already on the tank.
	/// </summary>
	[Serializable]
	public class IncreaseBuffs : Buff {
		public float k;
		bool already_do;
		public IncreaseBuffs() {

		}

		public override string get_name() {
			return (k >= 1 ? "Increase" : "Decrease") + " Buffs";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("{0} all buffs by {1:F2} ({2:F2}) percent on start", k >= 1 ? "Increase" : "Decrease", Mathf.Abs ((k - 1) * 100), Mathf.Abs ((k - 1) * strength * 100));
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			k = UnityEngine.Random.Range (0.9f, 1.1f);
			rarity = k < 1 ? 5 : (int)Mathf.Round (Mathf.Pow(k, 3) * 3 - (1 - strength));
		}

		/// <summary>
		/// The flag makes this run once per clone. Each other buff's strength is multiplied by 1 +
		/// (k - 1) × strength: k 1.08 and strength 0.5 give × 1.04. Buffs added after this run are
		/// not affected.
		/// </summary>
		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			foreach (var b in tank.buffs)
				if (b != this)
					b.strength *= 1 + (k - 1) * strength;

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0} all buffs by {1:F1}%", k >= 1 ? "Increase" : "Decrease", Mathf.Abs (k - 1) * strength * 100), tank, 5);

		}

		public override object Clone() {
			return new IncreaseBuffs () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				k = k, already_do = already_do 
			};
		}
	}

	/// <summary>
	/// One-time scaling of all three module statuses.
	/// </summary>
	[Serializable]
	public class IncreaseStatus : Buff {
		public float k;
		bool already_do;
		public IncreaseStatus() {

		}

		public override string get_name() {
			return (k >= 1 ? "Increase" : "Decrease") + " status";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("{0} all module status by {1:F2} ({2:F2}) percent on start", k >= 1 ? "Increase" : "Decrease", Mathf.Abs ((k - 1) * 100), Mathf.Abs ((k - 1) * strength * 100));
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			k = UnityEngine.Random.value * 2;
			rarity = k < 1 ? 5 : (int)Mathf.Round ( strength * (k/2) * 3);
		}

		/// <summary>
		/// Factor 1 + (k - 1) × strength: k 1.5 and strength 0.6 give × 1.3, so status 100 becomes
		/// 130, and a k below 1 lowers it.
		/// </summary>
		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			tank.body.status *= 1 + (k - 1) * strength;
			tank.tower.status *= 1 + (k - 1) * strength;
			tank.barrel.status *= 1 + (k - 1) * strength;

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0} all module status by {1:F1}%", k >= 1 ? "Increase" : "Decrease", Mathf.Abs (k - 1) * strength * 100), tank, 5);

		}

		public override object Clone() {
			return new IncreaseStatus () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				k = k, already_do = already_do 
			};
		}
	}
	/// <summary>
	/// Like IncreaseStatus, but for one module picked at random by module_type.
	/// </summary>
	[Serializable]
	public class IncreaseStatus2 : Buff {
		public float k;
		public int module_type;
		bool already_do;
		public IncreaseStatus2() {

		}

		public override string get_name() {
			return (k >= 1 ? "Increase" : "Decrease") + " status";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("{0} {3} module status by {1:F2} ({2:F2}) percent on start", k >= 1 ? "Increase" : "Decrease", Mathf.Abs ((k - 1) * 100), Mathf.Abs ((k - 1) * strength * 100), module_type == Module_Type.BODY ? "hull" : module_type == Module_Type.TOWER ? "turret" : "barrel");
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			k = UnityEngine.Random.value * 2;
			module_type = UnityEngine.Random.Range (0, 3);
			rarity = k < 1 ? 5 : (int)Mathf.Round ( strength * (k/2) * 3);
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			switch (module_type) {
			case Module_Type.BODY: tank.body.status *= 1 + (k - 1) * strength;
				break;
			case Module_Type.TOWER: tank.tower.status *= 1 + (k - 1) * strength;
				break;
			case Module_Type.BARREL: tank.barrel.status *= 1 + (k - 1) * strength;
				break;
			}

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0} {2} module status by {1:F1}%", k >= 1 ? "Increase" : "Decrease", Mathf.Abs (k - 1) * strength * 100, module_type == Module_Type.BODY ? "hull" : module_type == Module_Type.TOWER ? "turret" : "barrel"), tank, 5);

		}

		public override object Clone() {
			return new IncreaseStatus2 () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				k = k, already_do = already_do , module_type = module_type
			};
		}
	}

	/// <summary>
	/// One-time chance to add a random item for one module to the inventory; the item is not
	/// equipped.
	/// </summary>
	[Serializable]
	public class GiveRandomClothes : Buff {
		public byte type;
		public float chance;
		bool already_do;
		public GiveRandomClothes() {

		}

		public override string get_name() {
			return "Give Random Item";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("At the start with a {1} ({2}) percent chance gives a random item on the {0}", type == 0 ? "hull" : type == 1 ? "turret" : "barrel", chance, Mathf.Round (chance*strength));
		}

		public override void initiate() {
			infinity = true;
			strength = UnityEngine.Random.value;
			type = (byte)UnityEngine.Random.Range (0, 3);
			chance = UnityEngine.Random.Range (0, 101);
			rarity = (int)Mathf.Round ( chance /100 * 3 * strength);
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			// Succeeds when a 0..100 roll is at most chance × strength: chance 50 at strength 0.5
			// gives 25 percent.
			if (UnityEngine.Random.value * 100 > chance * strength)
				return;

			var i = new Clothes ();
			i.Randomize (type);
			tank.inventory.Add (i);

			load_screeninfo.Make_BuffUse (get_name (), tank.inventory [tank.inventory.Length - 1].name, tank, 5);
		}

		public override object Clone() {
			return new GiveRandomClothes () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				type = type, already_do = already_do , chance = chance
			};
		}
	}

	/// <summary>
	/// On each hit, damages the attacker (k &gt; 0) or heals it (k ≤ 0) by k × strength ×
	/// healPoints on both top and bottom.
	/// </summary>
	[Serializable]
	public class ReturnDamage : Buff {
		public float k;
		public float healPoints;
		public bool up;
		bool already_do;

		/// <summary>
		/// Kept only for the message in gotHit; it is excluded from serialisation, so a saved buff
		/// does not carry it.
		/// </summary>
		[NonSerialized]
		Tank TankS;
		public ReturnDamage() {
		
		}

		public override string get_name() {
			return (k <= 0 ? "Heal" : "Strike") + " back";
		}

		public override string get_descr(Tank tank) {
			
			return string.Format ("{0} {3} enemies module status back by {1:F2} ({2:F2}) points while you get hit", k <= 0 ? "Heal" : "Strike", Mathf.Abs (k * healPoints), Mathf.Abs (k * strength * healPoints), up ? "top" : "bottom");
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			k = UnityEngine.Random.value * (UnityEngine.Random.value > .5 ? 1 : -1);
			healPoints = UnityEngine.Random.Range (1f, 100f);
			up = UnityEngine.Random.value > .5 ? true : false;
			rarity = k <= 0 ? 5 : (int)Mathf.Round (healPoints / 100 * 3 * strength);
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			// The flag keeps the handler from being subscribed more than once.
			tank.make_GotDamage += gotHit;

			TankS = tank;
		}

		/// <summary>
		/// t is the attacker passed by GotDamage. GotDamageFree raises no GotDamage event, so the
		/// attacker's own hit buffs do not answer back.
		/// </summary>
		public void gotHit(Tank t) {
			if (t.me == null)
				return;
			t.GotDamageFree (k * strength * healPoints, true);
			t.GotDamageFree (k * strength * healPoints, false);
			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0:F1} points", Mathf.Abs (k) * strength * healPoints), TankS, 5);
		}

		public override object Clone() {
			return new ReturnDamage () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				healPoints = healPoints, already_do = already_do , k = k, up = up
			};
		}
	}

	/// <summary>
	/// Sets the tank's scale once to strength, between 0.85 and 1.15, which replaces any earlier
	/// scale.
	/// </summary>
	[Serializable]
	public class ChangeSize : Buff {
		bool already_do;

		public ChangeSize() {

		}

		public override void initiate() {
			infinity = true;
			strength = UnityEngine.Random.Range (0.85f, 1.15f);
			rarity = 2;
		}

		public override string get_name() {
			return string.Format ("Make you {0}", strength > 1 ? "bigger" : "smaller");
		}

		public override string get_descr(Tank tank) {
			return string.Format ("Makes your tank {0:F2} percent in size", strength * 100);
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			tank.me.localScale = new Vector3 (strength, strength, 1);

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("Makes your tank {0:F1}% in size", strength * 100), tank, 5 );
		}

		public override object Clone() {
			return new ChangeSize () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				already_do = already_do
			};
		}
	}

	/// <summary>
	/// Recomputes derived properties once with one skill moved by round(k × strength) points.
	/// </summary>
	[Serializable]
	public class IncreaseStat : Buff {
		public int k;
		public int stat_num;
		bool already_do;

		public IncreaseStat() {

		}

		public override void initiate() {
			infinity = true;
			strength = UnityEngine.Random.value;
			k = UnityEngine.Random.Range (-10, 10);
			stat_num = UnityEngine.Random.Range (0, 6);
			rarity = k <= 0 ? 5 : (int)Mathf.Round (k / 10f * 3 * strength);
		}

		public override string get_name() {
			return string.Format ("{0} of parameter", k >= 0 ? "Increase" : "Decrease");
		}

		public override string get_descr(Tank tank) {
			return string.Format ("{0} the {3} parameter by {1} ({2}) points.\r\nDoes not work with similar buffs", k >= 0 ? "Increase" : "Decrease", Mathf.Abs (k), Mathf.Abs (Mathf.Round (k * strength)), (string)((object[])tank.pstats [stat_num]) [0]);
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			// PersonalStats is a struct, so t is a copy: tank.pstats keeps its values, and only
			// lProperty reflects the change. Any later UpdateProperty from tank.pstats undoes it.
			var t = tank.pstats;

			// Reads the current value through the indexer's {label, value} array. Example: value
			// 10, k 6, strength 0.5 gives 13.
			t [stat_num] = (int)((object[])tank.pstats [stat_num]) [1] + (int)Mathf.Round (k * strength);

			tank.lProperty.UpdateProperty (tank.stats, t);

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0} the {2} parameter by {1} points.\r\n", k >= 0 ? "Increase" : "Decrease", Mathf.Abs (Mathf.Round (k * strength)), (string)((object[])tank.pstats [stat_num]) [0]), tank, 5);
		}

		public override object Clone() {
			return new IncreaseStat () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				already_do = already_do, k = k, stat_num = stat_num
			};
		}
	}

	/// <summary>
	/// Tints one module sprite once with the stored RGBA values; alpha is between 0.5 and 1.
	/// </summary>
	[Serializable]
	public class ColorSet : Buff {
		public float[] col;
		public int module_num;
		bool already_do;

		public ColorSet() {

		}

		public override void initiate() {
			infinity = true;
			strength = 1;
			col = new float[]{ UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.Range (.5f, 1f) };
			module_num = UnityEngine.Random.Range (0, 3);
			rarity = 2;
		}

		public override string get_name() {
			return "Change Color";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("Changes color of {4} ({0:F1}, {1:F1}, {2:F1}, {3:F1})", col[0], col[1], col[2], col[3], ( module_num == 0 ? "hull" : (module_num == 1 ? "turret" : "barrel")));

		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			switch (module_num) {
			case 0:
				tank.body.current.color = new Color (col [0], col [1], col [2], col[3]);
				break;
			case 1:
				tank.tower.current.color = new Color (col [0], col [1], col [2], col[3]);
				break;
			case 2:
				tank.barrel.current.color = new Color (col [0], col [1], col [2], col[3]);
				break;
			}

			load_screeninfo.Make_BuffUse (get_name (), get_descr (tank), tank, 5);
		}

		public override object Clone() {
			// The col array reference is copied, so clones share one array.
			return new ColorSet () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				col = col, module_num = module_num
			};
		}
	}
	/// <summary>
	/// Adds extra souls directly whenever GiveSoul fires. Because GiveSoul is not called, the event
	/// is not raised again.
	/// </summary>
	[Serializable]
	public class IncreaseSouls : Buff {
		public float k;
		public float soulCount;
		bool already_do;

		[NonSerialized]
		Tank TankS;
		public IncreaseSouls() {

		}

		public override string get_name() {
			return (k >= 0 ? "Increase" : "Decrease") + " souls";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("{0} the flow of souls by {1:F2} ({2:F2}) percent", k >= 0 ? "Increase" : "Decrease", Mathf.Abs (k * soulCount), Mathf.Abs (k * strength * soulCount));
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			k = UnityEngine.Random.value * (UnityEngine.Random.value > .5 ? 1 : -1);
			soulCount = UnityEngine.Random.Range (1f, 100f);
			rarity = k <= 0 ? 5 : (int)Mathf.Round (soulCount / 100 * 3 * strength);
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotSouls += gotSouls;
		}

		public void gotSouls(float d) {
			// A gain of 100 with k 0.5, strength 0.4 and soulCount 20 adds 100 × 0.5 × 0.4 × 20 =
			// 400.
			float f = d * k * strength*soulCount;
			TankS.souls += f;

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0}{1:F1}", f > 0 ? "+" : "-", Mathf.Abs (f)), TankS, 4);
		}


		public override object Clone() {
			return new IncreaseSouls () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				soulCount = soulCount, already_do = already_do , k = k
			};
		}
	}

	/// <summary>
	/// Turns soul gains into damage (k ≥ 0) or healing (k &lt; 0) on top or bottom modules.
	/// </summary>
	[Serializable]
	public class HealSouls : Buff {
		public float k;
		public bool up;
		bool already_do;

		[NonSerialized]
		Tank TankS;
		public HealSouls() {

		}

		public override string get_name() {
			return (k >= 0 ? "Strike" : "Heal") + " by souls";
		}

		public override string get_descr(Tank tank) {
			return string.Format ("{0} when you get the souls\r\n on {3} modules {1:F2} ({2:F2}) percent {0}", k >= 0 ? "Strike" : "Heal", Mathf.Abs (k * 100), Mathf.Abs (k * strength * 100), up? "top" : "bottom");
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.Range (0f, .1f);
			k = UnityEngine.Random.value * (UnityEngine.Random.value > .5 ? 1 : -1);
			up = UnityEngine.Random.value > .5 ? true : false;
			rarity = k >= 0 ? 5 : (int)Mathf.Round (-k * 3 * (strength + .9f));
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotSouls += gotSouls;
		}

		public void gotSouls(float d) {
			// Strength is at most 0.1: a gain of 100 with k -0.5 and strength 0.05 gives -2.5, a
			// heal of 2.5.
			float f = d * k * strength;
			TankS.GotDamageFree (f, up);

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("{0}{1:F1}", f > 0 ? "+" : "-", Mathf.Abs (f)), TankS, 4);
		}

		public override object Clone() {
			return new HealSouls () { time = time, infinity = infinity, strength = strength, rarity = rarity,
				already_do = already_do, k = k, up = up
			};
		}
	}

	/// <summary>
	/// When hit, with probability strength, clears the reload so the next Fire can shoot at once.
	/// </summary>
	[Serializable]
	public class ResetReload : Buff {
		bool already_do;

		[NonSerialized]
		Tank TankS;

		public ResetReload() {

		}

		public override string get_name() {
			return "Reset Reload Time";
		}

		public override string get_descr(Tank tank) {
			return string.Format("Resets the recharge time if you are hit\r\nChance of triggering {0:F2} percent", strength*100);
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			rarity = (int)Mathf.Round(3 * Mathf.Pow(strength, 0.5f));
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotDamage += gotHit;
		}

		public void gotHit(Tank t) {
			if (UnityEngine.Random.value > strength)
				return;
			TankS.reloadTime = 0;

			load_screeninfo.Make_BuffUse (get_name (), string.Empty, TankS, 4);
		}


		public override object Clone() {
			return new ResetReload () { time = time, infinity = infinity, strength = strength, rarity = rarity };
		}
	}

	/// <summary>
	/// On each hit, gives the owner 500 × strength souls through GiveSoul (scaled and rounded) and
	/// takes the unscaled amount from the attacker.
	/// </summary>
	[Serializable]
	public class StealSouls : Buff {
		bool already_do;

		[NonSerialized]
		Tank TankS;

		public StealSouls() {

		}

		public override string get_name() {
			return "Stealing souls";
		}

		public override string get_descr(Tank tank) {
			return string.Format("Steals the souls of those who hit you {0:F2} souls", strength * 500);
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			rarity = (int)Mathf.Round(3 * Mathf.Pow(strength, 0.5f));
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotDamage += gotHit;
		}


		public void gotHit(Tank t) {
			float f = 500 * strength;
			TankS.GiveSoul (f);

			t.souls -= f;

			load_screeninfo.Make_BuffUse (get_name (), string.Format( "+{0:F1}", f), TankS, 4);
		}


		public override object Clone() {
			return new StealSouls () { time = time, infinity = infinity, strength = strength, rarity = rarity };
		}
	}

	/// <summary>
	/// Multiplies the physics mass once by 1 + strength; UpdateMass later sets the plain sum again.
	/// </summary>
	[Serializable]
	public class MassUp : Buff {
		bool already_do;
		public MassUp() {

		}

		public override string get_name() {
			return "Weight gain";
		}

		public override string get_descr(Tank tank) {
			return string.Format("Increases your weight by {0:F2} percent", strength * 100);
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			rarity = (int)Mathf.Round(3 * Mathf.Pow(strength, 4f));
		}

		public override void DO(Tank tank) {
			// With the flag the multiplier applies once, not every frame.
			if (already_do)
				return;
			already_do = true;

			tank.me.GetComponent<Rigidbody2D>().mass *= (1 + strength);

			load_screeninfo.Make_BuffUse (get_name (), string.Format ("+{0:F1}", 1 + strength), tank, 5);
		}


		public override object Clone() {
			return new MassUp () { time = time, infinity = infinity, strength = strength, rarity = rarity };
		}
	}

	/// <summary>
	/// When hit, with probability strength, fires shot_count free bottom shots (1 to 3) 0.2 s
	/// apart.
	/// </summary>
	[Serializable]
	public class HitReact : Buff {
		int shot_count;
		bool already_do;

		[NonSerialized]
		Tank TankS;

		public HitReact() {
			
		}

		public override string get_name() {
			return "Hit React";
		}

		public override string get_descr(Tank tank) {
			return string.Format("If you are hit, then with a {0:F2} percent chance you will shoot {1} times to hull", strength*100, shot_count);
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			shot_count = UnityEngine.Random.Range (1, 4);
			rarity = (int)Mathf.Round(3 * Mathf.Pow(strength, 0.5f) * (shot_count / 3f) );
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotDamage += gotHit;
		}

		void gotHit(Tank tank) {
			if (UnityEngine.Random.value > strength)
				return;


			TankS.mParent.StartCoroutine (Fire(TankS));

			load_screeninfo.Make_BuffUse (get_name (), string.Empty, TankS, 2);
		}

		/// <summary>
		/// Runs on the owner's host MonoBehaviour and skips the shot, though not the wait, once the
		/// tank is gone.
		/// </summary>
		private IEnumerator Fire(Tank t) {
			for (int i = 0; i < shot_count; i++) {
				if(t.me != null)
					t.FireFree (false);
				load_screeninfo.Make_BuffUse ("FIRE!", string.Empty, t, .3f);
				yield return new WaitForSeconds (.2f);
			}
		}

		public override object Clone() {
			return new HitReact () { time = time, infinity = infinity, strength = strength, rarity = rarity,shot_count = shot_count
			};
		}
	}

	/// <summary>
	/// When hit, with probability strength / 2, pushes the attacker backwards for a time.
	/// </summary>
	[Serializable]
	public class Fear : Buff {
		float seconds;
		bool already_do;

		[NonSerialized]
		Tank TankS;

		public Fear() {

		}

		public override string get_name() {
			return "Make Fear";
		}

		public override string get_descr(Tank tank) {
			return string.Format("With a {0:F2} percent chance makes enemies hit you to drive back within {1:F2} seconds", strength * 50, seconds);
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			seconds = UnityEngine.Random.Range (.8f, 15);
			rarity = (int)Mathf.Round(3 * Mathf.Pow(strength, 0.6f) * (seconds / 15 ));
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotDamage += gotHit;
		}

		/// <summary>
		/// tank is the attacker, so the coroutine runs on the attacker's host and moves the
		/// attacker.
		/// </summary>
		void gotHit(Tank tank) {
			if (UnityEngine.Random.value > strength/2)
				return;


			tank.mParent.StartCoroutine (DriveBack(tank));

			load_screeninfo.Make_BuffUse (get_name (), string.Format("{0:F1} sec.", seconds), TankS, 4);
		}

		/// <summary>
		/// Calls MoveTo(0, -1) once per frame until the time is used up: reverse at TankSpeed/5 per
		/// frame.
		/// </summary>
		private IEnumerator DriveBack(Tank t) {
			float tD = 0;
			while (tD < seconds) {
				tD += Time.deltaTime;
				if (t.me != null)
					t.MoveTo (new Vector2(0, -1));
				load_screeninfo.Make_BuffUse ("FEAR !", string.Empty, t, Time.deltaTime/2);
				yield return new WaitForEndOfFrame ();
			}
		}

		public override object Clone() {
			return new Fear () { time = time, infinity = infinity, strength = strength, rarity = rarity,seconds = seconds
			};
		}
	}

	/// <summary>
	/// Reacts to manual shots only, through GotShot, so shots fired by buffs cannot chain it.
	/// </summary>
	[Serializable]
	public class NextFire : Buff {
		bool up;
		bool already_do;

		[NonSerialized]
		Tank TankS;

		public NextFire() {

		}

		public override string get_name() {
			return "Re-shot";
		}

		public override string get_descr(Tank tank) {
			return string.Format("Chance {1:F2} percent to shoot at the {0} modules again with a manual shot", up ? "top" : "bottom", strength * 100);
		}

		public override void initiate() {
			time = 0;
			infinity = true;
			strength = UnityEngine.Random.value;
			rarity = (int)Mathf.Round(3 * Mathf.Pow(strength, 0.6f));
		}

		public override void DO(Tank tank) {
			if (already_do)
				return;
			already_do = true;

			TankS = tank;
			tank.make_GotShot += gotShot;
		}

		void gotShot(Tank tank) {
			if (UnityEngine.Random.value > strength)
				return;


			TankS.FireFree (up);

			load_screeninfo.Make_BuffUse (get_name (), string.Empty, TankS, 4);
		}

		public override object Clone() {
			return new NextFire () { time = time, infinity = infinity, strength = strength, rarity = rarity,up = up
			};
		}
	}

	/// <summary>
	/// One bullet in flight: its transform, current damage (Parry raises it), shooter, and whether
	/// it targets top or bottom modules.
	/// </summary>
	public class BulletData {
		public Transform t;
		public float damage;
		public Tank fromWho;
		public bool up;

		public bool die {
			get {
				return t == null || t.gameObject == null;
			}
		}
	}

	/// <summary>
	/// Every bullet currently flying, shared by all tanks; Parry scans it, and clearDeadBullets
	/// removes finished entries.
	/// </summary>
	private static List<BulletData> all_bullets = new List<BulletData>();
	private static UnityEngine.Object bullet;
	/// <summary>
	/// Loads the bullet prefab once and caches it; ResetObjs does not clear this cache.
	/// </summary>
	private static UnityEngine.Object get_bullet { 
		get {
			bullet = bullet == null ? Resources.Load ("ATTACK/bullet") : bullet;
			return bullet;
		} 
	}
	private static UnityEngine.Object _tank;
	private static UnityEngine.Object fireShot;
	private static UnityEngine.Object explode;
	private static UnityEngine.Object parry;

	private static NAME_ARCHIVE namearc;
	private static RARE_ARCHIVE rarearc;
	private static ScreenInfo screeninfo;

	public static string language = "EN";

	/// <summary>
	/// Creates the bullet facing dir, starts its flight on m, and spawns the muzzle flash and
	/// sound. The bullet is destroyed after 10 s if it hits nothing.
	/// </summary>
	public static void Shoot(Vector2 from, Vector2 dir, MonoBehaviour m, BulletData bd, LayerMask mask) {
		var g = MonoBehaviour.Instantiate (get_bullet) as GameObject;
		g.transform.position = from;
		g.transform.rotation = Quaternion.Euler(0,0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);

		bd.t = g.transform;
		m.StartCoroutine (bullet_fly (bd, mask));

		var f = get_fireShot;
		f.transform.position = from;
		f.transform.rotation = g.transform.rotation;

		var s = image_combiner.get_mainA.Get_FireObject();
		// z is set to -10 for the sound object only; the bullet and flash keep z 0.
		s.position = new Vector3(from.x, from.y, -10);
		foreach (var a in s.GetComponentsInChildren<AudioSource>())
			a.Play ();

		MonoBehaviour.Destroy (g, 10);
		MonoBehaviour.Destroy (f, 1);
		MonoBehaviour.Destroy (s.gameObject, 5);

	}

	/// <summary>
	/// Moves the bullet 6 units per second along its right axis and looks 0.1 ahead each step. The
	/// loop ends when the transform is gone, either after a hit or after the 10 s timer in Shoot.
	/// </summary>
	static IEnumerator bullet_fly(BulletData bd, LayerMask layer) {
	
		all_bullets.Add (bd);

		while (bd.t != null) {
			bd.t.transform.Translate (new Vector3 (6.0f * Time.deltaTime, 0, 0), Space.Self);
			// ~layer hits every layer except the one Shoot passed in.
			RaycastHit2D h = Physics2D.Raycast (bd.t.transform.position, bd.t.transform.right, .1f, ~layer);
			if (h.collider != null) {
			
				// Any collider whose parents hold a TankSaver counts as a tank hit; bd.up chooses
				// hull or top damage.
				if (h.collider.GetComponentInParent<TankSaver>()) {
					var t = h.collider.GetComponentInParent<TankSaver> ();
					t.TANK.GotDamage (bd, bd.up);
				}

				var explosion = get_explode;
				explosion.transform.position = h.point;
				// The explosion faces back along the bullet's path.
				explosion.transform.rotation = Quaternion.Euler (0, 0, Mathf.Atan2 (-bd.t.right.y, -bd.t.right.x) * Mathf.Rad2Deg);

				MonoBehaviour.Destroy (explosion, 1);
				// The destroy takes effect at the end of the frame, so the loop stops on a later
				// pass, when bd.t reads null.
				MonoBehaviour.Destroy (bd.t.gameObject);
			}
			yield return new WaitForFixedUpdate ();
		}
		clearDeadBullets();
	}

	/// <summary>
	/// RemoveAt inside the for loop skips the entry after each removal, so the outer loop repeats
	/// until a pass removes nothing.
	/// </summary>
	static void clearDeadBullets() {
	
		bool b = true;

		while (b) {
			b = false;
		
			for (int i = 0; i < all_bullets.Count; i++) {
			
				if (all_bullets [i].t != null)
					continue;

				all_bullets.RemoveAt (i);
				b = true;
			}
		}
	}

	/// <summary>
	/// Each load_ property loads its resource once and caches it; each get_ property creates a new
	/// instance on every read.
	/// </summary>
	private static UnityEngine.Object load_tank { get { _tank = _tank == null ? Resources.Load ("tank") : _tank; return _tank; } }

	public static Tank get_tank(MonoBehaviour m) {
		return new Tank (MonoBehaviour.Instantiate (load_tank) as GameObject, m);
	}

	private static UnityEngine.Object load_fireShot { get { fireShot = fireShot == null ? Resources.Load ("fireShot") : fireShot; return fireShot; } }

	public static GameObject get_fireShot {
		get {
			return MonoBehaviour.Instantiate (load_fireShot) as GameObject;
		}
	}

	private static UnityEngine.Object load_explode { get { explode = explode == null ? Resources.Load ("explode") : explode; return explode; } }

	public static GameObject get_explode {
		get {
			return MonoBehaviour.Instantiate (load_explode) as GameObject;
		}
	}

	private static UnityEngine.Object load_parry { get { parry = parry == null ? Resources.Load ("parry") : parry; return parry; } }

	public static GameObject get_parry {
		get {
			return MonoBehaviour.Instantiate (load_parry) as GameObject;
		}
	}

	/// <summary>
	/// The archive path includes language at the moment of the first load; ResetObjs clears it so a
	/// new language is read on the next access.
	/// </summary>
	public static NAME_ARCHIVE load_namearc {
		get {
			namearc = namearc == null ? (NAME_ARCHIVE)Resources.Load ("Archive/Name_"+language) : namearc;

			return namearc;
		}
	}

	public static RARE_ARCHIVE load_rarearc {
		get {
			rarearc = rarearc == null ? (RARE_ARCHIVE)Resources.Load ("Archive/MainRare") : rarearc;

			return rarearc;
		}
	}

	/// <summary>
	/// instantiate() runs once, right after the first load.
	/// </summary>
	public static ScreenInfo load_screeninfo {
		get {
			if (screeninfo == null) {
				screeninfo = (ScreenInfo)Resources.Load ("Archive/Screen_Info");
				screeninfo.instantiate ();
			}
			
			return screeninfo;
		}
	}

	/// <summary>
	/// Clears the cached resources so the next access loads them again. The bullet prefab and
	/// all_bullets are not reset.
	/// </summary>
	public static void ResetObjs() {
		_tank = null;
		fireShot = null;
		explode = null;
		parry = null;
		namearc = null;
		rarearc = null;
		screeninfo = null;
	
	}

}

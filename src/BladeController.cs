using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Vectrosity;

public class BladeController : MonoBehaviour {
	
	private MovementScript mMovement;
	private SkillController mSkillController;
	private Transform mUI;

	public bool player;
	private bool imune;
	private bool locked;
	public bool shielded;
	//Stats
	public int Attack;
	private int Stamina;
	private int Defense;
	public int Weight;
	private int Burst;
	public float health = 100;
	public int maxHealth = 100;
	public float energy = 30;
	public int maxEnergy = 100;
	public float imunityTime = 3f;
	public bool closeup;
	private bool canCloseup;
	private bool flipped;
	/// <summary>
	/// Static, so it is shared by every blade. It counts defeated enemies until it reaches
	/// GameManager.instance.Enemys and then resets to 0. A loss resets it too.
	/// </summary>
	private static int kills = 0;

	void Start() {
		// A scene object named "Blades" must exist when Start runs.
		transform.parent = GameObject.Find ("Blades").transform;
	}

	/// <summary>
	/// Canvas child 5 is the player's bars and child 6 the opponent's. In each, child 0 is health
	/// and child 1 is energy.
	/// </summary>
	public void Init() {
		GetComponent<Rigidbody>().isKinematic = false;
		mMovement = GetComponent<MovementScript>();
		mUI = GameObject.Find("Canvas").transform;
		mSkillController = Camera.main.GetComponent<SkillController>();
		if(player)
			mUI.GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = 1;
		else 
			if(GameInfo.gGameMode == GameInfo.GameMode.TRAINING)
			{
				StartCoroutine(AutoSkill());
				mUI.GetChild(6).GetChild(0).GetComponent<Image>().fillAmount = 1;
			}
			else
			{
				mUI.GetChild(6).GetChild(0).GetComponent<Image>().fillAmount = 1;
			}
		StartCoroutine(RefreshEnergy());
	}

	/// <summary>
	/// Sums the three parts with no base value, unlike the workshop display, which starts each stat
	/// at 1.
	/// </summary>
	public void SetStats(PartStats body, PartStats spinner, PartStats colliderPart)
	{
		//this is used to set the stats of the new or old AI
		Attack = body.Attack + spinner.Attack + colliderPart.Attack;
		Stamina = body.Stamina + spinner.Stamina + colliderPart.Stamina;
		Defense = body.Defense + spinner.Defense + colliderPart.Defense;
		Weight = body.Weight + spinner.Weight + colliderPart.Weight;
		Burst = body.Burst + spinner.Burst + colliderPart.Burst;
	}

	void OnCollisionEnter(Collision collision) {
		if(collision.collider.tag == "blade") 
		{//I have to apply the damage before the impact force
			ApplyDamage(collision);
			mMovement.ApplyImpactForceHalved(collision);
			HitParticle(collision.contacts[0].point);
		}
		else if(collision.collider.tag != "Respawn")
		{
			mMovement.ApplyImpactForce(collision);
			HitParticle(collision.contacts[0].point);
		}
		// "Respawn" colliders count as ground, while a "Respawn" trigger starts the flip check.
		if(collision.collider.tag == "Respawn")	
		{
			mMovement.onGround = true;
		}
		// Touching a "Finish" collider ends the fight as a loss for this blade.
		if(collision.collider.tag == "Finish")
		{
			EndGame(false);
			Debug.Log ("tt");
		}
	}

	void OnTriggerEnter(Collider c)
	{
		if(c.tag == "Respawn")
		{
			StartCoroutine(Flipped());
		}
	}

	void OnTriggerExit(Collider c)
	{
		if(c.tag == "Respawn")
		{
			flipped = false;
		}
	}

	void OnCollisionStay(Collision collision)
	{
		// locked is set once per blade contact. If the contact still holds after 1 s, the impact
		// force is applied again. Leaving the contact clears locked.
		if(!locked && collision.collider.tag == "blade")	
		{
			locked = true;
			StartCoroutine(LockedResolve());
		}
		else if (!mMovement.onGround && collision.collider.tag == "Respawn")
		{
			//check if the current movement has jumped, as colliderExit applies the physics operation quickly
			mMovement.onGround = true;
		}
	}

	public void ActivateShield()
	{
		//used to pass the info to the movement script and the blade controller
		shielded = true;
		StartCoroutine(ShieldReset());
	}


	/// <summary>
	/// If the blade is still inside the trigger after 0.75 s, the fight ends with inversed set to
	/// true.
	/// </summary>
	IEnumerator Flipped() 
	{
		flipped = true;
		yield return new WaitForSeconds(0.75f);
		if(flipped)
		{
			EndGame(true);
			Debug.Log ("ss");
		}
	}

	/// <summary>
	/// Fires every 10 s while energy is above 31. The loop ends once the game is paused.
	/// </summary>
	IEnumerator AutoSkill()
	{
		while (!GameManager.instance.pause) {
			yield return new WaitForSeconds(10f);
			if (energy > 31)
			{
				energy -= 31;
				Debug.Log("Shot");
				var posdiff = mSkillController.player.transform.position - transform.position;
				mSkillController.StartFireball(posdiff.normalized,transform);
			}
		}
	}

	IEnumerator ShieldReset()
	{
		yield return new WaitForSeconds(2f);
		shielded = false;
	}

	IEnumerator LockedResolve()
	{
		yield return new WaitForSeconds(1f);
		if(locked)
		{
			mMovement.ApplyImpactForceAgain();
			locked = false;
		}
	}

	//Regenerate a bit of energy every second.
	IEnumerator RefreshEnergy()
	{
		yield return new WaitForSeconds(1f);
		while(true)
		{
			yield return new WaitForSeconds(1f);
			// Energy grows by Burst each second, capped at maxEnergy (100). With the 0.012 factor the
			// bar is already full at about 84 energy.
			if (energy > maxEnergy) {
				energy = maxEnergy;
			}
			else{
				energy += Burst;
				if (energy > maxEnergy) {
					energy = maxEnergy;
				}

				if(player)
					mUI.GetChild(5).GetChild(1).GetComponent<Image>().fillAmount = energy * 0.012f;
				else
					mUI.GetChild(6).GetChild(1).GetComponent<Image>().fillAmount = energy * 0.012f;
			}
		}
		
	}


	void OnCollisionExit(Collision collision)
	{
		if(collision.collider.tag == "Respawn")	
		{
			mMovement.onGround = false;
		}
		if(collision.collider.tag == "blade")
		{
			locked = false;
		}
	}

	//**We need this to start the particle in coordination with the hit, and also set the particle on hit.
	public void HitParticle(Vector3 t)
	{
		mSkillController.SetHit(t);
	}

	private void ApplyDamage(Collision collision) //GET DAMAGED
	{
		if (!imune)
		{
		//speed is calculated by my current speed minus the enemy current speed (only the speed that can be increased)
			float speed = mMovement.speed - collision.transform.GetComponent<MovementScript>().speed;
            //calculate the new speed, in am amount that I am getting less speed (can be 0) and calculate de damage that is 
            //(speed - a random number between -1 , -5) + (attack of enemy -defense of player %this can be negative or 0).
            //the damage will be divided by half in case of a current attack.
			speed = Mathf.Clamp (speed*3, -15,0) - UnityEngine.Random.Range(1,6); 
		    // Damage is always negative. For example, a speed difference of -2 gives -6, minus a
		    // random 3 gives -9, and an enemy attack of 8 against a defence of 5 subtracts 3 more,
		    // so the call is SetHealth(-12). The range is -30 to -1.
		    SetHealth(Mathf.RoundToInt (speed) - Mathf.Clamp(collision.transform.GetComponent<BladeController>().Attack - Defense, 0, 10));
			// The close-up flag stays on for 2 s and cannot be triggered again for another 5 s.
			if(!closeup && !canCloseup)
			{
				closeup = true;
				canCloseup = true;
				StartCoroutine(ResetCloseUp());
			}
		}
	}

	IEnumerator ResetCloseUp()
	{
		yield return new WaitForSeconds(2f);
		closeup = false;
		yield return new WaitForSeconds(5f);
		canCloseup = false;
	}

	/// <summary>
	/// A shield halves the value. Non-player blades get an extra -1 on every call. SetHealth does
	/// not check imune; only ApplyDamage does.
	/// </summary>
	public void SetHealth(float value)
	{
		if(shielded)
		{
			health += value * 0.5f;
		}
		else if(!player)
		{
			health += value - 1;
		}
		else
		{
			health += value;
		}
		
		// 100 health fills the bar.
		if(player)
            mUI.GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = health * 0.01f;
		else
            mUI.GetChild(6).GetChild(0).GetComponent<Image>().fillAmount = health * 0.01f;
		if(health <= 0)
		{
            EndGame();
		}
		else
		{
			// Every call that leaves the blade alive starts immunity for imunityTime.
			imune = true;
			StartCoroutine(ResetImmunity());
		}
	}

	private IEnumerator ResetImmunity()
	{
		yield return new WaitForSeconds(imunityTime);
		imune = false;
	}

	/// <summary>
	/// Runs only while EndFight is false. For the player, inversed counts an enemy kill. For the
	/// AI, inversed means the player loses.
	/// </summary>
	private void EndGame(bool inversed = false) {
		//This will end the game, displaying the winning message
		//The kills var will be 3, only load the room if it's arena and this returns true.
		if(!GameManager.instance.EndFight)
		{
			Pause.state = 2;
			if(player)//if player has lost, display you lose
			{
				if(inversed)
				{
					kills ++;
					if(kills == GameManager.instance.Enemys)
					{
						kills = 0;
						showWin (true);
					}
				}
				else
				{
					showWin (false);
					mMovement.enabled = false;
					gameObject.SetActive(false);
				}
			}//if the AI has lost, it will be greater than 0, so finish the AI and load the room if the fight is arena mode.
			else 
			{

				if(inversed)
				{//set you lose

					showWin (false);
					mMovement.enabled = false;
					gameObject.SetActive(false);
				}
				else{
					kills ++;
					if(kills == GameManager.instance.Enemys)
					{
						kills = 0;
						showWin (true);
					}
					gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Canvas child 4 is the result panel. Its child 3 is shown on a win and child 2 on a loss. A
	/// win pays 150 coins and a loss pays 50.
	/// </summary>
	private void showWin(bool won) {
		//Pass to the function that shows the winning or losing messages
		GameManager.instance.EndFight = true;
		if(!GameManager.instance.noAds)
		{
			GameManager.instance.ShowIntertitial();
		}
		mUI.GetChild (4).gameObject.SetActive (true);
		if(won)
		{
			mUI.GetChild(4).GetChild(1).GetComponent<Text>().text = "You Win";
			mUI.GetChild(4).GetChild(3).gameObject.SetActive(true);
			mUI.GetChild(4).GetChild(2).gameObject.SetActive(false);
			if (GameManager.instance.arenaType) {
				GameManager.instance.nextFight = true;
				// The "Arena" streak grows with each arena win and is reset to 0 by an arena loss.
				PlayerPrefs.SetInt ("Arena", PlayerPrefs.GetInt ("Arena") + 1);
				PlayerPrefs.SetInt ("ArenaVictory", PlayerPrefs.GetInt ("ArenaVictory") + 1);
			} else {
				GameManager.instance.tournamentVictories++;
			}
			GameManager.instance.ChangeMoney(150);
		}
		else
		{
			mUI.GetChild (4).GetChild (2).gameObject.SetActive (true);
			mUI.GetChild(4).GetChild(3).gameObject.SetActive(false);
			if (GameManager.instance.arenaType) {
				GameManager.instance.nextFight = false;
				PlayerPrefs.SetInt ("Arena", 0);
			}
			mUI.GetChild(4).GetChild(1).GetComponent<Text>().text = "You Lose";
			kills = 0;
			GameManager.instance.ChangeMoney(50);
			if(!GameManager.instance.arenaType)//if it is a tournament
			{
				// A tournament loss sets the victory count to -1.
				GameManager.instance.tournamentVictories = -1;
			}
		}
	}
}

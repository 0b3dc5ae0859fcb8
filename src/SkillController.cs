/*
 * Runs the player's fireball, stun and shield skills, plus hit effects, by reusing fixed pools of
 * pre-made effect objects. Each pool has its own wrap-around index. Init, called by GameManager
 * after blades spawn, finds the player and enemy controllers under "Blades". FixedUpdate enables
 * each skill button only while player energy exceeds the skill's cost. The Switch handlers deduct
 * that cost and target the bot enemy or the object tagged "enemy". Outside bot mode they also send
 * the skill through PUNRaceManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillController : MonoBehaviour {

    public CustomStandaloneInputModule mModule;

    public ParticleSystem[] mHits;
    public Transform[] mFireball;
    public Transform[] mShield;
    public Transform[] mStun;

    /// <summary>
    /// Each pool index wraps to 0 at the pool's length. With three hit effects, for example, the
    /// fourth call reuses mHits[0] and restarts it.
    /// </summary>
    private int _hitCounter = 0;
    private int _fireCounter = 0;
    private int _stunCounter = 0;
    private int _shieldCounter = 0;

    public bool stunSelected;
    public bool fireSelected;

    public Button fireballButton;
    public Button stunButton;
    public Button shieldButton;

    public BladeController player;
    private BladeController enemy;

    public static SkillController Instance;

    void Awake() {
        Instance = this;
    }

    public void Init() {
        // Every non-player blade overwrites enemy, so with several enemies the last one enumerated
        // is kept.
        foreach (Transform t in GameObject.Find("Blades").transform) {
            if (t.GetComponent<BladeController>().player)
            {
                player = t.GetComponent<BladeController>();
            }
            else {
                enemy = t.GetComponent<BladeController>();
            }
        }
    }

    public void SetHit(Vector3 pos) {
        
        mHits[_hitCounter].transform.position = pos;
        mHits[_hitCounter].gameObject.SetActive(true);
        mHits[_hitCounter].Play();
        _hitCounter++;
        if (_hitCounter == mHits.Length) {
            _hitCounter = 0;
        }

    }

    public void StartFireball(Vector3 direction, Transform owner) {
        // The fireball starts 4 units from the owner along direction, which the callers normalise.
        // The owner's name is stored so the fireball knows who fired it.
        mFireball[_fireCounter].transform.position = owner.position + (direction * 4f);
        mFireball[_fireCounter].gameObject.SetActive(true);
        mFireball[_fireCounter].GetComponent<Fireball>().direction = direction;
        mFireball[_fireCounter].GetComponent<Fireball>().instancer = owner.name;
        mFireball[_fireCounter].GetChild(0).GetComponent<ParticleSystem>().Play();
        _fireCounter++;
        if (_fireCounter == mFireball.Length)
        {
            _fireCounter = 0;
        }

    }

    public void StartShield(Transform owner) {
        mShield[_shieldCounter].gameObject.SetActive(true);
        // The shield is parented to the owner and sits 1 unit above it, so it follows the blade.
        mShield[_shieldCounter].transform.parent = owner;
        owner.GetComponent<BladeController>().ActivateShield();
        mShield[_shieldCounter].transform.localPosition = new Vector3(0,1,0);
        mShield[_shieldCounter].GetComponent<ParticleSystem>().Play();
        _shieldCounter++;
        if (_shieldCounter == mShield.Length)
        {
            _shieldCounter = 0;
        }
    }

    public void StartStun(BladeController bC) {
        // Stun zeroes speed and velocity, and CallStunRecover is asked to undo it after 3 seconds.
        bC.GetComponent<MovementScript>().speed = 0;
        bC.GetComponent<MovementScript>().isStunned = true;
        bC.GetComponent<MovementScript>().CallStunRecover(3f);
        bC.GetComponent<MovementScript>().mRigidBody.velocity = Vector3.zero;
        mStun[_stunCounter].GetChild(0).gameObject.SetActive(true);
        mStun[_stunCounter].GetChild(0).GetComponent<ParticleSystem>().Play();
        mStun[_stunCounter].transform.parent = bC.transform;
        mStun[_stunCounter].transform.position = bC.transform.position;
        mStun[_stunCounter].gameObject.SetActive(true);
        _stunCounter++;
        if (_stunCounter == mStun.Length) {
            _stunCounter = 0;
        }
    }

    void FixedUpdate() {
        if (player != null) {
            // Thresholds are strict, so energy of exactly 30 still leaves the fireball button
            // disabled.
            if (player.energy > 30f)
            {
                fireballButton.interactable = true;
            }
            else {
                fireballButton.interactable = false;
            }

            if (player.energy > 50f)
            {
                stunButton.interactable = true;
            }
            else {
                stunButton.interactable = false;
            }
            if (player.energy > 20f)
            {
                shieldButton.interactable = true;
            }
            else {
                shieldButton.interactable = false;
            }
        }
    }

    public void SwitchStunUsage() {
        // Energy is deducted without a check here, so the button's interactable state set in
        // FixedUpdate is what keeps energy from going below the cost.
        player.energy -= 50f;
        if (GameInfo.gGameMode == GameInfo.GameMode.Bot)
        {
            StartStun(enemy);
        }
        else
        {
            var enemyBlade = GameObject.FindGameObjectWithTag("enemy");
            StartStun(enemyBlade.GetComponent<BladeController>());
            PUNRaceManager.instance.SendStun();
        }
    }

    public void SwitchFireUsage() {
        player.energy -= 30f;
        if (GameInfo.gGameMode == GameInfo.GameMode.Bot)
        {
            Vector3 direction = enemy.transform.position - player.transform.position;
            StartFireball(direction.normalized, player.transform);
        }
        else {
            var enemyBlade = GameObject.FindGameObjectWithTag("enemy");
            Vector3 direction = enemyBlade.transform.position - player.transform.position;
            StartFireball(direction.normalized, player.transform);
            PUNRaceManager.instance.SendFireball();
        }
    }

    public void SwitchShieldUsage() {
        Debug.Log(player.shielded);
        // No shield is started and no energy is spent while the player is already shielded.
        if (!player.shielded)
        {
            if (GameInfo.gGameMode == GameInfo.GameMode.Bot)
            {
                player.energy -= 20f;
                StartShield(player.transform);
            }
            else {
                player.energy -= 20f;
                StartShield(player.transform);
                PUNRaceManager.instance.SendShield();
            }
        }
    }
}

/*
 * Moves one blade by physics each fixed step: a player blade follows device tilt, while other
 * blades run timed pattern movements chosen at random and, after enough pattern changes, chase a
 * randomly picked other blade. Speed ramps toward maxSpeed through Velocity, and the shared jumps
 * counter times every pattern. Collision handlers push the blade away, cut speed and clear the
 * chase target, so the blade returns to patterns. Pausing zeroes velocity, and LateUpdate strips
 * tilt so only yaw rotation remains.
 */
using UnityEngine;
using System.Collections;

public class MovementScript : MonoBehaviour {
    public Rigidbody mRigidBody;
    private CharacterController mCharacterController;
    public BladeController mController;

    /// <summary>
    /// speed is the magnitude of the force applied each step; Velocity raises it toward maxSpeed
    /// and the impact handlers scale it down.
    /// </summary>
    public float speed, maxSpeed = 30, acceleration = 8;

    /// <summary>
    /// Step counter that times the pattern methods; they reset it after 330, and FreeStyleMovement
    /// picks a new pattern once it reaches 150.
    /// </summary>
    public int jumps;

    public bool onGround;

    public bool isStunned;

    /// <summary>
    /// Counts pattern picks; at 3 the blade stops running patterns and chases enemy, and the impact
    /// handlers reset it to 0.
    /// </summary>
    public int readyToSeek;

    public Transform enemy;

    /// <summary>
    /// Current pattern, 1 to 5 once picked; 0 forces a pick on the next step.
    /// </summary>
    private int state ;

    private float lastHeight;

    /// <summary>
    /// Push direction saved by the last ApplyImpactForceHalved, reused by ApplyImpactForceAgain.
    /// </summary>
    private Vector3 lastDir;

    // Use this for initialization
    void Start() {
        mController = GetComponent<BladeController>();
        mRigidBody  = GetComponent<Rigidbody>();
        mCharacterController = GetComponent<CharacterController>();
    }

    private void FixedUpdate()
    {
        if (!GameManager.instance.pause)
        {
            if (onGround && !isStunned)
            {
                // Only non-player blades use the patterns; the player path runs Velocity from
                // inside Controls.
                if (!mController.player)
                {
                    Velocity();
                    FreeStyleMovement();
                }
                else
                {
                    Controls();
                }
            }
            else
            {
                MagnetRotation();
            }
        }
        else
        {
            // While paused, the blade is held in place on every physics step.
            mRigidBody.velocity = Vector3.zero;
        }
    }

    private void Controls() {
        Vector3 dir = Vector3.zero;

        Velocity();

        // Tilt is doubled and then clamped, so a tilt of 0.5 on an axis already gives full input;
        // device y drives world z.
        dir.z = Mathf.Clamp(Input.acceleration.y * 2, -1, 1);
        dir.x = Mathf.Clamp(Input.acceleration.x * 2, -1, 1);
       

        // VelocityChange ignores mass, so each step adds up to speed to the velocity along each
        // axis.
        mRigidBody.AddForce(dir * speed, ForceMode.VelocityChange);
    }
    
    /// <summary>
    /// Only clears isStunned after value seconds; setting it is left to callers.
    /// </summary>
    public IEnumerator StunRecover(float value)
    {
        yield return new WaitForSeconds(value);

        isStunned = false;
    }

    public void CallStunRecover(float value)
    {
        StartCoroutine(StunRecover(value));
    }
    
    void LateUpdate() {
        Quaternion rot = transform.rotation;
        
        // Zeroing the x and z quaternion parts leaves only rotation about the y axis, so collision
        // tumbles are undone after each frame.
        rot[0] = 0;
        rot[2] = 0;

        transform.rotation = rot;
    }
    
    private void RadialMovement(bool inversed)
    {
        Vector3 dir = transform.forward * speed;

        // Constant yaw torque while pushing forward makes the blade circle; inversed pushes it
        // backward instead.
        mRigidBody.AddRelativeTorque(new Vector3(0, 60, 0) * Time.deltaTime);

        if (!inversed)
            mRigidBody.AddForce(dir, ForceMode.VelocityChange);
        else
            mRigidBody.AddForce(-dir, ForceMode.VelocityChange);

        jumps++;

        if (jumps >= 330)
            jumps = 0;


    }

    public void ApplyImpactForce(Collision c)
    {
        // Example: an impulse of (400, 80, -100) becomes (600, 1.5, -150) after the scaling, and
        // then x is clamped to 300.
        Vector3 v = c.impulse;

        v.y *= 0.0125f;
        v *= 1.5f;

        if (v.x != 0)
            v.x = Mathf.Clamp(v.x, -300f, 300f);

        if(v.z != 0)
            v.z = Mathf.Clamp(v.z, -300f, 300f);

        mRigidBody.AddForce(v, ForceMode.Impulse);

        // Each hit keeps 90 percent of speed, and Velocity ramps it back up.
        speed *= 0.9f;


    }

    public void ApplyImpactForceHalved(Collision c)
    {

        readyToSeek = 0;
        enemy = null;

        // The direction points from the first contact point to the blade, so the push is away from
        // the hit; y is halved to keep it flatter.
        Vector3 dir = (c.contacts[0].point - transform.position);
        dir = -dir.normalized;
        dir.y *= 0.5f;

        lastDir = dir;


        // Random.Range with ints excludes 10, so only a roll of 9 gives the strong push, one time
        // in ten; the default ForceMode.Force is used here.
        if (Random.Range(0,10) > 8)
     
            mRigidBody.AddForce(dir * 30000f);
        else
            mRigidBody.AddForce(dir * 14000f);
        
        speed *= 0.7f;
    }

    public void ApplyImpactForceAgain()
    {
        readyToSeek = 0;
        enemy = null;

        
        // lastDir is changed in place, so each repeat call quarters y again; before any
        // ApplyImpactForceHalved it is zero and no force results.
        lastDir.y *= 0.25f;

        mRigidBody.AddForce(lastDir * 12000f);

        speed *= 0.7f;

    }

    private void FlipFlopMovement(bool inversed)
    {

        // Phases by jumps: 0 to 74 go forward turning one way and 75 to 149 go forward turning the
        // other. At 150 speed drops to 90 percent. From 151 to 164 the blade coasts with no force
        // while jumps counts up twice per step. 165 to 314 repeat the legs backward, 315 slows
        // again, 316 to 329 coast, and then jumps returns to 1.
        Vector3 dir = Vector3.zero;

        if (jumps < 75)
        {

            dir = transform.forward * speed;

            mRigidBody.AddRelativeTorque(new Vector3(0, -150, 0) * Time.deltaTime);
        }
        else if (jumps < 150)
        {


            dir = transform.forward * speed;

            mRigidBody.AddRelativeTorque(new Vector3(0, 150, 0) * Time.deltaTime);
        }
        else if (jumps == 150)
        {
            speed *= 0.9f;
        }
        else if (jumps < 165)
        {
            jumps++;
        }
        else if (jumps < 240)
        {
            dir = -transform.forward * speed;

            mRigidBody.AddRelativeTorque(new Vector3(0, -150, 0) * Time.deltaTime);
        }
        else if (jumps < 315)
        {
            dir = -transform.forward * speed;

            mRigidBody.AddRelativeTorque(new Vector3(0, 150, 0) * Time.deltaTime);
        }
        else if (jumps == 315)
        {
            speed *= 0.9f;
        }
        else if (jumps < 330)
        {
            jumps++;
        }
        else
        {
            jumps = 0;
        }

        jumps++;

        if (!inversed)
            mRigidBody.AddForce(dir, ForceMode.VelocityChange);
        else
            mRigidBody.AddForce(-dir, ForceMode.VelocityChange);


    }

    private void PatrolMovement(bool inversed)
    {

        Vector3 dir = Vector3.zero;

        // Same phases as FlipFlopMovement, but the turn is a weaker torque applied only in the
        // first half of each leg.
        if (jumps < 75)
        {
            dir = transform.forward * speed;

            mRigidBody.AddRelativeTorque(new Vector3(0, -30, 0) * Time.deltaTime);
        }
        else if (jumps < 150)
        {


            dir = transform.forward * speed;
        }
        else if (jumps == 150)
        {
            speed *= 0.9f;
        }
        else if (jumps < 165)
        {
            jumps++;
        }
        else if (jumps < 240)
        {
            dir = -transform.forward * speed;

            mRigidBody.AddRelativeTorque(new Vector3(0, -30, 0) * Time.deltaTime);
        }
        else if (jumps < 315)
        {
            dir = -transform.forward * speed;
        }
        else if (jumps == 315)
        {
            speed *= 0.9f;
        }
        else if (jumps < 330)
        {
            jumps++;
        }
        else
        {
            jumps = 0;
        }

        jumps++;

        if (!inversed)
            mRigidBody.AddForce(dir, ForceMode.VelocityChange);
        else
            mRigidBody.AddForce(-dir, ForceMode.VelocityChange);

        
    }

    private void SeekEnemy()
    {

        // Requires enemy to be set; the caller skips it while FindEnemy has picked no other blade.
        Vector3 dir = (enemy.position - transform.position).normalized;

        Vector3 v = dir * speed;

        mRigidBody.AddForce(v, ForceMode.VelocityChange);

    }

    private void FindEnemy()
    {
        // Candidates are the children of the object named Blades.
        Transform blades = GameObject.Find("Blades").transform;

        int loop = 0;
        int rand = 0;

        // Up to 20 random picks; a pick of this blade is skipped, so enemy can stay null if every
        // pick lands on itself.
        while(enemy == null && loop != 20)
        {
            rand = Random.Range(0, blades.childCount);
            if(blades.GetChild(rand) != transform )
            {
                enemy = blades.GetChild(rand);
            }
            loop++;

        }
        


    }

    void FreeStyleMovement() {



        // Once jumps reaches 150, this runs every step, because only the movement methods advance
        // jumps; readyToSeek then climbs to 3 within a few steps and the chase starts.
        if (jumps >= 150 || state == 0)
        {
            state = Random.Range(1, 6);

            readyToSeek++;
        }

        if(readyToSeek >= 3)
        {
            if(enemy == null)
                FindEnemy();

            if(enemy != null)
                SeekEnemy();
        }
        else
        {
            if (state == 1)
            {
                RadialMovement(false);
            }
            else if (state == 2)
            {
                FlipFlopMovement(false);

            }
            else if (state == 3)
            {
                PatrolMovement(false);
            }
            else if (state == 4)
            {
                RadialMovement(true);
            }
            else if (state == 5)
            {
                FlipFlopMovement(true);

            }
            else if (state == 6)
            {
                PatrolMovement(true);
            }
        }



   }

    void Velocity() {

        // Example: a player with acceleration 8 and Weight 8 gains 8 * 1.75 - 0.8 = 13.2 per
        // second, about 0.26 per 0.02 s step; either way, speed is clamped at maxSpeed.
        if (speed < maxSpeed)
        {
            if (mController.player)
                speed += (acceleration * 1.75f - (mController.Weight * 0.1f)) * Time.deltaTime;
            else
                speed += (acceleration - (mController.Weight * 0.1f)) * Time.deltaTime;

            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
        }
        else if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }
    }


    void MagnetRotation()
    {
    }
}

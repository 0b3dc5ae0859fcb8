/*
 * Smooths copies of blades owned by other clients toward the pose their owner last sent; the owner
 * writes position then rotation, and readers take them in that same order.
 */
using UnityEngine;

public class NetworkCar : Photon.PunBehaviour
{

    private Vector3 correctPlayerPos;
    private Quaternion correctPlayerRot;
    private float updateTime;


	void Awake () {
	
	}
	
	public void FixedUpdate ()
    {
        if (!photonView.isMine)
        {
            // Moves 4 * deltaTime of the gap each step, about 8 percent at 0.02 s.
            transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 4f);

            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 4f);
        }
	}

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting) {
            //We own this player: send the others our data
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else {
            //Network player, receive data
            this.correctPlayerPos = (Vector3)stream.ReceiveNext();
            this.correctPlayerRot = (Quaternion)stream.ReceiveNext();
            updateTime = Time.time;
        }
    }
}

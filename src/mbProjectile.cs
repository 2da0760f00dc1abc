/*
 * Steers a projectile along the road one segment at a time. Setting currentSeg picks the following
 * segment and a random aim point on it; Move turns toward that point at rotationSpeed, advances at
 * moveSpeed, and within 50 units moves on to the next segment. It destroys itself after
 * maxLifeTime, on hitting a car (blowing that car up), or on meeting a pickup-layer object named
 * PacerBomb. Each instance registers in Main.projectiles, and its index there serves as its id for
 * position syncing.
 */
using System.Collections.Generic;
using UnityEngine;

public class mbProjectile : MonoBehaviour {
    bool isServer = true;

    public bool tryWithNet;

    public float moveSpeed, rotationSpeed, maxLifeTime;
    float timer;
    [HideInInspector]
    public GameObject parentCar;

    Vector3 target;
    mbRoadSeg nextSeg;
    public mbRoadSeg currentSeg {
        // Derived from nextSeg minus one, so reading it before any assignment throws on a null
        // nextSeg.
        get { return nextSeg.mRoad.GetSeg (nextSeg.mSegIdx - 1); }
        set {

            try {
                // Any exception here, such as a null value, destroys the projectile instead.
                nextSeg = value.mRoad.GetSeg (value.mSegIdx + 1);

                // pick a point to aim for
                float check = Random.Range (0, 100);
                // left edge
                if (check < 15f) {
                    target = nextSeg.mEdgeBlockL.transform.position;
                }
                // right edge
                else if (check < 30f) {
                    target = nextSeg.mEdgeBlockR.transform.position;
                }
                // road middle
                else {
                    target = nextSeg.mPos + nextSeg.mUp * 2f;
                }
            }catch{
                Destroy(gameObject);
            }
        }
    }
    
    public Vector3 syncPos;
    public Quaternion syncRotation;

    float lerpRate = 30f;
    
    void Awake () {
        Main.projectiles.Add ( this );
    }

    void FixedUpdate () {
        // Nothing moves until currentSeg has been assigned.
        if (nextSeg != null) {
            Move ();
            if (tryWithNet) {
                NetLink ();
            }
        }
    }
    void Update () {
        timer += Time.deltaTime;
        if (timer >= maxLifeTime) {
            Destroy (gameObject);
        }
    }

    void Move () {
        if (Vector3.Distance (transform.position, target) > 50.0f) {
            Vector3 directionToGo = target - transform.position;
            float maxRot = rotationSpeed * Time.deltaTime;
            Vector3 newDir = Vector3.RotateTowards (transform.forward, directionToGo, maxRot, 0.0F);
            transform.rotation = Quaternion.LookRotation (newDir);

            transform.position += transform.forward * moveSpeed * Time.deltaTime;

            // On its first move the projectile detaches from its parent and only then enables its
            // collider.
            if (transform.parent != null) {
                transform.parent = null;
                GetComponent<SphereCollider> ().enabled = true;
            }
        } else {
            // target reached, give it a new target
            FindNextSeg ();
        }
    }
    
    void FindNextSeg () {
        if (currentSeg != null) {
            currentSeg = currentSeg.mRoad.GetSeg (currentSeg.mSegIdx + 1);
        }
    }

    void OnTriggerEnter ( Collider col ) {
        int layer = col.gameObject.layer;

        if ( layer == Main.gCarsGroundedLayer || layer == Main.gCarsAirborneLayer ) {
            // The launching car is immune for the first second.
            if ( col.gameObject != parentCar || timer > 1f ) {
                try {
                    col.gameObject.GetComponent<mbRacer> ().BlowUp ();
                    Destroy ( gameObject );
                } catch { // err
                    Destroy ( gameObject );
                }
             
            }
        }

        if ( col.gameObject.layer == Main.gPickupLayer ) {
            // pacer bombs destroy eachother
            if ( col.name == "PacerBomb" ) {
                Destroy ( col.gameObject );
                Destroy ( gameObject );
            }
        }
    }

    void OnDestroy () {
        Main.projectiles.Remove ( this );
    }
   
    void NetLink () {
        if ( isServer ) {
            syncPos = transform.position;
            syncRotation = transform.rotation;
        } else {
            transform.position = Vector3.Lerp ( transform.position, syncPos, Time.deltaTime * lerpRate );
            transform.rotation = Quaternion.Lerp ( transform.rotation, syncRotation, Time.deltaTime * lerpRate );

            if ( tryWithNet ) {
                TransmitPosition (); // constantly update the position
            }
        }
    }

    void TransmitPosition () {
        // The projectile's index in Main.projectiles acts as its id.
        int projectileID = Main.projectiles.IndexOf ( this );
        CmdProvidePositionToServer ( projectileID, transform.position, transform.rotation );
    }

    void CmdProvidePositionToServer ( int projectileID, Vector3 pos, Quaternion rot ) {
        Main.projectiles[projectileID].syncPos = pos;
        Main.projectiles[projectileID].syncRotation = rot;
    }
}

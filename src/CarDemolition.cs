/*
 * Destroys a car when a faster car rams it. LateUpdate records each car's speed, and collisions
 * compare the two recorded speeds. The slower car explodes if the other car's forward axis points
 * at it within 45°. Exploding briefly ignores collisions between the pair, restores them a frame
 * later, and hands the car to CarDemolitionManager. A point is awarded when the rammer is the
 * player.
 */
using UnityEngine;
using System.Collections;

public class CarDemolition : MonoBehaviour {

    private CarDemolitionManager demoManager;
    public MeshCollider CarCollider { get; private set; }
    public Rigidbody Rb { get; private set; }
    public float PreviousSpeed { get; private set; }
    private float maxSpeed;
    BRIDAVEX.VehicleCameraController cameraController;

    void Start()
    {
        // Only the player's car passes a camera controller on to DestroyCar. Other cars pass null.
        if(this.CompareTag("Player"))
            cameraController = GameObject.Find("PlayerCamera").GetComponent<BRIDAVEX.VehicleCameraController>();
        CarCollider = transform.FindChild("car_collission").GetComponent<MeshCollider>();
        Rb = GetComponent<Rigidbody>();
        demoManager = (CarDemolitionManager)FindObjectOfType(typeof(CarDemolitionManager));
        maxSpeed = GetComponent<BRIDAVEX.VehicleController>().maxSpeedForward;
    }

    void LateUpdate()
    {
        // Recorded after physics has run, so the collision handler compares speeds from the
        // previous frame.
        PreviousSpeed = Rb.velocity.magnitude;
    }

    #region Collision Handling

    void Explode(Collision col)
    {
        CarDemolition otherDemo = col.gameObject.GetComponent<CarDemolition>();
        Physics.IgnoreCollision(CarCollider, otherDemo.CarCollider, true);
        StartCoroutine(EnableCollisionNextFrame(otherDemo));
    }

    /// <summary>
    /// Waits one frame before restoring collisions and re-enabling both colliders, then asks the
    /// manager to destroy this car at its current position.
    /// </summary>
    IEnumerator EnableCollisionNextFrame(CarDemolition demo)
    {
        yield return null;
        Physics.IgnoreCollision(CarCollider, demo.CarCollider, false);
        CarCollider.enabled = true;
        demo.CarCollider.enabled = true;
        demoManager.DestroyCar(gameObject, transform.position, cameraController);
    }

    void OnCollisionEnter(Collision col)
    {
        
        // Every layer-9 object must carry a CarDemolition, since its recorded speed is read
        // without a null check.
        if (col.gameObject.layer == 9) //Check if collision is between cars
        {
            float otherSpeed = col.gameObject.GetComponent<CarDemolition>().PreviousSpeed;
            // The comparison is strict, so with equal speeds neither car explodes.
            if (PreviousSpeed < otherSpeed)
            {   
                Vector3 dirFromOtherCar = transform.position - col.transform.position;

                // The angle is measured between the other car's forward axis and the direction
                // from it to this car. Under 45° means the other car was heading at this one.
                float angle = Vector3.Angle(dirFromOtherCar, col.transform.forward);

                if (angle < 45.0f)
                {
                    Explode(col);
                    if(col.gameObject.CompareTag("Player"))
                    {
                        SoundManager.instance.PlayPointGainSound();
                        Singleton<GameplayManager>.Instance.DemolitionPoints++;
                        GameGUIManager.instance.UpdateDemolitionKills();
                    }
                }
            }
        }
    }
    #endregion
}

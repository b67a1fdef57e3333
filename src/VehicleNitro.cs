/*
 * Pushes the rigidbody forward in its local space while a key is used. Impulse mode adds one
 * velocity change per press in Update. Acceleration mode adds acceleration on every physics step
 * while the key is held. Both push only below maxVelocity.
 */
using UnityEngine;

public class VehicleNitro : MonoBehaviour
{
    public enum Mode
    {
        Acceleration,
        Impulse
    }

    public Mode mode = Mode.Acceleration;

    Rigidbody m_rigidbody;

    public float value = 10f;
    public float maxVelocity = 50f;

    public KeyCode key = KeyCode.N;

    void OnEnable()
    {
        m_rigidbody = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (mode == Mode.Impulse)
        {
            // GetKeyDown is true for a single frame, so it is read in Update rather than
            // FixedUpdate.
            if (Input.GetKeyDown(key))
            {
                // The cap is checked before the push, so one push can go past it: at speed 45, a
                // push of 10 can reach 55.
                if (m_rigidbody.velocity.magnitude < maxVelocity)
                {
                    m_rigidbody.AddRelativeForce((Vector3.forward * value), ForceMode.VelocityChange);
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (mode == Mode.Acceleration)
        {
            if (Input.GetKey(key))
            {
               if (m_rigidbody.velocity.magnitude < maxVelocity)
                {
                    m_rigidbody.AddRelativeForce((Vector3.forward * value), ForceMode.Acceleration);
                }
            }
        }
    }
}

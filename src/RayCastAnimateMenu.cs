/*
 * Makes 3D menu items react to a left click by casting a ray from the main camera through the
 * cursor, up to 100 units, and checking the tag of the first hit. AnimatedMenu items, and
 * GameModeIcons while tournamentOptions is hidden, get the Animator trigger "Clicked". ComicsMenu
 * and ComicsMenu2 items are tilted and dropped with gravity.
 */
using UnityEngine;

public class RayCastAnimateMenu : MonoBehaviour
{
    Vector3 fwd;
    RaycastHit hit;
    Ray ray;
    Animator anim;

    Transform rayHit;

    public GameObject tournamentOptions;

    float removeRigidbodyTimer = 2.0f;

    void Update()
    {
        Clicked();
    }
    void Clicked()
    {
        if (Input.GetMouseButtonDown(0))
        {
            fwd = transform.TransformDirection(Vector3.forward);

            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit, 100.0f))
            {
                if (hit.transform.CompareTag("AnimatedMenu") || ((hit.transform.CompareTag("GameModeIcons") && !tournamentOptions.activeSelf)))
                {
                    rayHit = hit.transform;
                    rayHit.GetComponent<Animator>().SetTrigger("Clicked");
                }
                else if (hit.transform.CompareTag("ComicsMenu"))
                {
                    rayHit = hit.transform;
                    Rigidbody rgBdy = rayHit.GetComponent<Rigidbody>();

                    // Gravity already on marks an item as dropped, so each one falls at most once;
                    // the tilt takes x and y from this object and a random z from 20 to 29, since
                    // the int overload excludes 30.
                    if (!rgBdy.useGravity)
                    {
                        rayHit.transform.rotation = Quaternion.Euler(transform.eulerAngles.x,
                                                                     transform.eulerAngles.y,
                                                                     Random.Range(20, 30));
                        rgBdy.useGravity = true;
                    }
                }
                else if (hit.transform.CompareTag("ComicsMenu2"))
                {
                    rayHit = hit.transform;
                    Rigidbody rgBdy = rayHit.GetComponent<Rigidbody>();

                    if (!rgBdy.useGravity)
                    {
                        rayHit.transform.rotation = Quaternion.Euler(6, 79, 32);
                        rgBdy.isKinematic = false;
                        rgBdy.useGravity = true;
                    }
                }
            }
        }
    }
}

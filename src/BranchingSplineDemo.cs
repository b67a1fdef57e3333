/*
 * Drives an object along a branching spline. The up and down arrows move its parameter forward or
 * back at 10 units per second. At each junction, JunctionController picks the next path at random.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class BranchingSplineDemo : MonoBehaviour {

    public BranchingSpline                  bSpline;
    public BranchingSplineParameter         bParam = new BranchingSplineParameter();

    void Update() {
        if (Input.GetKey(KeyCode.UpArrow))
            bSpline.Advance(bParam, Time.deltaTime * 10, new BranchingSpline.BranchingController(JunctionController));
        if (Input.GetKey(KeyCode.DownArrow))
            bSpline.Advance(bParam, -Time.deltaTime * 10, new BranchingSpline.BranchingController(JunctionController));

        transform.position = bSpline.GetPosition(bParam);
    }

    BranchingSplinePath JunctionController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths) {
        // The integer overload of Random.Range excludes the upper bound, so the index stays
        // between 0 and Count−1.
        int randPathIndex = Random.Range(0, possiblePaths.Count);
        return possiblePaths[randPathIndex];
    }

}

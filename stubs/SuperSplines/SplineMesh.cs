// Stand-in for the SuperSplines toolkit's mesh generation: the components keep their settings;
// no mesh is built or rendered here.
using UnityEngine;

public class SplineMesh : MonoBehaviour
{
    public int segmentCount = 50;
}

public class SplineSineScaleModifier : MonoBehaviour
{
    public float offset;
    public float sinMultiplicator = 1;
}

public class SplineTwistModifier : MonoBehaviour
{
    public float twistOffset;
}

using UnityEngine;

[AddComponentMenu("")]
public class VectorArrayInterpolation : MonoBehaviour {

    public Vector3[] vectorData;
    public float lineResolution;
    public Transform animatedObject;

    private float parameter;

    // Update is called once per frame
    void Update () {
        // realtimeSinceStartup ignores timeScale, so the motion continues while the game is
        // paused.
        parameter = Mathf.PingPong( Time.realtimeSinceStartup, 1.0f );

        // Map the current parameter to the index of the proper start and end vector
        int startIndex = Mathf.FloorToInt( ( vectorData.Length - 1 ) * parameter );
        float delta = 1.0f / ( vectorData.Length - 1 );
        
        // Map the current parameter to the proper local parameter
        float localParameter = ( parameter - startIndex * delta ) / delta;

        SplineInterpolator interpolator = new HermiteInterpolator();

        Vector3 currentPoint = interpolator.InterpolateVector( localParameter, startIndex, false, vectorData, 0 );
        animatedObject.transform.position = currentPoint;
    }

    void OnDrawGizmos()
    {
        SplineInterpolator interpolator = new HermiteInterpolator();

        float resolution = 1.0f / lineResolution;
        for( int i = 0; i < vectorData.Length; i++ )
        {
            // Each segment is drawn as straight pieces of length 1/lineResolution; lineResolution
            // 10 gives steps of 0.1.
            for( float j = 0.0f; j <= 1.0f - resolution; j += resolution )
            {
                Vector3 v1 = interpolator.InterpolateVector( j, i, false, vectorData, 0 );
                Vector3 v2 = interpolator.InterpolateVector( j + resolution, i, false, vectorData, 0 );
                Gizmos.DrawLine( v1, v2 );
            }
        }
    }
}

namespace BRIDAVEX
{
    /// <summary>
    /// Settings object held by VehicleCameraController.smoothFollowSettings; nothing on it is read.
    /// </summary>
    [System.Serializable]
    public class CameraSmoothFollowSettings
    {
    }
}

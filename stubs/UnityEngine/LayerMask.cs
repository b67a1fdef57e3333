// Stand-in for the Unity engine: LayerMask and the layer name table (Unity's built-in layers; the host
// names project layers with EngineHost.SetLayerName, e.g. "Ramp").
namespace UnityEngine
{
    public struct LayerMask
    {
        internal static string[] names = new string[32];

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        // -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] == layerName) return i;
            return -1;
        }

        internal static void Reset()
        {
            names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        static LayerMask() { Reset(); }
    }
}

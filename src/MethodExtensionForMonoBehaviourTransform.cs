using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform
{
    /// <summary>
    /// Returns the existing T on the same GameObject, or adds a new one and returns it.
    /// </summary>
    public static T GetOrAddComponent<T> (this Component child) where T : Component {
 T result = child.GetComponent<T>();
 if (result == null) {
 result = child.gameObject.AddComponent<T>();
 }
 return result;
 }
}

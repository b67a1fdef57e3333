/*
 * Extends Component with GetOrAddComponent, which returns the GameObject's existing T or adds a
 * new one and returns it.
 */
using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform
{
    public static T GetOrAddComponent<T> (this Component component) where T : Component {
 T result = component.GetComponent<T>();
 if (result == null) {
 result = component.gameObject.AddComponent<T>();
 }
 return result;
 }
}

using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance is the T in the scene, or a new GameObject holding a new T.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                Object[] found = FindObjectsOfType(typeof(T));
                _instance = found.Length > 0 ? (T)found[0] : new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }
}

using UnityEngine;

/// <summary>
/// Base for scene singletons; Instance is looked up in the scene when not known yet or destroyed.
/// </summary>
public class SmartSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}

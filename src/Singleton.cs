using UnityEngine;

/// <summary>
/// One live T for the whole game: Instance finds the T in the scene or creates a GameObject named
/// after T with T added, kept across scene loads. A destroyed instance (Unity == null) is found or
/// created again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = SceneSingleton<T>.FindOrCreate(true);
			}
			return instance;
		}
	}
}

/// <summary>
/// One live T for the current scene: as Singleton, but its object is unloaded with the scene.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindOrCreate(false);
			}
			return instance;
		}
	}

	internal static T FindOrCreate(bool keepOnLoad)
	{
		T found = Object.FindObjectOfType<T>();
		if (found == null)
		{
			GameObject go = new GameObject(typeof(T).Name);
			if (keepOnLoad)
			{
				Object.DontDestroyOnLoad(go);
			}
			found = go.AddComponent<T>();
		}
		return found;
	}
}

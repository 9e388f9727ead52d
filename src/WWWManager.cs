using UnityEngine;

/// <summary>
/// A persistent host for coroutines started from static code such as UserManager.LogIn. It is
/// created once and survives scene loads.
/// </summary>
public class WWWManager : MonoBehaviour {

	public static WWWManager _main;

	/// <summary>
	/// Initialize this object (call from Splash)
	/// </summary>
	public static void Initialize()
	{
		//CREATE
		if (_main == null) {
			GameObject newGO = new GameObject ();
			newGO.name = "WWWManager";
			newGO.AddComponent<WWWManager> ();
			_main = newGO.GetComponent<WWWManager> ();
			// DontDestroyOnLoad on a component keeps its whole GameObject.
			DontDestroyOnLoad (_main);
		}
	}
}

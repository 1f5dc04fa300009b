using UnityEngine;

public class VersionSet : MonoBehaviour {

    private string ver = "1.0";
	// Use this for initialization
	void Start () {

        // Overwrites the "Ver" preference every time this component starts.
        PlayerPrefs.SetString("Ver", ver);
    }
}

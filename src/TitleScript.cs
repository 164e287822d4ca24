using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class TitleScript : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
        // Saved data is loaded as soon as the title scene starts.
        new SaveData().LoadData(null, 0);
    }
	
	// Update is called once per frame
	void Update () {

	}

    public void ClickStart() {
    }
}

/*
 * Quits the application 0.7 seconds after this component's Start runs.
 */
using UnityEngine;

public class AppQuit : MonoBehaviour{
	void Start(){

		Invoke("Quit", 0.7f);
	}
	void Quit(){
		Application.Quit();
	}
}

using UnityEngine;

public class ParticleSort : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Particles";
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

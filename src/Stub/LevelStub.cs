using UnityEngine;

// Stub so we can boot into the same scenes with the same resources/audio etc no matter where we start
namespace Stub
{
    public class LevelStub : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.anyKeyDown)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Tile");
            }
        }
    }
}

using UnityEngine;

// Lifetime for particle systems without a lifetime
public class Lifetime : MonoBehaviour
{
    private float killTime;
    public float lifeTime = 1f;

    void Start()
    {
        killTime = Time.time + lifeTime;
    }

    void Update()
    {
        if (Time.time >= killTime)
        {
            Destroy(gameObject);
        }
    }
}

/*
 * Animates an object by stepping one shared frame index every animTime seconds and applying it to
 * a MeshRenderer's material list, a SpriteRenderer's sprite list (on this object or a child), or
 * both. The first step is delayed by a random fraction of animTime.
 */
using UnityEngine;

public class SpriteController : MonoBehaviour {
    public Material[] frames;
    public Sprite[] sprites;
    private int index = 0;
    public float animTime = 0.5f;
    private float nextFrame;
    private MeshRenderer thisMesh;
    private SpriteRenderer thisSprite;

    // Start is called before the first frame update
    void Start() {
        index = 0;
        thisMesh = GetComponent<MeshRenderer>();
        if(thisMesh != null) {
            if(frames.Length <= 0) {
                Debug.LogError("No frames for mesh renderer");
            }
            thisMesh.material = frames[index];
        }
        thisSprite = GetComponent<SpriteRenderer>();
        if(thisSprite == null) {
            thisSprite = GetComponentInChildren<SpriteRenderer>();
        }
        if (thisSprite != null) {
            if (sprites.Length <= 0) {
                Debug.LogError("No frames for sprite renderer");
            }
            thisSprite.sprite = sprites[index];
            if(thisMesh != null) {
                if(frames.Length != sprites.Length)
                Debug.LogError("Sprite and Mesh frames don't match!");
            }
        }
        // The random start offset between 0 and animTime keeps instances created together from
        // switching frames in lockstep.
        nextFrame = Time.time + Random.Range(0.0f, animTime);
    }

    // Update is called once per frame
    void Update() {
        // At most one frame advances per Update, so a long stall does not skip frames. With both
        // renderers present, the index wraps at the shorter list, which is why mismatched lengths
        // are logged in Start.
        if(Time.time > nextFrame) {
            index++;
            if (thisMesh != null) {
                if (index >= frames.Length) {
                    index = 0;
                }
                thisMesh.material = frames[index];                
            }
            if (thisSprite != null) {
                if (index >= sprites.Length) {
                    index = 0;
                }
                thisSprite.sprite = sprites[index];
            }
            nextFrame = Time.time + animTime;
        }
    }

    /// <summary>
    /// Makes scale.x negative when flip is true and positive when false. It negates only when the
    /// sign differs, so repeated calls do not toggle the facing back.
    /// </summary>
    void FaceRight(bool flip) {
        Vector3 scale = transform.localScale;
        if ((flip && scale.x > 0.0f)||(!flip && scale.x < 0.0f)) {
            scale.x *= -1.0f; transform.localScale = scale;
        }
    }
}

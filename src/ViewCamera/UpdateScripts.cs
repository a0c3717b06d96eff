using UnityEngine;
using UnityEngine.UI;

namespace ViewCamera {
    public class CameraUpdate : MonoBehaviour {

    }
}

public class FPS : MonoBehaviour {
    private Text fpsText;
    // Start is called before the first frame update
    void Start() {
        fpsText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update() {
        fpsText.text = "FPS: " + (int)(1.0f / Time.deltaTime);
    }
}

public class FloatingText : MonoBehaviour {
    private float startTime, startScale;
    public float duration = 1.5f;
    public float vel = 0.25f;
    public float scaleUp = -0.5f;

    // Start is called before the first frame update
    void Start() {
        startTime = Time.time;
        startScale = transform.localScale.x;
        var pos = transform.position;
        pos.z = -10f;
        transform.position = pos;
    }

    // Update is called once per frame
    void Update() {
        if(Time.time - startTime >= duration) {
            Destroy(this.gameObject);
            return;
        }
        Vector3 pos = transform.position;
        pos.y += Time.deltaTime * vel;
        transform.position = pos;
        float timeRatio = (Time.time - startTime) / duration;
        Color color = GetComponentInChildren<Text>().color;
        color.a = Mathf.Clamp(2.0f * (1.0f - timeRatio), 0.0f, 1.0f);
        GetComponentInChildren<Text>().color = color;
        float lerp = startScale * (1 + (scaleUp * timeRatio));
        Vector3 scale = new Vector3(lerp, lerp, lerp);
        transform.localScale = scale;
    }

    public void SetText(string txt, Color col) {
        GetComponentInChildren<Text>().text = txt;
        GetComponentInChildren<Text>().color = col;
    }
}

public class LightFlicker : MonoBehaviour {
    public float mid, magA, magB, freqA, freqB;
    private Light thisLight;

    // Start is called before the first frame update
    void Start() {
        thisLight = GetComponent<Light>();
        if(thisLight == null) {
            Debug.LogError("No Light Found!");
        }
    }

    // Update is called once per frame
    void Update() {
        float flick = mid + (Mathf.Sin(freqA * Time.time) * magA) + (Mathf.Cos(freqB * Time.time) * magB);
        if(flick < 0.0f) {
            flick = 0.0f;
        }
        thisLight.intensity = flick;
    }
}

public class UICharge : MonoBehaviour {
    Image img;
    float targetCharge;
    const float rechargeRate = 2.5f;
    // Start is called before the first frame update
    void Start() {
        img = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update() {
        if(targetCharge > img.fillAmount) {
            img.fillAmount = Mathf.Clamp(img.fillAmount + (rechargeRate * Time.deltaTime), 0.0f, targetCharge);
        }
    }

    public void SetCharge(float newCharge) {
        newCharge = Mathf.Clamp(newCharge, 0.0f, 1.0f);
        if(img.fillAmount >= newCharge) {
            img.fillAmount = newCharge;
        }
        targetCharge = newCharge;
    }
}

public class UICursor : MonoBehaviour {
    public static UICursor instance = null;
    public Transform cursor;

    // Start is called before the first frame update
    void Start() {
        if(cursor == null) {
            Debug.LogError("No cursor defined!");
        }
    }

    // Update is called once per frame
    void Update() {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 mousePos = Game.World.TilePos(ray.origin);
        mousePos.z = -1;
        cursor.transform.position = mousePos;
    }

    public Vector3 GetCursorLoc() {
        if(cursor.gameObject.activeSelf) {
            return cursor.transform.position;            
        }
        return Vector3.zero;        
    }
}

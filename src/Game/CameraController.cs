/*
 * Keeps an orthographic camera trailing a target on the XY plane at a fixed depth, smoothing the
 * move each frame and zooming by scroll wheel between set bounds. A child transform copies the
 * camera's rotation once in Awake and then follows its position every frame. The first instance to
 * wake is shared through a static reference. Cursor positions come from a ray cast from the main
 * camera that hits only the "Cursor" layer.
 */
using UnityEngine;

namespace Game
{
    public class CameraController : MonoBehaviour
    {
        public Transform target;
        float zPos = -15f;
        int cursorLayerMask;

        public float minSize = 2f;
        public float maxSize = 5f;
        public float zoomMult = 2f;
        public float lerpTime;
        public Quaternion rot;
        private Transform targetListener;

        /// <summary>
        /// Only the first CameraController to wake sets this; later ones leave it unchanged.
        /// </summary>
        public static CameraController instance = null;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            if (target == null)
            {
                Debug.LogError("Camera Target is null!");
            }

            targetListener = transform.FindChild("TargetListener");

            if (targetListener == null)
            {
                Debug.LogError("Camera target listener not found!");
            }

            targetListener.transform.rotation = transform.rotation;
            transform.position = IdealPosition(target.position);

            cursorLayerMask = 1 << LayerMask.NameToLayer("Cursor");
        }

        Vector3 IdealPosition(Vector3 targetPos)
        {
            Vector3 pos = new Vector3(targetPos.x, targetPos.y, zPos);
            return pos;
        }


        void Update()
        {
            if (target == null)
            {
                Debug.Log("No player!");
                return;
            }

            Vector3 pos = IdealPosition(target.position);
            // curV is rebuilt from the full offset each frame rather than kept between frames, so
            // SmoothDamp starts from that velocity on every call.
            Vector3 curV = pos - transform.position;
            transform.position = Vector3.SmoothDamp(transform.position, pos, ref curV, lerpTime);

            targetListener.transform.position = transform.position;

            float scrollAxis = Input.GetAxis("Mouse ScrollWheel");
            float oSize = gameObject.GetComponent<Camera>().orthographicSize;
            // Example: size 3, scroll 0.1 and zoomMult 2 give 3.2, which is then clamped to the
            // range minSize to maxSize.
            oSize = Mathf.Clamp(oSize + scrollAxis * zoomMult, minSize, maxSize);
            gameObject.GetComponent<Camera>().orthographicSize = oSize;
        }

        public Vector3 GetCursorLoc(Vector3 mousePosition)
        {
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, cursorLayerMask))
            {
                return hit.point;
            }
            // Returns Vector3.zero when the ray hits nothing on the cursor layer.
            return Vector3.zero;

        }
    }
}

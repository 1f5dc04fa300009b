/*
 * Plays a decaying sine shake on the main camera. It moves the camera along x or y, or changes its
 * field of view, according to shakeType. Afterwards it restores the position and field of view
 * captured when the shake began.
 */
using UnityEngine;

public class CameraSpring : MonoBehaviour
{
    public float duration = 1.0f;
    //震动幅度
    public float shakeStrength = 0.2f;
    public float rate = 14;

    public ShakeType shakeType;

    private Camera cam;
    private bool isShakeCamera = false;
    private float speed;

    private Vector3 originPosition = Vector3.zero;
    private float originFieldOfView = 0;
    private float shakeTime = 0;

    // Use this for initialization
    void Start()
    {
        cam = GameData.cameraMain;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isShakeCamera)
        {
            return;
        }

        // shakeTime runs from 0 to 1 over duration seconds, and the offset is sin(rate * t) scaled
        // from shakeStrength down to 0; with rate 14 the camera swings about 14 / 2π ≈ 2.2 times.
        if (shakeTime < 1f && isShakeCamera)
        {
            switch (shakeType)
            {
                case ShakeType.Horizontal:
                    Vector3 v1 = new Vector3(Mathf.Sin(rate * shakeTime), 0, 0) * Mathf.Lerp(shakeStrength, 0, shakeTime);
                    cam.transform.position = this.originPosition + v1;
                    break;
                case ShakeType.Vertical:
                    Vector3 v2 = new Vector3(0, Mathf.Sin(rate * shakeTime), 0) * Mathf.Lerp(shakeStrength, 0, shakeTime);
                    cam.transform.position = this.originPosition + v2;
                    break;
                case ShakeType.ViewScale:
                    float f = Mathf.Sin(rate * shakeTime) * Mathf.Lerp(shakeStrength, 0, shakeTime);
                    cam.fieldOfView = this.originFieldOfView + f;
                    break;
                default:
                    break;
            }
            shakeTime += Time.deltaTime * speed;
        }
        else
        {
            // Both the position and the field of view are reset, whatever the shake type.
            cam.transform.position = this.originPosition;
            cam.fieldOfView = this.originFieldOfView;
            isShakeCamera = false;
        }
    }

    public void ShakeCamera()
    {
        cam = GameData.cameraMain;
        shakeTime = 0;
        // Scales the step so shakeTime reaches 1 after duration seconds, e.g. 0.5 seconds gives
        // speed 2.
        speed = 1 / duration;
        // A shake already running keeps its origin, so the displaced one is not taken.
        if (!isShakeCamera)
        {
            originPosition = cam.transform.position;
            originFieldOfView = cam.fieldOfView;
        }
        isShakeCamera = true;
    }
}

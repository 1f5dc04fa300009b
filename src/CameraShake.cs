using UnityEngine;

public enum ShakeType
{
    Horizontal,
    Vertical,
    ViewScale,
}

public class CameraShake : MonoBehaviour
{
    public float duration = 0.3f;
    public float amplitude = 2f;
    private float shakeTime;
    private float fps = 20;
    private float frameTime;
    private float shakeDelta = 0.005f;

    private Camera cam;
    private Vector3 startPosition = Vector3.zero;

    private bool isShakeCamera = false;

    void OnDisable()
    {
        // Zero is taken to mean no shake has recorded a start position, so nothing is restored.
        if (startPosition != Vector3.zero)
        {
            cam.rect = new Rect(0, 0, 1, 1);
            cam.transform.position = startPosition;
            isShakeCamera = false;
        }
    }

    void Start()
    {
        // Overrides the field initialisers; shakeDelta starts at zero so each shake grows from
        // rest.
        fps = 20;
        frameTime = 0.03f;
        shakeDelta = 0;
        cam = Camera.main;
    }

    void Update()
    {
        // While paused the viewport is reset and shakeTime does not advance.
        if (Time.timeScale == 0)
        {
            cam.rect = new Rect(0, 0, 1, 1);
            return;
        }

        if (isShakeCamera)
        {
            if (shakeTime > 0)
            {
                // sign is +1 during the first half of the duration and -1 after, so the jitter
                // grows and then shrinks, capped at 0.05.
                float sign = shakeTime - duration / 2;
                sign = sign / Mathf.Abs(sign);
                shakeDelta += 0.05f * Time.deltaTime * sign * amplitude;
                shakeDelta = shakeDelta > 0.05f ? 0.05f : shakeDelta;
                shakeTime -= Time.deltaTime;
                // The jitter moves at most fps times a second; frameTime counts the time since it
                // last moved.
                frameTime += Time.deltaTime;
                if (frameTime >= 1 / fps)
                {
                    frameTime = 0;
                    cam.transform.position = new Vector3(startPosition.x + shakeDelta * (-1 + 2 * Random.value),
                                                  startPosition.y + shakeDelta * (-1 + 2 * Random.value), startPosition.z);
                }
            }
            else
            {
                cam.rect = new Rect(0, 0, 1, 1);
                cam.transform.position = startPosition;
                isShakeCamera = false;
            }

        }
    }

    public void ShakeCamera()
    {
        // A shake already running keeps its rest position, so the jittered one is not taken.
        if (!isShakeCamera)
            startPosition = cam.transform.position;
        isShakeCamera = true;
        shakeTime = duration;
    }

    /// <summary>
    /// Switches cam to the UI camera for later shakes and returns it to a fixed (0,0,-20) instead
    /// of reading its position.
    /// </summary>
    public void ShakeUICamera(float fps, float amplitude)
    {
        cam = UICamera.mainCamera;
        isShakeCamera = true;
        shakeTime = duration;
        this.amplitude = amplitude;
        this.fps = fps;
        startPosition = new Vector3(0, 0, -20);
    }
}

/*
 * Each LateUpdate projects two world-space markers through the source camera and sets this
 * camera's normalized viewport rect to the box between them, with the orthographic size scaled by
 * the rect's height. The camera is disabled while the top-left marker is inactive, and nothing
 * changes while either marker is unassigned.
 */
using UnityEngine;

/// <summary>
/// Attach to cameras that you want to act as viewports.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour {
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private Camera mCam;

	void Start () {
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null) {
			if (topLeft.gameObject.activeInHierarchy) {
				Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// Screen y points up, so the rect's bottom comes from the bottom-right marker. For
				// example, tl=(100,500) and br=(300,200) on an 800x600 screen give the rect
				// (0.125, 0.333, 0.25, 0.5) and a size of fullSize*0.5.
				Rect rect = new Rect(tl.x/Screen.width, br.y/Screen.height, (br.x - tl.x)/Screen.width, (tl.y - br.y)/Screen.height);
				float size = fullSize * rect.height;
				
				if (rect != mCam.rect) mCam.rect = rect;
				if (mCam.orthographicSize != size) mCam.orthographicSize = size;
				mCam.enabled = true;
			}
			else {
				mCam.enabled = false;
			}
		}
	}
}

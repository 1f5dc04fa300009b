using UnityEngine;

/// <summary>
/// Flies its object from posA/rotA to PosB/rotB (world position, Euler angles) over moveTime
/// seconds while enabled; End stops it at B.
/// </summary>
public class SpawnFireBall : MonoBehaviour
{
	public Vector3 posA;
	public Vector3 PosB;
	public Vector3 rotA;
	public Vector3 rotB;
	public float moveTime = 3f;

	private float elapsed;

	private void OnEnable()
	{
		elapsed = 0f;
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / moveTime);
		base.transform.position = Vector3.Lerp(posA, PosB, t);
		base.transform.eulerAngles = Vector3.Lerp(rotA, rotB, t);
		if (t >= 1f)
		{
			End();
		}
	}

	public void End()
	{
		base.transform.position = PosB;
		base.transform.eulerAngles = rotB;
		base.enabled = false;
	}
}

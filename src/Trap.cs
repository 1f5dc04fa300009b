/*
 * Init turns its object into a stationary trap at pos. It adds a trigger sphere sized by the
 * skill's targetRadius and a kinematic, gravity-free Rigidbody, which Unity needs for trigger
 * events. It also plays the skill's catchEffect at pos.
 */
using UnityEngine;
using SimpleJson;

public class Trap : MonoBehaviour {
	private void Init(int skillId, Vector3 pos)
	{
		this.transform.position = pos;
		SphereCollider coll = gameObject.AddComponent<SphereCollider>();
		Rigidbody body = gameObject.AddComponent<Rigidbody>();
		float radius = StaticDataManager.Instance.GetFloat("Skill", skillId, "targetRadius");
		string effect = StaticDataManager.Instance.GetString("Skill", skillId, "catchEffect");
		coll.radius = radius;
		coll.isTrigger = true;
		SceneSingleton<EffectManager>.Instance.PlayEffect(effect, pos);
		body.isKinematic = true;
		body.useGravity = false;

	}
}

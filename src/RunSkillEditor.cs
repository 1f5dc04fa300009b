using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skill editor's object "SkillEditor": dests are the targets picked for the next cast.
/// </summary>
public class RunSkillEditor : MonoBehaviour
{
	public List<GameObject> dests = new List<GameObject>();

	/// <summary>
	/// The units among the picked targets, leaving out the caster itself.
	/// </summary>
	public List<Entity> GetDests(GameObject caster)
	{
		List<Entity> list = new List<Entity>();
		for (int i = 0; i < dests.Count; i++)
		{
			if (dests[i] == null || dests[i] == caster)
			{
				continue;
			}
			Entity entity = dests[i].GetComponent<Entity>();
			if (entity != null)
			{
				list.Add(entity);
			}
		}
		return list;
	}
}

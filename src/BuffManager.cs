/*
 * Holds every Buff created through AddBuff and, each frame, updates each one and drops those that
 * have expired and are not limitless.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffManager : SceneSingleton<BuffManager> {
	List<Buff> buffList;

	public BuffManager() {
	}

	void Awake() {
		buffList = new List<Buff>();
	}

	public void AddBuff(int buffId, Entity src, Entity dest, Skill s) {
		Buff b = new Buff();
        b.Init(buffId, s.skillData.skillLv, src, dest, s);
		buffList.Add(b);
	}

	public void RemoveBuff(Buff b) {
		buffList.Remove(b);
	}

	void Update() {
		int i = 0;
		while (i < buffList.Count) {
			Buff buff = buffList[i];
			buff.Update();
			// 销毁刷新
			if (buff.lifeTime < 0 && !buff.limitless) {
				// Removing at i without advancing lets the next buff shift into this slot, and
				// Release then detaches it from dest.
				buffList.RemoveAt(i);
				buff.Release();
			} else {
				i++;
			}
		}
	}
}

/*
 * Drives a unit's Animation component from two inputs: a base state string set by SyncState and a
 * list of status effects set by SyncSpacialState. aniTime is a shared countdown. One-shot plays
 * set it to the clip length, effects set it very high, and Update lowers it each frame and clamps
 * it at 0. Only when aniTime sits at exactly 0 do the per-state helpers start that state's looping
 * clip, so a one-shot finishes before the base pose returns. curAniName lets DoAnimationLoop skip
 * restarting a clip that is already running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityAnimation : MonoBehaviour
{
	public float aniTime;

	public bool isWorld;

	private string preAniName = string.Empty;

	private string curAniName = string.Empty;

	private string nexAniName = string.Empty;

	public Animation aniCom;

	private bool isDeath;

	private List<string> spacialStateList = new List<string>();

	private string state = string.Empty;

	private Vector3 playPosition = Vector3.zero;

	private Quaternion playRotation = new Quaternion(0f, 0f, 0f, 1f);

	private void Start()
	{
		this.InitComponent();
	}

	/// <summary>
	/// Finds the Animation on the child named "Model" once and reuses the cached reference. Every
	/// play method calls this first, so they work even before Start has run.
	/// </summary>
	private void InitComponent()
	{
		if (this.aniCom != null)
		{
			return;
		}
		this.aniCom = base.transform.Find("Model").GetComponent<Animation>();
	}

	public void SyncState(string s)
	{
		bool firstSync = false;
		// An empty state marks the first sync, which runs Update at once so the unit gets a pose
		// without waiting a frame.
		if (this.state == string.Empty)
		{
			firstSync = true;
		}
		this.state = s;
		// Clearing the name makes the next DoAnimationLoop restart the clip even when the new
		// state uses the same one, for example Move followed by March, which both use Walk.
		this.curAniName = string.Empty;
		if (firstSync)
		{
			this.Update();
		}
	}

	/// <summary>
	/// Compares the old and new status lists: removedStates collects removed effects and addedStates
	/// collects added ones. Removals run before additions, so a list that swaps one effect for another still
	/// ends in the new effect's pose.
	/// </summary>
	public void SyncSpacialState(List<string> newList)
	{
		List<string> addedStates = new List<string>();
		List<string> removedStates = new List<string>();
		for (int i = 0; i < this.spacialStateList.Count; i++)
		{
			if (!newList.Contains(this.spacialStateList[i]))
			{
				removedStates.Add(this.spacialStateList[i]);
			}
		}
		for (int j = 0; j < newList.Count; j++)
		{
			if (!this.spacialStateList.Contains(newList[j]))
			{
				addedStates.Add(newList[j]);
			}
		}
		this.spacialStateList.Clear();
		for (int k = 0; k < newList.Count; k++)
		{
			this.spacialStateList.Add(newList[k]);
		}
		for (int l = 0; l < removedStates.Count; l++)
		{
			if (removedStates[l] == "Dizzy")
			{
				// Stops only if Dizzy is still playing, so a later one-shot such as Dead is not
				// cut off. Clearing curAniName and aniTime hands control back to the state loop on
				// the next Update.
				if (this.curAniName == "Dizzy")
				{
					this.aniCom.Stop();
				}
				this.curAniName = string.Empty;
				this.aniTime = 0f;
			}
			else if (removedStates[l] == "StoneGaze")
			{
				foreach (AnimationState animationState in this.aniCom)
				{
					animationState.speed = 1f;
				}
				this.aniTime = 0f;
			}
		}
		for (int m = 0; m < addedStates.Count; m++)
		{
			if (addedStates[m] == "Dizzy")
			{
				// A dead unit keeps its death pose. 999999 keeps aniTime above 0, so the state
				// loop won't replace the Dizzy pose until the effect is removed.
				if (!this.isDeath)
				{
					this.DoAnimationOnce("Dizzy");
					this.aniTime = 999999f;
				}
			}
			else if (addedStates[m] == "StoneGaze")
			{
				// StoneGaze freezes every clip in place at speed 0 and blocks the state loop the
				// same way Dizzy does.
				foreach (AnimationState animationState in this.aniCom)
				{
					animationState.speed = 0f;
				}
				this.aniTime = 999999f;
			}
		}
	}

	public float GetAnimationLength(string aniName)
	{
		AnimationClip clip = this.aniCom.GetClip(aniName);
		// A missing clip gives 0, so callers can add the result to timers without checking.
		if (clip != null)
		{
			return clip.length;
		}
		return 0f;
	}

	public void DoAnimation(string aniName)
	{
		this.InitComponent();
		AnimationClip clip = this.aniCom.GetClip(aniName);
		// A name with no clip, such as Dizzy or Transformer, goes to DoAnimationOnce, which plays
		// its stand-in clip or nothing.
		if (clip == null || !clip.isLooping)
		{
			this.DoAnimationOnce(aniName);
		}
		else
		{
			this.DoAnimationLoop(aniName);
		}
	}

	public float DoAnimationOnce(string aniName)
	{
		this.InitComponent();
		string clipName = aniName;
		// Dizzy and Transformer play the Idle clip, but curAniName keeps the requested name, which
		// is the name SyncSpacialState compares against "Dizzy".
		if (aniName == "Dizzy" || aniName == "Transformer")
		{
			clipName = "Idle";
		}
		AnimationClip clip = this.aniCom.GetClip(clipName);
		if (clip != null)
		{
			this.playPosition = base.transform.localPosition;
			this.playRotation = base.transform.localRotation;
			this.aniCom.Stop();
			this.aniCom.Play(clipName);
			// Only Dead marks the unit dead, and that stops a later Dizzy from playing.
			if (clipName == "Dead")
			{
				this.isDeath = true;
			}
			// The clip length becomes the countdown. A 1.2 s Attack keeps the state loop away for
			// 1.2 s, and then an "Attack" state switches to looping Idle.
			this.aniTime = clip.length;
			this.curAniName = aniName;
			return this.aniTime;
		}
		return 0f;
	}

	public float DoAnimationOnceAndStop(string aniName)
	{
		this.InitComponent();
		string clipName = aniName;
		if (aniName == "Dizzy" || aniName == "Transformer")
		{
			clipName = "Idle";
		}
		AnimationClip clip = this.aniCom.GetClip(clipName);
		if (clip != null)
		{
			this.playPosition = base.transform.localPosition;
			this.playRotation = base.transform.localRotation;
			this.aniCom.Stop();
			this.aniCom.Play(clipName);
			// Holds the clip with a large countdown instead of its length, so the state loop does
			// not take over. Unlike DoAnimationOnce, a Dead clip here does not set isDeath.
			this.aniTime = 99999f;
			this.curAniName = aniName;
			return this.aniTime;
		}
		return 0f;
	}

	public void DoAnimationLoop(string aniName)
	{
		this.InitComponent();
		// This runs every frame while aniTime is 0, so the early return keeps the looping clip
		// from restarting each frame.
		if (aniName == this.curAniName)
		{
			return;
		}
		AnimationClip clip = this.aniCom.GetClip(aniName);
		if (clip != null)
		{
			this.playPosition = base.transform.localPosition;
			this.playRotation = base.transform.localRotation;
			this.aniCom.Stop();
			this.aniCom.Play(aniName);
			// A looping clip leaves the countdown at 0, so the state loop keeps control.
			this.aniTime = 0f;
			this.curAniName = aniName;
		}
	}

	private void UpdateReadyAnimation()
	{
		if (this.state != "Ready")
		{
			return;
		}
		// The exact 0 test works because Update clamps aniTime to 0 once it runs out.
		if (this.aniTime == 0f)
		{
			this.DoAnimationLoop("Stand");
		}
	}

	private void UpdateMoveAnimation()
	{
		if (this.state != "Move")
		{
			return;
		}
		if (this.aniTime == 0f)
		{
			this.DoAnimationLoop("Walk");
		}
	}

	private void UpdateMarchAnimation()
	{
		if (this.state != "March")
		{
			return;
		}
		if (this.aniTime == 0f)
		{
			this.DoAnimationLoop("Walk");
		}
	}

	private void UpdateAttackAnimation()
	{
		if (this.state != "Attack")
		{
			return;
		}
		if (this.aniTime == 0f)
		{
			this.DoAnimationLoop("Idle");
		}
	}

	private void UpdateWinAnimation()
	{
		if (this.state != "Win")
		{
			return;
		}
		if (this.aniTime == 0f)
		{
			this.DoAnimationLoop("Win");
		}
	}

	private void Update()
	{
		this.aniTime -= Time.deltaTime;
		if (this.aniTime <= 0f)
		{
			this.aniTime = 0f;
		}
		// World units cycle on their own. When the countdown ends they cross-fade to Attack and
		// wait worldBossMoveTime plus the Attack length, and until then they fade to Idle whenever
		// Attack isn't playing.
		if (this.isWorld && !this.aniCom.IsPlaying("Attack"))
		{
			if (this.aniTime <= 0f)
			{
				this.aniCom.CrossFade("Attack");
				this.aniTime = Singleton<StaticDataManager>.Instance.GetInt(new object[]
				{
					"GameParams",
					"worldBossMoveTime"
				}) + this.GetAnimationLength("Attack");
			}
			else
			{
				this.aniCom.CrossFade("Idle");
			}
		}
		// While Whirlwind is active the state loop is skipped and the current clip is left
		// untouched.
		if (this.spacialStateList.Contains("Whirlwind"))
		{
			return;
		}
		// At most one helper acts, because each checks a different state value.
		this.UpdateMarchAnimation();
		this.UpdateReadyAnimation();
		this.UpdateMoveAnimation();
		this.UpdateAttackAnimation();
		this.UpdateWinAnimation();
	}
}

/*
 * Keeps a particle, line or plain renderer drawn just in front of, or behind, a chosen UI widget
 * by copying that widget's draw-call render queue onto its materials in LateUpdate. Start finds
 * the owning panel by walking up the parents and registers with it, and OnDestroy unregisters.
 * Under a clipping panel, non-character objects get their own material built from a clip shader,
 * while characters switch their material's shader. OnWillRenderObject then feeds the panel's clip
 * range and softness to that material each frame.
 */
using System;
using UnityEngine;

public class UISortBehavior : MonoBehaviour
{
	public UIPanel panel;
	public UIWidget widgetInFrontOfMe;
	public bool alwaysUpdate;
	private bool m_updated;
	private bool m_isCharacter;

	public bool AddQueue = true;

	private Transform m_panelTransform;

	[NonSerialized]
	private Renderer m_renderer;

	private Material dyMat;
	private Shader dyShader;

	private void Awake()
	{
		if (GetComponent<ParticleSystem>() != null)
		{
			this.m_renderer = GetComponent<ParticleSystemRenderer>();
		}
		else if (GetComponent<LineRenderer>() != null)
		{
			this.m_renderer = GetComponent<LineRenderer>();
		}
		else
		{
			this.m_renderer = GetComponent<Renderer>();
		}
		if (GetComponent<Engine.Character>())
		{
			m_isCharacter = true;
		}
		else
		{
			dyShader = Shader.Find("Hidden/Unlit/Partical Add 1");
		}
	}

	public void initPanel(UIPanel p)
	{
		panel = p;
		m_panelTransform = p.transform;
	}

	public void SetFrontWidget(object[] p)
	{
		this.widgetInFrontOfMe = (UIWidget)p[0];
	}

	private void Start()
	{
		if (this.panel == null)
		{
			this.panel = this.FindPanel();
		}
		if (this.panel != null)
		{
			this.m_panelTransform = this.panel.transform;
			this.panel.addUISort(this);
			// Once registered, the queue is re-applied every frame; without a panel, LateUpdate
			// applies it only once, after the widget has a draw call.
			alwaysUpdate = true;

			if (panel.hasClipping && m_isCharacter)
			{
				dyShader = Shader.Find("CharacterClip");
				m_renderer.material.shader = dyShader;
				GetComponent<Engine.Character>().useClip = true;
			}
		}
	}

	public void UpdateSortUI()
	{
		if (this.widgetInFrontOfMe != null && this.widgetInFrontOfMe.drawCall != null)
		{
			// A widget draw call at queue 3000 gives 3001 with AddQueue, or 2999 without, so this
			// renderer sorts one step in front of or behind the widget.
			int queue = this.widgetInFrontOfMe.drawCall.renderQueue + 1;
			if (!AddQueue)
			{
				queue -= 2;
			}
			var mats = this.m_renderer.materials;
			foreach(var mat in mats)
			{
				if (mat.renderQueue != queue)
				{
					if (this.panel != null && panel.hasClipping)
					{
						if (m_isCharacter)
						{
							dyMat = m_renderer.material;
							dyMat.renderQueue = queue;
						}
						else
						{
							// This material is created here, so the one it replaces and, in OnDestroy,
							// the last one must be destroyed.
							if (dyMat != null)
							{
								Destroy(dyMat);
							}
							dyMat = new Material(dyShader)
							{
								renderQueue = queue,
								mainTexture = m_renderer.sharedMaterial.mainTexture,
							};
							m_renderer.material = dyMat;
						}
					}
					else
					{
						mat.renderQueue = queue;
					}
				}
			}
		}
	}

	private UIPanel FindPanel()
	{
		Transform p = this.transform.parent;
		while (p)
		{
			UIPanel cp = p.GetComponent<UIPanel>();
			if (cp)
			{
				return cp;
			}
			p = p.parent;
		}
		return null;
	}

	private Vector3 GetOffset()
	{
		Vector3 ret = Vector3.zero;
		if (m_panelTransform)
		{
			// Sums the local positions of the ancestors below the panel, so parents at (10,0,0)
			// and (5,2,0) give (15,2,0).
			Transform p = transform.parent;
			while (p)
			{
				if (p == m_panelTransform)
				{
					return ret;
				}
				ret += p.localPosition;
				p = p.parent;
			}
		}
		return ret;
	}

	private void OnWillRenderObject()
	{
		if (panel == null)
			return;

		if (panel.hasClipping && dyMat != null)
		{
			Vector4 cr = panel.drawCallClipRange;
			Vector2 cs = panel.clipSoftness;
			Vector2 fade = new Vector2(1000, 1000);
			// A softness of zero keeps the default fade of 1000 on that axis.
			if (cs.x > 0)
				fade.x = cr.z / cs.x;
			if (cs.y > 0)
				fade.y = cr.w / cs.y;
			float s = 1;
			Vector3 offset = Vector3.zero;
			if (m_isCharacter)
			{
				s = gameObject.transform.localScale.y;
				offset = GetOffset();
			}
			else
			{
				s = 1 / transform.lossyScale.x;
				offset = -panel.transform.position * s;
			}
			// The clip rectangle is sent as an offset and a scale, with the offset shifted by this
			// object's position relative to the panel and the scale multiplied by s.
			dyMat.SetVector(Shader.PropertyToID("_ClipRange0"),
				new Vector4(-cr.x / cr.z + offset.x / cr.z, -cr.y / cr.w + offset.y / cr.w, 1 / cr.z * s, 1 / cr.w * s));
			dyMat.SetVector(Shader.PropertyToID("_ClipArgs0"), new Vector4(fade.x, fade.y, 0, 1));
		}
	}

	private void LateUpdate()
	{
		if (!this.alwaysUpdate && this.m_updated)
		{
			return;
		}
		if (m_renderer != null && null != widgetInFrontOfMe && null != widgetInFrontOfMe.drawCall)
		{
			this.UpdateSortUI();
			this.m_updated = true;
		}
	}

	private void OnDestroy()
	{
		if (this.panel != null)
		{
			this.panel.removeUISort(this);
		}

		// A character's material came from the renderer itself, so only a material created in
		// UpdateSortUI is destroyed here.
		if (!m_isCharacter && dyMat != null)
		{
			DestroyImmediate(dyMat);
		}
		dyMat = null;
	}
}

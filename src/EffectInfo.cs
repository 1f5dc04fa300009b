/*
 * Sets up a spawned effect object when it starts, and it does this in edit mode too. It can move
 * the object and its children onto the "Effect" layer. When the sphere radius is nonzero, it makes
 * sure there is a trigger SphereCollider and a kinematic, gravity-free Rigidbody. Trigger enter
 * and exit events are then passed to the scene's SkillManager singleton, except when the other
 * object's name contains "Effect".
 */
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class EffectInfo : MonoBehaviour
{
    public float startDelay;
    [FormerlySerializedAs("useEffectLayer")]
    public bool useEffectLayer = false;//控制特效是否要单独一层渲染
    public float sphereColliderRadius = 0;//此值>0表示需要碰撞体，对于bullet类技能，需要设置此值大于0，这样才能监听到技能碰撞情况
    public Effect effect;

    [HideInInspector]
    public bool useBoneRotation;
    [HideInInspector]
    public bool isScreenEffect;
    public bool petrifaction;
    [HideInInspector]
    public float duration = 9999;
    [HideInInspector]
    public string bandPoint = string.Empty;
    [HideInInspector]
    public CoordType cType = CoordType.World;
    [HideInInspector]
    public Color tsfColor = Color.white;


    /// <summary>
    /// 如果是镜头抖动，这个选项是选择Local坐标还是World坐标
    /// </summary>
    public enum CoordType
    {
        World,
        Local,
    }

    void Start()
    {
        if (useEffectLayer)
        {
            var layerID = LayerMask.NameToLayer("Effect");
            Util.ChangeLayerRecursively(transform, layerID);
        }
        // Any nonzero radius adds the collider, negative values included. The trigger handlers
        // skip only exactly zero, which matches this test.
        if (sphereColliderRadius != 0)
        {
            var sc = gameObject.GetComponent<SphereCollider>();
            if (sc == null)
            {
                sc = gameObject.AddComponent<SphereCollider>();
            }
            sc.radius = sphereColliderRadius;
            sc.isTrigger = true;
            var rb = gameObject.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = gameObject.AddComponent<Rigidbody>();
            }
            // Unity sends trigger messages only when one of the pair has a Rigidbody. Kinematic
            // with no gravity stops physics from moving the effect.
            rb.isKinematic = true;
            rb.useGravity = false;
        }
    }


    void OnTriggerEnter(Collider other)//将碰撞结果传给skillmanager
    {
        // The radius is read at call time, so setting it to zero after Start stops forwarding even
        // though the collider stays.
        if (sphereColliderRadius == 0)
        {
            return;
        }
        if (other.name.Contains("Effect")) //碰撞到另一个技能预制体时，避免接收其他技能预制体（此时这个预制体是普通攻击）的碰撞消息
        {
            return;
        }
        SceneSingleton<SkillManager>.Instance.OnTriggerEnterCheck(this.gameObject, other.gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        if (sphereColliderRadius == 0)
        {
            return;
        }
        // This is the same name filter as in OnTriggerEnter, so enter and exit reports skip the
        // same objects.
        if (other.name.Contains("Effect")) //碰撞到另一个技能预制体时，避免接收其他技能预制体（此时这个预制体是普通攻击）的碰撞消息
        {
            return;
        }
        SceneSingleton<SkillManager>.Instance.OnTriggerExitCheck(this.gameObject, other.gameObject);
    }
}

/*
 * Stores an item, hero or enemy id and hands display setup to a script function through a
 * ScriptComponent on the same GameObject. Each public init method records its id, looks up that
 * component, and calls a named script function with the GameObject first and the caller's values
 * after it. Without the component, only the fields change.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJson;


public class IconUICScript : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// The script function receives its arguments in this order: "Init", the GameObject, itemId,
    /// count.
    /// </summary>
    public void ItemInit(string itemId, int count)
    {
        this.itemId = itemId;
        this.count  = count;

        ScriptComponent sc = base.gameObject.GetComponent <ScriptComponent>();

        // With no ScriptComponent attached, the call is skipped silently.
        if (sc != null)
        {
            sc.CallScorpioScriptFunction(new object[]
            {
                "Init",
                base.gameObject,
                itemId,
                count
            });
        }
    }

    /// <summary>
    /// starCount goes only to the "InitEquipStar" script call.
    /// </summary>
    public void ItemEquipStar(string itemId, int starCount)
    {
        this.itemId = itemId;
        this.count  = count;

        ScriptComponent sc = base.gameObject.GetComponent <ScriptComponent>();

        if (sc != null)
        {
            sc.CallScorpioScriptFunction(new object[]
            {
                "InitEquipStar",
                base.gameObject,
                itemId,
                starCount
            });
        }
    }

    /// <summary>
    /// Uses the same "Init" name as ItemInit but passes a JsonObject where ItemInit passes a count.
    /// </summary>
    public void HeroInit(string heroId, JsonObject heroInfo)
    {
        this.heroId = heroId;

        ScriptComponent sc = base.gameObject.GetComponent <ScriptComponent>();

        if (sc != null)
        {
            sc.CallScorpioScriptFunction(new object[]
            {
                "Init",
                base.gameObject,
                heroId,
                heroInfo
            });
        }
    }

    /// <summary>
    /// Identical to HeroInit except that isStatus is appended as a fifth script argument.
    /// </summary>
    public void HeroInitStatus(string heroId, JsonObject heroInfo, bool isStatus)
    {
        this.heroId = heroId;

        ScriptComponent sc = base.gameObject.GetComponent <ScriptComponent>();

        if (sc != null)
        {
            sc.CallScorpioScriptFunction(new object[]
            {
                "Init",
                base.gameObject,
                heroId,
                heroInfo,
                isStatus
            });
        }
    }

    /// <summary>
    /// The enemy id goes into heroId, so that field holds whichever hero or enemy id was set last.
    /// </summary>
    public void HeroInitEnemy(string enemyId)
    {
        this.heroId = enemyId;

        ScriptComponent sc = base.gameObject.GetComponent <ScriptComponent>();

        if (sc != null)
        {
            sc.CallScorpioScriptFunction(new object[]
            {
                "InitEnemy",
                base.gameObject,
                enemyId
            });
        }
    }

    private int    count;

    /// <summary>
    /// Ids start empty rather than null until an init method sets them.
    /// </summary>
    private string heroId = string.Empty;
    private string itemId = string.Empty;

    private bool   inited;
}

/*
 * Drives the update screen. It shows download progress, lets the player accept or refuse an
 * update, and shows a random tip that differs from the previous one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class UpdateMethod : MonoBehaviour
{
    public GameObject HotUpdateObj;
    public GameObject UpdateObj;
    public GameObject WiffObj;
    public UIProgressBar progressBar;
    public Transform PercentageLabel;
    public UIButton UpdateNoBtn;
    public UIButton UpdateYesBtn;
    public UIButton UpdateTipsBtn;
    public UILabel UpdateLabel;
    public UILabel TipsLabel;

    private string lastTip;

    /// <summary>
    /// Start overwrites the inspector fields it finds by child path. WiffObj, UpdateTipsBtn and
    /// TipsLabel are not set here, so OnUpdateTipsBtn relies on TipsLabel's inspector value.
    /// </summary>
    void Start()
    {
        HotUpdateObj = transform.gameObject;
        UpdateObj = transform.Find("TweenObject").gameObject;
        progressBar = transform.Find("TweenObject/ProgressBar").GetComponent<UIProgressBar>();
        PercentageLabel = transform.Find("TweenObject/ProgressBar/Label");
        UpdateNoBtn = transform.Find("TweenObject/CancelButton").GetComponent<UIButton>();
        UpdateYesBtn = transform.Find("TweenObject/ConfirmButton").GetComponent<UIButton>();
        UpdateLabel = transform.Find("TweenObject/TipsLabel").GetComponent<UILabel>();

        UIEventListener.Get(UpdateNoBtn.gameObject).onClick = OnUpdateNoBtn;
        UIEventListener.Get(UpdateYesBtn.gameObject).onClick = OnUpdateYesBtn;
    }

    public void PercentageMethod(float progress, float loadSize)
    {
        // A loadSize of 0 hides the bar, but the label text is still updated.
        progressBar.gameObject.SetActive(!(loadSize == 0));
        progressBar.Set(progress);

        // Sizes are divided by 1000 and then 1024; loadSize 2048000 with progress 0.5 shows
        // 1.00/2.00MB.
        PercentageLabel.GetComponent<UILabel>().text =
            (progress * loadSize / 1000 / 1024).ToString("f2") + "/" + (loadSize / 1000 / 1024).ToString("f2") + "MB";
    }

    public void OnUpdateNoBtn(GameObject go)
    {
        Application.Quit();
    }

    public void OnUpdateYesBtn(GameObject go)
    {
        // The buttons hide only when ResManager has an UpdateStorage callback to run.
        if (Singleton<ResManager>.Instance.UpdateStorage != null)
        {
            Singleton<ResManager>.Instance.UpdateStorage();
            UpdateNoBtn.gameObject.SetActive(false);
            UpdateYesBtn.gameObject.SetActive(false);
        }
    }

    public void Close()
    {
        HotUpdateObj.SetActive(false);
    }

    public void OnUpdateTipsBtn(GameObject go)
    {
        string[] tips = {
            "多人模式，掉线的队友会切换成自动攻击",
            "合理使用属性克制，可以轻松打通关卡",
            "星期限定关卡会掉落大量属性结晶和勋章",
            "秘密补给站定时刷新大量的强力道具",
            "改装结晶能让你的战姬和装备更加强力",
            "巡逻时间越长，获得战姬元件的几率越大",
            "装备开发能制造出更加强力的装备",
            "完成任务能获得大量的光子晶体",
            "勋章不够用？努力冲击无尽排行吧",
            "战斗力不足？记得强化自己的装备和战姬哟"
        };
        ArrayList arrayList = new ArrayList(tips);
        // Removing the last shown tip keeps the same tip from appearing twice in a row.
        if (lastTip != null)
        {
            arrayList.Remove(lastTip);
        }
        // The int overload of Random.Range excludes the upper bound, so every index it returns is
        // in range.
        int index = Random.Range(0, arrayList.Count);
        lastTip = arrayList[index].ToString();

        TipsLabel.text = lastTip;
    }
}

/*
 * Drives a guide overlay. Other code feeds it through the setters, and Update keeps the "Circle"
 * child over the chosen building on screen. While _state holds a function name, Update also calls
 * that function on the attached Scorpio ScriptComponent. The private helpers forward fixed names
 * to the same component.
 */
using UnityEngine;
using Scorpio;

public class NewUserUIScript : MonoBehaviour
{
    GameObject _BuildingObj;
    Transform _Circle;

    string _OnceClickName;
    string _ControlName;
    string _NextGuideFrame;
    string _GuideFrame;
    string _RecentlyUIName;

    float _FreshTime;
    float _FirstLoginTime = 0.5f;
    float _OnClickTime;
    float _FreshFrameTime;

    bool _IsInMainScene;
    bool _FreshFrame;

    int _FreshBuildingId;

    public string _state = string.Empty;
    #region ScorpioRelation

    ScriptComponent myScriptCom = null;
    Scorpio.ScriptTable _ScriptMyCastle = null;
    #endregion

    // Use this for initialization
    void Start()
    {
        // The ScriptComponent must be on the same GameObject, because every script call below goes
        // through it. transform.Find with a plain name looks only at direct children.
        myScriptCom = this.GetComponent<ScriptComponent>();       
        _ScriptMyCastle = Singleton<ResManager>.Instance.GetStaticScript("ScriptMyCastle");
        _Circle = transform.Find("Circle");
    }

    public void SetBuildingObj(GameObject go)
    {
        _BuildingObj = go;
    }

    public void SetControlName(string str)
    {
        _ControlName = str;
    }

    public void SetNextGuideFrame(string str)
    {
        _NextGuideFrame = str;
    }

    public void SetFreshTime(float f)
    {
        _FreshTime = f;
    }

    public void SetIsInMainScene(bool b)
    {
        _IsInMainScene = b;
    }

    public void SetFreshFrameTime(float f)
    {
        _FreshFrameTime = f;
    }

    public void RecentlyFrame(string uiName)
    {
        _RecentlyUIName = uiName;
    }

    public void SetGuideFrame(string str)
    {
        _GuideFrame = str;
    }

    public void SetFreshFrame(bool b)
    {
        _FreshFrame = b;
    }

    public void SetFreshBuildingId(int i)
    {
        _FreshBuildingId = i;
    }

	private void RefreshGuide(string name){
		myScriptCom.CallScorpioScriptFunction("RefreshGuide",name);
	}

    private void CheckGuideShow()
    {
        myScriptCom.CallScorpioScriptFunction("CheckGuideShow");
    }

    private void ClearFreshFrameTime() {
        myScriptCom.CallScorpioScriptFunction("ClearFreshFrameTime");
    }

    private void doScriptFun(string funName)
    {
        myScriptCom.CallScorpioScriptFunction(funName);
    }

    public void ClickControl()
    {
        // Passes the current mouse position and the stored control name to
        // GameData.GetClickObjName.
        GameData.GetClickObjName(Input.mousePosition, _ControlName);
    }

    // Update is called once per frame
    void Update()
    {
        if (_BuildingObj != null)
        {
            // Converts the building's world position to UI coordinates and uses the result as the
            // circle's local position.
            Vector3 pos = Util.WorldToUIPosition(_BuildingObj.transform.position);
            this.transform.localScale = Vector3.one;
            _Circle.localPosition = pos;
        }

		// An empty _state means idle. Any other name is called again every frame until it is
		// reset.
		if (_state != string.Empty)
		{
			doScriptFun (_state);
		}
    }
}

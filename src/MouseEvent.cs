/*
 * Turns touch gestures into camera motion and script calls. OnDrag and MoveBy only set deltaPos
 * and the GameData flags OnDrag, OnCamMove and OnCamSpring. Update then applies deltaPos each
 * frame, keeping the camera inside dragMin/dragMax unless canMoveOut is set. When a drag ends,
 * spring mode lets the last step coast and decay. OnFingerUp sends a swipe direction to the castle
 * script's OnMove, or raycasts a tap to a building or area handler there. CanMove gates taps and
 * drags while extra UI windows are open.
 */
using UnityEngine;
using SimpleJson;
using Scorpio;
 public class MouseEvent : MonoBehaviour {
	public int id;
	public bool inited;
	private float pressStartTime;
	//The initial distance between the camera and point that camera focuses.
	private float forward = 0f;
	//How much the forward changes wherever you pinch.
	public float pinchMax = -40;
	public float pinchMin = -55;
	/// <summary>
	/// Each bound's x limits the camera's x and its y limits the camera's z, as Update uses them.
	/// </summary>
	public Vector2 dragMin = new Vector2(-55, -200);
	public Vector2 dragMax = new Vector2(22,-90);


	// clickEvent时间间隔
	private float delay = 0f;
	
	Vector3 initPos;
	public Plane groundPlane;
	private Vector3 deltaPos = Vector3.zero;
	private Vector2 deltaMove = Vector2.zero;
   	private float moveSpeed;
	/// <summary>
	/// Per-frame decay of deltaPos during spring: a step of 1 falls below the 0.01 stop threshold
	/// after about 29 frames.
	/// </summary>
	private float damping = 0.85f;
	
   	void Start(){
      	GameData.cameraMain.fieldOfView = 60;

      	//移入出战斗区时的移动速度
      	moveSpeed = StaticDataManager.Instance.GetFloat("GameParams","inScreenSpeed");

      	//相机初始位置
      	initPos = GameData.cameraMain.gameObject.transform.position;

		// 初始化一个地面平面矩阵用来判断点击对应的平面位置
      	groundPlane = new Plane(Vector3.up, 0);

		// 设置相机移动使用bool标记
		GameData.SetBool("OnCamSpring", false);
		GameData.SetBool("OnDrag", false);
		GameData.SetBool("OnDrag", false);
	}
	
	public void Reset(){
		forward = 0f;
		delay = 0f;
		GameData.cameraMain.gameObject.transform.position = initPos;
	}


   	void OnFingerUp(FingerUpEvent e){
		// A finger that moved counts as a swipe, not a tap; the direction compares its start x
		// with its end x.
		if(e.Finger.Moved){
			string dir = "right";
			if (e.Finger.StartPosition.x > e.Finger.Position.x){
				dir = "left";
			}

			if(GameData.myCastleScript == null) return;
			Scorpio.ScriptFunction func = GameData.myCastleScript.GetValue("OnMove") as Scorpio.ScriptFunction;
			
			func.call(dir);
			return;
		}
		// Taps that land on any UI object other than the root are not passed to the world.
		if (UICamera.selectedObject != null && UICamera.selectedObject.name != "UI Root") {
			return;
		}

		if(!CanMove())return;

		if (Camera.main == null) return;

		Ray ray = GameData.cameraMain.ScreenPointToRay(e.Position);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo))
		{
			// Taps within 0.6 s of the last accepted one are dropped; delay holds that tap's time.
			if(Time.realtimeSinceStartup - delay <= 0.6f)return;
			delay = Time.realtimeSinceStartup;

			// The hit object's name splits on '_': the first part picks the script handler and the
			// second is parsed as an int id, so "Area_7" calls OnClickArea(7) and other prefixes
			// do nothing.
			string[] names = hitInfo.transform.name.Split(new char[]{'_'});
			string func = "OnClickBuilding";


			if (names[0] == "Building"){
				func = "OnClickBuilding";
			}	
			else if (names[0] == "Area") {
				func = "OnClickArea";
			}else{
				return;
			}
			ScriptFunction scriptFunc = GameData.myCastleScript.GetValue(func) as ScriptFunction;
			
			scriptFunc.call(System.Convert.ToInt32(names[1]));
		}
	}
	// 控制相机是否可以超出边界
	private bool canMoveOut = false;
	public void CanMoveOut(bool can){
		canMoveOut = can;
	}
	private float afps;
	private ResManager.voidDelegate onMoveDone;
	private int moveCnt;
	public void MoveBy(Vector3 delta,float time){
		MoveBy(delta, time, null);
	}
	/// <summary>
	/// 移动相机的带参函数
	/// /// delta:增加参数 x,y,z三轴参数 时间
	/// /// onDone:需要做函数的压栈 function 函数
	/// </summary>

	public void MoveBy(Vector3 delta,float time, object onDone){

		// Average frame rate since startup, floored at 30, turns the duration into a frame count:
		// 0.5 s at 60 fps gives 30 steps of delta/30, and a zero time still gives one step.
		afps = Time.frameCount / Time.realtimeSinceStartup;

		if (afps < 30) {
			afps = 30;
		}

		moveCnt = (int)(time * afps);
		moveCnt = (moveCnt <= 0 ? 1 : moveCnt);
		deltaPos = delta / moveCnt;

		GameData.SetBool("OnCamMove", true);
		GameData.SetBool("OnCamSpring", false);

		// GetType matches exact types, so onDone works only as a ResManager.voidDelegate or a
		// Scorpio.ScriptFunction; any other value leaves no callback.
		if (onDone == null) {
			onMoveDone = null;
		} else if (onDone.GetType() == typeof(ResManager.voidDelegate)) {
			onMoveDone = (ResManager.voidDelegate)onDone;
		} else if (onDone.GetType() == typeof(Scorpio.ScriptFunction)) {
			onMoveDone = delegate(){
				Scorpio.ScriptFunction func = (Scorpio.ScriptFunction)onDone;
				func.call();
			};
		} else {
			onMoveDone = null;
		}
	}

	void Update() {
		// 显式移动 或者 惯性移动阶段
		if ((!GameData.GetBool("OnDrag")) && (!GameData.GetBool("OnCamMove")) && (!GameData.GetBool("OnCamSpring"))) {
			return;
		}
		// 惯性移动
		if ((GameData.GetBool("OnCamSpring"))) {
			deltaPos *= damping;
			if(deltaPos.magnitude < 0.01f) {
				GameData.SetBool("OnCamSpring", false);
				return;
			}
		}

		float targetZ = GameData.cameraMain.transform.position.z + deltaPos.z;
		float targetX = GameData.cameraMain.transform.position.x + deltaPos.x;

		// Shrinks deltaPos so the camera stops exactly on a bound: at z = -195 with a step of -10,
		// the target is -205 and the step becomes -5. The shrunken step is kept, so the spring
		// carries on from it.
		if(canMoveOut == false){
			if (targetZ < dragMin.y) {
				deltaPos.z += dragMin.y - targetZ;
			} else if (targetZ > dragMax.y) {
				deltaPos.z += dragMax.y - targetZ;
			}

			
			if (targetX < dragMin.x) {
				deltaPos.x += dragMin.x - targetX;
			} else if (targetX > dragMax.x) {
				deltaPos.x += dragMax.x - targetX;
			}
		}

		if (Camera.main != null) 
		{
			GameData.cameraMain.transform.position += deltaPos;
		}
		// 显式移动 move and call back
		if(GameData.GetBool("OnCamMove")){
			// moveCnt counts the frames left; at zero the move flag clears and the callback runs
			// once.
			moveCnt --;
			if(moveCnt <= 0){
				GameData.SetBool("OnCamMove", false);
				if (onMoveDone != null) {
					// Cleared before the callback runs, so a callback that starts a new MoveBy
					// keeps its own onMoveDone.
					ResManager.voidDelegate done = onMoveDone;
					onMoveDone = null;
					done();
					GameData.SetBool("OnCamSpring", false);
				} else {
					GameData.SetBool("OnCamSpring", false);
				}
				return;
			}
		}
	}

    void OnDrag(DragGesture gesture) {
		if (UICamera.selectedObject != null && UICamera.selectedObject.name != "UI Root") {
			return;
		}

		if(!CanMove())return;

		// A new drag takes over, cancelling any spring or scripted move in progress.
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			// 可拖动
			GameData.SetBool("OnDrag", true);
			// 不是惯性
			GameData.SetBool("OnCamSpring", false);
			GameData.SetBool("OnCamMove", false);
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			deltaMove = Vector2.zero;
			if (Camera.main == null) return;

			deltaMove = gesture.DeltaMove;
			

			
			Vector2 curPos = gesture.Position;
			Vector2 lastPos = gesture.Position - gesture.DeltaMove;

			// cache每次OnDarg完的相机镜头的位置
			Ray ray = GameData.cameraMain.ScreenPointToRay(new Vector3(curPos.x, curPos.y, 0));

			Ray lastRay = GameData.cameraMain.ScreenPointToRay(new Vector3(lastPos.x, lastPos.y, 0));

			// 获取当前点击点对应的平面矩阵
			Vector3 curPointOnPlane = Util.PlaneRayIntersection(groundPlane, ray);
			Vector3 lastPointOnPlane = Util.PlaneRayIntersection(groundPlane, lastRay);

			// Ground-plane shift between the previous and current finger points, reversed so the
			// ground follows the finger; Update applies it while OnDrag is set.
			deltaPos = -curPointOnPlane + lastPointOnPlane;
		}
		else if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			// The last drag step is kept as the spring's starting speed.
			GameData.SetBool("OnCamSpring", true);
			// 不再可移动
			GameData.SetBool("OnDrag", false);
		}
    }

    /// <summary>
    /// 多指操作摄像机视角的缩进方法
    /// </summary>
	void OnPinch(PinchGesture gesture){
		float value = 0;
		// forward sums pinch deltas, clamped to [pinchMin, pinchMax]. value is the change actually
		// applied, subtracted from the field of view. From forward 0, the first pinch snaps to
		// -40, so the field of view rises by 40.
		if(forward+gesture.Delta >= pinchMax){
			value = pinchMax - forward;
			forward = pinchMax;
		}else if(forward+gesture.Delta <= pinchMin){
			value = pinchMin - forward;
			forward = pinchMin;
		}else{
			forward += gesture.Delta;
			value = gesture.Delta;
		}
		if (Camera.main != null)
		{
			GameData.cameraMain.fieldOfView -= value;
		}
	}

    /// <summary>
    /// 手动设置摄像机的位置
    /// </summary>
	public void MoveCamera(float x, float y ,float z){
		// Resets the pinch sum but leaves fieldOfView as it is.
		forward = 0;
		if (Camera.main != null)
		{
			GameData.cameraMain.transform.localPosition = new Vector3(x,y,z);
		}
	}
    /// <summary>
    /// 避免和新手引导的特效冲突
    /// </summary>
	bool CanMove(){
		// Counts how many open UIs may coexist with camera input: 1 with local resources, 2
		// otherwise, plus one for each listed overlay that is open. With remote resources and
		// NoticeUI open, up to 3 are allowed.
		int allowedCount = 1;
		if (GameData.usingLocalRes == false)
		{
			allowedCount = 2;
		}

		if (UIManager.Instance.UIs.ContainsKey ("NoticeUI")) {
			allowedCount ++;
		}
		if (UIManager.Instance.UIs.ContainsKey ("MessageUI")) {
			allowedCount ++;
		}
		if (UIManager.Instance.UIs.ContainsKey ("ItemEffectUI")) {
			allowedCount ++;
		}

		if (UIManager.Instance.UIs.ContainsKey ("NewUserUI")) {
			GameObject circle = Util.FindChild(UIManager.Instance.GetUI("NewUserUI").gameObject, "Circle");
			// A visible guide circle blocks camera input whatever the count.
			if(circle.activeInHierarchy){
				return false;
			}
			allowedCount ++;
		}
		if (UIManager.Instance.UIs.ContainsKey ("GuideUI")) {
			allowedCount ++;
		}
		return (UIManager.Instance.OpenUICount() <= allowedCount);
	}
}

/*
 * Routes JSON events to registered handlers through a queue, renders 3D models off-screen into
 * render textures shown on UITexture widgets, and provides helpers for music fades and sound
 * throttling. Handlers and completion callbacks arrive as plain objects; they run when they are a
 * ResManager delegate or a Scorpio.ScriptFunction, and script functions are wrapped in a lambda.
 * DispatchEvent only enqueues, and GameEventManager.Update runs the queued handlers later.
 * ModelManager keys each preview by name in mrTextures; a preview is built once its unit loads
 * through ResManager, gets its widget attached, and is discarded by Clean once no widget shows it.
 * Delayed reveals of preview models are counted down per frame in ModelManager.Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace old{

	/// <summary>
	/// One pending call: the handler is copied from the registration when the event is dispatched,
	/// so later unregistering does not cancel an already queued call.
	/// </summary>
	public class EventHandlerInfo {
		public string eventName;
		public object onEvent;
		public SimpleJson.JsonObject jsonobj;
	}

	/// <summary>
	/// One registration. scriptName is the key for de-duplication in AddEventHandler and for bulk
	/// removal by substring.
	/// </summary>
	public class EventInfo {
		public string scriptName;
		public object handler;
	}

	public class GameEventManager : Singleton<GameEventManager>
	{
		/// <summary>
		/// 事件缓存 触发时调用这些事件 清理时取消这些事件
		/// </summary>
		public Dictionary<string,List<EventInfo>> _OnEvents = new Dictionary<string, List<EventInfo>>();
		/// <summary>
		/// 需要处理的事件队列 避免事件驱动事件
		/// </summary>
		public Queue<EventHandlerInfo> _toDoHandles = new Queue<EventHandlerInfo>();
		
		void Start(){}
		
		/// <summary>
		/// Drains the whole queue in one call. Because Count is rechecked on every pass, entries
		/// enqueued by a handler running here are also processed before the loop ends.
		/// </summary>
		private void Update()
		{
			while (_toDoHandles.Count > 0)
			{
				var todo = _toDoHandles.Dequeue();
				// A null handler is not invoked; it instead removes the first registration for
				// that event whose handler is also null.
				if(todo.onEvent != null)
				{
					ResManager.jsonDelegate tmp = null;
					if (todo.onEvent == null) {
						tmp = null; 
					} else if (todo.onEvent.GetType() == typeof(ResManager.jsonDelegate)) { 
						tmp = (ResManager.jsonDelegate)todo.onEvent; 
					} else if (todo.onEvent.GetType() == typeof(Scorpio.ScriptFunction)) { 
						// Script functions are wrapped so that both handler kinds receive the
						// payload as their only argument. A handler of any other type is skipped
						// silently.
						tmp = (SimpleJson.JsonObject ret) => {
							((Scorpio.ScriptFunction)todo.onEvent).call(new object[] { ret });
						}; 
					} 
					if(tmp!=null)
					{
						tmp(todo.jsonobj);
					}
				}
				else
				{
					RemoveEventHandler(todo.eventName,todo.onEvent);
				}
			}
		}
		
		/// <summary>
		/// Registrations are unique per event and scriptName. A second call for the same event and
		/// scriptName is ignored even when fun differs. For example, registering a handler from
		/// "BagPanel" twice keeps the first one.
		/// </summary>
		public void AddEventHandler(string eventName,string scriptName,object fun)
		{
			EventInfo info = new EventInfo ();
			info.scriptName = scriptName;
			info.handler = fun;
			if (!_OnEvents.ContainsKey (eventName)) {
				List<EventInfo> infos = new List<EventInfo>();
				infos.Add(info);
				_OnEvents.Add(eventName,infos);
			} else {
				bool isAdd = false;
				for(int i=0;i<_OnEvents[eventName].Count;i++)
				{
					if(_OnEvents[eventName][i].scriptName== scriptName)
					{
						isAdd = true;
						break;
					}
				}

				if(!isAdd)
				{
					_OnEvents[eventName].Add(info);
				}
			}
			
		}
		
		/// <summary>
		/// Matches with object reference equality and removes only the first matching entry, so two
		/// registrations of the same handler need two calls.
		/// </summary>
		public void RemoveEventHandler(string eventName,object fun)
		{
			if(_OnEvents.ContainsKey(eventName))
			{
				List<EventInfo> onevents = _OnEvents[eventName];
				for(int i=0;i<onevents.Count;i++)
				{
					if(onevents[i].handler == fun)
					{
						onevents.RemoveAt(i);
						return;
					}
				}
			}
		}
		/// <summary>
		/// Removes entries for every event whose scriptName contains the given text as a substring,
		/// and also any entry with a null scriptName. For example, "Bag" removes both "BagPanel"
		/// and "MyBagView". The i-- after RemoveAt makes the loop recheck the element that moved
		/// into that slot. scriptName itself must not be null, or string.Contains throws.
		/// </summary>
		public void RemoveEventHandler(string scriptName)
		{
			foreach(var kvp in _OnEvents)
			{
				var onevents = kvp.Value;
				for(int i=0;i<onevents.Count;i++)
				{
					if(onevents[i].scriptName==null)
					{
						onevents.RemoveAt(i);
						i--;
						continue;
					}
					if(onevents[i].scriptName.Contains(scriptName))
					{
						onevents.RemoveAt(i);
						i--;
						continue;
					}
				}
			}
		}
		
		/// <summary>
		/// Unknown event names are ignored. Every handler receives the same jsonobj instance, one
		/// queue entry per registration.
		/// </summary>
		public void DispatchEvent(string eventName,SimpleJson.JsonObject jsonobj)
		{
			if(!_OnEvents.ContainsKey(eventName))
				return;
			var eventInfo = _OnEvents[eventName];
			for(int i=0;i<eventInfo.Count;i++)
			{
				EventHandlerInfo toDo = new EventHandlerInfo();
				toDo.eventName = eventName;
				toDo.onEvent = eventInfo[i].handler;
				toDo.jsonobj = jsonobj;
				_toDoHandles.Enqueue(toDo);
			}
		}
	}

}

//使用该类传进来的相机 不能有功能性逻辑  会统一替换其功能
public class ModelRenderTexture
{
	public string name;
	public UnityEngine.GameObject model;
	public UnityEngine.Camera uiCam;
	/// <summary>
	/// Render textures keyed by scale. Scale 1 belongs to the camera set up in the constructor;
	/// every other scale gets its own cloned camera from GetRenderTex.
	/// </summary>
	public Dictionary<float,UnityEngine.RenderTexture> rTexs;
	/// <summary>
	/// uis and uiScales are parallel lists. Index i of each describes the same widget, so they must
	/// always be added to and removed from together.
	/// </summary>
	public List<UITexture> uis;
	public List<float> uiScales;
	/// <summary>
	/// The field of view left on the camera after the constructor. GetRenderTex multiplies it by
	/// the scale for cloned cameras.
	/// </summary>
	private float basefov = 25;
	
	/// <summary>
	/// Parents the camera under the stage and places it so the "_root" capsule fills the view at 25
	/// degrees. Example: height 2 gives yDistance = 2 / tan(12.5°) ≈ 9.02, so the camera z is about
	/// -13.02. With euler x = 10, zDistance ≈ 13.02 × tan 10° ≈ 2.30, so the camera y is center.y +
	/// 1 + 2.30 + 0.6. The degree values go through localEulerAngles, which reports them in 0 to
	/// 360, so y = -5 reads back as 355 and its tangent is negative.
	/// </summary>
	public ModelRenderTexture(string modelName,UnityEngine.GameObject modelGameObject,UnityEngine.Camera cam,UnityEngine.Vector3 euler)
	{
		name = modelName;
		model = modelGameObject;
		uiCam = cam;
		UnityEngine.RenderTexture rTex = new UnityEngine.RenderTexture(1024,1024,24,UnityEngine.RenderTextureFormat.ARGB32);
		rTexs = new Dictionary<float, UnityEngine.RenderTexture> ();
		rTexs.Add (1, rTex);

		uis = new List<UITexture>();
		uiScales = new List<float>();
		uiCam.transform.parent = model.transform;
		uiCam.fieldOfView = 25;
		uiCam.transform.localEulerAngles = euler;
		// The stage must have a "_root" child carrying a CapsuleCollider; otherwise this lookup
		// fails with an exception.
		UnityEngine.CapsuleCollider rootCollider = model.transform.Find("_root").GetComponent<UnityEngine.CapsuleCollider>();
		float yDistance = rootCollider.height / UnityEngine.Mathf.Tan(uiCam.fieldOfView / 2 * 3.1415f / 180);
		float xDistance =(yDistance+4) * UnityEngine.Mathf.Tan(UnityEngine.Mathf.Abs(uiCam.transform.localEulerAngles.y) * 3.1415f / 180);
		float zDistance = (yDistance + 4) * UnityEngine.Mathf.Tan(UnityEngine.Mathf.Abs(uiCam.transform.localEulerAngles.x) * 3.1415f / 180);
		uiCam.transform.localPosition = new UnityEngine.Vector3(rootCollider.center.x - xDistance, rootCollider.center.y + rootCollider.height / 2+zDistance+0.6f, -yDistance-4);

		// This wider angle is applied after the camera is positioned, so the distances above are
		// still computed from 25 degrees. basefov then picks up the wider value.
		if(modelName == "Building_230001") {
			uiCam.fieldOfView = 125;
		}

		uiCam.farClipPlane = yDistance + 30;
		uiCam.targetTexture = rTex;
		uiCam.gameObject.SetActive (true);
		basefov = uiCam.fieldOfView;
	}
	
	public void SetCamEulerAngles(UnityEngine.Vector3 euler)
	{
		uiCam.transform.localEulerAngles = euler;
	}

	/// <summary>
	/// A widget that is already registered is left untouched, even when it is passed again with a
	/// different scale. The widget is deactivated while its shader and texture are swapped, then
	/// reactivated.
	/// </summary>
	public void SetUITexture(UITexture ut,float scale)
	{
		if(!uis.Contains(ut))
		{
			uis.Add(ut);
			uiScales.Add(scale);
			ut.gameObject.SetActive(false);
			if(ut.shader.name != "Unlit/Transparent Colored ax2")
			{
				ut.shader = UnityEngine.Shader.Find("Unlit/Transparent Colored ax2");
			}
			ut.mainTexture = GetRenderTex(scale);
			ut.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the cached texture for the scale, or clones the main camera with its field of view
	/// scaled. Example: basefov 25 and scale 0.8 give 20 degrees, a narrower view in which the
	/// model looks larger. The clone is parented under the stage, so destroying the stage also
	/// destroys it.
	/// </summary>
	public UnityEngine.RenderTexture GetRenderTex(float scale)
	{
		if(rTexs.ContainsKey(scale))
		{
			return rTexs[scale];
		}

		UnityEngine.Camera tmpCam = UnityEngine.Object.Instantiate<UnityEngine.Camera>(uiCam);
		tmpCam.transform.parent = model.transform;
		tmpCam.fieldOfView = basefov*scale;
		tmpCam.transform.localPosition = uiCam.transform.localPosition;
		tmpCam.transform.localRotation = uiCam.transform.localRotation;
		UnityEngine.RenderTexture rTex = new UnityEngine.RenderTexture(1024,1024,24,UnityEngine.RenderTextureFormat.ARGB32);
		tmpCam.targetTexture = rTex;
		rTexs.Add(scale,rTex);
		return rTex;
	}
	
	/// <summary>
	/// Drops widgets that are destroyed, or whose mainTexture is no longer the texture for their
	/// scale because the widget was reused elsewhere. The i-- revisits the slot after each paired
	/// removal.
	/// </summary>
	public void Clean()
	{
		for(int i = 0;i<uis.Count;i++)
		{
			if(uis[i]==null)
			{
				uis.RemoveAt(i);
				uiScales.RemoveAt(i);
				i--;
			}
			else if(!rTexs.ContainsKey(uiScales[i])||uis[i].mainTexture!=rTexs[uiScales[i]])
			{
				uis.RemoveAt(i);
				uiScales.RemoveAt(i);
				i--;
			}
		}
	}
}

public class ModelManager : SceneSingleton<ModelManager>
{
	/// <summary>
	/// Active previews keyed by name, for example "Hero_12". Each entry owns a stage object, its
	/// cameras and its textures.
	/// </summary>
	private Dictionary<string,ModelRenderTexture> mrTextures = new Dictionary<string, ModelRenderTexture>();
	/// <summary>
	/// Maps each hidden "Model" object to the seconds left before Update reactivates it.
	/// </summary>
	private Dictionary<UnityEngine.GameObject,float> delayActive = new Dictionary<UnityEngine.GameObject, float>();
	/// <summary>
	/// Collects the models built by CreateHeroModel and CreateMonsterModel.
	/// </summary>
	private List<UnityEngine.GameObject> normalModels = new List<UnityEngine.GameObject>();
	/// <summary>
	/// Template camera. It stays inactive; every preview renders through a clone of it.
	/// </summary>
	private UnityEngine.Camera rCamera;
	private Entity target;
	private List<Entity> targets = new List<Entity>();
	/// <summary>
	/// Parent transform for every preview stage.
	/// </summary>
	private UnityEngine.Transform center;
	private UnityEngine.Transform cameraTsf;
	/// <summary>
	/// Realtime timestamp before which hero action requests are ignored. It is shared by all
	/// heroes, so one hero's action blocks the others too.
	/// </summary>
	private float cdTime = 0;
	
	/// <summary>
	/// Reuses or creates the "camera" and "center" children. The template clears to fully
	/// transparent black, so only the model shows on the widget. A newly created center sits at (0,
	/// 1000, 40) under the manager.
	/// </summary>
	public void Awake()
	{
		cameraTsf = transform.Find("camera");
		if(cameraTsf==null)
		{
			UnityEngine.GameObject go = new UnityEngine.GameObject();
			go.name = "camera";
			cameraTsf = go.transform;
			cameraTsf.parent = this.transform;
			cameraTsf.localPosition = UnityEngine.Vector3.zero;
			cameraTsf.localScale = UnityEngine.Vector3.one;
			rCamera = go.AddComponent<UnityEngine.Camera>();
		}
		else
		{
			rCamera = cameraTsf.GetComponent<UnityEngine.Camera>();
		}
		rCamera.clearFlags = UnityEngine.CameraClearFlags.Color;
		rCamera.backgroundColor = new UnityEngine.Color(0,0,0,0);
		rCamera.orthographic = false;
		rCamera.depth = -1;
		rCamera.gameObject.SetActive(false);
		
		center = transform.Find("center");
		
		if(center==null)
		{
			UnityEngine.GameObject centerGo = new UnityEngine.GameObject();
			centerGo.name = "center";
			center = centerGo.transform;
			center.parent = this.transform;
			center.localPosition = new UnityEngine.Vector3(0,1000f,40f);
			center.transform.localEulerAngles = new UnityEngine.Vector3(0,0,0);
			center.localScale = UnityEngine.Vector3.one;
		}
		center = transform.Find("center");
		
		// Requests the Shadow unit up front. _ModelToUITexture still handles the case where it is
		// not yet available.
		Singleton<UnitManager>.Instance.LoadUnit("Shadow", null);
		Singleton<ResManager>.Instance.BeginLoad(true);
	}

	/// <summary>
	/// The first call instantiates the replacement unit as a "Transformer" sibling of "Model",
	/// copying its local pose. Later calls only reactivate that sibling. "Model" is hidden in both
	/// cases once loading completes. The model must have a "Model" child, because it is looked up
	/// before loading.
	/// </summary>
	public void ReplaceModel(UnityEngine.GameObject model, string replaceName)
	{
		UnityEngine.GameObject curModel = model.transform.Find("Model").gameObject;
		Singleton<ResManager>.Instance.PreLoadUnit(replaceName, delegate()
		{
			UnityEngine.Transform trans = model.transform.Find("Transformer");
			if(trans == null)
			{
				UnityEngine.GameObject go = UnityEngine.GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit(replaceName)) as UnityEngine.GameObject;
				go.transform.parent = model.transform;
				go.transform.localPosition = curModel.transform.localPosition;
				go.transform.eulerAngles = curModel.transform.eulerAngles;
				go.transform.localRotation = curModel.transform.localRotation;
				go.name = "Transformer";
			}
			else
			{
				trans.gameObject.SetActive (true);
			}
			curModel.SetActive(false);
		});
		// Each PreLoadUnit in this file is followed by BeginLoad(true); the callback above runs as
		// part of that load.
		Singleton<ResManager>.Instance.BeginLoad(true);
	}

	/// <summary>
	/// Looks up the model name in static data under Ship / heroId / animation, instantiates it
	/// under the manager with a zero world rotation, and renames it to key when key is non-empty.
	/// onFinish then receives the new object.
	/// </summary>
	public void CreateHeroModel(object heroId, object onFinish, bool isUI = false, string key = "")
	{
		ResManager.goDelegate tmp = null; 
		if (onFinish == null) {
			tmp = null; 
		} else if (onFinish.GetType() == typeof(ResManager.goDelegate)) { 	
			tmp = (ResManager.goDelegate)onFinish; 
		} else if (onFinish.GetType() == typeof(Scorpio.ScriptFunction)) { 
			tmp = (UnityEngine.GameObject go) => {
				((Scorpio.ScriptFunction)onFinish).call(new object[] { go });
			}; 
		} 
		string modelName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Ship", heroId, "animation" });
		Singleton<ResManager>.Instance.PreLoadUnit(modelName, delegate()
		{
			UnityEngine.GameObject model =  UnityEngine.GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit(modelName)) as UnityEngine.GameObject;
			if(key!=string.Empty)
				model.name=key;
			model.transform.parent = this.transform;
			model.transform.localScale = UnityEngine.Vector3.one;
			model.transform.eulerAngles = UnityEngine.Vector3.zero;
			normalModels.Add(model);
			Entity target = model.GetComponent<Entity>();
			if(target != null) {
				target.IsMarchHero(new SimpleJson.JsonObject());
			}
			if(tmp!=null)
			{
				tmp(model);
			}
		});
		Singleton<ResManager>.Instance.BeginLoad(true);
	}

	/// <summary>
	/// Like CreateHeroModel, but reads the Monster table and applies its modelScale value
	/// uniformly.
	/// </summary>
	public void CreateMonsterModel(object monsterId, object onFinish, bool isUI=false)
	{
		ResManager.goDelegate tmp = null; 
		if (onFinish == null) {
			tmp = null; 
		} else if (onFinish.GetType() == typeof(ResManager.goDelegate)) { 
			tmp = (ResManager.goDelegate)onFinish; 
		} else if (onFinish.GetType() == typeof(Scorpio.ScriptFunction)) { 
			tmp = (UnityEngine.GameObject go) => {
				((Scorpio.ScriptFunction)onFinish).call(new object[] { go });
			}; 
		}
		string modelName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Monster", monsterId, "animation" });
		Singleton<ResManager>.Instance.PreLoadUnit(modelName, delegate()
		{
			UnityEngine.GameObject model =  UnityEngine.GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit(modelName)) as UnityEngine.GameObject;
			float scale = Singleton<StaticDataManager>.Instance.GetFloat(new object[] { "Monster", monsterId, "modelScale" });
			model.transform.parent = this.transform;
			model.transform.localScale = UnityEngine.Vector3.one*scale;
			model.transform.eulerAngles = UnityEngine.Vector3.zero;
			normalModels.Add(model);
			if(tmp!=null)
			{
				tmp(model);
			}
		});
		Singleton<ResManager>.Instance.BeginLoad(true);
	}
	
	/// <summary>
	/// Builds a preview on first request for a name and reuses it on later requests. Both paths
	/// then lay the stages out again, attach the widget, and run Clean.
	/// </summary>
	private void _ModelToUITexture(string name,string modelName,UITexture ui,UnityEngine.Vector3 rotate,float scale,float delaytime,object onDone,string typeStr)
	{
		ResManager.voidDelegate tmpFunc = null; 
		if (onDone == null) { 
			tmpFunc = null; 
		} else if (onDone.GetType() == typeof(ResManager.voidDelegate)) { 
			tmpFunc = (ResManager.voidDelegate)onDone; 
		} else if (onDone.GetType() == typeof(Scorpio.ScriptFunction)) { 
			tmpFunc = () => {
				((Scorpio.ScriptFunction)onDone).call(new object[] { });
			}; 
		}
		if(!mrTextures.ContainsKey(name))
		{
			Singleton<ResManager>.Instance.PreLoadUnit(modelName,delegate() {
				// Rechecked inside the callback because two requests for the same name may both
				// start a load before either finishes. The later one then only attaches its
				// widget.
				if(!mrTextures.ContainsKey(name))
				{
					UnityEngine.GameObject cloneModel = new UnityEngine.GameObject(name);
					cloneModel.transform.parent = center;
					UnityEngine.GameObject go =  UnityEngine.GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit(modelName)) as UnityEngine.GameObject;
					go.transform.parent = cloneModel.transform;

					go.name = "_root";
					go.transform.localScale = UnityEngine.Vector3.one;
					go.transform.localEulerAngles = UnityEngine.Vector3.zero;

					// The shadow is added under "_root" and laid flat by rotating -90 degrees on
					// X. When the Shadow unit is not loaded yet, this is deferred to its own load
					// callback.
					if(Singleton<ResManager>.Instance.GetUnit("Shadow")==null)
					{
						Singleton<ResManager>.Instance.PreLoadUnit("Shadow",delegate() {
							UnityEngine.GameObject shadow =  UnityEngine.GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow")) as UnityEngine.GameObject;

							Util.AddChild(go,shadow);
							shadow.transform.localEulerAngles = new UnityEngine.Vector3(-90,0,0);
							shadow.transform.localScale = new UnityEngine.Vector3(1,1,1);
						});
					}
					else
					{
						UnityEngine.GameObject shadow =  UnityEngine.GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow")) as UnityEngine.GameObject;

						Util.AddChild(go,shadow);
						shadow.transform.localEulerAngles = new UnityEngine.Vector3(-90,0,0);
						shadow.transform.localScale = new UnityEngine.Vector3(1,1,1);
					}
					
					Entity target = go.GetComponent<Entity>();
					if(target != null) {
						target.IsMarchHero(new SimpleJson.JsonObject());
					}
					EntityAnimation entityAnimation  = go.GetComponent<EntityAnimation>();
					if(entityAnimation==null)
					{
						entityAnimation = go.AddComponent<EntityAnimation>();
					}
					// The default animation is chosen from the first underscore-separated part of
					// the name. "Soldiers_3" plays Attack, "Hero_5" plays Ready. The model named
					// Building_230001 gets no default animation.
					if(name != "Building_230001"){
						string defaultAni="Ready";
						string[] tmpNames = name.Split('_');
						if(tmpNames.Length>0 && tmpNames[0] == "Soldiers")
						{
							defaultAni="Attack";
						}
						entityAnimation.SyncState(defaultAni);
					}
					// Soldier previews show a squad: two 0.9-scale copies placed at x ±0.75 and z
					// 2 in "_root" space, both playing Attack.
					if(name.Contains("Soldiers"))
					{
						UnityEngine.GameObject clone1 = UnityEngine.GameObject.Instantiate(go) as UnityEngine.GameObject;
						clone1.transform.parent = go.transform;
						clone1.name = "tmp1";
						clone1.transform.localScale = UnityEngine.Vector3.one*0.9f;
						clone1.transform.localEulerAngles = UnityEngine.Vector3.zero;
						clone1.transform.localPosition = new UnityEngine.Vector3(0.75f,0,2);
						entityAnimation = clone1.GetComponent<EntityAnimation>();
						entityAnimation.SyncState("Attack");

						UnityEngine.GameObject clone2 = UnityEngine.GameObject.Instantiate(clone1) as UnityEngine.GameObject;
						clone2.transform.parent = go.transform;
						clone2.name = "tmp2";
						clone2.transform.localScale = UnityEngine.Vector3.one*0.9f;
						clone2.transform.localEulerAngles = UnityEngine.Vector3.zero;
						clone2.transform.localPosition = new UnityEngine.Vector3(-0.75f,0,2);
						entityAnimation = clone2.GetComponent<EntityAnimation>();
						entityAnimation.SyncState("Attack");
					}
					// The stage takes over a clone of the camera, so the template itself stays
					// inactive.
					UnityEngine.Camera cam = UnityEngine.Object.Instantiate(rCamera) as UnityEngine.Camera;
					mrTextures.Add(name,new ModelRenderTexture(name,cloneModel,cam,rotate));
					// Hides "_root/Model" and registers it for a delayed reveal. The stage and
					// widget are still set up right away.
					if(delaytime>0)
					{
						UnityEngine.GameObject model = go.transform.Find("Model").gameObject;
						model.SetActive(false);
						delayActive.Add(model,delaytime);
					}
				}

				// onDone runs before the widget is attached.
				if(tmpFunc != null)
				{
					tmpFunc();
				}

				UpdateGameObject();
				mrTextures[name].SetUITexture(ui,scale);
				// Clean runs after SetUITexture, so the preview just requested already has a
				// widget and is kept.
				Clean();
			});
			Singleton<ResManager>.Instance.BeginLoad(true);
		}
		else
		{
			if(tmpFunc != null)
			{
				tmpFunc();
			}
			// On reuse, the delay restarts and overwrites any countdown still running, and "_root"
			// goes back to Ready.
			if(delaytime>0)
			{
				UnityEngine.GameObject model = mrTextures[name].model.transform.Find ("_root/Model").gameObject;
				model.SetActive (false);
				delayActive[model] = delaytime;
				
				EntityAnimation entityAnimation = model.transform.parent.GetComponent<EntityAnimation> ();
				if(name != "Building_230001") {
					entityAnimation.SyncState ("Ready");
				}
			}
			// Clears any rotation that HeroRotate has built up on a reused hero preview.
			if(typeStr=="Hero")
			{
				UnityEngine.GameObject model = mrTextures[name].model.transform.Find ("_root").gameObject;
				model.transform.rotation = UnityEngine.Quaternion.Euler(0,0,0);
			}
			
			UpdateGameObject();
			mrTextures[name].SetUITexture(ui,scale);
			Clean();
		}
	}

	/// <summary>
	/// Uses the default tilt (10, -5, 0), or (20, -10, 0) for Object and Building, with scale 1 and
	/// no delay.
	/// </summary>
	public void ModelToUITexture_Simple(string id,string typeStr,UITexture ui,object onDone)
	{
		UnityEngine.Vector3 rotate = new UnityEngine.Vector3(10,-5,0);
		if(typeStr == "Object" || typeStr == "Building")
		{
			rotate = new UnityEngine.Vector3(20,-10,0);
		}
		ModelToUITexture(id,typeStr,ui,rotate,1,0,onDone);
	}

	/// <summary>
	/// Derives the preview name and the unit to load from typeStr. ("12", "Hero") gives name
	/// "Hero_12" and the Ship table model. ("7", "Building") gives name "7" and unit "Building/7".
	/// Soldiers read the model column of the Pirate table. Any other type uses id for both values.
	/// </summary>
	public void ModelToUITexture(string id,string typeStr,UITexture ui,UnityEngine.Vector3 rotate,float scale,float delaytime,object onDone)
	{
		string name = string.Empty;
		string modelName = string.Empty;
		switch (typeStr)
		{
			case "":name = id;break;
			case "Hero":name = typeStr+"_"+id;break;
			case "Monster":name = typeStr+"_"+id;break;
			case "Soldiers":name = typeStr+"_"+id;break;
			default:name = id;break;
		}

		switch (typeStr)
		{
			case "":modelName = name;break;
			case "Hero":modelName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Ship", id, "animation" });break;
			case "Monster":modelName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Monster", id, "animation" });break;
			case "Soldiers":modelName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Pirate", id, "model" });break;
			case "Building":modelName=typeStr+"/"+id;break;
			case "Object":modelName=typeStr+"/"+id;break;
			default:modelName = name;break;
		}
		_ModelToUITexture(name,modelName,ui,rotate,scale,delaytime,onDone,typeStr);
	}

	/// <summary>
	/// Returns the "_root" of preview "Hero_" + heroId, or null when no such preview exists.
	/// </summary>
	public UnityEngine.GameObject GetHeroModel(string heroId)
	{
		string name = "Hero_"+heroId;
		if(mrTextures.ContainsKey(name))
		{
			return mrTextures[name].model.transform.Find("_root").gameObject;
		}
		return null;
	}
	
	public UnityEngine.GameObject GetObjectModel(string objName)
	{
		
		if(mrTextures.ContainsKey(objName))
		{
			return mrTextures[objName].model.transform.Find("_root").gameObject;
		}
		return null;
	}

	public UnityEngine.GameObject GetObjectRotateModel(string objName)
	{
		if(mrTextures.ContainsKey(objName))
		{
			return mrTextures[objName].model.transform.Find("_root").gameObject;
		}
		return null;
	}

	/// <summary>
	/// Adds to the current local angles, so repeated calls accumulate.
	/// </summary>
	public void HeroRotate(string heroId,UnityEngine.Vector3 heroRotate)
	{
		string name = "Hero_"+heroId;
		UnityEngine.GameObject go = GetObjectRotateModel(name);
		if(go!=null)
		{
			go.transform.localEulerAngles+=heroRotate;
		}
	}

	/// <summary>
	/// Adds an EntityAnimation to "_root" on demand when it has none.
	/// </summary>
	public void ObjectAnimation(string name,string effrctId)
	{
		UnityEngine.GameObject go = GetObjectModel(name);
		if(go!=null)
		{
			EntityAnimation entityAnimation = go.GetComponent<EntityAnimation>();
			if(entityAnimation==null)
			{
				entityAnimation = go.AddComponent<EntityAnimation>();
			}
			entityAnimation.DoAnimationOnce(effrctId);
		}
	}

	public void ObjectAnimationOnceAndStop(string name,string effrctId)
	{
		UnityEngine.GameObject go = GetObjectModel(name);
		if(go!=null)
		{
			EntityAnimation entityAnimation = go.GetComponent<EntityAnimation>();
			if(entityAnimation==null)
			{
				entityAnimation = go.AddComponent<EntityAnimation>();
			}
			entityAnimation.DoAnimationOnceAndStop(effrctId);
		}
	}


	/// <summary>
	/// Looks for the effect as a direct child first, then under "Model/Bone001". Only the second
	/// path switches the object off before applying v, so an already active effect there restarts.
	/// </summary>
	public void PlayObjectEffect(string name,string effrctId,bool v)
	{
		UnityEngine.GameObject go = GetObjectModel(name);
		if(go!=null)
		{
			UnityEngine.Transform trans = go.transform.Find(effrctId);
			if(trans != null)
			{
				trans.gameObject.SetActive(v);
			}
			else
			{
				string path = "Model/Bone001/" + effrctId;
				trans = go.transform.Find(path);
				if(trans != null)
				{
					trans.gameObject.SetActive(false);
					trans.gameObject.SetActive(v);

				}
			}
		}
	}
	public void ShowPlayModel(string name,bool v)
	{
		UnityEngine.GameObject go = GetObjectModel(name);
		if(go!=null)
		{
			UnityEngine.Transform trans = go.transform.Find("Model");
			if(trans != null)
			{
				trans.gameObject.SetActive(v);
			}
		}
	}
	
	/// <summary>
	/// Switching the object off and back on restarts it, even if it was already active.
	/// </summary>
	public void ObjectEffect(string name,string effect)
	{
		
		UnityEngine.GameObject go = GetObjectModel(name);
		if(go!=null)
		{
			UnityEngine.Transform pos = go.transform.Find(effect);
			if(pos != null)
			{
				pos.gameObject.SetActive(false);
				pos.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The cooldown is checked here only for indices 0 to 4; other values go to HeroRandomAction,
	/// which checks it itself. Example: at realtime 100, a skill that returns 1.5 blocks hero
	/// actions until 101.5. The model needs an EntitySkill component.
	/// </summary>
	public void HeroDisplayAction(string heroId,string actionIndex)//0,1,2,3,4 执行攻击动作 其他执行休闲动作
	{
		if(actionIndex=="0"||actionIndex=="1"||actionIndex=="2"||actionIndex=="3"||actionIndex=="4")
		{
			if(cdTime>UnityEngine.Time.realtimeSinceStartup)
				return;

			UnityEngine.GameObject go = GetHeroModel(heroId);
			if(go!=null)
			{
				EntitySkill entitySkill = go.GetComponent<EntitySkill>();
				entitySkill.ClickSound(heroId,System.Convert.ToInt32(actionIndex));
				cdTime = UnityEngine.Time.realtimeSinceStartup+entitySkill.UseSkillDisplay(System.Convert.ToInt32(actionIndex));
			}
		}
		else
		{
			HeroRandomAction(heroId);
		}
	}
	public void HeroRandomAction(string heroId)
	{
		if(cdTime>UnityEngine.Time.realtimeSinceStartup)
			return;

		UnityEngine.GameObject go = GetHeroModel(heroId);
		if(go!=null)
		{
			EntitySkill entitySkill = go.GetComponent<EntitySkill>();
			cdTime = UnityEngine.Time.realtimeSinceStartup+entitySkill.UseSkillRandom();
		}
	}
	/// <summary>
	/// Plays the action only when aniTime is 0. aniTime is read after that call, and the cooldown
	/// is set from it in either case.
	/// </summary>
	public void HeroAction(string heroId,string action)
	{
		if(cdTime>UnityEngine.Time.realtimeSinceStartup)
			return;

		UnityEngine.GameObject go = GetHeroModel(heroId);
		if(go!=null)
		{
			EntityAnimation entityAnimation = go.GetComponent<EntityAnimation>();
			if(entityAnimation.aniTime==0)
			{
				entityAnimation.DoAnimationOnce(action);
			}
			cdTime = UnityEngine.Time.realtimeSinceStartup + entityAnimation.aniTime;
		}
	}
	
	public void Remove(string name)
	{
		if(mrTextures.ContainsKey(name))
		{
			// Frees the stage object (with its cameras) and every render texture, as Clean does.
			UnityEngine.Object.Destroy(mrTextures[name].model);
			foreach (KeyValuePair<float,UnityEngine.RenderTexture> rt in mrTextures[name].rTexs) {
				UnityEngine.Object.Destroy(rt.Value);
			}
			mrTextures.Remove(name);
			// Re-lays out the remaining stages so that no gaps are left.
			UpdateGameObject();
		}
	}
	
	/// <summary>
	/// Places each live stage in the world at x = i × 30, y = 1000, keeping previews apart. The
	/// index counts only stages whose model still exists, so the third live stage lands at (60,
	/// 1000, 0).
	/// </summary>
	private void UpdateGameObject()
	{
		int i = 0;
		foreach(KeyValuePair<string,ModelRenderTexture> et in mrTextures)
		{
			if(et.Value.model!=null)
			{
				et.Value.model.transform.localScale = UnityEngine.Vector3.one;
				et.Value.model.gameObject.transform.position = new UnityEngine.Vector3(i*30f,1000,0);
				i++;
			}
		}
	}
	
	/// <summary>
	/// Discards previews left with no widget after their own Clean. Destroying the stage also takes
	/// the camera clones parented under it. Keys are collected first and removed after the loop,
	/// because a Dictionary cannot be changed while it is being enumerated.
	/// </summary>
	private void Clean()
	{
		List<string> rms = new List<string>();
		foreach(KeyValuePair<string,ModelRenderTexture> et in mrTextures)
		{
			if(et.Value == null) {
				rms.Add(et.Key);
			} else {
				et.Value.Clean();
				if(et.Value.uis.Count == 0)
				{
					rms.Add(et.Key);
					UnityEngine.Object.Destroy(et.Value.model);
					UnityEngine.Object.Destroy(et.Value.uiCam);
					foreach (KeyValuePair<float,UnityEngine.RenderTexture> rt in et.Value.rTexs) {
						UnityEngine.Object.Destroy(rt.Value);
					}
					et.Value.rTexs.Clear();
				}
			}
			
		}
		for(int i = 0;i<rms.Count;i++)
		{
			mrTextures.Remove(rms[i]);
		}
	}
	
	/// <summary>
	/// Iterates over a copy of the keys, so entries can be removed during the loop. Every entry
	/// before a reveal is counted down, but at most one model is revealed per frame because of the
	/// break. Any other entry whose time has run out waits for a later frame.
	/// </summary>
	void Update()
	{
		if(delayActive.Count>0)
		{
			List<UnityEngine.GameObject> keys = new List<UnityEngine.GameObject>(delayActive.Keys);
			foreach(UnityEngine.GameObject model in keys)
			{
				float time = delayActive[ model];
				time-=UnityEngine.Time.deltaTime;
				delayActive[model]=time;
				// A preview destroyed by Clean or Remove before its delay ends is dropped.
				if(model == null)
				{
					delayActive.Remove(model);
				}
				else if(time<0)
				{
					model.SetActive(true);
					delayActive.Remove(model);
					break;
				}
			}
		}
	}
}

#region private class

/// <summary>
/// Steps an AudioSource's volume by a fixed amount per DoFade call, assuming about 60 calls per
/// second. Example: time 2 gives a step of 1/120, about 0.0083, so a full fade takes about 120
/// calls.
/// </summary>
public class Fade
{
	public UnityEngine.AudioSource music;
	public float volume;
	public bool isFadeIn = true;
	private float time;
	
	public Fade(UnityEngine.AudioSource m,float t,bool fadeIn)
	{
		music = m;
		isFadeIn = fadeIn;
		time = t;
		volume = fadeIn?0.01f:1f;
	}
	
	/// <summary>
	/// Returns true once the fade has finished. A fade in stops at the "BGM" preference, or at 1
	/// when that preference is unset. A fade out stops the source once volume drops to 0 or below.
	/// The last step that crosses 0 is not written, so the source keeps its previous small volume
	/// until it is stopped.
	/// </summary>
	public bool DoFade()
	{
		float mo = 1f;
		if(UnityEngine.PlayerPrefs.HasKey ("BGM")) {
			mo = UnityEngine.PlayerPrefs.GetFloat ("BGM");
		}
		if(isFadeIn)
		{
			if(volume<mo)
			{
				volume+=1f/(time*60);
				music.volume = volume*1;
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			if(volume>0)
			{
				volume-=1f/(time*60);
				if(volume>0)
				{
					music.volume = volume*1;
				}
				return false;
			}
			else
			{
				music.Stop();
				return true;
			}
		}
	}
}

/// <summary>
/// Limits a sound to two plays per half-second window.
/// </summary>
public class SoundInfo
{
	public float life;
	public int cnt;
	
	public SoundInfo()
	{
		
	}
	
	/// <summary>
	/// Must be called every frame for the window to advance.
	/// </summary>
	public void Update()
	{
		life+=UnityEngine.Time.deltaTime;
		// Every 0.5 seconds the play count is cleared and a new period starts.
		if(life>=0.5f)
		{
			life = 0;
			cnt = 0;
		}
	}

	/// <summary>
	/// Counts a play whenever it returns false. Three calls within one window return false, false,
	/// true.
	/// </summary>
	public bool IsFull()
	{
		if(cnt>=2)
		{
			return true;
		}
		else
		{
			cnt++;
			return false;
		}
	}
}

#endregion

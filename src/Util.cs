/*
 * Static Unity helpers for finding and adding components, editing hierarchies and transforms,
 * converting between world, viewport, UI and pixel coordinates, turning script tables into plain
 * arrays, swapping gray shaders, computing weekdays and damage, and loading battle backgrounds.
 * Most overloads take a Component and forward its gameObject to a GameObject overload, so the null
 * checks and logic live in that one place. A null target usually makes a method return without
 * doing anything, or return null or Vector3.zero. The coordinate helpers all read
 * GameData.cameraMain and the UI root's manualHeight. The only state kept between calls is the
 * pair of background names that SetBattleBg uses to free the previous background.
 */
using UnityEngine;
using System.Collections;
using Scorpio;
using System.Text;

public static class Util
{
    //保存数据   
    public static void SetString1(string key, string value, string key1)
    {
        PlayerPrefs.SetString(value, key1);
    }
    //加载数据
    public static string GetString1(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(defaultValue, " ");
    }

    public static void AddComponent( Component com, ScriptTable table)
    {
		if( com == null )
		{
			return;
		}
		AddComponent(com.gameObject, table);
	}
	
    public static void AddComponent( GameObject obj, ScriptTable table)
    {
		if( obj == null )
		{
			return;
		}
		// The new ScriptComponent is bound to Launch.Script and the given table.
		// GetScriptComponent later finds it by its package and returns that same Table.
		ScriptComponent com = obj.AddComponent<ScriptComponent>();
		com.Initialize(Launch.Script, table);
	}

    public static object AddComponent( GameObject obj, System.Type type)
    {
		if( obj == null )
		{
			return null;
		}
		// Returns the component that Unity created, typed as object so script callers can take any
		// component type.
		return obj.AddComponent(type);
	}

    public static object GetComponent( Component com, System.Type type )
    {
		if( com == null ) 
		{
			return null;
		}
		
		return GetComponent(com.gameObject, type);
	}
	
    public static object GetComponent( GameObject obj, System.Type type )
    {
		if ( obj == null ) 
		{
			return null;
		}
		
		object o = obj.GetComponent(type);
		
		// Unity overrides Equals so that a destroyed or missing component compares equal to null
		// even when the C# reference is not null. Both checks are needed so that such objects come
		// back as a real null.
		if( (o == null) || o.Equals(null) )
		{
			return null;
		}
		
		return o;
	}
	
    public static object[] GetComponents( GameObject obj, System.Type type )
    {
		if ( obj == null ) 
		{
			return null;
		}
		
		object[] o = obj.GetComponents(type);
		
		// Returns null for the whole lookup if any one element is a destroyed or missing
		// component. An empty result passes through as an empty array.
		foreach( object e in o)
		{
			if( (e == null) || e.Equals(null) )
			{
				return null;
			}
		}
		
		return o;
	}
	
    public static object GetScriptComponent( GameObject obj, string package )
    {
		if( obj == null )
		{
			return null;
		}
		
		if( obj.GetComponents<ScriptComponent>() != null )
		{
			// Returns the Table of the first ScriptComponent whose package equals the given string
			// exactly, in the order GetComponents reports them. It returns null when none match.
			foreach ( ScriptComponent component in obj.GetComponents<ScriptComponent>() )
			{
				if( component.package == package )
				{
					return component.Table;
				}
			}
			
			return null;
		}
		
		return null;
	}
	
    public static object GetScriptComponent( Component com, string package )
    {
		if( com == null )
		{
			return null;
		}
		
		return GetScriptComponent( com.gameObject, package );
	}
	
    public static object FindChild( GameObject gameObject, string str, System.Type type )
    {
		if( gameObject == null )
		{
			return null;
		}
		return FindChild( gameObject.transform, str, type);
	}

    public static object FindChild(Component transform, string str, System.Type type)
    {
		GameObject go = FindChild(transform, str);
		
		if( go == null )
		{
			return null;
		}
		
		// Returns whatever GetComponent gives for the type, without the destroyed-object check
		// that GetComponent(GameObject, Type) applies.
		return go.GetComponent(type);
	}
	
    public static GameObject FindChild( GameObject gameObject, string str)
    {
		if( gameObject == null )
		{
			return null;
		}
		return FindChild( gameObject.transform, str);
	}

    public static GameObject FindChild(GameObject gameObject, int index)
    {
		if( gameObject == null )
		{
			return null;
		}
		// GetChild throws when index is outside 0 to childCount-1. Only a null gameObject is
		// turned into a null result.
		return gameObject.transform.GetChild(index).gameObject;
	}

    public static GameObject FindChild(Component trans, int index)
    {
		if( trans == null )
		{
			return null;
		}
		return trans.transform.GetChild(index).gameObject;
	}
	
    public static GameObject FindChild(Component transform, string str)
    {
		if( transform == null )
		{
			return null;
		}
		
		if (string.IsNullOrEmpty(str)) 
		{
			return null;
		}
		// Transform.Find searches direct children by name, and a '/'-separated path reaches deeper
		// levels. A null or empty name returns null before the search runs.
		Transform tf = transform.transform.Find(str);
		if( tf == null )
		{
			return null;
		}
		
		return tf.gameObject;
	}
	
    public static void AddChild(Component parent, GameObject child)
    {
		if( parent == null || child == null )
		{
			return;
		}
		AddChild(parent, child.transform);
	}
	
    public static void AddChild(GameObject parent, Component child)
    {
		if( parent == null || child == null )
		{
			return;
		}
		AddChild(parent.transform, child);
	}
	
    public static void AddChild(GameObject parent, GameObject child)
    {
		if( parent == null || child == null )
		{
			return;
		}
		AddChild(parent.transform, child.transform);
	}
	
    public static void AddChild(Component parent, Component child)
    {
		if( parent == null || child == null )
		{
			return;
		}
		// Setting parent keeps the world pose. The local resets that follow then place the child
		// at the parent's origin with unit scale and no rotation.
		child.transform.parent = parent.transform;
		child.transform.localScale = Vector3.one;
		child.transform.localPosition = Vector3.zero;
		child.transform.localEulerAngles = Vector3.zero;
		// Only the child root takes the parent's layer. Its descendants keep their own layers, so
		// use ChangeLayerRecursively when the whole subtree must match.
		child.gameObject.layer = parent.gameObject.layer;
	}

    public static void ClearChildren(Component com)
    {
		if( com == null )
		{
			return;
		}
		ClearChildren(com.gameObject);
	}

    public static void ClearChildren(GameObject obj)
    {
		if( obj == null )
		{
			return;
		}
		
		int count = obj.transform.childCount;
		// The children are copied into an array first so that the loop below indexes a fixed list
		// while objects are deactivated and destroyed.
		Transform[] delObjs = new Transform[count];
		for( int i = 0; i < count; ++i )
		{
			delObjs[i] = obj.transform.GetChild(i);
		}
		
		for( int j = 0; j < count; ++j )
		{
			// Destroy only takes effect at the end of the frame, so deactivating first hides each
			// child at once.
			delObjs[j].gameObject.SetActive(false);
			
			UnityEngine.Object.Destroy( delObjs[j].gameObject );
		}
		
		// Detaching makes childCount drop to zero straight away, even though the destroyed
		// children still exist until the frame ends.
		obj.transform.DetachChildren();
	}

    public static void DestroyGameObject(GameObject obj)
    {
        Object.Destroy(obj);
    }

    public static int GetChildCount(GameObject obj)
    {
        return obj.transform.childCount;
    }

    public static void ClearChildren(Component com, bool active)
    {
		if( com == null )
		{
			return;
		}
		ClearChildren(com.gameObject, active);
	}
	
    public static void ClearChildren(GameObject obj, bool active)
    {
		if( obj == null )
		{
			return;
		}
		
		int count = obj.transform.childCount;
		Transform[] delObjs = new Transform[count];
		for( int i = 0; i < count; ++i )
		{
			delObjs[i] = obj.transform.GetChild(i);
		}
		
		for( int j = 0; j < count; ++j )
		{
			// Only children whose own activeSelf equals active are destroyed. For example,
			// active=false removes the hidden children and keeps the visible ones. These children
			// are not detached, so childCount still includes them until the frame ends.
			if( delObjs[j].gameObject.activeSelf == active )
			{
				delObjs[j].gameObject.SetActive(false);
				
				UnityEngine.Object.Destroy( delObjs[j].gameObject );
			}
		}
	}

    public static void SetChildrenActive(GameObject obj, bool active)
    {
		if( obj == null )
		{
			return;
		}
		
		int count = obj.transform.childCount;
		Transform[] delObjs = new Transform[count];
		for( int i = 0; i < count; ++i )
		{
			delObjs[i] = obj.transform.GetChild(i);
		}
		
		for( int j = 0; j < count; ++j )
		{
			// Every direct child gets the same state. Deeper descendants keep their own activeSelf
			// but follow their parent's visibility.
			delObjs[j].gameObject.SetActive(active);
		}
	}
	
    public static void SetChildrenActive(Component com, bool active)
    {
		if( com == null )
		{
			return;
		}
		SetChildrenActive(com.gameObject, active);
	}
	
    public static void SetActive( GameObject obj, bool active )
    {
		// SetActive is called only when the state actually changes, which avoids redundant enable
		// or disable callbacks.
		if( obj != null && obj.activeSelf != active )
		{
			obj.SetActive(active);
		}
	}
	
    public static void SetActive( Component com, bool active )
    {
		if( com == null )
		{
			return;
		}
		SetActive( com.gameObject, active);
	}

    public static void SetLocalPosition(GameObject obj, float x, float y, float z)
    {
		if( obj == null )
		{
			return;
		}
		Vector3 pos = new Vector3(x, y, z);
		obj.transform.localPosition = pos;
	}

	/// <summary>
	/// Extension-method form of SetLocalPosition(GameObject, float, float, float), with the same
	/// behaviour.
	/// </summary>
	public static void setLocalPosition(this GameObject obj, float x, float y, float z)
	{
		if( obj == null )
		{
			return;
		}
		Vector3 pos = new Vector3(x, y, z);
		obj.transform.localPosition = pos;
	}
	
    public static void SetLocalPosition(GameObject obj, Vector3 pos)
    {
		if( obj == null )
		{
			return;
		}
		obj.transform.localPosition = pos;
	}

    public static void SetLocalPosition(Component com, float x, float y, float z)
    {
		if( com == null )
		{
			return;
		}
		Vector3 pos = new Vector3(x, y, z);
		SetLocalPosition(com.gameObject, pos);
	}
	
    public static void SetLocalPosition(Component com, Vector3 pos)
    {
		if( com == null )
		{
			return;
		}
		SetLocalPosition(com.gameObject, pos);
	}
	

    public static void SetPosition(GameObject obj, float x, float y)
    {
		if( obj == null )
		{
			return;
		}
		// Keeps the current local z and replaces only x and y, in local space.
		Vector3 pos = new Vector3(x, y, obj.transform.localPosition.z);
		SetLocalPosition(obj, pos);
	}
	
	public static void SetGrobalPosition(GameObject obj, float x, float y)
	{
		if( obj == null )
		{
			return;
		}
		// Works in world space, keeping the current world z.
		Vector3 pos = new Vector3(x, y, obj.transform.position.z);
		obj.transform.position = pos;
	}
	
	public static void SetUIPosition(GameObject obj, float x, float y)
	{
		if( obj == null )
		{
			return;
		}
		// The two-argument Vector3 constructor sets world z to 0.
		obj.transform.position = new Vector3(x, y);
	}
	
	public static void SetRotation(GameObject obj, float z)
	{
		if( obj == null )
		{
			return;
		}
		
		// Keeps the current world x and y Euler angles and replaces only z. The kept angles are
		// read back through eulerAngles, so they come as Unity's normalised values.
		obj.transform.rotation = Quaternion.Euler(obj.transform.eulerAngles.x, obj.transform.eulerAngles.y, z);
	}
	public static void SetRotationY(GameObject obj, float y)
	{
		if( obj == null )
		{
			return;
		}
		
		obj.transform.rotation = Quaternion.Euler(obj.transform.eulerAngles.x, y, obj.transform.eulerAngles.z);
	}
	
	public static Vector3 GetPos( GameObject obj )
	{
		if( obj != null )
		{	
			return obj.transform.position;
		}
		
		return Vector3.zero;
	}
	
	public static Vector3 GetPos( Component com )
	{
		// com itself is dereferenced before this check, so a null com is not handled here the way
		// a null GameObject is in the overload above.
		if( com.gameObject != null )
		{	
			return GetPos( com.gameObject );
		}
		
		return Vector3.zero;
	}
	
    public static void MoveBy(Component com, Vector3 dPos)
    {
		if( com == null )
		{
			return;
		}
		MoveBy(com.gameObject, dPos);
	}
	
    public static void MoveBy(GameObject obj, Vector3 dPos)
    {
		if( obj == null )
		{
			return;
		}
		// Offsets in world space, unlike the SetLocal* helpers.
		obj.transform.position += dPos;
	}
	
    public static void MoveBy( GameObject obj, float x, float y, float z )
    {
    	if( obj == null )
		{
			return;
		}
		Vector3 pos = new Vector3(x, y, z);
		obj.transform.position += pos;
    }

    public static void SetLocalScale(GameObject obj, float x, float y, float z)
    {
		if( obj == null )
		{
			return;
		}
		Vector3 scale = new Vector3(x, y, z);
		obj.transform.localScale = scale;
	}
	
	public static void SetScale( GameObject obj, float x)
	{
		if( obj == null )
		{
			return;
		}
		// Sets a uniform local scale, so x=2 gives (2, 2, 2).
		Vector3 scale = new Vector3(x, x, x);
		obj.transform.localScale = scale;
	}
	
	public static void SetScaleX(GameObject obj, float x)
	{
		if( obj == null )
		{
			return;
		}
		Vector3 scale = new Vector3(x, obj.transform.localScale.y, obj.transform.localScale.z);
		obj.transform.localScale = scale;
	}

	public static void SetScaleY(GameObject obj, float y)
	{
		if( obj == null )
		{
			return;
		}
		Vector3 scale = new Vector3(obj.transform.localScale.x, y, obj.transform.localScale.z);
		obj.transform.localScale = scale;
	}
	
	public static void SetZOrder(GameObject obj, float z)
	{
		if( obj == null )
		{
			return;
		}
		// Changes only the local z, which is used here as a draw-order depth. Local x and y are
		// kept.
		Vector3 pos = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, z);
		obj.transform.localPosition = pos;
	}

    public static void SetLocalScale(GameObject obj, Vector3 scale)
    {
		if( obj == null )
		{
			return;
		}
		obj.transform.localScale = scale;
	}

    public static void SetLocalScale(Component com, float x, float y, float z)
    {
		if( com == null )
		{
			return;
		}
		Vector3 scale = new Vector3(x, y, z);
		SetLocalScale(com.gameObject, scale);
	}
	
    public static void SetLocalScale(Component com, Vector3 scale)
    {
		if( com == null )
		{
			return;
		}
		SetLocalScale(com.gameObject, scale);
	}


	public static void ParticleSystem2(ParticleSystem pa)
	{
		// Simulate with time 0, withChildren true and restart true resets this system and its
		// child systems to their start.
		pa.Simulate(0.0f, true, true);
	}

    public static Vector3 PlaneRayIntersection(Plane p, Ray r)
    {
        float enter;
        // Raycast is false when the ray is parallel to the plane or points away from it. In those
        // cases Vector3.zero is returned.
        if (p.Raycast(r, out enter))
        {
            return r.GetPoint(enter);
        }
        else
        {
            return Vector3.zero;
        }
    }

    public static Vector3 Add3(params Vector3[] vs)
    {
        // At least one vector must be passed. An empty call throws when vs[0] is read.
        Vector3 va = vs[0];

        for (int i = 1; i < vs.Length; i++)
            va += vs[i];

        return va;
    }

    public static Vector3 Neg3(Vector3 v)
    {
        return -v;
    }

	public static  Vector3 ClampToScreen(Vector3 pos, float size = 100)
	{
		return ClampToScreenAdvanced(pos, size);
	}
	public static  Vector3 ClampToScreenAdvanced(Vector3 pos, float size, float topPadding = 0, float botPadding = 0, float leftPadding = 0, float rightPadding = 0 )
	{
		// The screen size is measured in UI units. Height is the UI root's manualHeight and width
		// is height times the main camera's aspect, with the origin at the screen centre.
		int screenHeight = Singleton<UIManager>.Instance.uiRoot.manualHeight;
		float screenWidth = screenHeight * GameData.cameraMain.aspect;
		
		// size shrinks the area so that an element of that size stays fully inside. For example,
		// manualHeight 720, aspect 16/9 and size 100 give right 590 and top 310.
		float right = (screenWidth - size) * 0.5f;
		float left = -right;
		
		float top = (screenHeight - size) * 0.5f;
		float bottom = -top;

		left += leftPadding;
		right -= rightPadding;
		bottom += botPadding;
		top -= topPadding;
		
		// if out of screen boundaries.
		bool x1 = pos.x < left;
		bool x2 = pos.x > right;
		bool y1 = pos.y < bottom;
		bool y2 = pos.y > top;
		if(x1 || x2 || y1 || y2)
		{
			// calculate k.
			float k = pos.y / pos.x;
			// Each candidate is where the line from the origin through pos, of slope k, meets one
			// boundary: the left or right edge at a fixed x, or the bottom or top edge at a fixed
			// y.
			float[] xs = {left, right, bottom / k, top / k};
			float[] ys = {k * left, k * right, bottom, top};
			
			// find nearest boundary position.
			float min = 100000000;
			Vector3 np = Vector3.zero;
			for(int i = 0; i < 4; i++)
			{
				// A candidate is skipped when it lies on the opposite side from an edge that was
				// crossed. For example, if pos is past the right edge, the left-edge point is
				// skipped.
				bool isOk = x2 && i==0 || x1 && i==1 || y2 && i==2 || y1 && i==3;
				if(!isOk)
				{
					// Of the remaining candidates, the one with the smallest squared distance to
					// the origin wins. With the numbers above and pos (1000, 200), k is 0.2 and
					// the right edge gives (590, 118) with distance 362024. The top and bottom
					// edges give distance 2498600, so (590, 118) wins.
					float distance = xs[i] * xs[i] + ys[i] * ys[i];
					if(distance < min)
					{
						min = distance;
						np.x = xs[i];
						np.y = ys[i];
					}
				}
			}
			// np starts from Vector3.zero, so a clamped result always has z set to 0.
			pos = np;
		}
		return pos;
	}



    public static RenderTexture NewRenderTextureToCam(int w, int h, int d, Camera cam, UITexture tex)
    {
        // The caller owns the new RenderTexture. The camera renders into it and the UITexture
        // shows the same texture.
        RenderTexture rt = new RenderTexture(w, h, d);

        cam.targetTexture = rt;

        tex.mainTexture = cam.targetTexture;

        return rt;
    }

	public static void SetLocalEulerAngles(GameObject obj, float x, float y, float z)
	{
        if (obj == null)
        {
            return;
        }
        Vector3 euler = new Vector3(x, y, z);
        obj.transform.localEulerAngles = euler;
    }

    public static void SetLocalEulerAngles(Component com, float x, float y, float z)
    {
        if (com == null)
        {
            return;
        }

        Vector3 euler = new Vector3(x, y, z);
		com.transform.localEulerAngles = euler;
	}
	
    public static void SetLocalEulerAngles(GameObject obj, Vector3 euler)
    {
		if( obj == null )
		{
			return;
		}
		obj.transform.localEulerAngles = euler;
	}
	
    public static void SetLocalEulerAngles(Component com, Vector3 euler)
    {
		if( com == null )
		{
			return;
		}
		SetLocalEulerAngles(com.gameObject, euler);
	}

    public static int Range(int min, int max)
    {
        // The integer overload of Random.Range excludes max, so Range(1, 4) gives 1, 2 or 3.
        return Random.Range(min, max);
    }

    public static System.Collections.Hashtable TableToHash(ScriptTable table)
    {
		System.Collections.Hashtable hash = new System.Collections.Hashtable();
		
		// Walks the table in the order of its Keys. Each value is fetched with the key's string
		// form and stored under the original key object.
		for(int i = 0; i < table.Count(); i++)
        {
            object key = table.Keys[i];
            ScriptObject obj = table.GetValue(key.ToString());
            hash.Add(key, obj.ObjectValue);
        }
		
		return hash;
	}

    public static object[] TableToArray(ScriptTable table)
    {
        // Values are placed in the order of the table's Keys and the keys themselves are dropped.
        object[] objArr = new object[table.Count()];
        for (int i = 0; i < table.Count(); i++)
        {
            object key = table.Keys[i];
            ScriptObject obj = table.GetValue(key.ToString());
            objArr[i] = obj.ObjectValue;
        }

        return objArr;
    }

    public static object[] ArrayToArray(ScriptArray array)
    {
        object[] objArr = new object[array.Count()];

        for (int i = 0; i < array.Count(); i++)
        {
            // Unwraps each script value into its plain .NET object, keeping array order.
            ScriptObject obj = array.GetValue(i);
            objArr[i] = obj.ObjectValue;
        }

        return objArr;
    }

    public static void SendMessage(GameObject go, string funcName, object[] p)
    {
        if (go != null)
			go.SendMessage(funcName, p);
	}
	
    public static void SendMessageToChildren(GameObject go, string funcName, object p)
    {
		// p is wrapped in a one-element array, so each receiver gets an object[] and not p itself.
		object[] param = {p};
        if (go != null)
        {
            // Only direct children receive the message. Deeper descendants are not visited.
            for (int i = 0; i < go.transform.childCount; i++)
            {
                go.transform.GetChild(i).gameObject.SendMessage(funcName, param);
            };
		}
	}
	
	
	public static int CaculateWeekDay()
	{
		// Uses the device's local time and maps Monday to 1 up to Sunday 7.
		System.DateTime now = System.DateTime.Now;
		int result = 1;
		if (now.DayOfWeek == System.DayOfWeek.Monday)
		{
			result = 1;
		}	
		else if (now.DayOfWeek == System.DayOfWeek.Tuesday)
		{
			result = 2;
		}      
		else if (now.DayOfWeek == System.DayOfWeek.Wednesday)
		{
			result = 3;
		}      
		else if (now.DayOfWeek == System.DayOfWeek.Thursday)
		{
			result = 4;
		}      
		else if (now.DayOfWeek == System.DayOfWeek.Friday)
		{
			result = 5;
		}      
		else if (now.DayOfWeek == System.DayOfWeek.Saturday)
		{
			result = 6;
		}      
		else if (now.DayOfWeek == System.DayOfWeek.Sunday)
		{
			result = 7;
		}
		
		return result;
	}

    public static int CaculateOffsetWeekDay()
    {
        System.DateTime dt = System.DateTime.UtcNow;

        // The UTC time is moved forward four hours before the weekday is taken, so the day changes
        // at 20:00 UTC.
        dt = dt.AddHours(4);

        int year = dt.Year;
        int month = dt.Month;
        int day = dt.Day;

        if (month == 1)
        {
            month = 13;
            year--;
        }
        if (month == 2)
        {
            month = 14;
            year--;
        }

        // Zeller-style weekday formula: January and February count as months 13 and 14 of the
        // previous year. The "% 7 + 1" gives Monday 1 through Sunday 7, as CaculateWeekDay does.
        int result = (day + 2 * month + 3 * (month + 1) / 5 + year + year / 4 - year / 100 + year / 400) % 7 + 1;

        return result;
    }

    public static string CaculateOffsetDay(long num)
    {
        string result = string.Empty;
        System.DateTime date = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

        // num counts milliseconds since the Unix epoch. The local-time round trip converts the
        // value back to UTC.
        date = date.AddMilliseconds(num).ToLocalTime().ToUniversalTime();

        // The same four-hour shift as CaculateOffsetWeekDay is applied before formatting. For
        // example, num 72,000,000 (20 hours) plus 4 hours lands exactly on the start of the day
        // after the epoch.
        result = date.AddHours(4).ToString("yyyyMMdd");

        return result;
    }

    public static Vector3 ScreenToWorldPoint(object pos)
	{
		Vector3 screenPos = Vector3.zero;
		// A Vector2 gives z 0 and a Vector3 is used as it is. Any other type leaves screenPos at
		// zero.
		if( pos.GetType() == typeof(UnityEngine.Vector2) )
		{
			screenPos.x = ((Vector2)pos).x;
			screenPos.y = ((Vector2)pos).y;
		}
		else if( pos.GetType() == typeof(UnityEngine.Vector3) )
		{
			screenPos = (Vector3)pos;
		}

		return GameData.cameraMain.ScreenToWorldPoint(screenPos);
    }

    public static Vector2 WorldToScreenPoint(Vector3 pos)
    {
        Vector2 sPos = Vector2.zero;

        Camera cam = GameData.cameraMain;
		
        // The viewport coordinate is in 0 to 1 across the camera. Its z is dropped from the
        // returned Vector2.
        Vector3 vPos = cam.WorldToViewportPoint(pos);

        // The camera's pixelRect offset is added on both axes.
        sPos.x = vPos.x * cam.pixelWidth + cam.pixelRect.x;
        sPos.y = vPos.y * cam.pixelHeight + cam.pixelRect.y;
		
        return sPos;
    }

	//将世界坐标转换成UI坐标
    public static Vector3 WorldToUIPosition(Vector3 p)
	{
		Camera cam = GameData.cameraMain;
		if( !cam || !Singleton<UIManager>.Instance.uiRoot)
		{
			return Vector3.zero;
		}
		// Viewport x and y are mapped from 0 to 1 onto UI units centred on the screen. With
		// manualHeight 720 and aspect 16/9 the width is 1280, so viewport x 0.75 gives 960 - 640 =
		// 320.
		Vector3 vp = cam.WorldToViewportPoint(p);
		vp.x = Singleton<UIManager>.Instance.uiRoot.manualHeight * cam.aspect * vp.x - Singleton<UIManager>.Instance.uiRoot.manualHeight*cam.aspect*0.5f;
		vp.y = Singleton<UIManager>.Instance.uiRoot.manualHeight*vp.y - Singleton<UIManager>.Instance.uiRoot.manualHeight*0.5f;
		return vp;
	}

	//将UI坐标转换成世界坐标
    public static Vector3 UIPositionToWorld(Vector3 p)
    {
        Camera cam = GameData.cameraMain;

        if (!cam || !Singleton<UIManager>.Instance.uiRoot)
        {
            return Vector3.zero;
        }
		
        // Inverse of WorldToUIPosition: UI x 320 at width 1280 gives (320 + 640) / 1280 = 0.75 in
        // viewport space. p.z passes through unchanged as the distance from the camera.
        p.x = (p.x + Singleton<UIManager>.Instance.uiRoot.manualHeight * cam.aspect * 0.5f) / (Singleton<UIManager>.Instance.uiRoot.manualHeight * cam.aspect);
        p.y = (p.y + Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f) / Singleton<UIManager>.Instance.uiRoot.manualHeight;

        Vector3 wp = cam.ViewportToWorldPoint(p);

        return wp;
    }

    public static Vector3 UIPositionToPixel(Vector3 uipos)
    {
        Camera cam = GameData.cameraMain;

        if (!cam || !Singleton<UIManager>.Instance.uiRoot)
        {
            return Vector3.zero;
        }

        Vector3 Pixelpos = new Vector3();

        float width = Singleton<UIManager>.Instance.uiRoot.manualHeight * cam.aspect;
        float height = Singleton<UIManager>.Instance.uiRoot.manualHeight;

        // These ratios scale UI units to actual screen pixels. For example, a 1920-pixel-wide
        // screen and a UI width of 1280 give a ratio of 1.5.
        float ratiow = Screen.width / width;
        float ratioh = Screen.height / height;

        // Moves the origin from the screen centre to the bottom-left corner, then scales to
        // pixels. UI x 0 at width 1280 and ratio 1.5 gives pixel x 960.
        Pixelpos.x = (uipos.x + width * 0.5f) * ratiow;
        Pixelpos.y = (uipos.y + height * 0.5f) * ratioh;

        return Pixelpos;
    }

    public static void TextureToGray(UITexture uiTex,bool isPainting)
    {
        if (uiTex != null)
        {
            // On iOS with isPainting, only the material's shader is replaced and the method
            // returns. Both textures are read before the swap and set again after it, so the
            // material keeps them.
            if(GameData.isIOS&&isPainting)
            {
                if (uiTex.material != null)
                {
                    Texture tex1 = uiTex.material.GetTexture("_MainTex");
                    Texture tex2 = uiTex.material.GetTexture("_AlphaTex");
                    uiTex.material.shader = Shader.Find("Unlit/TextureGray(R+A)");
                    uiTex.material.SetTexture("_MainTex", tex1);
                    uiTex.material.SetTexture("_AlphaTex", tex2);
                }
                return;
            }

            if (uiTex.material != null)
            {
                uiTex.SwitchMaterial(false);
            }
            else
            {
                // Without a material the UITexture's own shader is set to the gray variant.
                uiTex.shader = Shader.Find("Unlit/Gray Transparent Colored");
            }
        }
    }

    public static void SpriteToGray(UISprite uiSprite)
    {
        if (uiSprite != null)
        {
            uiSprite.material.shader = Shader.Find("Sprites/Gray");
        }
    }

    public static void SpriteToNormal(UISprite uiSprite)
    {
        if (uiSprite != null)
        {
            uiSprite.material.shader = Shader.Find("Unlit/Transparent Colored");
        }
    }

    public static void UISpriteToGray(UISprite uiSprite,bool isGray)
    {
        if(uiSprite!=null)
        {
            // isGray is passed straight through to UISprite.SetEnabled.
            uiSprite.SetEnabled(isGray);
        }
    }

    public static void SetEnabled(Component com, bool isGray)
    {
        if(com ==null)
        {
            return;
        }

        // The type test is exact, so subclasses of UISprite or UITexture match neither branch and
        // nothing changes.
        if (com.GetType() == typeof(UISprite))
            com.GetComponent<UISprite>().SetEnabled(isGray);
        else if (com.GetType() == typeof(UITexture))
        {
            UITexture tex = com.GetComponent<UITexture>();
            // For textures, false switches to gray and true restores the normal look.
            if (!isGray)
                Util.TextureToGray(tex, false);
            else
                Util.TextureToNormal(tex, false);
        }
    }

    public static void TextureToNormal(UITexture uiTex, bool isPainting)
    {
        if (uiTex != null)
        {
            if(GameData.isIOS&&isPainting)
            {
                if (uiTex.material != null)
                {
                    Texture tex1 = uiTex.material.GetTexture("_MainTex");
                    Texture tex2 = uiTex.material.GetTexture("_AlphaTex");
                    // Mirrors the iOS branch of TextureToGray, with the normal shader and the same
                    // two textures kept.
                    uiTex.material.shader = Shader.Find("Unlit/TextureNormal(R+A)");
                    uiTex.material.SetTexture("_MainTex", tex1);
                    uiTex.material.SetTexture("_AlphaTex", tex2);
                }
                return;
            }

            if (uiTex.material != null)
            {
                uiTex.SwitchMaterial(true);
            }
            else
            {
                uiTex.shader = Shader.Find("Unlit/Transparent Colored");
            }
        }
    }

    public static void CopyToClipboard(string txt)
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("ClipText", txt);
    }

    public static string StringReverse(string str)
    {
        string temp_str = string.Empty;

        foreach (char t in str)
        {
            // Prepends each character, so "abc" builds "a", then "ba", then "cba".
            temp_str = t + temp_str;
        }

        return temp_str;
    }
    #region gameobject设置系列

    public static Transform GetParent(Transform t, string parentName)
    {
        Transform current = t;
        // The search starts at t itself and then climbs the parents. It returns the first
        // transform with an exactly matching name, or null if the root is passed without a match.
        while (current != null)
        {
            if (current.name == parentName)
                break;
            current = current.parent;
        }
        return current;

    }

    public static void ChangeLayerRecursively(Transform t, int layerMask)
    {
        if (t == null)
        {
            return;
        }

        // The value is stored as a layer number in GameObject.layer and is applied to t and every
        // descendant, depth first.
        t.gameObject.layer = layerMask;
        for (int iChild = 0; iChild < t.childCount; iChild++)
        {
            Transform tChild = t.GetChild(iChild);
            ChangeLayerRecursively(tChild, layerMask);
        }
    }

    /// <summary>
    /// 修改特效层级(粒子特效)
    /// </summary>
    /// <param name="t"></param>
    /// <param name="tagName"></param>
    public static void ChangeTagRecursively(Transform t, string tagName)
    {
        if (t == null)
        {
            return;
        }

        // Every object in the subtree gets the same tag. Unity requires the tag to be defined in
        // the project's tag list.
        t.gameObject.tag = tagName;
        for (int iChild = 0; iChild < t.childCount; iChild++)
        {
            Transform tChild = t.GetChild(iChild);
            ChangeTagRecursively(tChild, tagName);
        }
    }

    public static void ChangeTagAndLayerRecursively(Transform t, string tagName, int layerMask)
    {
        if (t == null)
        {
            return;
        }

        t.gameObject.tag = tagName;
        t.gameObject.layer = layerMask;
        for (int iChild = 0; iChild < t.childCount; iChild++)
        {
            Transform tChild = t.GetChild(iChild);
            ChangeTagAndLayerRecursively(tChild, tagName, layerMask);
        }
    }
    public static Transform FindChildRecursively(Transform parent, string childName)
    {
        // GetComponentsInChildren includes parent itself and, by default, only active objects. The
        // first name that contains childName as a substring is returned, so "Bg" would also match
        // "Bg_A".
        Transform[] allChild = parent.GetComponentsInChildren<Transform>();

        foreach (Transform ch in allChild)
        {
            if (ch.name.Contains(childName))
                return ch;
        }

        return null;
    }

    /// <summary>
    /// 上下Y轴方向，查找到地形的高度点
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetGroundPos(Vector3 p)
    {
        Vector3 p0 = p;
        if (Terrain.activeTerrain != null)
        {
            // Only y is replaced, with the active terrain's sampled height at x and z. Without an
            // active terrain the point is returned unchanged.
            p0.y = Terrain.activeTerrain.SampleHeight(p);
        }

        return p0;
    }
    #endregion


    #region NGUI动画
    /// <summary>
    /// 左右摇摆
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="endP"></param>
    /// <param name="time"></param>
    public static void SetTweenPosition(GameObject gameObject, float endP, float time)
    {
        // Begin sets the target to local (endP, 0, 0). The next line overrides the start so the
        // tween begins from the current local position.
        TweenPosition tp = TweenPosition.Begin(gameObject, time, new Vector3(endP, 0f, 0f));
        tp.from = gameObject.transform.localPosition;
        tp.PlayForward();
    }

    public static void PlayTweenPosition(TweenPosition obj, bool b)
    {
        if (b)
        {
            // true plays toward the tween's end value and false plays back toward its start.
            obj.PlayForward();
        }
        else
        {
            obj.PlayReverse();
        }

    }

    public static void PlayTweenRotation(TweenRotation obj, bool b)
    {
        if (b)
        {
            obj.PlayForward();
        }
        else
        {
            obj.PlayReverse();
        }

    }

    public static void PlayTweenScale(TweenScale obj)
    {
        // Resetting first makes every call replay the scale tween from its start value.
        obj.ResetToBeginning();
        obj.Play();
    }

    #endregion

	/// <summary>
	/// 计算伤害
	/// </summary>
	/// <param name="attack">角色攻击力</param>
	/// <param name="srcAttr">攻击方数据</param>
	/// <param name="destAttr">防御方数据</param>
	/// <returns>返回伤害和暴击提示</returns>
	public static Damage CalculateDamage(float attack, EntityAttribute srcAttr, EntityAttribute destAttr)
	{
		Damage damageReturn = new Damage();
		float damage = 0f;
		// Rates are percentages. A roll from 0 to 100 above dest dodge minus src precision is a
		// hit. For example, dodge 30 and precision 10 give 20, so a roll of 15 is a miss.
		float dodgeRate = destAttr.dodgeRate - srcAttr.precisionRate;
		float randDodgeRate = UnityEngine.Random.Range(0f, 100f);
		
		if (randDodgeRate > dodgeRate)
		{
			float combatParam = Singleton<StaticDataManager>.Instance.GetFloat("GameParams", "Combat_parameters");
			float randCritRate = UnityEngine.Random.Range(0f, 100f);
			int reducedParams = Singleton<StaticDataManager>.Instance.GetInt("GameParams", "ReducedParams");
			float ignoreRate = destAttr.ignoreDamageRate + destAttr.ignoreDamagePer;
				
			// A crit happens when the attacker's critRate is at least a second 0 to 100 roll.
			if (srcAttr.critRate >= randCritRate)
			{
				// Damage is attack times (1 - ignoreRate) divided by the Combat_parameters value,
				// doubled on a crit. Attack 1000, ignoreRate 0.2 and parameter 2 give 400, or 800
				// on a crit.
				damage = attack * (1 - ignoreRate) / combatParam * 2;
				damageReturn.text = GameData.GetTextById(10001102);
				damageReturn.crit = true;
			}
			else
			{
				damage = attack * (1 - ignoreRate) / combatParam;
				damageReturn.text = string.Empty;
			}
			
			damageReturn.damage = damage;
		}
		else
		{
			damageReturn.damage = 0;
			// A dodge deals 0 damage and sets the text from the game's text table.
			damageReturn.text = GameData.GetTextById(10001101);
		}
		
		return damageReturn;
	}

    /// <summary>
    /// These hold the icon names of the background last set, so that the next call can free them
    /// when the names change.
    /// </summary>
    private static string oldBgName1 = string.Empty;
    private static string oldBgName2 = string.Empty;

    /// <summary>
    /// 设置界面背景
    /// </summary>
    /// <param name="curBg">当前背景对象</param>
    /// <param name="BgName">要设置的背景图名字</param>
    /// <param name="Done">加载完了回调</param>
    public static void SetBattleBg(GameObject curBg, string BgName, object Done = null)
    {
        ResManager.voidDelegate onDone;
        // A ".stage01" part is removed from the name before the two halves are built as the _1 and
        // _2 icon paths.
        BgName = BgName.Replace(".stage01", string.Empty);
        // Done may be a ResManager.voidDelegate or a script function. Any other type, or null,
        // means no completion callback.
        if (Done == null)
            onDone = null;
        else if (Done.GetType() == typeof(ResManager.voidDelegate))
            onDone = Done as ResManager.voidDelegate;
        else if (Done.GetType() == typeof(ScriptFunction))
            onDone = delegate () { (Done as ScriptFunction).call(); };
        else
            onDone = null;
        
        string bgName1 = "CN/UIEditor/" + BgName + "_1";
        string bgName2 = "CN/UIEditor/" + BgName + "_2";
        // Done runs once, after both background halves have loaded.
        int halvesLeft = 2;

        Singleton<ResManager>.Instance.PreLoadIcon(bgName1, delegate()
        {
            if (curBg != null)
            {
                Texture bgTex = Singleton<ResManager>.Instance.GetIcon(bgName1);
                // The first half goes to the child Bg_A and the second to Bg_B. Both children need
                // a MeshRenderer, or the assignment throws.
                curBg.transform.Find("Bg_A").GetComponent<MeshRenderer>().material.mainTexture = bgTex;
            }

            // onDone is checked before the decrement, so the counter only moves when a callback
            // exists.
            if (onDone != null && --halvesLeft == 0)
            {
                onDone();
            }
        });

        Singleton<ResManager>.Instance.PreLoadIcon(bgName2, delegate()
        {
            if (curBg != null)
            {
                Texture bgTex = Singleton<ResManager>.Instance.GetIcon(bgName2);
                curBg.transform.Find("Bg_B").GetComponent<MeshRenderer>().material.mainTexture = bgTex;
            }

            if (onDone != null && --halvesLeft == 0)
            {
                onDone();
            }
        });
        
        //销毁储存的图片内存
        if (oldBgName1 != string.Empty && oldBgName1 != bgName1)
        {
            // Old icons are destroyed only when their names differ, so setting the same background
            // again keeps the textures that are still in use.
            Singleton<ResManager>.Instance.DestroyObj("icon", oldBgName1);
        }

        if (oldBgName2 != string.Empty && oldBgName2 != bgName2)
        {
            Singleton<ResManager>.Instance.DestroyObj("icon", oldBgName2);
        }

        //存储图片名
        oldBgName1 = bgName1;
        oldBgName2 = bgName2;

        // Called after both PreLoadIcon requests and the name updates.
        Singleton<ResManager>.Instance.BeginLoad(true);
    }

    public static int GetStringLength(string value)
    {
        // Logs the length at error level before returning it.
        Debug.LogError(value.Length);

        return value.Length;
    }

    public static int ToInt32(int num)
    {
        return System.Convert.ToInt32(num);
    }
	
	/// <summary>
	/// 设置子控件层级
	/// </summary>
	/// <param name="go"></param>
	/// <param name="parent"></param>
	public static void SetParentWidget( GameObject go, GameObject parent )
	{
		// go is not reparented here. Only its local position and scale are reset.
		go.transform.localPosition = new Vector3(0, 0, 0);
		go.transform.localScale = new Vector3(1, 1, 1);
		
		UISortBehavior[] uibs = go.GetComponentsInChildren<UISortBehavior>();

		for(int i=0; i<uibs.Length; i++)
		{
			// Each UISortBehavior under go is placed behind parent's UISprite. If parent has none,
			// the nearest UISprite found from go upward is used.
			UISprite ui = parent.GetComponent<UISprite>();
			
			if(ui == null)
				ui = go.GetComponentInParent<UISprite>();
		
			uibs[i].widgetInFrontOfMe = ui;
		}
	}
	
	public static void SetColor(UISprite sprite, float x, float y, float z)
	{
		// The three-argument Color constructor sets alpha to 1, so any transparency set earlier is
		// replaced.
		sprite.color = new Color(x, y, z);
	}
}

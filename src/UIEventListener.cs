/*
 * Forwards the input events that reach this GameObject to public delegate fields, passing the
 * owning GameObject as the first argument of each. The private handlers take no caller in this
 * class, so Unity can reach them only by message name. Callers obtain the component through Get,
 * then assign typed delegates directly or go through the write-only object properties, which also
 * accept a Scorpio ScriptFunction or an XLua LuaFunction and wrap it in a closure of the matching
 * delegate type. OnClick is throttled by interval against delay. OnClick and OnPress play a sound
 * chosen by audioName.
 */
using UnityEngine;
using Scorpio;
using XLua;

/// <summary>
/// Lists the component in the Unity editor's Add Component menu under this path.
/// </summary>
[AddComponentMenu("NGUI/Internal/Event Listener")]
public class UIEventListener : MonoBehaviour
{
    /// <summary>
    /// Accepts an untyped value so script code can assign a handler. The match uses GetType
    /// equality, so only these exact runtime types are recognised. A null or any other type clears
    /// onSubmit instead of leaving the previous handler in place.
    /// </summary>
    public object _onSubmit
    {
        set
        {
            if (value == null)
            {
                this.onSubmit = null;
                return;
            }
            if (value.GetType() == typeof(VoidDelegate))
            {
                this.onSubmit = (VoidDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                // The closure captures value, so the script function stays referenced for as long
                // as onSubmit holds this delegate. Each call packs the GameObject into a new
                // one-element argument array.
                this.onSubmit = delegate(GameObject go)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onSubmit = delegate(GameObject go)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            // Reached for any type not matched above, for example a string or a delegate of
            // another signature, which silently removes the handler.
            this.onSubmit = null;
        }
    }

    /// <summary>
    /// Feeds onClick, the handler read by OnClick below. A script function set here is throttled
    /// and plays the click sound exactly like a typed delegate.
    /// </summary>
    public object _onClick
    {
        set
        {
            if (value == null)
            {
                this.onClick = null;
                return;
            }
            if (value.GetType() == typeof(VoidDelegate))
            {
                this.onClick = (VoidDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onClick = delegate(GameObject go)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onClick = delegate(GameObject go)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            this.onClick = null;
        }
    }

    public object _onDoubleClick
    {
        set
        {
            if (value == null)
            {
                this.onDoubleClick = null;
                return;
            }
            if (value.GetType() == typeof(VoidDelegate))
            {
                this.onDoubleClick = (VoidDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onDoubleClick = delegate(GameObject go)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onDoubleClick = delegate(GameObject go)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            this.onDoubleClick = null;
        }
    }

    /// <summary>
    /// Same conversion as the single-argument properties, but for the two-argument BoolDelegate
    /// shape. The bool state is boxed into the second slot of the argument array.
    /// </summary>
    public object _onHover
    {
        set
        {
            if (value == null)
            {
                this.onHover = null;
                return;
            }
            if (value.GetType() == typeof(BoolDelegate))
            {
                this.onHover = (BoolDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                // Script functions receive two arguments in the order GameObject, then hover
                // state.
                this.onHover = delegate(GameObject go, bool state)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        state
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onHover = delegate(GameObject go, bool state)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        state
                    });
                };
                return;
            }
            this.onHover = null;
        }
    }

    /// <summary>
    /// Feeds onPress. OnPress also uses this handler to decide whether a release sound plays.
    /// </summary>
    public object _onPress
    {
        set
        {
            if (value == null)
            {
                this.onPress = null;
                return;
            }
            if (value.GetType() == typeof(BoolDelegate))
            {
                this.onPress = (BoolDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onPress = delegate(GameObject go, bool state)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        state
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onPress = delegate(GameObject go, bool state)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        state
                    });
                };
                return;
            }
            this.onPress = null;
        }
    }

    public object _onSelect
    {
        set
        {
            if (value == null)
            {
                this.onSelect = null;
                return;
            }
            if (value.GetType() == typeof(BoolDelegate))
            {
                this.onSelect = (BoolDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onSelect = delegate(GameObject go, bool state)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        state
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onSelect = delegate(GameObject go, bool state)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        state
                    });
                };
                return;
            }
            this.onSelect = null;
        }
    }

    /// <summary>
    /// The float delta reaches the script as a boxed value in the second array slot.
    /// </summary>
    public object _onScroll
    {
        set
        {
            if (value == null)
            {
                this.onScroll = null;
                return;
            }
            if (value.GetType() == typeof(FloatDelegate))
            {
                this.onScroll = (FloatDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onScroll = delegate(GameObject go, float delta)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        delta
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onScroll = delegate(GameObject go, float delta)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        delta
                    });
                };
                return;
            }
            this.onScroll = null;
        }
    }

    /// <summary>
    /// Vector2 is a struct, so each call boxes the delta into the argument array.
    /// </summary>
    public object _onDrag
    {
        set
        {
            if (value == null)
            {
                this.onDrag = null;
                return;
            }
            if (value.GetType() == typeof(VectorDelegate))
            {
                this.onDrag = (VectorDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onDrag = delegate(GameObject go, Vector2 delta)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        delta
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onDrag = delegate(GameObject go, Vector2 delta)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        delta
                    });
                };
                return;
            }
            this.onDrag = null;
        }
    }


    /// <summary>
    /// Feeds onDragStart, which OnDragStart calls without checking the collider.
    /// </summary>
    public object _onDragStart
    {
        set
        {
            if (value == null)
            {
                this.onDragStart = null;
                return;
            }
            if (value.GetType() == typeof(VoidDelegate))
            {
                this.onDragStart = (VoidDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onDragStart = delegate(GameObject go)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onDragStart = delegate(GameObject go)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            this.onDragStart = null;
        }
    }

    public object _onDragOut
    {
        set
        {
            if (value == null)
            {
                this.onDragOut = null;
                return;
            }
            if (value.GetType() == typeof(VoidDelegate))
            {
                this.onDragOut = (VoidDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onDragOut = delegate(GameObject go)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onDragOut = delegate(GameObject go)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go
                    });
                };
                return;
            }
            this.onDragOut = null;
        }
    }

    /// <summary>
    /// Drop handlers take two GameObjects: the one carrying this listener first, then the object
    /// dropped onto it.
    /// </summary>
    public object _onDrop
    {
        set
        {
            if (value == null)
            {
                this.onDrop = null;
                return;
            }
            if (value.GetType() == typeof(ObjectDelegate))
            {
                this.onDrop = (ObjectDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onDrop = delegate(GameObject go, GameObject draggedObject)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        draggedObject
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onDrop = delegate(GameObject go, GameObject draggedObject)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        draggedObject
                    });
                };
                return;
            }
            this.onDrop = null;
        }
    }


    /// <summary>
    /// Key handlers receive the KeyCode boxed as the second script argument.
    /// </summary>
    public object _onKey
    {
        set
        {
            if (value == null)
            {
                this.onKey = null;
                return;
            }
            if (value.GetType() == typeof(KeyCodeDelegate))
            {
                this.onKey = (KeyCodeDelegate)value;
                return;
            }
            if (value.GetType() == typeof(ScriptFunction))
            {
                this.onKey = delegate(GameObject go, KeyCode key)
                {
                    ((ScriptFunction)value).call(new object[]
                    {
                        go,
                        key
                    });
                };
                return;
            }
            if (value.GetType() == typeof(LuaFunction))
            {
                this.onKey = delegate(GameObject go, KeyCode key)
                {
                    ((LuaFunction)value).Call(new object[]
                    {
                        go,
                        key
                    });
                };
                return;
            }
            this.onKey = null;
        }
    }

    /// <summary>
    /// Ignores a click when no more than interval seconds have passed since the last handled click.
    /// For example, with interval 0.2 and delay 10.0, a click at 10.15 gives 0.15 &lt;= 0.2 and is
    /// dropped, while a click at 10.25 runs. delay starts at 0, so only clicks in the first 0.2
    /// seconds after startup are blocked before any click is handled. Unlike most handlers here,
    /// this one does not check the collider.
    /// </summary>
    private void OnClick()
    {
        if (Time.realtimeSinceStartup - delay <= interval)
        {
            return;
        }
        // Without a click handler, no sound plays and delay is not updated, so unhandled clicks
        // never start the throttle window.
        if (onClick != null)
        {
            // An empty audioName selects the default click sound, "0" mutes, and any other value
            // is used as the sound name.
            if (audioName == string.Empty)
            {
                Singleton<MusicManager>.Instance.PlaySound("sound_menu/common_click_feedback");
            }
            else if (audioName != "0")
            {
                Singleton<MusicManager>.Instance.PlaySound(audioName);
            }
            // The sound is started before the handler runs. delay is written only after the
            // handler returns, so a handler that throws leaves the throttle window unchanged.
            this.onClick(base.gameObject);
            delay = Time.realtimeSinceStartup;
        }
    }


    /// <summary>
    /// A 3D Collider takes precedence. If one exists but is disabled, the result is false even when
    /// an enabled Collider2D is also present. With neither component the result is false, so every
    /// handler gated on this property stays silent.
    /// </summary>
    private bool isColliderEnabled
    {
        get
        {
            Collider collider = base.GetComponent<Collider>();
            if (collider != null)
            {
                return collider.enabled;
            }
            Collider2D collider2D = base.GetComponent<Collider2D>();
            return collider2D != null && collider2D.enabled;
        }
    }

    /// <summary>
    /// This gate, an enabled collider plus a non-null handler, repeats in every handler below
    /// except the three drag-lifecycle ones.
    /// </summary>
    private void OnSubmit()
    {
        if (this.isColliderEnabled && this.onSubmit != null)
        {
            this.onSubmit(base.gameObject);
        }
    }


    private void OnDoubleClick()
    {
        if (this.isColliderEnabled && this.onDoubleClick != null)
        {
            this.onDoubleClick(base.gameObject);
        }
    }

    private void OnHover(bool isOver)
    {
        if (this.isColliderEnabled && this.onHover != null)
        {
            this.onHover(base.gameObject, isOver);
        }
    }

    /// <summary>
    /// The handler runs on both press and release, but a sound plays only on release (isPressed
    /// false) and only after the handler. The default name differs from the one OnClick uses.
    /// audioName follows the same rule as in OnClick: empty selects the default, "0" mutes.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (this.isColliderEnabled && this.onPress != null)
        {
            this.onPress(base.gameObject, isPressed);

            if(isPressed == false)
            {
                if (audioName == string.Empty)
                {
                    Singleton<MusicManager>.Instance.PlaySound("Button");
                }
                else if (audioName != "0")
                {
                    Singleton<MusicManager>.Instance.PlaySound(audioName);
                }
            }
        }
    }

    private void OnSelect(bool selected)
    {
        if (this.isColliderEnabled && this.onSelect != null)
        {
            this.onSelect(base.gameObject, selected);
        }
    }

    private void OnScroll(float delta)
    {
        if (this.isColliderEnabled && this.onScroll != null)
        {
            this.onScroll(base.gameObject, delta);
        }
    }

    /// <summary>
    /// Not gated on the collider, so a drag that has started keeps getting start, move and end
    /// callbacks even if the collider is disabled meanwhile.
    /// </summary>
    private void OnDragStart()
    {
        if (this.onDragStart != null)
        {
            this.onDragStart(base.gameObject);
        }
    }

    /// <summary>
    /// delta is forwarded unchanged, in whatever units the sender supplies.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if (this.onDrag != null)
        {
            this.onDrag(base.gameObject, delta);
        }
    }

    /// <summary>
    /// onDragOver has no object-typed setter, so only a typed VoidDelegate assigned to the field
    /// reaches this call.
    /// </summary>
    private void OnDragOver()
    {
        if (this.isColliderEnabled && this.onDragOver != null)
        {
            this.onDragOver(base.gameObject);
        }
    }

    private void OnDragOut()
    {
        if (this.isColliderEnabled && this.onDragOut != null)
        {
            this.onDragOut(base.gameObject);
        }
    }

    private void OnDragEnd()
    {
        if (this.onDragEnd != null)
        {
            this.onDragEnd(base.gameObject);
        }
    }

    /// <summary>
    /// go is the object being dropped, passed as the second argument after this listener's own
    /// GameObject.
    /// </summary>
    private void OnDrop(GameObject go)
    {
        if (this.isColliderEnabled && this.onDrop != null)
        {
            this.onDrop(base.gameObject, go);
        }
    }

    private void OnKey(KeyCode key)
    {
        if (this.isColliderEnabled && this.onKey != null)
        {
            this.onKey(base.gameObject, key);
        }
    }

    /// <summary>
    /// onTooltip is likewise set only through its typed field.
    /// </summary>
    private void OnTooltip(bool show)
    {
        if (this.isColliderEnabled && this.onTooltip != null)
        {
            this.onTooltip(base.gameObject, show);
        }
    }

    /// <summary>
    /// Returns the existing listener or adds one, so repeated calls on the same GameObject share
    /// one component. Assigning a field with = therefore replaces any handler set earlier by other
    /// code, while += on the typed fields combines them.
    /// </summary>
    static public UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    //检查是否点击结束
    static public bool getClickEnd()
    {
        // Polls the input state of the current frame only, with no link to any listener instance.
        // Any touch in the Ended phase returns true, and so does a left mouse button released this
        // frame. Otherwise the result is false.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Ended)
            {
                return true;
            }
        }

        if (Input.GetMouseButtonUp(0))
            return true;

        return false;
    }


    public object parameter;

    public VoidDelegate onSubmit;

    public VoidDelegate onClick;

    public VoidDelegate onDoubleClick;

    public BoolDelegate onHover;

    public BoolDelegate onPress;

    public BoolDelegate onSelect;

    public FloatDelegate onScroll;

    public VoidDelegate onDragStart;

    public VectorDelegate onDrag;

    public VoidDelegate onDragOver;

    public VoidDelegate onDragOut;

    public VoidDelegate onDragEnd;

    public ObjectDelegate onDrop;

    public KeyCodeDelegate onKey;

    public BoolDelegate onTooltip;

    /// <summary>
    /// Holds the realtimeSinceStartup time of the last click that OnClick passed to its handler. It
    /// is a public field, so other code can set it to extend or reset the throttle window.
    /// </summary>
    public float delay;
    /// <summary>
    /// The minimum gap in seconds between handled clicks. A value of 0 or less still drops a click
    /// only when two clicks arrive at the same timestamp.
    /// </summary>
    public float interval = 0.2f;
    /// <summary>
    /// Read by OnClick and OnPress: empty means the default sound, "0" means silence, and anything
    /// else names the sound to play.
    /// </summary>
    public string audioName = string.Empty;

    /// <summary>
    /// Every delegate type takes the listener's GameObject first, followed by the event-specific
    /// payload.
    /// </summary>
    public delegate void VoidDelegate(GameObject go);

    public delegate void BoolDelegate(GameObject go, bool state);

    public delegate void FloatDelegate(GameObject go, float delta);

    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public delegate void ObjectDelegate(GameObject go, GameObject obj);

    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);
}

/*
 * A character MonoBehaviour that is drawn by letting its CharacterTemplate rewrite a dynamic mesh
 * every frame. Init must run before the first Update, because it creates the mesh, material and
 * renderer and sets the template that Update reads unguarded. The Play(name) and Play(index)
 * overloads only record the wanted action and reset the clock. Update then advances m_time and
 * calls the timed Play overloads, which update the mesh, test whether a non-looping action has
 * finished and update the weapon. A finished action either stops (battle mode) or falls back to an
 * idle action. OnDestroy removes the object from the CharacterManager singleton unless Clear has
 * already run.
 */
using UnityEngine;
namespace Engine
{
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// Set by Init; it supplies the texture, the action lookup, the mesh frames and the finish
        /// tests.
        /// </summary>
        private CharacterTemplate					m_template = null;
        private Mesh									m_mesh = null;
        private Material								m_material = null;
        private MeshFilter								m_filter = null;
        private MeshRenderer							m_renderer = null;
        
        /// <summary>
        /// Update uses the index whenever it is 0 or more; only a negative index lets m_actionName
        /// be used, and when both are unset nothing is played.
        /// </summary>
        private int										m_actionIndex;
        private string									m_actionName;
        /// <summary>
        /// Returned by each UpdateMesh call and fed back into the next one and into the weapon
        /// update; it starts at -100 before any frame has been drawn.
        /// </summary>
        private int										m_lastIndex = -100;
        /// <summary>
        /// Seconds since the current action was selected; Play(name/index), Pause, Stop and Restart
        /// reset it to 0.
        /// </summary>
        public float									m_time;
        public bool isLoop = false;

        /// <summary>
        /// When true, Update returns before advancing time, so the mesh stays on its current frame;
        /// the one-time texture setup above still runs.
        /// </summary>
        public bool isNeedPause=false;
        private bool isfinish;
        /// <summary>
        /// Set to true by RenewState when a non-looping action passes its end; selecting a new
        /// action clears it.
        /// </summary>
        public bool CharacterState
        {
            set { isfinish = value; }
            get { return isfinish; }
        }

        private int m_weaponIndex = 0;
        /// <summary>
        /// Set by PlayOnce; it decides whether a finished action stops (true) or falls back to the
        /// idle action (false).
        /// </summary>
        private bool m_isBattle = true;

        private bool m_inited = false;
        /// <summary>
        /// Set by Clear so that OnDestroy does not call RemoveObj a second time.
        /// </summary>
        private bool m_cleared = false;

        public bool useClip = false;

        /// <summary>
        /// Empty means the fallback action is named "Idle".
        /// </summary>
        private string m_idleName = string.Empty;

        public void SetIdleName(string _name)
        {
            m_idleName = _name;
        }
        void Start()
        {
        }

        void OnDestroy()
        {
            // Unity's overloaded equality makes this false for an already destroyed object. An
            // object the manager has already removed (and cleared) is not counted off again.
            if (this != null && !m_cleared)
            {
                Singleton<CharacterManager>.Instance.RemoveObj(this.gameObject, true);
            }
        }

        public bool GetFinish()
        {
            return isfinish;
        }

        /// <summary>
        /// Init must have been called first, because m_template is dereferenced here without a null
        /// check.
        /// </summary>
        void Update()
        {
            if (!m_inited)
            {
                // The template's texture may not exist yet when Init runs, so it is applied here
                // once, on the first frame after the template reports it has loaded.
                if (m_template.loaded)
                {
                    m_renderer.material.mainTexture = m_template.Texture;
                    m_inited = true;
                }
            }

            if (isNeedPause)
            {
                return;
            }

            // Time is advanced before sampling, so the first frame after a Play call is drawn at
            // deltaTime rather than at 0.
            m_time += Time.deltaTime;
            if (m_actionIndex >= 0)
            {
                Play(m_actionIndex, m_time);
            }
            else if (!string.IsNullOrEmpty(m_actionName))
            {
                Play(m_actionName, m_time);
            }

            // This is checked after this frame's Play, so the last frame of the action is still
            // drawn. In battle mode Stop clears the action, and later frames draw nothing new.
            // Otherwise the idle action is selected, and isLoop keeps its value. After PlayOnce
            // that value is false, so the idle action finishes, sets the flag again and is
            // restarted here.
            if (CharacterState)
            {
                if (m_isBattle)
                {
                    Stop();
                }
                else
                {
                    if (string.IsNullOrEmpty(m_idleName))
                    {
                        Play("Idle");
                    }
                    else
                    {
                        Play(m_idleName);
                    }
                }
            }
        }

        /// <summary>
        /// Only a non-looping action can finish; this method only sets the flag and never clears
        /// it.
        /// </summary>
        void RenewState(int action_index, float t)
        {
            if (!isLoop)
            {
                if (m_template.IsFinished(action_index, t))
                {
                    isfinish = true;
                }
            }
        }

        /// <summary>
        /// A shader named "Character" must exist. The mesh and material made here are owned by this
        /// component and are destroyed by Clear.
        /// </summary>
        public void Init(CharacterTemplate template)
        {
            m_template = template;
            m_mesh = new Mesh();
            m_mesh.MarkDynamic();
            m_filter = this.gameObject.AddComponent<MeshFilter>();
            m_filter.mesh = m_mesh;
            m_material = new Material(Shader.Find("Character"));
            m_material.mainTexture = template.Texture;
            m_renderer = this.gameObject.AddComponent<MeshRenderer>();
            m_renderer.material = m_material;
        }

        /// <summary>
        /// Shader lookups are cached by name in the manager's m_Shader dictionary. If the name is
        /// not found, the "Character" shader is used and cached under the requested name, so later
        /// calls with that name skip Shader.Find. m_material must already exist, so Init must run
        /// first.
        /// </summary>
        public void useShader(string name)
        {
            if (!Singleton<CharacterManager>.Instance.m_Shader.ContainsKey(name))
            {
                Shader shader = Shader.Find(name);
                if (shader == null)
                {
                    m_material.shader = Shader.Find("Character");
                }
                else
                {
                    m_material.shader = shader;
                }
                Singleton<CharacterManager>.Instance.m_Shader.Add(name, m_material.shader);
            }
            else
            {
                m_material.shader = Singleton<CharacterManager>.Instance.m_Shader[name];
            }
            if (m_material.mainTexture == null)
            {
                m_material.mainTexture = m_template.Texture;
            }
            // The renderer is fetched again so that the material is assigned to whichever
            // MeshRenderer is on the object now.
            m_renderer = this.gameObject.GetComponent<MeshRenderer>();
            m_renderer.material = m_material;
        }

        public void SetWeapon(int idx)
        {
            m_weaponIndex = idx;
        }

        /// <summary>
        /// This must run after UpdateMesh, because it uses the m_lastIndex that UpdateMesh just
        /// returned; templates with no weapon indices are skipped.
        /// </summary>
        private void UpdateWeapon()
        {
            if (m_template.weaponIndexCount > 0)
            {
                m_template.UpdateWeapon(m_mesh, m_lastIndex, m_weaponIndex);
            }
        }

        /// <summary>
        /// This only sets the _SrcBlend and _DstBlend shader properties, so it has an effect only
        /// with shaders that read them. false gives standard alpha blending. true with useClip
        /// gives additive blending (SrcAlpha, One). true without useClip gives premultiplied-alpha
        /// blending (One, OneMinusSrcAlpha).
        /// </summary>
        public void Transparent(bool transparent)
        {
            Material material = m_renderer.material;

            UnityEngine.Rendering.BlendMode srcBlend;
            UnityEngine.Rendering.BlendMode dstBlend;

            if (!transparent)
            {
                srcBlend = UnityEngine.Rendering.BlendMode.SrcAlpha;
                dstBlend = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
            }
            else
            {
                if (useClip)
                {
                    srcBlend = UnityEngine.Rendering.BlendMode.SrcAlpha;
                    dstBlend = UnityEngine.Rendering.BlendMode.One;
                }
                else
                {
                    srcBlend = UnityEngine.Rendering.BlendMode.One;
                    dstBlend = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                }
            }

            material.SetInt("_SrcBlend", (int)srcBlend);
            material.SetInt("_DstBlend", (int)dstBlend);
        }

        /// <summary>
        /// Lets the blend modes be toggled from the component's context menu in the Inspector.
        /// </summary>
        [ContextMenu("Transparent")]
        void TEST_Transparent()
        {
            Transparent(true);
        }

        [ContextMenu("Not Transparent")]
        void TEST_NotTransparent()
        {
            Transparent(false);
        }

        /// <summary>
        /// Called by Update for name-based actions; the name is resolved to an index only for the
        /// finish test, and the mesh update uses the name itself.
        /// </summary>
        public void Play(string action_name, float t)
        {
            if (m_template != null)
            {
                //是不是循环方式的动作,如果不是,则需要,结束的时候处理方式
                int action_index = m_template.GetActionIndex(action_name);
                RenewState(action_index, t);
                m_lastIndex = m_template.UpdateMesh(m_mesh, action_name, t, m_lastIndex);
                UpdateWeapon();
            }
        }

        public void Play(string action_name, int frame_index)
        {
            if (m_template != null)
            {
                int action_index = m_template.GetActionIndex(action_name);
                RenewState(action_index, frame_index);
                m_lastIndex = m_template.UpdateMesh(m_mesh, action_name, frame_index, m_lastIndex);
                UpdateWeapon();
            }
        }

        /// <summary>
        /// Called by Update for index-based actions, with m_time as the elapsed time.
        /// </summary>
        public void Play(int action_index, float t)
        {
            if (m_template != null)
            {
                RenewState(action_index, t);
                m_lastIndex = m_template.UpdateMesh(m_mesh, action_index, t, m_lastIndex);
                UpdateWeapon();
            }
        }

        public void Play(int action_index, int frame_index)
        {
            if (m_template != null)
            {
                RenewState(action_index, frame_index);
                m_lastIndex = m_template.UpdateMesh(m_mesh, action_index, frame_index, m_lastIndex);
                UpdateWeapon();
            }
        }

        /// <summary>
        /// Returns the name of the template's first action, the one at index 0.
        /// </summary>
        public string GetEffectAin()
        {
            return m_template.GetActionName(0);
        }

        public bool GetContainsAin(string action_name)
        {
            return m_template.HasAction(action_name);
        }

        /// <summary>
        /// Draws nothing itself; it records the action for Update to play from time 0. Setting the
        /// index to -1 makes Update take the name path, and the finish flag is cleared.
        /// </summary>
        public void Play(string action_name)
        {
            m_time = 0f;
            m_actionName = action_name;
            m_actionIndex = -1;

            CharacterState = false;
        }

        /// <summary>
        /// Only "Move" and "Idle" set looping; every other name turns looping off.
        /// </summary>
        void GetNeedLoop(string action_name){
            if(action_name == "Move" || action_name == "Idle"){
                isLoop = true;
            }else{
                isLoop = false;
            }
        }
        
        /// <summary>
        /// Clears the name so that Update uses the index; a negative index leaves nothing to play.
        /// </summary>
        public void Play(int action_index)
        {
            m_time = 0f;
            m_actionName = null;
            m_actionIndex = action_index;
            
            CharacterState = false;
        }

        /// <summary>
        /// With isBattle false, the action falls back to the idle action when it finishes instead
        /// of stopping.
        /// </summary>
        public void PlayOnce(int action_index, bool isBattle = true)
        {
            m_isBattle = isBattle;
            isLoop = false;
            Play(action_index);
        }
        public void PlayLoop(int action_index)
        {
            isLoop = true;
            Play(action_index);
        }

        public void PlayOnce(string action_name, bool isBattle = true)
        {
            m_isBattle = isBattle;
            isLoop = false;
            Play(action_name);
        }
        public void PlayLoop(string action_name)
        {
            isLoop = true;
            Play(action_name);
        }

        /// <summary>
        /// Does the same as Stop and does not set isNeedPause. With both action selectors cleared,
        /// Update calls no Play, so the mesh stays on its last frame.
        /// </summary>
        public void Pause()
        {
            m_time = 0f;
            m_actionName = null;
            m_actionIndex = -1;
        }

        public void Stop()
        {
            m_time = 0f;
            m_actionName = null;
            m_actionIndex = -1;
        }

        /// <summary>
        /// Only the clock is reset; the selected action and the finish flag are kept.
        /// </summary>
        public void Restart()
        {
            m_time = 0f;
        }

        public void setScaleX(float scale)
        {
        }

        public void setScale(float scale)
        {
        }

        public void setAction(string name)
        {
            Play(name);
        }

        public void setLoop(bool loop)
        {
            isLoop = loop;
        }

        public void setActionElapsed(int scale)
        {
        }

        /// <summary>
        /// isRemove is passed straight to the manager; OnDestroy makes the same call with true.
        /// </summary>
        public void Remove(bool isRemove = false)
        {
            if (this != null)
            {
                Singleton<CharacterManager>.Instance.RemoveObj(this.gameObject, isRemove);
            }
        }

        /// <summary>
        /// Marking the object as cleared first means the later OnDestroy skips RemoveObj. The
        /// implicit bool checks on Unity objects skip assets that are null or already destroyed.
        /// </summary>
        public void Clear()
        {
            m_cleared = true;
            if (m_mesh)
            {
                GameObject.Destroy(m_mesh);
            }
            if (m_material)
            {
                GameObject.Destroy(m_material);
            }
        }

        public void setActionSpeeder(){
        }

        /// <summary>
        /// Only the exact string "Loop" turns looping on; any other value, null included, turns it
        /// off.
        /// </summary>
        public void setLoopAction(string loop){
            if (loop == "Loop")
            {
                isLoop = true;
            }else
            {
                isLoop = false;
            }
        }

        public void setNextAction(string name){
            Play(name);
        }

        /// <summary>
        /// Values are clamped only from above, so negatives pass through; for example, tint(2,
        /// 0.5f, 0) gives the color (1, 0.5, 0, 1).
        /// </summary>
        public void tint(float r, float g, float b, float a = 1)
        {
            if (m_renderer == null || m_renderer.material == null)
                return;
            r = r > 1 ? 1 : r;
            g = g > 1 ? 1 : g;
            b = b > 1 ? 1 : b;
            a = a > 1 ? 1 : a;
            m_renderer.material.color = new Color(r, g, b, a);
        }
        /// <summary>
        /// Only the last character is read, as a 1-based digit. For example, "sword3" becomes '3',
        /// which gives weapon index 2. Null or empty gives index 0. If the last character is not a
        /// digit, int.Parse throws a FormatException.
        /// </summary>
        public void changeWeaponName(string puppet_weapon)
        {
            int weaponIndex = 0;
            if (puppet_weapon != string.Empty && puppet_weapon != null)
            {
                puppet_weapon = puppet_weapon.Substring(puppet_weapon.Length - 1, 1);
                weaponIndex = int.Parse(puppet_weapon) - 1;
            }

            SetWeapon(weaponIndex);
        }

        /// <summary>
        /// Transform.Find matches by name (a path if the id contains '/'), and the first match's
        /// GameObject is destroyed.
        /// </summary>
        public void removeEffectWithID(string id)
        {
            if (gameObject.transform.Find(id)!=null)
                GameObject.Destroy(gameObject.transform.Find(id).gameObject);
        }
    }
}

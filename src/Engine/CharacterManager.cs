/*
 * Creates and counts Unity character objects built from shared mesh templates, which are cached by
 * name in two pools: one for "eff_UI" effects loaded as UI, one for everything else. Load and
 * CreateCharacter reuse a cached template or build one, bump its reference count, and wrap it in a
 * new GameObject with a Character component. LoadTemplatePacked starts the mesh load, and the
 * Loading coroutine finishes it by switching between a background thread and the Unity main
 * thread. RemoveObj lowers a count and frees a template once its count runs out. Remove tears down
 * every battle object, battle icon and regular template at once.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CielaSpike;

namespace Engine {
    public class CharacterManager : Singleton<CharacterManager> {

        /// <summary>
        /// Regular templates keyed by the full requested name, with their reference counts kept
        /// under the same key in m_templatesCount.
        /// </summary>
        Dictionary<string, CharacterTemplate> m_templates = new Dictionary<string, CharacterTemplate>();
        /// <summary>
        /// UI effect templates, which are only made when the name starts with "eff_UI" and isUI is
        /// true; their counts live in m_effectUICount.
        /// </summary>
        Dictionary<string, CharacterTemplate> m_effectUITemplates = new Dictionary<string, CharacterTemplate>();
        Dictionary<string, int> m_templatesCount = new Dictionary<string, int>();
        Dictionary<string, int> m_effectUICount = new Dictionary<string, int>();
        public Dictionary<string, Shader> m_Shader = new Dictionary<string, Shader>();

        /// <summary>
        /// Non-UI objects from Load, which Remove destroys together; m_objInBattleName holds their
        /// names in the same order.
        /// </summary>
        List<GameObject> m_Obj = new List<GameObject>();
        List<GameObject> m_battleIconObj = new List<GameObject>();
        List<string> m_objName = new List<string>();
        List<string> m_objInBattleName = new List<string>();

        public string debugFcaName;
        public bool debugOne = true;
        public bool debugLoop = true;

        Dictionary<string, float> m_scaleDict = new Dictionary<string, float>();

        private bool m_isScale = false;
        System.Random m_rand = new System.Random();


        public int loadingWaitTime = 50;

        // Use this for initialization
        void Start () {
        }

        public CharacterManager () {
        }

        // Update is called once per frame
        void Update () { }

        CharacterTemplate LoadTemplate (string name) {
	    var ctemplate = new CharacterTemplate();
            ctemplate.Load(name);
	    m_templates.Add(name, ctemplate);
	    return null;
        }

        public void AddBattleIconObj (GameObject obj) {
            m_battleIconObj.Add(obj);
        }

        public GameObject Load (string name, bool isUI = true) {
            // A name starting with "eff_UI" goes to the effect pool only when isUI is also true,
            // so the same effect loaded for battle is cached in m_templates.
            bool isUIEff = name.StartsWith ("eff_UI");
            if (isUIEff && isUI) {
                if (!m_effectUITemplates.ContainsKey (name)) {
                    LoadTemplatePacked (name, isUI);
                } else {
                    m_effectUICount [name] += 1;
                }
            } else if (!m_templates.ContainsKey (name)) {
                LoadTemplatePacked (name, isUI);
            } else {
                m_templatesCount [name] += 1;
            }

            // The effect pool is checked first, so a name cached there is taken from it even when
            // this call filled m_templates.
            CharacterTemplate t;
            if (m_effectUITemplates.ContainsKey (name)) {
                t = m_effectUITemplates [name];
            } else {
                t = m_templates [name];
            }

            var obj = new GameObject (name);
            var character = obj.AddComponent<Character> ();
            character.Init (t);
            // Every new character is turned 180 degrees about the vertical axis.
            obj.transform.rotation = Quaternion.Euler (0, 180, 0);


            // UI objects are only put on the "UI" layer; other objects are tracked so that Remove
            // can destroy them.
            if (isUI)
            {
                obj.layer = LayerMask.NameToLayer("UI");
           }
            else
            {
                m_Obj.Add(obj);
                m_objInBattleName.Add(name);
            }
            return obj;
        }

        /// <summary>
        /// The first scale stored for a name is kept, and later calls for that name change nothing.
        /// </summary>
        public void SetScale (string name, float s) {
            if (m_scaleDict.ContainsKey (name)) {
                return;
            }
            m_scaleDict.Add (name, s);
        }

        private IEnumerator Loading (CharacterTemplate template) {
            // This runs on a background thread. The random pause of 1 to loadingWaitTime-1 ms
            // spreads out loads that start together. Next throws if loadingWaitTime is below 1.
            // The generator is shared by every load, so one thread draws from it at a time.
            int wait;
            lock (m_rand) {
                wait = m_rand.Next (1, loadingWaitTime);
            }
            System.Threading.Thread.Sleep (wait);
            if (GameData.usingLocalRes) {
                template.LoadMeshAsyncLocal ();
            }
            // Thread Ninja's JumpToUnity moves the rest of the coroutine onto the main thread for
            // LoadMeshSync2, and JumpBack returns to a background thread for LoadMeshAsync2.
            yield return Ninja.JumpToUnity;
            {
                template.LoadMeshSync2 ();
            }
            yield return Ninja.JumpBack;
            {
                template.LoadMeshAsync2 ();
            }
            yield return Ninja.JumpToUnity;
        }

        /// <summary>
        /// The template is stored and counted before its mesh finishes loading, because Loading
        /// runs later on another thread and, for remote resources, only after the preload callback
        /// fires.
        /// </summary>
        private CharacterTemplate LoadTemplatePacked (string name, bool isUI = false) {
            var ctemplate = new CharacterTemplate ();
            string refName = name;
            // Everything from the first '$' on is dropped for loading but kept as the cache key,
            // so "hero$2" loads "hero" yet is cached apart from plain "hero".
            if (name.Contains ("$")) {
                refName = name.Substring (0, name.IndexOf ('$'));
            }

            if (GameData.usingLocalRes) {
                // With local resources, "hero$2" loads from "fcb/hero", the lowered reference name
                // under the "fcb/" folder.
                string pName = "fcb/" + refName.ToLower ();
                ctemplate.LoadMeshSync1 (pName);
                this.StartCoroutineAsync (Loading (ctemplate));

            } else {
                ctemplate.LoadMeshSync1 (refName);
                // Without local resources, the character is preloaded first and Loading starts
                // from the completion callback.
                Singleton<ResManager>.Instance.PreLoadCharacter (refName, () => {
                    this.StartCoroutineAsync (Loading (ctemplate));
                });
            }

            bool isUIEff = refName.StartsWith ("eff_UI");
            // New entries start at a count of 1, matching the first Load that asked for them; Load
            // raises the count only on later calls.
            if (isUIEff && isUI) {
                m_effectUITemplates.Add (name, ctemplate);
                m_effectUICount.Add (name, 1);
            } else {
                m_templates.Add (name, ctemplate);
                m_templatesCount.Add (name, 1);
            }

            return null;
        }

        /// <summary>
        /// Templates made here are counted like Load's, but they are loaded by the plain name without
        /// the "fcb/" prefix or '$' handling.
        /// </summary>
        public GameObject CreateCharacter (string name) {
            CharacterTemplate ctemplate = null;
            if (!m_templates.ContainsKey (name)) {
                ctemplate = new CharacterTemplate ();
                ctemplate.LoadMeshSync (name);
                ctemplate.LoadMeshAsync2 ();
                // The template is built synchronously here, so it is ready before Init is called.
                m_templates[name] = ctemplate;
                m_templatesCount[name] = 1;
            } else {
                ctemplate = m_templates[name];
                m_templatesCount[name] += 1;
            }

            var obj = new GameObject (name);
            var character = obj.AddComponent<Character> ();
            character.Init (ctemplate);
            return obj;
        }

        public void Remove(bool isRemove = false) {
            foreach (var obj in m_Obj) {
                // Entries that Unity has already destroyed test false and are skipped.
                if (obj) {
                    var character = obj.GetComponent<Character>();
                    if (character) {
                        character.Clear();
                    }
                    GameObject.Destroy(obj);
                }
            }
            m_Obj.Clear();
            m_objInBattleName.Clear();

            foreach (var obj in m_battleIconObj) {
                GameObject.Destroy(obj);
            }
            m_battleIconObj.Clear();

            // Only regular templates are freed, and Resources.UnloadUnusedAssets then frees the
            // assets that nothing references anymore; effect UI templates and their counts are
            // left in place.
            foreach (var cTemp in m_templates.Values) {
                GameObject.Destroy(cTemp.m_texture);
                cTemp.Clear();
            }
            m_templates.Clear();
            m_templatesCount.Clear();
            Resources.UnloadUnusedAssets();
        }

        public void RemoveObj (GameObject obj, bool isRemove) {
            // The object's name is the cache key, so renaming an object after Load stops it being
            // matched here.
            if (m_templatesCount.ContainsKey (obj.name)) {
                // A regular template whose count has already reached 0 or below only has its
                // object hidden, not destroyed.
                if (m_templatesCount [obj.name] <= 0) {
                    obj.SetActive (false);
                    return;
                }
                m_templatesCount [obj.name] -= 1;
            } else if (m_effectUICount.ContainsKey (obj.name)) {
                // At a count of 0 or below, the effect template is freed along with the object;
                // otherwise the count drops by one and the object is destroyed further down.
                if (m_effectUICount [obj.name] <= 0) {
                    GameObject.Destroy (m_effectUITemplates [obj.name].m_texture);
                    m_effectUITemplates [obj.name].Clear ();
                    m_effectUITemplates.Remove (obj.name);
                    m_effectUICount.Remove (obj.name);
                    var character = obj.GetComponent<Character> ();
                    if (character) {
                        character.Clear ();
                    }
                    GameObject.Destroy (obj);
                    return;
                }
                m_effectUICount [obj.name] -= 1;
            } else {
                return;
            }
            // The template is freed only once its count reaches 0 and no tracked battle object or
            // battle name still uses it; for example, a UI object loaded once goes from 1 to 0
            // here and frees its template.
            if (!m_Obj.Contains (obj) && !m_objInBattleName.Contains (obj.name) && m_templates.ContainsKey (obj.name) && m_templatesCount [obj.name] <= 0) {
                GameObject.Destroy (m_templates [obj.name].m_texture);
                m_templates [obj.name].Clear ();
                m_templates.Remove (obj.name);
                m_templatesCount.Remove (obj.name);
            }
            m_Obj.Remove(obj);

            var c = obj.GetComponent<Character> ();
            if (c) {
                c.Clear ();
            }
            GameObject.Destroy (obj);
        }

        [ContextMenu ("Load Mesh")]
        public void DebugLoadMesh () {
            if (Application.isPlaying) {
                // With debugOne set, the previous debug model is destroyed first, so only one is
                // shown at a time.
                if (debugOne && m_debugModel) {
                    GameObject.Destroy (m_debugModel);
                }
                // The name is sent to CreateCharacter under the "pfcb/" prefix.
                var obj = CreateCharacter ("pfcb/" + debugFcaName);
                if (obj != null) {
                    Character last = obj.GetComponent<Character>();
                    last.isLoop = debugLoop;
                    last.SetWeapon (debugWeaponIndex);
                    last.Play (debugActionIndex);
                    m_debugModel = obj;
                }
            }
        }

        public int debugActionIndex;
        public int debugWeaponIndex;

        GameObject m_debugModel;
    }

}

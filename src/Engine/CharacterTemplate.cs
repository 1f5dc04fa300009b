using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Prebaked mesh animation of one character. Its data is JSON: {"texture": Resources path of
    /// the texture (local resources), "actions": [{"name", "fps" (default 30), "frames": [{"vertices":
    /// [x,y,z,...], "uv": [u,v,...], "triangles": [...], "weapons": [one such mesh per weapon]}]}]}.
    /// Local resources keep it as the asset "fcb/name"; asset bundles as "name.data" with the
    /// texture "name.png" (ResManager.GetCharData/GetCharPNG). Frames are numbered through all
    /// actions; UpdateMesh returns that number and rewrites the mesh only when it changes.
    /// Loading runs in parts: LoadMeshSync1 and LoadMeshSync2 on the main thread (engine assets),
    /// LoadMeshAsyncLocal and LoadMeshAsync2 anywhere; loaded is set last.
    /// </summary>
    public class CharacterTemplate
    {
        private class MeshData
        {
            public float[] vertices;
            public float[] uv;
            public int[] triangles;
            public List<MeshData> weapons;
        }

        private class ActionData
        {
            public string name;
            public float fps = 30f;
            public List<MeshData> frames = new List<MeshData>();
        }

        private class TemplateData
        {
            public string texture;
            public List<ActionData> actions = new List<ActionData>();
        }

        private class Frame
        {
            public Vector3[] vertices;
            public Vector2[] uv;
            public int[] triangles;
            public Frame[] weapons;
        }

        public volatile bool loaded = false;
        public Texture2D m_texture;
        public int weaponIndexCount = 0;

        private string m_path;
        private string m_json;
        private TemplateData m_data;
        private List<ActionData> m_actions;
        private int[] m_firstFrame;
        private List<Frame> m_frames;

        public Texture Texture
        {
            get { return m_texture; }
        }

        public void Load(string name)
        {
            LoadMeshSync(name);
            LoadMeshAsync2();
        }

        /// <summary>
        /// Everything but the last part, on the main thread.
        /// </summary>
        public void LoadMeshSync(string name)
        {
            LoadMeshSync1(name);
            LoadMeshAsyncLocal();
            LoadMeshSync2();
        }

        /// <summary>
        /// Main thread: with local resources, reads the data asset at path.
        /// </summary>
        public void LoadMeshSync1(string path)
        {
            m_path = path;
            if (GameData.usingLocalRes)
            {
                TextAsset asset = Resources.Load(path) as TextAsset;
                if (asset == null)
                {
                    GameData.LogError("CharacterTemplate: no data " + path);
                    return;
                }
                m_json = asset.text;
            }
        }

        /// <summary>
        /// Any thread: parses the data read from local resources.
        /// </summary>
        public void LoadMeshAsyncLocal()
        {
            Parse();
        }

        /// <summary>
        /// Main thread: the texture, and from asset bundles the data as well.
        /// </summary>
        public void LoadMeshSync2()
        {
            if (!GameData.usingLocalRes)
            {
                byte[] data = Singleton<ResManager>.Instance.GetCharData(m_path);
                if (data != null)
                {
                    m_json = Encoding.UTF8.GetString(data);
                }
                byte[] png = Singleton<ResManager>.Instance.GetCharPNG(m_path);
                if (png != null)
                {
                    m_texture = new Texture2D(2, 2);
                    m_texture.LoadImage(png);
                    m_texture.name = m_path;
                }
            }
            else if (m_data != null && !string.IsNullOrEmpty(m_data.texture))
            {
                m_texture = Resources.Load(m_data.texture) as Texture2D;
            }
        }

        /// <summary>
        /// Any thread: builds the frames and marks the template loaded.
        /// </summary>
        public void LoadMeshAsync2()
        {
            Parse();
            if (m_data == null)
            {
                return;
            }
            List<Frame> frames = new List<Frame>();
            int[] firstFrame = new int[m_data.actions.Count];
            int weapons = 0;
            for (int i = 0; i < m_data.actions.Count; i++)
            {
                firstFrame[i] = frames.Count;
                foreach (MeshData mesh in m_data.actions[i].frames)
                {
                    Frame frame = ToFrame(mesh);
                    weapons = System.Math.Max(weapons, frame.weapons.Length);
                    frames.Add(frame);
                }
            }
            m_actions = m_data.actions;
            m_firstFrame = firstFrame;
            m_frames = frames;
            weaponIndexCount = weapons;
            loaded = true;
        }

        public int GetActionIndex(string action_name)
        {
            if (!loaded)
            {
                return -1;
            }
            return m_actions.FindIndex(a => a.name == action_name);
        }

        public string GetActionName(int action_index)
        {
            if (!loaded || action_index < 0 || action_index >= m_actions.Count)
            {
                return string.Empty;
            }
            return m_actions[action_index].name;
        }

        public bool HasAction(string action_name)
        {
            return GetActionIndex(action_name) >= 0;
        }

        /// <summary>
        /// Whether an action played for t seconds has shown all its frames; an unknown action is
        /// finished, and nothing is finished before the template has loaded.
        /// </summary>
        public bool IsFinished(int action_index, float t)
        {
            if (!loaded)
            {
                return false;
            }
            if (action_index < 0 || action_index >= m_actions.Count)
            {
                return true;
            }
            return t * m_actions[action_index].fps >= m_actions[action_index].frames.Count;
        }

        public int UpdateMesh(Mesh mesh, string action_name, float t, int lastIndex)
        {
            return UpdateMesh(mesh, GetActionIndex(action_name), t, lastIndex);
        }

        public int UpdateMesh(Mesh mesh, string action_name, int frame_index, int lastIndex)
        {
            return UpdateMesh(mesh, GetActionIndex(action_name), frame_index, lastIndex);
        }

        /// <summary>
        /// The frame at t seconds, wrapping round at the action's end.
        /// </summary>
        public int UpdateMesh(Mesh mesh, int action_index, float t, int lastIndex)
        {
            if (!loaded || action_index < 0 || action_index >= m_actions.Count)
            {
                return lastIndex;
            }
            return UpdateMesh(mesh, action_index, (int)(t * m_actions[action_index].fps), lastIndex);
        }

        public int UpdateMesh(Mesh mesh, int action_index, int frame_index, int lastIndex)
        {
            if (!loaded || action_index < 0 || action_index >= m_actions.Count)
            {
                return lastIndex;
            }
            int count = m_actions[action_index].frames.Count;
            if (count == 0)
            {
                return lastIndex;
            }
            int index = m_firstFrame[action_index] + (frame_index % count + count) % count;
            if (index != lastIndex)
            {
                SetMesh(mesh, m_frames[index], null);
            }
            return index;
        }

        /// <summary>
        /// Writes frame lastIndex with the given weapon's mesh added.
        /// </summary>
        public void UpdateWeapon(Mesh mesh, int lastIndex, int weapon)
        {
            if (!loaded || lastIndex < 0 || lastIndex >= m_frames.Count)
            {
                return;
            }
            Frame frame = m_frames[lastIndex];
            if (weapon < 0 || weapon >= frame.weapons.Length)
            {
                return;
            }
            SetMesh(mesh, frame, frame.weapons[weapon]);
        }

        public void Clear()
        {
            loaded = false;
            m_json = null;
            m_data = null;
            m_actions = null;
            m_firstFrame = null;
            m_frames = null;
            m_texture = null;
            weaponIndexCount = 0;
        }

        private void Parse()
        {
            if (m_data != null || m_json == null)
            {
                return;
            }
            m_data = JsonSerializer.Deserialize<TemplateData>(m_json, new JsonSerializerOptions { IncludeFields = true });
        }

        private static Frame ToFrame(MeshData mesh)
        {
            Frame frame = new Frame();
            float[] v = mesh.vertices ?? new float[0];
            float[] uv = mesh.uv ?? new float[0];
            frame.vertices = new Vector3[v.Length / 3];
            for (int i = 0; i < frame.vertices.Length; i++)
            {
                frame.vertices[i] = new Vector3(v[i * 3], v[i * 3 + 1], v[i * 3 + 2]);
            }
            frame.uv = new Vector2[uv.Length / 2];
            for (int i = 0; i < frame.uv.Length; i++)
            {
                frame.uv[i] = new Vector2(uv[i * 2], uv[i * 2 + 1]);
            }
            frame.triangles = mesh.triangles ?? new int[0];
            List<MeshData> weapons = mesh.weapons ?? new List<MeshData>();
            frame.weapons = weapons.ConvertAll(ToFrame).ToArray();
            return frame;
        }

        private static void SetMesh(Mesh mesh, Frame body, Frame weapon)
        {
            mesh.Clear();
            if (weapon == null)
            {
                mesh.vertices = body.vertices;
                mesh.uv = body.uv;
                mesh.triangles = body.triangles;
                return;
            }
            List<Vector3> vertices = new List<Vector3>(body.vertices);
            vertices.AddRange(weapon.vertices);
            List<Vector2> uv = new List<Vector2>(body.uv);
            uv.AddRange(weapon.uv);
            List<int> triangles = new List<int>(body.triangles);
            foreach (int t in weapon.triangles)
            {
                triangles.Add(body.vertices.Length + t);
            }
            mesh.vertices = vertices.ToArray();
            mesh.uv = uv.ToArray();
            mesh.triangles = triangles.ToArray();
        }
    }
}

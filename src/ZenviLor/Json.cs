/*
 * Helpers for copying objects and handling text files: Copy deep-copies an object by writing it to
 * a memory stream with BinaryFormatter and reading it back, while the other three methods save,
 * read and delete whole text files by path.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using UnityEngine;

namespace ZenviLor
{
    public class Json : MonoBehaviour
    {

        public Json()
        {
        }

        /// <summary>
        /// The object's type and everything it references must be serializable, or Serialize
        /// throws; the copy shares no references with the input.
        /// </summary>
        public static T Copy<T>(T RealObject)
        {
            using (Stream objectStream = new MemoryStream())
            {
                //利用 System.Runtime.Serialization序列化与反序列化完成引用对象的复制  
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(objectStream, RealObject);
                // Rewinds so Deserialize reads from the start of what was just written.
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(objectStream);
            }
        }

        /// <summary>
        /// 保存文建
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="jsonStr">存储的数据</param>
        public static void SaveFile(string path, string jsonStr)
        {
            Debug.Log("SavePath" + path);
            // FileMode.Create makes a new file or empties an existing one, so the text replaces
            // the old contents.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(jsonStr);
                print(jsonStr);
                }
            }
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>返回类型</returns>
        public static string LoadFile( string path)
        {
            // A missing file gives null rather than an empty string, so callers can tell the two
            // apart.
            if (!File.Exists(path)) return null;
            string str = "";
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    str = sr.ReadToEnd();
                }
            }
            return str;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path">路径</param>
        public static void DeleteFile(string path)
        {
            // A missing path is ignored, so deleting twice does nothing the second time.
            if (File.Exists(path))
            {
                File.Delete(path);
                Debug.Log("删除文件" + path);
            }
        }
    }

}

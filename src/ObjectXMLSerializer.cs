using System.IO;
using System.Xml.Serialization;

namespace CS.Base.Doc
{
    /// <summary>
    /// Loads and saves an object as XML. Windows separators in the path are turned into this
    /// system's.
    /// </summary>
    public static class ObjectXMLSerializer<T> where T : class
    {
        public static T Load(string path)
        {
            using (FileStream stream = File.OpenRead(CSF.NativePath(path)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static void Save(T obj, string path)
        {
            using (FileStream stream = File.Create(CSF.NativePath(path)))
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
        }
    }
}

/*
 * Converts between JSON text and objects with DataContractJsonSerializer over UTF-8, and turns
 * every failure into a default result instead of an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;
namespace prirelor
{
    public class JsonEx
    {
        /// <summary>
        /// Null or empty text, or text that does not deserialize to T, gives default(T). For the
        /// page arrays read from settings, that is null.
        /// </summary>
        public static T Parse<T>(string json)
        {
            try
            {
               if(!String.IsNullOrEmpty(json)){
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    return (T)serializer.ReadObject(stream);
                }
               }
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// Writes obj to memory, rewinds and decodes all the bytes as UTF-8. Any serializer error
        /// gives an empty string.
        /// </summary>
        public static String Encode<T>(T obj)
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);
                    stream.Seek(0, SeekOrigin.Begin);
                    byte[] b = new byte[stream.Length];
                    stream.Read(b, 0, b.Length);
                    return Encoding.UTF8.GetString(b, 0, b.Length);
                }
            }
            catch
            {
            }
            return string.Empty;
        }
    }
}

/*
 * JSON helpers built on DataContractJsonSerializer: parsing from strings and streams, encoding to
 * strings, and reading and writing files in isolated storage. Every serializer call swallows
 * exceptions and returns default(T) or an empty string. The class also sets or clears the app's
 * "lwc" cookie, which HttpHelper attaches to requests, shows server echo messages, and opens a
 * share picker that goes either to login or to the share page.
 */
using System;
using System.Runtime.Serialization.Json;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using DorreTor.api;
using DorreTor.ctrls;
using Telerik.Windows.Controls;
using Coding4Fun.Toolkit.Controls;
using System.Text;


namespace DorreTor.module
{
    public static class JsonTryParse
    {
        static  SelChange _select;
        public static T Parse<T>(this string json)
        {
            try
            {
                // Null or empty json returns default(T): null for reference types and 0 for int.
                if (!string.IsNullOrEmpty(json))
                {
                    // The text is encoded as UTF-8 before it is deserialized.
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                    {
                        DataContractJsonSerializer obj = new DataContractJsonSerializer(typeof(T));
                        return (T)obj.ReadObject(stream);
                    }
                }
            }
            catch { }
            return default(T);
        }

        public static T Parse<T>(this Stream stream)
        {
            try
            {
                // Reads from the stream's current position and leaves the stream open for the
                // caller.
                if (stream != null)
                {

                    DataContractJsonSerializer obj = new DataContractJsonSerializer(typeof(T));
                    return (T)obj.ReadObject(stream);
                }
            }
            catch { }
            return default(T);
        }

        /// <summary>
        /// Serializes by the compile-time T. The overload below takes the type at run time.
        /// </summary>
        public static string Encode<T>(T obj)
        {
            try
            {
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(T));

                using (MemoryStream ms = new MemoryStream())
                {
                    //将对象打包成JSON的实例数据
                    jsonSerializer.WriteObject(ms, obj);
                    // Rewinds so the reader sees the bytes that were just written.
                    ms.Seek(0, SeekOrigin.Begin);
                    //将实例数据转换为字符串
                    using (StreamReader sr = new StreamReader(ms))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch {  }
            return string.Empty;
        }
		

        public static string Encode(object obj, Type t)
        {
            try {
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(t);
                using (MemoryStream ms = new MemoryStream())
                {
                    //将对象打包成JSON的实例数据
                    jsonSerializer.WriteObject(ms, obj);
                    ms.Seek(0, SeekOrigin.Begin);
                    //将实例数据转换为字符串
                    using (StreamReader sr = new StreamReader(ms))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch { }
            return string.Empty;
        }
        public static T Read<T>(string dire, string file)
        {
            try
            {
                var path = Path.Combine(dire, file);
                IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
                iso.FileExists(path);
                // A missing file makes this open throw, and the catch turns that into default(T).
                using (IsolatedStorageFileStream stream = 
                        new IsolatedStorageFileStream(path, System.IO.FileMode.Open, iso))
                {
                 
                    
                    DataContractJsonSerializer deseralizer = new DataContractJsonSerializer(typeof(T));
                    return (T)deseralizer.ReadObject(stream);
                }
            }
            catch (Exception ex) { }
            return default(T);
           
        }

        public static void Write<T>(string drieName,string fileName, T items)
        {
            try
            {
                // Null items write nothing and leave any existing file in place.
                if (items != null)
                {
                    using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (!iso.DirectoryExists(drieName))
                        {
                            iso.CreateDirectory(drieName);
                        }
                        string path = Path.Combine(drieName, fileName);
                        // Any old file is removed first, so the new JSON fully replaces it.
                        if (iso.FileExists(path)) iso.DeleteFile(path);
                        using (IsolatedStorageFileStream stream =
                        new IsolatedStorageFileStream(path, FileMode.Create, iso))
                        {
                            DataContractJsonSerializer deseralizer = new DataContractJsonSerializer(typeof(T));
                            deseralizer.WriteObject(stream, items);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Spaces and other reserved characters are percent-escaped, so "a b" is stored as "a%20b".
        /// An empty or null value clears the cookie, and requests are then sent without one.
        /// </summary>
        public static void UpdateCookie(string value)
        {

            if (!string.IsNullOrEmpty(value))
            {
                Cookie cookie = new Cookie();
                cookie.Name = "lwc";
                cookie.Value = Uri.EscapeDataString(value);
                App.Current.Cookie = cookie;
            }
            else {
                App.Current.Cookie = null;
            }
        }
		
        public static void Echo(Api api)
        {
            try
            {
                if (api != null)
                {
                    // Shows a message only when its type is 2 and its data is not blank.
                    if (api.echo_message != null && !string.IsNullOrWhiteSpace(api.echo_message.data) && api.echo_message.type == 2)
                    {
                        Common.ShowMsg(api.echo_message.data);
                    }

                    

                }
            }catch { }
        }

        /// <summary>
        /// Returns null for empty content or a read failure. Disposing the reader also closes the
        /// stream.
        /// </summary>
        public static string GetString(Stream stream)
        {
            try
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string result = reader.ReadToEnd();
                    if (!string.IsNullOrEmpty(result))
                        return result;
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Shows a "Share" prompt with no action buttons, listing the oAuth methods. Picking a tag
        /// opens the login page when ExitLogin returns false for it, and otherwise opens the share
        /// page with id set to the tag.
        /// </summary>
        public static void ShareType()
        {
            ShareWay shareWay = new ShareWay();
            shareWay._select += new SelChange((tag) =>
            {
                if (!App.Current.oAuth.ExitLogin(tag))
                {
                    Common.NaviToPage("/WebBrowserLogin.xaml?tag=login");
                }
                else
                {
                    Common.NaviToPage("/Share.xaml?id="+tag);
                }
               
               
            });
            shareWay.listBox.ItemsSource = App.Current.oAuth.methods;
            MessagePrompt prom = new MessagePrompt();
            prom.Title = "分享";
            prom.Body = shareWay;
            prom.ActionPopUpButtons.Clear();
            prom.Show();
        }
    }
}

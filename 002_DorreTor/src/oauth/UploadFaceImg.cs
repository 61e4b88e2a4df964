/*
 * Sends an image to a server as a multipart/form-data POST. The caller's stream is read fully into
 * a byte array, and the upload type and optional tag list are stored on the instance for the
 * asynchronous request-stream callback. That callback builds the body for the chosen type and
 * writes it in 2048-byte chunks, reporting progress for plain image uploads. It then asks for the
 * response. The response text, including the body of an HTTP error reply, is handed to BackJson
 * subscribers. An instance holds the state of one upload at a time.
 */
using System;
using DorreTor.api;
using System.Net;
using DorreTor.module;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace DorreTor.oauth
{
    public class UploadFaceImg
    {
        public event PostBackJson BackJson;

        /// <summary>
        /// The full image bytes. They are set by PostUrl and read by the body builders inside the
        /// callback.
        /// </summary>
        public byte[] by;

        public UploadImgType type;

        public List<TagText> tagList;

        /// <summary>
        /// Only the first tag list passed is used. The cookie is copied into a new container scoped
        /// to the target URL, and the fields are set before the request stream is opened so the
        /// callback sees them.
        /// </summary>
        public void PostUrl(UploadImgType t, string url, Stream stream, params List<TagText>[] tl)
        {
            var request = HttpWebRequest.CreateHttp(new Uri(url));
            request.Method = "POST";
            request.ContentType = ContentType;

            if (App.Current.Cookie != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(url, UriKind.Absolute), App.Current.Cookie);
            }

            by = StreamToBytes(stream);
            type = t;
            if (tl != null && tl.Length > 0)
            {
                tagList = tl[0];
            }

            request.BeginGetRequestStream(new AsyncCallback(requestCallback), request);
        }

        /// <summary>
        /// Wraps the image as a single file part named "face" or "image" and closes the body.
        /// Callers in this class pass only face or ir_image.
        /// </summary>
        public byte[] FaceMethod(UploadImgType type)
        {
            List<byte[]> massList = new List<byte[]>();
            byte[] img = null;
            if (type == UploadImgType.face)
            {
                img = CreateFieldData("face", "myimg", "image/jpeg", by);
            }
            else if (type == UploadImgType.ir_image)
            {
                img = CreateFieldData("image", "myimg", "image/jpeg", by);
            }
            massList.Add(img);
            return JoinBytes(massList);
        }

        /// <summary>
        /// The plain image body: an album_id field from the category stored under "cate" in the app
        /// store, followed by the image part.
        /// </summary>
        public byte[] ImageMethod()
        {
            List<byte[]> massList = new List<byte[]>();
            massList.Add(CreateFieldData("album_id", App.Current.Get<ApiUploadCate.Items>("cate").album_id));
            byte[] img = CreateFieldData("image", "myimg", "image/jpeg", by);
            massList.Add(img);
            return JoinBytes(massList);
        }

        /// <summary>
        /// The tagged body: album_tag_id from the stored category, then one "tags[]" field per tag,
        /// then the image part. For example, two tags give four parts before the closing boundary.
        /// </summary>
        public byte[] ImageMethod(List<TagText> tagList)
        {
            List<byte[]> massList = new List<byte[]>();
            massList.Add(CreateFieldData("album_tag_id", App.Current.Get<ApiUploadCate.Items>("cate").tid));
            int length = tagList.Count;
            List<byte[]> tl = new List<byte[]>();
            for (int i = 0; i < length; i++)
            {
                tl.Add(CreateFieldData("tags[]", tagList[i].text));
            }
            //合并tag
            int tagsLength = 0;
            int tagsOffset = 0;
            foreach (var item in tl)
            {
                tagsLength += item.Length;
            }
            byte[] tlByte = new byte[tagsLength];
            foreach (var item in tl)
            {
                item.CopyTo(tlByte, tagsOffset);
                tagsOffset += item.Length;
            }
            massList.Add(tlByte);

            byte[] img = CreateFieldData("image", "myimg", "image/jpeg", by);
            massList.Add(img);
            return JoinBytes(massList);
        }

        /// <summary>
        /// Reads the whole stream from its start and closes it, so the caller's stream cannot be
        /// used afterwards. The array size comes from stream.Length, so the stream must support
        /// Length and Seek.
        /// </summary>
        public static  byte[] StreamToBytes(Stream stream)
        {
            byte[] bytes = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(bytes, 0, bytes.Length);
            stream.Close();
            return bytes;
        }

        private void requestCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                byte[] data = null;
                // A type with no matching case leaves data null. The MemoryStream constructor then
                // throws, and the catch below swallows it, so no response is requested and
                // BackJson never fires.
                switch (type)
                {
                    case UploadImgType.face:
                        data = this.FaceMethod(UploadImgType.face);
                        break;
                    case UploadImgType.image:
                        if (tagList != null && tagList.Count > 0)
                        {
                            data = this.ImageMethod(tagList);
                        }
                        else
                        {
                            data = this.ImageMethod();
                        }
                        break;
                    case UploadImgType.ir_image:
                        data = this.FaceMethod(UploadImgType.ir_image);
                        break;
                }
                MemoryStream fileStream = new MemoryStream(data, 0, data.Length);

                using (var newStream = request.EndGetRequestStream(result))
                {
                    Action action = null;
                    byte[] buffer = new byte[2048];
                    // Progress is the fraction of body bytes written so far. For a 5000-byte body
                    // the chunks are 2048, 2048 and 904 bytes, giving 0.4096, 0.8192 and 1.0.
                    double allLength = fileStream.Length;
                    double totalDownloadedByte = 0;
                    int len = fileStream.Read(buffer, 0, buffer.Length);

                    while (len > 0)
                    {
                        totalDownloadedByte = len + totalDownloadedByte;
                        newStream.Write(buffer, 0, len);
                        if (type == UploadImgType.image)
                        {
                            var dp = Deployment.Current.Dispatcher;
                            if (action == null)
                            {
                                // The lambda is created once and captures totalDownloadedByte
                                // itself. Each queued call therefore reads the count at the time
                                // it runs on the UI thread, not at the time it was queued.
                                action = () =>
                                    {
                                        var du = App.Current.Get<DuData>("Process");
                                        du.Process = totalDownloadedByte / allLength;
                                    };
                            }
                            dp.BeginInvoke(action);
                        }
                        len = fileStream.Read(buffer, 0, buffer.Length);
                    }
                    fileStream.Close();
                }

                // The response is requested only after the using block has disposed the request
                // stream, which HttpWebRequest needs before it can finish the request.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    request.BeginGetResponse(new AsyncCallback(responseCallback), request);
                });
            }
            catch { }
        }

        /// <summary>
        /// On success the body is passed to BackJson on whatever thread the callback runs on, not
        /// on the UI dispatcher. A failure other than a WebException with a response reaches no
        /// subscriber.
        /// </summary>
        private void responseCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);
                using (StreamReader httpWebStreamReader = new StreamReader(response.GetResponseStream()))
                {
                    string jsonBackStr = httpWebStreamReader.ReadToEnd();
                    if (BackJson != null)
                    {
                        BackJson(jsonBackStr);
                    }
                }
            }
            catch (WebException ex)
            {
                // An error status still carries a reply body, which is handed on like any other.
                try
                {
                    if (ex.Response != null && BackJson != null)
                    {
                        using (StreamReader errorReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            BackJson(errorReader.ReadToEnd());
                        }
                    }
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// A text part: the boundary line, a Content-Disposition header naming the field, a blank
        /// line, the value and a closing CRLF, all encoded as UTF-8.
        /// </summary>
        public byte[] CreateFieldData(string fieldName, string fieldValue)
        {
            string sFormat = Boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n";
            string sField = string.Format(sFormat, fieldName, fieldValue);
            byte[] bField = Encoding.UTF8.GetBytes(sField);
            return bField;
        }

        /// <summary>
        /// A file part: the header bytes, then the raw file bytes, then a CRLF. The array length is
        /// header + file + 2; for example, a 1000-byte image with a 120-byte header gives 1122
        /// bytes.
        /// </summary>
        public byte[] CreateFieldData(string fieldName, string filename, string contentType, byte[] fileBytes)
        {
            String newLineStr = "\r\n";
            string sFormat = Boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
            string sField = string.Format(sFormat, fieldName, filename, contentType);
            byte[] bField = Encoding.UTF8.GetBytes(sField);
            byte[] newLineData = Encoding.UTF8.GetBytes(newLineStr);
            byte[] bFile = new byte[bField.Length + fileBytes.Length + newLineData.Length];
            bField.CopyTo(bFile, 0);
            fileBytes.CopyTo(bFile, bField.Length);
            newLineData.CopyTo(bFile, bField.Length + fileBytes.Length);
            return bFile;
        }

        /// <summary>
        /// Derived by splitting ContentType on ';' and then on '=', taking the value after
        /// boundary= and prefixing "--". Because ContentType is a constant multipart value, the
        /// null branch is not reached.
        /// </summary>
        public string Boundary
        {
            get
            {
                string[] strs;
                string ContentType = this.ContentType;
                strs = ContentType.Split(';');
                if (strs[0].Trim().ToLower() == "multipart/form-data")
                {
                    strs = strs[1].Split('=');
                    return "--" + strs[1];
                }
                else
                {
                    return null;
                }
            }
        }

        public string ContentType
        {
            get
            {
                return "multipart/form-data; boundary=----WebKitFormBoundaryQaB9ApU7KWyxPesE";
            }
        }

        /// <summary>
        /// Appends the closing boundary (Boundary followed by "--" and a CRLF) to the caller's list
        /// itself, then concatenates every array in order. Calling it twice on the same list would
        /// add a second terminator.
        /// </summary>
        public  byte[] JoinBytes(List<byte[]> byteArrays)
        {
            int totalLength = 0;
            int curIndex = 0;

            string strPostData = Boundary + "--\r\n";
            byte[] endBoundaryBuffer = Encoding.UTF8.GetBytes(strPostData);
            byteArrays.Add(endBoundaryBuffer);

            foreach (var item in byteArrays)
            {
                totalLength += item.Length;
            }

            byte[] buf = new byte[totalLength];
            foreach (var item in byteArrays)
            {
                item.CopyTo(buf, curIndex);
                curIndex += item.Length;
            }
            return buf;
        }

    }
}

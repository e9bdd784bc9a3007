/*
 * Builds multipart/form-data POST requests by streaming each part straight into the request body
 * as it is added, and separately downloads a URL to a file. With the URL constructor, the body
 * stream opens at construction. Each AddParam call writes a boundary and then its part.
 * GetResponse writes the final boundary, closes the body and sends. HttpDownloadFile creates its
 * own request, so the parameterless constructor is enough for it.
 */
namespace WindowsClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;

    public class VelvenoHttpClass
    {
        public Dictionary<string, string> parameters;
        private HttpWebRequest request;
        private Stream stream;
        private string strBoundary;
        private byte[] boundarybytes;
        /// <summary>
        /// The closing delimiter adds a trailing "--" after the boundary, which multipart uses to
        /// mark the last part.
        /// </summary>
        private byte[] endbytes;
        public VelvenoHttpClass() {

        }
        public VelvenoHttpClass(string url)
        {

            this.parameters = new Dictionary<string, string>();

            //生成分割线  
            strBoundary = "-------------" + DateTime.Now.Ticks.ToString("x");

            //分割线  
            boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "\r\n");
            //结尾分割线  
            endbytes = Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");


            request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "multipart/form-data; boundary=" + strBoundary;
            request.Method = "POST";
            request.KeepAlive = true;
            request.Credentials = CredentialCache.DefaultCredentials;
            // Opening the request stream here fixes the headers set above; HttpWebRequest does not
            // allow them to change after this point.
            stream = request.GetRequestStream();

        }

        public HttpWebResponse GetResponse()
        {
            stream.Write(endbytes, 0, endbytes.Length);
            stream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            return response;
        }

        public void AddParam(string key, string value)
        {
            // A repeated key is skipped in both the dictionary and the body, so the first value
            // wins.
            if (!this.parameters.ContainsKey(key))
            {

                parameters.Add(key, value);
                //参数开始分割线  
                stream.Write(boundarybytes, 0, boundarybytes.Length);


                //写入参数  
                string strText = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                string strPost = string.Format(strText, key, value);  //请求的参数  
                byte[] bufferText = Encoding.UTF8.GetBytes(strPost);
                stream.Write(bufferText, 0, bufferText.Length);
            }
        }

        public void AddParam(OpenFileDialog file)
        {
            //参数开始分割线  

            stream.Write(boundarybytes, 0, boundarybytes.Length);

            string strFile = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: *.*\r\n\r\n";

            byte[] buffer = new byte[4096];
            int size = 0;
            //写入图片  
            string fileName = Path.GetFileName(file.FileName);    //请求参数  

            // The part name is always picfile whatever file is chosen, and only the bare file
            // name, without its folder, goes into filename.
            string strPost = string.Format(strFile, "picfile", fileName);
            byte[] bufferFile = Encoding.UTF8.GetBytes(strPost);  //标头参数写入缓冲的字节数组  
            stream.Write(bufferFile, 0, bufferFile.Length);


            using (FileStream fileStream = new FileStream(file.FileName, FileMode.Open, FileAccess.Read))
            {
                // Copies the file in 4096-byte chunks until Read returns zero, so the whole file
                // is never held in memory.
                while ((size = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    stream.Write(buffer, 0, size);
                }

            }


        }
        #region HTTP资源下载，返回相对路径
        /// <summary>
        /// HTTP资源下载，返回相对路径
        /// </summary>
        public string HttpDownloadFile(string url, string path, WebKit.WebKitBrowser browser)
        {
            // Reuses the request field, so this works from either constructor.
            request = WebRequest.Create(url) as HttpWebRequest;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;

            using Stream httpStream = response.GetResponseStream();
            using Stream fs = new FileStream(path, FileMode.Create);
            byte[] bArr = new byte[1024];
            int size = httpStream.Read(bArr, 0, bArr.Length);
            float progress = 0;
            long synceddata = 0;
            // ContentLength is -1 when the server sends no length; then no percentage is shown.
            long contentLength = response.ContentLength;
            // Example: with ContentLength 2048, after the first 1024-byte chunk synceddata is 1024
            // and the page's Processing function receives 50.00%.
            while (size > 0)
            {
                synceddata = size + synceddata;
                // DoEvents around each chunk keeps the window responsive during this synchronous
                // download, though other UI events can run mid-download.
                System.Windows.Forms.Application.DoEvents();
                fs.Write(bArr, 0, size);
                size = httpStream.Read(bArr, 0, bArr.Length);
                progress = ((float)synceddata / contentLength) * 100;
                if (contentLength > 0)
                {
                    browser.StringByEvaluatingJavaScriptFromString("Processing('下载进度：" + progress.ToString("F2") + "%')");
                }
                System.Windows.Forms.Application.DoEvents();

            }
            fs.Close();
            httpStream.Close();
            // Returns the same path it was given.
            return (path);
        }
        #endregion

    }
}

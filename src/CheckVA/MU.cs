/*
 * Three synchronous HTTP POST helpers that differ only in the Content-Type they send and, for
 * HttpReqXml, an optional proxy. Each encodes the body as UTF-8, applies the timeout in seconds to
 * both connecting and reading/writing, turns off keep-alive and the 100-Continue handshake, writes
 * the body, reads the whole response into memory and decodes it as UTF-8. Exceptions propagate to
 * the caller, and the finally block closes the response and aborts the request whether or not the
 * call succeeded. Only HttpReqXml is called by the check classes shown.
 */
using System;
using System.Net;
using System.IO;

namespace CheckVA
{
    public class MU
    {
        public static string HttpReqStream(string url, string postStr, int timeOut)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            string result = "";

            try
            {
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(postStr);

                request = WebRequest.Create(url) as HttpWebRequest;
                // Seconds become milliseconds: the callers' 10 gives 10000 ms for the connection
                // and for each read or write.
                request.Timeout = timeOut * 1000;
                request.ReadWriteTimeout = timeOut * 1000;
                request.Method = "POST";
                request.KeepAlive = false;
                request.ContentType = "application/octet-stream;charset=utf-8";
                // Without the Expect header the body is sent straight away instead of waiting for
                // a 100 response from the server.
                request.ServicePoint.Expect100Continue = false;
                using (Stream sw = request.GetRequestStream())
                {
                    sw.Write(buffer, 0, buffer.Length);
                }

                response = request.GetResponse() as HttpWebResponse;
                // This array is always replaced by the MemoryStream contents below; its initial
                // size has no effect on the result.
                byte[] buffer2 = new byte[800];
                using (Stream reader = response.GetResponseStream())
                {
                    int bufferSize = 1024;
                    int count = 0;
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        byte[] temp = new byte[bufferSize];
                        do
                        {
                            // Reads at most 1024 bytes per call until Read returns 0; a 2500-byte
                            // reply arrives as 1024, 1024, 452, then 0, and the final zero-length
                            // write adds nothing.
                            count = reader.Read(temp, 0, bufferSize);
                            mStream.Write(temp, 0, count);
                        } while (count > 0);

                        buffer2 = mStream.ToArray();
                    }
                }
                result = System.Text.Encoding.UTF8.GetString(buffer2);
            }
            catch (Exception ex)
            {
                // The exception reaches the caller, whose own catch turns it into a result.
                throw ex;
            }
            finally
            {
                // Closing the response and aborting the request releases the connection, which
                // keep-alive off already prevents from being reused.
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }

            return result;
        }
        /// <summary>
        /// Same steps as HttpReqStream with a JSON content type.
        /// </summary>
        public static string HttpReqJson(string url, string postStr, int timeOut)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            string result = "";

            try
            {
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(postStr);

                request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = timeOut * 1000;
                request.ReadWriteTimeout = timeOut * 1000;
                request.Method = "POST";
                request.KeepAlive = false;
                request.ContentType = "application/json;charset=utf-8";
                request.ServicePoint.Expect100Continue = false;
                using (Stream sw = request.GetRequestStream())
                {
                    sw.Write(buffer, 0, buffer.Length);
                }

                response = request.GetResponse() as HttpWebResponse;
                byte[] buffer2 = new byte[800];
                using (Stream reader = response.GetResponseStream())
                {
                    int bufferSize = 1024;
                    int count = 0;
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        byte[] temp = new byte[bufferSize];
                        do
                        {
                            count = reader.Read(temp, 0, bufferSize);
                            mStream.Write(temp, 0, count);
                        } while (count > 0);

                        buffer2 = mStream.ToArray();
                    }
                }
                result = System.Text.Encoding.UTF8.GetString(buffer2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }

            return result;
        }

        /// <summary>
        /// The only helper that takes a proxy; the check classes pass theirs through here.
        /// </summary>
        public static string HttpReqXml(string url, string proxy, string postStr, int timeOut)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            string result = "";

            try
            {
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(postStr);

                request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = timeOut * 1000;
                request.ReadWriteTimeout = timeOut * 1000;
                request.Method = "POST";
                request.KeepAlive = false;
                request.ContentType = "application/xml;charset=utf-8";
                request.ServicePoint.Expect100Continue = false;
                // An empty proxy leaves the request's default proxy setting in place.
                if (!String.IsNullOrEmpty(proxy))
                    request.Proxy = new System.Net.WebProxy(proxy);
                using (Stream sw = request.GetRequestStream())
                {
                    sw.Write(buffer, 0, buffer.Length);
                }

                // GetResponse throws WebException for error status codes, so an error body never
                // becomes the result.
                response = request.GetResponse() as HttpWebResponse;
                byte[] buffer2 = new byte[800];
                using (Stream reader = response.GetResponseStream())
                {
                    int bufferSize = 1024;
                    int count = 0;
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        byte[] temp = new byte[bufferSize];
                        do
                        {
                            count = reader.Read(temp, 0, bufferSize);
                            mStream.Write(temp, 0, count);
                        } while (count > 0);

                        buffer2 = mStream.ToArray();
                    }
                }
                result = System.Text.Encoding.UTF8.GetString(buffer2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }

            return result;
        }
    }
}

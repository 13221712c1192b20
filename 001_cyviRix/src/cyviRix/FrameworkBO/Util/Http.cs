/*
 * Sends a form-encoded HTTP POST and keeps the outcome as text for later reading. PostMessage
 * escapes and encodes the message and attaches credentials. It bypasses the cache, routes through
 * a configured proxy, then reads the reply body into a field. It returns 0 when the status is OK
 * and 4 for any other status that comes back without an exception. On an exception it stores the
 * exception's message and rethrows it. getResponse returns whatever the most recent PostMessage
 * stored, so it is read after that call.
 */
using System;
using System.Net;


namespace cyviRix.FrameworkBO.Util
{
	internal class Http
    {
        /// <summary>
        /// Shared between PostMessage and getResponse: the reply body, the status message or the
        /// exception message from the last call, and empty before any call.
        /// </summary>
        private string m_sResponse = "";

        public Http()
        {
        }

        public int PostMessage(string sMessage, string sUrl, System.Text.Encoding enc, string sUsername, string sPassword)
        {
            int nRet = 0;

            try
            {
                // The message is URI-escaped before encoding, so the bytes sent and the
                // ContentLength set below are those of the escaped text, not the raw message.
                byte[] b = enc.GetBytes(Uri.EscapeUriString(sMessage));
                HttpWebRequest webRequest;

                webRequest = (HttpWebRequest)WebRequest.Create(sUrl);

                CredentialCache cred = new CredentialCache();

                // Only a null username selects the default credentials; an empty username still
                // registers Basic credentials for this exact URL.
                if (sUsername != null)
                {
                    cred.Add(new Uri(sUrl), "Basic", new NetworkCredential(sUsername, sPassword));

                    webRequest.Credentials = cred;

                }
                else
                    webRequest.UseDefaultCredentials = true;

                webRequest.Method = "POST";
                webRequest.ContentLength = b.Length;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                webRequest.Proxy = global::Framework.Net.PRMWebProxy.GetConfigWebProxy();

                // The body has to be written and the stream closed before GetResponse is called.
                using (System.IO.Stream stream = webRequest.GetRequestStream())
                    stream.Write(b, 0, b.Length);

                using (HttpWebResponse hResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (hResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (System.IO.Stream stream = hResponse.GetResponseStream())
                        {
                            if (hResponse.ContentLength > 0)
                            {
                                // The buffer is sized from the declared length. If the stream ends
                                // early the loop stops, and the unread tail stays zero bytes,
                                // which are still decoded: a declared length of 100 with 60 bytes
                                // received leaves 40 zero bytes at the end.
                                byte[] rBuf = new byte[hResponse.ContentLength];
                                int nLeft = (int)hResponse.ContentLength, nCursor = 0;

                                while (nLeft > 0)
                                {
                                    int nRead = stream.Read(rBuf, nCursor, nLeft);

                                    if (nRead == 0) break;

                                    nCursor += nRead;
                                    nLeft -= nRead;
                                }

                                m_sResponse = enc.GetString(rBuf);
                            }

                            else
                            {
                                // With no declared length, the body is read in blocks of 8000
                                // bytes until the stream ends.
                                byte[] rBuf = new byte[8000];
                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                {
                                    int nRead;
                                    while ((nRead = stream.Read(rBuf, 0, rBuf.Length)) > 0)
                                        ms.Write(rBuf, 0, nRead);

                                    m_sResponse = enc.GetString(ms.ToArray());
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only OK counts as success; any other status that arrives as a response
                        // gives 4 and stores this message instead of a body.
                        nRet = 4;
                        m_sResponse = System.String.Format("POST failed. Received HTTP {0}", hResponse.StatusCode);
                    }
                }
            }
            catch (Exception xcp)
            {
                // Because the exception is rethrown, the caller never receives this code, but
                // getResponse afterwards returns the exception's message.
                nRet = 8;
                m_sResponse = xcp.Message;

                throw;
            }
            return nRet;

        }

        public string getResponse()
        {
            return m_sResponse;

        }
    }
}

/*
 * Sends one SMS by posting a JSON body to the configured host and reports the outcome on the given
 * status form. Send_SMS builds the URL from settings, optionally routes the request through a
 * proxy with credentials, and serializes an SMSMessage whose params come from settings and
 * OutSMSHelper. It then reads the JSON reply, and its result string decides success.
 * OutSMSHelper.Coding and SMSNo must already be set, because the unicode flag and Truncate depend
 * on them. Exceptions raised while sending or reading are shown on the status form instead of
 * being rethrown, and the method then returns false.
 */
using Newtonsoft.Json;
using OutSMS.Forms;
using OutSMS.Properties;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace OutSMS
{
    public class GarnoNix
    {
        public static bool Send_SMS(string number, string message, StatusForm modalStatus)
        {
            bool fResult = false;
            string url = smsEndpoint.Replace("{domain}", ThisAddIn.settings.IPOrDomain);
            ServicePointManager.Expect100Continue = true;
            // SecurityProtocol is a process-wide static, so this limits every later ServicePoint
            // connection in the add-in to TLS 1.2, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";


            if (ThisAddIn.settings.UseProxy)
            {
                int port = int.Parse(ThisAddIn.settings.Port);
                WebProxy oWebProxy = new WebProxy(ThisAddIn.settings.ProxyIp, port);
                oWebProxy.Credentials = new NetworkCredential(ThisAddIn.settings.Username, ThisAddIn.settings.Password);

                // Use this proxy in the request
                request.Proxy = oWebProxy;
            }

            SMSMessage smsMessage = new SMSMessage
            {
                Method = "sms.send_sms",
                Param = new Params
                {
                    Access_Token = ThisAddIn.settings.ApiKey,
                    Unicode = OutSMSHelper.Coding,
                    Message = OutSMSHelper.Truncate(message),
                    To = number
                }
            };

            byte[] sentDataBytes = null;

            // Only the exact string "1" selects UTF-8; otherwise ASCII encoding replaces any
            // non-ASCII character in the serialized text with '?'.
            if (smsMessage.Param.Unicode.Equals("1"))
            {
                sentDataBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(smsMessage));
            }
            else
            {
                sentDataBytes = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(smsMessage));
            }

            // Set from the byte count rather than the string length, since a UTF-8 character can
            // take several bytes; it must be set before GetRequestStream is called.
            request.ContentLength = sentDataBytes.Length;

            try
            {
                using (var reqStream = request.GetRequestStream())
                {
                    reqStream.Write(sentDataBytes, 0, sentDataBytes.Length);
                }

                using (WebResponse response = request.GetResponse())
                {
                    using (Stream strReader = response.GetResponseStream())
                    {
                        using (StreamReader objReader = new StreamReader(strReader))
                        {
                            string responseBody = objReader.ReadToEnd();
                            var resObj = JsonConvert.DeserializeObject<Response>(responseBody);

                            // The sending label and progress bar are cleared on both the success
                            // and the error branch.
                            modalStatus.UpdateSendingLabel(modalStatus.lblSending, "");
                            modalStatus.UpdateProgressBar(modalStatus.progressBar, "");

                            // Success is decided by the substring "OK;" appearing anywhere in the
                            // result; any other result is shown as "Error.<result>.".
                            if (resObj.Result.Contains("OK;"))
                            {
                                modalStatus.CompletedSuccessfully = true;
                                modalStatus.UpdateStatusLabel(modalStatus.lblStatus, Resources.ResourceManager.GetString("msgSendSuccess", Resources.Culture));
                                fResult = true;
                            }
                            else
                            {
                                modalStatus.CompletedSuccessfully = false;
                                modalStatus.UpdateStatusLabel(modalStatus.lblStatus, "Error." + resObj.Result + ".");
                            }

                            objReader.Close();
                            strReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Mirrors the error branch, but shows the exception message on the status label.
                modalStatus.UpdateSendingLabel(modalStatus.lblSending, "");
                modalStatus.UpdateProgressBar(modalStatus.progressBar, "");
                modalStatus.CompletedSuccessfully = false;
                modalStatus.UpdateStatusLabel(modalStatus.lblStatus, e.Message);
            }

            return fResult;
        }

        /// <summary>
        /// Serializes as {"method":...,"params":{...}}, with the JsonProperty names as the wire
        /// keys.
        /// </summary>
        private class SMSMessage
        {
            [JsonProperty("method")]
            public string Method { get; set; }

            [JsonProperty("params")]
            public Params Param { get; set; }
        }

        private class Params
        {
            [JsonProperty("access_token")]
            public string Access_Token { get; set; }

            [JsonProperty("unicode")]
            public string Unicode { get; set; }

            [JsonProperty("to")]
            public string To { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }
        }

        /// <summary>
        /// Only "result" is mapped; Json.NET ignores any other fields in the reply.
        /// </summary>
        private class Response
        {
            [JsonProperty("result")]
            public string Result { get; set; }
        }

        private static readonly string smsEndpoint = @"{domain}/jsonrpc/sms";
    }
}

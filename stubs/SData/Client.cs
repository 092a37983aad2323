// Stand-in for the accounts package's SData client library: the address of the local SData
// service and the request that sends one entry to it. Only what sdatainvoice.cs uses.
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Sage.Integration.Messaging.Model;

namespace Sage.Integration.Client
{
    /// <summary>
    /// An address on the SData service of this machine.
    /// </summary>
    public class SDataUri
    {
        private const string LocalService = "http://localhost:5493/sdata/";

        public Uri Uri { get; private set; }

        public SDataUri()
        {
            Uri = new Uri(LocalService);
        }

        /// <summary>
        /// The service's address followed by the segments joined with '/'.
        /// </summary>
        public void BuildLocalPath(params string[] segments)
        {
            Uri = new Uri(LocalService + string.Join("/", segments));
        }
    }

    /// <summary>
    /// What the service said about a request it did not accept.
    /// </summary>
    public class Diagnosis
    {
        public string SDataCode { get; set; }
        public string ApplicationCode { get; set; }
        public string Message { get; set; }
        public string PayloadPath { get; set; }
        public string Severity { get; set; }
        public string StackTrace { get; set; }

        public Diagnosis()
        {
            SDataCode = "";
            ApplicationCode = "";
            Message = "";
            PayloadPath = "";
            Severity = "";
            StackTrace = "";
        }
    }

    /// <summary>
    /// Sends one entry, serialized as XML, to an SData address.
    /// </summary>
    public class SDataRequest
    {
        private readonly Uri uri;
        private readonly object entry;
        private readonly RequestVerb verb;

        public bool AllowPromptForCredentials { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public HttpStatusCode HttpStatusCode { get; private set; }
        public Diagnosis Diagnosis { get; private set; }

        public bool IsStatusValidForVerb
        {
            get { return HttpStatusCode == HttpStatusCode.OK || HttpStatusCode == HttpStatusCode.Created; }
        }

        public SDataRequest(Uri uri, object entry, RequestVerb verb)
        {
            this.uri = uri;
            this.entry = entry;
            this.verb = verb;
            Diagnosis = new Diagnosis();
        }

        public void Send()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = verb.ToString();
            request.ContentType = "application/atom+xml;type=entry";
            request.Credentials = new NetworkCredential(Username, Password);
            using (Stream body = request.GetRequestStream())
            {
                new XmlSerializer(entry.GetType()).Serialize(body, entry);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    HttpStatusCode = 0;
                    Diagnosis = new Diagnosis { Message = e.Message, StackTrace = e.StackTrace ?? "" };
                    return;
                }
            }

            HttpStatusCode = response.StatusCode;
            string text;
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                text = reader.ReadToEnd();
            }
            response.Close();
            if (!IsStatusValidForVerb)
            {
                Diagnosis = new Diagnosis { Message = text };
            }
        }
    }
}

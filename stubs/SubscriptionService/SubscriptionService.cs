// Stand-in for the e-mail subscription web service that the Samples Explorer posts to: it listens on
// 127.0.0.1 at a given port, takes the POST /subscriptions form, records each well-formed subscription
// as a line in a given file and answers "OK"; anything else gets an error answer and is not recorded.
// Usage: mono SubscriptionService.exe PORT FILE
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace ComponentOwl.Stubs
{
    public sealed class SubscriptionService
    {
        private static readonly string[] Fields = { "subscription[email]", "subscription[subscription_location_code]", "subscription[product_code]" };

        private readonly HttpListener listener = new HttpListener();
        private readonly string fileRecords;

        public SubscriptionService(int port, string fileRecords)
        {
            this.fileRecords = fileRecords;
            this.listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public static void Main(string[] args)
        {
            SubscriptionService service = new SubscriptionService(int.Parse(args[0]), args[1]);
            service.Start();
            Console.WriteLine("Listening on 127.0.0.1:{0}, recording to {1}", args[0], args[1]);
            Console.ReadLine();
            service.Stop();
        }

        public void Start()
        {
            this.listener.Start();
            this.listener.BeginGetContext(this.OnRequest, null);
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = this.listener.EndGetContext(result);
                this.listener.BeginGetContext(this.OnRequest, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }

            string answer = this.Handle(context.Request);
            context.Response.StatusCode = answer == "OK" ? 200 : 400;
            byte[] body = Encoding.ASCII.GetBytes(answer);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string Handle(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/subscriptions")
            {
                return "Not found";
            }

            string text;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.ASCII))
            {
                text = reader.ReadToEnd();
            }

            NameValueCollection form = HttpUtility.ParseQueryString(text);
            foreach (string field in Fields)
            {
                if (string.IsNullOrEmpty(form[field]))
                {
                    return "Missing " + field;
                }
            }

            string email = form[Fields[0]];
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+\z"))
            {
                return "Invalid email";
            }

            lock (this.listener)
            {
                File.AppendAllText(this.fileRecords, string.Format("{0}\t{1}\t{2}{3}", email, form[Fields[1]], form[Fields[2]], Environment.NewLine));
            }

            return "OK";
        }
    }
}

// Stand-in for the vendor's web services (update check and licence check) on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using Atomic.Api;
using Atomic.Api.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VendorApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--scribbler": ConstantValues.AtomicSribblerCurrentVersion = args[i + 1]; break;
                    case "--smartedit": ConstantValues.SmartEditCurrentVersion = args[i + 1]; break;
                }
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("VendorApi listening on http://127.0.0.1:{0}/ (Atomic Scribbler {1}, SmartEdit {2})", port,
                ConstantValues.AtomicSribblerCurrentVersion, ConstantValues.SmartEditCurrentVersion);
            while (true)
            {
                try { Answer(listener.GetContext()); }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string path = context.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            object answer = null;
            int status = 200;
            try
            {
                if (context.Request.HttpMethod != "POST")
                    status = 405;
                else if (path == "/api/updates")
                    answer = Updates(JsonConvert.DeserializeObject<UpdatesIn>(body));
                else if (path == "/api/license")
                    answer = License(JObject.Parse(body));
                else
                    status = 404;
            }
            catch (JsonException)
            {
                status = 400;
            }
            Console.WriteLine("{0} {1} {2} -> {3}", context.Request.HttpMethod, path, body, status);
            context.Response.StatusCode = status;
            if (answer != null)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private static object Updates(UpdatesIn request)
        {
            if (request.Product == ProductType.SmartEditForWord)
                return new { LatestVersion = ConstantValues.SmartEditCurrentVersion, Change = VersionHelper.SmartEditVersionChanged(request.Version).ToString() };
            return new { LatestVersion = ConstantValues.AtomicSribblerCurrentVersion };
        }

        private static object License(JObject request)
        {
            return new { Valid = false, Message = string.Format("The licence key could not be validated for {0}.", (string)request["Product"]) };
        }
    }
}

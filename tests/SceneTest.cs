using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts on a new scene, built by the start, with an empty save; commands go through the start too.
    /// </summary>
    public abstract class SceneTest
    {
        readonly StringWriter output = new StringWriter();

        protected SceneTest(params string[] newsUrls)
        {
            Console.SetOut(output);
            PlayerPrefs.DeleteAll();
            Scene.Build(newsUrls);
        }

        protected string Printed => output.ToString();

        protected static void Run(params string[] commands)
        {
            foreach (var command in commands)
                Program.Run(command);
        }

        protected static T Find<T>(string name) => Host.Find(name).GetComponent<T>();

        protected static bool Shown(string name) => Host.Find(name).activeSelf;
    }

    /// <summary>
    /// The news server on this machine, serving the stubs/news files copied beside the tests; other paths are 404.
    /// </summary>
    public sealed class NewsServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public NewsServer()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                string file = Path.Combine(AppContext.BaseDirectory, "news", context.Request.Url.AbsolutePath.TrimStart('/'));
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                if (File.Exists(file))
                    context.Response.OutputStream.Write(File.ReadAllBytes(file));
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}

// Stand-in for the game's message server, on loopback only: GET /messages answers the messages data file, GET
// /images/<name> a blank image of its images folder, and a POST (game data, purchases) is answered "ok". Every
// request is recorded. The host starts it and hands its Address to the game as a setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
    public sealed class Request
    {
        public string Method;
        public string Path;
        public string Body;
        public override string ToString() => Method + " " + Path + (Body.Length > 0 ? " " + Body : string.Empty);
    }

    /// <summary>Folder of the served files (messages.json, images/), beside the program.</summary>
    public static readonly string DataFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "GameServer");

    readonly HttpListener listener = new HttpListener();
    readonly List<Request> received = new List<Request>();

    /// <summary>Starts on 127.0.0.1 at the given port, else $GAME_SERVER_PORT, else a free port.</summary>
    public GameServer(int port = 0)
    {
        if (port == 0) int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port);
        if (port == 0) port = FreePort();
        Address = "127.0.0.1:" + port;
        Messages = File.ReadAllText(System.IO.Path.Combine(DataFolder, "messages.json"));
        listener.Prefixes.Add("http://" + Address + "/");
        listener.Start();
        Task.Run(Serve);
    }

    /// <summary>host:port the server answers on.</summary>
    public string Address { get; }

    /// <summary>What GET /messages answers: the messages data file unless the host sets other text.</summary>
    public string Messages { get; set; }

    public List<Request> Received
    {
        get { lock (received) return received.ToList(); }
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        string path = context.Request.Url.AbsolutePath;
        lock (received) received.Add(new Request { Method = context.Request.HttpMethod, Path = path, Body = body });

        byte[] answer = null;
        string image = System.IO.Path.Combine(DataFolder, "images", System.IO.Path.GetFileName(path));
        if (context.Request.HttpMethod == "POST") answer = Encoding.UTF8.GetBytes("ok");
        else if (path == "/messages") answer = Encoding.UTF8.GetBytes(Messages);
        else if (path.StartsWith("/images/") && File.Exists(image)) answer = File.ReadAllBytes(image);

        if (answer == null) context.Response.StatusCode = 404;
        else context.Response.OutputStream.Write(answer, 0, answer.Length);
        context.Response.Close();
    }

    public void Dispose() => listener.Close();
}

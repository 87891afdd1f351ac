// Plain stand-in for the companion app's web service, on 127.0.0.1 at a port it is given:
//   GET  /ws-portlet/api/v1/user/info and /user/avatars: info.json and avatars.json of the folder
//   POST /ws-portlet/api/v1/familyDiary/upload: stores the multipart file part, answers its content_id
//   POST /ws-portlet/api/v1/familyDiary/share: keeps and prints the JSON posted
//   any other GET: the file of that name in the folder (the avatar images)
// Those four paths answer 475 to a request whose X-Reply-Token is not the token it was given.
// It prints each request.  Usage: CompanionServer PORT FOLDER TOKEN
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class Server
{
    const string Api = "/ws-portlet/api/v1/";
    TcpListener listener;
    string folder, token;
    public List<string> shared = new List<string>();
    public Action<string> output = Console.WriteLine;

    public Server(int port, string folder, string token)
    {
        this.folder = folder;
        this.token = token;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public void Start()
    {
        listener.Start();
        listener.BeginAcceptTcpClient(Next, null);
    }

    public void Stop() { listener.Stop(); }

    void Next(IAsyncResult result)
    {
        TcpClient client;
        try { client = listener.EndAcceptTcpClient(result); }
        catch (Exception) { return; }
        listener.BeginAcceptTcpClient(Next, null);
        using (client)
        using (NetworkStream stream = client.GetStream())
            try { Answer(stream); }
            catch (IOException) { }
    }

    static string Line(Stream s)
    {
        StringBuilder line = new StringBuilder();
        int c;
        while ((c = s.ReadByte()) >= 0 && c != '\n') if (c != '\r') line.Append((char)c);
        return line.ToString();
    }

    // One HTTP/1.1 request on the connection, then the answer, and the connection closes.
    void Answer(NetworkStream stream)
    {
        string[] first = Line(stream).Split(' ');
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (string h = Line(stream); h.Length > 0; h = Line(stream))
            headers[h.Substring(0, h.IndexOf(':'))] = h.Substring(h.IndexOf(':') + 1).Trim();
        string value;
        if (headers.TryGetValue("Expect", out value) && value == "100-continue") Send(stream, "HTTP/1.1 100 Continue\r\n\r\n");
        byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
        for (int read = 0; read < body.Length;) read += stream.Read(body, read, body.Length - read);
        string method = first[0], path = first[1].Split('?')[0];
        string given = headers.TryGetValue("X-Reply-Token", out value) ? value : null;
        output(method + " " + first[1] + " token " + (given ?? "none"));
        int status = 200;
        byte[] answer = new byte[0];
        if (path.StartsWith(Api) && given != token) status = 475;
        else if (path == Api + "user/info") answer = File.ReadAllBytes(Path.Combine(folder, "info.json"));
        else if (path == Api + "user/avatars") answer = File.ReadAllBytes(Path.Combine(folder, "avatars.json"));
        else if (path == Api + "familyDiary/upload")
        {
            string id = Guid.NewGuid().ToString("N");
            byte[] file = FilePart(body, headers["Content-Type"]);
            Directory.CreateDirectory(Path.Combine(folder, "uploads"));
            File.WriteAllBytes(Path.Combine(folder, "uploads", id + ".jpg"), file);
            output("stored " + file.Length + " bytes as " + id);
            answer = Encoding.UTF8.GetBytes("{\"result\":{\"content_id\":\"" + id + "\"}}");
        }
        else if (path == Api + "familyDiary/share")
        {
            string json = Encoding.UTF8.GetString(body);
            lock (shared) shared.Add(json);
            output("shared " + json);
            answer = Encoding.UTF8.GetBytes("{\"result\":\"ok\"}");
        }
        else if (method == "GET" && File.Exists(Path.Combine(folder, Path.GetFileName(path))))
            answer = File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(path)));
        else status = 404;
        string reason = status == 200 ? "OK" : status == 475 ? "Invalid Token" : "Not Found";
        Send(stream, "HTTP/1.1 " + status + " " + reason + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(answer, 0, answer.Length);
    }

    static void Send(Stream s, string text) { byte[] b = Encoding.ASCII.GetBytes(text); s.Write(b, 0, b.Length); }

    // The bytes of the part that has a filename, between its blank line and the next boundary.
    static byte[] FilePart(byte[] body, string contentType)
    {
        byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9));
        string text = Encoding.Latin1.GetString(body);
        int name = text.IndexOf("filename=");
        if (name < 0) return new byte[0];
        int start = text.IndexOf("\r\n\r\n", name) + 4;
        int end = text.IndexOf(Encoding.Latin1.GetString(boundary), start);
        byte[] file = new byte[end - start];
        Array.Copy(body, start, file, 0, file.Length);
        return file;
    }

    public static void Main(string[] args)
    {
        Server server = new Server(int.Parse(args[0]), args[1], args[2]);
        server.Start();
        Console.WriteLine("companion service on http://127.0.0.1:" + args[0] + "/ (Ctrl-C ends it)");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}

// Stand-in for the two PHP pages of the web server that UWRExample (the Desktop's readme window)
// talks to: GET /save-readme/get-readme.php answers the saved text; POST /save.php stores the form
// field "shouldntMatter" and answers it. Arguments: port (default 80) and text file (default
// readme.txt); it listens on localhost until it is stopped (Ctrl+C).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class ReadmeServer
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 80;
        string file = args.Length > 1 ? args[1] : "readme.txt";
        Start(port, file);
        Console.WriteLine("readme server on http://localhost:" + port + "/, text in " + Path.GetFullPath(file));
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Serves the pages in the background until the returned listener is stopped.</summary>
    public static HttpListener Start(int port, string file)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                Answer(context, file);
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, string file)
    {
        HttpListenerRequest request = context.Request;
        int status = 200;
        string text;
        if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/save-readme/get-readme.php")
            text = File.Exists(file) ? File.ReadAllText(file) : "";
        else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/save.php")
        {
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            text = HttpUtility.ParseQueryString(body)["shouldntMatter"];
            if (text == null) { status = 400; text = "no field shouldntMatter"; }
            else File.WriteAllText(file, text);
        }
        else { status = 404; text = "not found"; }
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}

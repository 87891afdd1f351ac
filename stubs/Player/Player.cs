// The start: a console program that does the host's part for the game's scripts. It builds the
// scene (Scene.cs), runs the frame loop and reads one command a line from standard input:
//   wait S                     run S seconds of game time
//   down X Y / up X Y          mouse press / release at a screen point (one frame)
//   key NAME                   a KeyCode pressed, then released (a frame each)
//   send PATH METHOD [ARG]     SendMessage to the object at PATH (a UI button, a page's event)
//   focus true|false           OnApplicationFocus to every script (one frame)
//   quit
// Options: --save DIR, --token TOKEN, --avatar ID, --service URL, --seed N, --size WxH.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Player
{
    // Sets the options, builds the scene and runs its first frame.
    public static void Start(string[] args)
    {
        EngineHost.Reset();
        AndroidJavaObject.token = null;
        AndroidJavaObject.avatarId = null;
        WWW.redirect = null;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "derby-save");
        Screen.width = 1024;
        Screen.height = 720;
        UnityEngine.Random.InitState(1);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--save": Application.persistentDataPath = value; break;
                case "--token": AndroidJavaObject.token = value; break;
                case "--avatar": AndroidJavaObject.avatarId = value; break;
                case "--service": Service(value.TrimEnd('/')); break;
                case "--seed": UnityEngine.Random.InitState(int.Parse(value)); break;
                case "--size":
                    string[] size = value.Split('x');
                    Screen.width = int.Parse(size[0]);
                    Screen.height = int.Parse(size[1]);
                    break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        Scene.Build();
        EngineHost.Frame();
    }

    // The companion service's base URL takes the place of the one written in MKServices2015.
    static void Service(string url)
    {
        MKServices2015.URL_USER_INFO = url + MKServices2015.URL_USER_INFO.Substring(MKServices2015.URL_USER_INFO.IndexOf("/ws-portlet"));
        MKServices2015.URL_USER_AVATARS = url + MKServices2015.URL_USER_AVATARS.Substring(MKServices2015.URL_USER_AVATARS.IndexOf("/ws-portlet"));
        MKServices2015.URL_USER_UPLOAD = url + MKServices2015.URL_USER_UPLOAD.Substring(MKServices2015.URL_USER_UPLOAD.IndexOf("/ws-portlet"));
        MKServices2015.URL_USER_SHARE = url + MKServices2015.URL_USER_SHARE.Substring(MKServices2015.URL_USER_SHARE.IndexOf("/ws-portlet"));
        MKServices2015.URL_USER_COMMENT = url + MKServices2015.URL_USER_COMMENT.Substring(MKServices2015.URL_USER_COMMENT.IndexOf("/ws-portlet"));
        WWW.redirect = url;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // Runs one command; false once the game has quit or the command is quit.
    public static bool Execute(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return !EngineHost.quit;
        EngineHost.Print("> " + line.Trim());
        switch (w[0])
        {
            case "wait": EngineHost.Run(Number(w[1])); break;
            case "down": Input.Press(new Vector3(Number(w[1]), Number(w[2]), 0)); EngineHost.Frame(); break;
            case "up": Input.Release(new Vector3(Number(w[1]), Number(w[2]), 0)); EngineHost.Frame(); break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
                Input.KeyPress(key);
                EngineHost.Frame();
                if (!EngineHost.quit) { Input.KeyRelease(key); EngineHost.Frame(); }
                break;
            case "send":
                Send(w);
                EngineHost.Frame();
                break;
            case "focus":
                foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) EngineHost.Call(mb, "OnApplicationFocus", bool.Parse(w[1]));
                EngineHost.Frame();
                break;
            case "quit": EngineHost.quit = true; break;
            default: EngineHost.Print("unknown command " + w[0]); break;
        }
        return !EngineHost.quit;
    }

    // The object's path may hold spaces ("global/Main Camera"): the longest leading words that
    // name an active object are the path, the next word the method, the rest its argument.
    static void Send(string[] w)
    {
        for (int split = w.Length - 1; split >= 2; split--)
        {
            GameObject target = GameObject.Find(string.Join(" ", w, 1, split - 1));
            if (target == null) continue;
            target.SendMessage(w[split], split + 1 < w.Length ? string.Join(" ", w, split + 1, w.Length - split - 1) : null);
            return;
        }
        EngineHost.Print("no object for " + string.Join(" ", w, 1, w.Length - 1));
    }

    public static void Main(string[] args)
    {
        Start(args);
        string line;
        while ((line = Console.ReadLine()) != null && Execute(line)) { }
    }
}

/*
 * Runs the companion-service client, MKServices2015, against a Server on loopback: sign-in with
 * users and avatars, a refused token, image sharing, sharing with the server down, the device
 * calls for login and notifications, and the webService panel's request. Each test gets its own
 * copy of the data in a temporary folder, and Dispose stops that test's server. Results are read
 * from the client's status and fields, from the server's recorded posts and stored files, and from
 * the printed output.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test starts the companion service stand-in on a free loopback port, with the test data
// in companion/: an adult (Anna) and two children (Luca, Sofia).
[Collection("engine")]
public class CompanionTests : System.IDisposable
{
    const string Token = "MK_V1 test-token";
    Server server;
    string url, data;

    public CompanionTests()
    {
        // A listener on port 0 is given a free port by the system; it is stopped at once so Server
        // can bind that number.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        data = Directory.CreateTempSubdirectory().FullName;
        foreach (string f in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "companion"))) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        // The no-op output keeps the server quiet; the panel test swaps in a recorder of request
        // lines.
        server = new Server(port, data, Token) { output = l => { } };
        server.Start();
        url = "http://127.0.0.1:" + port;
    }

    public void Dispose() { server.Stop(); }

    static MKServices2015 Services { get { return Run.Find<MKServices2015>("MKServices"); } }

    [Fact]
    public void SignInFetchesTheUsersAndTheirAvatars()
    {
        Run.Start("--token", Token, "--avatar", "u-102", "--service", url);
        Run.Do("wait 0.1");
        Assert.Equal(MKStatus.NEW_USER, Services.SERVICE_STATUS);
        Assert.Equal(3, Services.num_users);
        Assert.Equal(1, Services.users["Anna"]._adult);
        Assert.Equal("u-101", Services.users["Luca"]._user_id);
        Assert.Equal(0, Services.users["Luca"]._adult);
        // The avatar texture's bytes must be the file's bytes unchanged.
        Assert.Equal(File.ReadAllBytes(Path.Combine(data, "sofia.png")), ((Texture2D)Services.AvatarImage("Sofia")).data);
        Assert.Equal("anna.rossi@example.com", Services.GetUserNameFromJson());
        Assert.Equal("Sofia", Services.getNameFromPeldaNorApp());

        // RefreshDone moves the status to READY, and a later readToken with the same token gives
        // USER_REFRESHED rather than NEW_USER.
        Run.Do("send MKServices RefreshDone");
        Assert.Equal(MKStatus.READY, Services.SERVICE_STATUS);
        Run.Do("send MKServices readToken " + Token, "wait 0.1");
        Assert.Equal(MKStatus.USER_REFRESHED, Services.SERVICE_STATUS);
    }

    [Fact]
    public void ARefusedTokenIsInvalidAndALaterTokenTriesAgain()
    {
        Run.Start("--token", "stale", "--service", url);
        Run.Do("wait 0.1");
        Assert.Equal(MKStatus.INVALID_TOKEN, Services.SERVICE_STATUS);
        Run.Do("send MKServices readToken " + Token, "wait 0.1");
        Assert.Equal(MKStatus.NEW_USER, Services.SERVICE_STATUS);

        // Without a token the status is INVALID_TOKEN, and the next assertion then passes only
        // because MKStatus.isStandalone has that same value.
        Run.Start("--service", url);
        Run.Do("wait 0.1");
        Assert.Equal(MKStatus.INVALID_TOKEN, Services.SERVICE_STATUS);
        Assert.Equal(MKStatus.isStandalone, Services.SERVICE_STATUS);
    }

    /// <summary>
    /// Blocks until the share callback sets done, for at most 10 seconds; if it never comes,
    /// done.Value throws and the test fails.
    /// </summary>
    static bool Share(string user, byte[] image)
    {
        bool? done = null;
        Services.ShareImage(user, "our towers", image, ok => done = ok);
        SpinWait.SpinUntil(() => done.HasValue, 10000);
        return done.Value;
    }

    [Fact]
    public void AChildSharesAnImageWithTheWholeFamily()
    {
        Run.Start("--token", Token, "--service", url);
        Run.Do("wait 0.1");
        byte[] image = { 0xFF, 0xD8, 0x00, 0x42, 0x0D, 0x0A, 0xFF, 0xD9 };
        Assert.True(Share("Luca", image), Services._last_error);
        string[] stored = Directory.GetFiles(Path.Combine(data, "uploads"));
        Assert.Equal(image, File.ReadAllBytes(stored[0]));
        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(server.shared[0]);
        // The uploaded file is named by the content id the post carries.
        Assert.Equal(Path.GetFileNameWithoutExtension(stored[0]), json["content_id"].Value);
        Assert.Equal("3", json["post_type"].Value);
        Assert.Equal("u-101", json["user_id"].Value);
        Assert.Equal(3, json["users"].Count);
        // The users list holds all three, the adult u-100 first with user_type 1 and a child last
        // with 0.
        Assert.Equal("u-100", json["users"][0]["user_id"].Value);
        Assert.Equal(1, json["users"][0]["user_type"].AsInt);
        Assert.Equal(0, json["users"][2]["user_type"].AsInt);

        Assert.True(Share("Anna", image));
        // When the adult shares, the post's user_id is empty.
        Assert.Equal("", SimpleJSON.JSON.Parse(server.shared[1])["user_id"].Value);
    }

    [Fact]
    public void SharingWithTheServiceDownCallsBackFalseAndSaysWhy()
    {
        Run.Start("--token", Token, "--service", url);
        // Stopping the server before sharing makes the upload fail, so the callback gets false and
        // _last_error names SendImage plus a reason.
        server.Stop();
        Assert.False(Share("Anna", new byte[] { 1, 2, 3 }));
        Assert.StartsWith("SendImage: ", Services._last_error);
        Assert.True(Services._last_error.Length > "SendImage: ".Length);
    }

    [Fact]
    public void LoginAndNotificationsReachTheDevice()
    {
        Run.Start();
        MKServices2015.OpenLogin();
        MKServices2015.AddLocalNotification("title", "message", 60, 7);
        MKServices2015.DeleteLocalNotification(7);
        Assert.True(Run.Printed("Android _ANDROIDAcountManagerOpenSymerexApp()"));
        Assert.True(Run.Printed("Android _ANDROIDAddLocalNotification(title, message, 60, 7)"));
        Assert.True(Run.Printed("Android _ANDROIDDeleteNotifications(7)"));
    }

    [Fact]
    public void TheWebServicePanelWritesWhatTheServiceAnswered()
    {
        Run.Start("--service", url);
        System.Collections.Generic.List<string> requests = new System.Collections.Generic.List<string>();
        server.output = requests.Add;
        Run.Do("send webService startWS");
        // The panel sends the placeholder token YOUR_REPLY_TOKEN rather than the test token, so
        // the server answers 475 Invalid Token and the panel writes it after "ERROR :: ".
        Assert.Equal("ERROR :: \n475 Invalid Token", Run.Find<Text>("webService/text_log").text);
        Assert.Equal(new[] { "GET /ws-portlet/api/v1/user/info token MK_V1 YOUR_REPLY_TOKEN" }, requests);
    }
}

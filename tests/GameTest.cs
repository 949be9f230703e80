// Test base: starts the API stand-in once on a free loopback port, and gives each test a fresh engine, server and prefs.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using GameExample;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ApiServerFixture : IDisposable
{
    public static string Url;
    Process server;

    public ApiServerFixture()
    {
        // Binding to port 0 lets the system pick a free port; the listener stops at once so the
        // server process can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        var dll = Path.Combine(AppContext.BaseDirectory, "ApiServer.dll");
        server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + Url.TrimEnd('/')) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, Environment = { ["GAME_API_TEST_CALLS"] = "1" } });
        // Both redirected streams are read and dropped, so the child never blocks on a full pipe.
        server.OutputDataReceived += (s, e) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        Environment.SetEnvironmentVariable("GAME_API_URL", Url);
        using var http = new HttpClient();
        // Polls admin/reset every 100 ms, up to 200 tries or about 20 s, returning on the first
        // success; while the server is still starting, the failed call lands in the catch.
        for (int i = 0; i < 200; i++)
        {
            try { http.PostAsync(Url + "admin/reset", null).Result.EnsureSuccessStatusCode(); return; }
            catch { Thread.Sleep(100); }
        }
        throw new Exception("API stand-in did not start at " + Url);
    }

    /// <summary>
    /// Kill(true) also ends the server's child processes; any failure to kill is ignored.
    /// </summary>
    public void Dispose() { try { server.Kill(true); } catch { } }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ApiServerFixture> { }

[Collection("game")]
public abstract class GameTest : IDisposable
{
    protected static readonly HttpClient Http = new HttpClient();

    protected GameTest()
    {
        Host.Reset();
        PhotonServer.Reset();
        Input.ReleaseAll();
        UIHost.Reset();
        LoadingScreenSmoother.isShowing = false;
        // The path has to change before DeleteAll: PlayerPrefs reloads when its path changes, so
        // the clear and its write hit this per-process temp file, not the user's own prefs.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".json"));
        PlayerPrefs.DeleteAll();
        Api("admin/reset");
        Scenes.RegisterAll();
    }

    public void Dispose() { }

    // Calls the API stand-in directly, as another client or the test's own setup would.
    protected static string Api(string name, params (string key, string value)[] fields)
    {
        var form = new FormUrlEncodedContent(Array.ConvertAll(fields, f => new System.Collections.Generic.KeyValuePair<string, string>(f.key, f.value)));
        // Blocks on the reply and returns its body whatever the status code.
        return Http.PostAsync(ApiServerFixture.Url + name, form).Result.Content.ReadAsStringAsync().Result;
    }

    // Every error logged so far: a match load logs none.
    protected static string[] UnexpectedErrors() => Host.Errors.ToArray();

    protected static GameObject Find(string name)
    {
        foreach (var go in Host.AllGameObjects) if (go.activeInHierarchy && go.name == name) return go;
        return null;
    }
    protected static T Find<T>(string name) where T : Component => Find(name)?.GetComponent<T>();
    protected static bool Screen(string text) => ScreenPrinter.Lines().Exists(l => l.Contains(text));
}

// Jobs 1-7 and 19: login and register, main menu profile, party lobby and matchmaking, invites, friends,
// tournaments, settings, room explorer; and the rules they rest on.
using System.Linq;
using ExitGames.Client.Photon;
using GameExample;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static void Type(string field, string s)
    {
        var f = Find<TMP_InputField>(field);
        f.text = "";
        Assert.True(UIHost.Click(f.gameObject));
        Assert.True(UIHost.TypeText(f, s));
    }

    static void Click(string name) => Assert.True(UIHost.Click(Find(name)), name + " not clickable");
    static string Text(string name) => Find<TMP_Text>(name)?.text;
    static bool SceneReady(string scene) => SceneManager.GetActiveScene().name == scene && !LoadingScreen.loading;

    // What the message box shows once its typing coroutine has finished.
    static void ExpectMessage(string title, string message)
    {
        Assert.True(Host.RunUntil(() => Text("MessageText") == message, 10), "message: " + Text("MessageText"));
        Assert.Equal(title, Text("MessageTitle"));
        Host.RunFor(0.1f);
    }

    // Registers through the API, then logs in as a user would; returns when the main menu stands in the party room.
    static void LoginToMenu(string name = "tester", string pass = "secret", bool register = true)
    {
        if (register) Assert.Equal("0", Api("register", ("username", name), ("password", pass)));
        StartLogin();
        Type("LoginUsername", name);
        Type("LoginPassword", pass);
        Click("LoginButton");
        Assert.True(Host.RunUntil(() => SceneReady(Scenes.MainMenu) && PhotonNetwork.InRoom, 20), "main menu not reached");
    }

    static void StartLogin()
    {
        Scenes.Start();
        Host.Step();
    }

    static string InRoom => PhotonNetwork.CurrentRoom?.Name;

    [Fact]
    public void Register_CreatesTheAccountAndLogsInToTheMainMenu()
    {
        StartLogin();
        Type("RegUsername", "alice");
        Type("RegPassword", "secret");
        Click("RegisterButton");
        Assert.True(Host.RunUntil(() => SceneReady(Scenes.MainMenu) && PhotonNetwork.InRoom, 20), string.Join("\n", Host.Errors) + ScreenPrinter.Describe() + LoadingScreen.loading);
        Assert.Equal("alice", Text("Username"));
        Assert.Equal("alice", PlayerPrefs.GetString("username"));
        Assert.Contains("\"username\":\"alice\"", Api("login", ("username", "alice"), ("password", "secret")));
        Assert.Empty(Host.Errors);
    }
}

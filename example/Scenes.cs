// The host's scene list: what the editor's build settings and Resources folder would hold.
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameExample
{
    public static class Scenes
    {
        public const string Login = "Login", MainMenu = "MainMenu", Match = "SampleScene";

        public static void RegisterAll()
        {
            Host.RegisterScene(Login, 0, LoginScene.Build);
            Host.RegisterScene(MainMenu, 1, MainMenuScene.Build);
            Host.RegisterScene(Match, 2, MatchScene.Build);
            var pool = (DefaultPool)PhotonNetwork.PrefabPool;
            foreach (var pair in Prefabs.BuildAll()) pool.ResourceCache[pair.Key] = pair.Value;
        }

        public static void Start(string scene = Login)
        {
            RegisterAll();
            SceneManager.LoadScene(scene);
            Host.Step();
        }
    }
}

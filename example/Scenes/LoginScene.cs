// The host's build of a scene: the objects and wiring the editor scene would hold.
using TMPro;
using UnityEngine;

namespace GameExample
{
    public static class LoginScene
    {
        public static void Build()
        {
            Kit.Add<UserDataManager>("UserDataManager");
            var canvas = Kit.Canvas("LoginCanvas").transform;
            var login = Kit.Panel("LoginPanel", canvas).transform;
            var reg = Kit.Panel("RegisterPanel", canvas).transform;
            var lm = Kit.Add<LoginManager>("LoginManager");
            lm.loginUsername = Kit.Input("LoginUsername", login, "Username");
            lm.loginPassword = Password("LoginPassword", login);
            lm.btnLogin = Kit.Button("LoginButton", login, "Login");
            lm.regUsername = Kit.Input("RegUsername", reg, "Username");
            lm.regPassword = Password("RegPassword", reg);
            lm.btnReg = Kit.Button("RegisterButton", reg, "Register");
            AddMessageBox();
            AddLoadingScreen();
            AddFader();
        }

        static TMP_InputField Password(string name, Transform parent)
        {
            var f = Kit.Input(name, parent, "Password");
            f.contentType = TMP_InputField.ContentType.Password;
            return f;
        }

        // Persistent singletons a Unity project drops into every scene; a later copy destroys itself.
        public static MessageBox AddMessageBox()
        {
            var go = Kit.Go("MessageBox");
            go.AddComponent<Canvas>();
            Kit.Group(go);
            return go.AddComponent<MessageBox>()
                .Set("titleTxt", Kit.Text("MessageTitle", go.transform))
                .Set("messageTxt", Kit.Text("MessageText", go.transform))
                .Set("closeButton", Kit.Button("MessageClose", go.transform, "OK"));
        }

        public static LoadingScreen AddLoadingScreen()
        {
            var go = Kit.Go("LoadingScreen");
            go.AddComponent<Canvas>();
            Kit.Group(go);
            var music = go.AddComponent<AudioSource>();
            music.clip = Kit.Clip("loading_music", 30f);
            music.loop = true;
            return go.AddComponent<LoadingScreen>()
                .Set("loadingProgress", Kit.Image("LoadingProgress", go.transform))
                .Set("loadingProgressTxt", Kit.Text("LoadingProgressText", go.transform))
                .Set("loadingMusicSource", music);
        }

        // Full-screen fade that a new scene clears when the previous one called Activate.
        public static LoadingScreenSmoother AddFader()
        {
            var img = Kit.Image("Fader", Kit.Canvas("FaderCanvas").transform);
            img.color = new Color(0, 0, 0, 0);
            return img.gameObject.AddComponent<LoadingScreenSmoother>().Set("clearColor", new Color(0, 0, 0, 0));
        }
    }
}

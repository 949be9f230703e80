/*
 * Drives the login screen: Start wires the buttons and tries an automatic login, first from
 * command-line username/password pairs and then from PlayerPrefs. Login and Register check lengths
 * locally before calling UserDataManager. A successful registration fills the login fields and
 * logs in, and a successful login loads the MainMenu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;

/// <summary>
/// Handles all Login and Register logic
/// </summary>
public class LoginManager : MonoBehaviour
{
    public static string username;
    #region INSPECTOR VARIABLES & GET PROJECT FOLDER NAME

    public static LoginManager instance;

    private void Awake()
    {
        instance = this;
    }

    // Used for if we are a built instance different for editor
    public static string projectFolderName => Application.dataPath.Split("/")[Application.dataPath.Split("/").Length - 2];

    #endregion INSPECTOR VARIABLES & GET PROJECT FOLDER NAME

    #region UNITY BUILT IN FUNCTIONS

    private void Start()
    {
        btnLogin.onClick.AddListener(Login);
        btnReg.onClick.AddListener(Register);

        // The loop stops one short of the end so args[i + 1] always exists; each flag takes the
        // next argument as its value.
        string[] args = System.Environment.GetCommandLineArgs();
        var found = 0;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == USERNAME_KEY)
            {
                loginUsername.text = args[i + 1];
                found += 1;
            }
            
            if (args[i] == PASSWORD_KEY)
            {
                loginPassword.text = args[i + 1];
                found += 1;
            }
        }

        // The count exceeds one once both flags are given, or one flag is given twice, and
        // auto-login then runs.
        if (found > 1)
        {
            Login();
            return;
        }

        // This local shadows the static username field, which is left unchanged.
        var username = GetSavedUsername();
        if (username != null)
        {
            loginUsername.text = username;
            // The stored password is read under PASSWORD_KEY and submitted together with the saved
            // username.
            loginPassword.text = PlayerPrefs.GetString(PASSWORD_KEY);
            Login();
        }
    }

    #endregion UNITY BUILT IN FUNCTIONS

    #region PLAYFAB FUNCTIONS

    /// <summary>
    /// Logs the user in with username and password
    /// </summary>
    public void Login()
    {
        //Get username & password from input fields
        var _username = loginUsername.text;
        var _password = loginPassword.text;

        //If username or password is empty just return and error message in this log
        //This can let the user knows if theres a error when logging in
        if (string.IsNullOrEmpty(_username) || string.IsNullOrEmpty(_password))
        {
            Debug.LogError("Username or password is missing");
            return;
        }

        if (_username.Length < 4)
        {
            MessageBox.ShowMessage("Username must contain at-least 4 characters", "Error");
            return;
        }

        if (_password.Length < 4)
        {
            MessageBox.ShowMessage("Password must contain at-least 4 characters", "Error");
            return;
        }
    
        UserDataManager.instance.Login(_username, _password, OnLoginSuccess, OnLoginFailed);
    }

    private void OnLoginFailed(System.Exception error)
    {
        // Password error cases
        if (error.GetType() == typeof(JsonReaderException))
        {
            MessageBox.ShowMessage("Username or Password is incorrect", "Notice");
            return;
        }
        
        MessageBox.ShowMessage(error.Message, "Notice");
    }
    
    private void OnRegisterFailed(string error)
    {
        MessageBox.ShowMessage(error, "Notice");
    }

    /// <summary>
    /// Registers an account and automatically logs the player in
    /// </summary>
    public void Register()
    {
        //Let's get our data from input fields
        var _username = regUsername.text;
        var _password = regPassword.text;

        //Check if username, password or confirm password is empty, and just return nothing to do
        if (string.IsNullOrEmpty(_username) || string.IsNullOrEmpty(_password))
        {
            Debug.LogError("Username, password or confirm password is missing");
            return;
        }

        if (_username.Length < 4)
        {
            MessageBox.ShowMessage("Username must contain at-least 4 characters", "Error");
            return;
        }
        
        if (_password.Length < 4)
        {
            MessageBox.ShowMessage("Password must contain at-least 4 characters", "Error");
            return;
        }

        // On success the same credentials are copied into the login fields, so Login repeats its
        // checks and then signs in.
        UserDataManager.instance.Register(_username, _password, () =>
        {
            loginUsername.text = _username;
            loginPassword.text = _password;
            Login();
        }, OnRegisterFailed);
    }

    public void OnWalletLogin(string m_address)
    {
        // The first 25 characters are dropped and the rest is used as both username and password.
        var address = m_address.Substring(25);
        loginUsername.text = address;
        loginPassword.text = address;
        Login();
    }

    #endregion PLAYFAB FUNCTIONS


    #region GAME FUNCTIONS

    private void OnLoginSuccess()
    {
        LoadingScreen.LoadLevel("MainMenu");
    }

    #endregion GAME FUNCTIONS

    #region Saved Account

    /// <summary>
    /// These strings serve as both command-line flags and PlayerPrefs keys.
    /// </summary>
    const string USERNAME_KEY = "username";
    const string PASSWORD_KEY = "password";
    
    private string GetSavedUsername()
    {
        if (PlayerPrefs.HasKey(USERNAME_KEY) && !string.IsNullOrEmpty(PlayerPrefs.GetString(USERNAME_KEY)))
        {
            return PlayerPrefs.GetString(USERNAME_KEY);
        }

        return null;
    }

    #endregion

    #region UI PROPERTIES

    [Header("Login")] public TMP_InputField loginUsername;
    public TMP_InputField loginPassword;
    public Button btnLogin;

    [Header("Register")] public TMP_InputField regUsername;
    public TMP_InputField regPassword;
    public Button btnReg;

    #endregion UI PROPERTIES
}

/*
 * Lets a tester inspect and overwrite the stored player save while the game runs. Update copies
 * the save JSON and its hash from PlayerPrefs into public fields once UpdateInterval has elapsed,
 * and OnGUI draws a column of buttons. Fake Load writes OverrideSave with a freshly computed hash,
 * and the other buttons load, save or dump PlayerStatus, log out of Facebook, sync friends or
 * write test entries.
 */
using UnityEngine;
using System.Text;
using Solmevio;
using Solmevio.Patterns;
using Pooks;

public class DebugPlayerStatusComponent : MonoBehaviour {

    private const string PLAYER_SAVE_KEY = "PLAYER_SAVE";
    private const string PLAYER_SAVE_KEY_HASH = "PLAYER_SAVE_HASH";

    public string Hash;
    public string Save;
    
    public string OverrideSave = string.Empty;
    
    public float UpdateInterval = 1f;
    private float UpdateIntervalValue = 0f;

    
    private void Start(){
    }

    // Update is called once per frame
    private void Update () {
        UpdateIntervalValue += Time.deltaTime;
        // Until UpdateInterval seconds have built up, the fields keep their previous values.
        if(UpdateIntervalValue < UpdateInterval){
            return;
        }

        Save = PlayerPrefs.GetString(PLAYER_SAVE_KEY);
        Hash = PlayerPrefs.GetString(PLAYER_SAVE_KEY_HASH);
        
    }

    private void OnGUI()
    {
        int buttonsHeight = 0;
        int buttonsX = 0;
        int buttonsWidth = 220;
        int buttonsHeightSize = 30;

        // Each button takes the next 50-pixel row: y is 20, 70, 120 and so on, as buttonsHeight
        // increments.
        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "Fake Load") ) {
            PlayerData playerDataTemp = new PlayerData();
            // OverrideSave is parsed into a throwaway PlayerData only to compute its hash. The raw
            // text and that hash are then stored as a pair under the two keys Update mirrors.
            playerDataTemp.FromJson(OverrideSave);
            
            PlayerPrefs.SetString(PLAYER_SAVE_KEY, OverrideSave);
            PlayerPrefs.SetString(PLAYER_SAVE_KEY_HASH, playerDataTemp.GetHash());
            
        }

        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "Load") ) {
            PlayerStatus.Instance.LoadSave();
        }

        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "Save") ) {
            PlayerStatus.Instance.Save();
        }

        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "Dump") ) {
            Debug.Log(PlayerStatus.Instance.ToJson());
        }

        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "logout fb") ) {
            RenrenorDirect.Facebook.Logout();
        }

        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "sync freinds") ) {
            SingletonClass<PlayerDataManager>.GetInstance().SyncFBFriends();
        }

        if( GUI.Button(new Rect(buttonsX, buttonsHeight++ * 50 + 20, buttonsWidth, buttonsHeightSize), "Test") ) {
            PlayerStatus.Instance.CompleteTutorial("teste");
            PlayerStatus.Instance.SetPowerupAvailable("tetes", true);
        }
    }
}

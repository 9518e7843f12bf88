using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameTipManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that awoke most recently, so other code can reach the manager
    /// through this field.
    /// </summary>
    public static GameTipManager gameTipManager;

    public List<HelpTip> helpTipList = new List<HelpTip>();


    private void Awake()
    {
        gameTipManager = this;
    }

    void Start()
    {
        SetupControlTips();
        // The tips are filled in before the object hides itself, so their text is ready when the
        // object is shown again.
        gameObject.SetActive(false);
    }

    private void SetupControlTips()
    {
        for (int i = 0; i < helpTipList.Count; i++)
        {
            // Tips are paired with control tips by position, so controlTips must hold at least as
            // many entries as helpTipList.
            helpTipList[i].text = LanguageManager.languageManager.controlTips[i];
        }
    }


    [System.Serializable]
    public class HelpTip
    {
        public TutorialControls.ControllerType controllerType;
        public string text;
        public string path;
    }

}

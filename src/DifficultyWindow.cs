/*
 * Lets the player choose Easy, Normal or Hard. On show, UpdateButtons places a half-transparent
 * selection marker over the button for the current Settings.difficulty, and then labels and colors
 * are filled in. Each difficulty button stores its choice in Settings, moves the marker and closes
 * the window. UpdateButtons also rewrites the marker's entries in the inherited startPositions and
 * endPositions arrays so that they follow the chosen button.
 */
using UnityEngine;
using UnityEngine.UI;
    
public class DifficultyWindow : Window {
    public GameObject      closeButton;
    public GameObject      difficultyEasyButton;
    public GameObject      difficultyNormalButton;
    public GameObject      difficultyHardButton;
    public GameObject      selection;
    public Text            message;
    public Text            difficultyEasyLabel;
    public Text            difficultyNormalLabel;
    public Text            difficultyHardLabel;
    private string mMessageKey = string.Empty;

    /// <summary>
    /// The setter looks the text up at once, so message must already be assigned when messageKey is
    /// set.
    /// </summary>
    public string messageKey { 
        get { return mMessageKey; } 
        set {
            mMessageKey = value;
            message.text = Strings.Get(mMessageKey);
        }
    }

    protected override void ShowWindow(bool immediate = false) {
        // Runs before base.ShowWindow so that the marker and its entries in startPositions and
        // endPositions are already set when the base show begins.
        UpdateButtons();
        base.ShowWindow(immediate);
        OnLanguageChange();
        OnColorSchemeChange();
    }
    
    void OnLanguageChange() {
        difficultyEasyLabel.text = Strings.Get("DifficultyEasy");
        difficultyNormalLabel.text = Strings.Get("DifficultyNormal");
        difficultyHardLabel.text = Strings.Get("DifficultyHard");
    }

    void OnColorSchemeChange() {
        difficultyEasyButton.GetComponent<Image>().color = Settings.GetColor("green");
        difficultyNormalButton.GetComponent<Image>().color = Settings.GetColor("blue");
        difficultyHardButton.GetComponent<Image>().color = Settings.GetColor("red");
        closeButton.GetComponent<Image>().color = Settings.buttonColor;
        message.color = Settings.textColor;
    }

    void UpdateButtons() {
        // White is only a fallback for a difficulty outside the three cases. In that case the
        // marker keeps its old position but still receives the 0.5 alpha.
        Color tColor = Color.white;
        switch (Settings.difficulty) {
            case Difficulty.Easy:
                selection.transform.localPosition = difficultyEasyButton.transform.localPosition;
                tColor = Settings.GetColor("green");
                break;
            case Difficulty.Normal:
                selection.transform.localPosition = difficultyNormalButton.transform.localPosition;
                tColor = Settings.GetColor("blue");
                break;
            case Difficulty.Hard:
                selection.transform.localPosition = difficultyHardButton.transform.localPosition;
                tColor = Settings.GetColor("red");
                break;
        }
        tColor.a = 0.5f;
        selection.GetComponent<Image>().color = tColor;
        // Finds the marker's slot in the inherited parts array. The last match wins, and if there
        // is no match, slot 0 is used.
        int tIdx = 0;
        for (int i=0; i<parts.Length; i++) if (parts[i] == selection.transform) tIdx = i;
        Vector3 tStartPos = startPositions[tIdx];
        // Only x is replaced, so the stored y and z are kept. For example, a button at x = -200
        // turns a start of (0, -900, 0) into (-200, -900, 0). The end position is changed in the
        // same way.
        tStartPos = new Vector3(selection.transform.localPosition.x, tStartPos.y, tStartPos.z);
        startPositions[tIdx] = tStartPos;
        Vector3 tEndPos = endPositions[tIdx];
        tEndPos = new Vector3(selection.transform.localPosition.x, tEndPos.y, tEndPos.z);
        endPositions[tIdx] = tEndPos;
    }
    
    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap); 
        Close();
    }
    
    public void OnDifficultyEasyButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap); 
        Settings.difficulty = Difficulty.Easy;
        UpdateButtons();
        Close();
    }
    
    public void OnDifficultyNormalButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap); 
        Settings.difficulty = Difficulty.Normal;
        UpdateButtons();
        Close();
    }
    
    public void OnDifficultyHardButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap); 
        Settings.difficulty = Difficulty.Hard;
        UpdateButtons();
        Close();
    }
}

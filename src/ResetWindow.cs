/*
 * Confirmation dialog for resetting progress. Showing the window fills the message and labels and
 * recolors them. Cancel only closes the window, while Reset clears the current profile and then
 * closes it. Both buttons play the tap sound first.
 */
using UnityEngine;
using UnityEngine.UI;
   
public class ResetWindow : Window {
    public Text    message;
    public GameObject  cancelButton;
    public GameObject  resetButton;
    public Text    cancelLabel;
    public Text    resetLabel;
    
    protected override void ShowWindow(bool immediate = false) {
        base.ShowWindow(immediate);
        OnLanguageChange();
        OnColorSchemeChange();
    }
    
    void OnLanguageChange() {
        message.text = Strings.Get("ResetMessage");
        cancelLabel.text = Strings.Get("Cancel");
        resetLabel.text = Strings.Get("Reset");
    }

    void OnColorSchemeChange() {
        cancelButton.GetComponent<Image>().color = Settings.GetColor("yellow");
        resetButton.GetComponent<Image>().color = Settings.GetColor("red");
        message.color = Settings.textColor;
    }
    
    public void OnCancelButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        Close();
    }
    
    public void OnResetButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // The profile is reset before Close, so anything that runs when the window closes sees the
        // cleared profile.
        ProfilesManager.currentProfile.Reset();
        Close();
    }
}

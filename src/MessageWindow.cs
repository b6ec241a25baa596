/*
 * Displays a message with an OK button. Showing the window localizes the OK label and recolors the
 * message and button. Pressing OK reports WindowButtonType.Ok through DispatchOnButtonClick and
 * does not close the window itself.
 */
using UnityEngine;
using UnityEngine.UI;
   
public class MessageWindow : Window {
    public Text    message;
    public GameObject  okButton;
    public Text    okLabel;

    protected override void ShowWindow(bool immediate = false) {
        base.ShowWindow(immediate);
        OnLanguageChange();
        OnColorSchemeChange();
    }
    
    void OnLanguageChange() {
        okLabel.text = Strings.Get("OK");
    }

    void OnColorSchemeChange() {
        message.color = Settings.textColor;
        okButton.GetComponent<Image>().color = Settings.GetColor("green");
    }
    
    public void OnOkButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        DispatchOnButtonClick(WindowButtonType.Ok);
    }
}

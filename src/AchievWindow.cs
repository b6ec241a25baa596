/*
 * Shows an achievement popup. OnAwake creates a social-buttons prefab under the social container.
 * Assigning the achievement property passes the achievement's info to that component and fills the
 * icon, title and description. Text and button colors are reapplied from Settings each time the
 * window is shown.
 */
using UnityEngine;
using UnityEngine.UI;
    
public class AchievWindow : Window {
    public GameObject      closeButton;
    public Text            titleLabel;
    public Image           achievIcon;
    public Text            achievTitle;
    public Text            achievDescription;
    public GameObject      social;
    private Achievement         mAchievement;
    private GameObject          socialButtons;

    public Achievement achievement { 
        get { return mAchievement; } 
        set { 
            mAchievement = value; 
            // socialButtons is created in OnAwake, so assigning achievement before the window has
            // woken, or assigning null, fails on this line.
            socialButtons.GetComponent<SocialButtons>().achievement = mAchievement.info;
            OnLanguageChange();
        }
    }

    protected override void OnAwake() {
        // The prefab must carry a SocialButtons component, because both this method and the
        // achievement setter call GetComponent<SocialButtons>() on it without a null check.
        socialButtons = Instantiate(Resources.Load<GameObject>("UI/Components/SocialButtons"));
        socialButtons.name = "SocialButtons";
        socialButtons.transform.SetParent(social.transform, false);
        socialButtons.GetComponent<SocialButtons>().kind = SocialButtonsKind.Achiev;
    }
    
    protected override void ShowWindow(bool immediate = false) {
        base.ShowWindow(immediate);
        OnColorSchemeChange();
    }
 
    /// <summary>
    /// Reads achievement.info, so it runs from the setter rather than from ShowWindow and is only
    /// valid once an achievement has been assigned.
    /// </summary>
    void OnLanguageChange() {
        titleLabel.text = Strings.Get("AchievReceived");
        var tSprite = Resources.Load<Sprite>("UI/Achievs/" + achievement.info.image);
        achievIcon.sprite = tSprite;
        achievIcon.color = Settings.GetColor(achievement.info.color);
        achievTitle.text = achievement.info.title;
        achievDescription.text = achievement.info.description;
    }

    void OnColorSchemeChange() {
        titleLabel.color = Settings.textColor;
        achievTitle.color = Settings.textColor;
        achievDescription.color = Settings.textColor;
        closeButton.GetComponent<Image>().color = Settings.buttonColor;
    }
    
    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap); 
        Close();
    }
}

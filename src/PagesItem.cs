/*
 * One entry in the page list. Start checks the current profile's star total against the page's
 * requirement, shows either the page icon or the lock, and subscribes to color-scheme and language
 * events; OnDestroy removes those subscriptions. Clicking the entry raises OnSelect with this
 * item, and the help button opens PageHelpWindow for this page.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void PagesItemEventHandler(PagesItem item);

public class PagesItem : MonoBehaviour {
    public event PagesItemEventHandler OnSelect;
    public Text page;
    public Text levels;
    public Text title;
    public GameObject lockIcon;
    public GameObject icon;
    public Text collectedCount;
    public GameObject collectedStarIcon;
    public Text required;
    public Text requiredCount;
    public GameObject requiredStarIcon;
    /// <summary>
    /// Hidden from the Inspector, so code must set this before Start runs. Every lookup in this
    /// class uses it.
    /// </summary>
    [HideInInspector] public int id;

    void Start() {
        var info = Info.GetPageById(id);
        // The page is unlocked when the star total reaches the requirement. For example, 12 stars
        // against 12 required unlocks it.
        var state = (ProfilesManager.currentProfile.starsCount >= info.starsRequired) ? true : false;
        icon.SetActive(state);
        lockIcon.SetActive(!state);
        if (state) {
            var tSprite = Resources.Load<Sprite>("UI/Pages/page_" + id);
            icon.GetComponent<Image>().sprite = tSprite;
        }
        OnColorSchemeChange();
        // Each handler is called once directly and then subscribed, so later changes refresh the
        // item. The matching removal in OnDestroy keeps the static events from calling a destroyed
        // item.
        Settings.OnColorSchemeChange += OnColorSchemeChange;
        OnLanguageChange();
        Localizing.OnLanguageChange += OnLanguageChange;
    }

    void OnDestroy() {
        Settings.OnColorSchemeChange -= OnColorSchemeChange;
        Localizing.OnLanguageChange -= OnLanguageChange;
    }

    void OnColorSchemeChange() {
        var info = Info.GetPageById(id);
        var tImg = GetComponent<Image>();
        if (ProfilesManager.currentProfile.starsCount >= info.starsRequired) {        
            tImg.color = Settings.GetColor(info.color);
        } else {
            tImg.color = Settings.disabledColor;
        }
    }

    void OnLanguageChange() {
        var info = Info.GetPageById(id);
        page.text = string.Format(Strings.Get("PageTitle"), id);
        title.text = info.title;
        // First and last level of the page. For example, with levelsOnPage = 10 and id = 3, the
        // first level is 21 and the last is 30.
        int tPureLevelId = (id - 1) * Settings.levelsOnPage + 1;
        levels.text = string.Format(Strings.Get("LevelsRange"), tPureLevelId, tPureLevelId + Settings.levelsOnPage - 1);
        if (ProfilesManager.currentProfile.starsCount >= info.starsRequired) {
            lockIcon.SetActive(false);
            collectedCount.text = string.Format(Strings.Get("StarsCollectedCount"),
                                                ProfilesManager.currentProfile.GetPageStarsCount(id),
                                                Settings.levelsOnPage);
            required.text = string.Empty;
            requiredCount.text = string.Empty;
            requiredStarIcon.SetActive(false);
        } else {
            collectedCount.text = string.Empty;
            collectedStarIcon.SetActive(false);
            required.text = Strings.Get("StarsRequired");
            requiredCount.text = string.Format(Strings.Get("StarsRequiredCount"), info.starsRequired);
            // Locked entries also have their Button made non-interactable.
            GetComponent<Button>().interactable = false;
        }
    }

    public void OnButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // The null check avoids invoking the event when no listener is attached.
        if (OnSelect != null) {
            OnSelect(this);
        }
    }
    
    public void OnHelpButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // The cast expects WindowsManager to return a PageHelpWindow for this type. pageId is set
        // after the window is shown, and its setter builds the content.
        var window = (PageHelpWindow)WindowsManager.ShowWindow(WindowType.PageHelpWindow, false);
        window.pageId = id;
    }
}

/*
 * Shows help for one page. Setting pageId looks up that page's info, fills the texts and
 * instantiates an animation prefab for the current color scheme under animationContainer.
 * ShowWindow moves the 3D camera back according to the screen's aspect ratio, and
 * HideWindowComplete destroys the animation object.
 */
using UnityEngine;
using UnityEngine.UI;
    
public class PageHelpWindow : Window {
    public Text page;
    public Text title;
    public Text description;
    public GameObject camera3D;
    public Transform animationContainer;
    public GameObject closeButton;
    private int mPageId = 1;
    private PageInfo info;
    private GameObject animationObject;

    public int pageId { 
        get { return mPageId; } 
        set {
            mPageId = value;
            UpdateComponents();
        }
    }

    protected override void ShowWindow(bool immediate = false) {
        base.ShowWindow(immediate);
        const float min = 3f / 4f;
        const float max = 9f / 16f;
        var s = (float)Screen.width / (float)Screen.height;
        // Maps a 3:4 aspect (0.75) to 0 and a 9:16 aspect (0.5625) to 1. For example, 1080x1920
        // gives s = 0.5625, ratio = 1 and delta = 2400, while 1536x2048 gives ratio = 0 and delta
        // = 1800. Aspects outside this range extrapolate, because the ratio is not clamped.
        var ratio = (s - min) / (max - min);
        const float near = 1800;
        const float far = 2400;
        var delta = near + (far - near) * ratio;
        camera3D.transform.localPosition = new Vector3(0, 0, -delta);
    }

    protected override void HideWindowComplete() {
        Destroy(animationObject);
        base.HideWindowComplete();
    }

    void UpdateComponents() {
        // Every lookup below depends on this info, so the window must be shown before pageId is
        // set for the texts and animation to appear in a visible window.
        info = Info.GetPageById(mPageId);
        if (App.currentScene == SceneType.Demo) {
            page.text = Strings.Get("DemoTitle");
        } else {
            page.text = string.Format(Strings.Get("PageTitle"), info.id);
        }
        title.text = info.title;
        description.text = info.description;
        page.color = Settings.textColor;
        title.color = Settings.textColor;
        description.color = Settings.textColor;
        // The enum name is appended, so each animation needs one prefab per color scheme under
        // UI/Help.
        var animName = info.animation + Settings.colorScheme.ToString();
        animationObject = Instantiate(Resources.Load<GameObject>("UI/Help/" + animName));
        animationObject.name = "HelpAnimation";
        animationObject.transform.SetParent(animationContainer, false);
        animationObject.transform.localScale = Vector3.one * 100;
        closeButton.GetComponent<Image>().color = Settings.buttonColor;
    }
    
    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        Close();
    }
}

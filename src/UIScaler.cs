/*
 * Chooses the canvas scaling mode once, at Start, from the screen height. Heights of 1536 or more
 * get constant pixel size at factor 1, heights from 768 to 1535 get factor 0.5, and anything lower
 * scales with screen size. For example, a screen 1080 pixels high gets 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
    
public class UIScaler : MonoBehaviour {
    void Start() {
        var scaler = GetComponent<CanvasScaler>();
        if (Screen.height >= 1536) {
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            scaler.scaleFactor = 1.00f;
        } else if (Screen.height >= 768) {
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            scaler.scaleFactor = 0.50f;
        } else {
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        }
    }
}

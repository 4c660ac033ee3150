/*
 * Records a star rating. Any rating above zero marks this version as rated and is logged to
 * Facebook when its SDK is initialized. The value then goes to the enclosing ModalPanel's custom
 * action.
 */
using UnityEngine;

public class RateStarsPanel : MonoBehaviour {

    public void Rate(int rate) {
        AudioManager.PlayClick();
        ServerManager.LogEvent("rate.rated", rate);
        if (rate > 0) {
            GameManager.SetVersionRated();
            if (Facebook.Unity.FB.IsInitialized) {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_rate", rate);
            }
        }
        ModalPanel panel = ModalPanel.getCurrent(gameObject);
        if (panel != null) panel.OnCustomAction(rate);
    }

    private void OnEnable() {
        ServerManager.LogEvent("rate.asked");
    }
}

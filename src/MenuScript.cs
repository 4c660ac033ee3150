/*
 * Runs the main menu. On load it either restores the vehicle chosen before a game or opens the
 * world panel, and every frame it copies the jam and coin balances and the free gift countdown
 * into the UI. Full-screen panels are swapped through Navigate, which tracks the active one in
 * current. Choosing a world or a car goes through a price check with an unlock callback, and a
 * successful unlock moves on to the next panel. Key presses go first to IKeyListener components
 * under the canvas, and an unhandled Escape asks whether to quit.
 */
using Facebook.Unity;
using Heyzap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour {
    public Transform canvas;
    public GameObject worldPanel;
    public GameObject carPanel;
    public GameObject upgradePanel;
    public GameObject quitPanel;
    public GameObject dailyGift;
    public GameObject friendRewardPanel;
    public Text friendRewardTitleText;
    public GameObject ratePanel;
    public ConverterScript converterScript;
    public OverheatedScript overheatedScript;
    public Text jamsText;
    public Text coinsText;
    public Button freeGiftButton;
    public Text freeGiftText;
    public Animator freeGiftAnimator;
    public RectTransform freeGiftPopUpTransform;
    public RateStarsPanel rateStarsPanel;
    public Slider[] upgradeSliders;
    public UpgradeScript[] upgradeScripts;
    public Image vehiclePreviewImage;
    public RectTransform languageButton;

    private GameObject current;
    private long _freeGiftWaitTime = -1;
    private SceneLoader sceneLoader;

    private bool linked;

    private int showMediationTestSuiteCounter;

    private void Awake() {
        if (GameManagerImpl.instance != null && GameManagerImpl.instance.playing) {
            // When the current car is overheated, SelectWorld runs first, so the car panel rather
            // than the world panel is active when SelectCar opens the overheated dialog. Passing
            // false for click keeps both calls silent.
            if (GameManagerImpl.instance.GetTemperature()[0] >= TemperatureGaugeScript.overheated) {
                SelectWorld(GameManager.world, null, false);
            }
            SelectCar(GameManagerImpl.instance.car, null, false);
        } else {
            Navigate(worldPanel, false);
        }

        // StartGame turns full screen on, so the menu turns it back off each time it loads.
        Screen.fullScreen = false;

        // Start hides this loader, and StartGame loads the next scene through it.
        sceneLoader = FindObjectOfType<SceneLoader>();
    }

    // Use this for intialization
    private void Start() {
        // Time.timeSinceLevelLoad, which drives ScrollRectScript's snapping, is scaled time, so a
        // time scale of zero would freeze menu animation.
        Time.timeScale = 1f;

        AudioManager.musicMode = MusicMode.Menu;

        // The friend reward and the rating prompt are offered only when the menu opens outside a
        // game session.
        if (!GameManagerImpl.instance.playing) {
            // The reward is granted locally before ConsumeReward is called with its uuid.
            ServerManager.RequestReward((string firstName, string uuid) => {
                Analytics.CustomEvent("friendReward.show");
                friendRewardTitleText.text = (firstName + " has joined!").ToUpper();
                friendRewardPanel.SetActive(true);
                GameManager.AddJams(GameManager.settings.jamsForFriend, true);
                ServerManager.ConsumeReward(uuid);
            });

            // This asks again only when the game was rated before but this version was not. The
            // first ask comes from SelectCar.
            if (ServerManager.RemoteConfiguration.ratingAsk && GameManager.isGameRated && !GameManager.isVersionRated) {
                ShowRateStarsPanel();
            }
        }

        // The loading screen is hidden only after the panels and prompts above are set up.
        sceneLoader.Hide();
    }

    // Update is called once per frame
    private void Update() {
        jamsText.text = GameManager.jams.ToString();
        coinsText.text = GameManager.coins.ToString();

        // The setter runs every frame but only changes the button when the value differs from the
        // last one.
        freeGiftWaitTime = GameManager.freeGiftWaitTime;

        // Back button pressed
        if (Input.anyKeyDown) {
            bool handled = false;
            // Children are visited from last to first, so the sibling drawn on top is asked first.
            // With three children, i from 1 to 3 visits indexes 2, 1 and 0. The search stops at
            // the first listener that handles the key.
            for (int i = 1; i <= canvas.childCount; ++i) {
                if (FindKeyListener(canvas.GetChild(canvas.childCount - i))) {
                    handled = true;
                    break;
                }
            }

            // Escape falls back to a quit confirmation only when no active listener claimed the
            // key.
            if (!handled && Input.GetKeyDown(KeyCode.Escape)) {
                AudioManager.PlayClick();
                ModalPanel.instance.Show(null, null, "Do you want\nto quit the game?", (panel) => {
                    Quit();
                }, (panel) => {
                    panel.Dismiss(null);
                });
            }
        }

    }

    /// <summary>
    /// Skips this object when it is inactive. Otherwise it asks the first IKeyListener found on it
    /// or its descendants, then recurses into each child, and returns true as soon as any listener
    /// reports the key handled.
    /// </summary>
    bool FindKeyListener(Transform transform) {
        if (transform.gameObject.activeSelf) {
            IKeyListener keyListener = transform.gameObject.GetComponentInChildren<IKeyListener>();

            if (keyListener != null && keyListener.OnKeyDown()) {
                return true;
            }
            for (int i = 0; i < transform.childCount; ++i) {
                if (FindKeyListener(transform.GetChild(i))) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The backing field starts at -1, so the first assignment always counts as a change: a first
    /// value of 0 makes the gift available, and any other value shows a countdown.
    /// </summary>
    private long freeGiftWaitTime {
        get {
            return _freeGiftWaitTime;
        }
        set {
            // Reaching 0 from any other value enables the button, shows FREE and prefetches the
            // free-gift ad.
            if (_freeGiftWaitTime != 0 && value == 0) {
                freeGiftButton.interactable = true;
                freeGiftAnimator.SetBool("available", true);
                freeGiftText.text = "FREE";
                freeGiftText.fontSize = 38;
                ServerManager.LogEvent("freeGift.available");
                AdManager.Fetch("free-gift");
            } else if (_freeGiftWaitTime != value) {
                // A rising value means a new countdown began, as with -1 to 3600 or 0 to 3600, so
                // the button is locked and the font shrinks. A falling value, such as 3600 to
                // 3599, only updates the text.
                if (_freeGiftWaitTime < value) {
                    freeGiftButton.interactable = false;
                    freeGiftAnimator.SetBool("available", false);
                    freeGiftText.fontSize = 24;
                }

                freeGiftText.text = Utility.formatTime(value);
            }

            _freeGiftWaitTime = value;
        }
    }

    public void ShowFreeGiftPopUp() {
        AudioManager.PlayClick();
        // Only the yes action is given, so the no button is hidden and yes simply closes the
        // pop-up.
        ModalPanel.instance.Show(freeGiftPopUpTransform, null, null, (panel) => {
            panel.Dismiss();
        });
    }

    /// <summary>
    /// converterScript.Try receives the price and a function that reports whether unlocking worked.
    /// On success the world is selected, the car panel opens and the cool-down ad is prefetched for
    /// OverheatedScript's ad button. The callback is only ever called with true, and the click
    /// sounds whatever the outcome.
    /// </summary>
    public void SelectWorld(World world, Action<bool> callback, bool click = true) {
        converterScript.Try(world.price,() => {
            if (GameManagerImpl.instance.UnlockWorld(world)) {
                GameManagerImpl.SelectWorld(world);
                Navigate(carPanel, click);
                AdManager.Fetch("cool-down");
                if (callback != null) callback(true);
                return true;
            }
            return false;
        });

        if (click) AudioManager.PlayClick();
    }

    public void SelectCar(GameObject prefab, Action<bool> callback, bool click = true) {
        CarScript script = prefab.GetComponent<CarScript>();
        // The locked state is read before unlocking, so the rating prompt below appears only for a
        // vehicle unlocked by this call.
        bool locked = !(GameManagerImpl.IsVehicleUnlocked(script.identifier));

        Func<bool> unlock = () => {
            if (GameManagerImpl.instance.UnlockVehicle(script)) {
                GameManagerImpl.instance.SelectCar(prefab);
                Navigate(upgradePanel, click);
                foreach (UpgradeScript upgradeScript in upgradeScripts) {
                    upgradeScript.Init();
                }
                vehiclePreviewImage.sprite = script.preview;
                // Sprite bounds are in world units, so multiplying by pixelsPerUnit gives the
                // native pixel size: 2 by 1 units at 100 pixels per unit becomes 200 by 100.
                vehiclePreviewImage.rectTransform.sizeDelta = script.preview.bounds.size * script.preview.pixelsPerUnit;
                if (callback != null) callback(true);

                if (locked && ServerManager.RemoteConfiguration.ratingAsk && !GameManager.isGameRated) {
                    ShowRateStarsPanel();
                }

                return true;
            }
            return false;
        };

        // An overheated vehicle goes through the cool-down dialog instead. On success it is cooled
        // and unlock runs directly, without converterScript.Try.
        if (GameManagerImpl.instance.GetTemperature(script.identifier)[0] >= TemperatureGaugeScript.overheated) {
            overheatedScript.Open(script.identifier, (success) => {
                if (success) {
                    GameManagerImpl.CoolDown(script.identifier, true);
                    unlock();
                }
            });
        } else {
           converterScript.Try(script.price, unlock);
        }

        if (click) AudioManager.PlayClick();
    }

    public void StartGame() {
        Screen.fullScreen = true;
        sceneLoader.LoadScene(GameManager.StartGame());
        AudioManager.PlayClick();
    }

    public void ShowRateStarsPanel() {
        // Only a custom action is given, so both buttons are hidden. RateStarsPanel reports the
        // chosen star count through OnCustomAction.
        ModalPanel.instance.Show(rateStarsPanel.transform as RectTransform, null, null, null, null, (panel, value) => {
            // With a threshold of 4, a rating of 4 or 5 leads to the store prompt, and lower
            // ratings just close the panel.
            if (value >= ServerManager.RemoteConfiguration.ratingThreshold) {
                // The follow-up prompt is shown from the dismiss callback, which runs after the
                // hide animation ends, so the same singleton panel is reused only once it is
                // finished.
                panel.Dismiss((p) => {
                    string store = "in Google Play store";
                    if (AndroidHelper.installedFromAmazonAppstore) {
                        store = "on Amazon";
                    }
                    ModalPanel.instance.Show(null, "Thanks!", "Could you rate the game\n" + store + " too?", (modal) => {
                        modal.Dismiss();
                        OpenStore();
                    }, (modal) => {
                        modal.Dismiss();
                    });
                });
            } else {
                panel.Dismiss();
            }
        });
    }

    public void ShowLeaderboard() {
        // The leaderboard is for the world currently centred in the world carousel, whose selected
        // item must be a WorldScript.
        WorldScript selectedWorld = (WorldScript) worldPanel.GetComponentInChildren<ScrollRectScript>().GetSelected();
        GameManagerImpl.ShowLeaderboard(selectedWorld.world);
        AudioManager.PlayClick();
        Analytics.CustomEvent("leaderboards.show");
    }

    public void OpenFacebook() {
        AudioManager.PlayClick();
        Analytics.CustomEvent("facebook");
        Application.OpenURL("https://www.facebook.com/torledex");
    }

    /// <summary>
    /// Tries the app link and waits a second. If OnApplicationPause has not set linked by then, it
    /// falls back to opening the web page.
    /// </summary>
    private IEnumerator _OpenFacebook() {
        linked = false;
        Application.OpenURL("fb://page/FACEBOOK_PAGE_ID");
        yield return new WaitForSeconds(1f);
        if (!linked) {
            Application.OpenURL("https://www.facebook.com/torledex");
        }
    }

    public void OpenStore() {
        if (AndroidHelper.installedFromAmazonAppstore) {
            Application.OpenURL("amzn://apps/android?asin=AMAZON_ASIN");
        } else {
            Application.OpenURL("https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID&reviewId=0");
        }
        ServerManager.LogEvent("rate.openedStore");
    }

    private void OnApplicationPause() {
        linked = true;
    }

    public void Navigate(GameObject target) {
        Navigate(target, true);
    }

    /// <summary>
    /// Only one panel is tracked as current. The world and car carousels are scrolled to the
    /// identifier saved under their PlayerPrefs key.
    /// </summary>
    public void Navigate(GameObject target, bool click) {
        target.SetActive(true);
        if (current != null) current.SetActive(false);
        current = target;

        if (target == worldPanel) {
            worldPanel.GetComponentInChildren<ScrollRectScript>().ScrollTo(PlayerPrefs.GetString("last_world"));
        } else if (target == carPanel) {
            carPanel.GetComponentInChildren<ScrollRectScript>().ScrollTo(PlayerPrefs.GetString("last_vehicle"));
        }

        if (click) AudioManager.PlayClick();
    }

    /// <summary>
    /// Show and Hide toggle overlays without changing current.
    /// </summary>
    public void Show(GameObject target) {
        AudioManager.PlayClick();
        target.SetActive(true);
    }

    public void Hide(GameObject target) {
        AudioManager.PlayClick();
        target.SetActive(false);
    }

    public void Invite() {
        ServerManager.instance.Invite();
    }

    public void Quit() {
        AudioManager.PlayClick();
        Application.Quit();
    }

    public void ShowMediationTestSuite() {
        // Only every tenth call opens the mediation test suite: calls 1 to 9 do nothing, and the
        // tenth opens it and resets the counter.
        if (++showMediationTestSuiteCounter >= 10) {
            showMediationTestSuiteCounter = 0;
            HeyzapAds.ShowMediationTestSuite();
        }
    }
}

/*
 * Runs one slap-or-cuddle round against a character, driven by swipes from TouchGesture or the
 * arrow keys. Start resets the shared static counters and pools, loads the character from a local
 * asset bundle, and loads the saved weapon and background. Each swipe goes through SwipeLeft or
 * SwipeRigth into IncreaseSwipeHate or IncreaseSwipeLove and then GeneralSwipe, which updates the
 * UI and calls CheckForKnockOut. A knockout clears CAN_PLAY until ContinueGameFromEndScreen sets
 * it again. Repeating invokes post the cached slap counts to the server and, in single mode, fetch
 * the character's global totals. Many fields are static, so other classes read the counters and
 * the meter directly, and _main gives them this instance.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using SimpleJSON;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class SlapController : MonoBehaviour
{

    /// <summary>
    /// Which meter and counters a swipe feeds. LoadWeapon maps a WeaponClass of type HAND to HATE
    /// and every other weapon type to LOVE.
    /// </summary>
    public enum WEAPON_TYPES
    {
        HATE,
        LOVE,
    }

    /// <summary>
    /// Read in Start, where it chooses the weapon PlayerPrefs keys, the screen orientation, whether
    /// global counts are polled and how the knockout objective is computed.
    /// </summary>
    public enum GameModes
    {
        Single,
        Online
    }

    /// <summary>
    /// Assigned in Start, not Awake, so code that runs earlier, such as OnEnable, still sees the
    /// previous value of this static field.
    /// </summary>
    public static SlapController _main;

    public static GameModes gameMode;

    /// <summary>
    /// If still null when LoadCharacterAsset runs, it is replaced by a default character with tag
    /// "monkey" and id 1.
    /// </summary>
    public static Characters.Character characterIn;

    /// <summary>
    /// Put on characterAnimator by KnockOut and cleared again by ContinueGameFromEndScreen.
    /// </summary>
    public RuntimeAnimatorController characterKnockOutController;

    public ScreenShootController screenShootController;

    public AmbienLightColorBySlap ambienLightColorBySlap;

    public CharacterCustomItemsManager characterCustomItemsManager;

    public OnlineGameController onlineGameController;

    public Shader spineShader;

    public SkeletonAnimation skeletonAnimation;

    public Animator characterAnimator;

    public AudioSource audioIdle;

    public AudioSource audioSlap;

    public AudioSource audioSource_Ambient;

    public AudioSource music_audioSource;

    public GameObject GO_KnockOutHate;

    public GameObject GO_KnockOutLove;

    /// <summary>
    /// Static and replaced on each LoadWeapon call, which first destroys the previous weapon's
    /// GameObject.
    /// </summary>
    public static WeaponClass weaponIn;
    /// <summary>
    /// The display name of the loaded weapon, stored separately from the resource name used for
    /// loading.
    /// </summary>
    public string weaponInName = string.Empty;

    /// <summary>
    /// Set only through SwitchToHate and SwitchToLove. It decides the swipe animation, which meter
    /// is filled and clamped, and which coin sprite and music are used.
    /// </summary>
    public static WEAPON_TYPES weaponType;
    /// <summary>
    /// Read from the PlayerPrefs key "LEVEL_&lt;weapon&gt;" and used as an index into the weapon's
    /// JSON level list. It also scales the particle counts: 2 + level hearts or hate particles, and
    /// 1 + level pointer particles.
    /// </summary>
    public static int weaponLevel = 1;
    /// <summary>
    /// Damage of the current level. Each swipe adds this amount to the hate or love counters and to
    /// the currency, but adds only 1 to the knockout meter.
    /// </summary>
    public static int weaponLevelDamage = 1;

    /// <summary>
    /// The value 0 means the webcam background; other values name a texture under
    /// Resources/Backgrounds.
    /// </summary>
    public static int lastBgSelected = 1;

    public Camera camera;

    public MeshRenderer backgroundMesh;

    public Renderer backgroundCamera;

    public UI_Manager _UIManager;

    public PanelShop panelShop;

    public GameObject panelLevelUp;

    public Text panelLevelUp_levelValue;

    public bool isCameraRunning;

    public static bool isCameraFromFront;

    private Texture2D webcamTexture;

    public TouchGesture.GestureSettings GestureSetting;

    private TouchGesture touch;

    /// <summary>
    /// Slaps counted since Start in this scene; Start resets it to zero.
    /// </summary>
    public static int num_Hates;

    public static int num_Loves;

    /// <summary>
    /// Character-wide total. It is seeded from characterIn, raised by local swipes, and raised
    /// further only when the server reports a larger value.
    /// </summary>
    public static int numGlobal_Hates;

    public static int numGlobal_Loves;

    /// <summary>
    /// Slaps not yet confirmed by the server. UpdateSlapsCount subtracts what it sent once the
    /// reply contains "OK".
    /// </summary>
    public static int numCache_Hates;

    public static int numCache_Loves;

    /// <summary>
    /// Handle to the running sync coroutine, kept so a newer sync can stop it on WWWManager._main.
    /// </summary>
    private IEnumerator slapsSync;

    private IEnumerator globalSlapsRequest;

    /// <summary>
    /// Each swipe adds 1 to the current type's meter, and Update clamps it to the range 0 to
    /// knockOutObjective. Reaching the objective triggers a knockout.
    /// </summary>
    public static float knockOutHate_value;

    public static float knockOutLove_value;

    /// <summary>
    /// Recomputed by RestartKnockOutValueObjective at Start, after each knockout and after each
    /// level-up.
    /// </summary>
    public static float knockOutObjective;

    /// <summary>
    /// In online mode Update subtracts this amount per second from both meters while the mouse
    /// button is not held.
    /// </summary>
    public static float knockOutSpeedMultiplier;

    public static int knockOutCycle;

    /// <summary>
    /// Blocks swipes and pointer handling. KnockOut clears it; Start and ContinueGameFromEndScreen
    /// set it.
    /// </summary>
    public static bool CAN_PLAY;

    /// <summary>
    /// Highest value of slaps in one second seen by CountSlapsPerSeconds. Start does not reset it.
    /// </summary>
    public static int matchMaxSlapsPerSecond;

    public ParticleSystem particles_Hearts;

    public ParticleSystem particles_Hate;

    public ParticleSystem particles_KnockOut_Hate;

    public ParticleSystem particles_KnockOut_Love;

    public ParticleSystem particles_KnockOut_Hands;

    public Material mat_KnockOut_Hate;

    public Material mat_KnockOut_Love;

    /// <summary>
    /// Name of the last animation started by PlayAnimation. Love swipes use it to avoid restarting
    /// the same cuddle animation and sound.
    /// </summary>
    private string lastAnimation;

    /// <summary>
    /// Screen position where the last mouse or touch press began, recorded in Update.
    /// </summary>
    public Vector2 touchStartPoint;

    public Canvas myCanvas;

    public Transform pointerTrasform;

    public Image pointerImage;

    Vector2 lastMousePosition;

    /// <summary>
    /// A pool of pointer clones built by GeneratePointers. currentWeaponPointer walks through it as
    /// a ring, and each new press advances it.
    /// </summary>
    public WeaponPointer[] weaponPointers;
    private int numWeaponPointers = 5;
    private int currentWeaponPointer;

    public Animator knockOutMeterAnimator;

    public GameObject Canvas3D;

    /// <summary>
    /// Five coin icons and five floating texts. Both arrays share the index currentCoinIcon, so
    /// slot i of each is spawned together.
    /// </summary>
    public Image[] coinIcons;

    public Text[] slapValueFloatingText;

    public int currentCoinIcon;

    public Color colorBorderHate;

    public Color colorBorderLove;

    /// <summary>
    /// Update compares this with Screen.orientation to detect a change.
    /// </summary>
    private ScreenOrientation lastScreenOrientation;

    public GameObject bShop;

    public WebCamBackground webCamBackgroundController;

    public GameObject buttonCameraSwitchFrontBack;

    /// <summary>
    /// Music pitch factor. Each swipe raises it by the frame time, Update caps it at 2, and it then
    /// eases back toward 1.
    /// </summary>
    private float musicPitchExtra = 1;

    public Sprite sprite_coinHate;
    public Sprite sprite_coinLove;

    public ParticleSystem particlesWeaponPointer;

    public GameObject screenShotLogo;
    /// <summary>
    /// Holds the last knockout capture. TakeScreenShot destroys it before making a new one.
    /// </summary>
    public Texture2D screenshotKnockOutTexture;

    void OnEnable()
    {
        // The gesture coroutine calls back with the Touch so the particles can be emitted at the
        // finger position. Each of the four callbacks goes to either SwipeLeft or SwipeRigth.
        touch = new TouchGesture(GestureSetting);
        StartCoroutine(touch.CheckHorizontalSwipes(
            touch => SwipeLeft(touch),
            touch => SwipeRigth(touch),
            touch => SwipeLeft(touch),
            touch => SwipeRigth(touch)
        ));

        // Records the current orientation so Update does not treat the first frame as a change.
        SwitchScreenOrientation();
    }

    void Start()
    {

        _main = this;

        // The sync coroutines started later run on WWWManager._main, so it is initialised before
        // the first repeating invoke fires.
        WWWManager.Initialize();

        //init shop
        panelShop.Initialize();

        AppConfig.InitializePlayerPrefs();

        // The user level must be known before RestartKnockOutValueObjective derives the objective
        // from it.
        UserManager.CalculateUserLevel();

        CAN_PLAY = true;
        camera.fieldOfView = 30;

        num_Hates = 0;
        num_Loves = 0;

        numCache_Hates = 0;
        numCache_Loves = 0;

        numGlobal_Hates = 0;
        numGlobal_Loves = 0;

        RestartKnockOutValueObjective();
        musicPitchExtra = 1;

        knockOutCycle = 0;

        knockOutHate_value = 0;
        knockOutLove_value = 0;

        // Slaps-per-second sampling runs every second after 1 s. Server sync starts after 12 s and
        // repeats every 10 s.
        InvokeRepeating("CountSlapsPerSeconds", 1, 1);
        InvokeRepeating("TryToUpdateSlapsCount", 12, 10);

        if (gameMode == GameModes.Single)
        {
            // Global totals are polled only in single mode, after 2 s and then every 10 s.
            InvokeRepeating("RequestGlobalSlapsCount", 2, 10);
        }

        SwitchScreenOrientation();

        GO_KnockOutHate.SetActive(false);
        GO_KnockOutLove.SetActive(false);

        panelLevelUp.SetActive(false);

        // The coin and text pools and the pointer pool are built here. The pointer pool must exist
        // before the first Update iterates weaponPointers.
        InitializeCoinIcons();

        StartCoroutine(LoadCharacterAsset());

        GeneratePointers();

        //WEAPONS!!
        if (gameMode == GameModes.Single)
        {
            // Single mode restores the last weapon of either type.
            LoadWeapon(PlayerPrefs.GetString("LAST_WEAPON", "Hate_Slap"), PlayerPrefs.GetString("LAST_WEAPON_FULLNAME", "Hand Slap"));
        }
        else
        {
            if (OnlineGameController.selectedWeaponType == WEAPON_TYPES.HATE)
            {
                // Online mode uses the weapon type chosen for the match and the last weapon saved
                // for that type. The display name still comes from the shared LAST_WEAPON_FULLNAME
                // key.
                LoadWeapon(PlayerPrefs.GetString("LAST_WEAPON_HATE", "Hate_Slap"), PlayerPrefs.GetString("LAST_WEAPON_FULLNAME", "Hand Slap"));
            }
            else
            {
                LoadWeapon(PlayerPrefs.GetString("LAST_WEAPON_LOVE", "Love_ThumbUp"), PlayerPrefs.GetString("LAST_WEAPON_FULLNAME", "Thumbs Up"));
            }
        }

        // The saved background defaults to 1. If 0 was saved, the webcam starts again.
        LoadBackground(PlayerPrefs.GetInt("LAST_BG", 1), true);

        if (characterIn != null)
        {
            // A per-character flag makes the CHARS_PLAYED counters rise only the first time each
            // character id is played.
            if (!PlayerPrefs.HasKey("PLAYED_CHAR_" + characterIn.id))
            {
                Debug.Log("Character added as never played on stats...");
                PlayerPrefsManager.IncrementPlayerPrefsValue("CHARS_PLAYED", 1);
                AchievementsManager.IncrementAchievementValue("CHARS_PLAYED", 1, true);
                PlayerPrefs.SetInt("PLAYED_CHAR_" + characterIn.id, 1);
            }
        }

        AdsManager.keepPlayingCounter = 0;

        //ORIENTATION
        if (gameMode == GameModes.Online)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        else
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        _UIManager.OpenUIForGameMode();

        //ONLINE STEPS
        if (gameMode == GameModes.Online)
        {
            // Runs last, after the weapon, background and UI are set up.
            SetUpGameForOnlineMode();
        }
    }

    void SetUpGameForOnlineMode()
    {
        onlineGameController.InitializeOnlineGameMode();
    }

    /// <summary>
    /// In single mode the objective and the decay speed grow with the user level, and both are
    /// clamped. Example: level 3 gives 50 + 75 = 125 and 0.5 + 1.5 = 2.0. Level 10 gives 300 and
    /// 5.5, which are clamped to 250 and 5. With no user the previous values stay.
    /// </summary>
    void RestartKnockOutValueObjective()
    {
        if (UserManager.user == null)
        {
            return;
        }

        if (gameMode == GameModes.Online)
        {
            // Online mode takes the objective from the arena settings and uses a fixed decay speed
            // of 3.
            knockOutObjective = OnlineGameController.arenaSettings.knockOutTargetValue;
            knockOutSpeedMultiplier = 3f;
        }
        else
        {
            knockOutObjective = 50 + (UserManager.user.level * 25);
            knockOutSpeedMultiplier = 0.5f + (UserManager.user.level * 0.5f);
            knockOutObjective = Mathf.Clamp(knockOutObjective, 50, 250);
            knockOutSpeedMultiplier = Mathf.Clamp(knockOutSpeedMultiplier, 0.5f, 5);
        }

        Debug.Log("KOVal: " + knockOutObjective + " / " + knockOutSpeedMultiplier);
    }

    public void KeepPlayingPressed()
    {
        AdsManager.CheckAdsOnKeepPlaying();
    }

    /// <summary>
    /// Only records the new orientation. Update calls it whenever Screen.orientation differs from
    /// the stored value.
    /// </summary>
    void SwitchScreenOrientation()
    {
        Debug.Log("Screen orientation changed");
        lastScreenOrientation = Screen.orientation;
    }

    /// <summary>
    /// Reloading background 0 restarts the webcam with the other facing, because StartCamera
    /// receives the toggled flag.
    /// </summary>
    public void SwitchCameraFrontBack()
    {

        isCameraFromFront = !isCameraFromFront;
        LoadBackground(0);
    }

    /// <summary>
    /// Hides the mesh, the camera view and the switch button, and stops any running webcam before
    /// choosing between the webcam (id 0) and a texture from Resources. The choice is saved only in
    /// single mode. The ambient clip is looked up by the same id; if no clip exists, the previous
    /// clip stays assigned.
    /// </summary>
    public void LoadBackground(int backgroundId, bool closeAllUI = true)
    {
        lastBgSelected = backgroundId;

        Debug.Log("Loading Background..." + backgroundId);
        backgroundMesh.gameObject.SetActive(false);
        backgroundCamera.gameObject.SetActive(false);
        buttonCameraSwitchFrontBack.SetActive(false);

        if (isCameraRunning)
        {
            StopCamera();
        }

        if (backgroundId == 0)
        {
            webCamBackgroundController.StartCamera(isCameraFromFront);
            isCameraRunning = true;
            buttonCameraSwitchFrontBack.SetActive(true);
        }
        else
        {
            // Resources.Load returns null for a missing texture, which leaves the mesh without a
            // texture.
            backgroundMesh.material.mainTexture = Resources.Load<Texture>("Backgrounds/" + backgroundId);
            backgroundMesh.gameObject.SetActive(true);
        }

        if (gameMode == GameModes.Single)
        {
            PlayerPrefs.SetInt("LAST_BG", backgroundId);
        }

        LoadAndPlayEnvironmentSound(backgroundId.ToString(), true);

        if (closeAllUI)
        {
            if (UI_Manager._main != null)
            {
                UI_Manager._main.CloseStore();
            }
        }
    }

    /// <summary>
    /// Loads the ambient clip from Resources/Sounds/Environments by name. When no clip is found,
    /// the audio source is left unchanged.
    /// </summary>
    void LoadAndPlayEnvironmentSound(string audioName, bool autoPlay = true)
    {
        AudioClip clip = (AudioClip)Resources.Load("Sounds/Environments/" + audioName);
        if (clip != null)
        {
            audioSource_Ambient.clip = clip;

            if (autoPlay)
            {
                PlayEnvironmentAudio();
            }
        }
    }

    public void PlayEnvironmentAudio()
    {
        if (audioSource_Ambient.clip != null)
        {
            audioSource_Ambient.Play();
        }
    }

    public void StopEnvironmentAudio()
    {
        if (audioSource_Ambient.clip != null)
        {
            audioSource_Ambient.Stop();
        }
    }

    /// <summary>
    /// Does nothing unless a camera is running, so LoadBackground can call it unconditionally
    /// through its guard.
    /// </summary>
    public void StopCamera()
    {
        if (isCameraRunning)
        {
            webCamBackgroundController.StopCamera();
            isCameraRunning = false;
            buttonCameraSwitchFrontBack.SetActive(false);
        }
    }

    /// <summary>
    /// Clones the pointer template under the template's own parent. The template itself is not in
    /// the pool.
    /// </summary>
    void GeneratePointers()
    {
        Debug.Log("generating pointers...");

        weaponPointers = new WeaponPointer[numWeaponPointers];
        currentWeaponPointer = 0;

        for (int i = 0; i < numWeaponPointers; i++)
        {
            GameObject GO_pointer = Instantiate(pointerTrasform.gameObject);
            weaponPointers[i] = GO_pointer.GetComponent<WeaponPointer>();
            GO_pointer.transform.SetParent(pointerTrasform.parent);
        }
    }

    /// <summary>
    /// Builds five inactive coin icons and five inactive floating texts under Canvas3D.
    /// SpawnCoinIcon reuses them in rotation.
    /// </summary>
    private void InitializeCoinIcons()
    {
        coinIcons = new Image[5];
        slapValueFloatingText = new Text[5];

        for (int i = 0; i < 5; i++)
        {
            GameObject GO_CoinIcon = Instantiate(Resources.Load<GameObject>("UI/InGame/CoinIcon"));
            coinIcons[i] = GO_CoinIcon.GetComponent<Image>();
            GO_CoinIcon.transform.SetParent(Canvas3D.transform);
            GO_CoinIcon.SetActive(false);

            GameObject GO_FloatingText = Instantiate(Resources.Load<GameObject>("UI/InGame/slapValueFloatingText"));
            slapValueFloatingText[i] = GO_FloatingText.GetComponent<Text>();
            GO_FloatingText.transform.SetParent(Canvas3D.transform);
            GO_FloatingText.SetActive(false);
        }
    }

    /// <summary>
    /// Places the next coin and "+damage" text where a ray from the mouse position hits a collider.
    /// When nothing is hit, nothing is spawned and the index does not advance. A sixth spawn reuses
    /// slot 0 even if it is still visible.
    /// </summary>
    private void SpawnCoinIcon()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            Vector3 rayPosition = hit.point;

            //spawn coin in scene via emit
            coinIcons[currentCoinIcon].gameObject.transform.position = rayPosition;
            coinIcons[currentCoinIcon].gameObject.SetActive(true);
            coinIcons[currentCoinIcon].transform.localEulerAngles = new Vector3(0, 0, 0);
            Image textureIcon = coinIcons[currentCoinIcon].GetComponent<Image>();
            textureIcon.color = Color.white;

            if (weaponType == WEAPON_TYPES.HATE)
            {
                textureIcon.sprite = sprite_coinHate;
            }
            else
            {
                textureIcon.sprite = sprite_coinLove;
            }

            //spawn float text in scene via emit
            slapValueFloatingText[currentCoinIcon].gameObject.transform.position = rayPosition;
            slapValueFloatingText[currentCoinIcon].gameObject.SetActive(true);
            // Shows the damage actually awarded. With weaponLevelDamage 3 the text reads "+3".
            slapValueFloatingText[currentCoinIcon].text = "+" + weaponLevelDamage;

            Shadow floadingTextShadow = slapValueFloatingText[currentCoinIcon].gameObject.GetComponent<Shadow>();

            if (floadingTextShadow != null)
            {
                if (weaponType == WEAPON_TYPES.HATE)
                {
                    floadingTextShadow.effectColor = colorBorderHate;
                }
                else
                {
                    floadingTextShadow.effectColor = colorBorderLove;
                }
            }

            // Alpha is reset to 1 because UpdateCoinIcons fades the reused text toward 0.
            Color c = slapValueFloatingText[currentCoinIcon].color;
            c.a = 1;
            slapValueFloatingText[currentCoinIcon].color = c;

            currentCoinIcon++;

            if (currentCoinIcon >= 5)
            {
                currentCoinIcon = 0;
            }
        }
    }

    /// <summary>
    /// Called every frame from Update. Active texts drift toward y 20 while their alpha eases
    /// toward 0. Coins fly toward (0, 20, -2) at twice that rate.
    /// </summary>
    private void UpdateCoinIcons()
    {
        //update floating numbers
        foreach (Text floatingText in slapValueFloatingText)
        {
            if (floatingText.gameObject.activeSelf)
            {
                Vector3 startPos = floatingText.gameObject.transform.position;
                floatingText.gameObject.transform.position = Vector3.Slerp(startPos, new Vector3(floatingText.gameObject.transform.position.x, 20, -2), Time.deltaTime);

                Color c = floatingText.color;
                c.a = Mathf.Lerp(c.a, 0, Time.deltaTime);
                floatingText.color = c;

                if (c.a <= 0)
                {
                    floatingText.gameObject.SetActive(false);
                }
            }
        }

        //update coin icons
        foreach (Image cIcon in coinIcons)
        {
            if (cIcon.gameObject.activeSelf)
            {
                Vector3 startPos = cIcon.gameObject.transform.position;
                cIcon.gameObject.transform.position = Vector3.Slerp(startPos, new Vector3(0, 20, -2), Time.deltaTime * 2);

                // Above y 12 a coin fades and spins about Y at 180 degrees per second, in a
                // direction chosen by which side of x = 0 it is on. Above y 19.5 it plays the coin
                // sound and is disabled.
                if (startPos.y > 12)
                {
                    Image floatingImage = cIcon.GetComponent<Image>();
                    floatingImage.color = Color.Lerp(floatingImage.color, new Color(1, 1, 1, 0), Time.deltaTime);

                    if (floatingImage.transform.position.x < 0)
                    {
                        floatingImage.transform.Rotate(Vector3.up * Time.deltaTime * 180);
                    }
                    else
                    {
                        floatingImage.transform.Rotate(-(Vector3.up * Time.deltaTime * 180));
                    }


                    if (startPos.y > 19.5f)
                    {
                        //play flying coin sound
                        AudioManager.PlaySound("Coin");

                        //disable image
                        cIcon.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes the knockout state: it shows the hidden elements again, removes the knockout animator
    /// controller and the knockout objects, and returns to idle with input and idle audio back on.
    /// </summary>
    public void ContinueGameFromEndScreen()
    {
        screenShootController.HideOrShowElements(screenShootController.elementsToHide, true);

        characterAnimator.runtimeAnimatorController = null;

        GO_KnockOutHate.SetActive(false);
        GO_KnockOutLove.SetActive(false);

        RestartIdle();
        CAN_PLAY = true;
        audioIdle.mute = false;
        skeletonAnimation.gameObject.transform.rotation = Quaternion.identity;

        UI_Manager._main.HideAll();
    }

    /// <summary>
    /// Emits at the world hit point of a ray from the screen position. When no collider is hit, the
    /// raw screen coordinates are used instead. Z is forced to -5 in both cases.
    /// </summary>
    public void EmitParticleWeaponPointer(Vector3 mpos, Texture texture, int numParticles = 1)
    {
        Ray ray = Camera.main.ScreenPointToRay(mpos);
        RaycastHit hit;
        var emitPos = mpos;

        if (Physics.Raycast(ray, out hit))
        {
            emitPos = hit.point;
        }

        emitPos.z = -5;

        particlesWeaponPointer.transform.position = emitPos;
        particlesWeaponPointer.GetComponent<ParticleSystemRenderer>().material.mainTexture = texture;
        particlesWeaponPointer.Emit(numParticles);
    }

    void Update()
    {
        // Nothing runs until a user exists, including meter updates and pointer input.
        if (UserManager.user == null)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            touchStartPoint = Input.mousePosition;
        }

        if (lastScreenOrientation != Screen.orientation)
        {
            SwitchScreenOrientation();
        }

        //alpha up
        UpdateCoinIcons();
        // The camera eases toward a field of view of 60 from the 30 set in Start, giving a
        // zoom-out at the start of play.
        camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 60, Time.deltaTime);

        if (musicPitchExtra > 2)
        {
            musicPitchExtra = 2;
        }

        musicPitchExtra = Mathf.Lerp(musicPitchExtra, 1, Time.deltaTime);
        music_audioSource.pitch = musicPitchExtra;

        //----------------------------------------------

        if (CAN_PLAY)
        {
            // The macOS editor drives the pointers with the mouse. Every other platform reads
            // touches.
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                if (weaponPointers != null)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        currentWeaponPointer++;

                        if (currentWeaponPointer >= numWeaponPointers)
                        {
                            currentWeaponPointer = 0;
                        }

                        weaponPointers[currentWeaponPointer].ActivatePointer();
                    }

                    if (Input.GetMouseButton(0))
                    {
                        weaponPointers[currentWeaponPointer].UpdatePointerPosition(myCanvas, Input.mousePosition);
                    }

                    if (Input.GetMouseButtonUp(0))
                    {
                        weaponPointers[currentWeaponPointer].KillPointer();
                    }
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    foreach (Touch touch in Input.touches)
                    {
                        // A touch that begins advances the ring and activates the next pointer.
                        // Moving or stationary touches move the pointer at currentWeaponPointer,
                        // and any other phase kills it.
                        if (touch.phase == TouchPhase.Began)
                        {
                            if (weaponIn.weaponType == WeaponClass.WEAPON_TYPES.HAND)
                            {
                                AudioManager.PlaySound("start_slap");
                            }

                            currentWeaponPointer++;

                            if (currentWeaponPointer >= numWeaponPointers)
                            {
                                currentWeaponPointer = 0;
                            }

                            weaponPointers[currentWeaponPointer].ActivatePointer();
                        }
                        else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            weaponPointers[currentWeaponPointer].UpdatePointerPosition(myCanvas, touch.position);
                        }
                        else
                        {
                            weaponPointers[currentWeaponPointer].KillPointer();
                        }
                    }
                }
                else
                {
                    // With no touches on screen, every active pointer is removed.
                    foreach (WeaponPointer wPointer in weaponPointers)
                    {
                        if (wPointer.gameObject.activeSelf)
                        {
                            wPointer.KillPointer();
                        }
                    }
                }
            }

            //update pointer
            foreach (WeaponPointer wPointer in weaponPointers)
            {
                wPointer.UpdatePointer(myCanvas);
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (weaponIn != null)
                {
                    weaponIn.HideWeapon();
                }
            }

            //arrow keys
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                SwipeLeft();
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                SwipeRigth();
            }

            //check for Knock Out
            if (!Input.GetMouseButton(0))
            {
                if (gameMode == GameModes.Online)
                {
                    if (knockOutHate_value > 0)
                    {
                        knockOutHate_value -= Time.deltaTime * knockOutSpeedMultiplier;
                    }

                    if (knockOutLove_value > 0)
                    {
                        knockOutLove_value -= Time.deltaTime * knockOutSpeedMultiplier;
                    }
                }
            }

            // Only the meter of the current weapon type is clamped.
            if (weaponType == WEAPON_TYPES.HATE)
            {
                knockOutHate_value = Mathf.Clamp(knockOutHate_value, 0, knockOutObjective);
            }
            else
            {
                knockOutLove_value = Mathf.Clamp(knockOutLove_value, 0, knockOutObjective);
            }

            UI_Manager._main.UpdateKnockOutMeterBar();
        }
    }


    /// <summary>
    /// Dereferences UserManager.user, so a user must exist. The tag is written in both game modes.
    /// </summary>
    public static void SetCharacterClass(Characters.Character characterClass)
    {
        characterIn = characterClass;
        //if in multiplayer mode, sync the character tag with the user
        UserManager.user.online_characterTag = characterIn.tag;
    }

    /// <summary>
    /// Seeds the global counts from the character and saves its tag. It then loads the bundle named
    /// by that tag from local storage and instantiates its "Character" prefab. Until this finishes,
    /// skeletonAnimation keeps its Inspector value, and PlayAnimation guards against null.
    /// </summary>
    IEnumerator LoadCharacterAsset()
    {
        if (characterIn == null)
        {
            characterIn = new Characters.Character();
            characterIn.tag = "monkey";
            characterIn.id = 1;
        }

        numGlobal_Hates = characterIn.hate;
        numGlobal_Loves = characterIn.love;

        //cache character last played
        PlayerPrefs.SetString("LAST_CHARACTER", characterIn.tag);
        PlayerPrefs.Save();

        AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromFileAsync(Path.Combine(LocalStorage.GetLocalPath(), characterIn.tag));

        yield return bundleRequest;

        if (bundleRequest == null || bundleRequest.assetBundle == null)
        {
            Debug.Log("Loading Bundle from local: Null!");
        }
        else
        {
            Debug.Log("Loading Bundle from local: OK!");
            GameObject assetGO = bundleRequest.assetBundle.LoadAsset<GameObject>("Character");

            // Yielding a plain object only waits one frame.
            yield return assetGO;

            if (assetGO == null)
            {
                Debug.LogWarning("BUNDLE IS EMPTY");
            }
            else
            {
                Debug.Log("Instantiating prefab: " + characterIn.id + " / " + characterIn.tag + " / map: " + characterIn.default_map);
                GameObject o = Instantiate(assetGO);

                o.transform.position = new Vector3(0, 0, 0);
                MeshRenderer mRenderer = o.GetComponent<MeshRenderer>();

                if (mRenderer != null)
                {
                    // The first shared material gets the Spine shader assigned in the Inspector.
                    mRenderer.sharedMaterials[0].shader = spineShader;
                }
                else
                {
                    Debug.LogWarning("MESH RENDERER IS EMPTY");
                }

                skeletonAnimation = o.GetComponent<SkeletonAnimation>();
                characterAnimator = o.AddComponent<Animator>();

                // The knockout objects are reparented to the character so they follow it.
                GO_KnockOutHate.transform.parent = o.transform;
                GO_KnockOutLove.transform.parent = o.transform;

                // Idle audio starts only when the SOUND_MUTE preference is 0.
                if (PlayerPrefs.GetInt("SOUND_MUTE", 0) == 0)
                {
                    audioIdle.clip = Resources.Load<AudioClip>("Sounds/Idle/" + GetCharacterSex() + "/" + characterIn.audio_pack);
                    audioIdle.Play();
                }

                RestartIdle();
                characterCustomItemsManager.InitializeCustomManager(o);
            }


            //release bundle
            bundleRequest.assetBundle.Unload(false);
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Hides or shows a slot by setting its alpha to 0 or 1. The "glasses" slot is tried first,
    /// then "naocare". If neither exists, nothing changes.
    /// </summary>
    public void ShowOrHideGlasses(bool activeState)
    {
        if (skeletonAnimation != null)
        {
            Spine.Slot glassesSlot = skeletonAnimation.skeleton.FindSlot("glasses");

            if (glassesSlot == null)
            {
                glassesSlot = skeletonAnimation.skeleton.FindSlot("naocare");
            }

            if (glassesSlot != null)
            {
                if (activeState)
                    glassesSlot.a = 1;
                else
                    glassesSlot.a = 0;
            }
        }
    }

    /// <summary>
    /// Replaces the weapon, sets the weapon type from the weapon's class, starts the matching music
    /// and saves the choice. It then reads the damage for the saved level from the weapon's JSON
    /// and opens the matching shop category.
    /// </summary>
    public void LoadWeapon(string weaponName, string weaponFullName)
    {
        //destroy last weapon in scene
        if (weaponIn != null)
        {
            Destroy(weaponIn.gameObject);
        }

        weaponInName = weaponFullName;

        Debug.Log("Instantiating weapon: " + weaponName);

        GameObject GO_Weapon = (GameObject)Instantiate(Resources.Load("Weapons/" + weaponName));
        weaponIn = GO_Weapon.GetComponent<WeaponClass>();

        //set pointer
        pointerImage.sprite = weaponIn.imagePointer;

        //music
        if (weaponIn.weaponType == WeaponClass.WEAPON_TYPES.HAND)
        {
            // The type must be switched before the music is chosen below, because the music is
            // picked from weaponType.
            SwitchToHate();
        }
        else
        {
            SwitchToLove();
        }

        //set music
        AudioClip clip = (AudioClip)Resources.Load("Music/music_love");
        if (weaponType == WEAPON_TYPES.HATE)
            clip = (AudioClip)Resources.Load("Music/music_hate");

        if (clip != null)
        {
            music_audioSource.clip = clip;
            music_audioSource.Play();
        }
        else
        {
            Debug.LogError("NO MUSIC AUDIO SOURCE");
        }

        //sounds
        weaponIn.EmitRandomSound();

        //save Weapon
        PlayerPrefs.SetString("LAST_WEAPON", weaponName);
        PlayerPrefs.SetString("LAST_WEAPON_FULLNAME", weaponFullName);

        if (weaponIn.weaponType == WeaponClass.WEAPON_TYPES.HAND)
        {
            PlayerPrefs.SetString("LAST_WEAPON_HATE", weaponName);
        }
        else
        {
            PlayerPrefs.SetString("LAST_WEAPON_LOVE", weaponName);
        }


        //level detection
        TextAsset weaponJsonFile = Resources.Load<TextAsset>("WeaponsJson/" + weaponName);
        // Each entry under "levels" is an array whose element at index 2 is that level's damage.
        JSONNode N = JSON.Parse(weaponJsonFile.text);

        //get number of levels
        int num_levels = N["levels"].Count;
        int[] levelDamages = new int[num_levels];

        //get damages
        for (int i = 0; i < num_levels; i++)
        {
            levelDamages[i] = N["levels"][i][2].AsInt;
        }

        // Level 0 is the default. Example: damages [1, 2, 4] with a saved level of 1 give a damage
        // of 2.
        weaponLevel = PlayerPrefs.GetInt("LEVEL_" + weaponName, 0);
        weaponLevelDamage = levelDamages[weaponLevel];

        Debug.Log("Load weapon with defaults: " + weaponLevel + " / " + weaponLevelDamage);

        if (weaponIn.weaponType == WeaponClass.WEAPON_TYPES.HAND)
        {
            panelShop.LoadCategory((int)PanelShop.ShopCategories.WeaponsHate);
        }
        else
        {
            panelShop.LoadCategory((int)PanelShop.ShopCategories.WeaponsLove);
        }
    }

    /// <summary>
    /// Forces a hate knockout, showing its visuals, without checking the meter.
    /// </summary>
    public void DEV_KnockOut()
    {
        GO_KnockOutHate.SetActive(true);
        particles_KnockOut_Hate.Play();

        KnockOut();
        KnockOutSlowMotionAnimation();
    }

    /// <summary>
    /// Cancels any scheduled RestartIdle so idle does not override the knockout pose. It then plays
    /// one of two animations at random, since the integer Range excludes 2.
    /// </summary>
    void KnockOutSlowMotionAnimation()
    {
        //slow motion
        CancelInvoke("RestartIdle");
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.skeleton.SetSlotsToSetupPose();

        int anim = UnityEngine.Random.Range(0, 2);

        if (weaponType == WEAPON_TYPES.HATE)
        {
            if (anim == 0)
            {
                skeletonAnimation.state.SetAnimation(0, "slap_left", false);
            }
            else
            {
                skeletonAnimation.state.SetAnimation(0, "slap_right", false);
            }
        }
        else
        {
            if (anim == 0)
            {
                skeletonAnimation.state.SetAnimation(0, "cuddle", false);
            }
            else
            {
                skeletonAnimation.state.SetAnimation(0, "cuddle_02", false);
            }
        }

        // Called after KnockOut, which sets the time scale to 0, so the final speed is 0.05 and
        // the pose plays in slow motion.
        skeletonAnimation.state.TimeScale = 0.05f;
    }

    /// <summary>
    /// Called on every swipe after the meter has been incremented, so the swipe that reaches the
    /// objective knocks out at once. Only the current type's meter is checked.
    /// </summary>
    void CheckForKnockOut()
    {
        knockOutMeterAnimator.Play("Pulse");

        if (weaponType == WEAPON_TYPES.HATE)
        {
            if (knockOutHate_value >= knockOutObjective)
            {
                GO_KnockOutHate.SetActive(true);
                particles_KnockOut_Hate.Play();
                particles_KnockOut_Hands.GetComponent<ParticleSystemRenderer>().material = mat_KnockOut_Hate;

                KnockOut();
                KnockOutSlowMotionAnimation();
            }
        }
        else
        {
            if (knockOutLove_value >= knockOutObjective)
            {
                GO_KnockOutLove.SetActive(true);
                particles_KnockOut_Love.Play();
                particles_KnockOut_Hands.GetComponent<ParticleSystemRenderer>().material = mat_KnockOut_Love;

                KnockOut();
                KnockOutSlowMotionAnimation();
            }
        }

        
    }

    /// <summary>
    /// Stops play, starts the capture coroutine, then branches: online mode reports the finish,
    /// single mode shows the result panel. The level and objective are recalculated so the next
    /// round uses the updated level.
    /// </summary>
    void KnockOut()
    {
        screenShootController.CancelAllScreenshots();

        AdsManager.ChartboostCacheInterstitial();
        Handheld.Vibrate();
        AudioManager.PlaySound("Effects/ko_bell");
        // The shout sound follows the bell after 1.5 s.
        Invoke("PlayKOSoundsDelay", 1.5f);
        audioIdle.mute = true;

        CAN_PLAY = false;
        skeletonAnimation.state.TimeScale = 0;
        StartCoroutine(TakeScreenShot());

        if (gameMode == GameModes.Online)
        {
            onlineGameController.isFinished_Me = true;
            onlineGameController.FinishGameWithDelay();
            onlineGameController.photonGameManager.SendImFinish();
        }
        else
        {
            AudioManager.PlaySound("Effects/onlineEndWin");

            CameraShake.AddShakeCamera(5);

            UI_Manager.gemWasDoubled = false;
            UI_Manager._main.ShowKnockOutSafePanel();
        }

        characterAnimator.runtimeAnimatorController = characterKnockOutController;

        UserManager.CalculateUserLevel();
        RestartKnockOutValueObjective();
        AchievementsManager.IncrementAchievementValue("TOTAL_KNOCKOUTS", 1, true);
        PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_KNOCKOUTS", 1);

        UserManager.SaveUserLocalData();

    }

    void PlayKOSoundsDelay()
    {
        AudioManager.PlaySound("Effects/ko_shout");
    }

    public IEnumerator TakeScreenShot()
    {
        Debug.Log("Taking KO screenshot...");

        // The logo is shown before waiting for the end of the frame so it appears in the capture.
        screenShotLogo.SetActive(true);

        yield return new WaitForEndOfFrame();

        // The last knockout's texture is replaced, so it is destroyed first.
        Destroy(screenshotKnockOutTexture);
        // Captures the whole screen as RGB24 without mipmaps.
        screenshotKnockOutTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshotKnockOutTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshotKnockOutTexture.Apply();

        // Yielding a bool waits one frame.
        yield return screenshotKnockOutTexture != null;

        string savedImagePath = Path.Combine(LocalStorage.GetLocalPath(), "screenKO.png");
        // The PNG is written as screenKO.png in local storage, replacing the previous capture.
        System.IO.File.WriteAllBytes(savedImagePath, screenshotKnockOutTexture.EncodeToPNG());

        screenShotLogo.SetActive(false);
    }


    /// <summary>
    /// Damage goes to the three hate counters and the currency, while the meter and the TOTAL_HATE
    /// stats rise by 1 per swipe. Example: a damage of 3 adds 3 to num_Hates and 1 to
    /// knockOutHate_value.
    /// </summary>
    void IncreaseSwipeHate()
    {
        PlayRandomSoundSlap();

        particles_Hate.Emit(2 + weaponLevel);
        num_Hates += weaponLevelDamage;
        numCache_Hates += weaponLevelDamage;
        numGlobal_Hates += weaponLevelDamage;

        knockOutHate_value++;

        UserManager.AddCurrency(weaponLevelDamage, UserManager.Currencies.Hate, true);
        AchievementsManager.IncrementAchievementValue("TOTAL_HATE", 1, false);
        PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_HATE", 1);
    }

    /// <summary>
    /// Unlike the hate path, no sound is played here. SwipeLeft and SwipeRigth play a love sound
    /// only when the cuddle animation changes.
    /// </summary>
    void IncreaseSwipeLove()
    {
        particles_Hearts.Emit(2 + weaponLevel);
        num_Loves += weaponLevelDamage;
        numCache_Loves += weaponLevelDamage;
        numGlobal_Loves += weaponLevelDamage;

        knockOutLove_value++;

        UserManager.AddCurrency(weaponLevelDamage, UserManager.Currencies.Love, true);
        AchievementsManager.IncrementAchievementValue("TOTAL_LOVE", 1, false);
        PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_LOVE", 1);
    }

    /// <summary>
    /// Runs after the counters are updated, so the UI shows the new count and the knockout check
    /// sees the new meter value. Its remaining effects still run on the swipe that causes a
    /// knockout.
    /// </summary>
    void GeneralSwipe()
    {

        UI_Manager._main.UpdateSlapsCount();
        CheckForKnockOut();

        CameraShake.AddShakeCamera(2);
        SpawnCoinIcon();
        musicPitchExtra += Time.deltaTime;
        UI_Manager._main.HideSlapButtons();

        slapsCountPerSecond++;
        ambienLightColorBySlap.PulseSlapRandomColour();

        //level up?
        if (UserManager.user != null)
        {
            // Sums the TOTAL_LOVE and TOTAL_HATE PlayerPrefs values and compares the sum with the
            // user's swipe target for the level.
            int totalSlaps = PlayerPrefs.GetInt("TOTAL_LOVE", 0) + PlayerPrefs.GetInt("TOTAL_HATE", 0);

            if (totalSlaps > UserManager.user.level_targetSwipes)
            {
                // The panel shows the next level before CalculateUserLevel updates the user, and
                // the objective is then rebuilt for the new level.
                panelLevelUp_levelValue.text = "Lvl " + (UserManager.user.level + 1).ToString();
                panelLevelUp.SetActive(true);

                AudioManager.PlaySound("Effects/level_up");
                UserManager.CalculateUserLevel();
                RestartKnockOutValueObjective();
            }
        }
    }

    /// <summary>
    /// The default Touch has position (0, 0), so arrow-key swipes emit their particles from the
    /// screen corner. Repeated left love swipes do not restart "cuddle" but still count.
    /// </summary>
    void SwipeLeft(Touch touch = new Touch())
    {
        if (!CAN_PLAY)
        {
            return;
        }

        if (weaponType == WEAPON_TYPES.HATE)
        {
            PlayAnimation("slap_left", false);
            IncreaseSwipeHate();
        }
        else
        {
            if (lastAnimation != "cuddle")
            {
                PlayAnimation("cuddle", false);
                PlayRandomSoundLove();
            }
            IncreaseSwipeLove();
        }

        weaponIn.SwipeLeft();
        GeneralSwipe();

        //3D emitter
        Emit3DWeaponParticles(touch);
    }

    /// <summary>
    /// Mirror of SwipeLeft for the right side. It uses "slap_right" and "cuddle_02".
    /// </summary>
    void SwipeRigth(Touch touch = new Touch())
    {
        if (!CAN_PLAY)
        {
            return;
        }

        if (weaponType == WEAPON_TYPES.HATE)
        {

            PlayAnimation("slap_right", false);
            IncreaseSwipeHate();
        }
        else
        {
            if (lastAnimation != "cuddle_02")
            {

                PlayAnimation("cuddle_02", false);
                PlayRandomSoundLove();
            }
            IncreaseSwipeLove();
        }

        weaponIn.SwipeRight();
        GeneralSwipe();

        //3D emitter
        Emit3DWeaponParticles(touch);
    }

    /// <summary>
    /// Emits 1 + weaponLevel particles using the weapon's pointer texture at the touch position.
    /// </summary>
    void Emit3DWeaponParticles(Touch touch)
    {
        _main.EmitParticleWeaponPointer(touch.position, weaponIn.imagePointer.texture, 1 + SlapController.weaponLevel);
    }

    /// <summary>
    /// The value "F" selects Female, and anything else selects Male. The result forms part of the
    /// idle and reaction sound paths.
    /// </summary>
    string GetCharacterSex()
    {
        string characterSex = "Male";
        if (characterIn.sex == "F")
        {
            characterSex = "Female";
        }

        return characterSex;
    }

    void PlayRandomSoundSlap()
    {
        // The integer Range gives clip numbers 1 to 4. A missing clip is skipped silently, and the
        // pitch varies between 0.9 and 1.1.
        string clipPath = "Sounds/Ouch/" + GetCharacterSex() + "/" + characterIn.audio_pack + "/" + UnityEngine.Random.Range(1, 5);
        AudioClip clip = (AudioClip)Resources.Load(clipPath);

        if (clip != null)
        {
            audioSlap.clip = clip;
            audioSlap.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            audioSlap.Play();
        }
    }

    void PlayRandomSoundLove()
    {
        string clipPath = "Sounds/Pleasure/" + GetCharacterSex() + "/" + characterIn.audio_pack + "/" + UnityEngine.Random.Range(1, 5);
        AudioClip clip = (AudioClip)Resources.Load(clipPath);

        if (clip != null)
        {
            audioSlap.clip = clip;
            audioSlap.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            audioSlap.Play();
        }
    }

    public void SwitchToHate()
    {
        weaponType = WEAPON_TYPES.HATE;

        if (UI_Manager._main != null)
        {
            UI_Manager._main.UpdateWeaponType();
        }

        particles_Hearts.Stop();
    }

    public void SwitchToLove()
    {
        weaponType = WEAPON_TYPES.LOVE;

        if (UI_Manager._main != null)
        {
            UI_Manager._main.UpdateWeaponType();
        }
    }

    /// <summary>
    /// Incremented by GeneralSwipe and reset each second by CountSlapsPerSeconds.
    /// </summary>
    int slapsCountPerSecond;
    /// <summary>
    /// Samples one second of swipes. It raises the match maximum, persists a new all-time maximum,
    /// shows the rate and resets the count.
    /// </summary>
    void CountSlapsPerSeconds()
    {
        if (slapsCountPerSecond > matchMaxSlapsPerSecond)
        {
            matchMaxSlapsPerSecond = slapsCountPerSecond;
        }

        if (slapsCountPerSecond > AppConfig.MAX_SLAP_PER_SECOND)
        {
            PlayerPrefsManager.SetPlayerPrefabInt("MAX_SLAP_PER_SECOND", slapsCountPerSecond);
            AppConfig.MAX_SLAP_PER_SECOND = slapsCountPerSecond;
        }

        UI_Manager._main.UpdateSlapsPerSecond(slapsCountPerSecond);
        slapsCountPerSecond = 0;
    }

    /// <summary>
    /// Mutes the idle audio, restarts track 0 with the animation at normal speed, and for a
    /// one-shot animation schedules RestartIdle after its length. Example: a 0.6 s slap queues idle
    /// at 0.6 s. A second swipe at 0.3 s cancels that and queues a new one.
    /// </summary>
    void PlayAnimation(string animationName, bool isLoop)
    {
        if (skeletonAnimation == null)
        {
            Debug.LogError("Skeletal Animation is EMPTY");
            return;
        }

        audioIdle.mute = true;
        float duration = skeletonAnimation.state.Data.skeletonData.FindAnimation(animationName).duration;

        lastAnimation = animationName;

        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.skeleton.SetSlotsToSetupPose();
        skeletonAnimation.state.SetAnimation(0, animationName, isLoop);
        skeletonAnimation.state.TimeScale = 1;

        CancelInvoke("RestartIdle");

        if (!isLoop)
        {
            Invoke("RestartIdle", duration);
        }
    }

    /// <summary>
    /// Returns to the looping idle animation. PlayAnimation mutes the idle audio, so the audio is
    /// unmuted afterward, and a looping animation schedules no further RestartIdle.
    /// </summary>
    void RestartIdle()
    {
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.skeleton.SetSlotsToSetupPose();
        skeletonAnimation.state.TimeScale = 1;

        PlayAnimation("idle", true);

        audioIdle.mute = false;
    }

    /// <summary>
    /// Actualizar el contador de swipes en el Game Manager
    /// </summary>
    public void TryToUpdateSlapsCount()
    {
        if (UserManager.user == null)
        {
            Debug.LogWarning("NO USER.. NO SYNCING");
            return;
        }

        if (numCache_Hates > 0 || numCache_Loves > 0)
        {
            // An earlier sync still in flight is stopped, so two syncs never both take the same
            // cached counts off.
            if (slapsSync != null)
                WWWManager._main.StopCoroutine(slapsSync);
            slapsSync = UpdateSlapsCount();
            WWWManager._main.StartCoroutine(slapsSync);
        }
    }

    public IEnumerator UpdateSlapsCount()
    {
        // Snapshots the cached counts so that, on success, only the amount sent is removed.
        int tmpHate = numCache_Hates;
        int tmpLove = numCache_Loves;

        // Local data is saved before the request, so it is stored even if the sync fails.
        UserManager.SaveUserLocalData();

        WWWForm form = new WWWForm();
        form.AddField("query", "add_slaps");
        form.AddField("user_id", UserManager.user.id);
        form.AddField("character_id", characterIn.id.ToString());
        form.AddField("hate", numCache_Hates);
        form.AddField("love", numCache_Loves);

        WWW www = new WWW(AppConfig.url_php + "query.php", form);

        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("Error syncing slaps: " + www.error);
        }
        else
        {
            Debug.Log("From sync slaps: " + www.text);

            // On an error or a reply without "OK" nothing is subtracted, and the counts are resent
            // on the next run. Example: 10 cached and sent, 3 more swipes during the request, then
            // 13 minus 10 leaves 3.
            if (www.text.Contains("OK"))
            {
                //server fetch is OK, restore counter
                numCache_Hates -= tmpHate;
                numCache_Loves -= tmpLove;
            }
        }
    }

    /// <summary>
    /// Get the slaps from other users
    /// </summary>
    public void RequestGlobalSlapsCount()
    {
        // Same pattern as the slap sync: an earlier request still in flight is stopped.
        if (globalSlapsRequest != null)
            WWWManager._main.StopCoroutine(globalSlapsRequest);
        globalSlapsRequest = UpdateGlobalSlapsCount();
        WWWManager._main.StartCoroutine(globalSlapsRequest);
    }

    /// <summary>
    /// Posts a get_slaps query for the character. The reply is expected to be "OK" followed by JSON
    /// with "hate" and "love".
    /// </summary>
    public IEnumerator UpdateGlobalSlapsCount()
    {
        WWWForm form = new WWWForm();
        form.AddField("query", "get_slaps");
        form.AddField("character_id", characterIn.id.ToString());

        WWW www = new WWW(AppConfig.url_php + "query.php", form);

        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("Error getting slaps: " + www.error);
        }
        else
        {
            Debug.Log("From get slaps: " + www.text);

            if (www.text.Contains("OK"))
            {
                string targetString = www.text.Replace("OK", string.Empty);
                JSONNode JSONresponse = JSON.Parse(targetString);

                int hateServerValue = JSONresponse["hate"].AsInt;
                int loveServerValue = JSONresponse["love"].AsInt;

                //update only if the server value is bigger than the local count
                if (hateServerValue > numGlobal_Hates)
                {
                    numGlobal_Hates = hateServerValue;
                }

                if (loveServerValue > numGlobal_Loves)
                {
                    numGlobal_Loves = loveServerValue;
                }

                UI_Manager._main.UpdateGlobalSlapsCount(true);
            }
        }
    }

    /// <summary>
    /// Called when the app quits and when it is paused. The method body is empty.
    /// </summary>
    void ResetFromApplicationBackground()
    {
    }

    void OnApplicationQuit()
    {
        ResetFromApplicationBackground();
    }

    /// <summary>
    /// Only the pause transition, with paused true, is forwarded. Resuming does nothing here.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ResetFromApplicationBackground();
        }
    }
}

/*
 * Global app singleton. In Start it loads the menu and animation JSON, reads the canvas size, and
 * creates the character and skybox hidden. It then shows a loading screen followed by the category
 * menu. A category opens an item list, and an item opens the play screen. The play screen's
 * buttons are wired to AnimationControler, and CameraControler is set up for that session. Other
 * components reach it through Instance and the getters, so Instance is null until data loads.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AppController : MonoBehaviour
{
    private GameObject worldWrap;

    private GameObject uiWrap;

    private GameObject worldCamera;

    private JSONObject localData;

    private JSONObject animationData;

    private GameObject map;

    private FirstLevelUI firstScript;

    private SecondLeveldUI secondScript;

    private HelpUI helpScript;

    private PlayUI playUIScript;

    private GameObject guideUI;

    private float screenWidth;

    private float screenHeight;

    /// <summary>
    /// Reference layout size; the Adapt methods scale by the ratio of the canvas size to this.
    /// </summary>
    private Vector2 designResolution = new Vector2(640, 1136);

    private AnimationControler animationControler;

    private CameraControler cameraControler;

    private static AppController instance;

    private readonly string LINK_URL = "https://app.adjust.com/YOUR_TRACKER_TOKEN";

    /// <summary>
    /// Kept only in memory, so the guide appears on the first play of each run.
    /// </summary>
    private bool isShowGuideUI = true;

    public static AppController Instance
    {
        get
        {
            return instance;
        }
    }

    void Start()
    {     
        // Instance is set only after data loads, so on failure it stays null and no UI is built.
        if (!InitData())
        {
            Debug.Log("Data Error!");
            return;
        }
        instance = this;

        InitUI();

        InitWorld();

        StartCoroutine(ShowLoading());
    }

    private bool InitData()
    {
        TextAsset localTxt = Resources.Load<TextAsset>("Datas/data");
        localData = new JSONObject(localTxt.ToString());
        TextAsset aniTxt = Resources.Load<TextAsset>("Datas/animation");
        animationData = new JSONObject(aniTxt.ToString());

        if (string.IsNullOrEmpty(localData.ToString()) || string.IsNullOrEmpty(animationData.ToString()))
        {
            Debug.Log("Load Data Error!!");
            return false;
        }

        return true;
    }

    private void InitUI()
    {
        uiWrap = GameObject.Find("UIWorld/UICanvas");

        // Canvas size taken from the Level1 rect; used for slide offsets and adaptive scaling.
        screenWidth = uiWrap.transform.Find("Level1").GetComponent<RectTransform>().rect.width;
        screenHeight = uiWrap.transform.Find("Level1").GetComponent<RectTransform>().rect.height;     
    }

    private void InitWorld()
    {
        worldCamera = GameObject.Find("GameWorld/WorldCamera");
        worldWrap = GameObject.Find("GameWorld/World");

        GameObject characterObj = Resources.Load<GameObject>("Character/Character");
        GameObject mapObj = Resources.Load<GameObject>("Maps/SphereSkyBox");

        map = GameObject.Instantiate(mapObj);
        map.transform.SetParent(worldWrap.transform, false);

        GameObject character = GameObject.Instantiate(characterObj);
        character.transform.SetParent(worldWrap.transform, false);
        animationControler = character.GetComponent<AnimationControler>();
        // Both stay hidden until an item is played.
        character.SetActive(false);
        map.SetActive(false);
    }

    /// <summary>
    /// Loads UI/Prefabs/&lt;name&gt; under the canvas child "Level&lt;n&gt;", keeping local layout.
    /// The slide types start one screen width or height away on one axis, keep the prefab's other
    /// coordinate, and tween to 0 over time seconds.
    /// </summary>
    private GameObject ShowUI(string name, UILevel level, ShowType type = ShowType.None, float time = 0.4f)
    {
        GameObject obj = Resources.Load<GameObject>("UI/Prefabs/" + name);

        GameObject ui = Instantiate(obj);

        ui.transform.SetParent(uiWrap.transform.Find("Level" + (int)level), false);

        switch (type)
        {
            case ShowType.None:
                break;
            case ShowType.LeftToRight:
                ui.transform.localPosition = new Vector3(-screenWidth, obj.transform.localPosition.y, 0);
                ui.transform.localScale = Vector3.one;
                ui.transform.DOLocalMoveX(0, time);
                break;
            case ShowType.RighrToLeft:
                ui.transform.localPosition = new Vector3(screenWidth, obj.transform.localPosition.y, 0);
                ui.transform.localScale = Vector3.one;
                ui.transform.DOLocalMoveX(0, time);
                break;
            case ShowType.UpToBottom:
                ui.transform.localPosition = new Vector3(obj.transform.localPosition.x, screenHeight, 0);
                ui.transform.localScale = Vector3.one;
                ui.transform.DOLocalMoveY(0, time).SetEase(Ease.Linear);
                break;
        }

        return ui;
    }


    private IEnumerator ShowLoading()
    {
        GameObject loadingUI = ShowUI("LoadingUI", UILevel.Level1, ShowType.None, 0.4f);
        // The integer overload excludes its upper bound, so this always waits 1 second.
        int time = UnityEngine.Random.Range(1, 2);
        yield return new WaitForSeconds(time);
        Begin();
        Destroy(loadingUI);
    }

    private void Begin()
    {
        Debug.Log("App Begin");
        GameObject ui = ShowUI("FirstLevelUI", UILevel.Level1);
        firstScript = ui.GetComponent<FirstLevelUI>();
        firstScript.btnCallback = (int i) =>
        {
            // Menu buttons report 1 to 4; the data keys are 0-based.
            OnFirstUIBtnCallBack(i-1);
        };

        firstScript.btnHelpCallback = () =>
        {
            // Help opens only when no list or help panel is already shown.
            if (secondScript == null && helpScript == null)
            { 
                GameObject helpUI = ShowUI("HelpUI", UILevel.Level1, ShowType.RighrToLeft, 0.2f);
                helpScript = helpUI.GetComponent<HelpUI>();

                helpScript.btnStoreCallback = OnBtnLink2Store;
            }
        };
    }

    private void OnBtnLink2Store()
    {
        Debug.Log("Click btnLink2StoreClick!");
        Application.OpenURL(LINK_URL);
    }

    private void OnFirstUIBtnCallBack(int index)
    {
        Debug.Log("ClickBtn:" + index);
        // Prevents opening a second list while one or the help panel is shown.
        if (secondScript == null && helpScript == null)
        {
            GameObject ui = ShowUI("SeconeLevelUI", UILevel.Level2, ShowType.RighrToLeft, 0.4f);
            secondScript = ui.GetComponent<SecondLeveldUI>();

            Debug.Log("list[0]= " + localData.keys[0]);
            // Each top-level key of the data JSON is a category; its "detail" array holds items
            // with title, level, iconId and animition.
            string title = localData.keys[index];

            secondScript.Initialize(title, () =>
            {
                OnSecondUICloseCallBack();
            });

            for (int i = 0; i < localData[title]["detail"].Count; i++)
            {
                secondScript.AddItem(localData[title]["detail"][i]["title"].str, (int)localData[title]["detail"][i]["level"].n,
                (int)localData[title]["detail"][i]["iconId"].n, (int num) =>
                {
                    // Captures the category index; num is the item index supplied by the list.
                    OnSecondUIBtnCallBack(index, num);
                });
            }
        }
    }

    private void OnSecondUIBtnCallBack(int categoryIndex,int itemIndex)
    {
        Debug.Log("Choose:" + categoryIndex + "," + itemIndex);
        string title = localData.keys[categoryIndex];

        int clipId = (int)localData[title]["detail"][itemIndex]["animition"].n;

        int clipCounts = animationControler.GetClipsCount();

        // Clamps an id beyond the clip count: for example, 7 with 5 clips becomes 5.
        if(clipId > clipCounts)
        {
            clipId = clipCounts;
        }

        // The menus are hidden rather than destroyed so that Back can restore them.
        firstScript.gameObject.SetActive(false);
        secondScript.gameObject.SetActive(false);

        GameObject ui = ShowUI("PlayUI", UILevel.Level3, ShowType.None, 0.4f);

        playUIScript = ui.GetComponent<PlayUI>();

        playUIScript.SetTitle(localData[title]["detail"][itemIndex]["title"].str);

        // Back removes the play screen, hides the character and skybox, restores the menus,
        // rewinds the clip and removes any guide.
        playUIScript.backCallback = () =>
        {
            Destroy(ui);
            animationControler.gameObject.SetActive(false);
            map.SetActive(false);
            firstScript.gameObject.SetActive(true);
            secondScript.gameObject.SetActive(true);
            animationControler.Stop();

            if (guideUI != null)
                Destroy(guideUI);
        };

        playUIScript.replayCallback = () =>
        {
            animationControler.PlayInNormal(clipId);
        };

        playUIScript.changeFastCallback = (bool b) =>
        {
            if (b)
                animationControler.SetAnimationFast(true);
            else
                animationControler.SetAnimationFast(false);
        };

        playUIScript.playOrPauseCallback=(bool b)=>
        {
            if (!b)
                animationControler.Pause();
            else
                animationControler.Continue();
        };

        if (cameraControler == null)
        {
            // The camera component is added once; every play re-runs Initialize to reset target,
            // position and zoom.
            cameraControler = worldCamera.AddComponent<CameraControler>();
            cameraControler.Initialize();
        }
        else
        {
            cameraControler.Initialize();
        }

        // First play: start the clip, then pause it so the guide appears over frame 0. Tapping the
        // guide removes it and continues. PlayInNormal must come before Pause because Pause reads
        // the current clip.
        if (GetSignForFirstPlay())
        {
            guideUI = ShowUI("GuideUI", UILevel.Level3, ShowType.None, 0.4f);

            guideUI.GetComponent<Button>().onClick.AddListener(()=> 
            {
                Destroy(guideUI);
                animationControler.Continue();
            });

            // The character must be active before its Animation plays.
            animationControler.gameObject.SetActive(true);
            map.SetActive(true);


            animationControler.PlayInNormal(clipId);

            animationControler.Pause();

            SetSignForFirstPlay();
        }
        else
        {
            animationControler.gameObject.SetActive(true);
            map.SetActive(true);

            animationControler.PlayInNormal(clipId);
        }
             
    }

    private void OnSecondUICloseCallBack()
    {
        Debug.Log("SecondUI close!");

        // Slides the list off to the right, then closes it and clears the reference so menus, help
        // and Escape work again.
        secondScript.gameObject.transform.DOLocalMoveX(screenWidth, 0.4f).OnComplete(() =>
        {
            if(secondScript!=null)
            {
                secondScript.CloseUI();
                secondScript = null;
            }
        } );
    }

    private void SetSignForFirstPlay()
    {
        isShowGuideUI = false;
    }

    private bool GetSignForFirstPlay()
    {
        return isShowGuideUI;
    }

    /// <summary>
    /// Each call creates a new TweenUI; the callback runs when its tween completes.
    /// </summary>
    public void ShowActionStepUI(int stepId,Action callback)
    {
        GameObject ui = ShowUI("TweenUI", UILevel.Level2, ShowType.None, 0.4f);

        ui.GetComponent<TweenUI>().tweenCompleCallback = callback;

        ui.GetComponent<TweenUI>().ShowStep(stepId);
    }

    public void ShowReplayUI(Action callback)
    {
        GameObject ui = ShowUI("TweenUI", UILevel.Level2, ShowType.None, 0.4f);

        ui.GetComponent<TweenUI>().tweenCompleCallback = callback;

        ui.GetComponent<TweenUI>().ShowReplay();
    }

    /// <summary>
    /// Scales anchored position by the canvas-to-design ratio. For example, x 100 with width 720
    /// against 640 gives 112.5.
    /// </summary>
    public void AdaptScreenPosion(RectTransform rectTransform)
    {
        float scrWidth = GetScreenWidth();
        float scrHeight = GetScreenHeight();

        float designHeight = GetDesignResolusion().y;
        float designWidth = GetDesignResolusion().x;

        Vector3 rectPosition = rectTransform.anchoredPosition;

        rectTransform.anchoredPosition = new Vector2((rectPosition.x * scrWidth) / designWidth, (rectPosition.y * scrHeight) / designHeight);
    }

    /// <summary>
    /// Same scaling for size. For example, height 200 with 1280 against 1136 gives about 225.4.
    /// </summary>
    public void AdaptScreenSize(RectTransform rectTransform)
    {
        float scrWidth = GetScreenWidth();
        float scrHeight = GetScreenHeight();

        float designHeight = GetDesignResolusion().y;
        float designWidth = GetDesignResolusion().x;

        Vector3 rectSize = rectTransform.sizeDelta;

        rectTransform.sizeDelta = new Vector2((rectSize.x * scrWidth) / designWidth, (rectSize.y * scrHeight) / designHeight);
    }

    #region GetFunction
    public AnimationControler GetAnimationControler()
    {
        return animationControler;
    }

    public CameraControler GetCameraControler()
    {
        return cameraControler;
    }

    /// <summary>
    /// Point the camera follows and orbits.
    /// </summary>
    public Transform GetCharacterFocusTransform()
    {
        return animationControler.focus;
    }

    public SecondLeveldUI GetSecondLevelUIScript()
    {
        return secondScript;
    }

    public HelpUI GetHelpUIScript()
    {
        return helpScript;
    }

    public PlayUI GetPlayUIScript()
    {
        return playUIScript;
    }

    public float GetScreenWidth()
    {
        return screenWidth;
    }

    public float GetScreenHeight()
    {
        return screenHeight;
    }

    public Vector2 GetDesignResolusion()
    {
        return designResolution;
    }

    public JSONObject GetAnimationData()
    {
        return animationData;
    }
    #endregion
}

/*
 * Wires a playback control panel's buttons and the Escape key to callbacks that the owning code
 * assigns, and keeps the play/pause sprite and speed label in step with two flags. isPlay and
 * isFast both start true. Play/pause clicks flip isPlay, and speed clicks flip isFast only while
 * isPlay is true. SetBtnReplayVisible and ShowPausAndChangeSpeedBtnOrNot swap which buttons are
 * shown, and every child lookup relies on the hierarchy names resolved in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayUI : MonoBehaviour
{

    public Action backCallback;
    public Action replayCallback;
    public Action<bool> changeFastCallback;
    public Action<bool> playOrPauseCallback;

    private Button btnReplay;
    private Button btnPlayOrPause;
    private Button btnChangeSpeed;

    private GameObject topObj;


    void Awake()
    {
        // An empty handler means the null check in the speed listener passes unless a caller later
        // sets this field to null.
        changeFastCallback = delegate (bool b) { };

        btnReplay = transform.Find("BtnReplay").GetComponent<Button>();
        btnPlayOrPause = transform.Find("BtnPlayOrPause").GetComponent<Button>();
        btnChangeSpeed = transform.Find("BtnChangeSpeed").GetComponent<Button>();

        topObj = transform.Find("Top").gameObject;

        btnReplay.onClick.AddListener(() =>
        {
            if (replayCallback != null)
            {
                replayCallback();
            }
        });

        transform.Find("Top/BtnBack").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (backCallback != null)
            {
                backCallback();
            }
        });



        // Does nothing while isPlay is false. With isFast true, a click sends false and labels the
        // button "Fast"; the next click sends true and labels it "Slow".
        btnChangeSpeed.onClick.AddListener(() =>
        {
            if (changeFastCallback != null && isPlay)
            {
                if (isFast)
                {
                    changeFastCallback(false);
                    btnChangeSpeed.transform.Find("Text").GetComponent<Text>().text = "Fast";
                }
                else
                {
                    changeFastCallback(true);
                    btnChangeSpeed.transform.Find("Text").GetComponent<Text>().text = "Slow";
                }
                isFast = !isFast;
            }          
        });

        // With isPlay true, the click shows the play sprite and reports false, then isPlay becomes
        // false; the next click shows the pause sprite and reports true.
        btnPlayOrPause.onClick.AddListener(() =>
        {

            if (isPlay)
            {
                SetPlay();
                if (playOrPauseCallback != null)
                {
                    playOrPauseCallback(false);
                }

            }
            else
            {
                SetPause();
                if (playOrPauseCallback != null)
                {
                    playOrPauseCallback(true);
                }
            }
            isPlay = !isPlay;
        });
    }

    /// <summary>
    /// Besides hiding the two playback buttons, this also disables their Button components, and
    /// passing false restores both.
    /// </summary>
    public void SetBtnReplayVisible(bool b)
    {
        if (b)
        {
            btnReplay.gameObject.SetActive(true);
            btnPlayOrPause.gameObject.SetActive(false);
            btnChangeSpeed.gameObject.SetActive(false);
            btnPlayOrPause.enabled = false;
            btnChangeSpeed.enabled = false;
        }
        else
        {
            btnReplay.gameObject.SetActive(false);
            btnPlayOrPause.gameObject.SetActive(true);
            btnChangeSpeed.gameObject.SetActive(true);
            btnPlayOrPause.enabled = true;
            btnChangeSpeed.enabled = true;
        }
    }

    public void ShowPlayUIOrNot(bool b)
    {
        topObj.SetActive(b);
        ShowPausAndChangeSpeedBtnOrNot(b);
    }

    /// <summary>
    /// Unlike SetBtnReplayVisible, this leaves the replay button as it is.
    /// </summary>
    public void ShowPausAndChangeSpeedBtnOrNot(bool b)
    {
        btnPlayOrPause.enabled = b;
        btnPlayOrPause.gameObject.SetActive(b);
        btnChangeSpeed.enabled = b;
        btnChangeSpeed.gameObject.SetActive(b);
    }

    /// <summary>
    /// Only the label changes here; isFast keeps its current value.
    /// </summary>
    public void SetChangeSpeedFast(bool b)
    {
        if (b)
        {
            btnChangeSpeed.transform.Find("Text").GetComponent<Text>().text = "Fast";
        }
        else
        {
            btnChangeSpeed.transform.Find("Text").GetComponent<Text>().text = "Slow";
        }
    }

    public void SetTitle(string name)
    {
        Text txtTitle = transform.Find("Top/Text").GetComponent<Text>();
        txtTitle.text = name;
    }

    /// <summary>
    /// Loads the sprite from Resources on each call and looks the button up by name again.
    /// </summary>
    void SetPause()
    {
        Image img = transform.Find("BtnPlayOrPause").GetComponent<Image>();
        Sprite sp = Resources.Load<Sprite>("UI/Textures/pause");
        img.sprite = sp;

    }

    void SetPlay()
    {
        Image img = transform.Find("BtnPlayOrPause").GetComponent<Image>();
        Sprite sp = Resources.Load<Sprite>("UI/Textures/play");
        img.sprite = sp;
    }



    private bool isPlay = true;
    private bool isFast = true;

    /// <summary>
    /// Escape runs the same backCallback as the Top/BtnBack button.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backCallback != null)
            {
                backCallback();
            }
        }
    }
}

/*
 * Main menu. Four category buttons report 1 to 4 through btnCallback, and a help button calls
 * btnHelpCallback. In Start it scales its children to the screen and starts an endless logo shine.
 * Escape quits the app only when no list or help panel is open.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FirstLevelUI : MonoBehaviour
{
    public Action<int> btnCallback;

    public Action btnHelpCallback;

    private Button btn1;

    private Button btn2;

    private Button btn3;

    private Button btn4;

    private Button btnHelp;

    void Awake()
    {
        btn1 = transform.Find("Btn1").GetComponent<Button>();
        btn2 = transform.Find("Btn2").GetComponent<Button>();
        btn3 = transform.Find("Btn3").GetComponent<Button>();
        btn4 = transform.Find("Btn4").GetComponent<Button>();

        btnHelp = transform.Find("BtnHelp").GetComponent<Button>();
    }

    void Start()
    {
        // Only children and grandchildren are scaled; deeper descendants keep design values.
        foreach (Transform tf in transform)
        {
            AppController.Instance.AdaptScreenPosion(tf.GetComponent<RectTransform>());
            AppController.Instance.AdaptScreenSize(tf.GetComponent<RectTransform>());

            foreach(Transform subTf in tf)
            {
                AppController.Instance.AdaptScreenPosion(subTf.GetComponent<RectTransform>());
                AppController.Instance.AdaptScreenSize(subTf.GetComponent<RectTransform>());
            }

        }

        btn1.onClick.AddListener(() =>
        {
            if (btnCallback != null)
            {
                btnCallback(1);
            }
        });

        btn2.onClick.AddListener(() =>
        {
            if (btnCallback != null)
            {
                btnCallback(2);
            }
        });

        btn3.onClick.AddListener(() =>
        {
            if (btnCallback != null)
            {
                btnCallback(3);
            }
        });

        btn4.onClick.AddListener(() =>
        {
            if (btnCallback != null)
            {
                btnCallback(4);
            }
        });

        btnHelp.onClick.AddListener(() =>
        {
            if (btnHelpCallback != null)
                btnHelpCallback();
        });

        LogoFlash();
    }


    private void LogoFlash()
    {
        Material maskMat = transform.Find("ImgTitle2/Mask").GetComponent<Image>().material;

        Action action = null;

        // The action refers to itself so it can restart. It tweens the mask offset to -0.3 over 3
        // s, jumps to 0.7 and repeats.
        action = () =>
        {
            maskMat.DOOffset(new Vector2(-0.3f, 0f), "_MaskTex", 3f)
            .OnComplete(() =>
            {
                maskMat.SetTextureOffset("_MaskTex", new Vector2(0.7f,0));
                if (action !=null)
                    action();
            });
        };

        action();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Instance is null if data failed to load; in that case Escape does nothing.
            if (AppController.Instance != null 
                && AppController.Instance.GetSecondLevelUIScript() == null 
                && AppController.Instance.GetHelpUIScript() == null)
            {
                Application.Quit();
            }
        }
    }
}

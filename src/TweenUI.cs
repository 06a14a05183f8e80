/*
 * Plays one-shot overlay animations with DOTween and then removes the whole overlay. ShowStep or
 * ShowReplay runs a chain of tweens whose last step destroys this GameObject and calls
 * tweenCompleCallback, letting the caller start the next animation. Update also destroys the
 * object once AppController no longer returns a play UI.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class TweenUI : MonoBehaviour {

    public Action tweenCompleCallback;

    private Transform actionStepTransform;
    private Transform replayTransform;
    private float delayTime = 0.5f;

	// Use this for initialization
	void Awake () {
        actionStepTransform = transform.Find("ActionStepUI");
        replayTransform = transform.Find("ReplayUI");

        actionStepTransform.gameObject.SetActive(false);
        replayTransform.gameObject.SetActive(false);
    }

    public void ShowStep(int step)
    {
        Sprite sp = Resources.Load<Sprite>("UI/Textures/ActionStep/"+step);
        actionStepTransform.Find("Image2").GetComponent<Image>().sprite = sp;

        actionStepTransform.gameObject.SetActive(true);
        RectTransform rectTrans = actionStepTransform.GetComponent<RectTransform>();
        Vector3 startPosition = rectTrans.localPosition;


        // Rises 117 units in 0.4 s, waits delayTime (0.5 s), then returns to the saved start
        // position in 0.4 s, about 1.3 s in all.
        rectTrans.DOLocalMoveY(rectTrans.localPosition.y + 117, 0.4f, false).SetEase(Ease.InQuint).OnComplete(()=>
       {
           rectTrans.DOLocalMoveY(startPosition.y, 0.4f, false).SetDelay(delayTime).SetEase(Ease.OutQuint).OnComplete(() =>
               {
                
                   // Unity destroys the object at the end of the frame, so the callback below
                   // still runs.
                   Destroy(gameObject);
                    //播放下一个动画
                   if (tweenCompleCallback != null)
                   {
                       tweenCompleCallback();
                   }
               });
       });
    }



    public void ShowReplay()
    {
        replayTransform.gameObject.SetActive(true);
        RectTransform rectTrans = replayTransform.GetComponent<RectTransform>();
        Vector3 startPosition = rectTrans.localPosition;

        float screenHeight = AppController.Instance.GetScreenHeight();

        // Drops a quarter of the screen height in 0.7 s, for example 300 units on a 1200-high
        // screen.
        rectTrans.DOLocalMoveY(rectTrans.localPosition.y - (screenHeight / 4), 0.7f, false).SetEase(Ease.InQuint).OnComplete(() =>
        {
            Material maskMat  = rectTrans.Find("Image").GetComponent<Image>().material;
            
            maskMat.DOOffset(new Vector2(0, 0), "_MaskTex", 0.40f).OnComplete(() =>
            {
                // After the mask offset reaches zero, it is set to (0.7, 0), where the material
                // stays while the panel slides back.
                maskMat.SetTextureOffset("_MaskTex", new Vector2(0.7f,0));

                rectTrans.DOLocalMoveY(startPosition.y, 0.4f, false).SetDelay(1).SetEase(Ease.OutQuint).OnComplete(() =>
                {
                    Destroy(gameObject);
                    if (tweenCompleCallback != null)
                    {
                        tweenCompleCallback();
                    }
                });
            });
        });
    }

    /// <summary>
    /// 防止动画展示到一半，组织乱了
    /// </summary>
    void Update()
    {
        if (AppController.Instance.GetPlayUIScript() == null)
        {
            Destroy(gameObject);
        }
    }

}

/*
 * Scales the guide overlay's children and grandchildren from design layout to screen when it
 * starts, using AppController's adapters; deeper descendants are left as they are.
 */
using UnityEngine;

public class GuideUI : MonoBehaviour {

	void Start () {
        foreach (Transform tf in transform)
        {
            AppController.Instance.AdaptScreenPosion(tf.GetComponent<RectTransform>());
            AppController.Instance.AdaptScreenSize(tf.GetComponent<RectTransform>());

            foreach (Transform subTf in tf)
            {
                AppController.Instance.AdaptScreenPosion(subTf.GetComponent<RectTransform>());
                AppController.Instance.AdaptScreenSize(subTf.GetComponent<RectTransform>());
            }
        }
    }	
}

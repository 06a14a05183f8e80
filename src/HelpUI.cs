using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Help screen with a link to the store; its back button and Escape close it by destroying it.
/// </summary>
public class HelpUI : MonoBehaviour
{
    public Action btnStoreCallback;

    private Button btnStore;
    private Button btnBack;

    void Awake()
    {
        btnStore = transform.Find("BtnStore").GetComponent<Button>();
        btnBack = transform.Find("Top/BtnBack").GetComponent<Button>();

        btnStore.onClick.AddListener(() =>
        {
            if (btnStoreCallback != null)
            {
                btnStoreCallback();
            }
        });

        btnBack.onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(gameObject);
        }
    }
}

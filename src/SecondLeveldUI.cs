/*
 * Builds a scrollable list page with a title and a back action, adding one clickable item per
 * AddItem call. Awake caches the content, back button and title, so Initialize and AddItem need
 * Awake to have run first. Start then fits the scroll view height to the screen and hooks the back
 * button to the callback given to Initialize, which Escape also calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SecondLeveldUI : MonoBehaviour
{

    private Transform content;
    private Button btnBack;
    private Text txtTitle;

    private Action btnCallback;

    void Awake()
    {
        content = gameObject.transform.Find("ScrollView/Content");
        btnBack = gameObject.transform.Find("Top/BtnBack").GetComponent<Button>();
        txtTitle = gameObject.transform.Find("Top/Title").GetComponent<Text>();
    }

    public void Initialize(string title, Action callback)
    {
        txtTitle.text = title;
        btnCallback = callback;
    }

    // Use this for initialization
    void Start()
    {
        Vector2 size = this.transform.Find("ScrollView").GetComponent<RectTransform>().sizeDelta;

        float curScreenHeight = AppController.Instance.GetScreenHeight();
        float designHeight = AppController.Instance.GetDesignResolusion().y;

        // Shrinks the height by how far the screen falls short of the design height. For example,
        // a design height of 1334 and a screen height of 1200 reduce it by 134; a taller screen
        // enlarges it instead.
        this.transform.Find("ScrollView").GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y - (designHeight - curScreenHeight));

        btnBack.onClick.AddListener(() =>
        {
            if (btnCallback != null)
            {
                btnCallback();
            }
        });

      
    }

    /// <summary>
    /// 添加元素
    /// </summary>
    public void AddItem(string title, int stars, int iconId,Action<int> action)
    {
        GameObject srcItem = Resources.Load<GameObject>("UI/Prefabs/AnimitionItem");
        GameObject item = GameObject.Instantiate(srcItem);
        item.transform.SetParent(content, false);
        item.transform.Find("TxtTitle").GetComponent<Text>().text = title;

        Sprite sp = Resources.Load<Sprite>("UI/Textures/ActionIcon/" + iconId);
        item.transform.Find("Icon").GetComponent<Image>().sprite = sp;


        //设置星星
        GameObject star1 = Resources.Load<GameObject>("UI/Prefabs/Star1");
        GameObject star2 = Resources.Load<GameObject>("UI/Prefabs/Star2");
        Transform floorStar = item.transform.Find("FloorStar");

        // Filled stars come first, then empty ones up to three. For example, stars = 2 gives two
        // Star1 and one Star2; above three, only the filled ones are added.
        for (int i = 0; i < stars; i++)
        {
            GameObject star = GameObject.Instantiate(star1);
            // Parented with its world position kept, so the local position and scale are reset
            // right after.
            star.transform.SetParent(floorStar);
            star.transform.localPosition = Vector3.zero;
            star.transform.localScale = Vector3.one;
        }

        for (int i = 0; i < 3 - stars; i++)
        {
            GameObject star = GameObject.Instantiate(star2);
            star.transform.SetParent(floorStar);
            star.transform.localPosition = Vector3.zero;
            star.transform.localScale = Vector3.one;
        }

        // The item is already parented, so this is its zero-based index among content's children.
        // The lambda captures this local, so each item reports its own index.
        int count = this.content.childCount - 1;
        item.GetComponent<Button>().onClick.AddListener(() =>
        {

            action(count);
        });

        item.transform.Find("Icon").GetComponent<Image>().SetNativeSize();
    }

    public void CloseUI()
    {
        Destroy(gameObject);
    }

	// Update is called once per frame
	void Update () {
      
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (btnCallback != null)
            {
                btnCallback();
            }
        }
    }

}

/*
 * Runs a prize wheel laid out on the border cells of a grid. A static table holds one prize group
 * per border cell. Start builds the cells clockwise and labels each one with the first prize its
 * group can still give. A draw, started by a rewarded ad or bought with gems as a batch of five,
 * rolls a prize with GetThing and hands it to the get panel. It also sets start, so Update moves a
 * highlight around the border, speeding up, slowing down and stopping on the rolled cell before
 * the get panel appears. Cell order, table order and GetThing's index must stay aligned.
 */
using BelvoTix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SuppliesData
{
    /// <summary>
    /// One list per border cell, in the order Start creates the cells; within a group, the first
    /// item the player can still receive is used.
    /// </summary>
    public List<List<SuppliesItemData>> suppliesItems;

    public int Row { get; set; }

    public int Colunm { get; set; }

    public float ScreenHeightRate { get; set; }

    public float GridSpacingRate { get; set; }

    public float TopOffset { get; set; }
}

public class SuppliesItemData
{
    public string ImageName { get; set; }

    public string Description { get; set; }

    public ThingCategory ThingCategory { get; set; }

    public int ThingCount { get; set; }

    /// <summary>
    /// For Tank entries this holds the tank ID as a boxed int.
    /// </summary>
    public object Remarks { get; set; }

    /// <summary>
    /// Share of all draws; GetThing scales it by 1000 into a running sum that is matched against a
    /// roll from 1 to 1000.
    /// </summary>
    public float Probability { get; set; }
}

public class SuppliesLuckPanel : MonoBehaviourBase
{
    /// <summary>
    /// Seconds between highlight steps at the start of a spin and again from the fifth lap on.
    /// </summary>
    const float DEFAULT_ROTATE_INTERVAL = 0.2f;

    public Text progress;

    public GameObject prefab;
    public GameObject panel;
    [NonSerialized]
    public List<GameObject> imageList = new List<GameObject>();
    /// <summary>
    /// Spin state: start enables Update, rotateTime accumulates since the last step, rotateNumber
    /// is the next cell to highlight, and length is the number of border cells.
    /// </summary>
    bool start;
    float rotateInterval = DEFAULT_ROTATE_INTERVAL;
    float rotateTime;
    int rotateNumber;
    int length;

    public GameObject loadingPanel;
    public GameObject getPanel;
    public GameObject suppliesPanel;
    public static SuppliesData suppliesData;
    public AudioClip clip;
    public Button btnAds;

    /// <summary>
    /// Fills the shared table once for the type: a 4 by 5 grid has 14 border cells, matching the 14
    /// groups. The weights add up to 1.0, which is 1000 on GetThing's scale, and the group holding
    /// the tank falls back to 30 gems once that tank is unlocked.
    /// </summary>
    static SuppliesLuckPanel()
    {
        SuppliesData data = new SuppliesData();

        data.Row = 4;

        data.Colunm = 5;

        data.ScreenHeightRate = 0.5f;

        data.GridSpacingRate = 0.15f;

        data.TopOffset = 60;

        data.suppliesItems = new List<List<SuppliesItemData>>()
        {
            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-gem", Description="宝石1个", ThingCategory = ThingCategory.Gem, ThingCount = 1, Remarks = null ,Probability = 0.05f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币28个", ThingCategory = ThingCategory.Gold, ThingCount = 28, Remarks = null ,Probability = 0.130f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-debris", Description="碎片10个", ThingCategory = ThingCategory.Shard, ThingCount = 10, Remarks = null ,Probability =0.05f}
            },
            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币48个", ThingCategory = ThingCategory.Gold, ThingCount = 48, Remarks = null ,Probability = 0.130f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币188个", ThingCategory = ThingCategory.Gold, ThingCount = 188, Remarks = null ,Probability =0.064f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-debris", Description="碎片18个", ThingCategory = ThingCategory.Shard, ThingCount = 18, Remarks = null ,Probability = 0.064f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName = "Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币588个", ThingCategory = ThingCategory.Gold, ThingCount = 588, Remarks = null ,Probability = 0.038f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-gem", Description="宝石6个", ThingCategory = ThingCategory.Gem, ThingCount = 6, Remarks = null ,Probability =  0.036f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币68个", ThingCategory = ThingCategory.Gold, ThingCount = 68, Remarks = null ,Probability = 0.130f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-debris", Description="碎片58个", ThingCategory = ThingCategory.Shard, ThingCount = 58, Remarks = null ,Probability =  0.038f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币88个", ThingCategory = ThingCategory.Gold, ThingCount = 88, Remarks = null ,Probability = 0.130f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-debris", Description="碎片288个", ThingCategory = ThingCategory.Shard, ThingCount = 288, Remarks = null ,Probability =0.006f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName = "Textures/UI/Shared/iconTank", Description="火凤凰坦克", ThingCategory = ThingCategory.Tank, ThingCount = 1, Remarks = 5 ,Probability = 0.006f},

                new SuppliesItemData(){ ImageName ="Graphics/UI/ui-icon-gem", Description="宝石30个", ThingCategory = ThingCategory.Gem, ThingCount = 30, Remarks = null ,Probability = 0.006f}
            },

            new List<SuppliesItemData>()
            {
                new SuppliesItemData(){ ImageName ="Graphics/GUI Kit/06_Store/icon_coin_01", Description="金币108个", ThingCategory = ThingCategory.Gold, ThingCount = 108, Remarks = null ,Probability = 0.128f}
            }
        };

        suppliesData = data;
    }

    private void OnEnable()
    {
        progress.text = string.Empty;

        // The ad button is shown only when a video is loaded.
        if (AdsMain.isLoadVideo)
        {
            btnAds.gameObject.SetActive(true);
        }
        else
        {
            btnAds.gameObject.SetActive(false);
        }
    }

    private void InitProbilityPanelList()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Cell size comes from a 1300-unit reference height. Half of it, 650, holds four rows and
        // three gaps of 0.15 of a row, so height = 650 / (4 + 0.6 − 0.15) ≈ 146, and width follows
        // the prefab's aspect ratio.
        int referenceHeight = 1300;

        float prefabWidth = prefab.GetComponent<RectTransform>().sizeDelta.x;

        float prefabHeight = prefab.GetComponent<RectTransform>().sizeDelta.y;

        float ratio = prefabWidth / prefabHeight;

        float height = (referenceHeight * suppliesData.ScreenHeightRate) / (suppliesData.Row + suppliesData.Row * suppliesData.GridSpacingRate - suppliesData.GridSpacingRate);

        float width = ratio * height;

        // With a column step of 1.15 × width, starting at −2.3 × width puts the middle column (j =
        // 2) at x = 0; rows sit at 1.3, 0.15, −1.0 and −2.15 times the height.
        float startX = -(width * (2 + 2 * suppliesData.GridSpacingRate));

        float startY = 2f * (height + height * suppliesData.GridSpacingRate) - height;


        int row = suppliesData.Row;

        int column = suppliesData.Colunm;

        // Border cells are all cells minus the interior: 5 × 4 − 3 × 2 = 14.
        length = (suppliesData.Colunm * suppliesData.Row) - (suppliesData.Colunm - 2) * (suppliesData.Row - 2);
     

        // The four loops walk the border clockwise: along the top row from (0,1) to (0,4), down to
        // (3,4), back to (3,0), then up to (0,0), giving 4 + 3 + 4 + 3 = 14 cells. imageList
        // follows this order, so cell k shows group k and the highlight index matches GetThing's
        // index.
        int i = 0;
        int j = 0;

        while (j + 1 < suppliesData.Colunm)
        {
            CreateObject(i, ++j, width, height, startX, startY);
        }

        while (i + 1 < suppliesData.Row)
        {
            CreateObject(++i, j, width, height, startX, startY);
        }

        while (j - 1 >= 0)
        {
            CreateObject(i, --j, width, height, startX, startY);
        }

        while (i - 1 >= 0)
        {
            CreateObject(--i, j, width, height, startX, startY);
        }
    }

    /// <summary>
    /// Next table group to use; advanced once per created cell.
    /// </summary>
    int thingIndex = 0;

    /// <summary>
    /// Instantiates one cell and shows the first item of group thingIndex the player can receive.
    /// It then places the cell at row i, column j with the computed size and step; if no item
    /// qualifies, the cell keeps the prefab's image and text.
    /// </summary>
    private void CreateObject(int i, int j, float w, float h, float startX, float startY)
    {
        UserData user = GlobalManager.getUserData();

        List<SuppliesItemData> items = suppliesData.suppliesItems[thingIndex];

        GameObject GO = GameObject.Instantiate(prefab);

        GO.transform.SetParent(this.gameObject.transform);

        LuckPanelItem luckItem = GO.GetComponent<LuckPanelItem>();

        if (items != null)
        {
            foreach (var item in items)
            {
                if (item.ThingCategory == ThingCategory.Tank)
                {
                    int tankID = (int)item.Remarks;

                    // Only an unlocked hero with this ID hides the tank; if the user has no hero
                    // with that ID, the tank is still offered.
                    UserHeroData hero = user.Heros.FirstOrDefault(a => a.IsUnLocked && a.ID == tankID);

                    if (hero == null)
                    {
                        luckItem.image.sprite =Resources.Load<Sprite> (item.ImageName);

                        luckItem.txtTitle.text = item.Description;

                        break;
                    }
                }
                else
                {
                    luckItem.image.sprite = Resources.Load<Sprite>(item.ImageName);

                    luckItem.txtTitle.text = item.Description;

                    break;
                }
            }
        }

        GO.GetComponent<RectTransform>().localPosition = new Vector3(startX + (w + w * suppliesData.GridSpacingRate) * j, startY - (h + h * suppliesData.GridSpacingRate) * i);

        GO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);

        GO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);

        // Scale is set to one after reparenting, which keeps the world transform and may have
        // altered the local scale.
        GO.transform.localScale = Vector2.one;

        imageList.Add(GO);

        thingIndex++;
    }

    // Update is called once per frame
    void Update()
    {
        // Each time rotateInterval is exceeded, one step runs, and startRotateCount counts
        // completed laps. During laps 0 and 1 the interval shrinks by 0.05 per step, reaching zero
        // after four steps; while it is zero or negative, a step runs every frame. Lap 2 keeps the
        // pace. Laps 3 and 4 grow the interval by 0.05 per step, so it turns positive only late in
        // lap 4, and from lap 5 it is reset to 0.2.
        if (start)
        {
            rotateTime += Time.deltaTime;

            if (rotateTime > rotateInterval)
            {
                if (startRotateCount >= 3 && startRotateCount <= 4)
                {
                    rotateInterval += 0.05f;
                }

                if (startRotateCount <= 1)
                {
                    rotateInterval -= 0.05f;
                }

                if (startRotateCount > 4)
                {
                    rotateInterval = DEFAULT_ROTATE_INTERVAL;
                }

                MoveHighlight(rotateNumber);

                // The spin stops only from lap 5 on, at the first step that lands on the rolled
                // cell. The counters are not reset after a stop, so a follow-up draw started by
                // RotateLuckPanel alone runs at the default pace and stops within one lap.
                if (rotateNumber == selectThingIndex && startRotateCount > 4)
                {
                    start = false;

                    // The get panel is activated 1.5 seconds after the highlight stops.
                    Invoke("DelayShowGetPanel", 1.5f);
                }

                // Wrapping past the last cell completes a lap.
                if (rotateNumber == length - 1)
                {
                    rotateNumber = 0;

                    startRotateCount++;
                }
                else
                {
                    rotateNumber++;
                }

                rotateTime = 0;

                playSoundEffect(clip);
            }
        }
    }

    private void DelayShowGetPanel()
    {
        getPanel.SetActive(true);
    }

    /// <summary>
    /// Restores the previous cell's base color and paints the current one with the highlight; cell
    /// 0's predecessor is the last border cell, length − 1.
    /// </summary>
    private void MoveHighlight(int cell)
    {
        if (cell == 0)
        {
            Discoloration(imageList[length - 1], imageList[0]);
        }
        else
        {
            Discoloration(imageList[cell - 1], imageList[cell]);
        }
    }

    public void Discoloration(GameObject image, GameObject baseImage)
    {
        image.GetComponent<LuckPanelItem>().imageBase.color = new Color(214 / 255.0f, 214 / 255.0f, 214 / 255.0f, 1);

        baseImage.GetComponent<LuckPanelItem>().imageBase.color = new Color(81 / 255.0f, 176 / 255.0f, 255 / 255.0f, 1);
    }

    public int startRotateCount;
    int selectThingIndex;

    /// <summary>
    /// Builds the same one-item-per-group list that Start displays and walks it with a running sum
    /// of Probability × 1000. The first item whose sum reaches the roll wins, and its position is
    /// returned through selectThingIndex. For example, a roll of 150 passes 50 for the first group
    /// and stops at 180, giving index 1, the 28-gold entry. If no sum reaches the roll, null is
    /// returned and the index equals the list length.
    /// </summary>
    private SuppliesItemData GetThing(float random, out int selectThingIndex)
    {
        SuppliesItemData item = null;

        UserData user = GlobalManager.getUserData();

        List<SuppliesItemData> items = new List<SuppliesItemData>();

        foreach (List<SuppliesItemData> its in suppliesData.suppliesItems)
        {
            foreach (var it in its)
            {
                if (it.ThingCategory == ThingCategory.Tank)
                {
                    int tankID = (int)it.Remarks;

                    UserHeroData hero = user.Heros.FirstOrDefault(a => a.IsUnLocked && a.ID == tankID);

                    if (hero == null)
                    {
                        items.Add(it);
                        break;
                    }
                }
                else
                {
                    items.Add(it);
                    break;
                }
            }
        }

        float sum = 0;
        selectThingIndex = 0;

        foreach (var it in items)
        {
            sum += it.Probability * 1000;

            if (random <= sum)
            {
                item = it;

                break;
            }

            selectThingIndex++;
        }

        return item;
    }

    public void ExchangeOneButtonClick()
    {
        playSoundEffect("sound-ui-opera");

        // A video tagged for supplies plays only when one is loaded; otherwise a loading tip is
        // shown.
        if (AdsMain.isLoadVideo)
        {
            AdsMain.adsCategory = ADSSceneCategory.Supplies;

            AdsMain.PlayAdvertising(AdvertisementType.视频);
        }
        else
        {
            TipsManager.Show("广告加载中·····", null);
        }
    }

    /// <summary>
    /// Starts a single draw: resets the lap and cell counters, shows the loading panel, and sets
    /// getCount to 1 so the get panel ends the batch after one result, then rolls.
    /// </summary>
    public void AdsFinished()
    {
        start = true;

        startRotateCount = 0;

        rotateNumber = 0;

        loadingPanel.SetActive(true);

        SuppliesGetPanel getPanelCanvas = getPanel.GetComponent<SuppliesGetPanel>();

        getPanelCanvas.getCount = 1;


        RotateLuckPanel();
    }

    /// <summary>
    /// Rolls 1 to 1000 inclusive, since the int Range upper bound is exclusive. It stores the prize
    /// on the get panel and its cell index in selectThingIndex, then restarts the spin from the
    /// current counters with every cell back to grey.
    /// </summary>
    public void RotateLuckPanel()
    {
        int v = UnityEngine.Random.Range(1, 1001);

        SuppliesItemData item = GetThing(v, out selectThingIndex);

        SuppliesGetPanel getPanelCanvas = getPanel.GetComponent<SuppliesGetPanel>();

        getPanelCanvas.thing = item;

        start = true;

        RecoveDefaultState();
    }

    public void RecoveDefaultState()
    {
        foreach (GameObject obj in imageList)
        {
            obj.GetComponent<LuckPanelItem>().imageBase.color = new Color(214 / 255.0f, 214 / 255.0f, 214 / 255.0f, 1);
        }
    }

    /// <summary>
    /// Five draws for four gems: works like AdsFinished but with getCount 5 and a "5/5" label, and
    /// the gems are deducted after the first roll. Without enough gems, a confirm dialog offers to
    /// open the store panel with argument 2, and cancelling does nothing.
    /// </summary>
    public void ExchangeFiveButtonClick()
    {
        playSoundEffect("sound-ui-opera");

        int needGemCount = 4;

        UserData user = GlobalManager.getUserData();

        if (user.CurrencyGem >= needGemCount)
        {
            start = true;

            startRotateCount = 0;

            rotateNumber = 0;

            loadingPanel.SetActive(true);

            SuppliesGetPanel getPanelCanvas = getPanel.GetComponent<SuppliesGetPanel>();

            getPanelCanvas.getCount = 5;

            progress.text = getPanelCanvas.getCount + "/5";
            RotateLuckPanel();

            GlobalManager.AddCurrencyGem(-needGemCount);
        }
        else
        {
            string msg = GameData.getText("199");

            TipsUtils.ShowConifrmPanel(msg, () =>
            {

                var mainUiCon = FindObjectOfType<MainUIController>();

                mainUiCon.ShowStorePanel(2);

            }, () =>
            {

            }, true); ;
        }
    }

    public void CloseClick()
    {
        // Closing hides the whole supplies panel object, not only this wheel.
        suppliesPanel.gameObject.SetActive(false);

        playSoundEffect("sound-ui-opera");
    }
}

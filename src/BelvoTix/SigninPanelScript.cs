/*
 * Shows a fourteen-slot daily sign-in reward strip and grants the reward for the current slot. The
 * constructor fills items with the reward table. Start calls initUI, which builds one prefab cell
 * per slot and marks each slot as past, current or future from the user's ContinuousSigninCount.
 * Start also shows the ad button only when AdsMain.isLoadVideo is not false. Signin(mult) uses
 * that same count as an index into items and lets GetThing pick the first reward still worth
 * giving. It grants the reward through AddThing, then advances and saves the count, wrapping back
 * to zero after the fourteenth slot, and finally hides the panel.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class SigninPanel : MonoBehaviourBase
    {
        public Text txtTitle;
        /// <summary>
        /// Parent for the generated cells; initUI adds one child here for each slot that yields a
        /// reward.
        /// </summary>
        public GameObject content;
        /// <summary>
        /// Cell prefab. initUI expects it to carry SigninPanelItem, Animator and Image components,
        /// and expects the Animator to have a state named SigninItemAnimation.
        /// </summary>
        public GameObject singinPanelItemPrefab;
        public Button advButton;
        /// <summary>
        /// Reward table indexed by slot: items[k] holds the candidates for the sign-in made while
        /// ContinuousSigninCount is k (0 to 13). Candidates within a slot are listed in order of
        /// preference, and GetThing picks one of them.
        /// </summary>
        public List<List<SigninPanelItemModel>> items;
        /// <summary>
        /// The table is built in the constructor, so each instance gets its own lists. Only the
        /// last slot has two candidates: a tank whose Remarks is its hero ID, and a 10-gem entry
        /// that GetThing falls back to once that hero is unlocked.
        /// </summary>
        public SigninPanel()
        {
            items = new List<List<SigninPanelItemModel>>() {
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/GUI Kit/06_Store/icon_coin_01",
                        Description="金币20个",
                        ThingCategory= ThingCategory.Gold,
                        ThingCount=20,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-icon-debris",
                        Description="碎片5个",
                        ThingCategory= ThingCategory.Shard,
                        ThingCount=5,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/GUI Kit/06_Store/icon_coin_01",
                        Description="金币88个",
                        ThingCategory= ThingCategory.Gold,
                        ThingCount=88,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-icon-debris",
                        Description="碎片8个",
                        ThingCategory= ThingCategory.Shard,
                        ThingCount=8,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/GUI Kit/06_Store/icon_coin_01",
                        Description="金币100个",
                        ThingCategory=ThingCategory.Gold,
                        ThingCount=100,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-icon-debris",
                        Description="碎片12个",
                        ThingCategory=ThingCategory.Shard,
                        ThingCount=12,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-store-gems_1",
                        Description="宝石2个",
                        ThingCategory=ThingCategory.Gem,
                        ThingCount=2,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/GUI Kit/06_Store/icon_coin_01",
                        Description="金币200个",
                        ThingCategory=ThingCategory.Gold,
                        ThingCount=200,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-icon-debris",
                        Description="碎片20个",
                        ThingCategory=ThingCategory.Shard,
                        ThingCount=20,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/GUI Kit/06_Store/icon_coin_01",
                        Description="金币288个",
                        ThingCategory=ThingCategory.Gold,
                        ThingCount=288,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/GUI Kit/06_Store/icon_coin_01",
                        Description="金币300个",
                        ThingCategory=ThingCategory.Gold,
                        ThingCount=300,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-icon-debris",
                        Description="碎片30个",
                        ThingCategory=ThingCategory.Shard,
                        ThingCount=30,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-store-gems_1",
                        Description="宝石5个",
                        ThingCategory=ThingCategory.Gem,
                        ThingCount=5,
                    },
                },
                new List<SigninPanelItemModel>()
                {
                    new SigninPanelItemModel()
                    {
                        // Remarks must hold a boxed int, because GetThing and AddThing unbox it
                        // with (int) to get the hero ID.
                        ImageName="Textures/UI/Shared/iconTank",
                        Description="电磁坦克",
                        ThingCategory=ThingCategory.Tank,
                        ThingCount=1,
                        Remarks=4,
                    },
                    new SigninPanelItemModel()
                    {
                        ImageName="Graphics/UI/ui-store-gems_1",
                        Description="宝石10个",
                        ThingCategory=ThingCategory.Gem,
                        ThingCount=10,
                    },
                },
            };
        }

        // Start is called before the first frame update
        void Start()
        {
            initUI();
            if (AdsMain.isLoadVideo != false)
            {
                advButton.gameObject.SetActive(true);
            }
            else
            {
                advButton.gameObject.SetActive(false);
            }
        }
        void initUI()
        {
            UserData userData = GlobalManager.getUserData();
            // count is the number of slots already claimed, so cells 1..count are past and cell
            // count+1 is today's.
            int count = userData.ContinuousSigninCount;
            // i counts only slots that produce a reward, so the day label and the past/current
            // comparison follow the displayed cells rather than raw indexes. With the shown table
            // every slot yields one, because the last slot falls back to gems.
            int i = 0;
            foreach (var childItem in items)
            {
                var thing = GetThing(childItem);
                if (thing != null)
                {
                    i++;
                    var go = GameObject.Instantiate(singinPanelItemPrefab, Vector3.zero, Quaternion.identity);
                    // Passing false for worldPositionStays keeps the prefab's local layout values
                    // under content instead of converting them from world space.
                    go.transform.SetParent(content.transform, false);
                    SigninPanelItem item = go.GetComponent<SigninPanelItem>();
                    Sprite sprite = Resources.Load<Sprite>(thing.ImageName);
                    item.iconImage.sprite = sprite;
                    item.txtDay.text = "第" + i + "天";
                    item.txtDes.text = thing.Description;
                    Animator animator = go.GetComponent<Animator>();
                    // Example: with count 3, days 1–3 are dimmed to about 39% alpha and lose their
                    // Animator, day 4 plays the animation, and days 5–14 lose their Animator so
                    // only today's cell moves.
                    if (i <= count)
                    {
                        go.GetComponent<Image>().color = new Color(1, 1, 1, 0.392156863f);
                        Destroy(animator);
                    }
                    else if (i == count + 1)
                    {
                        animator.Play("SigninItemAnimation");
                    }
                    else
                    {
                        Destroy(animator);
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void BroadcastAdvertisement()
        {
            // The shared ad category is set before playback starts, so it is already in place when
            // PlayAdvertising runs.
            AdsMain.adsCategory = ADSSceneCategory.Sign;
            AdsMain.PlayAdvertising(AdvertisementType.视频);
        }
        /// <summary>
        /// mult scales the reward: at count 2 (the 88-gold slot), mult 2 grants 176 gold. The index
        /// stays within the 14 slots because the count is reset to 0 once it reaches 14, as long as
        /// the stored count starts in 0..13.
        /// </summary>
        public void Signin(int mult)
        {
            UserData userData = GlobalManager.getUserData();
            List<SigninPanelItemModel> things = items[userData.ContinuousSigninCount];
            SigninPanelItemModel thing = GetThing(things);
            if (thing != null)
            {
                AddThing(thing, mult);
            }
            else
            {
                // When no reward is found, only an error is logged; the count still advances
                // below, so the slot is used up either way.
                Debug.LogError("没有获得签到的物品!");
            }
            userData.ContinuousSigninCount += 1;
            userData.CheckinTime = GlobalManager.serverDateStr;
            // The fourteenth sign-in (count going from 13 to 14) restarts the cycle at slot 0.
            if (userData.ContinuousSigninCount >= 14)
            {
                userData.ContinuousSigninCount = 0;
            }
            // The advanced count and check-in time are saved before the panel hides.
            GlobalManager.saveUserData(userData);
            // Requires a UIPanelBase on the same GameObject.
            UIPanelBase panel = gameObject.GetComponent<UIPanelBase>();
            panel.Hide(false);
            playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// A one-item slot returns its entry without checks. With several entries it returns the
        /// first non-tank entry, or the first tank whose hero ID has no unlocked entry in Heros. It
        /// returns null for a null or empty list, or when every entry is an already-unlocked tank.
        /// Example: the last slot yields the tank while hero 4 is locked or absent, and the 10-gem
        /// entry afterwards.
        /// </summary>
        private SigninPanelItemModel GetThing(List<SigninPanelItemModel> things)
        {
            UserData userData = GlobalManager.getUserData();
            SigninPanelItemModel model = null;
            if (things != null && things.Count > 0)
            {
                if (things.Count == 1)
                {
                    model = things[0];
                }
                else
                {
                    foreach (var item in things)
                    {
                        if (item.ThingCategory == ThingCategory.Tank)
                        {
                            int tankID = (int)item.Remarks;
                            UserHeroData heroData = userData.Heros.FirstOrDefault(a => a.IsUnLocked == true && a.ID == tankID);
                            if (heroData == null)
                            {
                                model = item;
                                break;
                            }
                        }
                        else
                        {
                            model = item;
                            break;
                        }
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// Grants ThingCount × mult gold, gems or shards through GlobalManager and shows a tip with
        /// the amount. Categories not handled in the switch grant nothing.
        /// </summary>
        void AddThing(SigninPanelItemModel thing, int mult)
        {
            switch (thing.ThingCategory)
            {
                case ThingCategory.Gold:
                    GlobalManager.AddGold(thing.ThingCount * mult);
                    TipsManager.Show("获得" + (thing.ThingCount * mult) + "金币");
                    break;
                case ThingCategory.Gem:
                    GlobalManager.AddCurrencyGem(thing.ThingCount * mult);
                    TipsManager.Show("获得" + (thing.ThingCount * mult) + "宝石");
                    break;
                case ThingCategory.Shard:
                    GlobalManager.AddShareCount(thing.ThingCount * mult);
                    TipsManager.Show("获得" + (thing.ThingCount * mult) + "碎片");
                    break;
                // A tank that is already unlocked is converted to 10 × mult gems. Otherwise the
                // hero entry with that ID is marked unlocked, which requires Heros to already
                // contain that ID. This branch saves userData itself.
                case ThingCategory.Tank:
                    int tankID = (int)thing.Remarks;
                    UserData userData = GlobalManager.getUserData();
                    UserHeroData heroData = userData.Heros.FirstOrDefault(h => h.ID == tankID);
                    if (heroData != null && heroData.IsUnLocked == true)
                    {
                        GlobalManager.AddCurrencyGem(10 * mult);
                        TipsManager.Show("获得" + (10 * mult) + "宝石");
                    }
                    else
                    {
                        heroData.IsUnLocked = true;
                        TipsManager.Show("获得电磁坦克");
                    }
                    GlobalManager.saveUserData(userData);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Plain data record for one sign-in reward candidate. Remarks is an untyped extra value; the
    /// Tank category uses it as the hero ID.
    /// </summary>
    public class SigninPanelItemModel
    {
        public SigninPanelItemModel()
        {
        }

        public string ImageName { get; set; }

        public string Description { get; set; }

        public ThingCategory ThingCategory { get; set; }

        public int ThingCount { get; set; }

        public object Remarks { get; set; }
    }
}

/*
 * Runs a capturable map point whose owner earns team resources and heals its own tanks. While it
 * is owned, the master client adds 1 to the owning team's room property every 2 seconds, capped at
 * 100. Each client tracks the tanks it owns inside the trigger; those of another camp become
 * occupiers, and one that stays 2 seconds captures the point through OccupiedRPC, sent locally and
 * over the network. A capture switches camp, material, UI label colour and tip, then starts 10
 * seconds of protection during which no capture happens. Tanks of the owning camp inside get 15
 * life roughly every 3 seconds.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RangerNet;
using BelvoTix;

public class ResourcePoint : RangerMonoBehaviour
{
    /// <summary>
    /// Selects the UI label and tip text in ChangeTextColor and ShowOccupiedInfo; only 1, 2 and 3
    /// have cases.
    /// </summary>
    public int ID;
    /// <summary>
    /// Camp.No means unowned: AddResource credits nobody.
    /// </summary>
    public Camp camp;

    private const int RESOURCES_MAX = 100;
    /// <summary>
    /// Serves both as the resource tick period and as the time an occupier must stay to capture.
    /// </summary>
    private const float PROCESS_TIME = 2f;
    private const float PROTECTION_TIME = 10f;
    private TeamUIController tuc;
    private float processInterval = 1f;
    /// <summary>
    /// Time of the last capture check, also the reference point for the protection timeout.
    /// </summary>
    private float timeCache;
    //是否是占领保护
    private bool isProtection;
    /// <summary>
    /// Tanks owned by this client from another camp, at most one entry per tank.
    /// </summary>
    public List<Occupier> occupiers = new List<Occupier>();
    public Material redMaterial;
    public Material blueMaterial;
    private float repairInterval = 3f;
    private float repairTimeCache;
    /// <summary>
    /// Tanks owned by this client inside the trigger, of any camp, used for repair.
    /// </summary>
    private List<Tank> allInTanks = new List<Tank>();

    void Start()
    {
        tuc = GameObject.Find("UI").GetComponent<TeamUIController>();
        // First call runs at once, then every PROCESS_TIME seconds.
        InvokeRepeating("AddResource", 0f, PROCESS_TIME);
    }

    private void AddResource()
    {
        // Only the master writes the counters, so each tick is counted once across clients.
        if (RangerNetwork.IsMasterClient && RangerNetwork.room != null && camp != Camp.No)
        {
            Hashtable ht = RangerNetwork.room.CustomProperties;
            if (camp == Camp.Red)
            {
                int res = (int)ht["TeamRed"];
                res += 1;
                // For example, 100 plus 1 gives 101, which is clamped back to 100.
                if (res > RESOURCES_MAX)
                {
                    res = RESOURCES_MAX;
                }
                ht["TeamRed"] = res;
                RangerNetwork.room.SetCustomProperties(ht,null,false);
            }
            else
            {
                // Any owned camp other than Red credits TeamBlue.
                int res = (int)ht["TeamBlue"];
                res += 1;
                if (res > RESOURCES_MAX)
                {
                    res = RESOURCES_MAX;
                }
                ht["TeamBlue"] = res;
                RangerNetwork.room.SetCustomProperties(ht,null,false);
            }
        }

    }

    void Update()
    {
        ResourcePointHandel();
        RepairTank();
    }

    private void RepairTank()
    {
        // For example, last repair at 6.9 and now 10.0 gives 3.1 > 3, so the tanks heal; the timer
        // resets even when no tank is inside.
        if (Time.time - repairTimeCache > repairInterval)
        {
            foreach(var it in allInTanks)
            {
                // Heals only tanks this client owns and that belong to the point's current camp.
                if (it != null && it.rangerView != null && it.rangerView.isMine && it.Camp == camp)
                {
                    it.AddLife(15);
                }
            }
            repairTimeCache = Time.time;
        }
    }

    private void ResourcePointHandel()
    {
        //如果正在调转，那么时间过了后取消保护
        if (isProtection)
        {
            if (Time.time - timeCache >= PROTECTION_TIME)
            {
                isProtection = false;
                foreach (var oc in occupiers)
                {
                    // Restarts every occupier's hold time, so the 2-second capture counts from the
                    // end of protection, not from entry.
                    oc.ProcessTime = Time.time;
                    // The progress bar is shown only for a "Tank"-tagged enemy occupier;
                    // "Enemy"-tagged units capture without it.
                    if(oc.Tank != null && oc.Tank.tag == "Tank" && oc.Tank.Camp != camp)
                    {
                        var opb = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
                        opb.StartProcess(PROCESS_TIME, this);
                    }
                }
                timeCache = Time.time;
            }
        }
        else
        {
            // Capture is checked once a second, not every frame: a tank entering at t = 5 becomes
            // eligible at 7 but captures at the first check at or after that, up to about 1 second
            // later.
            if (Time.time - timeCache > processInterval)
            {
                foreach (var oc in occupiers)
                {
                    // The first qualifying occupier captures and the loop breaks, so one capture
                    // happens per check.
                    if (Time.time - oc.ProcessTime >= PROCESS_TIME && oc.Tank != null && oc.Tank.Camp != camp)
                    {
                        // Applied here directly, then sent with the Othter target so other clients
                        // run the same handler.
                        OccupiedRPC(new object[] { oc.Tank.Camp });
                        this.rangerView.RPC("OccupiedRPC", CustomTarget.Othter, new object[] { oc.Tank.Camp });
                        break;
                    }
                }
                timeCache = Time.time;
            }
        }
        
    }

    [RunRPC]
    public void OccupiedRPC(object[] param)
    {
        // The new owner, passed by the capturing side.
        Camp newCamp = (Camp)param[0];
        // The new camp also changes which team AddResource credits and which tanks RepairTank
        // heals.
        camp = newCamp;
        isProtection = true;
        SetMaterial(camp);
        OccupationProcessBar opb = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
        opb.StopProcess(this);
        ShowOccupiedInfo(newCamp);
        ChangeTextColor(newCamp);
    }

    void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.tag == "Tank" || collider.gameObject.tag == "Enemy")
        {
            Tank tankModel = collider.gameObject.GetComponent<Tank>();
            // Each client handles only its own tanks, so occupiers and allInTanks stay per client.
            if (tankModel != null && tankModel.rangerView.isMine)
            {
                if (tankModel != null && tankModel.Camp != camp)
                {
                    // Guards against adding the same tank twice if the trigger fires again.
                    var occupier = occupiers.FirstOrDefault(a => a.Tank == tankModel);
                    if (occupier == null)
                    {
                        occupiers.Add(new Occupier { Tank = tankModel, ProcessTime = Time.time});
                    }
                    // During protection the bar is not started here; ResourcePointHandel starts it
                    // when protection ends.
                    if (tankModel.tag == "Tank" && !isProtection)
                    {
                        var opb = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
                        opb.StartProcess(PROCESS_TIME, this);
                    }
                }

                //将目标重置
                if (collider.gameObject.tag == "Enemy")
                {
                    // An enemy that has arrived drops its resource-point target.
                    var enemyModel = collider.gameObject.GetComponent<Enemy>();
                    if (enemyModel != null && enemyModel.resourcePointTarget != null)
                    {
                        enemyModel.resourcePointTarget = null;
                    }
                }


                var oldTank = allInTanks.FirstOrDefault(a => a == tankModel);
                if (oldTank == null)
                {
                    allInTanks.Add(tankModel);
                }

            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag == "Tank" || collider.gameObject.tag == "Enemy")
        {
            Tank tankModel = collider.gameObject.GetComponent<Tank>();
            if (tankModel != null && tankModel.rangerView.isMine)
            {
                // Removing the tank also stops any capture it had in progress.
                int index = occupiers.FindIndex(a => a.Tank == tankModel);
                if (index >= 0)
                {
                    occupiers.RemoveAt(index);
                }
                if(tankModel.tag == "Tank")
                {
                    var opb = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
                    opb.StopProcess(this);
                }

                int index2 = allInTanks.FindIndex(a => a == tankModel);
                if(index2 >= 0)
                {
                    allInTanks.RemoveAt(index2);
                }
                    
            }
        }
    }

    /// <summary>
    /// Any camp that is not Red, including No, gets the blue material.
    /// </summary>
    private void SetMaterial(Camp camp)
    {
        if (camp == Camp.Red)
        {
            transform.GetComponent<Renderer>().material = redMaterial;
        }
        else
        {
            transform.GetComponent<Renderer>().material = blueMaterial;
        }
    }

    private void ChangeTextColor(Camp camp)
    {
        // IDs other than 1–3, or Camp.No, leave the label colours unchanged.
        switch(ID)
        {
            case 1:
                if(camp == Camp.Red)
                {
                    tuc.labFactory.color = Color.red;
                }
                else if(camp == Camp.Blue)
                {
                    tuc.labFactory.color = Color.blue;
                }
                break;
            case 2:
                if (camp == Camp.Red)
                {
                    tuc.labWell.color = Color.red;
                }
                else if (camp == Camp.Blue)
                {
                    tuc.labWell.color = Color.blue;
                }
                break;
            case 3:
                if (camp == Camp.Red)
                {
                    tuc.labWaterTower.color = Color.red;
                }
                else if (camp == Camp.Blue)
                {
                    tuc.labWaterTower.color = Color.blue;
                }
                break;
        }
    }

    private void ShowOccupiedInfo(Camp camp)
    {
        // Both stay empty when the camp is neither Red nor Blue or the ID is outside 1–3.
        string point = string.Empty;
        string color = string.Empty;
        if (camp == Camp.Red)
        {
            // The camp text from the text table is wrapped in a rich-text colour tag and fills the
            // first format item of the point's message.
            color = "<color=#FF0000B0>" + GameData.getText("120") + "</color>";
        }
        else if (camp == Camp.Blue)
        {
            color = "<color=#000CFFB0>" + GameData.getText("121") + "</color>";
        }

        switch(ID)
        {
            case 1:
                point = string.Format(GameData.getText("133"), color);
                break;
            case 2:
                point = string.Format(GameData.getText("134"), color);
                break;
            case 3:
                point = string.Format(GameData.getText("135"), color);
                break;
        }
        TipsUtils.ShowTips(point);
    }
}

/// <summary>
/// Pairs an occupying tank with the time its capture hold started.
/// </summary>
public class Occupier
{
    public Tank Tank { get; set; }
    /// <summary>
    /// Set on entry and reset when protection ends; compared against PROCESS_TIME.
    /// </summary>
    public float ProcessTime { get; set; }
}

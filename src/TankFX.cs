/*
 * Lists the effect kinds a tank can show, and TankFX maps each kind to an effect object assigned
 * in the Inspector, then starts or stops its ParticleSystem. ShowFX and HideFX both resolve the
 * object through getFxObj. Kinds with no mapping, such as Foot, or with an unassigned object, only
 * log a warning.
 */
using UnityEngine;

public enum FX
{
    Foot,
    Shield,
    Violent,
    Heal,
    FireSuppression,
    Position,
    ItemPick,
    HitIce,
    SonicStrike,
    OverlaodArc,
    PowerUp,
}

/// <summary>
/// 坦克特效挂载脚本，通过对应枚举值进行显示特效
/// </summary>
public class TankFX : MonoBehaviour
{ 
    // 拾取道具特效
    public GameObject itemPickFX;

    // 命中冰冻特效
    public GameObject hitIceFX;

    // 定位特效
    public GameObject positionedFX;

    // 护盾
    public GameObject shieldFX;

    // 炮塔光效（治疗光效）
    public GameObject healFX;

    // 压制射击特效
    public GameObject fireSuppressionFX;

    // 音波打击特效
    public GameObject sonicStrikeFX;

    // 狂暴
    public GameObject violentFX;

    // 超负荷
    public GameObject overloadArcFX;

    // 弹舱特效
    public GameObject powerUpFX;
    

    /// <summary>
    /// 显示特效
    /// </summary>
    public void ShowFX(FX fx)
    {
        GameObject fxObj = getFxObj(fx);
        if (fxObj != null)
        {
            playParticleSystem(fxObj);
        }
        else
        {
            Debug.LogWarning(fx + " is not found");
        }
    }

    /// <summary>
    /// 隐藏特效
    /// </summary>
    public void HideFX(FX fx)
    {
        GameObject fxObj = getFxObj(fx);
        if (fxObj != null)
        {
            stopParticleSystem(fxObj);
        }
        else
        {
            Debug.LogWarning(fx + " is not found");
        }
    }

    /// <summary>
    /// 获得特效GameObject
    /// </summary>
    private GameObject getFxObj(FX fx)
    {
        GameObject fxObj;
        // Foot has no case and falls to default, so it always resolves to null.
        switch (fx)
        {
            case FX.Heal:
                fxObj = healFX;
                break;
            case FX.HitIce:
                fxObj = hitIceFX;
                break;
            case FX.Shield:
                fxObj = shieldFX;
                break;
            case FX.ItemPick:
                fxObj = itemPickFX;
                break;
            case FX.FireSuppression:
                fxObj = fireSuppressionFX;
                break;
            case FX.SonicStrike:
                fxObj = sonicStrikeFX;
                break;
            case FX.Violent:
                fxObj = violentFX;
                break;
            case FX.Position:
                fxObj = positionedFX;
                break;
            case FX.OverlaodArc:
                fxObj = overloadArcFX;
                break;
            case FX.PowerUp:
                fxObj = powerUpFX;
                break;
            default:
                fxObj = null;
                break;
        }

        return fxObj;
    }

    /// <summary>
    /// 播放指定特效
    /// </summary>
    private void playParticleSystem(GameObject fxObj)
    {
        if (fxObj != null)
        {
            // The object is activated before Play so its particle system can run; the object must
            // carry a ParticleSystem, or GetComponent returns null and Play throws.
            fxObj.SetActive(true);
            fxObj.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            Debug.LogWarning("FX object is NULL");
        }
    }

    /// <summary>
    /// 停止特效
    /// </summary>
    private void stopParticleSystem(GameObject fxObj)
    {
        if (fxObj != null)
        {
            // The object is deactivated and then stopped with children included, so any nested
            // particle systems stop as well.
            fxObj.SetActive(false);
            fxObj.GetComponent<ParticleSystem>().Stop(true);
        }
        else
        {
            Debug.LogWarning("FX object NULL");
        }
    }
}

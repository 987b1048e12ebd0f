/*
 * On the owning client, after a 5 second delay, it scatters six mines at random points within 8
 * units of this object on the horizontal plane. Each mine is created as a network scene object.
 */
using System;
using BelvoTix;
using RangerNet;
using UnityEngine;

/// <summary>
/// 地雷放置
/// </summary>
public class MinePlace : RangerMonoBehaviour
{
    /// <summary>
    /// 生成地雷数量
    /// </summary>
    public const int SPAW_MINE_CONT = 6;
    /// <summary>
    /// 生成地雷范围
    /// </summary>
    public const float SPAW_RANGE = 8;

    public GameObject minePrefab;

    // Use this for initialization
    private void Start()
    {
        if (rangerView != null && rangerView.isMine)
        {
            this.Invoke("SpawMines", 5);
        }
    }

    /// <summary>
    /// 初始化地雷
    /// </summary>
    private void SpawMines()
    {
        for (int i = 0; i < SPAW_MINE_CONT; i++)
        {
            // insideUnitCircle scaled by 8 gives a 2D offset of length up to 8, mapped onto X and
            // Z so the height stays unchanged.
            Vector2 offset = UnityEngine.Random.insideUnitCircle * SPAW_RANGE;
            Vector3 spawPos = this.transform.position + new Vector3(offset.x, 0, offset.y);
            RangerNetwork.InstantiateSceneObject(minePrefab.name, spawPos);
        }
    }
}

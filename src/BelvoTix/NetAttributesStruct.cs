using System.Runtime.InteropServices;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// NET Attributes结构.用于服务器同步某些结构体.
    /// </summary>
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct NetAttributesStruct
    {
        /// <summary>
        /// 护甲.
        /// </summary>
        public int Armor { get; set; }

        /// <summary>
        /// 闪避几率.
        /// </summary>
        public float DodgeChance { get; set; }

    }
}

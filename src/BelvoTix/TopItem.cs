namespace BelvoTix
{
    using RangerNet;
    using UnityEngine;

    /// <summary>
    /// 玩家统计排名实体类.
    /// </summary>
    public class TopItem
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the sort.
        /// </summary>
        /// <value>The sort.</value>
        public int Sort { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the kill count.
        /// </summary>
        /// <value>The kill count.</value>
        public int KillCount { get; set; }

        /// <summary>
        /// Gets or sets the dead count.
        /// </summary>
        /// <value>The dead count.</value>
        public int DeadCount { get; set; }

        /// <summary>
        /// Gets or sets the score.
        /// </summary>
        /// <value>The score.</value>
        public int Score { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mine.
        /// </summary>
        /// <value><c>true</c> if this instance is mine; otherwise, <c>false</c>.</value>
        public bool IsMine { get; set; }

        /// <summary>
        /// Gets or sets the camp.
        /// </summary>
        /// <value>The camp.</value>
        public Camp Camp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is MVP.
        /// </summary>
        /// <value><c>true</c> if this instance is MVP; otherwise, <c>false</c>.</value>
        public bool IsMVP { get; set; }

        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        /// <value>The object.</value>
        public GameObject obj { get; set; }
    }
}

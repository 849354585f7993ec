using System;

namespace Elvevo.Cloud.Entity
{
    /// <summary>
    /// Type holds 0 for a carousel item or 1 for an advertisement; no other value is checked here.
    /// </summary>
    public class BatchWareEntity
    {
        /// <summary>
        /// 说明：名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 说明：类型 0、轮播 1、广告
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 说明：轮播时间
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// 说明：内容
        /// </summary>
        public string Context { get; set; }
    }
}

namespace Elvevo.Cloud.Entity
{
    /// <summary>
    /// Receive holds the recipient; none of the three values is checked here.
    /// </summary>
    public class MailEntity
    {
        /// <summary>
        /// 说明：标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 说明：内容
        /// </summary>
        public string Context { get; set; }
        /// <summary>
        /// 说明：收件人
        /// </summary>
        public string Receive { get; set; }
    }
}

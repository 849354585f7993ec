/*
 * Holds one notification record as a plain property bag with the same layout as the note entity.
 * Each public property reads and writes its own private field, with no checks or defaults. The
 * nine stored properties carry the notice, company, organization and creator ids, a title, body
 * text, a deletion flag and two times. The ten ExtenKey strings are NotMapped, so a mapper that
 * honors that attribute leaves them out of storage.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
namespace Elvevo.Cloud.Entity.Models
{
	/// <summary>
	/// MC_Notify实体类
	/// </summary>
	public  class MC_Notify
	{


        #region Model

        /// <summary>
        /// Until assigned, the four ids are Guid.Empty, the flag is false, both times are
        /// DateTime.MinValue and every string is null.
        /// </summary>
        private Guid _notifyId;

        private Guid _companyId;
        private Guid _organizaId;
        private Guid _createuserId;
        private string _title;
        private string _context;
        private bool _isdelete;
        private DateTime _createTime;
        private DateTime _updateTime;
        private string _ExtenKey1;
        private string _ExtenKey2;
        private string _ExtenKey3;
        private string _ExtenKey4;
        private string _ExtenKey5;
        private string _ExtenKey6;
        private string _ExtenKey7;
        private string _ExtenKey8;
        private string _ExtenKey9;
        private string _ExtenKey10;

        /// <summary>
		/// 通知Id
		/// </summary>		
		public Guid NotifyId
        {
            get{ return _notifyId; }
            set {  _notifyId=value; }
        }
        /// <summary>
        /// 公司/机构Id
        /// </summary>
        public Guid CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }
		/// <summary>
		/// 部门Id
		/// </summary>		
		public Guid OrganizaId
        {
            // Stored independently of CompanyId; nothing here checks that the two ids belong
            // together.
            get { return _organizaId; }
            set { _organizaId = value; }
        }
        /// <summary>
        /// 创建人ID
        /// </summary>
        public Guid CreateUserId
        {
            get { return _createuserId; }
            // A plain settable value, so it can be overwritten after creation like any other
            // property.
            set { _createuserId = value; }
        }
		/// <summary>
		/// 标题
		/// </summary>		
		public string Title
        {
            get { return _title; }
            // Title and Context are unchecked strings; either may be null or empty, and no length
            // limit applies here.
            set { _title = value; }
        }
		/// <summary>
		/// 内容
		/// </summary>		
		public string Context
        {
            get { return _context; }
            set { _context = value; }
        }
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete
        {
            get { return _isdelete; }
            // Changing the flag touches only this field; nothing in the class hides a notice whose
            // flag is true.
            set { _isdelete = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            // Not refreshed by the other setters, so code that edits a notice must assign it, and
            // CreateTime must be assigned on creation.
            set { _updateTime = value; }
        }


        /// <summary>
        /// 扩展字段1
        /// </summary>
        [NotMapped]
        public string ExtenKey1
        {
            // These ten values live only on the object; an instance rebuilt by a mapper that
            // honors NotMapped has them null.
            get { return _ExtenKey1; }
            set { _ExtenKey1 = value; }
        }
        /// <summary>
        /// 扩展字段2
        /// </summary>
        [NotMapped]
        public string ExtenKey2
        {
            get { return _ExtenKey2; }
            set { _ExtenKey2 = value; }
        }
        /// <summary>
        /// 扩展字段3
        /// </summary>
        [NotMapped]
        public string ExtenKey3
        {
            get { return _ExtenKey3; }
            set { _ExtenKey3 = value; }
        }
        /// <summary>
        /// 扩展字段4
        /// </summary>
        [NotMapped]
        public string ExtenKey4
        {
            get { return _ExtenKey4; }
            set { _ExtenKey4 = value; }
        }
        /// <summary>
        /// 扩展字段5
        /// </summary>
        [NotMapped]
        public string ExtenKey5
        {
            get { return _ExtenKey5; }
            set { _ExtenKey5 = value; }
        }
        /// <summary>
        /// 扩展字段6
        /// </summary>
        [NotMapped]
        public string ExtenKey6
        {
            get { return _ExtenKey6; }
            set { _ExtenKey6 = value; }
        }
        /// <summary>
        /// 扩展字段7
        /// </summary>
        [NotMapped]
        public string ExtenKey7
        {
            get { return _ExtenKey7; }
            set { _ExtenKey7 = value; }
        }
        /// <summary>
        /// 扩展字段8
        /// </summary>
        [NotMapped]
        public string ExtenKey8
        {
            get { return _ExtenKey8; }
            set { _ExtenKey8 = value; }
        }
        /// <summary>
        /// 扩展字段9
        /// </summary>
        [NotMapped]
        public string ExtenKey9
        {
            get { return _ExtenKey9; }
            set { _ExtenKey9 = value; }
        }
        /// <summary>
        /// 扩展字段10
        /// </summary>
        [NotMapped]
        public string ExtenKey10
        {
            // Slots carry no fixed meaning, so code that writes a slot and code that reads it must
            // agree on its content.
            get { return _ExtenKey10; }
            set { _ExtenKey10 = value; }
        }
        #endregion Model
    }

}

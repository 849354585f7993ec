/*
 * Holds one note record as a plain property bag. Each public property reads and writes its own
 * private backing field, with no validation, defaults or change tracking, so callers must fill in
 * ids and timestamps themselves. The first nine properties are stored: the ids, the text, a
 * deletion flag and two times. The ten ExtenKey strings are marked NotMapped, so a mapper that
 * honors that attribute, such as Entity Framework, leaves them out of storage.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
namespace Elvevo.Cloud.Entity.Models
{
	/// <summary>
	/// MC_Note实体类
	/// </summary>
	public  class MC_Note
	{


        #region Model

        /// <summary>
        /// Until assigned, every Guid field is Guid.Empty, the flag is false, both times are
        /// DateTime.MinValue and every string is null.
        /// </summary>
        private Guid _noteId;

        private Guid _companyId;
        private Guid _courseId;
        private Guid _chapterId; 
        private Guid _chapterWareId;
        private Guid _userId;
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
		/// 笔记Id
		/// </summary>		
		public Guid NoteId
        {
            get{ return _noteId; }
            // Accepts any Guid, Guid.Empty included; nothing here generates an id, so a new note
            // keeps Guid.Empty until a caller assigns one.
            set {  _noteId=value; }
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
        /// 课程Id
        /// </summary>
        public Guid CourseId
        {
            get { return _courseId; }
            set { _courseId = value; }
        }
		/// <summary>
		/// 章节Id
		/// </summary>		
		public Guid ChapterId
        {
            // ChapterId, ChapterWareId and CourseId are stored independently; the class does not
            // check that they belong together.
            get { return _chapterId; }
            set { _chapterId = value; }
        }
		/// <summary>
		/// 文档Id
		/// </summary>		
		public Guid ChapterWareId
        {
            get { return _chapterWareId; }
            set { _chapterWareId = value; }
        }
		/// <summary>
		/// 用户Id
		/// </summary>		
		public Guid UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
		/// <summary>
		/// 笔记内容
		/// </summary>		
		public string Context
        {
            get { return _context; }
            // Stores the string as given, null or empty included, with no trimming or length
            // check.
            set { _context = value; }
        }
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete
        {
            get { return _isdelete; }
            // Setting the flag changes only this field; nothing in the class hides or filters a
            // note whose flag is true.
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
            // Not refreshed when other properties change, so code that edits a note must set it
            // itself, just as CreateTime must be set on creation.
            set { _updateTime = value; }
        }


        /// <summary>
        /// 扩展字段1
        /// </summary>
        [NotMapped]
        public string ExtenKey1
        {
            // Values in ExtenKey1 through ExtenKey10 live only on this object; an instance rebuilt
            // by a mapper that honors NotMapped has them null.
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
            // Nothing ties a slot number to a meaning, so code that writes a slot and code that
            // reads it must agree on what it holds.
            get { return _ExtenKey10; }
            set { _ExtenKey10 = value; }
        }
        #endregion Model
    }

}

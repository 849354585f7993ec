using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elvevo.Cloud.Entity.Models
{
    #region 课程

    /// <summary>
    /// 课程
    /// </summary>
    public class MC_Course
    {
        #region 属性
        /// <summary>
        /// 课程表Id
        /// </summary>
        public Guid CourseId { get; set; }
        /// <summary>
        /// 企业Id
        /// </summary>
        public Guid CompanyId { get; set; }
        /// <summary>
        /// 机构Id
        /// </summary>
        public Guid OrganizaId { get; set; }
        /// <summary>
        /// 课程类型
        /// </summary>
        public Guid CategoryId { get; set; }
        /// <summary>
        /// 课程创建人
        /// </summary>
        public Guid CreateUserId { get; set; }
        /// <summary>
        /// 课程名称；
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 课程简介图片
        /// </summary>
        public string Pic { get; set; }
        /// <summary>
        /// 课程规定时长，单位/分钟
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// 状态值，审批用；1草稿;2待提交；3待审核4审核通过；5审核不通过；6已发布；7删除
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 学习类型， 0随到随学、1任务驱动、2混合模式
        /// </summary>
        public int StudyType { get; set; }
        /// <summary>
        /// 是否有证书0无1有
        /// </summary>
        public int Credit { get; set; }
        /// <summary>
        /// 是否允许免密  0只能密码访问 1有免密模式
        /// </summary>
        public int Password { get; set; }
        /// <summary>
        /// 完成条件，
        /// </summary>
        public int Complete { get; set; }
        /// <summary>
        /// 限制类型0无1有2时间
        /// </summary>
        public int LimitType { get; set; }
        /// <summary>
        /// 限制截止时间
        /// </summary>
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// 限制截止人数
        /// </summary>
        public int EndNum { get; set; }
        /// <summary>
        /// 课程介绍
        /// </summary>
        public string Introduce { get; set; }
        /// <summary>
        /// 课程公告
        /// </summary>
        public string Notice { get; set; }
        /// <summary>
        /// 适用目标
        /// </summary>
        public string Target { get; set; }
        /// <summary>
        /// 是否顺序学习0无1有
        /// </summary>
        public bool IsSequence { get; set; }
        /// <summary>
        /// 是否删除0未删除1删除
        /// </summary>
        public bool IsDelete { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime { get; set; }
        /// <summary>
        /// 扩展字段1
        /// </summary>
        [NotMapped]
        public string ExtenKey1 { get; set; }
        /// <summary>
        /// 扩展字段2
        /// </summary>
        [NotMapped]
        public string ExtenKey2 { get; set; }
        /// <summary>
        /// 扩展字段3
        /// </summary>
        [NotMapped]
        public string ExtenKey3 { get; set; }
        /// <summary>
        /// 扩展字段4
        /// </summary>
        [NotMapped]
        public string ExtenKey4 { get; set; }
        /// <summary>
        /// 扩展字段5
        /// </summary>
        [NotMapped]
        public string ExtenKey5 { get; set; }
        /// <summary>
        /// 扩展字段6
        /// </summary>
        [NotMapped]
        public string ExtenKey6 { get; set; }
        /// <summary>
        /// 扩展字段7
        /// </summary>
        [NotMapped]
        public string ExtenKey7 { get; set; }
        /// <summary>
        /// 扩展字段8
        /// </summary>
        [NotMapped]
        public string ExtenKey8 { get; set; }
        /// <summary>
        /// 扩展字段9
        /// </summary>
        [NotMapped]
        public string ExtenKey9 { get; set; }
        /// <summary>
        /// 扩展字段10
        /// </summary>
        [NotMapped]
        public string ExtenKey10 { get; set; }
        #endregion
    }

    #endregion
}

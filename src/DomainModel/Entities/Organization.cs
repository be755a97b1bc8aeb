/*
 * Defines the organisation entities: a department tree, the authorities users are granted,
 * positions and user profiles. Authority refers to an article category and a department through
 * two nullable ids, and the repositories attach the matching objects on read. UserProfile links to
 * its department, to the articles it posted by user name, and to its authorities; its Account
 * holds a membership user and is not a simple type, so SqlRepository.Save never writes it.
 */
using System;
using System.Collections.Generic;
using System.Web.Security;

namespace DomainModel.Entities
{
    /// <summary>
    /// 部门
    /// </summary>
    public class Department : IHierachical
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }

        public Department Parent { get; set; }
        public List<Department> Children { get; set; }
    }

    /// <summary>
    /// 权限(栏目管理对应文章分类，健康档案管理对应部门)
    /// </summary>
    public class Authority
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Matched against ArticleCategory.Id when Fill attaches ArticleCategory; a null or
        /// unmatched value leaves that property null.
        /// </summary>
        public int? ArticleCategoryId { get; set; }
        public int? DepartmentId { get; set; }

        public ArticleCategory ArticleCategory { get; set; }
        public Department Department { get; set; }
    }

    /// <summary>
    /// 职务
    /// </summary>
    public class Position
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 会员资料
    /// </summary>
    public class UserProfile
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// PhysicalExaminationRecord.PoliceId is compared with this value to find a record's
        /// profile.
        /// </summary>
        public string PoliceId { get; set; }
        public int? DepartmentId { get; set; }
        public int Score { get; set; }

        public Department Department { get; set; }
        public List<Article> Articles { get; set; }
        public List<Authority> Authorities { get; set; }
        /// <summary>
        /// SqlUserProfilesRepository does not fill this property on read.
        /// </summary>
        public MembershipUser Account { get; set; }
    }
}

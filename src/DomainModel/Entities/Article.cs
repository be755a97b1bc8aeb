/*
 * Defines the article entities. Article carries its stored columns plus Category and Tags, which
 * SqlArticlesRepository fills on read and SqlRepository.Save skips because they are not simple
 * types, and it implements IDataErrorInfo so per-field messages can be shown. ArticleTag ties a
 * name to one article, and ArticleCategory forms a tree through ParentId, with Parent and Children
 * set on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DomainModel.Entities
{
    /// <summary>
    /// 文章
    /// </summary>
    public class Article : IDataErrorInfo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public int? CategoryId { get; set; }
        public string SubjectImage { get; set; }
        public string PostUserName { get; set; }
        public DateTime? PostTime { get; set; }
        public int Clicks { get; set; }
        public bool? IsTopMost { get; set; }
        public bool? IsHighlight { get; set; }
        public bool? AllowPublish { get; set; }

        public ArticleCategory Category { get; set; }
        public List<ArticleTag> Tags { get; set; }

        /// <summary>
        /// Gives a message for Title when it is null or empty and for CategoryId when it has no
        /// value; every other column returns null, which IDataErrorInfo treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Title" && string.IsNullOrEmpty(Title))
                    return "请输入文章标题";
                if (columnName == "CategoryId" && !CategoryId.HasValue)
                    return "请选择文章分类";
                return null;
            }
        }

        /// <summary>
        /// Null means there is no object-level error, so only the per-column checks apply.
        /// </summary>
        public string Error { get { return null; } }
    }

    /// <summary>
    /// 文章标签
    /// </summary>
    public class ArticleTag
    {
        public int Id { get; set; }
        public int ArticleId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 文章分类状态
    /// </summary>
    public enum ArticleCategoryState
    {
        /// <summary>
        /// Stored as the integer value: Normal is 0, Off is 1, Special is 2.
        /// </summary>
        Normal,
        Off,
        Special
    }

    /// <summary>
    /// 文章分类
    /// </summary>
    public class ArticleCategory : IHierachical
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }
        public ArticleCategoryState State { get; set; }
        public int? NavBarOrder { get; set; }
        public int? SideBarOrder { get; set; }
        public int? HomeOrder { get; set; }
        public bool? IsHot { get; set; }

        public ArticleCategory Parent { get; set; }
        public List<ArticleCategory> Children { get; set; }
    }
}

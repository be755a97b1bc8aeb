/*
 * Defines site data: links placed in the top area, the bottom area or both, and uploaded files
 * stored as bytes with their stored name, original name and content type.
 */
using System;

namespace DomainModel.Entities
{
    public enum LinkPosition
    {
        Top,
        Bottom,
        Both
    }

    /// <summary>
    /// 链接
    /// </summary>
    public class Link
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public LinkPosition? Position { get; set; }
        /// <summary>
        /// A separate order for each area lets a link set to Both sort differently at the top and
        /// at the bottom.
        /// </summary>
        public int? TopOrder { get; set; }
        public int? BottomOrder { get; set; }
    }

    /// <summary>
    /// 资料(上传的文件)
    /// </summary>
    public class Resource
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public string OriginalFileName { get; set; }
        public string ContentType { get; set; }
        public byte[] FileContents { get; set; }
        public string PostUserName { get; set; }
        public DateTime? PostTime { get; set; }
    }
}

/*
 * Defines the physical-examination data: a tree of examination items with selectable options,
 * examination records holding one detail value per item, PeResult rows with diagnosis details, and
 * PeCollectiveResult count rows. Records link to people by PoliceId, and details link to items and
 * records through plain integer ids. The list and object properties are filled by the repositories
 * on read and are never written by SqlRepository.Save.
 */
using System;
using System.Collections.Generic;

namespace DomainModel.Entities
{
    /// <summary>
    /// 体检项目(ValueType 1: 数值/文本输入，2: 选项；Categories 为分类位标志)
    /// </summary>
    public class PhysicalExaminationItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }
        public int? ValueType { get; set; }
        public string ValueFormat { get; set; }
        /// <summary>
        /// Stored as a plain int column, so flags are combined and tested with bitwise operators.
        /// </summary>
        public int Categories { get; set; }

        public PhysicalExaminationItem Parent { get; set; }
        public List<PhysicalExaminationItem> Children { get; set; }
        public List<PhysicalExaminationItemOption> Options { get; set; }
    }

    /// <summary>
    /// 体检项目选项
    /// </summary>
    public class PhysicalExaminationItemOption
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// 体检记录
    /// </summary>
    public class PhysicalExaminationRecord
    {
        public int Id { get; set; }
        public string PoliceId { get; set; }
        public DateTime ExaminationDate { get; set; }
        public string CreateUserName { get; set; }

        public UserProfile Profile { get; set; }
        public List<PhysicalExaminationDetail> Details { get; set; }
    }

    /// <summary>
    /// 体检记录明细
    /// </summary>
    public class PhysicalExaminationDetail
    {
        public int Id { get; set; }
        public int RecordId { get; set; }
        public int ItemId { get; set; }
        /// <summary>
        /// Held as text for every item, so numeric values need parsing when read.
        /// </summary>
        public string ItemValue { get; set; }
    }

    /// <summary>
    /// 健康体检结果
    /// </summary>
    public class PeResult
    {
        public int Id { get; set; }
        public int? Year { get; set; }
        public string Organization { get; set; }
        public string Level { get; set; }
        public string Name { get; set; }
        public string Sex { get; set; }
        public int? Age { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string IdType { get; set; }
        public string IdNumber { get; set; }
        /// <summary>
        /// A decimal? property counts as a column because IsColumn unwraps Nullable and accepts
        /// decimal.
        /// </summary>
        public decimal? Height { get; set; }
        public decimal? Weight { get; set; }
        public int? HighPressure { get; set; }
        public int? LowPressure { get; set; }
        public string Last { get; set; }
        public string Result { get; set; }
        public string Description { get; set; }

        public List<PeResultDetail> Details { get; set; }
    }

    /// <summary>
    /// 健康体检结果明细
    /// </summary>
    public class PeResultDetail
    {
        public int Id { get; set; }
        /// <summary>
        /// SqlPeResultRepository groups details under their result by this id.
        /// </summary>
        public int PeResultId { get; set; }
        public string Diagnosis { get; set; }
    }

    /// <summary>
    /// 健康体检集体统计(每级一个人数)
    /// </summary>
    public class PeCollectiveResult
    {
        public int Id { get; set; }
        public int? Year { get; set; }
        public string Organization { get; set; }
        public string Department { get; set; }
        public int? A { get; set; }
        public int? B { get; set; }
        public int? C { get; set; }
        public int? D { get; set; }
        public int? E { get; set; }
        public int? F { get; set; }
        public int? G { get; set; }
        public int? H { get; set; }
        public int? I { get; set; }
        public int? J { get; set; }
        public int? K { get; set; }
        public int? L { get; set; }
        public int? M { get; set; }
        public int? N { get; set; }
    }
}

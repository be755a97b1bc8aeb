using System;
using System.Collections.Generic;
using DomainModel.Entities;
using System.Web.Mvc;

namespace WebUI.Models
{
    /// <summary>
    /// 用于体检统计表
    /// </summary>
    public class PeReport1ViewModel
    {
        /// <summary>
        /// 供选择的年列表
        /// </summary>
        public SelectList Years { get; set; }
        /// <summary>
        /// 供选择的组织单位列表
        /// </summary>
        public SelectList Organizations { get; set; }
        /// <summary>
        /// 报表统计数据
        /// </summary>
        public PeSummary Summary { get; set; }   //统计报表结果
    }

    /// <summary>
    /// 体检统计数据，主要是用于报表
    /// </summary>
    public class PeSummary
    {
        /// <summary>
        /// 统计历史
        /// </summary>
        public PeSummaryOverall Overall { get; set; }   //统计历史
        /// <summary>
        /// 高发异常疾病
        /// </summary>
        public List<String[]> HighDiseases { get; set; }  //高发异常疾病统计  {统计项目名,异常者个数,异常率百分比}

        #region 体检项目统计

        /// <summary>
        /// 体检项目结果异常率
        /// </summary>
        public double[] ItemsStatistics { get; set; }

        #endregion
    }

    /// <summary>
    /// 体检统计历史统计数据
    /// </summary>
    public class PeSummaryOverall
    {
        /// <summary>
        /// 体检个数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 参与人数
        /// </summary>
        public int NumberOfParticipant { get; set; }   //参与人数
        /// <summary>
        /// 参加率
        /// </summary>
        public double Percent { get; set; }  //参加率
        /// <summary>
        /// 异常个数统计数组，每个成份保存代表异常个数(0,1,2,...,>=10)的成员个数
        /// </summary>
        public List<KeyValuePair<int,double>> Abnormal { get; set; } //异常个数统计数组

        /// <summary>
        /// 独立的健康档案数
        /// </summary>
        public int ArchivesTotal { get; set; }
        /// <summary>
        /// 有体检记录的人的统计
        /// </summary>
        public double ArchivesPercent { get; set; }

        /// <summary>
        /// 体检平均费用
        /// </summary>
        public decimal AverageCost { get; set; }

        /// <summary>
        /// 费用的来源，可能有多种
        /// </summary>
        public string CostSource { get; set; }

        /// <summary>
        /// 体检时间
        /// </summary>
        public string Period { get; set; }
    }
}

/*
 * Builds an administrator-only health-exam summary as a partial view, scoped by the caller's
 * authorities and optional year and organization filters. It reads the user's authorities, works
 * out which organizations they may see, and narrows one composable query over the exam results. It
 * then runs separate counts against that query: total records, abnormal records per age band, and
 * records per disease keyword group. The keyword counts become the first row of HighDiseases and
 * are turned into percentages of all abnormal records for the second row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebUI.Models;
using DomainModel.Entities;
using System;

namespace WebUI.Controllers
{
    public partial class PeController : Controller
    {
        //组织机构
        //体检人数
        //年龄构成
        //重点疾病患病率
        [Authorize(Roles = "Administrators")]
        public ActionResult Report1(int? year,string organization)
        {
            // The four limits split ages into three inclusive bands: up to 30, 31 to 45, and 46
            // and over.
            const int ageLimit30 = 30;
            const int ageLimit31 = 31;
            const int ageLimit45 = 45;
            const int ageLimit46 = 46;
          
            // Authorities are looked up by the signed-in user name and drive both the organization
            // list and the record filter below.
            var authorities = _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name);

           ///////////////////////////////////////////////////////////////////////
            //可以查看的年份
            var years = _peResultRepository.Items
                .Where(x=>x.Year!=null)
                .Select(x => x.Year)
                .Distinct()
                .OrderByDescending(x=>x)
                .ToList();


            ///////////////////////////////////////////////////////////////////////
            //根据权限显示可以查看的组织机构
            var orgsQuery = _peResultRepository.Items
                .Where(x=> x.Organization != null
                    && x.Organization.Trim() != String.Empty)
                .Distinct();

            // Holds result records, not names, with a non-blank Organization; they are reduced to
            // distinct names only for the permitted list and the dropdown.
            var orgs = orgsQuery.ToList();

            // True unless the user holds a 健康档案管理 authority with no DepartmentId, which grants
            // every organization. Otherwise only organizations whose name equals a granted
            // department's name remain. A user with no such authority at all ends up with an empty
            // list and all counts of zero.
            var limitedToDepartments = authorities.Count(x => x.Name == "健康档案管理" && !x.DepartmentId.HasValue ) == 0;

            // The join keeps a record once per matching authority, so repeated grants repeat
            // records; the later Distinct calls remove the repeated names.
            if(limitedToDepartments)
            {
                ///////////////////////////////////////////////////////////////////////
                //有哪些结果
                //筛选本人能看到的
                orgs = orgs.Join(
                    authorities.Where(a => a.Name == "健康档案管理" && a.DepartmentId.HasValue),
                    x => x.Organization,
                    a => a.Department.Name,
                    (x,a) => x
                ).ToList();
            }

            // The identity Select gives a query variable that the filters below can reassign with
            // Where; nothing is fetched until a Count runs.
            var queryAll = _peResultRepository.Items.Select(x => x);

            if(limitedToDepartments)
            {
                // Names are taken after the join, so a department grant that matches no record's
                // organization adds nothing.
                var permittedOrganizations = orgs.Select(x => x.Organization).Distinct().ToList();
                queryAll = queryAll.Where(x => permittedOrganizations.Contains(x.Organization));
            }

            // Without a year every year is kept; with one, records whose Year is null drop out.
            if(year.HasValue)
            {
                queryAll = queryAll.Where(x => x.Year == year);
            }
            // This exact-match filter stacks on the permission filter, so naming an unpermitted
            // organization yields zero counts rather than widening access.
            if(!String.IsNullOrEmpty(organization))
            {
                queryAll = queryAll.Where(x => x.Organization == organization);
            }
           
            ////////////////////////////////////////////////////////////////////
            //总的人数

            var total = queryAll.Count();

            // Reused for each age band and then for the overall abnormal count that serves as the
            // percentage base.
            int abnormalCount = 0;

            // Apart from ArchivesTotal and Abnormal, the Overall fields are set to zero or empty
            // here and are not computed anywhere in this method.
            var summary = new PeSummary();
            summary.Overall = new PeSummaryOverall();
            summary.Overall.Total = 0;
            summary.Overall.NumberOfParticipant = 0;
            summary.Overall.Percent = 0;

            // Holds three entries in band order; each key is that band's abnormal count and each
            // value stays 0.
            summary.Overall.Abnormal = new List<KeyValuePair<int,double>>();
            

            //~30
            abnormalCount = queryAll.Where(x => (x.Age <= ageLimit30 || x.DateOfBirth != null && x.Year - x.DateOfBirth.Value.Year <= ageLimit30)
                && (x.Result.Trim() != String.Empty && !x.Result.Contains("大致正常") 
                || (x.Details != null && !x.Details.Any(d => d.Diagnosis.Contains("大致正常"))))).Count();
            // A record is abnormal when its Result is non-blank and lacks 大致正常, or when it has
            // Details none of whose Diagnosis mentions 大致正常. The age test accepts either the
            // stored Age or Year minus birth year, so a record whose two ages fall in different
            // bands is counted in both.
            summary.Overall.Abnormal.Add(new KeyValuePair<int, double>(abnormalCount, 0));

            //31~45
            abnormalCount = queryAll.Where(x => (x.Age >= ageLimit31 
                    && x.Age <= ageLimit45
                    || x.DateOfBirth != null && ((x.Year - x.DateOfBirth.Value.Year) >= ageLimit31 && (x.Year - x.DateOfBirth.Value.Year) <= ageLimit45))
                    && (x.Result.Trim() != String.Empty && !x.Result.Contains("大致正常") 
                || (x.Details != null && !x.Details.Any(d => d.Diagnosis.Contains("大致正常"))))).Count();
            // For example, a stored Age of 40, or a Year 35 years after the birth year, places the
            // record in this band.
            summary.Overall.Abnormal.Add(new KeyValuePair<int, double>(abnormalCount, 0));

            //46~
            abnormalCount = queryAll.Where(x => (x.Age >= ageLimit46 
                || (x.DateOfBirth != null && (x.Year - x.DateOfBirth.Value.Year) >= ageLimit46))
                && (x.Result.Trim() != String.Empty && !x.Result.Contains("大致正常") || (x.Details != null && !x.Details.Any(d => d.Diagnosis.Contains("大致正常"))))).Count();
            // This band has no upper bound, so it takes every age from 46 up.
            summary.Overall.Abnormal.Add(new KeyValuePair<int, double>(abnormalCount, 0));

           
            // ArchivesTotal is the count of all filtered records, not only the abnormal ones.
            summary.Overall.ArchivesTotal = total;
            summary.Overall.ArchivesPercent = 0;
            summary.Overall.AverageCost = 0;
            summary.Overall.CostSource = String.Empty;
            summary.Overall.Period = String.Empty;

            // Row 0 holds fourteen counts as strings, in the order of the trailing numbers. Groups
            // match by substring in Result or in any Diagnosis, so one record can count in several
            // groups. The fourteenth counts records matching no keyword and also requires non-null
            // Details.
            summary.HighDiseases = new List<string[]>();


            ///////////////////////////////////////////////////////////////////////////////////////
            summary.HighDiseases.Add(
                new string[]{
                    queryAll.Count(x => x.Result.Contains("血压") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("血压"))).ToString(),//1
                    queryAll.Count(x => x.Result.Contains("血脂") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("血脂"))).ToString(),//2
                    queryAll.Count(x => x.Result.Contains("心") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("心"))).ToString(),//3
                    queryAll.Count(x => x.Result.Contains("脑") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("脑"))).ToString(),//4
                    queryAll.Count(x => x.Result.Contains("肾") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("肾"))).ToString(),//5
                    queryAll.Count(x => x.Result.Contains("肝") || x.Result.Contains("胆") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("肝") || d.Diagnosis.Contains("胆"))).ToString(),//6
                    queryAll.Count(x => x.Result.Contains("肠") || x.Result.Contains("胃") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("肠") || d.Diagnosis.Contains("胃"))).ToString(),//7
                    queryAll.Count(x => x.Result.Contains("糖尿") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("糖尿"))).ToString(),//8
                    queryAll.Count(x => x.Result.Contains("风湿") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("风湿"))).ToString(),//9
                    queryAll.Count(x => x.Result.Contains("肿瘤") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("肿瘤"))).ToString(),//10
                    queryAll.Count(x => x.Result.Contains("腰") || x.Result.Contains("颈") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("腰") || d.Diagnosis.Contains("颈"))).ToString(),//11
                    queryAll.Count(x => x.Result.Contains("结石") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("结石"))).ToString(),//12
                    queryAll.Count(x => x.Result.Contains("肺") 
                        || x.Details != null && x.Details.Any(d => d.Diagnosis.Contains("肺"))).ToString(),//13
                    queryAll.Count(x => !x.Result.Contains("血压") && !x.Result.Contains("血脂") 
                        && !x.Result.Contains("心") && !x.Result.Contains("脑")
                        && !x.Result.Contains("肾") && !x.Result.Contains("肝") && !x.Result.Contains("胆")
                        && !x.Result.Contains("肠") && !x.Result.Contains("胃") 
                        && !x.Result.Contains("糖尿") && !x.Result.Contains("风湿")
                        && !x.Result.Contains("肿瘤") 
                        && !x.Result.Contains("腰") && !x.Result.Contains("颈")
                        && !x.Result.Contains("结石") && !x.Result.Contains("肺")
                        && (x.Details != null
                            && !x.Details.Any(d => d.Diagnosis.Contains("血压"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("血脂"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("心"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("脑"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("肾"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("肝"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("胆"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("肠"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("胃"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("糖尿"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("风湿"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("肿瘤"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("腰"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("颈"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("结石"))
                            && !x.Details.Any(d => d.Diagnosis.Contains("肺")))).ToString()//14

                }
            );

            // Applies the same abnormal rule as the age bands but without the age test. It is the
            // denominator for every rate, so rates are shares of abnormal records, not of the
            // total.
            abnormalCount = queryAll.Where(x => x.Result.Trim() != String.Empty && !x.Result.Contains("大致正常")
                || (x.Details != null && !x.Details.Any(d => d.Diagnosis.Contains("大致正常")))).Count();


            ///////////////////////////////////////////////////////////////////////////////////////
            var rates = new List<string>();
            // Walks the fourteen count strings in order, so each rate sits in the same column as
            // its count in row 0.
            foreach(var diseaseSample in summary.HighDiseases[0])
            {
                // For example, 12 of 48 abnormal gives "25.00". With no abnormal records every
                // rate is "0.00" instead of a division by zero. Because groups overlap and can
                // include records not counted as abnormal, rates need not sum to 100.
                rates.Add((abnormalCount == 0 ? 0 : double.Parse(diseaseSample) / abnormalCount * 100).ToString("F2"));
            }
            // Adds the rates as row 1, aligned column by column with the counts in row 0.
            summary.HighDiseases.Add(rates.ToArray());

            /////////////////////////////////////////////////////////////////////////////
            PeReport1ViewModel viewModel = new PeReport1ViewModel
            {
                Years = new SelectList(years),
                Organizations = new SelectList(orgs.Select(x => x.Organization).Distinct()),
                Summary = summary
            };

            // Years come from all records regardless of permission, and Organizations lists every
            // permitted name regardless of the chosen year or organization. The partial view takes
            // the action's name.
            return PartialView(viewModel);
        }
    }
}

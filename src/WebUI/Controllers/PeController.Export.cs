/*
 * Builds Excel workbooks of person records (height, weight, blood pressure) and of
 * per-organization A to N values with EPPlus, and sends them to the browser as .xlsx downloads.
 * Both export actions follow one path: fill a single worksheet in a memory-backed package with
 * headers on row 3 and one row per item below, border the sheet, autofit columns, save and copy
 * the stream to bytes, then send the bytes in one of two ways chosen by the user agent.
 * GetListData and CollectiveView supply filtered queries, with record visibility scoped by the
 * caller's management authorities.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;

using DomainModel.Entities;
using DomainModel.Abstract;

using System.Linq;
using WebUI.Models;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;

using System.Collections.Generic;

namespace WebUI.Controllers
{
    public partial class PeController : Controller
    {

        /// <summary>
        /// Returns a deferred query of PeResult rows limited to organizations the current user
        /// manages, then narrowed by each filter that is given. Managed organizations are the
        /// department names of the user's authorities that carry the authority name
        /// DepartmentsController creates. Every null filter is skipped: for example org set and
        /// everything else null returns all permitted records of that organization; name matches by
        /// substring, and ageFrom and ageTo are inclusive bounds.
        /// </summary>
        private IEnumerable<PeResult> GetListData(int? year, string org, string level, string name, string sex, int? ageFrom, int? ageTo)
        {
            var profile = _userProfilesRepository.GetProfile(HttpContext.User.Identity.Name);
            // The two branches differ only in how an authority's department is required:
            // administrators need a loaded Department, other users a set DepartmentId.
            if (User.IsInRole("Administrators"))
            {
                var organizations = profile.Authorities.Where(a => a.Name == "健康档案管理" && a.Department != null).Select(a => a.Department.Name).ToList();
                // The names are collected into a list first, and the query keeps records whose
                // Organization equals one of them.
                return _peResultRepository.Items.Where(x => organizations.Any(a => a == x.Organization))
                    .Where(x => organizations.Any(a => a == x.Organization))
                    .Where(x => (!year.HasValue || x.Year == year) && (org == null || x.Organization == org) && (level == null || x.Level == level) && (name == null || x.Name.Contains(name)) && (sex == null || x.Sex == sex) && (!ageFrom.HasValue || x.Age >= ageFrom) && (!ageTo.HasValue || x.Age <= ageTo));
            }
            else
            {
                var organizations = profile.Authorities.Where(a => a.Name == "健康档案管理" && a.DepartmentId.HasValue).Select(a => a.Department.Name).ToList();
                return _peResultRepository.Items.Where(x => organizations.Any(a => a == x.Organization))
                                    .Where(x => organizations.Any(a => a == x.Organization))
                                    .Where(x => (!year.HasValue || x.Year == year) && (org == null || x.Organization == org) && (level == null || x.Level == level) && (name == null || x.Name.Contains(name)) && (sex == null || x.Sex == sex) && (!ageFrom.HasValue || x.Age >= ageFrom) && (!ageTo.HasValue || x.Age <= ageTo));
            }
        }

        [Authorize(Roles = "Administrators,Police")]
        public PartialViewResult CollectiveView(int? year, string organization)
        {

            // A null year or organization turns that filter off, so with both null every
            // collective row is shown.
            return PartialView(_peCollectiveResultRepository.Items.Where(x => (!year.HasValue || x.Year == year) && (organization == null || x.Organization == organization)));
        }

        [Authorize(Roles = "Administrators,Police")]
        public ActionResult ExportExcel(int? year, string org, string level, string name, string sex, int? ageFrom, int? ageTo)
        {
            string sheetName = "健康体检记录";

            // result is filled inside the using blocks and read after they close.
            byte[] result = null;
            string contentType = null;
            string fileName = null;

            //// excel
            using (MemoryStream stream = new MemoryStream())
            {
                using (ExcelPackage package = new ExcelPackage(stream))
                {
                    // The single worksheet is named after sheetName, which also starts the
                    // download file name.
                    ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(sheetName);
                    {
                        // Rows 1 and 2 stay empty; the header goes on row 3 and data starts on row
                        // 4.
                        int start = 1;
                        start += 2;
                        int count;
                        // The search is scoped by the current user's authorities; the count it
                        // returns is not used by the export.
                        var peResults = SearchRecords(null, null, null, year, org, level, name, sex, ageFrom, ageTo, _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name), out count);

                        worksheet.Cells[start, 1].Value = "编号";
                        worksheet.Cells[start, 2].Value = "姓名";
                        worksheet.Cells[start, 3].Value = "性别";
                        worksheet.Cells[start, 4].Value = "证件类型";

                        worksheet.Cells[start, 5].Value = "证件号";

                        worksheet.Cells[start, 6].Value = "身高";
                        worksheet.Cells[start, 7].Value = "体重";
                        worksheet.Cells[start, 8].Value = "收缩压";
                        worksheet.Cells[start, 9].Value = "舒张压";
                        worksheet.Cells[start, 10].Value = "既往史";
                        worksheet.Cells[start, 11].Value = "单位";
                        worksheet.Cells[start, 12].Value = "部门";

                        worksheet.Cells[start, 13].Value = "年份";
                        worksheet.Cells[start, 14].Value = "描述";

                        start++;

                        foreach (var obj in peResults)
                        {
                            // col increments after each write, so the order of these assignments
                            // must match the 14 header columns.
                            int col = 1;
                            worksheet.Cells[start, col++].Value = obj.Id;
                            worksheet.Cells[start, col++].Value = obj.Name;
                            worksheet.Cells[start, col++].Value = obj.Sex;
                            worksheet.Cells[start, col++].Value = obj.IdType;
                            worksheet.Cells[start, col++].Value = obj.IdNumber;

                            worksheet.Cells[start, col++].Value = obj.Height;
                            worksheet.Cells[start, col++].Value = obj.Weight;

                            worksheet.Cells[start, col++].Value = obj.HighPressure;
                            worksheet.Cells[start, col++].Value = obj.LowPressure;
                            worksheet.Cells[start, col++].Value = obj.Last;
                            //工作单位
                            worksheet.Cells[start, col++].Value = "";
                            //科、队等
                            worksheet.Cells[start, col++].Value = obj.Organization;

                            worksheet.Cells[start, col++].Value = obj.Year;
                            worksheet.Cells[start, col++].Value = obj.Description;
                            start++;
                        }

                        // Borders are set on worksheet.Cells, the range of the whole sheet, not
                        // just the filled area.
                        worksheet.Cells.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Top.Color.SetColor(System.Drawing.Color.Black);
                        worksheet.Cells.Style.Border.Left.Color.SetColor(System.Drawing.Color.Black);
                        worksheet.Cells.Style.Border.Right.Color.SetColor(System.Drawing.Color.Black);
                        worksheet.Cells.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);

                        int maxWidth = 100;
                        // Widths are fitted to the used range, no narrower than 8 and no wider
                        // than 100; the header row is always written, so Dimension is not null
                        // here even when the search finds nothing.
                        worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns(8, maxWidth);
                    }
                    package.Save();
                    // The package writes into stream on Save, so ToArray must come after it.
                    result = stream.ToArray();
                }
            }

            // The generic binary content type makes browsers download the file rather than display
            // it.
            contentType = "application/octet-stream;charset=utf-8";
            fileName = sheetName;

            // Lowercasing makes the Firefox check ignore case.
            string ua = Request.UserAgent.ToLower();

            if (ua.Contains("firefox/"))
            {
                // The day of the month is appended, so an export on the 7th is named sheetName
                // plus "_7.xlsx".
                fileName += "_" + System.DateTime.Now.Day;
                // For Firefox the name goes to FileContentResult, which writes the download header
                // itself.
                return new FileContentResult(result, contentType) { FileDownloadName = fileName + ".xlsx" };
            }
            else
            {
                fileName += "_" + System.DateTime.Now.Day;
                // Other browsers get the header written by hand with the name URL-encoded as
                // UTF-8, so the non-ASCII sheet name reaches the client as percent-encoded bytes.
                Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName + ".xlsx", Encoding.UTF8));
                try
                {
                    Response.ContentType = "application/octet-stream;charset=UTF-8";
                    Response.BinaryWrite(result);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Response.End runs whether or not the write succeeds and ends the response
                    // here; the EmptyResult below adds nothing to the body.
                    Response.End();
                }
                return new EmptyResult();
            }
        }


        [Authorize(Roles = "Administrators,Police")]
        public ActionResult ExportCollective(int? year, string organization)
        {
            string sheetName = "健康体检统计";

            byte[] result = null;
            string contentType = null;
            string fileName = null;

            //// excel
            using (MemoryStream stream = new MemoryStream())
            {
                using (ExcelPackage package = new ExcelPackage(stream))
                {
                    ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(sheetName);
                    {
                        int start = 1;
                        start += 2;
                        // Uses the same year and organization filters as CollectiveView, so the
                        // export matches what that view shows for the same arguments.
                        var collectiveResults = _peCollectiveResultRepository.Items.Where(x => (!year.HasValue || x.Year == year) && (organization == null || x.Organization == organization));

                        // Column 1 holds the organization, column 2 the department, then the A to
                        // N values, 16 columns in all.
                        worksheet.Cells[start, 1].Value = "单位";
                        worksheet.Cells[start, 2].Value = "机关";
                        worksheet.Cells[start, 3].Value = "A级";
                        worksheet.Cells[start, 4].Value = "B级";
                        worksheet.Cells[start, 5].Value = "C级";
                        worksheet.Cells[start, 6].Value = "D级";

                        worksheet.Cells[start, 7].Value = "E级";
                        worksheet.Cells[start, 8].Value = "F级";
                        worksheet.Cells[start, 9].Value = "G级";
                        worksheet.Cells[start, 10].Value = "H级";
                        worksheet.Cells[start, 11].Value = "I级";
                        worksheet.Cells[start, 12].Value = "J级";
                        worksheet.Cells[start, 13].Value = "K级";
                        worksheet.Cells[start, 14].Value = "L级";
                        worksheet.Cells[start, 15].Value = "M级";
                        worksheet.Cells[start, 16].Value = "N级";

                        start++;

                        foreach (var obj in collectiveResults)
                        {
                            // As in ExportExcel, the write order fixes each value's column.
                            int col = 1;

                            worksheet.Cells[start, col++].Value = obj.Organization;
                            worksheet.Cells[start, col++].Value = obj.Department;
                            worksheet.Cells[start, col++].Value = obj.A;
                            worksheet.Cells[start, col++].Value = obj.B;
                            worksheet.Cells[start, col++].Value = obj.C;
                            worksheet.Cells[start, col++].Value = obj.D;
                            worksheet.Cells[start, col++].Value = obj.E;
                            worksheet.Cells[start, col++].Value = obj.F;
                            worksheet.Cells[start, col++].Value = obj.G;
                            worksheet.Cells[start, col++].Value = obj.H;
                            worksheet.Cells[start, col++].Value = obj.I;
                            worksheet.Cells[start, col++].Value = obj.J;
                            worksheet.Cells[start, col++].Value = obj.K;
                            worksheet.Cells[start, col++].Value = obj.L;
                            worksheet.Cells[start, col++].Value = obj.M;
                            worksheet.Cells[start, col++].Value = obj.N;

                            start++;
                        }

                        worksheet.Cells.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        worksheet.Cells.Style.Border.Top.Color.SetColor(System.Drawing.Color.Black);
                        worksheet.Cells.Style.Border.Left.Color.SetColor(System.Drawing.Color.Black);
                        worksheet.Cells.Style.Border.Right.Color.SetColor(System.Drawing.Color.Black);
                        worksheet.Cells.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);

                        int maxWidth = 100;
                        // Same width limits as ExportExcel; the header row again keeps Dimension
                        // from being null.
                        worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns(8, maxWidth);
                    }
                    package.Save();
                    result = stream.ToArray();
                }
            }

            // From here the download is sent as in ExportExcel, with the Firefox check choosing
            // between FileContentResult and a hand-written response.
            contentType = "application/octet-stream;charset=utf-8";
            fileName = sheetName;

            string ua = Request.UserAgent.ToLower();

            if (ua.Contains("firefox/"))
            {
                fileName += "_" + System.DateTime.Now.Day;
                return new FileContentResult(result, contentType) { FileDownloadName = fileName + ".xlsx" };
            }
            else
            {
                fileName += "_" + System.DateTime.Now.Day;
                Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName + ".xlsx", Encoding.UTF8));
                try
                {
                    Response.ContentType = "application/octet-stream;charset=UTF-8";
                    Response.BinaryWrite(result);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Response.End();
                }
                return new EmptyResult();
            }
        }
    }
}

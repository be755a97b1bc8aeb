/*
 * Stores and serves uploaded files through an IResourcesRepository. Create and Upload both read a
 * posted file into a Resource with a GUID-based stored name and hand it to the repository. Create
 * then redirects to the paged List, while Upload answers the editor with JSON holding either an
 * error or the download URL. Index streams a stored resource back by id, List sorts and pages
 * resources, and Delete removes one. Every action except Index requires the Administrators role.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using DomainModel.Abstract;
using DomainModel.Entities;
using DomainModel;

namespace WebUI.Controllers
{
    public class ResourcesController : Controller
    {
        IResourcesRepository _resourcesRepository;
        /// <summary>
        /// Page size used by List both for the page count and for Skip/Take.
        /// </summary>
        int _pageSize = 20;

        public ResourcesController(IResourcesRepository resourcesRepository)
        {
            _resourcesRepository = resourcesRepository;
        }

        /// <summary>
        /// 下载资料
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Index(int id)
        {
            Resource resource = _resourcesRepository.Download(id);
            if (resource != null)
                return File(resource.FileContents, resource.ContentType, resource.FileName);

            // An id with no stored resource yields an empty response rather than a file or an
            // error.
            return new EmptyResult();
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult Create()
        {
            return View();
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(HttpPostedFileBase filedata)
        {
            if (filedata == null)
                ModelState.AddModelError("filedata", "请指定要上传的文件");
            else
            {
                // 1073741824 bytes is 1024³, the 1GB limit named in the message.
                if (filedata.ContentLength > 1073741824)
                    ModelState.AddModelError("filedata", "上传的文件大小不能超过1GB");
            }
            
            // Returning here ensures that, past this point, filedata is non-null and within the
            // size limit.
            if (!ModelState.IsValid)
                return View();

            byte[] fileContents = new byte[filedata.ContentLength];
            Resource resource = new Resource();
            try
            {
                // ReadBytes returns a new array that replaces the buffer allocated above.
                fileContents = new System.IO.BinaryReader(filedata.InputStream).ReadBytes(filedata.ContentLength);
                resource.FileContents = fileContents;
                resource.ContentType = filedata.ContentType;
                resource.OriginalFileName = System.IO.Path.GetFileName(filedata.FileName);  //只保留文件名，将所有路径剔除掉
                // The stored name is a new GUID plus the lower-cased original extension, e.g.
                // "Photo.JPG" becomes "<guid>.jpg". Stored names therefore don't collide, and the
                // original name is kept separately in OriginalFileName.
                resource.FileName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(filedata.FileName.ToLower());
                resource.PostUserName = HttpContext.User.Identity.Name;

                _resourcesRepository.Upload(resource);
            }
            catch (Exception e)
            {
                // Any failure while reading or storing is shown as a model error on the same
                // upload form.
                ModelState.AddModelError("filedata", e);
                return View();
            }
            return RedirectToAction("List");
        }

        /// <summary>
        /// 编辑器上传图片等资料的附件
        /// </summary>
        /// <returns></returns>
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Upload(HttpPostedFileBase filedata)
        {
            string err = string.Empty;

            byte[] fileContents = new byte[filedata.ContentLength];
            Resource resource = new Resource();
            try
            {
                fileContents = new System.IO.BinaryReader(filedata.InputStream).ReadBytes(filedata.ContentLength);
                resource.FileContents = fileContents;
                resource.ContentType = filedata.ContentType;
                resource.OriginalFileName = System.IO.Path.GetFileName(filedata.FileName);  //只保留文件名，将所有路径剔除掉
                resource.FileName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(filedata.FileName.ToLower());
                resource.PostUserName = HttpContext.User.Identity.Name;

                _resourcesRepository.Upload(resource);
            }
            catch (Exception e)
            {
                // Failures are reported to the caller in the JSON err field instead of
                // propagating.
                err = e.Message;
            }

            // Sent as text/html. On success err is empty and msg is the Index URL built from
            // resource.Id as it stands after Upload. On failure msg is empty.
            return Json(new { err, msg = err.Length > 0 ? string.Empty : Url.Action("Index", new { id = resource.Id }) }, "text/html");
        }

        [Authorize(Roles = "Administrators")]
        public ViewResult List(int page, string sortColumn, string sortDirection)
        {
            int totalCount = _resourcesRepository.Resources.Count();
            // Example: 45 resources with a page size of 20 give ceil(2.25) = 3 pages.
            ViewData["TotalPages"] = (int)Math.Ceiling((double)totalCount / _pageSize);

            // Orders by the given column and direction names. page is 1-based, so page 2 skips 20
            // and takes the next 20.
            List<Resource> items = _resourcesRepository.Resources.OrderBy(sortColumn, sortDirection)
                                                     .Skip((page - 1) * _pageSize)
                                                     .Take(_pageSize)
                                                     .ToList();
            return View(items);
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Delete(int id)
        {
            _resourcesRepository.Delete(id);
            // After deletion the administrator is sent back to the resource list.
            return RedirectToAction("List");
        }
    }
}

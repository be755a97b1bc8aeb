/*
 * Serves the question-and-answer section of an MVC site: administrators page through, flag,
 * publish and delete questions and manage categories, while signed-in users post and edit
 * questions, answer them and accept answers. Every action works against the injected repositories,
 * and the public listings and sidebar partials all filter questions by the same visibility rule
 * based on the current user's roles and name. Posting a question or answer adds one point to the
 * poster's profile score, and an answer being marked Accepted adds two to its author. Each state
 * change ends in a redirect to the relevant list or question page.
 */
using System;
using System.Web.Mvc;
using DomainModel.Entities;
using DomainModel.Abstract;
using DomainModel;
using System.Linq;

namespace WebUI.Controllers
{
	[HandleError]
	public class QAController : Controller
	{
		#region Fields
		private IQARepository _qaRepository;
		private IKeywordsRepository _keywordsRepository;
		private IRoleService _role;
		private IUserProfilesRepository _profileRepository;
		/// <summary>
		/// Rows per page for the admin and personal lists; the public Questions list shows twice
		/// this many.
		/// </summary>
		private int _pageSize = 20;
		#endregion

		#region Constructor
		/// <summary>
		/// All four dependencies are kept for the controller's lifetime and are never null-checked
		/// here.
		/// </summary>
		public QAController(IQARepository qaRepository,
			IKeywordsRepository keywordsRepository,
			IRoleService role, IUserProfilesRepository profileRepository)
		{
			_qaRepository = qaRepository;
			_keywordsRepository = keywordsRepository;
			_role = role;
			_profileRepository = profileRepository;
		}
		#endregion

		public ActionResult Index()
		{
			return View();
		}

		#region Question And Answer

		[Authorize(Roles = "Administrators")]
		public ActionResult List(int page, string sortColumn, string sortDirection)
		{
			int count = _qaRepository.Questions.Count();
			// Pages are rounded up: 45 questions at 20 per page give ceil(2.25) = 3 pages.
			ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

			// Page numbers are 1-based, so page 3 skips 40 rows and takes the remaining 5 of 45.
			var list = _qaRepository.Questions.OrderBy(sortColumn, sortDirection).Skip((page - 1) * _pageSize).Take(_pageSize).ToList();

			return View(list);
		}

		[Authorize(Roles = "Administrators")]
		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult DeleteQuestion(int id)
		{
			_qaRepository.DeleteQuestion(id);

			return RedirectToAction("List");
		}

		[Authorize(Roles = "Administrators, Users, Experts")]
		public ActionResult MyQuestions(int page, string sortColumn, string sortDirection)
		{
			// The count and the page below use the same owner filter, so TotalPages matches the
			// rows that can be listed.
			int count = _qaRepository.Questions.Where(q => q.PostUserName == HttpContext.User.Identity.Name).Count();
			ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

			var list = _qaRepository.Questions.Where(q => q.PostUserName == User.Identity.Name)
				.OrderBy(sortColumn, sortDirection).Skip((page - 1) * _pageSize).Take(_pageSize).ToList();

			return View(list);
		}

		[Authorize(Roles = "Administrators, Users, Experts")]
		public ActionResult MyAnswers(int page, string sortColumn, string sortDirection)
		{
			int count = _qaRepository.Answers.Where(a => a.PostUserName == HttpContext.User.Identity.Name).Count();
			ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

			var list = _qaRepository.Answers.Where(a => a.PostUserName == HttpContext.User.Identity.Name)
				.OrderBy(sortColumn, sortDirection).Skip((page - 1) * _pageSize).Take(_pageSize).ToList();

			return View(list);
		}

		public ActionResult Questions(int? categoryId, string keyword, int page, string sortColumn, string sortDirection)
		{
			// Filters are composed onto the query one at a time, and nothing is fetched until
			// Count and ToList below.
			var questions = _qaRepository.Questions;

			// A null or non-positive categoryId means all categories, which is how SearchView's
			// categoryId of 0 lists everything.
			if (categoryId != null && categoryId > 0)
			{
				questions = questions.Where(q => q.CategoryId == categoryId);
				ViewData["Category"] = _qaRepository.QuestionCategories.Where(c => c.Id == categoryId).FirstOrDefault();
			}

			if (!string.IsNullOrEmpty(keyword))
			{
				// A keyword matches the title, the body or the body of any answer to the question.
				questions = questions.Where(q => q.Title.Contains(keyword) || q.Body.Contains(keyword) || 
					q.Answers.Any(a => a.Body.Contains(keyword)));
			}

			// Users outside the Experts role see only public questions and their own.
			if (!HttpContext.User.IsInRole("Experts"))
			{
				questions = questions.Where(q => q.IsPublic == true || q.PostUserName == HttpContext.User.Identity.Name);
			}
			
			// Only questions an administrator has allowed to publish are listed, including for
			// their own authors.
			questions = questions.Where(q => q.AllowPublish == true);

			int count = questions.Count();
			// This list pages by 2 * _pageSize, so 45 matches give ceil(45 / 40) = 2 pages and
			// page 2 skips 40.
			ViewData["TotalPages"] = (int)Math.Ceiling((double)count / (2 * _pageSize));
			// The filters are handed to the view so paging links can keep the category and
			// keyword.
			ViewData["RouteValues"] = new System.Web.Routing.RouteValueDictionary(new { categoryId = categoryId, keyword = keyword });

			return View(questions.OrderBy(sortColumn, sortDirection).Skip((page - 1) * 2 * _pageSize).Take(2 * _pageSize).ToList());
		}

		public ActionResult Question(int id)
		{
			var questions = _qaRepository.Questions.Where(q => q.Id == id);
			// Administrators see any question; others see their own, or a published one that is
			// public or viewed by an Expert, since && binds before ||.
			if (!HttpContext.User.IsInRole("Administrators"))
			{
				questions = questions.Where(q => q.PostUserName == HttpContext.User.Identity.Name ||
					q.AllowPublish == true && (q.IsPublic == true || HttpContext.User.IsInRole("Experts")));
			}
			var question = questions.FirstOrDefault();
			if (question == null)
			{
				// A missing question and one the user may not see both give 404.
				return HttpNotFound();
			}
			// A question counts as resolved once any of its answers is Accepted.
			ViewData["Resolved"] = question.Answers.Any(a => a.State.Value == AnswerState.Accepted);

			return View(_qaRepository.Questions.Where(q => q.Id == id).FirstOrDefault());
		}

		[Authorize(Roles="Users")]
		public ActionResult PostQuestion(int? id)
		{
			// Only the current user's own question is loaded for editing; with no id or someone
			// else's id the form opens empty for a new question.
			Question question = _qaRepository.Questions.Where(q => q.Id == id && q.PostUserName == User.Identity.Name).FirstOrDefault();
			ViewData["CategoryId"] = new SelectList(_qaRepository.QuestionCategories.ToList(), "Id", "Name", question == null ? null as int? : question.CategoryId);

			return View(question);
		}

		[AcceptVerbs(HttpVerbs.Post)]
		[Authorize(Roles = "Users, Experts")]
		[ValidateInput(false)]
		public ActionResult PostQuestion(Question question)
		{
			if (ModelState.IsValid)
			{
				// An Id of 0 means a new question; any other Id is treated as an edit.
				if (question.Id == 0)
				{
					question.PostUserName = User.Identity.Name;
					question.PostTime = DateTime.Now;
					question.State = QuestionState.NotSolved;
					question.IsFAQ = false;
					// New questions start hidden from the public lists until
					// ChangeQuestionAllowPublish sets this flag.
					question.AllowPublish = false;

					_qaRepository.PostQuestion(question, false);
					_profileRepository.IncreaseScore(User.Identity.Name, 1);
				}
				else
				{
					// Edits are accepted only for a question already stored under the current
					// user's name.
					if (!_qaRepository.Questions.Any(q => q.Id == question.Id && q.PostUserName == User.Identity.Name))
					{
						return new HttpUnauthorizedResult();
					}
					_qaRepository.PostQuestion(question, true);
				}

				return RedirectToAction("Question", new { id = question.Id });
			}

			// On a validation failure the category list is rebuilt, keeping the posted category
			// selected.
			ViewData["CategoryId"] = new SelectList(_qaRepository.QuestionCategories.ToList(), "Id", "Name", question == null ? null as int? : question.CategoryId);

			return View(question);
		}

		[Authorize(Roles = "Users")]
		public ActionResult ChangeQuestionState(int id, QuestionState state)
		{
			// Only the question's author may change its state.
			if (!_qaRepository.Questions.Any(q => q.Id == id && q.PostUserName == User.Identity.Name))
			{
				return new HttpUnauthorizedResult();
			}
			_qaRepository.ChangeQuestionState(id, state);

			return RedirectToAction("Question", new { id = id });
		}

		[Authorize(Roles = "Administrators")]
		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult ChangeQuestionFAQ(int id, bool isFAQ)
		{
			_qaRepository.ChangeQuestionFAQ(id, isFAQ);

			return RedirectToAction("List");
		}

		[Authorize(Roles = "Administrators")]
		public ActionResult ChangeQuestionAllowPublish(int id, bool allowPublish)
		{
			_qaRepository.ChangeQuestionAllowPublish(id, allowPublish);

			return RedirectToAction("List");
		}

		// Category

		[Authorize(Roles = "Administrators")]
		public ActionResult CategoriesList()
		{
			return View(_qaRepository.QuestionCategories.ToList());
		}

		[Authorize(Roles = "Administrators")]
		public ActionResult CreateCategory(int? id)
		{
			// A missing id or 0 opens a blank form for a new category; otherwise the existing one
			// is loaded.
			if (id == null || id.Value == 0)
			{
				return View();
			}
			else
			{
				QuestionCategory category = _qaRepository.QuestionCategories.Where(a => a.Id == id).FirstOrDefault();

				return View(category);
			}
		}

		[Authorize(Roles = "Administrators")]
		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult CreateCategory(QuestionCategory category)
		{
			if (ModelState.IsValid)
			{
				_qaRepository.SaveQuestionCategory(category, true);

				return RedirectToAction("CategoriesList");
			}
			else
			{
				return View(category);
			}
		}

		[Authorize(Roles = "Administrators")]
		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult DeleteCategory(int id)
		{
			_qaRepository.DeleteQuestionCategory(id);

			return RedirectToAction("CategoriesList");
		}

		//Answer
		[AcceptVerbs(HttpVerbs.Post)]
		[Authorize(Roles = "Administrators, Users, Experts")]
		[ValidateInput(false)]
		public ActionResult PostAnswer(Answer answer, int questionId)
		{
			// An invalid answer is not saved and the user is sent back to the question without an
			// error message.
			if (ModelState.IsValid)
			{
				// The author, time and initial state are set on the server, not taken from the
				// form.
				answer.QuestionId = questionId;
				answer.PostUserName = User.Identity.Name;
				answer.PostTime = DateTime.Now;
				answer.State = AnswerState.NotSolved;
				_qaRepository.PostAnswer(answer);
				_profileRepository.IncreaseScore(User.Identity.Name, 1);
			}

			return RedirectToAction("Question", new { id = questionId });
		}

		[Authorize(Roles = "Administrators, Users, Experts")]
		public ActionResult ChangeAnswerState(int id, AnswerState state)
		{
			var answer = _qaRepository.Answers.Where(a => a.Id == id).FirstOrDefault();
			if (answer == null)
			{
				return HttpNotFound();
			}
			// Only the author of the answer's question may change the state of its answers.
			if (answer.Question.PostUserName != User.Identity.Name)
			{
				return new HttpUnauthorizedResult();
			}
			_qaRepository.ChangeAnswerState(id, state);
			// The two-point award applies only when the requested state is Accepted and the
			// answer's State is not already Accepted, so a repeated accept does not add points
			// again.
			if (state == AnswerState.Accepted && answer.State != AnswerState.Accepted)
			{
				_profileRepository.IncreaseScore(answer.PostUserName, 2);
			}

			return RedirectToAction("Question", new { id = answer.QuestionId });
		}
		#endregion

		#region View

		public ActionResult SearchView()
		{
			// Lists eight stored search keywords for the question search box.
			return PartialView(_keywordsRepository.List(8, SearchType.Question));
		}

		[AcceptVerbs(HttpVerbs.Post)]
		public ActionResult SearchView(string keyword)
		{
			if (!string.IsNullOrWhiteSpace(keyword))
			{
				// Blank or whitespace-only keywords are not recorded; others are stored trimmed.
				_keywordsRepository.Add(keyword.Trim(), SearchType.Question);
			}

			// The redirect passes the keyword untrimmed, with categoryId 0 so no category filter
			// applies.
			return RedirectToAction("Questions", new { categoryId = 0, keyword = keyword });
		}

		public ActionResult StatView()
		{
			// Today is the server's local date, matched on year, month and day of each question's
			// post time.
			ViewData["TodayCount"] = _qaRepository.Questions.Where(q => q.PostTime.Value.Year == DateTime.Now.Year && q.PostTime.Value.Month == DateTime.Now.Month && q.PostTime.Value.Day == DateTime.Now.Day).Count();
			ViewData["TotalCount"] = _qaRepository.Questions.Count();
			// Resolved questions are those with at least one Accepted answer, as in Question
			// above.
			ViewData["ResolvedCount"] = _qaRepository.Questions.Where(q => q.Answers.Any(a => a.State.Value == AnswerState.Accepted)).Count();

			return PartialView();
		}

		public ActionResult CategoriesView()
		{
			return PartialView(_qaRepository.QuestionCategories.ToList());
		}

		public ActionResult NewestQuestionsView(int count)
		{
			var query = _qaRepository.Questions;
			
			// The three sidebar lists below apply the same visibility and publish filters as
			// Questions before picking their top count items.
			if (!HttpContext.User.IsInRole("Experts"))
			{
				query = query.Where(q => q.IsPublic == true || q.PostUserName == HttpContext.User.Identity.Name);
			}

			query = query.Where(q => q.AllowPublish == true);

			return PartialView(query.OrderByDescending(q => q.PostTime).Take(count).ToList());
		}

		public ActionResult HotQuestionsView(int count)
		{
			var query = _qaRepository.Questions;

			if (!HttpContext.User.IsInRole("Experts"))
			{
				query = query.Where(q => q.IsPublic == true || q.PostUserName == HttpContext.User.Identity.Name);
			}

			query = query.Where(q => q.AllowPublish == true);

			// Hot questions are the ones with the most answers.
			return PartialView(query.OrderByDescending(q => q.Answers.Count).Take(count).ToList());
		}

		public ActionResult FAQView(int count)
		{
			var query = _qaRepository.Questions;

			if (!HttpContext.User.IsInRole("Experts"))
			{
				query = query.Where(q => q.IsPublic == true || q.PostUserName == HttpContext.User.Identity.Name);
			}

			query = query.Where(q => q.AllowPublish == true);

			// FAQ questions are flagged by administrators through ChangeQuestionFAQ and are shown
			// newest first.
			return PartialView(query.Where(q => q.IsFAQ == true).OrderByDescending(q => q.PostTime).Take(count).ToList());
		}
		#endregion
	}
}

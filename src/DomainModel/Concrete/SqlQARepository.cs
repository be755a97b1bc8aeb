/*
 * Stores questions, answers and question categories. Questions loads all three tables, links each
 * question to its category and answers, and points every answer back at its question; Answers is
 * built from that graph, so an answer whose question row is gone is not returned. Edits and status
 * changes are targeted UPDATE statements that leave other columns untouched, while new questions,
 * answers and categories go through the generic Save. Deleting a question removes its answers
 * first.
 */
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlQARepository : SqlRepository, IQARepository
    {
        public SqlQARepository(string connectionString) : base(connectionString) { }

        public IQueryable<Question> Questions
        {
            get
            {
                var categories = All<QuestionCategory>();
                var answers = All<Answer>();
                var questions = All<Question>();
                foreach (var question in questions)
                {
                    question.Category = categories.FirstOrDefault(c => c.Id == question.CategoryId);
                    question.Answers = answers.Where(a => a.QuestionId == question.Id).ToList();
                    // The back-link lets code holding only an answer reach its question and,
                    // through it, the category.
                    question.Answers.ForEach(a => a.Question = question);
                }
                return questions.AsQueryable();
            }
        }

        public IQueryable<Answer> Answers
        {
            // Runs the full Questions load and flattens it, so every returned answer keeps its
            // Question link.
            get { return Questions.SelectMany(q => q.Answers); }
        }

        public IQueryable<QuestionCategory> QuestionCategories
        {
            get { return All<QuestionCategory>().AsQueryable(); }
        }

        public void PostQuestion(Question question, bool isEdit)
        {
            // The edit path writes only four columns, so State, IsFAQ and AllowPublish, which the
            // Change methods set, keep their stored values through an edit.
            if (isEdit)
                Execute("UPDATE Question SET Title=@p0, Body=@p1, CategoryId=@p2, IsPublic=@p3 WHERE Id=@p4",
                    question.Title, question.Body, question.CategoryId, question.IsPublic, question.Id);
            else
                Save<Question>(question);
        }

        public void DeleteQuestion(int id)
        {
            Execute("DELETE FROM Answer WHERE QuestionId=@p0", id);
            Delete<Question>(id);
        }

        public void ChangeQuestionState(int id, QuestionState state)
        {
            // The enum is stored as its integer; SqlRepository.ToProperty turns that integer back
            // into the enum on read.
            Execute("UPDATE Question SET State=@p0 WHERE Id=@p1", (int)state, id);
        }

        public void ChangeQuestionFAQ(int id, bool isFAQ)
        {
            Execute("UPDATE Question SET IsFAQ=@p0 WHERE Id=@p1", isFAQ, id);
        }

        public void ChangeQuestionAllowPublish(int id, bool allowPublish)
        {
            Execute("UPDATE Question SET AllowPublish=@p0 WHERE Id=@p1", allowPublish, id);
        }

        public void PostAnswer(Answer answer)
        {
            Save<Answer>(answer);
        }

        public void ChangeAnswerState(int id, AnswerState state)
        {
            Execute("UPDATE Answer SET State=@p0 WHERE Id=@p1", (int)state, id);
        }

        public void SaveQuestionCategory(QuestionCategory category, bool submitChanges)
        {
            Save<QuestionCategory>(category);
        }

        public void DeleteQuestionCategory(int id)
        {
            // Only the category row is deleted; questions keep their CategoryId and then load with
            // a null Category.
            Delete<QuestionCategory>(id);
        }
    }
}

/*
 * Defines the question-and-answer data. A question carries its optional category and its list of
 * answers, and each answer points back to its question through both QuestionId and Question. Two
 * enums record whether a question is unsolved, solved or closed, and whether an answer is
 * accepted.
 */
using System;
using System.Collections.Generic;

namespace DomainModel.Entities
{
    public enum QuestionState
    {
        NotSolved,
        Solved,
        Closed
    }

    public enum AnswerState
    {
        NotSolved,
        Accepted
    }

    /// <summary>
    /// 问题
    /// </summary>
    public class Question
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public int? CategoryId { get; set; }
        public string PostUserName { get; set; }
        public DateTime? PostTime { get; set; }
        /// <summary>
        /// These four fields are nullable, so a value that was never set can be told apart from
        /// NotSolved or false.
        /// </summary>
        public QuestionState? State { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsFAQ { get; set; }
        public bool? AllowPublish { get; set; }

        public QuestionCategory Category { get; set; }
        public List<Answer> Answers { get; set; }
    }

    /// <summary>
    /// 回答
    /// </summary>
    public class Answer
    {
        public int Id { get; set; }
        /// <summary>
        /// Unlike CategoryId, this is not nullable, so an answer always holds a question id while a
        /// question may have no category.
        /// </summary>
        public int QuestionId { get; set; }
        public string Body { get; set; }
        public string PostUserName { get; set; }
        public DateTime? PostTime { get; set; }
        public AnswerState? State { get; set; }

        public Question Question { get; set; }
    }

    /// <summary>
    /// 问题分类
    /// </summary>
    public class QuestionCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

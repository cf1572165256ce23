/*
 * Plain data shapes for ticket-system replies: a list wrapper holding ticket titles and numbers,
 * and a detail wrapper whose schedule holds the messages of one ticket. Every field is a string or
 * string array, including ids and times.
 */
using System.Collections.Generic;

namespace pelriLin.Windows
{
    /// <summary>
    /// 工单列表项
    /// </summary>
    public class QuestionList
    {
        public string ticket_title { get; set; }
        public string ticket_number { get; set; }
    }

    /// <summary>
    /// 工单列表
    /// </summary>
    public class InfoList<T>
    {
        public List<T> list { get; set; }
    }

    /// <summary>
    /// 工单详情（对话记录）
    /// </summary>
    public class Details<T>
    {
        public List<T> schedule { get; set; }
    }

    /// <summary>
    /// 工单中的一条消息（user_id 为 -1 时是用户，否则是客服）
    /// </summary>
    public class QuestionDetail
    {
        /// <summary>
        /// Held as text, so the user check compares against the string "-1", not a number.
        /// </summary>
        public string user_id { get; set; }
        public string ctime { get; set; }
        public string client_type { get; set; }
        public string question_type { get; set; }
        public string disk_name { get; set; }
        public string ticket_contact_account { get; set; }
        public string content { get; set; }
        public string[] picture { get; set; }
    }
}

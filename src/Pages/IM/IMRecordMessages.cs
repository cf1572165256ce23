/*
 * Holds data shapes for IM messages, friend applications and local file entries, static extension
 * lists, and ChatIm, which keeps each chat group's history in a local database file. Every ChatIm
 * method builds the same per-user folder path, Users\<username>\Msg under the current directory,
 * and names a group's file nam + groupId + ".db". save and del write and remove single entries by
 * message id. quer pages entries back into controls, deleteChatFile drops a whole group, and
 * LastChatInfo summarises one file chosen by its position in the folder.
 */
using System.Collections.Generic;
using System.IO;
using vClientManage.Common;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;

namespace pelriLin.Pages.IM
{
    public class sendMes
    {
        public string type { get; set; }
        public string msgType { get; set; }
        public string receiver { get; set; }
        public string groupId { get; set; }
        public string content { get; set; }
        public string timestamp { get; set; }
    }


  public class receMes<T>
    {
        public string type { get; set; }
        public int status { get; set; }
        public string msg { get; set; }
        public T data { get; set; }
    }

    public class newHaoyou
    {
        public int id { get; set; }
        public string content { get; set; }
        public string createTime { get; set; }
        public string groupId { get; set; }
        public string headImgUrl { get; set; }
        public string msgType { get; set; }
        public string surfaceName { get; set; }
        public string timestamp { get; set; }
        public string type { get; set; }
        public string username { get; set; }
    }
    public class newFriendApply
    {
        public int id { get; set; }
        public string     headImgUrl  { get; set; }
        public int newFriendCount { get; set; }
        public string msgType { get; set; }
        public string surfaceName { get; set; }
        public string timestamp { get; set; }
        public string type { get; set; }
        public string username { get; set; }
    }

    public class receMes1
    {
        public int id { get; set; }
       
        public string timestamp { get; set; }
    }

    public class localwenJian
    {
        public int? msgId { get; set; }
        public int? msgType { get; set; }
        public long? ctime { get; set; }
        public long? createTime { get; set;}
        public string fileUrl { get; set; }
        public string thumbnail { get; set;}
        public int? videoTime { get; set; }
        public string fileSize { get; set; }
        public string fileCompany { get; set; }
        public string fileName { get; set; }
        public string fileTime { get; set; }
        public string fileBSize { get; set; }
    }


    /// <summary>
    /// The lists hold uppercase extensions, except video1, which holds lowercase presentation
    /// extensions.
    /// </summary>
    public class FileExtensions
    {
        public FileExtensions()
        {

        }
        public static List<string> ppt = new List<string>() { ".PPT", ".PPS", ".POT", ".PPA", ".PPTX" };
        public static List<string> photo = new List<string>() { ".BMP", ".JPG", ".JPEG", ".PNG" };
        public static List<string> video = new List<string>() { ".MP4", ".AVI", ".MPEG", ".MPG", ".DAT", ".MOV" };
        public static List<string> video1 = new List<string>() { ".ppt", ".pps", ".pot", ".ppa", ".pptx"};
        public static List<string> mp3 = new List<string>() { ".MP3", ".CDA", ".WAV" };


    }


    public class ChatIm
    {
       private static string filename = ".db";

        public static string nam = "qiankunwuji";

        /// <summary>
        /// Creates the user's Msg folder when missing, opens the group file (passing true when the
        /// file does not exist yet), and adds the entry under str.id.Value; a null id throws
        /// InvalidOperationException.
        /// </summary>
        public static void save(IMChatTextControl str, int? groupid,bool shanchu=false)
        {

            var logDir = string.Format(@"{0}\{1}\{2}\{3}\", Directory.GetCurrentDirectory(), "Users", VContext.User.username, "Msg");

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            // For groupId 42 the file is nam + "42.db"; a null groupId concatenates as empty,
            // giving nam + ".db".
            var logpath = Path.Combine(logDir, nam + groupid + filename);

            ChatInfo retacc;
            if (!File.Exists(logpath))
            {
                retacc = new ChatInfo(logpath, true);
            }
            else
            {
                retacc = new ChatInfo(logpath, false);
            }

            retacc.Add(str.id.Value, str.ReChange());
        }


        /// <summary>
        /// Returns false when the group has no file yet; otherwise returns ChatInfo.Delete's result
        /// for the entry's id. The folder is still created even when nothing is deleted.
        /// </summary>
        public static bool del(IMChatTextControl str, int? groupid)
        {

            var logDir = string.Format(@"{0}\{1}\{2}\{3}\", Directory.GetCurrentDirectory(), "Users", VContext.User.username, "Msg");

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            var logpath = Path.Combine(logDir, nam + groupid + filename);

            ChatInfo retacc;
            if (!File.Exists(logpath))
            {
                return false;
            }
            else
            {
                retacc = new ChatInfo(logpath, false);
            }
            return retacc.Delete(str.id.Value);
        }

        /// <summary>
        /// Returns one page of a group's history, pages rows per page, default 20; a missing folder
        /// or file gives an empty list, not an error.
        /// </summary>
        public static List<IMChatTextControl> quer(int? groupid, int page, int pages = 20)
        {
            List<IMChatTextControl> chatlist = new List<IMChatTextControl>();
            var logDir = string.Format(@"{0}\{1}\{2}\{3}\", Directory.GetCurrentDirectory(), "Users", VContext.User.username, "Msg");
            if (!Directory.Exists(logDir))
            {
                return chatlist;
            }
            var logpath = Path.Combine(logDir, nam + groupid+".db");
             ChatInfo retacc;
            if (!File.Exists(logpath))
            {
                return chatlist;
            }
            else
            {
                retacc = new ChatInfo(logpath, false);
            }

            var dt = retacc.GetListByPage("", "", page, pages).Tables[0];

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // Column 0 is the entry key and column 1 the JSON message; rows whose JSON does
                // not parse to a TImchart are skipped rather than failing the page.
                string id = dt.Rows[j][0].ToString();
                string Mes = dt.Rows[j][1].ToString();
                if (Mes != null)
                {
                    TImchart timChart = JsonExtends.ToEntity<TImchart>(Mes);
                    if (timChart!=null)
                    {
                        IMChatTextControl iControl = new IMChatTextControl();
                        iControl.Change(timChart);
                          chatlist.Add(iControl);
                    }

                }
            }
            return chatlist;
        }
    
        /// <summary>
        /// 删除历史记录
        /// </summary>
        /// <param name="groupid"></param>
        public static void deleteChatFile(int? groupid)
        {
            // Deletes the group's whole history file if present; unlike save, it never creates the
            // folder.
            var logDir = string.Format(@"{0}\{1}\{2}\{3}\", Directory.GetCurrentDirectory(), "Users", VContext.User.username, "Msg");
            var path = Path.Combine(logDir, nam + groupid + filename);
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// item indexes the folder's file listing, whose order GetFiles does not guarantee; an item
        /// outside the listing throws IndexOutOfRangeException.
        /// </summary>
        public static IMFriendRecordList LastChatInfo(int item, int page, int pages = 1)
        {
            IMFriendRecordList list = new IMFriendRecordList();
            var logDir = string.Format(@"{0}\{1}\{2}\{3}\", Directory.GetCurrentDirectory(), "Users", VContext.User.username, "Msg");
            if (!Directory.Exists(logDir))
            {
                return list;
            }
            DirectoryInfo dir = new DirectoryInfo(logDir);
            FileInfo[] fileinfo = dir.GetFiles();  //获取目录下（不包含子目录）的文件
            var logpath = Path.Combine(logDir, fileinfo[item].ToString());
            ChatInfo retacc;
            if (!File.Exists(logpath))
            {
                return list;

            }
            else
            {
                retacc = new ChatInfo(logpath, false);
            }
            var dt = retacc.GetListByPage("", "", page, pages).Tables[0];

            // Each parsed row overwrites the same fields, so the summary reflects the last row of
            // the page; with the default pages of 1 that is a single row. A null groupId in that
            // row throws.
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                string id = dt.Rows[j][0].ToString();
                string Mes = dt.Rows[j][1].ToString();
                if (Mes != null)
                {
                    TImchart timChart = JsonExtends.ToEntity<TImchart>(Mes);

                    if (timChart!=null)
                    {
                        list.friendName = timChart.NewFriname;
                        list.timestamp =timChart.ctime;
                        list.Msg = timChart.contentMes;
                        list.Id = timChart.groupId.Value;
                        list.touxUrl = timChart.oterPho;
                    }
                }
            }
            return list;
        }

    }



}

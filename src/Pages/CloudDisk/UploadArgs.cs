/*
 * Data shapes for an upload job: UploadArgs bundles the file list, target location, credentials
 * and server address, UploadResult holds a reported path, index, type and result text, and
 * WebsocketUploadException carries an error message.
 */
using System;
using System.Collections.Generic;
using pelriLin.tools;

namespace pelriLin.Pages.CloudDisk
{
    public class UploadArgs
    {
        public List<ListResult2> list { get; set; }
        public string location { get; set; } 
        /// <summary>
        /// These defaults are read from VContext when each instance is constructed, so a later
        /// change there does not update an existing UploadArgs.
        /// </summary>
        public string authorization { get; set; } = VContext.CloundAuthorizationHeader["Authorization"];
        public string nextCloudIp { get; set; } = VContext.User.nextCloudIp;
        public string type { get; set; } = "upload";
        public string username { get; set; } = VContext.User.username;
        public long userCardId { get; set; }
    }

    public class UploadResult
    {
        public string resultPath { get; set; }
        public int resultIndexl { get; set; }
        public string type { get; set; }
        public string onResult { get; set; }
    }

    public class WebsocketUploadException : Exception
    {
        public WebsocketUploadException(string msg) : base(msg)
        {
        }
    }
}

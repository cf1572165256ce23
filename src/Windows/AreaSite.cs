/*
 * Holds one area record as settable properties: a required numeric id and name, room fields and a
 * status that may be absent (nullable), an update time kept as text, and a 64-bit speed value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Web;
using System.Net.Http;
using System.Net.Http.Headers;

namespace pelriLin.Windows
{
    public class AreaSite
    {
        public Int32 areaId { get; set; }
        /// <summary>
        /// 站点名
        /// </summary>
        public string areaName { get; set; }
        public Int32? roomId { get; set; }
        public string room { get; set; }
        public string roomIp { get; set; }
        public Int32? disStatus { get; set; }
        public string updateTime { get; set; }
        public Int64 NetworkSpeed { get; set; }
    }
}
